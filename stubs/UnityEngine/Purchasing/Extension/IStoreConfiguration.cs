// Stand-in for Unity IAP's UnityEngine.Purchasing.Extension.IStoreConfiguration (billing stand-in).
namespace UnityEngine.Purchasing.Extension
{
	public interface IStoreConfiguration
	{
	}
}

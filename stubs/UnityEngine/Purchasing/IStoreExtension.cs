// Stand-in for Unity IAP's UnityEngine.Purchasing.IStoreExtension (billing stand-in).
namespace UnityEngine.Purchasing
{
	public interface IStoreExtension
	{
	}
}

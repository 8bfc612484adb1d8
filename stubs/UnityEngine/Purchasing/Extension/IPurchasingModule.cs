// Stand-in for Unity IAP's UnityEngine.Purchasing.Extension.IPurchasingModule (billing stand-in).
namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}

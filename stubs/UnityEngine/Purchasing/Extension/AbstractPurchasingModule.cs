// Stand-in for Unity IAP's UnityEngine.Purchasing.Extension.AbstractPurchasingModule (billing stand-in).
namespace UnityEngine.Purchasing.Extension
{
	public abstract class AbstractPurchasingModule : IPurchasingModule
	{
	}
}

// Stand-in for Unity IAP's UnityEngine.Purchasing.PurchaseFailureReason (billing stand-in).
namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason
	{
		ExistingPurchasePending,
		UserCancelled,
		PaymentDeclined
	}
}

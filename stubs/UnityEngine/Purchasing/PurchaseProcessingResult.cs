// Stand-in for Unity IAP's UnityEngine.Purchasing.PurchaseProcessingResult (billing stand-in).
namespace UnityEngine.Purchasing
{
	public enum PurchaseProcessingResult
	{
		Complete
	}
}

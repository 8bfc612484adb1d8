// Stand-in for Unity IAP's UnityEngine.Purchasing.InitializationFailureReason (billing stand-in).
namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason
	{
	}
}

// Stand-in for Unity IAP's UnityEngine.Purchasing.AppleAppStore store name (billing stand-in).
namespace UnityEngine.Purchasing
{
	public class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}
}

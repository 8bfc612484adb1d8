// Stand-in for Unity IAP's UnityEngine.Purchasing.GooglePlay store name (billing stand-in).
namespace UnityEngine.Purchasing
{
	public class GooglePlay
	{
		public const string Name = "GooglePlay";
	}
}

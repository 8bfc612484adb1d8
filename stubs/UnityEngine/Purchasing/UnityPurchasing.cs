// Stand-in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing (billing stand-in).
namespace UnityEngine.Purchasing
{
	public abstract class UnityPurchasing
	{
		/// <summary>
		/// Set only by a test's own call: purchases are then paid. Nothing in the game sets it; left false, every purchase fails unpaid.
		/// </summary>
		public static bool sPayForTests;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			builder.mStore.Initialize(listener);
		}
	}
}

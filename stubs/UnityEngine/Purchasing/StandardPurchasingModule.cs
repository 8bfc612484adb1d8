// Stand-in for Unity IAP's UnityEngine.Purchasing.StandardPurchasingModule (billing stand-in).
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule : AbstractPurchasingModule
	{
		private static StandardPurchasingModule sInstance = new StandardPurchasingModule();

		private StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			return sInstance;
		}
	}
}

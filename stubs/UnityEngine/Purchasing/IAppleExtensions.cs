// Stand-in for Unity IAP's UnityEngine.Purchasing.IAppleExtensions (billing stand-in).
using System;

namespace UnityEngine.Purchasing
{
	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}
}

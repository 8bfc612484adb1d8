// Stand-in for the store behind Unity IAP (billing stand-in): prices the products asked for; a purchase fails unpaid unless a test set UnityPurchasing.sPayForTests.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Every price is in JPY, e.g. "coin100" gives "¥100" and "coin0" gives "¥120";
	/// RegisterPurchaseDeferredListener and SetPublicKey do nothing, unlike Unity IAP.
	/// </summary>
	internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayConfiguration
	{
		private List<ProductDefinition> mDefinitions = new List<ProductDefinition>();
		private ProductCollection mProducts;
		private IStoreListener mListener;

		internal void AddProduct(ProductDefinition definition)
		{
			mDefinitions.Add(definition);
		}

		internal void Initialize(IStoreListener listener)
		{
			mListener = listener;
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in mDefinitions)
			{
				products.Add(new Product(definition, new ProductMetadata("¥" + GetPrice(definition.storeSpecificId), "JPY")));
			}
			mProducts = new ProductCollection(products.ToArray());
			listener.OnInitialized(this, this);
		}

		// 値段: 商品IDの末尾の数字（なければ120円）
		private static int GetPrice(string productId)
		{
			int start = productId.Length;
			while (start > 0 && char.IsDigit(productId[start - 1]))
			{
				start--;
			}
			int price;
			if (start < productId.Length && int.TryParse(productId.Substring(start), out price) && price > 0)
			{
				return price;
			}
			return 120;
		}

		public ProductCollection products
		{
			get { return mProducts; }
		}

		// 購入の結果は次のフレームで返す（呼び出し側は InitiatePurchase の後に購入中フラグを立てる）
		public void InitiatePurchase(Product product)
		{
			bool isPaid = UnityPurchasing.sPayForTests;
			Runner.Record("Purchase " + product.definition.storeSpecificId + " " + product.metadata.localizedPriceString + (isPaid ? " paid" : " unpaid"));

			IStoreListener listener = mListener;
			GameObject answerObject = new GameObject("StandInStoreAnswer");
			Object.DontDestroyOnLoad(answerObject);
			StandInStoreAnswer answer = answerObject.AddComponent<StandInStoreAnswer>();
			answer.mAnswer = delegate()
			{
				if (isPaid)
				{
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
				else
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				}
			};
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(object)this;
		}

		public void RegisterPurchaseDeferredListener(Action<Product> callback)
		{
		}

		public void SetPublicKey(string key)
		{
		}
	}
}

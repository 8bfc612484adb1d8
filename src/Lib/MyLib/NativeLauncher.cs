using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using CodeStage.AntiCheat.ObscuredTypes;

using Object = UnityEngine.Object;

namespace MyLib {
	public class PurchaseItemInfo {
		public string price;
	}

	/// <summary>
	/// 内部のブラウザを使わずスマホのアプリを使って外部を起動する
	/// </summary>
	public class NativeLauncher : IStoreListener {

		private static NativeLauncher sInstance;

		// インスタン取得
		public static NativeLauncher Instance {
			get {
				if (sInstance == null) {
					sInstance = new NativeLauncher();
				}
				return sInstance;
			}
		}

		private NativeLauncher() {
		}

		/// <summary>
		/// ブラウザ起動
		/// </summary>
		/// <param name="url">URL</param>
		public void OpenWebPage(string url) {
			Application.OpenURL(url);
		}

		/// <summary>
		/// ネイティブ⇒ゲームへのイベント通知用リスナー設定
		/// </summary>
		/// <param name="listener">ネイティブイベントリスナー</param>
		public void SetNativePurchaseEventListener(NativePurchaseEventListener listener) {
			mPurchaseEventListener = listener;
		}

		// 公開RSAキー
		private static readonly ObscuredString BASE64_RSA_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		private IStoreController mStoreController;
		private bool mPurchaseInProgress;
		private NativePurchaseEventListener mPurchaseEventListener;

		/// <summary>
		/// 情報取得リクエスト
		/// </summary>
		/// <param name="productIds">商品ID</param>
		public void RequestGetPurchaseInfo(string[] productIds) {
			if (mPurchaseEventListener == null) {
				return;
			}

			// Each call initializes Unity IAP again with these ids. Results arrive later through
			// OnInitialized or OnInitializeFailed.
			PurchaseInit(productIds);
		}

		/// <summary>
		/// 購入リクエスト
		/// </summary>
		/// <param name="productId">商品ID</param>
		public void RequestPurchasing(string productId) {
			if (mPurchaseEventListener == null) {
				return;
			}

			// Only one purchase at a time. The flag is cleared only in ProcessPurchase or
			// OnPurchaseFailed.
			if (mPurchaseInProgress) {
				return;
			}

			// OnInitialized must have run already, because mStoreController is null until then.
			Product product = mStoreController.products.WithStoreSpecificID(productId);
			mStoreController.InitiatePurchase(product);
			mPurchaseInProgress = true;
		}

		/// <summary>
		/// 購入の初期化
		/// </summary>
		/// <param name="productIds">商品ID</param>
		private void PurchaseInit(string[] productIds) {
			var module = StandardPurchasingModule.Instance();
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

			var googlePlayConfiguration = builder.Configure<IGooglePlayConfiguration>();
			googlePlayConfiguration.SetPublicKey(BASE64_RSA_PUBLIC_KEY);
			
			foreach (string productId in productIds) {
				// Every id is registered as a consumable, and the same id is used on both Google
				// Play and the App Store.
				builder.AddProduct(productId, ProductType.Consumable, new IDs{
																			{productId, GooglePlay.Name, AppleAppStore.Name}
																		});
			}
			
			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// Unity IAP 用の IStoreListener インターフェイス関数 ここから /////
		/// </summary>

		///
		/// カタログの読み込みが成功したときに呼び出されます。
		///
		/// <param name="controller">
		/// Purchasing API インターフェイス機能
		/// の主要な実装が含まれています。</param>
		/// <param name="extensions">プラットフォームの差異を処理
		/// 購入されていない製品の解決/提供 依存。 [注] App StoreがApp Store StoreKitの「トランザクションキュー」を変更した場合、
		/// 「製品」のリストには、新しく認可された製品のみが含まれます。
		/// application</param>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
			mStoreController = controller;
			IAppleExtensions appleExtensions = extensions.GetExtension<IAppleExtensions>();
			// Deferred (Ask to Buy) purchases are routed to OnDeferred.
			appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

			Dictionary<string, PurchaseItemInfo> purchaseInfos = new Dictionary<string, PurchaseItemInfo>();
			foreach (Product product in controller.products.all) {
				// Only products available for purchase are reported, keyed by store-specific id. A
				// missing product is simply absent from the dictionary.
				if (product.availableToPurchase) {
					PurchaseItemInfo pInfo = new PurchaseItemInfo();
					pInfo.price = product.metadata.localizedPriceString;
					purchaseInfos.Add(product.definition.storeSpecificId, pInfo);
				}
			}
			mPurchaseEventListener.OnFinishGetPurchaseInfo(purchaseInfos);
		}

		/// <summary>
		/// 購入が延期されたときに呼び出されます。
		///
		/// Interface function for IAppleExtensions RegisterPurchaseDeferredListener. If your application also uses StoreKit directly to query the app store, refer to SKProductsRequestDelegate documentation on productsRequest:didReceiveResponse: for handling deferred purchase of Ask to Buy products.
		/// </summary>
		/// <param name="item">購入待ちの商品</param>
		private void OnDeferred(Product item) {
		}

		///
		/// 購入が成功すると呼び出されます。
		///
		/// <returns>購入処理. Returning Complete, will process this purchase with Unity Purchasing. If the transaction fails to save or process locally, return Pending, 
		/// which will cause this to be called again when the purchase is reloaded, until a time when Complete is returned.</returns>
		/// <param name="e">Purchase Event.</param>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
			// The listener receives the ISO currency code, not the price. Returning Complete ends
			// the transaction now, whereas Pending would make Unity IAP deliver it again later.
			mPurchaseEventListener.OnFinishPurchasing(e.purchasedProduct.definition.storeSpecificId, e.purchasedProduct.metadata.isoCurrencyCode);
			mPurchaseInProgress = false;

			return PurchaseProcessingResult.Complete;
		}

		/// <summary>
		/// カタログの読み込みに失敗したとき、または購入処理の初期化に失敗したとき
		/// に呼び出されます。
		/// </summary>
		/// <param name="error">カタログ読み込みの失敗理由</param>
		public void OnInitializeFailed(InitializationFailureReason error) {
			mPurchaseEventListener.OnErrorGetPurchaseInfo();
		}

		///
		/// A product purchase attempt did not succeed.
		/// Check PurchaseFailureReason for more detail. Consider sharing 
		/// this reason with the user to guide their troubleshooting actions.
		///
		/// <summary>
		/// Called when a purchase fails.
		/// </summary>
		/// <param name="i">購入の失敗理由の商品</param>
		/// <param name="p">購入の失敗理由</param>
		public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
			// A pending purchase and a communication error both reach OnErrorPurchasing. Only a
			// user cancel is reported separately.
			if (p == PurchaseFailureReason.ExistingPurchasePending) {
				// 既に購入処理中
				mPurchaseEventListener.OnErrorPurchasing();
			}else if (p == PurchaseFailureReason.UserCancelled) {
				// 購入キャンセル
				mPurchaseEventListener.OnCancelPurchasing();
			}else {
				// 購入通信エラー
				mPurchaseEventListener.OnErrorPurchasing();
			}

			// 購入処理終了
			mPurchaseInProgress = false;
		}
	}
}

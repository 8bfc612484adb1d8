using System.Collections.Generic;
using MyLib;

/// <summary>
/// 課金のリスナー
/// </summary>
public interface NativePurchaseEventListener {
	/// <summary>
	/// 商品情報を取得したときに呼ばれる
	/// </summary>
	void OnFinishGetPurchaseInfo(Dictionary<string, PurchaseItemInfo> purchaseInfos);

	/// <summary>
	/// 商品情報の取得に失敗したときに呼ばれる
	/// </summary>
	void OnErrorGetPurchaseInfo();

	/// <summary>
	/// 購入が終わったときに呼ばれる
	/// </summary>
	void OnFinishPurchasing(string productId, string currencyCode);

	/// <summary>
	/// 購入がキャンセルされたときに呼ばれる
	/// </summary>
	void OnCancelPurchasing();

	/// <summary>
	/// 購入に失敗したときに呼ばれる
	/// </summary>
	void OnErrorPurchasing();
}

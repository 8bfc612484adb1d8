/// <summary>
/// アイテム売買ダイアログのイベントリスナー
/// </summary>
public interface ItemShopDialogEventListener {
	/// <summary>
	/// 売買が決定されたときに呼ばれる
	/// </summary>
	void OnItemShopTransaction(int itemId, bool isBuy, int num, int itemKindFlg);
}

/// <summary>
/// アイテム精錬ダイアログのイベントリスナー
/// </summary>
public interface ItemRefineDialogEventListener {
	/// <summary>
	/// 精錬が決定されたときに呼ばれる
	/// </summary>
	void OnDecide(int itemId, int level, int refineStoneItemId, int refineOilItemId, int refineStoneNum, int refineOilNum);

	/// <summary>
	/// 経験値を消費したときに呼ばれる
	/// </summary>
	void OnExpendExp(int exp);
}

/// <summary>
/// 複数レベルアップダイアログのイベントリスナー
/// </summary>
public interface MultipleLevelUpDialogEventListener {
	/// <summary>
	/// 必要経験値を返す
	/// </summary>
	long GetNeedExp(int id, int upNum);

	/// <summary>
	/// レベルアップが決定されたときに呼ばれる
	/// </summary>
	void OnLevelUp(int id, int upNum);
}

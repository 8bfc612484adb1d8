/// <summary>
/// レベルアップダイアログのイベントリスナー
/// </summary>
public interface LevelUpDialogEventListener {
	/// <summary>
	/// レベルアップが決定されたときに呼ばれる
	/// </summary>
	void OnLevelUp(int id, int level);
}

/// <summary>
/// おまけボーナス強化ダイアログのイベントリスナー
/// </summary>
public interface OmakeBonusPowerUpDialogEventListener {
	/// <summary>
	/// ヘルプボタンが押されたときに呼ばれる
	/// </summary>
	void OnClickHelpButton();

	/// <summary>
	/// 強化が終わったときに呼ばれる
	/// </summary>
	void OnFinishLevelUp(bool isUp);
}

/// <summary>
/// フッターパネルのボタンのイベントリスナー
/// </summary>
public interface OnFooterPanelButtonsEventListener {
	/// <summary>
	/// 次の行動が変わったときに呼ばれる
	/// </summary>
	void OnChangeNextAction(QUEST_NEXT_ACTION nextAction);

	/// <summary>
	/// ポーズボタンが押されたときに呼ばれる（ポーズ中ならtrueを返す）
	/// </summary>
	bool OnCliskPauseButton();

	/// <summary>
	/// パーティステータスボタンが押されたときに呼ばれる
	/// </summary>
	void OnClickPartyStatusButton();

	/// <summary>
	/// 敵ステータスボタンが押されたときに呼ばれる
	/// </summary>
	void OnClickEnemyStatusButton();

	/// <summary>
	/// 宝箱ボタンが押されたときに呼ばれる
	/// </summary>
	void OnClickTreasureButton();
}

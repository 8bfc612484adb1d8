/// <summary>
/// エンチャント変更ダイアログのイベントリスナー
/// </summary>
public interface EnchantChangeDialogEventListener {
	/// <summary>
	/// ヘルプボタンが押されたときに呼ばれる
	/// </summary>
	void OnClickHelpButton();

	/// <summary>
	/// エンチャント再抽選のときに呼ばれる
	/// </summary>
	void OnEnchantReroll();

	/// <summary>
	/// ポイントのみ再抽選のときに呼ばれる
	/// </summary>
	void OnOnlyPointReroll();

	/// <summary>
	/// 再抽選が終わったときに呼ばれる
	/// </summary>
	void OnFinishEnchantReroll(bool isReroll, ItemCaptureData data);
}

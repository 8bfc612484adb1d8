/// <summary>
/// エンチャント変更ダイアログの項目のクリックリスナー
/// </summary>
public interface EnchantChangeDialogItemClickListener {
	/// <summary>
	/// 種類ボタンが押されたときに呼ばれる
	/// </summary>
	void OnClickKindButton(int tag);

	/// <summary>
	/// ポイントボタンが押されたときに呼ばれる
	/// </summary>
	void OnClickPointButton(int tag);
}

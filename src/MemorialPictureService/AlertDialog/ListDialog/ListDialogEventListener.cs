/// <summary>
/// リストダイアログのイベントリスナー
/// </summary>
public interface ListDialogEventListener {
	/// <summary>
	/// リストの項目が押されたときに呼ばれる
	/// </summary>
	void OnClickListDialogItemButton(int tag, int index);

	/// <summary>
	/// 戻るボタンが押されたときに呼ばれる
	/// </summary>
	void OnClickListDialogReturnButton(int tag);
}

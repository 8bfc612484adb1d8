/// <summary>
/// シェアダイアログを開くときのリスナー
/// </summary>
public interface OnOpenShareDialogListener {
	/// <summary>
	/// シェアダイアログを開くときに呼ばれる
	/// </summary>
	void OnOpenShareDialog();
}

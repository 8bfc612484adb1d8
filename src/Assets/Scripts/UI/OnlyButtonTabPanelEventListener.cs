/// <summary>
/// ボタンだけのタブパネルのイベントリスナー
/// </summary>
public interface OnlyButtonTabPanelEventListener {
	/// <summary>
	/// タブが切り替わったときに呼ばれる
	/// </summary>
	void OnChangeTab(int index);
}

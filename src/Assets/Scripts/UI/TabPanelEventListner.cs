/// <summary>
/// タブパネルのイベントリスナー
/// </summary>
public interface TabPanelEventListner {
	/// <summary>
	/// タブが切り替わったときに呼ばれる
	/// </summary>
	void OnChangeTab(int index, TabPanelBalloonItem[] items);

	/// <summary>
	/// バルーンの項目が押されたときに呼ばれる
	/// </summary>
	void OnClickBalloonItem(TabPanelBalloonItem item);
}

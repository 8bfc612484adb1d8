/// <summary>
/// 長押しのイベントリスナー
/// </summary>
public interface UGuiLongPressEventListener {
	/// <summary>
	/// クリックされたときに呼ばれる
	/// </summary>
	void OnClick(int id);

	/// <summary>
	/// 長押しされたときに呼ばれる
	/// </summary>
	void OnLongPress(int id);
}

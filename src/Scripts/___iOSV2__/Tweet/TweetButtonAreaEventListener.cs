/// <summary>
/// ツイートボタン領域のイベントリスナー
/// </summary>
public interface TweetButtonAreaEventListener {
	/// <summary>
	/// 押されたときに呼ばれる
	/// </summary>
	void OnPointerDown();
}

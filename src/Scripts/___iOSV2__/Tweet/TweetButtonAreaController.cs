using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// ツイートボタンのタッチ範囲コントローラー
/// </summary>
public class TweetButtonAreaController : MonoBehaviour, IPointerDownHandler
{
	/// <summary>
	/// ツイートボタンタッチイベントリスナー
	/// </summary>
	private TweetButtonAreaEventListener mListener;

	/// <summary>
	/// ツイートボタンタッチイベントリスナーのセット
	/// </summary>
	/// <param name="listener">ツイートボタンタッチイベントリスナー</param>
	public void SetListener(TweetButtonAreaEventListener listener)
	{
		this.mListener = listener;
	}

	/// <summary>
	/// UGUIオブジェクトタッチ時の挙動
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		// Fires on press, not release; with no listener set the touch is ignored.
		if(this.mListener != null) {
			this.mListener.OnPointerDown();
		}
	}
}

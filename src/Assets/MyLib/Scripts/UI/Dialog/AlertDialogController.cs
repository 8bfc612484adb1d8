/*
 * Base for alert dialogs with a title, a message, a resizable background and a scrollbar; derived
 * dialogs wire their buttons through SetButton.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AlertDialogController : AbstractDialogController {
	[SerializeField]
	private Image mBackground;
	[SerializeField]
	private Text mTitle;
	[SerializeField]
	private Text mMessage;
	[SerializeField]
	protected GameObject mScrollView;
	[SerializeField]
	protected Scrollbar mScrollbar;

	private static readonly int MIN_HEIGHT = 300;

	protected virtual void Start()
	{
		if(mMessage == null){
			return;
		}

		// The scroll area is the background height plus the scroll view's size delta. The
		// scrollbar is hidden when that area is not positive or the message already fits in it.
		float h = GetScrollAreaHeight();
		if(h <= 0 || mMessage.preferredHeight < h){
			//スクロールが不要でボタンが見切れてしまうのでスクロールバーを非表示
			mScrollbar.gameObject.SetActive(false);
		}
	}

	protected float GetScrollAreaHeight()
	{
		return GetHeight() + mScrollView.GetComponent<RectTransform>().sizeDelta.y;
	}

	protected float GetHeight()
	{
		return mBackground.GetComponent<RectTransform>().sizeDelta.y;
	}

	protected virtual int GetMinHeight()
	{
		return MIN_HEIGHT;
	}
	
	/// <summary>
	/// Heights below GetMinHeight are raised to it: with the default, 250 becomes 300 and 400 stays
	/// 400.
	/// </summary>
	public virtual void SetHeight(int height)
	{
		Vector2 sizeDelta = mBackground.GetComponent<RectTransform>().sizeDelta;
		mBackground.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta.x, height > GetMinHeight() ? height : GetMinHeight());
	}

	public virtual void SetTitle(string title)
	{
		mTitle.text = title;
	}

	public virtual void SetMessage(string message)
	{
		mMessage.text = message;
	}

	protected void SetButton(ref Button button, string text, string soundName, UnityAction clickEvent)
	{
		// Clearing old listeners first keeps a reused button from stacking handlers. On click, the
		// sound plays if one is named, the dialog is dismissed, and then clickEvent runs.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(delegate() {
			if(soundName != null){
				BgmManager.PlaySound(soundName);
			}
			Dismiss();
			clickEvent();
		});
		// The label is the Text on a child object named Text.
		button.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = text;
	}
}

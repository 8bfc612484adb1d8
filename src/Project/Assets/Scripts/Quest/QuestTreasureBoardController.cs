/*
 * Shows the treasure list text on a scrollable board. After each SetMessage it checks, on the next
 * frame, whether the text is taller than the visible area, and shows the scrollbar only when it
 * is.
 */
using MyLib;
using UnityEngine;
using UnityEngine.UI;

public class QuestTreasureBoardController : BaseMonoBehaviour
{
	[SerializeField]
	protected GameObject mScrollView;

	[SerializeField]
	protected Scrollbar mScrollbar;

	[SerializeField]
	protected Text mTitle;

	[SerializeField]
	protected Text mMessage;

	private bool mIsScrollCheck;

	private void Start()
	{
		mTitle.text = TextManager.Get(TextManager.KEY.LABEL_TREASURE_LIST);
	}

	private void Update()
	{
		if (mIsScrollCheck)
		{
			mIsScrollCheck = false;
			CheckNeedScrollBar();
		}
	}

	public void SetMessage(string text)
	{
		mMessage.text = text;
		// The height check runs on the next Update rather than here.
		mIsScrollCheck = true;
	}

	public string GetMessage()
	{
		return mMessage.text;
	}

	private void CheckNeedScrollBar()
	{
		float scrollAreaHeight = GetScrollAreaHeight();
		// If the area height is zero or negative, the bar stays hidden whatever the text height.
		mScrollbar.gameObject.SetActive(scrollAreaHeight > 0f && mMessage.preferredHeight > scrollAreaHeight);
	}

	private float GetScrollAreaHeight()
	{
		return GetHeight() + mScrollView.GetComponent<RectTransform>().sizeDelta.y;
	}

	private float GetHeight()
	{
		// The height is the screen height plus this object's sizeDelta.y; for example, a screen
		// height of 960 with sizeDelta.y of -400 gives 560.
		return (float)Define.SCREEN_HEIGHT + base.gameObject.GetComponent<RectTransform>().sizeDelta.y;
	}
}

/*
 * Collects rest-event messages into one growing text log. The scrollbar starts hidden and is shown
 * once the text grows taller than the visible area. After each new entry, the next scrollbar
 * change sets its value back to 0.
 */
using MyLib;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RestLogBoardController : BaseMonoBehaviour
{
	[SerializeField]
	protected GameObject mScrollView;

	[SerializeField]
	protected Scrollbar mScrollbar;

	[SerializeField]
	protected Text mTitle;

	[SerializeField]
	protected Text mMessage;

	private bool mIsUpdateScrollbar;

	private bool mIsScrollCheck;

	private void Start()
	{
		mTitle.text = TextManager.Get(TextManager.KEY.LABEL_EVENT_LOG);
		mScrollbar.onValueChanged.AddListener(OnScrollbarValueChange);
		mScrollbar.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (mIsScrollCheck)
		{
			mIsScrollCheck = false;
			CheckNeedScrollBar();
		}
	}

	public void AddLog(string text)
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (!string.IsNullOrEmpty(mMessage.text))
		{
			// A separator goes in only between entries, so the first entry starts the text without
			// one.
			stringBuilder.Append(Define.ENTER);
		}
		stringBuilder.Append(text);
		mMessage.text += stringBuilder.ToString();
		bool activeSelf = mScrollbar.gameObject.activeSelf;
		// The height check is scheduled only while the bar is hidden; once the bar is shown, it is
		// not checked again.
		if (!activeSelf)
		{
			mIsScrollCheck = true;
		}
		mIsUpdateScrollbar = true;
	}

	private void OnScrollbarValueChange(float value)
	{
		if (mIsUpdateScrollbar)
		{
			// The flag is cleared before the value is set. Setting the value fires this listener
			// again, and the cleared flag keeps that second call from doing anything.
			mIsUpdateScrollbar = false;
			mScrollbar.value = 0f;
		}
	}

	private void CheckNeedScrollBar()
	{
		float scrollAreaHeight = GetScrollAreaHeight();
		mScrollbar.gameObject.SetActive(scrollAreaHeight > 0f && mMessage.preferredHeight > scrollAreaHeight);
	}

	private float GetScrollAreaHeight()
	{
		return GetHeight() + mScrollView.GetComponent<RectTransform>().sizeDelta.y;
	}

	private float GetHeight()
	{
		// Unlike the treasure board, the height here is this object's sizeDelta.y alone, with no
		// screen height added.
		return base.gameObject.GetComponent<RectTransform>().sizeDelta.y;
	}
}

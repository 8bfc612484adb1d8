/*
 * Builds a scrollable list dialog in which each string in the item array becomes a clone of a
 * hidden template button, stacked downward from a running y position. The dialog and its scroll
 * view are then resized from the accumulated list height. mAnchoredPosY and mListHeight are
 * running totals that SetDialog and AddListItem share and never reset, so a second SetDialog on
 * the same instance would keep stacking below the first items. Item clicks report the dialog tag
 * and item index to the listener, and the optional close button reports just the tag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MyLib;

public class ListDialogController : AlertDialogController
{
	[SerializeField] private Button mListButtonBase;
	[SerializeField] private Button mCloseButton;
	public static readonly int MIN_HEIGHT = 192; //アラートの高さ(ボタンが1つ)
	private static readonly float SPACE = 10f;

	private List<Button> mListButtonList = new List<Button>();
	/// <summary>
	/// Sum of item heights plus gaps in pixels, later used to grow the dialog and size the scroll
	/// area.
	/// </summary>
	private int mListHeight;
	/// <summary>
	/// Y of the next item's top edge, starting below the title area; it is lowered by the message
	/// height and by each item added.
	/// </summary>
	private float mAnchoredPosY = -82f;
	private int mTag;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();
		// The template only serves as a source for clones, and each clone is activated explicitly
		// in AddListItem, so hiding the template does not hide the list.
		mListButtonBase.gameObject.SetActive (false);
	}
	
	public void SetDialog (GameObject baseObj, int tag, string title, string message, int messageHeight, string[] itemArray, ListDialogEventListener listener, string closeButtonText, bool isCancelable)
	{
		mTag = tag;
		SetBase(baseObj);
		SetTitle (title);
		SetMessage (message);

		// Example: messageHeight 100 moves the first item from -82 to -192 and starts mListHeight
		// at 10 for the gap; with 0 the list starts right under the title.
		if (messageHeight > 0)
		{
			mAnchoredPosY -= messageHeight + SPACE;
			mListHeight = (int)SPACE;
		}

		for (int i = 0; i < itemArray.Length; i++)
		{
			AddListItem(i, itemArray[i], isCancelable, listener);
		}

		int height = 0;
		if(isCancelable == true)
		{
			SetButton(
				ref mCloseButton,
				closeButtonText,
				Define.SOUND_CANCEL,
				() => {
					listener.OnClickListDialogReturnButton(mTag);
				}
			);
		}
		else
		{
			// Without a close button, its height plus 20 is subtracted from the dialog and scroll
			// sizes so no empty gap is left where it was.
			mCloseButton.gameObject.SetActive(false);
			height = (int)(mCloseButton.GetComponent<RectTransform>().sizeDelta.y + 20f);
		}
		// Calls the base directly because this class overrides SetHeight with an empty body, so
		// outside SetHeight calls have no effect. Example: messageHeight 100, one single-line item
		// (84 + 10), cancelable: 192 + 100 + 104 - 0 = 396.
		base.SetHeight(MIN_HEIGHT + messageHeight + mListHeight - height);
		// A positive contentSize shrinks the scroll areas in SetScrollAreaHeight, and a negative
		// one grows them.
		int contentSize = mListHeight - height - 20;
		SetScrollAreaHeight (mScrollView.GetComponent<RectTransform> (), contentSize);
		SetScrollAreaHeight (mScrollbar.GetComponent<RectTransform> (), contentSize);
	}

	/// <summary>
	/// Subtracts setHeight from the rect's height, then centres it vertically at half the dialog
	/// height minus half the scroll area height, shifted down 82, writing the same y to both
	/// localPosition and anchoredPosition.
	/// </summary>
	private void SetScrollAreaHeight(RectTransform transform, int setHeight)
	{
		var sizeDelta = transform.sizeDelta;
		sizeDelta.y -= setHeight;
		transform.sizeDelta = sizeDelta;

		var posY =  GetHeight () / 2f - GetScrollAreaHeight () / 2f - 82f;
		var localPosition = (Vector2)transform.localPosition;
		localPosition.y = posY;
		transform.localPosition = localPosition;
		var anchoredPosition = transform.anchoredPosition;
		anchoredPosition.y = posY;
		transform.anchoredPosition = anchoredPosition;
	}

	private void AddListItem (int index, string text, bool isCancelable, ListDialogEventListener listener)
	{
		// Scale and offsets are read before reparenting and written back afterwards, since
		// SetParent keeps world position by default and can change them.
		var item = Instantiate (mListButtonBase);
		item.gameObject.SetActive (true);

		var itemRectTransform = item.GetComponent<RectTransform> ();
		var scale = itemRectTransform.localScale;
		var sizeDelta = itemRectTransform.sizeDelta;
		var offsetMin = itemRectTransform.offsetMin;
		var offsetMax = itemRectTransform.offsetMax;
		item.transform.SetParent (mListButtonBase.transform.parent);
		var rectTransform = item.GetComponent<RectTransform> ();

		rectTransform.localScale = scale;

		rectTransform.offsetMin = offsetMin;
		rectTransform.offsetMax = offsetMax;
		var anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition.y = mAnchoredPosY;
		rectTransform.anchoredPosition = anchoredPosition;

		float minHeight = 84f;
		float addHeight = 38f;
		// Height grows per line break: 84 for one line plus 38 for each break. Text with two
		// breaks gives 160, and with the 10 gap, 170 is taken from mAnchoredPosY and added to
		// mListHeight.
		var enterCount = StringUtil.CountChar (text, Define.ENTER);
		sizeDelta.y = minHeight + addHeight * enterCount;
		rectTransform.sizeDelta = sizeDelta;

		var height = (int)(rectTransform.sizeDelta.y + SPACE);
		mAnchoredPosY -= height;
		mListHeight += height;

		// Cancelable lists wire the click here with the button sound; otherwise the base SetButton
		// does it. In both cases the captured index tells the listener which item was pressed.
		if(isCancelable == true)
		{
			item.onClick.RemoveAllListeners();
			item.onClick.AddListener (() => {
				BgmManager.PlaySound (Define.SOUND_BUTTON);
				listener.OnClickListDialogItemButton (mTag, index);
			});
			item.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = text;
		}
		else
		{
			SetButton (ref item, text, Define.SOUND_BUTTON, () => {
				listener.OnClickListDialogItemButton (mTag, index);
			});
		}
		mListButtonList.Add (item);
	}

	/// <summary>
	/// The index follows the order of the item array given to SetDialog.
	/// </summary>
	public void SetButtonText (int index, string text)
	{
		mListButtonList[index].transform.FindChild ("Text").gameObject.GetComponent<Text>().text = text;
	}

	public int GetButtonListCount()
	{
		return mListButtonList.Count;
	}

	protected override int GetMinHeight ()
	{
		return MIN_HEIGHT;
	}

	public override void SetHeight (int height)
	{
	}
}

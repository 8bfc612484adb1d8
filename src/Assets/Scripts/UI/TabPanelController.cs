/*
 * Builds a row of tab buttons and, for the selected tab, a row of item buttons in a balloon, all
 * cloned from hidden template buttons under the same parents. SetTabButtons rebuilds the tabs from
 * the labels and a per-tab item array, selects tab 0 and shows its items. Clicking another tab
 * moves the highlight, rebuilds the balloon and notifies the listener. Clicking an item plays a
 * sound and passes the item on. The tab index is used directly on mItems, so items needs an entry
 * for every label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * タブボタンと、選択中のタブのアイテムを並べた吹き出しを持つタブパネル
 */
public class TabPanelController : MonoBehaviour
{
	/// <summary>
	/// タブボタンのベース.
	/// </summary>
	[SerializeField] Button mTabButtonBase;

	/// <summary>
	/// 吹き出しのアイテムボタンのベース.
	/// </summary>
	[SerializeField] Button mBalloonItemBase;

	/// <summary>
	/// 吹き出しアイテムボタンの幅.
	/// </summary>
	private static readonly float BALLOON_ITEM_WIDTH = 80f;

	/// <summary>
	/// 選択されたタブのindex.
	/// </summary>
	private int mSelectedTabIndex;

	/// <summary>
	/// タブボタンのリスト.
	/// </summary>
	private List<Button> mTabButtonList = new List<Button>();

	/// <summary>
	/// 吹き出しのアイテムボタンのリスト.
	/// </summary>
	private List<Button> mBalloonItemList = new List<Button>();

	/// <summary>
	/// タブごとの吹き出しのアイテム.
	/// </summary>
	private TabPanelBalloonItem[][] mItems;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		// The templates stay hidden and only their clones are shown.
		mTabButtonBase.gameObject.SetActive(false);
		mBalloonItemBase.gameObject.SetActive(false);
	}

	/// <summary>
	/// タブボタンの設定.
	/// </summary>
	public void SetTabButtons(string[] labels, TabPanelBalloonItem[][] items, TabPanelEventListner listener)
	{
		mTabButtonBase.gameObject.SetActive(false);
		mBalloonItemBase.gameObject.SetActive(false);
		// Old tab clones are destroyed first, so calling this again replaces the tabs instead of
		// adding more.
		foreach(Button button in mTabButtonList)
		{
			Destroy(button.gameObject);
		}
		mTabButtonList.Clear();
		mItems = items;
		mSelectedTabIndex = 0;
		int count = labels.Length;
		// Fraction of the width per tab: with 4 labels it is 0.25, so tab 2 spans x anchors 0.5 to
		// 0.75.
		float halfPosX = 1f / (float)count;

		for(int i = 0; i < count; i++)
		{
			// タブボタンを生成
			CreateTabButton(i, halfPosX * (float)i, halfPosX * (float)(i + 1), labels[i], listener);
		}

		SelectHighlight(mSelectedTabIndex);
		CreateBalloonItems(mSelectedTabIndex, listener);
	}

	/// <summary>
	/// タブボタンを生成
	/// </summary>
	private void CreateTabButton(int index, float anchorMinX, float anchorMaxX, string label, TabPanelEventListner listener)
	{
		Button instance = Object.Instantiate(mTabButtonBase);
		instance.gameObject.SetActive(true);
		RectTransform instanceTransform = instance.GetComponent<RectTransform>();
		// These values are saved before SetParent and restored after it, so the clone keeps the
		// template's layout under the new parent.
		Vector3 tmpLocalScale = instanceTransform.localScale;
		Vector2 tmpSizeDelta = instanceTransform.sizeDelta;
		Vector2 tmpOffsetMin = instanceTransform.offsetMin;
		Vector2 tmpOffsetMax = instanceTransform.offsetMax;

		instanceTransform.SetParent(mTabButtonBase.transform.parent);
		instanceTransform.localScale = tmpLocalScale;
		instanceTransform.sizeDelta = tmpSizeDelta;
		instanceTransform.offsetMin = tmpOffsetMin;
		instanceTransform.offsetMax = tmpOffsetMax;
		// Anchors cover the full height and this tab's horizontal slice, so the tabs split the
		// parent's width evenly.
		instanceTransform.anchorMin = new Vector2(anchorMinX, 0);
		instanceTransform.anchorMax = new Vector2(anchorMaxX, 1);

		instanceTransform.FindChild("Text").GetComponent<Text>().text = label;

		// index and listener are captured per button, so each clone reports its own tab.
		instance.onClick.AddListener(() =>
		{
			OnClickTabButton(index, listener);
		});

		mTabButtonList.Add(instance);
	}

	/// <summary>
	/// 選択中のタブの吹き出しのアイテムボタンを生成
	/// </summary>
	private void CreateBalloonItems(int tabIndex, TabPanelEventListner listener)
	{
		foreach(Button button in mBalloonItemList)
		{
			Destroy(button.gameObject);
		}
		mBalloonItemList.Clear();

		// A null entry leaves the balloon empty once the old items have been cleared.
		TabPanelBalloonItem[] items = mItems[tabIndex];
		if(items == null)
		{
			return;
		}

		for(int i = 0; i < items.Length; i++)
		{
			TabPanelBalloonItem item = items[i];
			Button instance = Object.Instantiate(mBalloonItemBase);
			instance.gameObject.SetActive(true);
			instance.gameObject.name = "BalloonItem" + item.id;
			RectTransform instanceTransform = instance.GetComponent<RectTransform>();
			Vector3 tmpLocalScale = instanceTransform.localScale;
			Vector2 tmpSizeDelta = instanceTransform.sizeDelta;
			Vector2 tmpAnchoredPosition = instanceTransform.anchoredPosition;

			instanceTransform.SetParent(mBalloonItemBase.transform.parent);
			instanceTransform.localScale = tmpLocalScale;
			instanceTransform.sizeDelta = tmpSizeDelta;
			// Each item shifts right by 80 from the template position; the third item (i = 2) sits
			// 160 to the right.
			tmpAnchoredPosition.x += BALLOON_ITEM_WIDTH * i;
			instanceTransform.anchoredPosition = tmpAnchoredPosition;

			instance.GetComponent<Image>().sprite = item.sprite;

			// item is declared inside the loop, so each handler keeps its own item.
			instance.onClick.AddListener(() =>
			{
				BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
				if(listener != null)
				{
					listener.OnClickBalloonItem(item);
				}
			});

			mBalloonItemList.Add(instance);
		}
	}

	/// <summary>
	/// タブボタンが選択されたときのイベントリスナー.
	/// </summary>
	private void OnClickTabButton(int index, TabPanelEventListner listener)
	{
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

		// 押されたタブ
		if(mSelectedTabIndex != index)
		{
			mSelectedTabIndex = index;
			SelectHighlight(index);
			CreateBalloonItems(index, listener);
			if(listener != null)
			{
				listener.OnChangeTab(index, mItems[index]);
			}
		}
	}

	/// <summary>
	/// タブにハイライトが入ります.
	/// </summary>
	private void SelectHighlight(int index)
	{
		for(int i = 0; i < mTabButtonList.Count; i++)
		{
			// Every tab button needs a HighlightController; exactly the one at index is switched
			// on.
			mTabButtonList[i].GetComponent<HighlightController>().SetHighlight(i == index);
		}
	}
}

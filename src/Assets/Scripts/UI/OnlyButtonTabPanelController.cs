/*
 * Builds a row of tab buttons by cloning a hidden template, one per label, each anchored to an
 * equal share of the parent's width. Taps go through OnClickTabButton, which updates the selected
 * index, the highlight and the listener only when a different tab is chosen. The selected index
 * survives a rebuild by SetTabButtons; InitSelectedTabIndex resets it to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * タップで選択されるボタンだけのタブパネル
 */
public class OnlyButtonTabPanelController : MonoBehaviour
{
	/// <summary>
	/// タブボタンのベース.
	/// </summary>
	[SerializeField] Button mTabButtonBase;

	/// <summary>
	/// 選択されたタブのindex.
	/// </summary>
	private int mSelectedTabIndex;
	
	/// <summary>
	/// タブボタンのリスト.
	/// </summary>
	private List<Button> mTabButtonList = new List<Button>();
	
	/// <summary>
	/// タブボタンのポジションリスト
	/// </summary>
	private List<float> mTabButtonPositionXs = new List<float>();
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		// The template only serves as a source for clones and stays hidden.
		mTabButtonBase.gameObject.SetActive(false);
	}

	/// <summary>
	/// 選択されたタブのインデックスを返す.
	/// </summary>
	/// <returns>The selected tab index.</returns>
	public int GetSelectedTabIndex()
	{
		return mSelectedTabIndex;
	}

	/// <summary>
	/// 選択タブのインデックスの初期化.
	/// </summary>
	public void InitSelectedTabIndex()
	{
		mSelectedTabIndex = 0;
		SelectHighlight(mSelectedTabIndex);
	}
	
	/// <summary>
	/// タブボタンの設定.
	/// </summary>
	public void SetTabButtons(string[] labels, OnlyButtonTabPanelEventListener listener)
	{
		// Clones from an earlier call are destroyed so repeated calls don't stack buttons.
		foreach(Button button in mTabButtonList)
		{
			Destroy(button.gameObject);
		}
		mTabButtonList.Clear();
		mTabButtonPositionXs.Clear();
		int count = labels.Length;
		// Width share per tab: with 4 labels it is 0.25, so tab 2 spans anchors 0.5 to 0.75. With
		// no labels the loop never runs and the panel stays empty.
		float halfPosX = 1f / (float)count;
		
		for(int i = 0; i < count; i++)
		{
			
			// タブボタンを生成
			CreateTabButtons(i, halfPosX * (float)i, halfPosX * (float)(i + 1), labels[i], listener);
		}
		
		// Keeps the previous selection; if it is beyond the new label count, no tab is
		// highlighted.
		SelectHighlight(mSelectedTabIndex);
	}

	/// <summary>
	/// タブボタンを生成
	/// </summary>
	/// <param name="index">indexの値.</param>
	/// <param name="anchorMinX">Anchor minimum x.</param>
	/// <param name="anchorMaxX">Anchor max x.</param>
	/// <param name="label">タブのラベル.</param>
	/// <param name="listener">Listener.</param>
	private void CreateTabButtons(int index, float anchorMinX, float anchorMaxX, string label, OnlyButtonTabPanelEventListener listener)
	{
		Button instance = Object.Instantiate(mTabButtonBase);
		// The template is deactivated in Start, so clones made after that start inactive and must
		// be switched on.
		instance.gameObject.SetActive(true);
		RectTransform instanceTransform = instance.GetComponent<RectTransform>();
		// Rect values are saved before SetParent, which keeps the world position and would
		// otherwise change them, and are restored right after.
		Vector3 tmpLocalScale = instanceTransform.localScale;
		Vector2 tmpSizeDelta = instanceTransform.sizeDelta;
		Vector2 tmpOffsetMin = instanceTransform.offsetMin;
		Vector2 tmpOffsetMax = instanceTransform.offsetMax;

		instanceTransform.SetParent(mTabButtonBase.transform.parent);
		instanceTransform.localScale = tmpLocalScale;
		instanceTransform.sizeDelta = tmpSizeDelta;
		instanceTransform.offsetMin = tmpOffsetMin;
		instanceTransform.offsetMax = tmpOffsetMax;
		// These anchors stretch the button over its horizontal share and over the full height.
		instanceTransform.anchorMin = new Vector2(anchorMinX, 0);
		instanceTransform.anchorMax = new Vector2(anchorMaxX, 1);
		mTabButtonPositionXs.Add(instanceTransform.localPosition.x);

		instanceTransform.FindChild("Text").GetComponent<Text>().text = label;

		instance.onClick.AddListener(() =>
		{
			OnClickTabButton(index, listener);
		});
		
		mTabButtonList.Add(instance);
	}

	/// <summary>
	/// タブボタンが選択されたときのイベントリスナー.
	/// </summary>
	private void OnClickTabButton(int index, OnlyButtonTabPanelEventListener listener)
	{
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
		
		// Tapping the selected tab, or any tab when no listener was given, only plays the sound.
		bool isListener = (mSelectedTabIndex != index);

		// 押されたタブ
		if(listener != null && isListener)
		{
			mSelectedTabIndex = index;
			SelectHighlight(index);
			listener.OnChangeTab(index);
		}
	}


	/// <summary>
	/// タブにハイライトが入ります.
	/// </summary>
	/// <param name="index">Index.</param>
	private void SelectHighlight(int index)
	{
		for(int i = 0; i < mTabButtonList.Count; i++)
		{
			// Each clone needs a HighlightController, which it gets from the template.
			mTabButtonList[i].GetComponent<HighlightController>().SetHighlight(i == index);
		}
	}
}

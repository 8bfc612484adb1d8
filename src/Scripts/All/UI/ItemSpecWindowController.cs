/*
 * Fills an item detail window from values passed to ShowItem: the name, the rank, the nonzero main
 * stats, the elemental and ailment resistances, and the enchant slots. For the other-item kind it
 * swaps the stat frame for a description-only view. It keeps the shown item's tag and skill lists
 * so the skill and lock buttons can report them to the listener. Two page buttons switch between
 * the status panel and the resist panel. ResetView puts placeholders back, and both ShowItem and
 * ResetView finish by checking whether the description needs a scrollbar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using MyLib;

public class ItemSpecWindowController : MonoBehaviour {
	[SerializeField] private GameObject mNormalFrame;
	[SerializeField] private GameObject mStatusPanel;
	[SerializeField] private GameObject mResistPanel;
	[SerializeField] private Button mSkillButton;
	[SerializeField] private Button mLockButton;
	[SerializeField] private Button mPageOneButton;
	[SerializeField] private Button mPageTwoButton;
	[SerializeField] private Text mItemName;
	[SerializeField] private Text mItemRank;
	[SerializeField] private Text mMainStatus;
	[SerializeField] private Text mMainStatusLabel;
	[SerializeField] private Text[] mSValues;
	[SerializeField] private Text mSubStatus1;
	[SerializeField] private Text mSubStatus2;
	[SerializeField] private Text[] mERegists;
	[SerializeField] private Text[] mARegists;
	[SerializeField] private Text mDescription;

	[SerializeField] private Text mDescriptionForOnlyUseItem;
	[SerializeField] protected GameObject mScrollView;
	[SerializeField] protected Scrollbar mScrollbar;

	private static readonly int PANEL_NONE = -1;
	private static readonly int PANEL_1 = 1;
	private static readonly int PANEL_2 = 2;

	private static readonly int INVALID_TAG = -1;

	/// <summary>
	/// Holds INVALID_TAG until ShowItem runs and again after ResetView; while it does, lock clicks
	/// are ignored.
	/// </summary>
	private int mTag = INVALID_TAG;

	private List<int> mSkillIds;
	private List<int> mSkillLevels;

	/// <summary>
	/// Starts at PANEL_1, and DispPanelSwitch only toggles panels when this changes, so the panels'
	/// initial active states must match page one.
	/// </summary>
	private int mNowDispPanel = PANEL_1;
	private bool mIsEnableLockButton;
	private HighlightController mLockButtonHighlight;

	private ItemSpecWindowEventListener mListener;
	/// <summary>
	/// Starts false, so a first DispSpcialPanel(false) does nothing; the normal frame must already
	/// be active in the prefab.
	/// </summary>
	private bool mIsSpecialPanel;

	/// <summary>
	/// Cached here because ShowItem and ResetView use the highlight and may be called before Start.
	/// </summary>
	void Awake() {
		mLockButtonHighlight = mLockButton.GetComponent<HighlightController>();
	}

	/// <summary>
	/// Labels and wires the buttons once; the page buttons go through OnSwitchStatusPanel, which
	/// ignores a click on the page already shown.
	/// </summary>
	void Start() {
		mSkillButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_SKILL);
		mSkillButton.onClick.AddListener(OnClickSkillButton);

		mLockButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_LOCK);
		mLockButton.onClick.AddListener(OnClickLockButton);

		mPageOneButton.onClick.AddListener(() => OnSwitchStatusPanel(PANEL_1) );
		mPageTwoButton.onClick.AddListener(() => OnSwitchStatusPanel(PANEL_2));
	}

	public void SetItemSpecWindowEventListener(ItemSpecWindowEventListener listener) {
		mListener = listener;
	}

	/// <summary>
	/// ShowItem updates the lock highlight only while this is true.
	/// </summary>
	public void SetEnableLockButton(bool enable) {
		mIsEnableLockButton = enable;
		mLockButton.gameObject.SetActive(enable);
	}

	/// <summary>
	/// Changes nothing when name, description or status is null. For normal items skillIds must be
	/// non-null, and enchantLevels needs at least as many entries as enchantIds.
	/// </summary>
	public void ShowItem(int tag, string name, string description, Status status, int itemKindFlg, int itemRank, List<int> skillIds, List<int> skillLevels, List<int> enchantIds, List<int> enchantLevels, bool isLock) {
		if (name == null || description == null || status == null) {
			return;
		}

		mTag = tag;
		this.mSkillIds = skillIds;
		this.mSkillLevels = skillLevels;

		mItemName.text = name;
		mItemRank.text = string.Empty;

		// Use-only items show just the description; the stats, enchants and skill button keep
		// their previous state, and the rank stays blank.
		if(itemKindFlg == Define.DB_OTHER_ITEM_KIND_FLG) {
			DispSpcialPanel(true);
			mDescriptionForOnlyUseItem.text = description;
		} else {
			DispSpcialPanel(false);


			mDescription.text = description;

			StringBuilder mainSttLabel = new StringBuilder();
			StringBuilder mainSttValues = new StringBuilder();

			TextManager.KEY[] mainStatusLabels = { TextManager.KEY.LABEL_HP, TextManager.KEY.LABEL_STR, TextManager.KEY.LABEL_VIT, TextManager.KEY.LABEL_INT, TextManager.KEY.LABEL_AGI, TextManager.KEY.LABEL_DEX, TextManager.KEY.LABEL_LUK };
			int[] mainStatusValue = { status.hp, status.str, status.vit, status.intl, status.agi, status.dex, status.luk };

			// Zero stats are skipped in both builders, so labels and values stay line for line;
			// e.g. hp 50, str 0, vit -3 gives the HP and VIT labels and the values "+50" and "-3"
			// (with Define.PLUS as the plus sign).
			for(int i = 0; i < mainStatusValue.Length; i++) {
				int value = mainStatusValue[i];
				if(value == 0) {
					continue;
				}

				mainSttLabel.Append(TextManager.Get(mainStatusLabels[i]));
				mainSttLabel.Append(Define.ENTER);

				mainSttValues.Append(GetStatusValueString(value));
				mainSttValues.Append(Define.ENTER);
			}

			mMainStatusLabel.text = mainSttLabel.ToString();
			mMainStatus.text = mainSttValues.ToString();


			int[] eResetValues = new int[] { status.fireRes, status.waterRes, status.thunderRes, status.windRes, status.earthRes, status.lightRes, status.darkRes };
			int[] aResetValues = new int[] { status.poisonRes, status.paralysisRes, status.blindRes, status.sleepRes, status.panicRes, status.silentRes, status.deathRes };

			// Both resist arrays are indexed up to mERegists.Length, so mARegists and the
			// seven-entry value arrays must be at least that long.
			for(int i = 0; i < mERegists.Length; i++) {
				mERegists[i].text = GetStatusValueString(eResetValues[i]);
				mARegists[i].text = GetStatusValueString(aResetValues[i]);
			}

			// A rank of 0 or below leaves the rank text blank.
			if(itemRank > 0) {
				mItemRank.text = new StringBuilder().Append(TextManager.Get(TextManager.KEY.LABEL_RANK)).Append(itemRank).ToString();
			}

			SetEnchantText(enchantIds, enchantLevels);

			bool isExistSkill = IsExistSkill(skillIds);
			// SetActive is called only when the wanted state differs from the current one.
			if(isExistSkill != mSkillButton.gameObject.activeSelf) {
				mSkillButton.gameObject.SetActive(isExistSkill);
			}
		}

		if (mIsEnableLockButton) {
			mLockButtonHighlight.SetHighlight(isLock);
		}

		ScrollAreaCheck();
	}

	/// <summary>
	/// Slots 0–2 append to mSubStatus1 and slots 3–5 to mSubStatus2; each slot adds a name line and
	/// a point line. At most six enchant ids fit the slot arrays.
	/// </summary>
	private void SetEnchantText(List<int> enchantIds, List<int> enchantLevels) {
		MyDatabase database = MyDatabase.Instance;
		EnchantMasterTable table = database.GetEnchantMasterTable();
		TextMasterTable textTable = database.GetTextMasterTable();

		StringBuilder enchantStatusNames1 = new StringBuilder();
		StringBuilder enchantStatusNames2 = new StringBuilder();
		StringBuilder[] enchantStatus = { enchantStatusNames1, enchantStatusNames1, enchantStatusNames1,
			enchantStatusNames2, enchantStatusNames2, enchantStatusNames2 };
		Text[] enchantTexts = {mSubStatus1, mSubStatus1, mSubStatus1, mSubStatus2, mSubStatus2, mSubStatus2};
		for(int i = 0; i< enchantIds.Count; i++) {
			int id = enchantIds[i];
			int level = enchantLevels[i];

			string enchantName;
			string enchantPoint;

			// An id of 0 or below marks an empty slot: a hyphen with an empty point line.
			if(id > 0) {
				// Resolves the name through the enchant master's nameId, then the text master's
				// define key.
				enchantName = TextManager.Get(textTable.SelectFromPrimaryKey(table.SelectFromPrimaryKey(id).nameId).define);
				enchantPoint = ResourceManager.GetEnchantPointText(id, level);
			} else {
				enchantName = Define.HYPHEN;
				enchantPoint = string.Empty;
			}

			enchantStatus[i].Append(enchantName);
			enchantStatus[i].Append(Define.ENTER);

			enchantStatus[i].Append(enchantPoint);
			enchantStatus[i].Append(Define.ENTER);
		}
	
		mSubStatus1.text = enchantStatusNames1.ToString();
		mSubStatus2.text = enchantStatusNames2.ToString();
	}

	/// <summary>
	/// True if any id is positive; an empty list gives false.
	/// </summary>
	private bool IsExistSkill(List<int> skillIds) {
		foreach(int id in skillIds) {
			if(id > 0) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Positive values get Define.PLUS in front, negative values keep their own minus sign, and
	/// zero becomes a hyphen; e.g. 5 gives PLUS then "5", and -5 gives "-5".
	/// </summary>
	public static string GetStatusValueString(int value) {
		string symbol;
		if(value > 0) {
			symbol = Define.PLUS;
		} else if(value < 0) {
			symbol = string.Empty;
		} else {
			return Define.HYPHEN;
		}

		return symbol + value;
	}

	/// <summary>
	/// Without a listener no sound plays. Passes the lists from the last ShowItem, which ResetView
	/// does not clear.
	/// </summary>
	private void OnClickSkillButton() {
		if(mListener != null) {
			BgmManager.PlaySound(Define.SOUND_BUTTON);
			mListener.OnClickSkillButton(mTag, mSkillIds, mSkillLevels);
		}
	}

	/// <summary>
	/// The highlight is flipped locally after notifying, rather than read back from a stored lock
	/// state.
	/// </summary>
	private void OnClickLockButton() {
		if (mListener != null && mTag != INVALID_TAG) {
			BgmManager.PlaySound(Define.SOUND_LOCK);

			mListener.OnClickLockButton(mTag);
			mLockButtonHighlight.SetHighlight(!mLockButtonHighlight.IsVisibleHighlight());
		}
	}

	private void OnSwitchStatusPanel(int panel) {
		if (mNowDispPanel != panel) {
			BgmManager.PlaySound(Define.SOUND_BUTTON);
			DispPanelSwitch(panel);
		}
	}

	/// <summary>
	/// The same guard as OnSwitchStatusPanel, so the method can be called directly and repeated
	/// calls do nothing.
	/// </summary>
	private void DispPanelSwitch(int panel) {
		if(mNowDispPanel != panel) {
			mNowDispPanel = panel;

			mStatusPanel.SetActive(panel == PANEL_1);
			mResistPanel.SetActive(panel == PANEL_2);
		}
	}

	/// <summary>
	/// Repeated calls with the same value skip the SetActive calls.
	/// </summary>
	private void DispSpcialPanel(bool visible) {
		if(mIsSpecialPanel != visible) {
			mIsSpecialPanel = visible;

			mNormalFrame.gameObject.SetActive(!visible);
			mDescriptionForOnlyUseItem.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// Keeps mSkillIds, mSkillLevels and the current page, and clears the highlight even when the
	/// lock button is disabled.
	/// </summary>
	public void ResetView() {
		mTag = INVALID_TAG;

		mItemName.text = Define.HYPHEN;
		mItemRank.text = string.Empty;

		mMainStatusLabel.text = Define.HYPHEN;
		mMainStatus.text = string.Empty;

		mSubStatus1.text = string.Empty;
		mSubStatus2.text = string.Empty;

		for(int i = 0; i < mERegists.Length; i++) {
			mERegists[i].text = GetStatusValueString(0);
			mARegists[i].text = GetStatusValueString(0);
		}

		mDescription.text = Define.HYPHEN;

		mSkillButton.gameObject.SetActive(false);
		mLockButtonHighlight.SetHighlight(false);

		ScrollAreaCheck();
		DispSpcialPanel(false);
	}

	/// <summary>
	/// The area height is 405 plus the scroll view's sizeDelta.y; e.g. sizeDelta.y -100 gives 305,
	/// so a description 320 high turns the scrollbar on. A non-positive area never scrolls. When
	/// scrolling, a line break is appended to the description.
	/// </summary>
	private void ScrollAreaCheck() {
		float scrollAreaHeight = GetScrollAreaHeight();
		bool useScroll = scrollAreaHeight > 0f ? mDescription.preferredHeight >= scrollAreaHeight : false;

		mScrollbar.gameObject.SetActive(useScroll);
		mScrollbar.value = 1f;

		if (useScroll) {
			mDescription.text += Define.ENTER;
		}
	}

	private float GetScrollAreaHeight() {
		return GetHeight() + mScrollView.GetComponent<RectTransform>().sizeDelta.y;
	}

	private float GetHeight() {
		return 405f;
	}
}

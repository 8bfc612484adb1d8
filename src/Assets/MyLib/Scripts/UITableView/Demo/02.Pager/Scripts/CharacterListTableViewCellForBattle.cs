/*
 * Shows one battle row and skips redrawing values that have not changed since the last update. HP,
 * max HP, SP and current position are each compared against a cached field. Icon, name, sex,
 * level, race and job redraw only when the original position id changes, a forced update is
 * requested, or the original id is 0. The selection highlight and state icons are redone every
 * time.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Define = MyLib.Define;
using TextManager = MyLib.TextManager;

[RequireComponent(typeof(Button))]
public class CharacterListTableViewCellForBattle : TableViewCell<CharacterListTableDataForBattle>
{
	public UnityAction mClickEvent;
	/// <summary>
	/// Starting at -1 means the first update writes HP and SP text unless the incoming value is
	/// itself -1.
	/// </summary>
	private int mHpVal = -1;
	private int mOrgPositionId, mNowPositionId;
	private int mHpMaxVal;
	private int mSpVal = -1;
    [SerializeField]
    private Image mIcon;
    [SerializeField]
    private Image mPositionNum;
    [SerializeField]
    private Text mName;
    [SerializeField]
    private Text mHpLabel;
    [SerializeField]
    private Text mHp;
    [SerializeField]
    private Text mHpMax;
    [SerializeField]
    private Text mLevelLabel;
    [SerializeField]
    private Text mLevel;
    [SerializeField]
    private Text mSpLabel;
    [SerializeField]
    private Text mSp;
    [SerializeField]
    private Text mSex;
    [SerializeField]
    private Text mRace;
    [SerializeField]
    private Text mJob;
	[SerializeField]
	private Image mHighlight;
    [SerializeField]
    private Image mBuff1;
    [SerializeField]
    private Image mBuff2;
    [SerializeField]
    private Image mBuff3;
    [SerializeField]
    private Image mBuff4;
    [SerializeField]
    private Image mBuff5;
    [SerializeField]
    private Image mBuff6;

    void Start()
    {
        mLevelLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_LEVEL);
        mSpLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_SP);
        mHpLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_HP);
    }

    public override void UpdateContent(CharacterListTableDataForBattle itemData)
    {
		int hp = itemData.mHp;
		int hpMax = itemData.mHpMax;

		if (mHpVal != hp) {
			mHpVal = hp;

			StringBuilder sb = new StringBuilder();
			// HP under 30% of max is wrapped in red rich-text tags: with max 100, 29 is red and 30
			// is not.
			if (hp < hpMax * 0.3f) {
				sb.Append("<color=red>");
				sb.Append(hp);
				sb.Append("</color>");
			} else {
				sb.Append(hp);
			}
			mHp.text = sb.ToString();
		}
		if (mHpMaxVal != hpMax) {
			mHpMaxVal = hpMax;
			mHpMax.text = hpMax.ToString ();
		}

		// An original position id of 0 makes this block run on every update. mIsForceUpdate is
		// cleared on the data, so a forced redraw happens only once.
		if (mOrgPositionId != itemData.mOrgPositionId || itemData.mIsForceUpdate || itemData.mOrgPositionId == 0) {
			mOrgPositionId = itemData.mOrgPositionId;
			itemData.mIsForceUpdate = false;
	
			// An mKind other than 0 or 1 keeps the previous sprite.
			if (itemData.mKind == 0) {
				mIcon.sprite = StatusUtil.GetCharactersIcon (itemData.mRaceId, itemData.mSex);
			} else if (itemData.mKind == 1) {
				mIcon.sprite = ResourceManager.GetEnemyIcon (itemData.mIconId);
			}

			mName.text = itemData.mName;
			mHpMax.text = hpMax.ToString();
			mSex.text = StatusUtil.GetSexText(itemData.mSex);
			// When StatusUtil returns Define.HYPHEN, sex is hidden, and level and SP are hidden
			// together with their labels.
			bool sexVisible = !Define.HYPHEN.Equals (mSex.text);
			mSex.gameObject.SetActive (sexVisible);
			mLevel.text = StatusUtil.GetLevelText(itemData.mLevel);
			bool levelVisible = !Define.HYPHEN.Equals (mLevel.text);
			mLevel.gameObject.SetActive (levelVisible);
			mLevelLabel.gameObject.SetActive (levelVisible);

			string raceText, jobText;
			StatusUtil.GetRaceTextAndJobText (itemData.mRaceId, itemData.mJobId, out raceText, out jobText);
			mRace.text = raceText;
			mJob.text = jobText;
		}

		// A position of 0 or less hides the number and resets the cache, so the next positive id
		// redraws even if it equals the old one.
		if (itemData.mNowPositionId > 0) {
			if (mNowPositionId != itemData.mNowPositionId) {
				mNowPositionId = itemData.mNowPositionId;
				mPositionNum.gameObject.SetActive (true);
				mPositionNum.sprite = StatusUtil.GetNumIcon (itemData.mNowPositionId);
			}
		} else {
			mNowPositionId = 0;
			mPositionNum.gameObject.SetActive (false);
		}

		if (mSpVal != itemData.mSp) {
			mSpVal = itemData.mSp;
			mSp.text = StatusUtil.GetSpText(itemData.mSp);
			bool spVisible = !Define.HYPHEN.Equals (mSp.text);
			mSp.gameObject.SetActive (spVisible);
			mSpLabel.gameObject.SetActive (spVisible);
		}

		mHighlight.gameObject.SetActive(itemData.mIsSelect);

        // The buff row is updated only when mBuff1 is assigned. All six images are hidden first so
        // that states no longer in the list disappear.
        if (mBuff1 != null)
        {
            Image[] buffs = new Image[] { mBuff6, mBuff5, mBuff4, mBuff3, mBuff2, mBuff1 };
            for (int i = 0; i < buffs.Length; ++i)
            {
                buffs[i].gameObject.SetActive(false);
            }

            List<int> idList = itemData.mAddStateIconIdList;
            if (idList != null && idList.Count > 0)
            {
                // At most the first six ids are used, filled from mBuff6 toward mBuff1 in reverse
                // id order. With two ids, id[1] goes to mBuff6 and id[0] to mBuff5. With eight
                // ids, ids 5 down to 0 fill mBuff6 through mBuff1.
                int maxIndex = Mathf.Min(buffs.Length, idList.Count) - 1;

                int index = 0;
                for (int i = maxIndex; i >= 0; --i)
                {
                    buffs[index].sprite = ResourceManager.GetAddStateIcon(idList[i]);
                    buffs[index].gameObject.SetActive(true);
                    index++;
                }
            }
        }

		mClickEvent = itemData.mClickEvent;
    }

    protected override void OnClickInvoke()
    {
        if(mClickEvent != null){
			mClickEvent();
        }
    }
}

/*
 * Row data for one CharacterListTableViewCellForBattle: mKind 0 draws a character icon and 1 an
 * enemy icon, and the cell clears mIsForceUpdate after a full redraw.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public class CharacterListTableDataForBattle
{
    public int mItemId;
    public int mOrgPositionId;
    public int mNowPositionId;
    public string mName;
    public int mHp;
    public int mHpMax;
    public int mSex;
    public int mLevel;
    public int mSp;
    public int mRaceId;
    public int mJobId;
    public bool mIsSelect;
    public UnityAction mClickEvent;
    public int mKind;
    public int mIconId;
    public List<int> mAddStateIconIdList;
    public bool mIsForceUpdate;

    /// <summary>
    /// Undoes any position change by copying mOrgPositionId back.
    /// </summary>
    public void ResetPositionId()
    {
        mNowPositionId = mOrgPositionId;
    }
}

/*
 * Plain row data for one CharacterListTableViewCell; an mPositionNum of 0 or less hides the
 * position icon.
 */
using UnityEngine;
using UnityEngine.Events;

public class CharacterListTableData
{
    public int mItemId;
    public int mPositionNum;
    public string mName;
    public int mSex;
    public int mLevel;
    public int mSp;
    public int mRaceId;
    public int mJobId;
    public UnityAction mClickEvent;
    public bool isHighlight;
}

/*
 * Base for the battle-scene status panel that pages through a list of characters. ShowStatus
 * stores the list, the start index and a return callback. Each change of index calls the
 * subclass's OnShowStatus, which reads GetSelectedData and fills the labels through SetCharInfo
 * and SetStatus. The left and right cursors wrap around the list, and the return button runs the
 * stored callback. Init must run once before use, because the base scene setup waits for it.
 */
using MyLib;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class AbstractOptionStatusPanelController : AbstractBattleSceneController {
    [SerializeField]
    Button mLeftCursorButton;

    [SerializeField]
    Button mRightCursorButton;

    [SerializeField]
    Button mReturnButton;

    [SerializeField]
    Image mIcon;

    [SerializeField]
    Image mPositionNum;

    [SerializeField]
    Text mName;

    [SerializeField]
    Text mSex;

    [SerializeField]
    Text mLevel;

    [SerializeField]
    Text mSp;

    [SerializeField]
    Text mRace;

    [SerializeField]
    Text mJob;

    [SerializeField]
    Text mHp;

    [SerializeField]
    Text mStr;

    [SerializeField]
    Text mVit;

    [SerializeField]
    Text mInt;

    [SerializeField]
    Text mAgi;

    [SerializeField]
    Text mDex;

    [SerializeField]
    Text mLuk;

    [SerializeField]
    Text mE1;

    [SerializeField]
    Text mE2;

    [SerializeField]
    Text mE3;

    [SerializeField]
    Text mE4;

    [SerializeField]
    Text mE5;

    [SerializeField]
    Text mE6;

    [SerializeField]
    Text mE7;

    [SerializeField]
    Text mA1;

    [SerializeField]
    Text mA2;

    [SerializeField]
    Text mA3;

    [SerializeField]
    Text mA4;

    [SerializeField]
    Text mA5;

    [SerializeField]
    Text mA6;

    [SerializeField]
    Text mA7;

    protected abstract void OnInit();

    protected abstract void OnShowStatus();

    private List<CharacterListTableDataForBattle> mDataList;

    private int mSelectedIndex;

    private UnityEngine.Events.UnityAction mReturnAction;

    private bool mIsInit = false;

    /// <summary>
    /// Left empty so the base Start runs only from Init and not automatically.
    /// </summary>
    protected override void Start() {
    }

    public virtual void Init() {
        // The guard keeps repeated Init calls from adding duplicate button listeners.
        if (!mIsInit) {
            base.Start();

            mLeftCursorButton.onClick.AddListener(OnClickLeftCursor);
            mRightCursorButton.onClick.AddListener(OnClickRightCursor);

            // The label is set on the button's child named "Text".
            mReturnButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_RETURN);
            mReturnButton.onClick.AddListener(OnClickReturnButton);

            OnInit();

            mIsInit = true;
        }
    }

    /// <summary>
    /// Fills all four header labels, showing the floor and rest counts against the dungeon's
    /// totals.
    /// </summary>
    public void SetHeaderInfo(DungeonMasterData dungeonData, int nowFloorNum, int restableNum, int actionSetNum, int actionTurnNum) {
        SetHeaderDungeonNameLabel(TextManager.Get(MyDatabase.Instance.GetTextMasterTable().SelectFromPrimaryKey(dungeonData.nameId).define));
        SetHeaderFloorLabel(nowFloorNum, dungeonData.floorNum);
        SetHeaderTurnLabel(actionSetNum, actionTurnNum);
        SetHeaderRestableLabel(restableNum, dungeonData.restNum);
    }

    /// <summary>
    /// Sets only the name and turn labels; the floor and restable labels keep what they had.
    /// </summary>
    public void SetHeaderInfo(string headerName, int actionSetNum, int actionTurnNum)
    {
        SetHeaderDungeonNameLabel(headerName);
        SetHeaderTurnLabel(actionSetNum, actionTurnNum);
    }



    /// <summary>
    /// Must be called before the cursor or return buttons are used, since they read the list and
    /// callback stored here.
    /// </summary>
    public void ShowStatus(List<CharacterListTableDataForBattle> dataList, int index, UnityEngine.Events.UnityAction returnAction) {
        mReturnAction = returnAction;
        mDataList = dataList;

        ShowStatus(index);
    }

    private void ShowStatus(int index) {
        mSelectedIndex = index;

        OnShowStatus();
    }

    protected CharacterListTableDataForBattle GetSelectedData() {
        // The index stays inside the list as long as the one given to ShowStatus does, because the
        // cursors wrap instead of stepping outside.
        return mDataList[mSelectedIndex];
    }

    protected void SetCharInfo(Sprite icon, Sprite num, string name, string sex, string level, string sp, int raceId, int jobId) {
        mIcon.sprite = icon;
        mPositionNum.sprite = num;
        mName.text = name;
        mSex.text = sex;
        mLevel.text = level;
        mSp.text = sp;

        string raceText, jobText;
        // StatusUtil turns the race and job ids into display text.
        StatusUtil.GetRaceTextAndJobText(raceId, jobId, out raceText, out jobText);
        mRace.text = raceText;
        mJob.text = jobText;
    }

    protected void SetStatus(Status data) {
        mHp.text = "" + data.hp;
        mStr.text = "" + data.str;
        mVit.text = "" + data.vit;
        mInt.text = "" + data.intl;
        mAgi.text = "" + data.agi;
        mDex.text = "" + data.dex;
        mLuk.text = "" + data.luk;

        // E1 to E7 show the elemental resistances in this order: fire, water, thunder, wind,
        // earth, light, dark.
        mE1.text = "" + data.fireRes;
        mE2.text = "" + data.waterRes;
        mE3.text = "" + data.thunderRes;
        mE4.text = "" + data.windRes;
        mE5.text = "" + data.earthRes;
        mE6.text = "" + data.lightRes;
        mE7.text = "" + data.darkRes;

        // A1 to A7 show the ailment resistances: poison, paralysis, blind, sleep, panic, silent,
        // death.
        mA1.text = "" + data.poisonRes;
        mA2.text = "" + data.paralysisRes;
        mA3.text = "" + data.blindRes;
        mA4.text = "" + data.sleepRes;
        mA5.text = "" + data.panicRes;
        mA6.text = "" + data.silentRes;
        mA7.text = "" + data.deathRes;
    }

    private void OnClickLeftCursor() {
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        int nextIndex = mSelectedIndex - 1;
        // Wraps to the last entry: with 3 characters, left from 0 goes to 2, and with one
        // character it stays at 0.
        if (nextIndex < 0) {
            nextIndex = mDataList.Count - 1;
        }
        ShowStatus(nextIndex);
    }

    private void OnClickRightCursor() {
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        int nextIndex = mSelectedIndex + 1;
        // Wraps to the first entry: with 3 characters, right from 2 goes to 0.
        if (nextIndex >= (mDataList.Count)) {
            nextIndex = 0;
        }
        ShowStatus(nextIndex);
    }

    private void OnClickReturnButton() {
        BgmManager.PlaySound(Define.SOUND_BUTTON);
        mReturnAction();
    }
}

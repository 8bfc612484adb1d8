/*
 * Drives a skill screen made of a tab panel, a two-column item table and a skill spec window.
 * Passing this controller to SetTabButtons makes it the tab listener. OnChangeTab then clears the
 * table with a scroll reset and has the subclass refill it through OnUpdateItemList, while
 * UpdateItemList does the same and keeps the scroll position. Clicking a row plays a sound and
 * calls SetSkillSpec, which marks the row selected, records the selected id and level, and fills
 * the spec window. ResetSkillSpec sets both back to -1 and clears the window.
 */
using MyLib;
using UnityEngine;
using UnityEngine.Events;

public abstract class AbstractSkillSetController : AbstractReturnButtonController, OnlyButtonTabPanelEventListener
{
    [SerializeField]
    private GameObject mSpecWindow;
    [SerializeField]
    private GameObject mTabPanel;
    [SerializeField]
    private GameObject mTableView;

    private OnlyButtonTabPanelController mTabPanelController;
    private ItemSpecTwinTableViewController mTvc;
    private SkillSpecWindowController mWindowController;

    /// <summary>
    /// Both fields stay at INVAILD_ID (-1) until a skill is shown, and ResetSkillSpec sets them
    /// back to it.
    /// </summary>
    private int mSelectedSkillId = INVAILD_ID;
    private int mSelectedSkillLevel = INVAILD_ID;
    private static readonly int INVAILD_ID = -1;

    protected override void Start()
    {
        base.Start();

        mTabPanelController = mTabPanel.GetComponent<OnlyButtonTabPanelController>();
        mTvc = mTableView.GetComponent<ItemSpecTwinTableViewController>();
        mWindowController = mSpecWindow.GetComponent<SkillSpecWindowController>();
    }

    //skil---------------------------
    protected int GetSelectedSkillId()
    {
        return mSelectedSkillId;
    }

    protected int GetSelectedSkillLevel()
    {
        return mSelectedSkillLevel;
    }

    //tab---------------------------
    public int GetSelectedTabIndex()
    {
        return mTabPanelController.GetSelectedTabIndex();
    }

    protected void SetTabButtons(string[] labels)
    {
        // Registers this object as the listener, so tab changes arrive at OnChangeTab.
        mTabPanelController.SetTabButtons(labels, this);
    }

    //テーブルビュー-----------------------------------
    protected void AddItemData(int id, string name, int level, string info)
    {
        ItemSpecTableData d = new ItemSpecTableData();
        d.mItemId = id;
        d.mItemName = name;
        d.mItemLevel = level;
        d.mIsRefineable = true;
        d.mItemInfo = info;
        // Rows added with one level click through the two-argument OnClickMenuButton, and rows
        // added with a next level use the three-argument one.
        d.mClickEvent = () => OnClickMenuButton(id, level);

        mTvc.AddItemData(d);
    }


    protected void AddItemData(int id, string name, int nowlevel, int nextLevel, string info)
    {
        ItemSpecTableData d = new ItemSpecTableData();
        d.mItemId = id;
        d.mItemName = name;
        d.mItemLevel = nowlevel;
        d.mNextLevel = nextLevel;
        d.mIsRefineable = true;
        d.mItemInfo = info;
        d.mClickEvent = () => OnClickMenuButton(id, nowlevel, nextLevel);

        mTvc.AddItemData(d);
    }

    protected void AddTopItemData(int id, string name, int level, string info)
    {
        ItemSpecTableData d = new ItemSpecTableData();
        d.mItemId = id;
        d.mItemName = name;
        d.mItemLevel = level;
        d.mIsRefineable = true;
        d.mItemInfo = info;
        d.mClickEvent = () => OnClickMenuButton(id, level);

        // Inserts at index 0, so the row appears first.
        mTvc.AddItemData(d, 0);
    }

    //---------------------------------

    private void UpdateContents()
    {
        mTvc.UpdateContents();
    }

    private void ClearItemData(bool isScrollPosReset)
    {
        mTvc.ClearItemData(isScrollPosReset);
    }

    public virtual void OnChangeTab(int index)
    {
        // An override that skips this base call leaves the list unrebuilt on tab change.
        UpdateItemListWithScrollPosReset();
    }

    private void UpdateItemListWithScrollPosReset()
    {
        int tabIndex = GetSelectedTabIndex();
        Log.I("AbstractSkillSetController#UpdateItemListWithScrollPosReset tabIndex=" + tabIndex);

        //リストを更新
        ClearItemData(true);
        // The subclass refills the emptied table for the current tab before the display refresh.
        OnUpdateItemList(tabIndex);

        //表示を更新
        UpdateContents();
    }

    protected void UpdateItemList()
    {
        // Same rebuild as on a tab change, but clearing with false keeps the current scroll
        // position.
        int tabIndex = GetSelectedTabIndex();
        Log.I("AbstractSkillSetController#UpdateItemList tabIndex=" + tabIndex);

        //リストを更新
        ClearItemData(false);
        OnUpdateItemList(tabIndex);

        //表示を更新
        UpdateContents();
    }

    protected override void OnClickReturnButton()
    {
        Log.I("AbstractSkillSetController#OnClickReturnButton");
        BgmManager.PlaySound(Define.SOUND_CANCEL);
        // Plays the cancel sound and goes back one scene.
        LoadSceneManager.BackScene();
    }

    protected virtual void OnClickMenuButton(int id, int level)
    {
        Log.I("AbstractSkillSetController#OnClickMenuButton id=" + id + ", level=" + level);
        BgmManager.PlaySound(Define.SOUND_BUTTON);
        SetSkillSpec(id, level);
    }

    protected virtual void OnClickMenuButton(int id, int nowLevel, int nextLevel)
    {
        Log.I("AbstractSkillSetController#OnClickMenuButton id=" + id + ", nowLevel=" + nowLevel + ", nextLevel=" + nextLevel);
        BgmManager.PlaySound(Define.SOUND_BUTTON);
        SetSkillSpec(id, nowLevel, nextLevel);
    }


    //specWindowに情報をセットする
    protected void SetSkillSpec(int skillId, int skillLevel)
    {
        // The one-level form passes the same level as both the current and the displayed level.
        SetSkillSpec(skillId, skillLevel, skillLevel);
    }

    /// <param name="skillId"></param>
    /// <param name="nowLevel"></param>
    /// <param name="dispLevel">表示モードの場合は入手できるスキルレベル、製作する場合は現在のスキルレベル</param>
    protected void SetSkillSpec(int skillId, int nowLevel, int dispLevel)
    {
        //クリックしたアイテムのアウトラインを表示する
        SelectItem(skillId);

        // The selection is recorded even when no row matches skillId. The stored level is
        // dispLevel, not nowLevel.
        mSelectedSkillId = skillId;
        mSelectedSkillLevel = dispLevel;
        mWindowController.SetSkillSpec(skillId, nowLevel, dispLevel);
    }

    /// <summary>
    /// ウィンドウの表示をリセット
    /// </summary>
    protected void ResetSkillSpec() {
        mSelectedSkillId = INVAILD_ID;
        mSelectedSkillLevel = INVAILD_ID;
        mWindowController.ResetSkillSpec();
    }

    //idが合致する要素のアウトラインを表示する
    //合致しなかったら false
    protected bool SelectItem(int id)
    {
        bool isResult = false;

        //テーブルビューの要素から検索
        var itemDataList = mTvc.GetItemDataList();
        foreach (var itemData in itemDataList)
        {
            // Every row is rewritten: matching ids become selected and all others are deselected,
            // so several rows sharing the id are all selected. The table is refreshed once after
            // the loop.
            bool b = (itemData.mItemId == id);
            itemData.mIsSelect = b;
            if (b)
            {
                isResult = true;
            }
        }
        UpdateContents();

        // Returns false only when no row had the id, in which case every row ends up deselected.
        return isResult;
    }

    //--------------------------------------

    protected abstract void OnUpdateItemList(int tabIndex);
}

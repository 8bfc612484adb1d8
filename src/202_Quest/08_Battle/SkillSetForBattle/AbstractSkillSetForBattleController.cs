/*
 * Base controller for picking battle skills. Init runs once and wires the tab panel, the twin
 * table view and the skill spec window, then subclasses fill the rows for each tab through
 * OnUpdateItemList. Clicking a row plays the button sound, marks that row selected and shows its
 * skill in the spec window. The chosen id and level stay available to subclasses until
 * ResetSkillSpec. A tab change rebuilds the list with the scroll position reset, while
 * UpdateItemList rebuilds it in place.
 */
using MyLib;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class AbstractSkillSetForBattleController : BaseMonoBehaviour,
   OnlyButtonTabPanelEventListener{

    // スキル詳細ウィンドウ
    [SerializeField]
    private GameObject mSpecWindow;

    // タブパネル
    [SerializeField]
    private GameObject mTabPanel;

    // テーブルビュー
    [SerializeField]
    private GameObject mTableView;

    /// <summary>
    /// Marks the selected skill id and level as unset.
    /// </summary>
    private static readonly int INVAILD_ID = -1;

    private OnlyButtonTabPanelController mTabPanelController;

    private ItemSpecTwinTableViewController mTvc;

    private SkillSpecWindowController mWindowController;

    private int mSelectedSkillId = INVAILD_ID;

    private int mSelectedSkillLevel = INVAILD_ID;

    private bool mIsInit;

    protected abstract void OnInit();

    protected abstract void OnUpdateItemList(int tabIndex);

    public void Init() {
        // Components are fetched before OnInit, so subclass setup can already call SetTabButtons
        // and the AddItemData methods. Later calls do nothing.
        if (!mIsInit) {
            mTabPanelController = mTabPanel.GetComponent<OnlyButtonTabPanelController>();
            mTvc = mTableView.GetComponent<ItemSpecTwinTableViewController>();
            mWindowController = mSpecWindow.GetComponent<SkillSpecWindowController>();

            OnInit();

            mIsInit = true;
        }
    }

    /// <summary>
    /// 選択されているスキルのIDを取得する
    /// </summary>
    /// <returns>The selected skill identifier.</returns>
    protected int GetSelectedSkillId() {
        // Holds -1 until a row is clicked or SetSkillSpec is called, and again after
        // ResetSkillSpec.
        return mSelectedSkillId;
    }

    protected int GetSelectedSkillLevel() {
        return mSelectedSkillLevel;
    }

    /// <summary>
    /// 選択されているタブのインデックスを取得する
    /// </summary>
    /// <returns>選択されているタブのインデクス.</returns>
    public int GetSelectedTabIndex() {
        return mTabPanelController.GetSelectedTabIndex();
    }

    /// <summary>
    /// 選択されたタブのインデクスを初期値に戻す
    /// </summary>
    public void InitSelectedTabIndex() {
        mTabPanelController.InitSelectedTabIndex();
    }

    /// <summary>
    /// タブ用のボタンのテキストを設定
    /// </summary>
    /// <param name="labels">Labels.</param>
    protected void SetTabButtons(string[] labels) {
        // Registers this controller as the tab listener, so tab presses reach OnChangeTab.
        mTabPanelController.SetTabButtons(labels, this);
    }

    /// <summary>
    /// 表示用データを追加する
    /// 最後に挿入される
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="name">Name.</param>
    /// <param name="level">Level.</param>
    /// <param name="info">Info.</param>
    protected void AddItemData(int id, string name, int level, string info) {
        // The click handler captures this row's id and level, so clicking the row passes them to
        // OnClickMenuButton.
        ItemSpecTableData tableData = new ItemSpecTableData() {
            mItemId = id,
            mItemName = name,
            mItemLevel = level,
            mIsRefineable = true,
            mItemInfo = info,
            mClickEvent = () => {
                OnClickMenuButton(id, level);
            }
        };

        mTvc.AddItemData(tableData);
    }

    /// <summary>
    /// 表示用データを追加する
    /// 先頭に挿入される
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="name">Name.</param>
    /// <param name="level">Level.</param>
    /// <param name="info">Info.</param>
    protected void AddTopItemData(int id, string name, int level, string info) {
        ItemSpecTableData tableData = new ItemSpecTableData() {
            mItemId = id,
            mItemName = name,
            mItemLevel = level,
            mIsRefineable = true,
            mItemInfo = info,
            mClickEvent = () => {
                OnClickMenuButton(id, level);
            }
        };

        // Index 0 puts the row at the top of the list.
        mTvc.AddItemData(tableData, 0);
    }

    private void UpdateContents() {
        mTvc.UpdateContents();
    }

    private void ClearItemData(bool isScrollPosReset) {
        mTvc.ClearItemData(isScrollPosReset);
    }

    /// <summary>
    /// Updates the item list.
    /// </summary>
    protected void UpdateItemList() {
        int tabIndex = GetSelectedTabIndex();

        Log.I("AbstractSkillSetForBattleController#UpdateItemList tabIndex=" + tabIndex);

        // Clears the rows, lets the subclass refill them for the current tab, then redraws.
        // Without UpdateContents the view would keep showing the old rows.
        ClearItemData(false);
        OnUpdateItemList(tabIndex);
        UpdateContents();
    }

    /// <summary>
    /// アイテムリストを更新する
    /// </summary>
    private void UpdateItemListWithScrollPosReset() {
        int tabIndex = GetSelectedTabIndex();

        Log.I("AbstractSkillSetForBattleController#UpdateItemListWithScrollPosReset tabIndex=" + tabIndex);

        // Unlike UpdateItemList, this scrolls back to the start; OnChangeTab uses it.
        ClearItemData(true);

        OnUpdateItemList(tabIndex);

        UpdateContents();
    }

    /// <summary>
    /// メニューのボタンが押された時の動作
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="level">Level.</param>
    protected virtual void OnClickMenuButton(int id, int level) {
        Log.I("AbstractSkillSetForBattleController#OnClickMenuButton id=" + id + ", level=" + level);

        // メニューボタン
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        SetSkillSpec(id, level);
    }

    protected void SetSkillSpec(int skillId, int skillLevel)
    {
        // Highlights the row first, then stores the id and level and fills the spec window.
        SelectItem(skillId);
        mSelectedSkillId = skillId;
        mSelectedSkillLevel = skillLevel;

        mWindowController.SetSkillSpec(skillId, skillLevel);
    }

    protected void ResetSkillSpec()
    {
        // Clears the stored selection and the spec window but leaves the row highlight as it was
        // set.
        mSelectedSkillId = INVAILD_ID;
        mSelectedSkillLevel = INVAILD_ID;

        mWindowController.ResetSkillSpec();
    }

    /// <summary>
    /// OnToggleTabListener override method.
    /// </summary>
    /// <param name="index">Index.</param>
    public virtual void OnChangeTab(int index) {
        UpdateItemListWithScrollPosReset();
    }

    /// <summary>
    /// アイテムを選択状態にする
    /// </summary>
    /// <param name="id">Identifier.</param>
    protected bool SelectItem(int id) {

        bool isSelected = false;
        List<ItemSpecTableData> list = mTvc.GetItemDataList();

        // 指定されたアイテムだけを選択状態にする
        foreach(ItemSpecTableData tableData in list) {

            // Rows are matched by id only, so every row with this id is selected whatever its
            // level, and all other rows are cleared.
            bool result = tableData.mItemId == id;
            tableData.mIsSelect = result;

            if (result) {
                isSelected = true;
            }
        }

        UpdateContents();
        // True when at least one row matched. An empty list or an unknown id gives false, with
        // every row deselected.
        return isSelected;
    }
}

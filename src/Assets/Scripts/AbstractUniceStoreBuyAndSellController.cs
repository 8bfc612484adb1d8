/*
 * Shared base for shop buy and sell screens, made of a tab panel of item kinds, a list of item
 * rows and a spec window for the chosen row. Choosing a tab or one of its balloon items records
 * the kind and rebuilds the list: the subclass's OnUpdateItemList adds rows through AddItemData,
 * and UpdateContents redraws them. Clicking a row runs OnClickMenuButton, which marks the
 * selection, fills the spec window from the master tables and, in single-choice mode, enables the
 * positive button whose action the subclass supplies. Buy prices use a coefficient from party
 * skills that is computed once and then cached.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;
using MyLib;

public abstract class AbstractUniceStoreBuyAndSellController : AbstractReturnButtonController, ItemSpecWindowEventListener, TabPanelEventListner
{
    // 定数
    protected static readonly int INVALID_ID = -1;
    protected static readonly int INFINITY_NUM = -1;

    // 必要な変数
    protected int mSelectedItemId = INVALID_ID;
    protected int mSelectedItemKindFlag;

    /// <summary>
    /// Holds the row list and draws it; it must be assigned before anything calls SelectItem or
    /// AddItemData.
    /// </summary>
    private ItemSpecTwinTableViewController mTvc;

    // Unity側の必要な変数
    [SerializeField]
    GameObject mItemSpecWindow;
    [SerializeField]
    Button mPositiveButton;
    [SerializeField]
    Button mNegativeButton;
    [SerializeField]
    GameObject mTabPanel;
    [SerializeField]
    GameObject mTableView;

    private int mSelectedTabIndex;
    /// <summary>
    /// 0 means the coefficient has not been computed yet; GetBuyValue fills it on first use and
    /// then reuses it.
    /// </summary>
    private decimal mValueCoef;
    /// <summary>
    /// When true, UpdateStatusWindow leaves both the row marks and the positive button as they are.
    /// </summary>
    protected bool mIsMultipleChoiceMode;

    // 他のコントローラ
    ItemSpecWindowController mItemSpecWindowController;

    protected override void Start()
    {
        base.Start();
        // Each button is expected to have a child named Text that holds its label.
        mPositiveButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = this.GetPositiveButtonText();
        mPositiveButton.onClick.AddListener(this.OnClickPositiveButton);
        mNegativeButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_RETURN);
        mNegativeButton.onClick.AddListener(OnClickReturnButton);
        // Fetched before SetEnableItemLockButton, which calls into this controller.
        mItemSpecWindowController = this.mItemSpecWindow.GetComponent<ItemSpecWindowController>();
        mItemSpecWindowController.SetItemSpecWindowEventListener(this);
        this.SetEnableItemLockButton (this.IsEnableLockButton ());
        // Must be set before ResetStatusWindow, which reaches the table through SelectItem.
        mTvc = this.mTableView.GetComponent<ItemSpecTwinTableViewController>();
        this.SetTabPanel();
        // The screen starts with nothing selected, an empty spec window and the positive button
        // disabled.
        ResetStatusWindow();
        DebugLog();
    }

    protected abstract string GetPositiveButtonText();
    protected abstract void OnClickPositiveButton();
    protected abstract bool IsShowAll();
    protected abstract List<int> GetItemKindFlags(ItemMasterTable itemMasterTable, int partsId);
    protected abstract void OnUpdateItemList(int itemKindFlag);
    protected abstract bool IsEnableLockButton();

    protected void SetEnableItemLockButton (bool enable) {
        this.mItemSpecWindowController.SetEnableLockButton (enable);
    }

    protected void DebugLog()
    {
        // The item capture table is printed only when Define.DEBUG is set.
        if (Define.DEBUG)
        {
            MyDatabase.Instance.GetItemCaptureTable().DebugPrintDetail();
        }
    }

    /// <summary>
    /// TwinTableViewController.csに渡すデータの作成
    /// </summary>
    protected void AddItemData(int id, string name, int level, bool isRefineable, string info, string enchantIds, string enchantLevels, bool isLock)
    {
        // The click delegate captures this row's own parameters, so each row reports its own
        // values when clicked.
        ItemSpecTableData param = new ItemSpecTableData()
        {
                mItemId = id,
                mItemName = name,
                mItemLevel = level,
                mIsRefineable = isRefineable,
                mItemInfo = info,
                mIsSelect = (id == mSelectedItemId),
                mEnchantIds = enchantIds,
                mEnchantLevels = enchantLevels,
                mIsLock = isLock,
                mClickEvent = delegate () { OnClickMenuButton(id, level, isRefineable, enchantIds, enchantLevels, isLock); }
        };

        mTvc.AddItemData(param);
    }

    /// <summary>
    /// 売却画面用のTwinTableViewController.csに渡すデータの作成
    /// </summary>
    protected void AddItemData(int id, int masterId, string name, int level, int num, int value, bool isRefineable, string info, string enchantIds, string enchantLevels, bool isLock)
    {
        //ItemSpecTableDataForSellクラスは、ItemSpecTableDataクラスの内容に、「売却に表示する必要な情報」を追加したもの。
        ItemSpecTableDataForSell param = new ItemSpecTableDataForSell()
        {
                mItemId = id,
                mItemMasterId = masterId,
                mItemName = name,
                mItemLevel = level,
                mItemNum = num,
                mItemValue = value,
                mIsRefineable = isRefineable,
                mItemInfo = info,
                mIsSelect = (id == mSelectedItemId),
                mEnchantIds = enchantIds,
                mEnchantLevels = enchantLevels,

                mIsLock = isLock,
                mClickEvent = delegate () { OnClickMenuButton(id, level, isRefineable, enchantIds, enchantLevels, isLock); }
        };
        //ItemSpecTableDataForSellからItemSpecTableDataにキャスト
        mTvc.AddItemData((ItemSpecTableData)param);

    }

    protected ItemSpecTableData GetItemData(int id)
    {
        // A linear search that returns the first row with this id, or null when no row has it.
        foreach (ItemSpecTableData param in mTvc.GetItemDataList())
        {
            if (param.mItemId == id)
            {
                return param;
            }
        }

        return null;
    }

    protected void UpdateContents()
    {
        mTvc.UpdateContents();
    }
    
    private void ClearItemData(bool isScrollPosReset)
    {
        // Passes the scroll choice through: UpdateItemList passes false, and
        // UpdateItemListWithScrollPosReset passes true.
        mTvc.ClearItemData(isScrollPosReset);
    }
    //アイテム一覧をクリアする。

    protected virtual void OnClickMenuButton(int index, int level, bool isRefineable, string enchantIds, string enchantLevels, bool isLock)
    {
    
        //ItemDataのクリックイベントからのコール
        Log.I("AbstractForItemShopController#OnClickMenuButton index=" + index + ", level=" + level);

        // 効果音の再生
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // アイテム表示部を更新
        UpdateStatusWindow(index, level, isRefineable, index, enchantIds, enchantLevels, isLock);
    }

    //アイテム一覧エリアのタブが表示されるタブエリアに装備の各タブを設定する。
    protected virtual string[] GetTabButtonTexts()
    {
        // Five labels, one per tab; SetTabPanel builds exactly five balloon lists to match them.
        return new string[]
        {
            TextManager.Get(TextManager.KEY.LABEL_HAND),
            TextManager.Get(TextManager.KEY.LABEL_BODY),
            TextManager.Get(TextManager.KEY.LABEL_HEAD),
            TextManager.Get(TextManager.KEY.LABEL_MISC),
            TextManager.Get(TextManager.KEY.LABEL_ITEM)
        };
    }

    private void SetTabPanel()
    {
        // Without a tab panel, the method returns before reading the database.
        if (mTabPanel == null)
        {
            return;
        }

        // タブ上のボタンテキスト
        string[] texts = GetTabButtonTexts();

        MyDatabase db = MyDatabase.Instance;
        ItemMasterTable itemMasterTable = db.GetItemMasterTable();

        // DBから装備品データを取得
        List<TabPanelBalloonItem[]> itemsArray = new List<TabPanelBalloonItem[]>();
        // Part ids 1 to 5 give one balloon list per tab, in the same order as GetTabButtonTexts.
        for (int i = 1; i < 6; i++)
        {
            List<int> itemKindFlags = GetItemKindFlags(itemMasterTable, i);

            List<TabPanelBalloonItem> items = new List<TabPanelBalloonItem>();
            // An "all" entry with id 0 goes first, so OnChangeTab, which picks the first entry,
            // shows everything for that tab.
            if (IsShowAll())
            {
                items.Add(new TabPanelBalloonItem()
                {
                    id = 0,
                    sprite = Resources.Load<Sprite>("Icons/Items/0") //すべて
                });
            }

            foreach (int itemKindFlag in itemKindFlags)
            {
                // Each kind flag serves as both the id and the icon name; for example, flag 12
                // loads Icons/Items/12.
                items.Add(new TabPanelBalloonItem()
                {
                    id = itemKindFlag,
                    sprite = Resources.Load<Sprite>("Icons/Items/" + itemKindFlag) //id
                });
            }

            itemsArray.Add(items.ToArray());
        }

        TabPanelController tc = mTabPanel.GetComponent<TabPanelController>();
        // Passes this controller as the listener for the tab events handled below.
        tc.SetTabButtons(texts, itemsArray.ToArray(), this);
    }

    protected int GetSelectedTabIndex()
    {
        return this.mSelectedTabIndex;
    }

    public void OnClickBalloonItem(TabPanelBalloonItem item)
    {
        //アイテム一覧表示エリアのタブのアイテムをタップしたら動作する。
        //タブ内アイテムをタップしたら、アイテムスペックウィンドウ内の表示項目を更新する。
        Log.I("AbstractForItemShopController#OnClickBalloonItem item.id=" + item.id);
        // Switching to another kind resets the scroll position.
        UpdateItemListWithScrollPosReset(item.id);

        if (this.mIsMultipleChoiceMode)
        {
            // Multiple-choice mode is switched off only around ResetStatusWindow. This makes its
            // SelectItem call take the single-choice path, which clears every mark and disables
            // the positive button; the mode is then switched back on.
            this.mIsMultipleChoiceMode = false;
            ResetStatusWindow();
            this.mIsMultipleChoiceMode = true;
        }
    }

    public virtual void OnChangeTab(int index, TabPanelBalloonItem[] items)
    {
        //アイテム一覧表示エリアのタブボタンをタップしたら動作する
        //アイテム一覧とアイテムスペックウィンドウ内の表示項目を更新する。
        Log.I("AbstractForItemShopController#OnChangeTab index=" + index);
        this.mSelectedTabIndex = index;

        if (items != null && items.Length > 0)
        {
            // The first balloon entry decides the list, which is the "all" entry 0 when IsShowAll
            // added it; when there are no entries, kind 0 is used.
            UpdateItemListWithScrollPosReset(items[0].id);
        }
        else
        {
            UpdateItemListWithScrollPosReset(0);
        }

        if (this.mIsMultipleChoiceMode)
        {
            this.mIsMultipleChoiceMode = false;
            ResetStatusWindow();
            this.mIsMultipleChoiceMode = true;
        }
        else
        {
            // Single-choice mode resets the window directly; the balloon handler does not, so
            // there the previous pick stays shown.
            ResetStatusWindow();
        }
    }

    protected void ResetStatusWindow()
    {
        //アイテムスペックウィンドウのアイテムスペック情報を初期化。
        UpdateStatusWindow(INVALID_ID, INVALID_ID, false, INVALID_ID, string.Empty, string.Empty, false);
    }

    //アイテムスペックウィンドウのアイテム情報表示を更新する。
    //itemSpecWindowController（名前注意）にアイテムの情報を渡して、表示を更新するようにしている
    protected void UpdateStatusWindow(int itemId, int level, bool isRefineable, int tag, string enchantIds, string enchantLevels, bool isLock)
    {
        //アイテムスペックウインドウ呼び出し
        Log.I("AbstractForItemShopController#UpdateStatusWindow itemId=" + itemId + ", level=" + level);
        // In multiple-choice mode the row marks are not changed here.
        if (!mIsMultipleChoiceMode)
        {
            SelectItem(itemId);
        }

        if (itemId != INVALID_ID)
        {
            MyDatabase db = MyDatabase.Instance;

            // データの取得
            ItemMasterData itemMasterData = db.GetItemMasterTable().SelectFromPrimaryKey(itemId);
            // The spec row is looked up by item id and level, so the same item shows different
            // stats at each level.
            ItemSpecMasterData itemSpecMasterData = db.GetItemSpecMasterTable().SelectFromItemIdAndItemLevel(itemId, level);
            TextMasterTable textMasterTable = db.GetTextMasterTable();

            StringBuilder sb = new StringBuilder();
            sb.Append(TextManager.Get(textMasterTable.SelectFromPrimaryKey(itemMasterData.nameId).define));
            // Refineable items get a level suffix: at level 3 the name is followed by a space, the
            // level label and 3.
            if (isRefineable)
            {
                sb.Append(" ");
                sb.Append(TextManager.Get(TextManager.KEY.LABEL_LEVEL));
                sb.Append(itemSpecMasterData.level);
            }

            // パラメータの出力
            string name = sb.ToString();
            
            string description = TextManager.Get(textMasterTable.SelectFromPrimaryKey(itemMasterData.descriptionId).define);
            int itemKindFlg = itemMasterData.itemKindFlg;
            int rank = itemMasterData.rank;

            // The spec record is passed on as the Status shown in the window.
            Status status = itemSpecMasterData;

            List<int> skillIds = new List<int>();
            List<int> skillLevels = new List<int>();

            // Ids list the active skills first and then the passive ones, and the levels are built
            // in the same order. So index i in both lists describes one skill, as long as each id
            // string and its level string have the same count.
            skillIds.AddRange(StatusUtil.ParseIdsTextToInt(itemSpecMasterData.activeSkillIds));
            //アクティブスキルリスト
            skillIds.AddRange(StatusUtil.ParseIdsTextToInt(itemSpecMasterData.passiveSkilIds));

            skillLevels.AddRange(StatusUtil.ParseIdsTextToInt(itemSpecMasterData.activeSkillLevels));
            skillLevels.AddRange(StatusUtil.ParseIdsTextToInt(itemSpecMasterData.passiveSkilLevels));
            //パッシブスキルリスト

            //アイテム情報をＵＩクラスのitemSpecWindowController（名前注意）に渡して表示。
            mItemSpecWindowController.ShowItem(tag, name, description, status, itemKindFlg, rank, skillIds, skillLevels,
                                               StringUtil.ParseNumsArrayStringToIntList(enchantIds), StringUtil.ParseNumsArrayStringToIntList(enchantLevels), isLock);

        }
        else
        {
            // An invalid id clears the spec window.
            mItemSpecWindowController.ResetView();
        }

        // Recorded even when the id is invalid and in multiple-choice mode, because AddItemData
        // reads it to mark rows.
        mSelectedItemId = itemId;

        if (!mIsMultipleChoiceMode)
        {
            // The button is usable only while a real item is picked.
            SetPositiveButtonInteractable(mSelectedItemId != INVALID_ID);
        }
    }

    protected virtual void SetPositiveButtonInteractable(bool enable)
    {
        // Positive Buttonのインタラクトを設定する
        mPositiveButton.interactable = enable;
    }

    /// 持ち物画面のメインリストを更新する
    protected void UpdateItemList(int itemKindFlag)
    {
        Log.I("AbstractForItemShopController#UpdateItemList itemKindFlag=" + itemKindFlag);

        // 選択されたタグを記憶しておく
        mSelectedItemKindFlag = itemKindFlag;

        // Rows are cleared, refilled by the subclass through AddItemData and then redrawn; the
        // scroll position is kept.
        ClearItemData(false);

        OnUpdateItemList(itemKindFlag);

        UpdateContents();
    }

    private void UpdateItemListWithScrollPosReset(int itemKindFlag)
    {
        Log.I("AbstractForItemShopController#UpdateItemList itemKindFlag=" + itemKindFlag);

        // 選択されたタグを記憶しておく
        mSelectedItemKindFlag = itemKindFlag;

        // Same sequence as UpdateItemList, except that the scroll position is reset.
        ClearItemData(true);

        OnUpdateItemList(itemKindFlag);

        UpdateContents();
    }

    protected override void OnClickReturnButton()
    {
        Log.I("AbstractForItemShopController#OnClickReturnButton");

        // 効果音の再生
        BgmManager.PlaySound(Define.SOUND_CANCEL);
        // Plays the cancel sound, then returns to the previous scene.
        LoadSceneManager.BackScene();
    }

    /// 外部仕様は「値」だが、内部的には金貨1枚当たりの値であることに注意する
    /// 購入金額を求める
    protected int GetBuyValue(int value, int level)
    {
        // Computed on the first call from the passive skills of living party members, then reused.
        if (mValueCoef == 0)
        {
            List<PartyCaptureData> partyCaptureDataList = MyDatabase.Instance.GetPartyCaptureTable().SelectAllOnlyAlive();
            List<Dictionary<int, int>> passiveSkillPairLists = StatusUtil.GetPassiveSkillPairListFromPartyCaptureList(partyCaptureDataList);
            // Level of passive skill 1145 across the party, as returned by StatusUtil.
            int level05 = StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList(passiveSkillPairLists, 1145);
            // アビリティ「商人」による補正は、ここに書く（1.0倍～0.9倍）
            mValueCoef = 1.0M - 0.05M * level05;

            // アビリティ「大商人」による追加補正は、ここに書く（1.5倍）
            if (StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList(passiveSkillPairLists, Define.SPECIAL_SKILL_7) > 0)
            {
                // Example: skill 1145 at level 2 gives 0.9, and the special skill then raises it
                // to 1.35.
                mValueCoef *= 1.5M;
            }
        }

        int baseValue = ItemValue.GetBuyValue(value, level);
        // The cast truncates: a base of 333 at 0.95 gives 316.35, which is returned as 316.
        return (int)(baseValue * mValueCoef);
    }

    protected int GetSellValue(int value, int level)
    {
        // The sell price gets no party coefficient.
        return ItemValue.GetSellValue(value, level);
    }

    protected bool SelectItem(int id)
    {
        bool hasSelectedItem = false;

        List<ItemSpecTableData> dataList = mTvc.GetItemDataList();

        // Toggles the matching row. The scan stops once a match has been toggled and a marked row
        // has been seen, so the result tells whether any row is marked after the toggle.
        if (mIsMultipleChoiceMode)
        {
            bool find = false;

            foreach (ItemSpecTableData param in dataList)
            {
                if (param.mItemId == id)
                {
                    param.mIsSelect = !param.mIsSelect;
                    find = true;
                }

                if (!hasSelectedItem)
                {
                    if (param.mIsSelect)
                    {
                        hasSelectedItem = true;
                    }
                }

                if (hasSelectedItem && find)
                {
                    break;
                }
            }
        }
        else
        {
            // Marks exactly the rows whose id matches and clears all the others; INVALID_ID clears
            // every row.
            foreach (ItemSpecTableData param in dataList)
            {
                bool isSelect = param.mItemId == id;
                param.mIsSelect = isSelect;

                if (isSelect)
                {
                    hasSelectedItem = true;
                }
            }
        }

        // The list is redrawn in both modes.
        UpdateContents();

        return hasSelectedItem;
    }

    protected List<ItemSpecTableData> GetSelectedItemList()
    {
        List<ItemSpecTableData> selectedDataList = new List<ItemSpecTableData>();
        List<ItemSpecTableData> dataList = mTvc.GetItemDataList();

        // Selected rows are returned in list order.
        foreach (ItemSpecTableData param in dataList)
        {
            if (param.mIsSelect)
            {
                selectedDataList.Add(param);
            }
        }

        return selectedDataList;
    }

    public void OnClickSkillButton(int tag, List<int> skillIds, List<int> skillLevels)
    {
        var param = new SkillSpecDialogBuilder();
        // Only the first skill is shown, so both lists must hold at least one entry.
        param.SetSkillSpec(skillIds[0], skillLevels[0]);
        param.Show(mBackground);
    }

    public void OnClickLockButton(int tag)
    {
        ItemCaptureTable itemCaptureTable = MyDatabase.Instance.GetItemCaptureTable();
        // The tag is the value given to ShowItem, which OnClickMenuButton sets to the row id; here
        // it is used as the key into the capture table.
        ItemCaptureData d = itemCaptureTable.SelectFromPrimaryKey (tag);
        d.lockFlg = !d.lockFlg;
        itemCaptureTable.Update (d);

        ItemSpecTableData data = GetItemData (tag);
        data.mIsLock = d.lockFlg;
        // The delegate is rebuilt because the old one captured the former lock state; without
        // this, the next click would pass the old isLock value.
        data.mClickEvent = delegate () { OnClickMenuButton(data.mItemId, data.mItemLevel, data.mIsRefineable, data.mEnchantIds, data.mEnchantLevels, data.mIsLock); };
        
        // Redraws the list so the row shows its new lock state.
        this.UpdateContents();
    }
}

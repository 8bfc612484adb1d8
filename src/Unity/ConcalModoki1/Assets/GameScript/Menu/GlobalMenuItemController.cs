/*
 * Drives the owned-item screen of the global menu. It builds the item list from the item master
 * table, shows the status window for a clicked row, and opens the refine and enchant-reroll
 * dialogs, which report back through the listener methods here. OnDecide writes the consumed stone
 * and oil counts and the new level to the item capture table, renumbers ids when rows were
 * deleted, then rebuilds the list and the status window. mSelectedItemId, set in
 * UpdateStatusWindow, is the capture-table id the positive and natural buttons read. The open
 * dialog controllers are kept so that an app pause can force them closed.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/**
 * グローバルメニュー - アイテム.
 */
public class GlobalMenuItemController : AbstractUniceStoreBuyAndSellController, EnchantChangeDialogEventListener, HeaderEventListener, ItemRefineDialogEventListener {

    /** もとにもどす. */
    [SerializeField]
    private Button mNaturalButton;

    /** 精錬ダイアログ. */
    private ItemRefineDialogController mItemRefineDialogController;

    /** エンチャント再ロールダイアログ. */
    private EnchantChangeDialogController mEnchantChangeDialogController;

    // 初期化
    protected override void Start () {

        MyLib.Log.I ("GlobalMenuItemController#Start");

        base.Start ();

        // ヘッダーナビのラベル設定
        StringBuilder sb = new StringBuilder ();
        // The header label is the global menu text and the owned-item text joined by
        // MyLib.Define.ENTER.
        sb.Append (MyLib.TextManager.Get (MyLib.TextManager.KEY.MENU_GLOBAL));
        sb.Append (MyLib.Define.ENTER);
        sb.Append (MyLib.TextManager.Get (MyLib.TextManager.KEY.MENU_HAVE_ITEM));

        SetHeaderNaviLabel (sb.ToString ());

        // テキスト部品のラベルセット
        mNaturalButton.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text
            = MyLib.TextManager.Get (MyLib.TextManager.KEY.LABEL_REROLLE);

        // ラベルのクリックイベントを登録
        mNaturalButton.onClick.AddListener (OnClickNaturalButton);

        // リスト作成
        UpdateItemList (0);
    }

    /**
     * ポジティブボタンのアクティブを切り替える.
     *  @param enable true:アクティブ true以外:非アクティブ
     */
    protected override void SetPositiveButtonInteractable (bool enable) {
        // The natural button takes the same enabled state as the positive button, so the two turn
        // on and off together.
        base.SetPositiveButtonInteractable (enable);

        // 精錬をもとにもどすのボタンもアクティブ化
        mNaturalButton.interactable = enable;
    }

    /**
     * ポジティブボタンの文字取得.
     *  @return ポジティブボタンの文字.
     */
    protected override string GetPositiveButtonText () {
        // The positive button is labelled as the refine action, matching OnClickPositiveButton,
        // which opens the refine dialog.
        return MyLib.TextManager.Get (MyLib.TextManager.KEY.LABEL_REFINE);

    }

    // 全てのリストを表示するかどうか
    protected override bool IsShowAll () {
        return true;
    }

    // 装備品種フラグを取得
    protected override List<int> GetItemKindFlags (ItemMasterTable itemMasterTable, int partsId) {
        return itemMasterTable.SelectItemKindFlagsFromPartsIdForList (partsId);
    }

    // 持ち物リストを更新
    protected override void OnUpdateItemList (int itemKindFlag) {

        MyLib.Log.I ("GlobalMenuItemController#OnUpdateItemList itemKindFlag=" + itemKindFlag);

        MyDatabase db = MyDatabase.Instance;
        TextMasterTable textMasterTable = db.GetTextMasterTable ();
        ItemMasterTable itemMasterTable = db.GetItemMasterTable ();
        // The list is filled by one of the two branches below. Flag 0 gathers rows for every kind
        // flag of the current tab's parts, and any other flag queries that single kind.
        List<HaveItemData> list = null;

        // 0指定はフィルフラグなし
        if (itemKindFlag == 0) {

            // フィルフラグ配列
            int partsId = GetSelectedTabIndex () + 1;
            // The tab index starts at 0 while parts ids start at 1, so tab 0 maps to parts id 1.
            // Each kind flag is queried on its own, and the results are appended in the order of
            // the flag list.
            List<int> itemKindFlagsList = itemMasterTable.SelectItemKindFlagsFromPartsIdForList (partsId);

            list = new List<HaveItemData> ();

            // 複数回データベースアクセス
            foreach (int kindFlag in itemKindFlagsList) {
                list.AddRange (itemMasterTable.SelectFromItemKindFlagForList (kindFlag));
            }

        } else {
            list = itemMasterTable.SelectFromItemKindFlagForList (itemKindFlag);
        }

        PartyCaptureTable pct = db.GetPartyCaptureTable ();
        string itemName = string.Empty;
        // Starting from the invalid id makes the first row look up its name unless its nameId
        // equals that id. After that, consecutive rows that share a nameId reuse itemName without
        // another text-table query.
        int beforeNameId = DbDefine.DB_INVALID_PRIMARY_ID;

        // リスト作成
        foreach (HaveItemData data in list) {

            // 名前が変わっていたら再取得
            if (beforeNameId != data.nameId) {
                beforeNameId = data.nameId;
                itemName = MyLib.TextManager.Get (textMasterTable.SelectFromPrimaryKey (beforeNameId).define);
            }

            // その他アイテムの場合は個数表記を追加
            string displayName = itemName;
            // Only rows of the other-item kind get a count suffix. For example, num 3 turns the
            // name into the name followed by " (3)".
            if (data.itemKindFlg == MyLib.Define.DB_OTHER_ITEM_KIND_FLG) {
                displayName += " (" + data.num + ")";
            }

            // 装備しているキャラの名前を取得.
            string equipCharacterName = string.Empty;
            // An equipmentId above 0 is used as a party capture key. If no party row is found, the
            // equip name stays empty.
            if (data.equipmentId > 0) {
                PartyCaptureData captureData = pct.SelectFromPrimaryKey (data.equipmentId);
                if (captureData != null) {
                    equipCharacterName = MyLib.TextManager.Get (MyLib.TextManager.KEY.LABEL_EQUIP_MARK) + captureData.name;
                }
            }

            AddItemData (data.id, displayName, data.level, data.refineableFlg, equipCharacterName, data.enchantIds, data.enchantLevels, data.lockFlg);
        }

    }

    // メニューボタンのクリック時に呼ばれる
    protected override void OnClickMenuButton (int index, int level, bool isRefineable, string enchantIds, string enchantLevels, bool isLock) {

        MyLib.Log.I ("GlobalMenuItemController#OnClickMenuButton index=" + index);

        BgmManager.PlaySound (MyLib.Define.SOUND_BUTTON);
        // index is the item capture table id. Its row supplies the master itemId that the status
        // window needs.
        UpdateStatusWindow (index,
            MyDatabase.Instance.GetItemCaptureTable ().SelectFromPrimaryKey (index).itemId, level, isRefineable, enchantIds, enchantLevels, isLock);
    }

    /**
     * ステータスウィンドウの中身を更新.
     *  @param dbId DB上のアイテムID
     *  @param itemId アイテムID
     *  @param level アイテムのレベル
     *  @param isRefineable 精錬可能かどうか
     *  @param enchantIds エンチャントIDリスト
     *  @param enchantLevels エンチャントレベルリスト
     *  @param isLock ロックがかかっているかどうか
     */
    private void UpdateStatusWindow (int dbId, int itemId, int level, bool isRefineable, string enchantIds, string enchantLevels, bool isLock) {

        // The base method takes itemId first and dbId fourth. This wrapper reorders the arguments,
        // then records the selection and marks the row as selected.
        base.UpdateStatusWindow (itemId, level, isRefineable, dbId, enchantIds, enchantLevels, isLock);

        // The positive and natural button handlers read this capture-table id.
        mSelectedItemId = dbId;

        // ボタンを押せなくする
        SelectItem (dbId);
    }

    // OKボタンのクリック時に呼ばれる
    protected override void OnClickPositiveButton () {

        MyLib.Log.I ("GlobalMenuItemController#OnClickPositiveButton");

        BgmManager.PlaySound (MyLib.Define.SOUND_BUTTON);

        // With no selection there is nothing to refine, so the method returns after the click
        // sound.
        if (mSelectedItemId == INVALID_ID) {
            return;
        }

        MyDatabase db = MyDatabase.Instance;
        ItemCaptureTable ict = db.GetItemCaptureTable ();
        ItemCaptureData data = ict.SelectFromPrimaryKey (mSelectedItemId);
        ItemMasterData masterData = db.GetItemMasterTable ().
            SelectFromPrimaryKey (data.itemId);

        // 精錬石IDを取得.
        int refineStoneItemId = 0;
        // Looks for an unequipped level 1 refine stone row, and below it an oil row, to pass to
        // the dialog. An id of 0 is passed when none is found.
        ItemCaptureData stoneData = ict.SelectFromItemIdAndLevelWhereNoEquip (
                                        MyLib.Define.DB_SPECIAL_ITEM_ID_REFINE_STONE, 1);
        if (stoneData != null) {
            refineStoneItemId = stoneData.id;
        }

        // 精錬オイルIDを取得.
        int refineOilItemId = 0;
        ItemCaptureData oilData = ict.SelectFromItemIdAndLevelWhereNoEquip (
                                        MyLib.Define.DB_SPECIAL_ITEM_ID_REFINE_OIL, 1);
        if (oilData != null) {
            refineOilItemId = oilData.id;
        }

        // 精錬可能判定
        if (!masterData.refineableFlg) {
            // NG
            SimpleDialogBuilder sdb = new SimpleDialogBuilder ();
            sdb.SetTitle (MyLib.TextManager.Get (MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));
            sdb.SetMessage (MyLib.TextManager.Get (MyLib.TextManager.KEY.DIALOG_MESSAGE_CANT_REFINE_THIS_ITEM));
            sdb.SetPositiveButton (MyLib.TextManager.Get (MyLib.TextManager.KEY.LABEL_OK), null);
            sdb.SetSingleButton (true);
            sdb.Show (mBackground);

            // 既に一番レベルが高いのかどうか.
        } else if (data.level >= masterData.maxLevel) {
            // 一番レベル高いならNG
            SimpleDialogBuilder sdb = new SimpleDialogBuilder ();
            sdb.SetTitle (MyLib.TextManager.Get (MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));
            sdb.SetMessage (MyLib.TextManager.Get (MyLib.TextManager.KEY.DIALOG_MESSAGE_ALREADY_LEVEL_MAX));
            sdb.SetPositiveButton (MyLib.TextManager.Get (MyLib.TextManager.KEY.LABEL_OK), null);
            sdb.SetSingleButton (true);
            sdb.Show (mBackground);

        } else {
            // OK.
            mItemRefineDialogController = new ItemRefineDialogBuilder ().Show (
                mBackground, mSelectedItemId, refineStoneItemId, refineOilItemId, this);
        }
    }

    // 精錬ダイアログで決定ボタン押下時に呼ばれる.
    public void OnDecide (int selectedItemId, int level, int refineStoneItemId, int refineOilItemId, int refineStoneNum, int refineOilNum) {

        MyLib.Log.I ("GlobalMenuItemController#OnDecide selectedItemId=" + selectedItemId
            + ", level=" + level
            + ", refineStoneItemId=" + refineStoneItemId
            + ", refineOilItemId=" + refineOilItemId
            + ", refineStoneNum=" + refineStoneNum
            + ", refineOilNum=" + refineOilNum);

        // The refine dialog has ended, so clearing this keeps a later pause from calling
        // ForceFinish on it.
        mItemRefineDialogController = null;

        // アイテムキャプチャーの情報を更新.
        MyDatabase db = MyDatabase.Instance;
        ItemCaptureTable ict = db.GetItemCaptureTable ();
        // Counts deleted stone and oil rows. Only deletions trigger the id renumbering further
        // down; plain count updates do not.
        int dbUpdateCount = 0;

        // 精錬石を更新する場合.
        ItemCaptureData stoneData = ict.SelectFromPrimaryKey (refineStoneItemId);
        // A row is written only when the dialog's remaining count differs from the stored one, and
        // a count of 0 or less deletes the row. For example, 5 stones with 2 used gives 3 and an
        // update, while using all 5 gives 0 and a delete.
        if (stoneData != null && stoneData.num != refineStoneNum) {

            // 精錬石を使用した.
            if (refineStoneNum > 0) {
                // 精錬数を変更.
                MyLib.Log.I ("refineStoneNum > 0 update");
                stoneData.num = refineStoneNum;
                ict.Update (stoneData);
            } else {
                // 精錬数が0以下になったので削除.
                MyLib.Log.I ("refineStoneNum = 0 delete");
                ict.DeleteFromPrimaryKey (stoneData.id);
                ++ dbUpdateCount;
            }
        }

        // 精錬オイルを更新する場合.
        ItemCaptureData oilData = ict.SelectFromPrimaryKey (refineOilItemId);
        // Oil follows the same update-or-delete rule as the stone.
        if (oilData != null && oilData.num != refineOilNum) {

            // 精錬オイルを使用した.
            if (refineOilNum > 0) {
                // 精錬数を変更.
                MyLib.Log.I ("refineOilNum > 0 update");
                oilData.num = refineOilNum;
                ict.Update (oilData);
            } else {
                // 精錬数が0以下になったので削除.
                MyLib.Log.I ("refineOilNum = 0 delete");
                ict.DeleteFromPrimaryKey (oilData.id);
                ++ dbUpdateCount;
            }
        }

        // The selected row is read with the id the dialog was opened with; the renumbering has not
        // run yet at this point.
        ItemCaptureData selectedData = ict.SelectFromPrimaryKey (selectedItemId);
        int updatedDbId = selectedData.id;

        // アイテムのレベルを精錬石適応後に更新.
        if (selectedData.level != level) {
            selectedData.level = level;
            ict.Update (selectedData);
        }

        // IDを再振り.
        if (dbUpdateCount > 0) {
            MyLib.Log.I ("ResetAllIds oldSelectedDbId=" + updatedDbId);
            // ResetAllIds returns the new id that matches the old selected id. The list and the
            // status window are then rebuilt with that new id rather than the stale one.
            updatedDbId = ict.ResetAllIds (updatedDbId);
        }

        // リスト更新.
        UpdateItemList (mSelectedItemKindFlag);

        // ステータスウィンドウ更新
        MyLib.Log.I ("UpdateStatusWindow newSelectedDbId=" + updatedDbId);
        // isRefineable is passed as true because OnClickPositiveButton opens the refine dialog
        // only for items whose master refineableFlg is set.
        UpdateStatusWindow (updatedDbId, selectedData.itemId, level,
            true, selectedData.enchantIds, selectedData.enchantLevels, selectedData.lockFlg);

        DebugLog ();
    }

    /**
     * 経験値消費.
     *  @param value 支払う経験値の量
     */
    public void OnExpendExp (int value) {
        // The exp is deducted and saved, and then the header shows the remaining total.
        UserData.UseExp (value);
        UserData.Save ();
        SetHeaderExpLabel (UserData.GetHaveExp ());
    }

    /**
     * 所持金消費.
     *  @param value 支払う所持金
     */
    public void OnExpendSc (int value) {

    }

    // アプリのポーズ時に呼ばれる.
    private void OnApplicationPause (bool pauseStatus) {

        // アプリが非アクティブ中か.
        if (pauseStatus) {

            MyLib.Log.I ("GlobalMenuItemController#OnApplicationPause in pause");

            // ダイアログ類を消す.
            if (mItemRefineDialogController != null) {
                // When the app goes to the background, any open dialog is force-closed. The
                // references are cleared in OnDecide and OnFinishEnchantReroll, not here.
                mItemRefineDialogController.ForceFinish ();
            }

            if (mEnchantChangeDialogController != null) {
                mEnchantChangeDialogController.ForceFinish ();
            }
        }
    }

    // ロックボタンの有効可否.
    protected override bool IsEnableLockButton () {
        return true;
    }

    // もとにもどすのクリック時に呼ばれる.
    private void OnClickNaturalButton () {
        BgmManager.PlaySound (MyLib.Define.SOUND_BUTTON);

        MyDatabase db = MyDatabase.Instance;
        ItemCaptureTable ict = db.GetItemCaptureTable ();
        // The natural button uses the same refineable check as refining, so the enchant reroll
        // dialog opens only for refineable items.
        ItemCaptureData data = ict.SelectFromPrimaryKey (mSelectedItemId);
        ItemMasterData masterData = db.GetItemMasterTable ().
            SelectFromPrimaryKey (data.itemId);

        // 精錬可能判定
        if (!masterData.refineableFlg) {
            // NG
            SimpleDialogBuilder sdb = new SimpleDialogBuilder ();
            sdb.SetTitle (MyLib.TextManager.Get (MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));
            sdb.SetMessage (MyLib.TextManager.Get (MyLib.TextManager.KEY.DIALOG_MESSAGE_CANT_REFINE_THIS_ITEM));
            sdb.SetPositiveButton (MyLib.TextManager.Get (MyLib.TextManager.KEY.LABEL_OK), null);
            sdb.SetSingleButton (true);
            sdb.Show (mBackground);

        } else {

            // 初めてエンチャント再ロールボタンを押した時は、初期値が入っていないので初期値を設定.
            if (string.IsNullOrEmpty(data.enchantIds)) {

                StringBuilder enchantIds = new StringBuilder ();
                StringBuilder enchantLevels = new StringBuilder ();
                // An item with no enchant data gets one zero slot per enchant count for its rank,
                // separated by MyLib.Define.PERIOD. For example, num 3 gives three zeros with two
                // PERIOD separators for both ids and levels, and num 0 leaves both strings empty.
                int num = StatusUtil.GetEnchantAddNum (masterData.rank);

                for (int i = 0; i < num; ++ i) {
                    enchantIds.Append (0);
                    enchantLevels.Append (0);

                    if (i < num - 1) {
                        enchantIds.Append (MyLib.Define.PERIOD);
                        enchantLevels.Append (MyLib.Define.PERIOD);
                    }
                }

                // These defaults are set only on the in-memory row. The table is written in
                // OnFinishEnchantReroll, and only when a reroll happened.
                data.enchantIds = enchantIds.ToString ();
                data.enchantLevels = enchantLevels.ToString ();
            }

            EnchantChangeDialogBuilder ecdb = new EnchantChangeDialogBuilder ();
            ecdb.SetItemCaptureData (data, masterData.rank, masterData.itemKindFlg);
            ecdb.SetEventListener (this);
            mEnchantChangeDialogController = ecdb.Show (mBackground);
        }
    }

    /**
     * ヘルプボタンのクリック時に呼ばれる.
     */
    public void OnClickHelpButton () {

        BgmManager.PlaySound (MyLib.Define.SOUND_BUTTON);

        SimpleDialogBuilder sdb = new SimpleDialogBuilder ();
        sdb.SetHeight (900);
        sdb.SetTitle (MyLib.TextManager.Get ("NAME_HELP_9"));
        sdb.SetMessage (MyLib.TextManager.Get ("DESC_HELP_9"));
        sdb.SetPositiveButton (MyLib.TextManager.Get (MyLib.TextManager.KEY.LABEL_CLOSE), null);
        sdb.SetSingleButton (true);
        sdb.Show (mBackground);
    }

    // エンチャント再ロール終了通知.
    public void OnFinishEnchantReroll (bool isReroll, ItemCaptureData data) {

        // Clearing this first keeps pause handling from targeting the closed dialog.
        mEnchantChangeDialogController = null;

        if (isReroll) {
            // Only an actual reroll writes the row. The cached list entry then gets the new
            // enchant strings and a new click handler; that lambda reads the entry's fields when
            // clicked, so the row shows the updated enchants.
            MyDatabase.Instance.GetItemCaptureTable ().Update (data);

            ItemSpecTableData listItem = GetItemData (data.id);
            listItem.mEnchantIds = data.enchantIds;
            listItem.mEnchantLevels = data.enchantLevels;
            listItem.mClickEvent = delegate () {
                OnClickMenuButton (listItem.mItemId,
                    listItem.mItemLevel, listItem.mIsRefineable, listItem.mEnchantIds, listItem.mEnchantLevels, listItem.mIsLock);
            };
        
            // ステータスウィンドウ更新.
            UpdateStatusWindow (data.id, data.itemId, data.level, true, data.enchantIds, data.enchantLevels, data.lockFlg);
        }
    }

    // エンチャント再ロール開始通知.
    public void OnEnchantReroll () {
        // The reroll cost is taken in gold and saved, and then the header shows the new gold
        // amount.
        UserData.UseGold (this, MyLib.Define.ENCHANT_REROLL_VAL);
        UserData.Save ();
        SetHeaderScLabel (UserData.GetHaveGold());
    }

    // ポイントのみ振り直し通知.
    public void OnOnlyPointReroll() {
        // A points-only reroll uses its own cost constant, with the same order of deduct, save and
        // header refresh.
        UserData.UseGold (this, MyLib.Define.ENCHANT_ONLY_POINT_VAL);
        UserData.Save ();
        SetHeaderScLabel (UserData.GetHaveGold ());
    }
}

/*
 * Runs the store screen where items are bought with experience points from the normal-shop master
 * data. OnUpdateItemList fills the list with items that still have stock. OnClickPositiveButton
 * works out how many of the selected item the player may take and opens the quantity dialog. The
 * dialog reports back through OnItemShopTransaction, which adds the items, counts the purchase,
 * spends experience, saves and refreshes the screen. Stock is tracked per item id in
 * ItemShopCaptureTable, which the rare-item screen also reads and writes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Collections.Generic;
using MyLib;

/// <summary>
/// Base-class hooks are overridden to point the shared buy/sell screen at the normal-shop tables.
/// The class also implements the item-shop dialog callback.
/// </summary>
public class MenuUniceStoreBuyItemController : AbstractUniceStoreBuyAndSellController, ItemShopDialogEventListener
{

    public MenuUniceStoreBuyItemController()
    {
    }

    protected override void Start()
    {
        Log.I("MenuUniceStoreBuyItemController#Start");
        base.Start();
        // The header is the store menu name and the buy-item menu name, joined by Define.ENTER.
        var urlString = new StringBuilder();
        urlString.Append(TextManager.Get(TextManager.KEY.MENU_UNICE_STORE));
        urlString.Append(Define.ENTER);
        urlString.Append(TextManager.Get(TextManager.KEY.MENU_BUY_ITEM));
        SetHeaderNaviLabel(urlString.ToString());
        // The first list is built for kind flag 1.
        UpdateItemList(1);
    }

    protected override String GetPositiveButtonText()
    {
        return TextManager.Get(TextManager.KEY.LABEL_BUY);
    }

    protected override Boolean IsShowAll()
    {
        return false;
    }

    /// <summary>
    /// Limits the kind flags to those the normal shop stocks for the given partsId.
    /// </summary>
    protected override List<Int32> GetItemKindFlags(ItemMasterTable itemMasterTable, Int32 partsId)
    {
        return itemMasterTable.SelectItemKindFlagsFromPartsIdForNormalShop(partsId);
    }

    protected override void OnUpdateItemList(Int32 itemKindFlag)
    {
        Log.I("MenuUniceStoreBuyItemController#OnUpdateItemList itemKindFlag=" + itemKindFlag);

        var myDatabase = MyDatabase.Instance;
        var textMasterTable = myDatabase.GetTextMasterTable();
        var itemMasterDatas = myDatabase.GetItemMasterTable().SelectFromItemKindFlagForNormalShop(itemKindFlag);
        foreach (var itemMasterData in itemMasterDatas)
        {
            // When set, the item is sold out and is left out of the list.
            var isFailure = false;
            var normalShopMasterData = myDatabase.GetNormalShopMasterTable().SelectFromPrimaryKey(itemMasterData.id);
            // INFINITY_NUM marks unlimited stock, so such items are always listed. Otherwise the
            // stock is compared with the running purchase count. With no capture row nothing has
            // been bought yet, so the item stays listed. Example: num 3 and 3 already bought gives
            // 0, which is below 1, so the item is hidden.
            if (normalShopMasterData.num != INFINITY_NUM)
            {
                var itemShopCaptureData = myDatabase.GetItemShopCaptureTable().SelectFromPrimaryKey(itemMasterData.id);
                if (itemShopCaptureData != null)
                {
                    isFailure = (normalShopMasterData.num - itemShopCaptureData.num) < 1;
                }
            }
            if (!isFailure)
            {
                var itemId = itemMasterData.id;
                var itemName = TextManager.Get(textMasterTable.SelectFromPrimaryKey(itemMasterData.nameId).define);
                var itemLevel = normalShopMasterData.level;
                var itemRefineableFlg = itemMasterData.refineableFlg;
                // The shown price comes from the master value and the shop level through
                // GetBuyValue, followed by the Define.LAVEL_EXP suffix. The same call sets the
                // dialog price and the amount charged, so the three stay in step.
                var itemExpString = GetBuyValue(itemMasterData.value, normalShopMasterData.level).ToString() + Define.LAVEL_EXP;
                AddItemData(itemId, itemName, itemLevel, itemRefineableFlg, itemExpString, String.Empty, String.Empty, false);
            }
        }
    }

    protected override void OnClickPositiveButton()
    {
        Log.I("MenuUniceStoreBuyItemController#OnClickPositiveButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // With nothing selected, the button only plays its sound.
        if (mSelectedItemId == INVALID_ID)
        {
            return;
        }

        var myDatabase = MyDatabase.Instance;
        var itemMasterData = myDatabase.GetItemMasterTable().SelectFromPrimaryKey(mSelectedItemId);
        var normalShopMasterData = myDatabase.GetNormalShopMasterTable().SelectFromPrimaryKey(itemMasterData.id);
        // The spec row at the shop level is used only for the level shown in the dialog title.
        var itemSpecMasterData = myDatabase.GetItemSpecMasterTable().SelectFromItemIdAndItemLevel(itemMasterData.id, normalShopMasterData.level);
        var textMasterTable = myDatabase.GetTextMasterTable();

        // The limit starts at Define.MAX_ITEM_NUM for unlimited stock. For limited stock it is the
        // shop stock minus what has already been bought. Example: stock 5 with 3 bought gives 2.
        var maxNum = (Int32)Define.MAX_ITEM_NUM;
        Log.I("OnClickBuyButton maxNum=" + maxNum);
        if (normalShopMasterData.num != INFINITY_NUM)
        {
            maxNum = normalShopMasterData.num;
            var itemShopCaptureData = myDatabase.GetItemShopCaptureTable().SelectFromPrimaryKey(itemMasterData.id);
            if (itemShopCaptureData != null)
            {
                maxNum = maxNum - itemShopCaptureData.num;
            }
        }
        Log.I("OnClickBuyButton maxNum=" + maxNum);
        // The limit is then capped by the room left in the inventory. If the player already holds
        // MAX_ITEM_NUM minus 1 of this item, a limit of 2 drops to 1.
        maxNum = Math.Min(maxNum, (Int32)Define.MAX_ITEM_NUM - myDatabase.GetItemCaptureTable().GetCaptureItemNum(itemMasterData.id));
        Log.I("OnClickBuyButton maxNum=" + maxNum);

        // A result below 1 covers both a sold-out item and a full inventory, and both show the
        // same "already at max" message.
        if (maxNum < 1)
        {
            var alertDialogBuilder = new SimpleDialogBuilder();
            alertDialogBuilder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
            alertDialogBuilder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ALREADY_ITEM_MAX));
            alertDialogBuilder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
            alertDialogBuilder.SetSingleButton(true);
            alertDialogBuilder.Show(mBackground);
        }
        else
        {
            // The limit is capped again by how many the held experience pays for. maxNum is
            // widened so Math.Min can take the 64-bit quotient. The result never exceeds maxNum,
            // so casting back keeps the value. Example: 250 experience at price 100 gives 2, and
            // min(1, 2) is 1.
            maxNum = (Int32)Math.Min((Int64)maxNum, UserData.GetHaveExp() / GetBuyValue(itemMasterData.value, normalShopMasterData.level));
            Log.I("OnClickBuyButton maxNum=" + maxNum);

            if (maxNum < 1)
            {
                var alertDialogBuilder = new SimpleDialogBuilder();
                alertDialogBuilder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
                alertDialogBuilder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_EXP));
                alertDialogBuilder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
                alertDialogBuilder.SetSingleButton(true);
                alertDialogBuilder.Show(mBackground);
            }
            else
            {
                var urlString = new StringBuilder();
                urlString.Append(TextManager.Get(textMasterTable.SelectFromPrimaryKey(itemMasterData.nameId).define));
                // Only refineable items get a space, the level label and the spec level added to
                // their name.
                if (itemMasterData.refineableFlg)
                {
                    urlString.Append(" ");
                    urlString.Append(TextManager.Get(TextManager.KEY.LABEL_LEVEL));
                    urlString.Append(itemSpecMasterData.level);
                }

                var itemShopDialogBuilder = new ItemShopDialogBuilder();
                // The dialog gets the item, the title, the unit price and maxNum as the upper
                // quantity. It also gets this as the listener, so the chosen quantity comes back
                // through OnItemShopTransaction.
                itemShopDialogBuilder.Show(mBackground, itemMasterData.id, urlString.ToString(), GetBuyValue(itemMasterData.value, normalShopMasterData.level), maxNum, true, true, itemMasterData.itemKindFlg, this);
            }
        }
    }

    /// <summary>
    /// Applies a confirmed purchase of num units of item id. It re-reads the master rows by id
    /// rather than relying on the current selection.
    /// </summary>
    public void OnItemShopTransaction(Int32 id, Boolean isBuy, Int32 num, Int32 itemKindFlg)
    {
        Log.I("MenuUniceStoreBuyItemController#OnItemShopTransaction num=" + num);
        BgmManager.PlaySound(Define.SOUND_BUTTON);
        BgmManager.PlaySound(Define.SOUND_TREASURE);

        var myDatabase = MyDatabase.Instance;
        var normalShopMasterData = myDatabase.GetNormalShopMasterTable().SelectFromPrimaryKey(id);
        var itemMasterData = myDatabase.GetItemMasterTable().SelectFromPrimaryKey(id);

        var urlString = new StringBuilder();
        var urlString2 = new StringBuilder();
        // Builds two matching strings of zeros, one per enchant slot for the item's rank, joined
        // by Define.PERIOD. A count of 3 gives 0, PERIOD, 0, PERIOD, 0. A count of 0 leaves both
        // strings empty.
        var enchantAddNum = StatusUtil.GetEnchantAddNum(itemMasterData.rank);
        for (var i = 0; i < enchantAddNum; i++)
        {
            urlString.Append(0);
            urlString2.Append(0);
            if (i < (enchantAddNum - 1))
            {
                urlString.Append(Define.PERIOD);
                urlString2.Append(Define.PERIOD);
            }
        }
        // The new items are stored at the shop's level, with the zeroed enchant strings.
        myDatabase.GetItemCaptureTable().AddCaptureData(id, normalShopMasterData.level, num, itemKindFlg, urlString.ToString(), urlString2.ToString());
        var itemShopCaptureTable = myDatabase.GetItemShopCaptureTable();
        var itemShopCaptureData = itemShopCaptureTable.SelectFromPrimaryKey(id);
        // A first purchase creates the row; num starts at the Int32 default of 0 before the bought
        // amount is added.
        if (itemShopCaptureData == null)
        {
            itemShopCaptureData = new ItemShopCaptureData();
            itemShopCaptureData.id = id;
        }
        itemShopCaptureData.num = itemShopCaptureData.num + num;
        itemShopCaptureTable.Update(itemShopCaptureData);

        // Experience is charged at unit price times num, then saved at once so the items and the
        // spent experience persist together.
        UserData.UseExp(GetBuyValue(itemMasterData.value, normalShopMasterData.level) * num);
        UserData.Save();
        
        SetHeaderExpLabel(UserData.GetHaveExp());
        // The list is rebuilt so an item whose stock just ran out drops out through the check in
        // OnUpdateItemList.
        UpdateItemList(mSelectedItemKindFlag);
        // When limited stock is used up, the status window is reset, because the selected item is
        // no longer listed.
        if (normalShopMasterData.num != INFINITY_NUM && normalShopMasterData.num <= itemShopCaptureData.num)
        {
            ResetStatusWindow();
        }

        var alertDialogBuilder = new SimpleDialogBuilder();
        alertDialogBuilder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
        alertDialogBuilder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CONFIRM_BUY_ITEM));
        alertDialogBuilder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
        alertDialogBuilder.SetSingleButton(true);
        alertDialogBuilder.Show(mBackground);

        DebugLog();
    }

    protected override Boolean IsEnableLockButton()
    {
        return false;
    }
}

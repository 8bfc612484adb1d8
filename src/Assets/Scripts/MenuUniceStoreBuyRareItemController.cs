/*
 * Runs the store screen where rare items are exchanged for gold, shown with the SC label, using
 * the rare-shop master data. The flow matches the experience-based buy screen. OnUpdateItemList
 * lists items with stock left, and OnClickPositiveButton limits the quantity and opens the dialog.
 * OnItemShopTransaction stores the items, counts the purchase, spends gold and saves. Both price
 * and level come from the rare-shop row, and purchases are counted in the ItemShopCaptureTable
 * shared with the normal shop.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Collections.Generic;
using MyLib;

/// <summary>
/// Overrides the shared buy/sell screen hooks to read the rare-shop tables and to charge gold.
/// </summary>
public class MenuUniceStoreBuyRareItemController : AbstractUniceStoreBuyAndSellController, ItemShopDialogEventListener
{

    public MenuUniceStoreBuyRareItemController()
    {
    }

    protected override void Start()
    {
        Log.I("MenuUniceStoreBuyRareItemController#Start");
        base.Start();
        // The header is the store menu name and the rare-exchange menu name, joined by
        // Define.ENTER.
        var urlString = new StringBuilder();
        urlString.Append(TextManager.Get(TextManager.KEY.MENU_UNICE_STORE));
        urlString.Append(Define.ENTER);
        urlString.Append(TextManager.Get(TextManager.KEY.MENU_EXCHANGE_RARE_ITEM));
        SetHeaderNaviLabel(urlString.ToString());
        // The first list is built for kind flag 1.
        UpdateItemList(1);
    }

    /// <summary>
    /// Returns the rare-shop value unchanged and ignores level, so a rare item's price is exactly
    /// its master value. Every price in this class goes through this method.
    /// </summary>
    protected Int32 GetBuyValue(Int32 value, Int32 level)
    {
        return value;
    }

    protected override String GetPositiveButtonText()
    {
        return TextManager.Get(TextManager.KEY.LABEL_BUY);
    }

    protected override Boolean IsShowAll()
    {
        return false;
    }

    protected override List<Int32> GetItemKindFlags(ItemMasterTable itemMasterTable, Int32 partsId)
    {
        // Limits the kind flags to those the rare shop stocks for the given partsId.
        return itemMasterTable.SelectItemKindFlagsFromPartsIdForRareShop(partsId);
    }

    protected override void OnUpdateItemList(Int32 itemKindFlag)
    {
        Log.I("MenuUniceStoreBuyRareItemController#OnUpdateItemList itemKindFlag=" + itemKindFlag);

        var myDatabase = MyDatabase.Instance;
        var textMasterTable = myDatabase.GetTextMasterTable();
        var itemMasterDatas = myDatabase.GetItemMasterTable().SelectFromItemKindFlagForRareShop(itemKindFlag);
        foreach (var itemMasterData in itemMasterDatas)
        {
            var isFailure = false;
            var rareShopMasterData = myDatabase.GetRareShopMasterTable().SelectFromPrimaryKey(itemMasterData.id);
            // INFINITY_NUM means unlimited. Otherwise the item is hidden once its stock minus the
            // purchases recorded under its id falls below 1. Example: num 1 and 1 bought gives 0,
            // so the item is hidden.
            if (rareShopMasterData.num != INFINITY_NUM)
            {
                var itemShopCaptureData = myDatabase.GetItemShopCaptureTable().SelectFromPrimaryKey(itemMasterData.id);
                if (itemShopCaptureData != null)
                {
                    isFailure = (rareShopMasterData.num - itemShopCaptureData.num) < 1;
                }
            }
            if (!isFailure)
            {
                // The price shown is the rare-shop value, and the level passed to AddItemData is
                // the rare-shop level, not one from the item master.
                var itemExpString = GetBuyValue(rareShopMasterData.value, rareShopMasterData.level).ToString() + Define.LAVEL_SC;
                AddItemData(itemMasterData.id, TextManager.Get(textMasterTable.SelectFromPrimaryKey(itemMasterData.nameId).define), rareShopMasterData.level, itemMasterData.refineableFlg, itemExpString, String.Empty, String.Empty, false);
            }
        }
    }

    protected override void OnClickPositiveButton()
    {
        Log.I("MenuUniceStoreBuyRareItemController#OnClickPositiveButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // With nothing selected, the button only plays its sound.
        if (mSelectedItemId == INVALID_ID)
        {
            return;
        }

        var myDatabase = MyDatabase.Instance;
        var itemMasterData = myDatabase.GetItemMasterTable().SelectFromPrimaryKey(mSelectedItemId);
        var rareShopMasterData = myDatabase.GetRareShopMasterTable().SelectFromPrimaryKey(itemMasterData.id);
        // The spec row at the rare-shop level supplies the level shown in the dialog title.
        var itemSpecMasterData = myDatabase.GetItemSpecMasterTable().SelectFromItemIdAndItemLevel(itemMasterData.id, rareShopMasterData.level);
        var textMasterTable = myDatabase.GetTextMasterTable();

        // The limit is Define.MAX_ITEM_NUM, or remaining stock for limited items. Example: stock 2
        // with none bought gives 2.
        var maxNum = (Int32)Define.MAX_ITEM_NUM;
        Log.I("OnClickBuyButton maxNum=" + maxNum);
        if (rareShopMasterData.num != INFINITY_NUM)
        {
            maxNum = rareShopMasterData.num;
            var itemShopCaptureData = myDatabase.GetItemShopCaptureTable().SelectFromPrimaryKey(itemMasterData.id);
            if (itemShopCaptureData != null)
            {
                maxNum = maxNum - itemShopCaptureData.num;
            }
        }
        Log.I("OnClickBuyButton maxNum=" + maxNum);
        // The limit is then capped by inventory room: MAX_ITEM_NUM minus the number of this item
        // already held.
        maxNum = Math.Min(maxNum, (Int32)Define.MAX_ITEM_NUM - myDatabase.GetItemCaptureTable().GetCaptureItemNum(itemMasterData.id));
        Log.I("OnClickBuyButton maxNum=" + maxNum);

        // Sold-out and full-inventory cases share one message.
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
            // The limit is capped by how many the held gold pays for. Example: 1000 gold at value
            // 300 gives 3, and min(2, 3) is 2. The result never exceeds maxNum, so the Int32 cast
            // keeps it.
            maxNum = (Int32)Math.Min((Int64)maxNum, UserData.GetHaveGold() / GetBuyValue(rareShopMasterData.value, rareShopMasterData.level));
            Log.I("OnClickBuyButton maxNum=" + maxNum);

            // The not-enough-SC dialog is taller and offers two choices. OK runs OpenShopScene,
            // and Cancel only closes the dialog.
            if (maxNum < 1)
            {
                var alertDialogBuilder = new SimpleDialogBuilder();
                alertDialogBuilder.SetHeight(400);
                alertDialogBuilder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
                alertDialogBuilder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_SC));
                alertDialogBuilder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), OpenShopScene);
                alertDialogBuilder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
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
                // This shows the same dialog as the normal shop, with the seventh argument false
                // instead of true. It passes this as the listener, so the result arrives in
                // OnItemShopTransaction.
                itemShopDialogBuilder.Show(mBackground, itemMasterData.id, urlString.ToString(), GetBuyValue(rareShopMasterData.value, rareShopMasterData.level), maxNum, true, false, itemMasterData.itemKindFlg, this);
            }
        }
    }

    /// <summary>
    /// Applies a confirmed exchange of num units of item id, re-reading the rare-shop and item
    /// master rows by id.
    /// </summary>
    public void OnItemShopTransaction(Int32 id, Boolean isBuy, Int32 num, Int32 itemKindFlg)
    {
        Log.I("MenuUniceStoreBuyRareItemController#OnItemShopTransaction num=" + num);
        BgmManager.PlaySound(Define.SOUND_BUTTON);
        BgmManager.PlaySound(Define.SOUND_TREASURE);

        var myDatabase = MyDatabase.Instance;
        var rareShopMasterData = myDatabase.GetRareShopMasterTable().SelectFromPrimaryKey(id);
        var itemMasterData = myDatabase.GetItemMasterTable().SelectFromPrimaryKey(id);

        var urlString = new StringBuilder();
        var urlString2 = new StringBuilder();
        // Builds two matching strings of zeros, one per enchant slot for the item's rank,
        // separated by Define.PERIOD. The strings are empty when the count is 0.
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
        // The new items are stored at the rare-shop level.
        myDatabase.GetItemCaptureTable().AddCaptureData(id, rareShopMasterData.level, num, itemKindFlg, urlString.ToString(), urlString2.ToString());
        var itemShopCaptureTable = myDatabase.GetItemShopCaptureTable();
        var itemShopCaptureData = itemShopCaptureTable.SelectFromPrimaryKey(id);
        // A first exchange creates the row, whose num starts at 0 before this purchase is added.
        if (itemShopCaptureData == null)
        {
            itemShopCaptureData = new ItemShopCaptureData();
            itemShopCaptureData.id = id;
        }
        // The running count is shared with the normal shop because both use this table keyed by
        // item id.
        itemShopCaptureData.num = itemShopCaptureData.num + num;
        itemShopCaptureTable.Update(itemShopCaptureData);

        // Gold is charged at unit value times num, passing this to UseGold. It is saved at once,
        // together with the item and count changes.
        UserData.UseGold(this, GetBuyValue(rareShopMasterData.value, rareShopMasterData.level) * num);
        UserData.Save();

        // The gold header and the list are refreshed, so a sold-out item drops from the list.
        SetHeaderScLabel(UserData.GetHaveGold());
        UpdateItemList(mSelectedItemKindFlag);
        // Once limited stock is used up, the status window is reset because the selected item is
        // no longer listed.
        if (rareShopMasterData.num != INFINITY_NUM && rareShopMasterData.num <= itemShopCaptureData.num)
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

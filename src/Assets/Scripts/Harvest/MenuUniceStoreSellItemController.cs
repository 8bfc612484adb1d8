/*
 * Drives the store screen for selling owned items in exchange for exp. Start labels the header and
 * loads the list, and OnUpdateItemList fills it from the sell queries of ItemMasterTable. In
 * single mode, tapping a row shows its status, and the positive button opens an ItemShopDialog.
 * That dialog calls back OnItemShopTransaction, which lowers the row's count and credits exp. In
 * multi-choice mode, rows are toggled, a confirmation dialog totals them in a TreasureBag, and
 * OnItemShopTransactionWhenMultipleChoice deletes them all. Both paths lower the
 * ItemShopCaptureTable count, save UserData, refresh the header exp and the list, then show a
 * sell-confirmed dialog.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MyLib;

public class MenuUniceStoreSellItemController : AbstractUniceStoreBuyAndSellController, ItemShopDialogEventListener
{

	[SerializeField]
	private Button mMultipleChoiceButton;

	/// <summary>
	/// Holds the result of the last SelectItem call in OnClickMenuButton. In multi-choice mode it
	/// decides whether the sell button is enabled and whether
	/// OnClickPositiveButtonWhenMultipleChoice goes ahead.
	/// </summary>
	private bool mIsItemSelected;

	protected override void Start ()
	{
		Log.I ("MenuUniceStoreSellItemController#Start");
		base.Start ();

		// The button's child named Text gets its localized label, and clicking the button toggles
		// multi-choice mode.
		Text text = mMultipleChoiceButton.transform.FindChild ("Text").gameObject.GetComponent<Text> ();
		text.text = TextManager.Get (TextManager.KEY.LABEL_MULTIPLE_CHOICE);
		mMultipleChoiceButton.onClick.AddListener (OnClickMultipleChoiceButton);

		// The header shows the store name and the sell title joined by Define.ENTER.
		StringBuilder naviLabel = new StringBuilder ();
		naviLabel.Append (TextManager.Get (TextManager.KEY.MENU_UNICE_STORE));
		naviLabel.Append (Define.ENTER);
		naviLabel.Append (TextManager.Get (TextManager.KEY.MENU_SELL_ITEM));
		SetHeaderNaviLabel (naviLabel.ToString ());

		// Flag 0 makes OnUpdateItemList load every sellable kind of the selected tab.
		UpdateItemList (0);
	}

	private void OnClickMultipleChoiceButton ()
	{
		BgmManager.PlaySound (Define.SOUND_BUTTON);
		// The highlight follows the new mode, and the lock button is disabled while multi-choice
		// is on.
		mIsMultipleChoiceMode = !mIsMultipleChoiceMode;
		mMultipleChoiceButton.GetComponent<HighlightController> ().SetHighlight (mIsMultipleChoiceMode);
		if (mIsMultipleChoiceMode) {
			// ResetStatusWindow runs with the flag briefly false, so it resets as in single mode,
			// and then multi-choice is restored. The same pattern ends a multi-choice sale.
			mIsMultipleChoiceMode = false;
			ResetStatusWindow ();
			mIsMultipleChoiceMode = true;
		} else {
			ResetStatusWindow ();
		}
		SetEnableItemLockButton (!mIsMultipleChoiceMode);
	}

	protected override string GetPositiveButtonText ()
	{
		return TextManager.Get (TextManager.KEY.LABEL_SELL);
	}

	protected override bool IsShowAll ()
	{
		return true;
	}

	protected override List<int> GetItemKindFlags (ItemMasterTable itemMasterTable, int partsId)
	{
		return itemMasterTable.SelectItemKindFlagsFromPartsIdForSell (partsId);
	}

	protected override void OnUpdateItemList (int itemKindFlag)
	{
		Log.I ("MenuUniceStoreSellItemController#OnUpdateItemList itemKindFlag=" + itemKindFlag);

		MyDatabase db = MyDatabase.Instance;
		TextMasterTable textMasterTable = db.GetTextMasterTable ();
		ItemMasterTable itemMasterTable = db.GetItemMasterTable ();

		List<HaveItemData> haveItemList;
		if (itemKindFlag == 0) {
			// Tabs count from zero and parts ids from 1, so tab 0 reads part 1. The rows of every
			// kind flag for that part are joined in flag order.
			int partsId = GetSelectedTabIndex () + 1;
			List<int> itemKindFlags = itemMasterTable.SelectItemKindFlagsFromPartsIdForSell (partsId);
			haveItemList = new List<HaveItemData> ();
			foreach (int flag in itemKindFlags) {
				haveItemList.AddRange (itemMasterTable.SelectFromItemKindFlagForSell (flag));
			}
		} else {
			haveItemList = itemMasterTable.SelectFromItemKindFlagForSell (itemKindFlag);
		}

		string name = string.Empty;
		int itemId = DbDefine.DB_INVALID_PRIMARY_ID;
		// The text lookup runs only when nameId differs from the previous row, so adjacent rows
		// with the same name share one lookup.
		foreach (HaveItemData data in haveItemList) {
			if (itemId != data.nameId) {
				itemId = data.nameId;
				name = TextManager.Get (textMasterTable.SelectFromPrimaryKey (itemId).define);
			}

			// Items of the other kind show their held count after the name; for example, a count
			// of 3 adds " (3)".
			if (data.itemKindFlg == Define.DB_OTHER_ITEM_KIND_FLG) {
				name += " (" + data.num + ")";
			}

			// The price column is the sell value for the row's value and level, followed by
			// Define.LAVEL_EXP.
			AddItemData (data.id,
				data.itemId,
				name,
				data.level,
				data.num,
				data.value,
				data.refineableFlg,
				GetSellValue (data.value, data.level).ToString () + Define.LAVEL_EXP,
				data.enchantIds,
				data.enchantLevels,
				data.lockFlg);
		}
	}

	protected override void OnClickMenuButton (int index, int level, bool isRefineable, string enchantIds, string enchantLevels, bool isLock)
	{
		Log.I ("MenuUniceStoreSellItemController#OnClickMenuButton index=" + index);
		// Locked rows cannot be picked in multi-choice mode, but in single mode they still show
		// their status.
		if (mIsMultipleChoiceMode && isLock) {
			return;
		}

		BgmManager.PlaySound (Define.SOUND_BUTTON);

		MyDatabase db = MyDatabase.Instance;
		ItemCaptureData itemCaptureData = db.GetItemCaptureTable ().SelectFromPrimaryKey (index);
		int itemId = itemCaptureData.itemId;
		UpdateStatusWindow (itemId, level, isRefineable, index, enchantIds, enchantLevels, isLock);

		// The index is the capture row id, and the single-mode sell path reads it back from
		// mSelectedItemId.
		mSelectedItemId = index;

		// In multi-choice mode the sell button is enabled only while SelectItem reports a
		// selection.
		mIsItemSelected = SelectItem (index);
		if (mIsMultipleChoiceMode) {
			SetPositiveButtonInteractable (mIsItemSelected);
		}
	}

	protected override void OnClickPositiveButton ()
	{
		if (mIsMultipleChoiceMode) {
			OnClickPositiveButtonWhenMultipleChoice ();
		} else {
			Log.I ("MenuUniceStoreSellItemController#OnClickPositiveButton");
			// If no row is picked, or the picked row is locked, the click ends without sound or
			// dialog.
			if (mSelectedItemId == INVALID_ID) {
				return;
			}

			MyDatabase db = MyDatabase.Instance;
			ItemCaptureData itemCaptureData = db.GetItemCaptureTable ().SelectFromPrimaryKey (mSelectedItemId);
			if (itemCaptureData.lockFlg) {
				return;
			}

			BgmManager.PlaySound (Define.SOUND_BUTTON);

			int itemId = itemCaptureData.itemId;
			int level = itemCaptureData.level;

			ItemMasterData itemMasterData = db.GetItemMasterTable ().SelectFromPrimaryKey (itemId);
			ItemSpecMasterData itemSpecMasterData = db.GetItemSpecMasterTable ().SelectFromItemIdAndItemLevel (itemMasterData.id, level);

			TextMasterTable textMasterTable = db.GetTextMasterTable ();
			StringBuilder itemText = new StringBuilder ();
			itemText.Append (TextManager.Get (textMasterTable.SelectFromPrimaryKey (itemMasterData.nameId).define));
			// Only refineable items add the level label and the spec level to the dialog text.
			if (itemMasterData.refineableFlg) {
				itemText.Append (" ");
				itemText.Append (TextManager.Get (TextManager.KEY.LABEL_LEVEL));
				itemText.Append (itemSpecMasterData.level);
			}

			// The dialog receives the capture id, the unit sell value and the held count, and it
			// calls OnItemShopTransaction on this controller.
			new ItemShopDialogBuilder ().Show (mBackground, itemCaptureData.id, itemText.ToString (), GetSellValue (itemMasterData.value, level), itemCaptureData.num, false, true, -1, this);
		}
	}

	public void OnItemShopTransaction (int id, bool isBuy, int num, int itemKindFlg)
	{
		Log.I ("MenuUniceStoreSellItemController#OnItemShopTransaction num=" + num);

		BgmManager.PlaySound (Define.SOUND_BUTTON);
		BgmManager.PlaySound (Define.SOUND_TREASURE);

		MyDatabase db = MyDatabase.Instance;
		ItemCaptureTable itemCaptureTable = db.GetItemCaptureTable ();
		ItemCaptureData itemCaptureData = db.GetItemCaptureTable ().SelectFromPrimaryKey (id);

		int itemId = itemCaptureData.itemId;
		int level = itemCaptureData.level;

		// Sold units come off the held count. At zero or below, the row is deleted, the table ids
		// are reset, and the status window is cleared because the selected row is gone. Otherwise
		// the lowered count is written back.
		itemCaptureData.num -= num;
		if (itemCaptureData.num < 1) {
			itemCaptureTable.DeleteFromPrimaryKey (itemCaptureData.id);
			itemCaptureTable.ResetAllIds ();
			ResetStatusWindow ();
		} else {
			itemCaptureTable.Update (itemCaptureData);
		}

		ItemShopCaptureTable itemShopCaptureTable = db.GetItemShopCaptureTable ();
		ItemShopCaptureData itemShopCaptureData = itemShopCaptureTable.SelectFromPrimaryKey (itemId);
		// A missing shop row is created under the master item id so the decrement can be stored.
		if (itemShopCaptureData == null) {
			itemShopCaptureData = new ItemShopCaptureData ();
			itemShopCaptureData.id = itemId;
		}
		itemShopCaptureData.num -= num;
		itemShopCaptureTable.Update (itemShopCaptureData);

		ItemMasterData itemMasterData = db.GetItemMasterTable ().SelectFromPrimaryKey (itemId);
		// Exp gained is the unit sell value times the units sold, for example 30 × 4 = 120. It is
		// saved before the header and the list refresh.
		UserData.AddExp (GetSellValue (itemMasterData.value, level) * num);
		UserData.Save ();
		SetHeaderExpLabel (UserData.GetHaveExp ());
	
		UpdateItemList (mSelectedItemKindFlag);

		SimpleDialogBuilder builder = new SimpleDialogBuilder ();
		builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_CONFIRM_SELL_ITEM));
		builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK));
		builder.SetSingleButton (true);
		builder.Show (mBackground);

		DebugLog ();
	}

	private void OnClickPositiveButtonWhenMultipleChoice ()
	{
		if (!mIsItemSelected) {
			return;
		}
		
		Log.I ("MenuUniceStoreSellItemController#OnClickPositiveButtonWhenMultipleChoice");
		BgmManager.PlaySound (Define.SOUND_BUTTON);
		
		TreasureBag bag = new TreasureBag ();
		List<ItemSpecTableData> itemList = GetSelectedItemList ();
		// Each selected entry adds its sell value times its count to the bag's exp. It also adds
		// one bag item per unit, so the confirmation text lists every unit.
		foreach (ItemSpecTableDataForSell data in itemList) {
			bag.AddExp (GetSellValue (data.mItemValue, data.mItemLevel) * data.mItemNum);
			for (int i = 0; i < data.mItemNum; i++) {
				bag.AddItem (data.mItemMasterId, data.mItemLevel);
			}
		}
		
		SimpleDialogBuilder builder = new SimpleDialogBuilder ();
		string text = BattleUtil.GetTreasureListText (bag, true);
		int lineNum = StringUtil.CountLine (text);
		// The dialog height grows by 38 per text line from 224 and stops at 900. For example, 5
		// lines give 414, and from 18 lines (908) on it is capped.
		int height = 224 + 38 * lineNum;
		if (height > 900) {
			height = 900;
		}
		builder.SetHeight (height);
		builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_SELL_CONFIRM));
		builder.SetMessage (text);
		// Only OK performs the sale, using the same list and bag shown here; Cancel changes
		// nothing.
		builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), delegate {
			OnItemShopTransactionWhenMultipleChoice (itemList, bag);
		});
		builder.SetNegativeButton (TextManager.Get (TextManager.KEY.LABEL_CANCEL));
		builder.Show (mBackground);
	}

	private void OnItemShopTransactionWhenMultipleChoice (List<ItemSpecTableData> itemList, TreasureBag bag)
	{
		Log.I ("MenuUniceStoreSellItemController#OnItemShopTransactionWhenMultipleChoice");

		BgmManager.PlaySound (Define.SOUND_BUTTON);
		BgmManager.PlaySound (Define.SOUND_TREASURE);
		
		MyDatabase db = MyDatabase.Instance;
		ItemCaptureTable itemCaptureTable = db.GetItemCaptureTable ();
		ItemShopCaptureTable itemShopCaptureTable = db.GetItemShopCaptureTable ();

		foreach (ItemSpecTableDataForSell data in itemList) {
			int itemCaptureId = data.mItemId;
			int itemId = data.mItemMasterId;
			int num = data.mItemNum;
			
			// The whole capture row of each selected entry is deleted, and its count is taken off
			// the shop row.
			itemCaptureTable.DeleteFromPrimaryKey (itemCaptureId);

			ItemShopCaptureData itemShopCaptureData = itemShopCaptureTable.SelectFromPrimaryKey (itemId);
			if (itemShopCaptureData == null) {
				itemShopCaptureData = new ItemShopCaptureData ();
				itemShopCaptureData.id = itemId;
			}
			itemShopCaptureData.num -= num;
			itemShopCaptureTable.Update (itemShopCaptureData);
		}
		// Ids are reset once, after every deletion, so each delete in the loop uses the id read
		// when the list was built.
		itemCaptureTable.ResetAllIds ();

		// The exp credited is the bag total computed for the confirmation dialog.
		UserData.AddExp (bag.GetExp ());
		UserData.Save ();
		SetHeaderExpLabel (UserData.GetHaveExp ());

		UpdateItemList (mSelectedItemKindFlag);

		SimpleDialogBuilder builder = new SimpleDialogBuilder ();
		builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_CONFIRM_SELL_ITEM));
		builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK));
		builder.SetSingleButton (true);
		builder.Show (mBackground);

		// The status window is reset with the flag briefly off, leaving the screen in multi-choice
		// mode for another batch.
		mIsMultipleChoiceMode = false;
		ResetStatusWindow ();
		mIsMultipleChoiceMode = true;

		DebugLog ();
	}

	/// <summary>
	/// The lock button is available on this screen, though OnClickMultipleChoiceButton still turns
	/// it off during multi-choice.
	/// </summary>
	protected override bool IsEnableLockButton ()
	{
		return true;
	}
}

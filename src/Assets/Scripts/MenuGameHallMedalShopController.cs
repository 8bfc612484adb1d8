/*
 * Runs the medal shop: it lists buyable items for the chosen kind, limits how many can be bought,
 * and completes purchases through the item shop dialog. OnUpdateItemList hides items whose
 * purchase limit is used up. OnClickPositiveButton works out a maximum quantity and opens the
 * dialog, and the dialog calls back OnItemShopTransaction, which grants the items, records the
 * purchase count, charges medals and refreshes the list. INFINITY_NUM in a shop record marks an
 * item with no purchase limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MyLib;

public class MenuGameHallMedalShopController : AbstractUniceStoreBuyAndSellController, ItemShopDialogEventListener {

	protected override void Start () {
		Log.I("MenuGameHallMedalShopController#Start");
		base.Start();
		StringBuilder sb = new StringBuilder();
		sb.Append(TextManager.Get(TextManager.KEY.TOWN_NAME));
		sb.Append(Define.ENTER);
		sb.Append(TextManager.Get(TextManager.KEY.LABEL_MEDAL_SHOP));
		SetHeaderNaviLabel(sb.ToString());

		// The header's exp label is used here to show the medal balance, and each purchase updates
		// it again.
		SetHeaderExpLabel(UserData.HaveMedal);

		UpdateItemList(1);
	}

	protected override String GetPositiveButtonText() {
		return TextManager.Get(TextManager.KEY.LABEL_BUY);
	}

	protected override bool IsShowAll() {
		return false;
	}

	/// <summary>
	/// Returns each distinct kind flag among medal-shop items with the given partsId, so no kind is
	/// offered twice.
	/// </summary>
	protected override List<int> GetItemKindFlags(ItemMasterTable itemMasterTable, int partsId) {
		return itemMasterTable.SelectFromItemKindFlagForMedalShop().Where(imd => imd.partsId == partsId).Select(imd => imd.itemKindFlg).Distinct().ToList();
	}

	protected override void OnUpdateItemList(int itemKindFlag) {
		Log.I("MenuGameHallMedalShopController#OnUpdateItemList itemKindFlag=" + itemKindFlag);
		MyDatabase db = MyDatabase.Instance;
		TextMasterTable textTable = db.GetTextMasterTable();
		List<ItemMasterData> dataList = db.GetItemMasterTable().SelectFromItemKindFlagForMedalShop().Where(d => d.itemKindFlg == itemKindFlag).ToList();
		foreach (ItemMasterData imd in dataList) {
			bool isOutOfStock = false;
			MedalShopMasterData msmd = db.GetMedalShopMasterTable().SelectFromPrimaryKey(imd.id);
			// The remaining stock is the limit minus the recorded purchases. A limit of 3 with 3
			// already bought leaves 0, so the item is hidden. An item with no purchase record
			// stays listed.
			if (msmd.num != INFINITY_NUM) {
				// 購入制限ありなので、購入数を調べる
				ItemShopCaptureData iscd = db.GetItemShopCaptureTable().SelectFromPrimaryKey(imd.id);
				if (iscd != null) {
					isOutOfStock = (msmd.num - iscd.num) < 1;
				}
			}
			if (!isOutOfStock) {
				AddItemData(
					imd.id,	// id
					TextManager.Get(textTable.SelectFromPrimaryKey(imd.nameId).define) ,// 表示名
					msmd.level,	// レベル
					imd.refineableFlg,	// 精錬フラグ
					msmd.value.ToString(),	// 値段
					string.Empty,	// 所持数（使っていないので入れない）
					string.Empty,	// 装備数（使っていないので入れない）
					false	// 装備レアバトルフラグ（使っていないので入れない）
				);
			}
		}
	}

	// 購入ボタンをタップしたときのコールバック
	protected override void OnClickPositiveButton() {
		Log.I("MenuGameHallMedalShopController#OnClickPositiveButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		// Nothing happens until an item is selected.
		if (mSelectedItemId == INVALID_ID) {
			return;
		}
		MyDatabase db = MyDatabase.Instance;
		ItemMasterData imd = db.GetItemMasterTable().SelectFromPrimaryKey(mSelectedItemId);
		MedalShopMasterData mmsd = db.GetMedalShopMasterTable().SelectFromPrimaryKey(imd.id);
		ItemSpecMasterData ismd = db.GetItemSpecMasterTable().SelectFromItemIdAndItemLevel(imd.id, mmsd.level);
		TextMasterTable textTable = db.GetTextMasterTable();

		// The quantity starts at the item holding cap and is then lowered in steps: first to the
		// purchase limit minus past purchases, then to the room left under the holding cap.
		int maxNum = (int)Define.MAX_ITEM_NUM;
		Log.I("OnClickBuyButton maxNum=" + maxNum);
		// 購入制限がある場合
		if (mmsd.num != INFINITY_NUM) {
			maxNum = mmsd.num;
			ItemShopCaptureData iscd = db.GetItemShopCaptureTable().SelectFromPrimaryKey(imd.id);
			if (iscd != null) {
				maxNum -= iscd.num;
			}
		}
		Log.I("OnClickBuyButton maxNum=" + maxNum);
		// アイテム保有上限がある
		maxNum = System.Math.Min(maxNum, (int)Define.MAX_ITEM_NUM - db.GetItemCaptureTable().GetCaptureItemNum(imd.id));
		Log.I("OnClickBuyButton maxNum=" + maxNum);
		// 購入金額の制限がある
		if (maxNum < 1) {
			// 購入品が上限を超過しています
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ALREADY_ITEM_MAX));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		} else {
			// Integer division gives the number of whole items the balance can pay for. For
			// example, 250 medals at a price of 100 allows 2.
			maxNum = (int)System.Math.Min(maxNum, UserData.HaveMedal / mmsd.value);
			Log.I("OnClickBuyButton maxNum=" + maxNum);
			if (maxNum < 1) {
				// ご所持のメダルが足りません。
				SimpleDialogBuilder builder = new SimpleDialogBuilder();
				builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
				builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_MEDAL));
				builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
				builder.SetSingleButton(true);
				builder.Show(mBackground);
			} else {
				StringBuilder sb = new StringBuilder();
				sb.Append(TextManager.Get(textTable.SelectFromPrimaryKey(imd.nameId).define));
				// Only refineable items show their level after the name.
				if (imd.refineableFlg) {
					sb.Append(" ");
					sb.Append(TextManager.Get(TextManager.KEY.LABEL_LEVEL));
					sb.Append(ismd.level);
				}
				ItemShopDialogBuilder builder = new ItemShopDialogBuilder();
				builder.Show(
					mBackground,
					imd.id,
					sb.ToString(),
					mmsd.value,
					maxNum,
					true,
					true,
					imd.itemKindFlg,
					this
				);
			}
		}
	}

	/// <summary>
	/// ItemShopDialogBuilder のコールバック
	/// </summary>
	public void OnItemShopTransaction(int id, bool isBuy, int num, int itemKindFlg) {
		Log.I("MenuGameHallMedalShopController#OnItemShopTransaction num=" + num);
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		BgmManager.PlaySound(Define.SOUND_TREASURE);

		MyDatabase db = MyDatabase.Instance;
		MedalShopMasterData mmsd = db.GetMedalShopMasterTable().SelectFromPrimaryKey(id);
		ItemMasterData imd = db.GetItemMasterTable().SelectFromPrimaryKey(id);

		StringBuilder sbEnchantLv = new StringBuilder();
		StringBuilder sbEnchantRank = new StringBuilder();
		// Builds one zero per enchant slot, joined by Define.PERIOD, in two matching strings. A
		// count of 3 gives three zeros with two periods between them, and a count of 0 gives empty
		// strings.
		int enchantRank = StatusUtil.GetEnchantAddNum(imd.rank);
		for (int i=0 ; i<enchantRank ; ++i) {
			sbEnchantLv.Append(0);
			sbEnchantRank.Append(0);
			if (i<enchantRank-1) {
				sbEnchantLv.Append(Define.PERIOD);
				sbEnchantRank.Append(Define.PERIOD);
			}
		}
		db.GetItemCaptureTable().AddCaptureData(imd.id, mmsd.level, num, itemKindFlg, sbEnchantLv.ToString(), sbEnchantRank.ToString());

		ItemShopCaptureTable itemShopCaptureTable = db.GetItemShopCaptureTable();
		ItemShopCaptureData iscd = itemShopCaptureTable.SelectFromPrimaryKey(id);
		// The first purchase of an item creates its count record. Later purchases add to the
		// existing record.
		if (iscd == null) {
			iscd = new ItemShopCaptureData();
			iscd.id = id;
		}
		iscd.num += num;
		itemShopCaptureTable.Update(iscd);

		// Medals are charged as price times quantity and saved at once, before the list is
		// rebuilt.
		UserData.HaveMedal -= mmsd.value * num;
		UserData.Save();
		SetHeaderExpLabel(UserData.HaveMedal);

		// Rebuilding the list drops an item whose purchase limit has just been reached.
		UpdateItemList(mSelectedItemKindFlag);

		if (mmsd.num != INFINITY_NUM && mmsd.num <= iscd.num) {
			// 購入制限に達したので詳細を戻す
			ResetStatusWindow();
		}

		// 「アイテムを受け取りました」ダイアログを表示
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CONFIRM_BUY_ITEM));
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
		builder.SetSingleButton(true);
		builder.Show(mBackground);

		DebugLog();
	}

	protected override bool IsEnableLockButton() {
		return false;
	}
}

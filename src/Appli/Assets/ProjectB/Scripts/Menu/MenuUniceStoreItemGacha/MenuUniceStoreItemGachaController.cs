/*
 * Runs the store's item gacha screen, which has three rows: normal, rare and rare ×10. Each row
 * opens a confirmation dialog, and confirming it pays the cost and draws items. Start fills the
 * table with rows whose click events pass their id to OnClickMenuButton, which switches on that id
 * to build the matching dialog. Normal draws spend experience, and rare draws spend lottery cards
 * when enough are held and gold otherwise; both go through Gacha, which rolls a rank, grants the
 * item and shows a result dialog. The ten-draw path runs SpecialGacha again each time a result
 * dialog is closed, paying per draw and refunding the difference on the last one.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Text;

using MyLib;

public class MenuUniceStoreItemGachaController : AbstractReturnButtonController
{
	[SerializeField]
	private Button mDescButton = null;
	[SerializeField]
	private GameObject mTableView = null;

	/// <summary>
	/// Table view controller taken from mTableView in Start. AddItemData, ClearItemData and
	/// UpdateContents all forward to it, so none of them may run before Start.
	/// </summary>
	private GachaItemTableViewController mTvc = null;
	/// <summary>
	/// Lottery card stock record found while the rare confirmation dialog is built. RareGacha reads
	/// and decrements this same record, so the dialog must be built first. It is only assigned when
	/// a record exists, so otherwise it keeps whatever was found before.
	/// </summary>
	private ItemCaptureData mTmpLotteryCard = null;

	/// <summary>
	/// Sentinel values mixed into the rank arrays, outside the ranks used there (3 to 12). Gacha
	/// turns them into a refine stone pack instead of an item: 3 stones for LOW, 15 for HIGH, plus
	/// one lottery card either way.
	/// </summary>
	private static readonly int REFINE_STONE_PACK_LOW = 1000;
	private static readonly int REFINE_STONE_PACK_HIGH = 1001;

	protected override void Start()
	{
		base.Start();

		mTvc = mTableView.GetComponent<GachaItemTableViewController>();

		// The header shows the store label and the gacha label on two lines.
		StringBuilder sb = new StringBuilder();
		sb.Append(TextManager.Get(TextManager.KEY.MENU_UNICE_STORE));
		sb.Append(Define.ENTER);
		sb.Append(TextManager.Get(TextManager.KEY.MENU_ITEM_GACHA));
		SetHeaderNaviLabel(sb.ToString());

		mDescButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_ABOUT_ITEM_GACHA);
		mDescButton.onClick.AddListener(OnClickDescButton);

		// Row ids 0, 1 and 2 are the case values OnClickMenuButton switches on, so a new row needs
		// a matching case there. The normal row passes 0 for the cover and value flags, while the
		// ten-draw row passes 1 for both.
		AddItemData(0, 0, 0, TextManager.Get(TextManager.KEY.MENU_NORMAL_GACHA), (int)Define.NORMAL_GACHA_VAL, 0);
		AddItemData(1, 1, 0, TextManager.Get(TextManager.KEY.MENU_RARE_GACHA), (int)Define.RARE_GACHA_VAL, 1);
		AddItemData(2, 1, 1, TextManager.Get(TextManager.KEY.MENU_RARE_GACHA) + Define._2BYTE_CROSS + 10, (int)Define.RARE_GACHA_TEN_VAL, 1);
		UpdateContents();
	}

	protected void AddItemData(int id, int iconId, int iconCoverFlg, string title, int value, int valueFlg)
	{
		GachaItemTableData data = new GachaItemTableData();
		data.mItemId = id;
		data.mIconId = iconId;
		data.mIconCoverFlg = iconCoverFlg;
		data.mTitle = title;
		data.mValue = value;
		data.mValueFlg = valueFlg;
		// The lambda captures the parameter id, so each row reports its own id when clicked.
		data.mClickEvent = () => { OnClickMenuButton(id); };
		mTvc.AddItemData(data);
	}

	protected void ClearItemData()
	{
		mTvc.ClearItemData(false);
	}

	protected void UpdateContents()
	{
		mTvc.UpdateContents();
	}

	protected void OnClickMenuButton(int index)
	{
		Log.I("MenuUniceStoreItemGachaController#OnClickMenuButton index=" + index);

		BgmManager.PlaySound(Define.SOUND_BUTTON);
		SimpleDialogBuilder builder = new SimpleDialogBuilder();

		StringBuilder sb = new StringBuilder();
		// Only the confirmation dialog is built here. The cost is checked and paid in the OK
		// callback, so cancelling changes nothing.
		switch (index)
		{
			// ノーマルガチャ
			case 0:
				builder.SetHeight(400);
				builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
				sb.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NORMAL_GACHA));
				sb.Append(TextManager.Get(TextManager.KEY.LABEL_NEED_EXP_WITH_COLON));
				sb.Append(Define.NORMAL_GACHA_VAL);
				builder.SetMessage(sb.ToString());
				builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () => {
					NormalGacha();
				});
				builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
				builder.Show(mBackground);
				break;
			// レアガチャ
			case 1:
				{
					MyDatabase o = MyDatabase.Instance;
					ItemCaptureTable ict = o.GetItemCaptureTable();
					int captureNum = 0;
					// Only the first stock record of the lottery card is read, and its count
					// decides whether the rare draw is offered as paid with cards.
					List<ItemCaptureData> ics = ict.SelectFromItemId(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD);
					if (ics.Count > 0)
					{
						mTmpLotteryCard = ics[0];
						captureNum = mTmpLotteryCard.num;
					}

					builder.SetHeight(400);
					builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
					sb.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_RARE_GACHA));
					sb.Append(TextManager.Get(TextManager.KEY.LABEL_NEED_SC_WITH_COLON));
					// Mirrors the test in RareGacha: with at least RARE_GACHA_LOTTERY_CARD_NUM
					// cards, the gold cost is shown as none, followed by the card's name in
					// parentheses.
					if (captureNum >= Define.RARE_GACHA_LOTTERY_CARD_NUM)
					{
						sb.Append(TextManager.Get(TextManager.KEY.LABEL_NONE));
						sb.Append(Define.SPACE);
						sb.Append("(");
						// Resolves the display name in three steps: the item master row for the
						// card's itemId, then its nameId in the text master, then that row's
						// define used as a TextManager key.
						sb.Append(TextManager.Get(o.GetTextMasterTable().SelectFromPrimaryKey(o.GetItemMasterTable().SelectFromPrimaryKey(mTmpLotteryCard.itemId).nameId).define));
						sb.Append(")");
					}
					else
					{
						sb.Append(Define.RARE_GACHA_VAL);
					}
					builder.SetMessage(sb.ToString());
					builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () => {
						RareGacha();
					});
					builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
					builder.Show(mBackground);
				}
				break;
			// レアガチャ10連
			case 2:
				builder.SetHeight(438);
				builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
				sb.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_TEN_RARE_GACHA));
				sb.Append(TextManager.Get(TextManager.KEY.LABEL_NEED_SC_WITH_COLON));
				sb.Append(Define.RARE_GACHA_TEN_VAL);
				builder.SetMessage(sb.ToString());
				builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () => {
					RareGachaTen();
				});
				builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
				builder.Show(mBackground);
				break;
		}
	}

	private void OnClickDescButton()
	{
		Log.I("MenuUniceStoreItemGachaController#OnClickDescButton");

		BgmManager.PlaySound(Define.SOUND_BUTTON);

		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		// A single-button help dialog whose close button has no callback.
		builder.SetHeight(1000);
		builder.SetTitle(TextManager.Get(TextManager.KEY.LABEL_ABOUT_ITEM_GACHA));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ABOUT_ITEM_GACHA));
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_CLOSE), null);
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}

	// 戻るボタンクリックイベント
	protected override void OnClickReturnButton()
	{
		Log.I("MenuUniceStoreItemGachaController#OnClickReturnButton");

		BgmManager.PlaySound(Define.SOUND_CANCEL);
		LoadSceneManager.BackScene();
	}

	// ノーマルガチャ
	private void NormalGacha()
	{
		// Experience is spent, saved and shown in the header before the draw, so the cost is
		// stored before anything is granted.
		long haveExp = UserData.GetHaveExp();
		if (haveExp < Define.NORMAL_GACHA_VAL)
		{
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_EXP));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		}
		else
		{
			UserData.UseExp(Define.NORMAL_GACHA_VAL);
			UserData.Save();
			SetHeaderExpLabel(UserData.GetHaveExp());

			int[] itemRanks = null;
			// With the special skill, the rank list grows from 7 to 18 entries and repeats the
			// higher ranks more, with 8 four times and 3 only twice. The levels 1 to 3 stay the
			// same either way.
			if (StatusUtil.CheckHaveSpecialSkill(Define.SPECIAL_SKILL_18, true, false))
			{
				itemRanks = new int[]{8, 8, 8, 8, 7, 7, 7, 6, 6, 6, REFINE_STONE_PACK_LOW, REFINE_STONE_PACK_LOW, 5, 5, 4, 4, 3, 3};
			}
			else
			{
				itemRanks = new int[]{8, 7, 6, REFINE_STONE_PACK_LOW, 5, 4, 3};
			}
			int[] itemLevels = new int[]{3, 2, 1};
			Gacha(itemRanks, itemLevels, true);
		}
	}

	// レアガチャ
	private void RareGacha()
	{
		// Cards take priority over gold. The gold path is only reached when no card record was
		// captured or its count is below the card cost.
		bool isGacha = false;

		MyDatabase o = MyDatabase.Instance;
		ItemCaptureTable ict = o.GetItemCaptureTable();
		ItemCaptureData ic = mTmpLotteryCard;
		int captureNum = ic != null ? ic.num : 0;
		if (captureNum >= Define.RARE_GACHA_LOTTERY_CARD_NUM)
		{
			// Subtracts the card cost from the shared record. A record left at zero is deleted and
			// the table ids are reset, instead of being stored with count 0.
			ic.num -= Define.RARE_GACHA_LOTTERY_CARD_NUM;
			if (ic.num > 0)
			{
				ict.Update(ic);
			}
			else
			{
				ict.DeleteFromPrimaryKey(ic.id);
				ict.ResetAllIds();
			}
			isGacha = true;
		}
		else
		{
			long haveGold = UserData.GetHaveGold();
			if (haveGold < Define.RARE_GACHA_VAL)
			{
				SimpleDialogBuilder builder = new SimpleDialogBuilder();
				builder.SetHeight(400);
				builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
				builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_SC));
				// OK on this dialog opens the shop through OpenShopScene, and no draw happens.
				builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), OpenShopScene);
				builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
				builder.Show(mBackground);
			}
			else
			{
				UserData.UseGold(this, Define.RARE_GACHA_VAL);
				UserData.Save();
				SetHeaderScLabel(UserData.GetHaveGold());

				isGacha = true;
			}
		}

		if (isGacha)
		{
			int[] itemRanks = null;
			if (StatusUtil.CheckHaveSpecialSkill(Define.SPECIAL_SKILL_18, true, false))
			{
				// The skill list has 22 entries instead of 8, weighting ranks 12 down to 8 and the
				// large stone pack more heavily.
				itemRanks = new int[]{12, 12, 12, 12, 11, 11, 11, 10, 10, 10, 9, 9, 9, 8, 8, 8, REFINE_STONE_PACK_HIGH, REFINE_STONE_PACK_HIGH, 7, 7, 6, 6};
			}
			else
			{
				itemRanks = new int[]{12, 11, 10, 9, 8, REFINE_STONE_PACK_HIGH, 7, 6};
			}
			int[] itemLevels = new int[]{5, 4, 3, 2, 1};
			Gacha(itemRanks, itemLevels, false);
		}
	}

	// ガチャ
	private void Gacha(int[] itemRanks, int[] itemLevels, bool isNormal)
	{
		MyDatabase o = MyDatabase.Instance;
		ItemMasterTable imt = o.GetItemMasterTable();
		TextMasterTable tmt = o.GetTextMasterTable();

		int itemId = -1;
		int itemSrl = -1;
		int itemNum = -1;
		int itemKindFlg = -1;
		string itemEnchant1 = string.Empty;
		string itemEnchant2 = string.Empty;

		// A rank is rolled from itemRanks. The two sentinel values grant a stone pack, and any
		// other value selects an item of that rank.
		MyLottery<int> lottery = new MyLottery<int>();
		int getRank = lottery.Roulette(new List<int>(itemRanks));

		if (getRank == REFINE_STONE_PACK_LOW)
		{
			itemId = Define.DB_SPECIAL_ITEM_ID_REFINE_STONE;
			itemSrl = 1;
			itemNum = 3;
			itemKindFlg = Define.DB_OTHER_ITEM_KIND_FLG;
			// 抽選券も一緒に渡す
			StatusUtil.CheckAndAddItem(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD, 1, 1, Define.DB_OTHER_ITEM_KIND_FLG);
		}
		else if (getRank == REFINE_STONE_PACK_HIGH)
		{
			itemId = Define.DB_SPECIAL_ITEM_ID_REFINE_STONE;
			itemSrl = 1;
			itemNum = 15;
			itemKindFlg = Define.DB_OTHER_ITEM_KIND_FLG;
			StatusUtil.CheckAndAddItem(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD, 1, 1, Define.DB_OTHER_ITEM_KIND_FLG);
		}
		else
		{
			// The second argument filters the master table by gacha kind, 0 for normal draws and 1
			// for rare draws. One row is then picked at random by index.
			List<ItemMasterData> ims = imt.SelectFromItemRank(getRank, isNormal ? 0 : 1);
			ItemMasterData im = ims[MyRandom.Get(ims.Count)];
			itemId = im.id;
			// The level is capped by how many spec rows the item has. For example, an item with 2
			// spec rows and a rolled level of 4 gets level 2.
			itemSrl = Mathf.Min(o.GetItemSpecMasterTable().SelectFromItemId(itemId).Count, lottery.Roulette(new List<int>(itemLevels)));
			itemNum = 1;
			itemKindFlg = im.itemKindFlg;
			// Enchant strings depend on the item's rank, the capped level and the kind flag. The
			// pack branches leave both empty.
			StatusUtil.GetRamdomEnchants(im.rank, itemSrl, itemKindFlg, out itemEnchant1, out itemEnchant2);
		}

		if (itemId != -1)
		{
			// The item is added to the inventory before the result dialog is built, so the grant
			// does not wait for the dialog to close.
			StatusUtil.CheckAndAddItem(itemId, itemSrl, itemNum, itemKindFlg, itemEnchant1, itemEnchant2);

			TBoxDialogBuilder builder = new TBoxDialogBuilder();
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_GACHA_RESULT));
			builder.SetHeight(410);
			StringBuilder sb = new StringBuilder();
			sb.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_GACHA_RESULT));
			sb.Append(Define.SPACE).Append(Define.HYPHEN).Append(Define.SPACE);
			sb.Append(TextManager.Get(tmt.SelectFromPrimaryKey(imt.SelectFromPrimaryKey(itemId).nameId).define));
			// Pack results show the stone count and add a second line for the bundled lottery
			// card. Item results show the level and rank instead.
			if (getRank == REFINE_STONE_PACK_LOW || getRank == REFINE_STONE_PACK_HIGH)
			{
				sb.Append(Define.SPACE).Append(Define._2BYTE_CROSS).Append(itemNum);
				sb.Append(Define.ENTER).Append(Define.SPACE).Append(Define.HYPHEN).Append(Define.SPACE);
				sb.Append(TextManager.Get(tmt.SelectFromPrimaryKey(imt.SelectFromPrimaryKey(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD).nameId).define));
				sb.Append(Define.SPACE).Append(Define._2BYTE_CROSS).Append(1);
			}
			else
			{
				sb.Append(Define.SPACE).Append(Define.LEVEL).Append(itemSrl);
				sb.Append(Define.SPACE).Append("(").Append(TextManager.Get(TextManager.KEY.LABEL_RANK)).Append(getRank).Append(")");
			}
			builder.SetMessage(sb.ToString());
			builder.SetKind(isNormal);
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_CLOSE), null);
			builder.Show(mBackground);
		}
		else
		{
			throw new System.Exception();
		}
	}

	// レアガチャ10連
	private void RareGachaTen()
	{
		// The full ten-draw price is checked up front, but SpecialGacha takes gold one single rare
		// price at a time.
		long haveGold = UserData.GetHaveGold();
		if (haveGold < Define.RARE_GACHA_TEN_VAL)
		{
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(400);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_SC));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), OpenShopScene);
			builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
			builder.Show(mBackground);

			return;
		}

		// The header shows the final balance at once, before any gold is actually spent.
		SetHeaderScLabel(UserData.GetHaveGold() - Define.RARE_GACHA_TEN_VAL);

		// Game time runs at 1.5 until the last result dialog of the series is closed.
		Time.timeScale = 1.5f;

		int[] itemRanks = null;
		if (StatusUtil.CheckHaveSpecialSkill(Define.SPECIAL_SKILL_18, true, false))
		{
			itemRanks = new int[]{12, 12, 12, 12, 11, 11, 11, 10, 10, 10, 9, 9, 9, 8, 8, 8, REFINE_STONE_PACK_HIGH, REFINE_STONE_PACK_HIGH, 7, 7, 6, 6};
		}
		else
		{
			itemRanks = new int[]{12, 11, 10, 9, 8, REFINE_STONE_PACK_HIGH, 7, 6};
		}
		int[] itemLevels = new int[]{5, 4, 3, 2, 1};
		SpecialGacha(itemRanks, itemLevels, false, 10);
	}

	// ダイアログの「閉じる」後にガチャ処理を繰り返す
	private void SpecialGacha(int[] itemRanks, int[] itemLevels, bool isNormal, int num)
	{
		// Each draw pays one single rare price, saves it, and counts itself off. Starting from 10,
		// the tenth call brings num to 0.
		UserData.UseGold(this, Define.RARE_GACHA_VAL);
		UserData.Save();
		num--;

		MyDatabase o = MyDatabase.Instance;
		ItemMasterTable imt = o.GetItemMasterTable();
		TextMasterTable tmt = o.GetTextMasterTable();

		int itemId = -1;
		int itemSrl = -1;
		int itemNum = -1;
		int itemKindFlg = -1;
		string itemEnchant1 = string.Empty;
		string itemEnchant2 = string.Empty;

		MyLottery<int> lottery = new MyLottery<int>();
		int getRank = lottery.Roulette(new List<int>(itemRanks));

		if (getRank == REFINE_STONE_PACK_LOW)
		{
			itemId = Define.DB_SPECIAL_ITEM_ID_REFINE_STONE;
			itemSrl = 1;
			itemNum = 3;
			itemKindFlg = Define.DB_OTHER_ITEM_KIND_FLG;
			// 抽選券も一緒に渡す
			StatusUtil.CheckAndAddItem(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD, 1, 1, Define.DB_OTHER_ITEM_KIND_FLG);
		}
		else if (getRank == REFINE_STONE_PACK_HIGH)
		{
			itemId = Define.DB_SPECIAL_ITEM_ID_REFINE_STONE;
			itemSrl = 1;
			itemNum = 15;
			itemKindFlg = Define.DB_OTHER_ITEM_KIND_FLG;
			StatusUtil.CheckAndAddItem(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD, 1, 1, Define.DB_OTHER_ITEM_KIND_FLG);
		}
		else
		{
			// The draw logic is the same as in Gacha, so a change to one must be made in both.
			List<ItemMasterData> ims = imt.SelectFromItemRank(getRank, isNormal ? 0 : 1);
			ItemMasterData im = ims[MyRandom.Get(ims.Count)];
			itemId = im.id;
			itemSrl = Mathf.Min(o.GetItemSpecMasterTable().SelectFromItemId(itemId).Count, lottery.Roulette(new List<int>(itemLevels)));
			itemNum = 1;
			itemKindFlg = im.itemKindFlg;
			StatusUtil.GetRamdomEnchants(im.rank, itemSrl, itemKindFlg, out itemEnchant1, out itemEnchant2);
		}

		if (itemId != -1)
		{
			StatusUtil.CheckAndAddItem(itemId, itemSrl, itemNum, itemKindFlg, itemEnchant1, itemEnchant2);

			TBoxDialogBuilder builder = new TBoxDialogBuilder();
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_GACHA_RESULT));
			builder.SetHeight(410);
			StringBuilder sb = new StringBuilder();
			sb.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_GACHA_RESULT));
			sb.Append(Define.SPACE).Append(Define.HYPHEN).Append(Define.SPACE);
			sb.Append(TextManager.Get(tmt.SelectFromPrimaryKey(imt.SelectFromPrimaryKey(itemId).nameId).define));
			if (getRank == REFINE_STONE_PACK_LOW || getRank == REFINE_STONE_PACK_HIGH)
			{
				sb.Append(Define.SPACE).Append(Define._2BYTE_CROSS).Append(itemNum);
				sb.Append(Define.ENTER).Append(Define.SPACE).Append(Define.HYPHEN).Append(Define.SPACE);
				sb.Append(TextManager.Get(tmt.SelectFromPrimaryKey(imt.SelectFromPrimaryKey(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD).nameId).define));
				sb.Append(Define.SPACE).Append(Define._2BYTE_CROSS).Append(1);
			}
			else
			{
				sb.Append(Define.SPACE).Append(Define.LEVEL).Append(itemSrl);
				sb.Append(Define.SPACE).Append("(").Append(TextManager.Get(TextManager.KEY.LABEL_RANK)).Append(getRank).Append(")");
			}
			builder.SetMessage(sb.ToString());
			builder.SetKind(isNormal);
			// While draws remain, closing the dialog starts the next draw with the decremented
			// count. The series therefore moves forward one dialog at a time.
			if (num > 0)
			{
				builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_CLOSE), () => {
					SpecialGacha(itemRanks, itemLevels, isNormal, num);
				});
			}
			else
			{
				builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_CLOSE), () => {
					// Only the final dialog restores the normal time scale.
					Time.timeScale = 1f;
				});
				// The refund makes the series cost exactly RARE_GACHA_TEN_VAL: ten single prices
				// are paid, then ten single prices minus the ten-draw price come back. The long
				// cast makes the multiplication happen in long.
				UserData.AddGold((long)Define.RARE_GACHA_VAL * 10L - Define.RARE_GACHA_TEN_VAL);
				UserData.Save();
			}
			builder.Show(mBackground);
		}
		else
		{
			throw new System.Exception();
		}
	}
}

/*
 * Drives the Unice store screens and the game hall's medal shop through GameHarness taps, then
 * reads Runner screen text and the MyDatabase tables to check prices, counts and balances. Each UI
 * test starts a new user in town and enters its screen through EnterStore before tapping.
 * DrawAndCheck skips the UI and invokes the gacha controller's private draw methods by reflection
 * to check what single draws give. One test restarts the game from its save directory to prove
 * that purchases were written. Two tests check the price formula and how the item table stacks
 * rows, without any store screen.
 */
using System.Reflection;
using MyLib;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

/// <summary>
/// Unice store (buy with EXP, sell, rare exchange for gold, gacha) and the game hall's medal shop.
/// </summary>
public class StoreTests
{
	/// <summary>
	/// Every helper and test reads and writes through this one shared instance, so rows written in
	/// one step are what later screens and asserts see.
	/// </summary>
	static MyDatabase Db { get { return MyDatabase.Instance; } }

	/// <summary>A new user past the opening, standing in the town.</summary>
	static string StartInTown()
	{
		// Returns the save directory so that a test can restart from it later, as BuyItemsWithExp
		// does.
		string dir = GameHarness.StartPastOpening();
		return dir;
	}

	static void EnterStore(string menu, string scene)
	{
		// The store menu scene must be loaded before its submenu button exists, and the second
		// wait makes sure the chosen screen's controls are present before the test reads them.
		GameHarness.Tap("Unice Store");
		GameHarness.RunUntilScene("MenuUniceStore");
		GameHarness.Tap(menu);
		GameHarness.RunUntilScene(scene);
	}

	/// <summary>A party member as the pub makes one.</summary>
	static void AddMember(int id, int raceId, int jobId)
	{
		// Update writes the row keyed by id, so the same id again replaces the member rather than
		// adding one; race and job are what the skill-18 test varies.
		Db.GetPartyCaptureTable().Update(new PartyCaptureData() { id = id, name = "M" + id, sexId = 1, raceId = raceId, jobId = jobId, level = 1, positionId = id });
	}

	/// <summary>Taps the n-th (from 0) control with exactly this label.</summary>
	static void TapNth(string label, int n)
	{
		// Equipment is listed one row per piece, so several controls can share a label, and this
		// picks one by its position in the control list.
		var controls = Runner.Controls().FindAll(c => c.Label == label);
		// The failure message carries the current screen so it shows what was actually listed.
		Assert.True(controls.Count > n, "no control '" + label + "' #" + n + ":\n" + Runner.Screen());
		Runner.Tap(controls[n].Number);
	}

	static int CountLabel(string label)
	{
		return Runner.Controls().FindAll(c => c.Label == label).Count;
	}

	static int ShopCount(int itemId)
	{
		// A missing row counts as 0 bought; otherwise num is how many were bought here, for
		// example 3 after the three knives.
		ItemShopCaptureData d = Db.GetItemShopCaptureTable().SelectFromPrimaryKey(itemId);
		return d == null ? 0 : d.num;
	}

	// Tabs by part and kind, merchant discount, sold-out hidden, count from the dialog, item/shop count/EXP saved.
	[Fact]
	public void BuyItemsWithExp()
	{
		string dir = StartInTown();
		AddMember(1, 1, 1);
		// 種族スキル「商人」(1145) Lv2 → 1割引
		Db.GetSkillLearnableRaceCaptureTable().Update(new SkillLearnableRaceCaptureData() { id = 2, level = 2 });
		// Saving here makes the 1000 EXP the saved starting point that the restart later reads
		// back.
		UserData.AddExp(1000);
		UserData.Save();

		EnterStore("Buy Items", "MenuUniceStoreBuyItem");
		string screen = Runner.Screen();
		foreach (string tab in new[] { "Hand", "Body", "Head", "Misc", "Item" }) {
			Assert.Contains("Button: " + tab, screen);
		}
		Assert.Contains("Knife", screen);
		Assert.Contains("36EXP", screen);	// 40 × 0.9

		GameHarness.Tap("Knife");
		GameHarness.Tap("Buy");
		// The count starts at 1, so two taps make 3; the bracket shows the most the EXP allows,
		// 1000 / 36 rounded down to 27.
		GameHarness.Tap("PlusButton");
		GameHarness.Tap("PlusButton");
		Assert.Contains("3 (27)", Runner.Screen());	// 1000 / 36
		GameHarness.Tap("OK");
		Assert.Contains("You bought the item.", Runner.Screen());
		GameHarness.Tap("OK");
		// 1000 − 3 × 36 leaves 892 EXP, and the knives are three rows because equipment never
		// stacks.
		Assert.Equal(1000 - 3 * 36, UserData.GetHaveExp());
		Assert.Equal(3, Db.GetItemCaptureTable().SelectFromItemId(1).Count);
		Assert.Equal(3, ShopCount(1));

		// 購入数制限 1 のローブ: 買うと一覧から消える
		GameHarness.Tap("Body");
		GameHarness.Tap("BalloonItem22");
		Assert.Contains("216EXP", Runner.Screen());
		GameHarness.Tap("Mage Robe");
		GameHarness.Tap("Buy");
		// The robe's purchase limit of 1 also caps the bracketed maximum at 1.
		Assert.Contains("1 (1)", Runner.Screen());
		GameHarness.Tap("OK");
		GameHarness.Tap("OK");
		Assert.DoesNotContain("Mage Robe", Runner.Screen());
		Assert.Equal(1000 - 3 * 36 - 216, UserData.GetHaveExp());

		// 保存されている: 起動し直しても同じ
		GameHarness.StartGame(dir);
		Assert.Equal(1000 - 3 * 36 - 216, UserData.GetHaveExp());
		Assert.Equal(3, Db.GetItemCaptureTable().SelectFromItemId(1).Count);
		Assert.Equal(1, Db.GetItemCaptureTable().GetCaptureItemNum(105));
		Assert.Equal(1, ShopCount(105));
		// After the restart the game must reach the main menu before the store can be entered
		// again.
		GameHarness.RunUntilScene("MenuMain");
		EnterStore("Buy Items", "MenuUniceStoreBuyItem");
		GameHarness.Tap("Body");
		GameHarness.Tap("BalloonItem22");
		// Travel Robe is still listed, which shows that only the bought-out robe is hidden.
		Assert.Contains("Travel Robe", Runner.Screen());
		Assert.DoesNotContain("Mage Robe", Runner.Screen());
		Assert.Empty(Runner.Errors);
	}

	// 購入の拒否: EXP が足りない、所持上限 (99)。
	[Fact]
	public void BuyRefusesWithoutExpOrOverTheItemCap()
	{
		StartInTown();
		// The refine stone stack starts full at 99, so once EXP is plentiful the only possible
		// refusal is the carry cap.
		Db.GetItemCaptureTable().AddCaptureData(Define.DB_SPECIAL_ITEM_ID_REFINE_STONE, 1, 99, Define.DB_OTHER_ITEM_KIND_FLG, "", "");
		EnterStore("Buy Items", "MenuUniceStoreBuyItem");

		GameHarness.Tap("Knife");
		GameHarness.Tap("Buy");
		Assert.Contains("Not enough EXP.", Runner.Screen());
		// With too little EXP, no count dialog opens at all.
		Assert.DoesNotContain("PlusButton", Runner.Screen());
		GameHarness.Tap("OK");

		UserData.AddExp(100000);
		GameHarness.Tap("Item");
		GameHarness.Tap("Refine Stone");
		GameHarness.Tap("Buy");
		Assert.Contains("You cannot carry any more.", Runner.Screen());
		GameHarness.Tap("OK");
		// The stack and the EXP are both unchanged, so the refusal happens before anything is
		// charged.
		Assert.Equal(99, Db.GetItemCaptureTable().GetCaptureItemNum(Define.DB_SPECIAL_ITEM_ID_REFINE_STONE));
		Assert.Equal(100000, UserData.GetHaveExp());
	}

	// Single sale with its count, the lock toggle and locked items refused, multiple choice with its summary.
	[Fact]
	public void SellItemsForExp()
	{
		StartInTown();
		ItemCaptureTable items = Db.GetItemCaptureTable();
		// Three level-1 knives become three rows, and each sells for 20 EXP.
		items.AddCaptureData(1, 1, 3, 1, "0.0", "0.0");
		items.AddCaptureData(Define.DB_SPECIAL_ITEM_ID_REFINE_STONE, 1, 6, Define.DB_OTHER_ITEM_KIND_FLG, "", "");
		EnterStore("Sell Items", "MenuUniceStoreSellItem");
		Assert.Equal(3, CountLabel("Knife"));
		Assert.Contains("20EXP", Runner.Screen());	// 40 × 0.5

		GameHarness.Tap("Item");
		GameHarness.Tap("Refine Stone (6)");
		GameHarness.Tap("Sell");
		GameHarness.Tap("PlusButton");
		// Two of the six stones are sold, and at 30 EXP each the sale gives 60.
		Assert.Contains("2 (6)", Runner.Screen());
		GameHarness.Tap("OK");
		Assert.Contains("You sold the item.", Runner.Screen());
		GameHarness.Tap("OK");
		Assert.Contains("Refine Stone (4)", Runner.Screen());
		Assert.Equal(60, UserData.GetHaveExp());
		Assert.Equal(4, items.GetCaptureItemNum(Define.DB_SPECIAL_ITEM_ID_REFINE_STONE));

		// 鍵をかけた品は売れない
		GameHarness.Tap("Hand");
		TapNth("Knife", 0);
		GameHarness.Tap("Lock");
		// Lock writes straight to the table row, so the flag can be checked without leaving the
		// screen.
		Assert.True(items.SelectFromItemId(1)[0].lockFlg);
		GameHarness.Tap("Sell");
		// Sell on a locked item opens no count dialog.
		Assert.DoesNotContain("Sell count", Runner.Screen());

		// 複数選択: 鍵の品は選べず、残り 2 本をまとめて売る
		GameHarness.Tap("Select Many");
		// The locked first knife cannot be selected, so only two knives are sold: 2 × 20 = 40,
		// which takes EXP from 60 to 100.
		TapNth("Knife", 0);
		TapNth("Knife", 1);
		TapNth("Knife", 2);
		GameHarness.Tap("Sell");
		string summary = Runner.Screen();
		Assert.Contains("EXP gained: 40", summary);
		Assert.Contains("Knife Lv1 ×2", summary);
		GameHarness.Tap("OK");
		GameHarness.Tap("OK");
		Assert.Equal(100, UserData.GetHaveExp());
		Assert.Single(items.SelectFromItemId(1));
		Assert.True(items.SelectFromItemId(1)[0].lockFlg);

		// 鍵を外すと売れる
		GameHarness.Tap("Select Many");
		// In multiple-choice mode, Lock still toggles the tapped item; once it is unlocked, the
		// last knife sells for 20 and EXP reaches 120.
		TapNth("Knife", 0);
		GameHarness.Tap("Lock");
		Assert.False(items.SelectFromItemId(1)[0].lockFlg);
		GameHarness.Tap("Sell");
		GameHarness.Tap("OK");
		Assert.Contains("You sold the item.", Runner.Screen());
		Assert.Empty(items.SelectFromItemId(1));
		Assert.Equal(120, UserData.GetHaveExp());
		Assert.Empty(Runner.Errors);
	}

	// Rare items for gold; not enough gold offers the shop.
	[Fact]
	public void ExchangeRareItemsForGold()
	{
		StartInTown();
		EnterStore("Rare Item Exchange", "MenuUniceStoreBuyRareItem");
		Assert.Contains("200SC", Runner.Screen());

		GameHarness.Tap("Silver Dagger");
		GameHarness.Tap("Buy");
		Assert.Contains("Not enough SC. Go to the shop?", Runner.Screen());
		// OK on the shortage prompt opens the shop scene, and Back must reload the rare list
		// before the test can buy again.
		GameHarness.Tap("OK");
		GameHarness.RunUntilScene("GlobalMenuShop");
		GameHarness.Tap("OK");
		GameHarness.Tap("Back");
		GameHarness.RunUntilScene("MenuUniceStoreBuyRareItem");

		UserData.AddGold(1000);
		GameHarness.Tap("Silver Dagger");
		GameHarness.Tap("Buy");
		// 1000 gold at 200 each allows at most 5.
		Assert.Contains("1 (5)", Runner.Screen());
		GameHarness.Tap("OK");
		Assert.Contains("You bought the item.", Runner.Screen());
		Assert.Equal(800, UserData.GetHaveGold());
		List<ItemCaptureData> got = Db.GetItemCaptureTable().SelectFromItemId(13);
		Assert.Single(got);
		// The item arrives at level 5 with four enchant slots, written as four zeros joined by
		// dots.
		Assert.Equal(5, got[0].level);
		Assert.Equal("0.0.0.0", got[0].enchantIds);	// ランク 7 は 4 枠
		Assert.Empty(Runner.Errors);
	}

	// Normal for EXP, rare for lottery cards or gold, rare ×10 with its discount; the result dialog.
	[Fact]
	public void ItemGacha()
	{
		StartInTown();
		EnterStore("Item Gacha", "MenuUniceStoreItemGacha");
		GameHarness.Tap("About the Gacha");
		Assert.Contains("Draw a random item.", Runner.Screen());
		GameHarness.Tap("Close");

		GameHarness.Tap("Normal Gacha");
		GameHarness.Tap("OK");
		Assert.Contains("Not enough EXP.", Runner.Screen());
		GameHarness.Tap("OK");

		UserData.AddExp(1500);
		GameHarness.Tap("Normal Gacha");
		// 1500 EXP covers one draw at 1000, which leaves 500.
		Assert.Contains("EXP needed: 1000", Runner.Screen());
		GameHarness.Tap("OK");
		Assert.Contains("Gacha Result", Runner.Screen());
		Assert.Contains("You got:", Runner.Screen());
		GameHarness.Tap("Close");
		Assert.Equal(500, UserData.GetHaveExp());
		// At least one row in the bag shows that the draw added something.
		Assert.NotEmpty(Db.GetItemCaptureTable().SelectAll());

		// SC も抽選券もない → ショップへの誘い
		GameHarness.Tap("Rare Gacha");
		GameHarness.Tap("OK");
		Assert.Contains("Not enough SC. Go to the shop?", Runner.Screen());
		GameHarness.Tap("Cancel");

		// 抽選券 10 枚で引ける (SC は減らない)。ノーマルのパックで 1 枚持っていることもある
		int cards = Db.GetItemCaptureTable().GetCaptureItemNum(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD);
		Db.GetItemCaptureTable().AddCaptureData(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD, 1, 10, Define.DB_OTHER_ITEM_KIND_FLG, "", "");
		GameHarness.Tap("Rare Gacha");
		Assert.Contains("SC needed: None (Lottery Card)", Runner.Screen());
		GameHarness.Tap("OK");
		Assert.Contains("Gacha Result", Runner.Screen());
		GameHarness.Tap("Close");
		// Ten cards are spent and a pack would add one back, so the count ends between cards and
		// cards + 1; gold stays at 0.
		Assert.InRange(Db.GetItemCaptureTable().GetCaptureItemNum(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD), cards, cards + 1);	// パックなら 1 枚
		Assert.Equal(0, UserData.GetHaveGold());

		// 10 連: 1 回ずつ 100 SC、最後に割引分を戻す
		UserData.AddGold(1000);
		GameHarness.Tap("Rare Gacha×10");
		// 900 is ten draws at 100 less a 100 discount, and 1000 − 900 leaves 100.
		Assert.Contains("SC needed: 900", Runner.Screen());
		GameHarness.Tap("OK");
		// Each of the ten draws shows its own result dialog, and they are closed one at a time
		// until none is left.
		for (int i = 0; i < 10; i++) {
			Assert.Contains("Gacha Result", Runner.Screen());
			GameHarness.Tap("Close");
		}
		Assert.DoesNotContain("Gacha Result", Runner.Screen());
		Assert.Equal(100, UserData.GetHaveGold());
		Assert.Empty(Runner.Errors);
	}

	// The game hall's medal shop, tabs by the kinds its items have, priced and paid in medals.
	[Fact]
	public void MedalShopSellsForMedals()
	{
		StartInTown();
		// The server is only needed while entering the hall, and finally stops it even if one of
		// these steps fails.
		GameHarness.StartServer();
		try {
			UserData.HaveMedal = 1500;
			GameHarness.Tap("Game Hall");
			GameHarness.RunUntilScene("MenuGameHallUserBattle");
			// A user with no name must enter one first; the test types a name and runs the game
			// for two seconds to let that finish.
			if (string.IsNullOrEmpty(UserData.UserName)) {
				Runner.Type(Runner.Controls().Find(c => c.Kind == "InputField" && c.Label.StartsWith("InputField")).Number, "Medalist");
				GameHarness.Tap("OK");
				Runner.Run(2f);
			}
			GameHarness.Tap("Medal Shop");
			GameHarness.RunUntilScene("MenuGameHallMedalShop");
		} finally {
			GameHarness.StopServer();
		}
		string screen = Runner.Screen();
		// The medal balance set above is shown on the shop screen.
		Assert.Contains("1500", screen);
		Assert.Contains("Button: BalloonItem1", screen);	// 手: 短剣と剣
		Assert.Contains("Button: BalloonItem2", screen);
		GameHarness.Tap("Item");
		Assert.Contains("Button: BalloonItem99", Runner.Screen());
		Assert.DoesNotContain("Hero's Sword", Runner.Screen());	// the tab's kind only
		GameHarness.Tap("Hand");
		GameHarness.Tap("BalloonItem2");

		GameHarness.Tap("Hero's Sword");
		GameHarness.Tap("Buy");
		Assert.Contains("1 (1)", Runner.Screen());
		GameHarness.Tap("OK");
		Assert.Contains("You bought the item.", Runner.Screen());
		GameHarness.Tap("OK");
		// 1500 − 500 shows that the sword costs 1000 medals; it is limited to one, so it vanishes
		// once bought.
		Assert.Equal(500, UserData.HaveMedal);
		Assert.Equal(1, Db.GetItemCaptureTable().GetCaptureItemNum(66));
		Assert.DoesNotContain("Hero's Sword", Runner.Screen());

		GameHarness.Tap("Item");
		GameHarness.Tap("Lottery Card");
		GameHarness.Tap("Buy");
		Assert.Contains("1 (16)", Runner.Screen());	// 500 / 30
		// One plus five makes 6 cards at 30 each, 180 medals, which leaves the 320 checked on
		// screen.
		GameHarness.Tap("PlusFiveButton");
		GameHarness.Tap("OK");
		GameHarness.Tap("OK");
		Assert.Equal(500 - 6 * 30, UserData.HaveMedal);
		Assert.Equal(6, Db.GetItemCaptureTable().GetCaptureItemNum(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD));
		Assert.Contains("320", Runner.Screen());

		// 10 medals is less than one card's price of 30.
		UserData.HaveMedal = 10;
		GameHarness.Tap("Lottery Card");
		GameHarness.Tap("Buy");
		Assert.Contains("Not enough medals.", Runner.Screen());
		Assert.Empty(Runner.Errors);
	}

	/// <summary>
	/// PACK marks the refine stone pack outcome inside a rank table, and DrawAndCheck requires it
	/// whenever a draw gives refine stones.
	/// </summary>
	static readonly int PACK = 1000;
	static readonly int[] NORMAL_RANKS = { 8, 7, 6, PACK, 5, 4, 3 };
	static readonly int[] RARE_RANKS = { 12, 11, 10, 9, 8, PACK, 7, 6 };

	/// <summary>
	/// Draws n times through the gacha scene's own draw, each on an empty bag, and checks what each draw gave:
	/// a refine stone pack (3 stones, 15 from the rare one, and a lottery card) or one item of a rank in the table,
	/// non-rare for the normal gacha, at a level it has, with its rank's enchant slots.
	/// </summary>
	static void DrawAndCheck(string method, bool isNormal, int n, int[] ranks)
	{
		// The controller comes from the loaded gacha scene, and the non-public draw method is
		// looked up by the name passed in.
		var gacha = (MenuUniceStoreItemGachaController)UnityEngine.Object.FindObjectOfType(typeof(MenuUniceStoreItemGachaController));
		MethodInfo draw = typeof(MenuUniceStoreItemGachaController).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
		ItemCaptureTable items = Db.GetItemCaptureTable();
		// Exactly n draws are funded, so the final zero balance proves that each draw charged one
		// full price.
		UserData.SetExp(Define.NORMAL_GACHA_VAL * n);
		UserData.SetGold(Define.RARE_GACHA_VAL * n);
		for (int i = 0; i < n; i++) {
			// Emptying the bag before each draw makes SelectAll return only what that draw gave.
			items.DeleteAll();
			draw.Invoke(gacha, null);
			List<ItemCaptureData> got = items.SelectAll();
			if (got.Exists(d => d.itemId == Define.DB_SPECIAL_ITEM_ID_REFINE_STONE)) {
				Assert.Contains(PACK, ranks);
				Assert.Equal(isNormal ? 3 : 15, items.GetCaptureItemNum(Define.DB_SPECIAL_ITEM_ID_REFINE_STONE));
				Assert.Equal(1, items.GetCaptureItemNum(Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD));
				// A pack is exactly two rows: the stones and one lottery card.
				Assert.Equal(2, got.Count);
			} else {
				Assert.Single(got);
				ItemMasterData master = Db.GetItemMasterTable().SelectFromPrimaryKey(got[0].itemId);
				Assert.Contains(master.rank, ranks);
				if (isNormal) {
					Assert.False(master.rareFlg);
				}
				// Level runs from 1 to the gacha's cap, 3 for normal or 5 for rare, but no higher
				// than the number of spec levels the item has.
				Assert.InRange(got[0].level, 1, Math.Min(isNormal ? 3 : 5, Db.GetItemSpecMasterTable().SelectFromItemId(master.id).Count));
				// The enchant string has one dot-separated entry for each slot the rank gives.
				Assert.Equal(StatusUtil.GetEnchantAddNum(master.rank), got[0].enchantIds.Split('.').Length);
			}
		}
		Assert.Equal(0, isNormal ? UserData.GetHaveExp() : UserData.GetHaveGold());
	}

	// ガチャのランク表: 特殊スキル 18 を持つ生きた仲間がいると高ランク寄りの表に切り替わる（ノーマル・レアとも同じランクの集合）。
	[Fact]
	public void GachaRankTablesWithAndWithoutSpecialSkill18()
	{
		StartInTown();
		EnterStore("Item Gacha", "MenuUniceStoreItemGacha");
		AddMember(1, 2, 1);
		// Race 2 with job 1 gives no skill 18, so these first draws use the table without it.
		Assert.False(StatusUtil.CheckHaveSpecialSkill(Define.SPECIAL_SKILL_18, true, false));
		DrawAndCheck("NormalGacha", true, 20, NORMAL_RANKS);
		DrawAndCheck("RareGacha", false, 20, RARE_RANKS);

		AddMember(2, 1, 3);	// 種族 1・職業 3 の固有スキル 18
		Assert.True(StatusUtil.CheckHaveSpecialSkill(Define.SPECIAL_SKILL_18, true, false));
		// The same rank sets are accepted with the skill, so this checks only that the switched
		// tables stay within those sets, not their weighting.
		DrawAndCheck("NormalGacha", true, 20, NORMAL_RANKS);
		DrawAndCheck("RareGacha", false, 20, RARE_RANKS);

		PartyCaptureData member = Db.GetPartyCaptureTable().SelectFromPrimaryKey(2);
		member.deadFlg = true;
		Db.GetPartyCaptureTable().Update(member);
		Assert.False(StatusUtil.CheckHaveSpecialSkill(Define.SPECIAL_SKILL_18, true, false));
	}

	// 売値・買値: レベル 1 が基準、1 上がるごとに 1 割増し、売値はその半分（切り捨て）。
	[Fact]
	public void ItemValueBuyAndSellPrices()
	{
		Assert.Equal(100, ItemValue.GetBuyValue(100, 1));
		// Level 0 is priced the same as level 1.
		Assert.Equal(100, ItemValue.GetBuyValue(100, 0));
		Assert.Equal(120, ItemValue.GetBuyValue(100, 3));
		// 40 at level 5 is four steps of 10 percent, which add 16 and give 56.
		Assert.Equal(56, ItemValue.GetBuyValue(40, 5));
		Assert.Equal(50, ItemValue.GetSellValue(100, 1));
		Assert.Equal(60, ItemValue.GetSellValue(100, 3));
		// Half of 45 is 22.5, which is cut to 22.
		Assert.Equal(22, ItemValue.GetSellValue(45, 1));
		Assert.Equal(0, ItemValue.GetSellValue(0, 5));
	}

	// 同じ品・同じレベルの道具はまとまり、装備品は 1 つずつ行になる。
	[Fact]
	public void AddCaptureDataStacksItemsAndSplitsEquipment()
	{
		StartInTown();
		ItemCaptureTable items = Db.GetItemCaptureTable();
		// Two adds at the same item and level merge into one row of 5, while the level-2 add
		// starts its own row.
		items.AddCaptureData(1202, 1, 3, Define.DB_OTHER_ITEM_KIND_FLG, "", "");
		items.AddCaptureData(1202, 1, 2, Define.DB_OTHER_ITEM_KIND_FLG, "", "");
		items.AddCaptureData(1202, 2, 1, Define.DB_OTHER_ITEM_KIND_FLG, "", "");
		// An equipment add with count 2 makes two rows of one each, and both carry the same level
		// and enchant strings.
		items.AddCaptureData(2, 3, 2, 2, "2.0", "5.0");

		List<ItemCaptureData> all = items.SelectAll();
		Assert.Equal(4, all.Count);
		// Ids follow insertion order from 1 to 4, and a merge takes no new id.
		Assert.Equal(new[] { 1, 2, 3, 4 }, all.ConvertAll(d => d.id).ToArray());
		ItemCaptureData stack = items.SelectFromItemIdAndLevelWhereNoEquip(1202, 1);
		Assert.Equal(5, stack.num);
		Assert.Equal(1, items.SelectFromItemIdAndLevelWhereNoEquip(1202, 2).num);
		// The total counts every level: 5 + 1.
		Assert.Equal(6, items.GetCaptureItemNum(1202));
		List<ItemCaptureData> swords = items.SelectFromItemId(2);
		Assert.Equal(2, swords.Count);
		Assert.All(swords, d => { Assert.Equal(1, d.num); Assert.Equal(3, d.level); Assert.Equal("2.0", d.enchantIds); Assert.Equal("5.0", d.enchantLevels); });

	}
}

using System.Reflection;
using MyLib;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The global menus (footer Status / Tactics / Item / Shop / Settings, and the share button), played from the town
/// as a user who has passed the opening: members are made at the pub; EXP, gold, items and met enemies, which the
/// quests give, are handed over the way the quests hand them over.
/// </summary>
public class MenusTests
{
	// ---------------------------------------------------------------- jobs

	// Every member listed with the NEW mark; the detail's pages; the cursors move between members and wrap.
	[Fact]
	public void StatusListAndDetailPagesAndCursors()
	{
		// Each test begins on a new data folder, so the party, items and EXP start empty.
		StartInTown();
		MakeMember(0, 0);	// Human Warrior
		MakeMember(2, 0);	// Elf Warrior (Elf's characteristic)
		UserData.AddExp(10);
		UserData.Save();
		var party = Db.GetPartyCaptureTable().SelectAll();

		GameHarness.Tap("StatusButton");
		GameHarness.RunUntilScene("GlobalMenuStatus");
		// Each member's list cell carries the level label, so the two members give exactly two
		// cells.
		var cells = Runner.Controls().Where(c => c.Label == Text(TextManager.KEY.LABEL_LEVEL)).ToList();
		Assert.Equal(2, cells.Count);
		Assert.All(cells, c => Assert.True(c.Target.GetComponent<FadeHighlightController>().IsVisibleHighlight()));
		Assert.Contains(party[0].name, Runner.Screen());
		Assert.Contains(party[1].name, Runner.Screen());

		// Tapping by the control's number picks the first member's cell rather than a text match.
		Runner.Tap(cells[0].Number);
		GameHarness.RunUntilScene("GlobalMenuStatusDetail");
		var detail = UnityEngine.Object.FindObjectOfType<GlobalMenuStatusDetailController>();
		string screen = Runner.Screen();
		Assert.Contains(party[0].name, screen);
		Assert.Contains("\n40\n15\n14\n10\n12\n12\n10\n", screen);	// HP STR VIT INT AGI DEX LUK of a level 1 Human Warrior
		Assert.Contains(Text(TextManager.KEY.LABEL_EQUIP_NONE), screen);
		Assert.False(Panel(detail, "mCharacteristicsPanel").activeSelf);

		GameHarness.Tap("PageTwoButton");
		Assert.False(Panel(detail, "mStatusPanel").activeSelf);
		Assert.False(Panel(detail, "mEquipmentPanel").activeSelf);
		Assert.True(Panel(detail, "mCharacteristicsPanel").activeSelf);

		// The detail shows one member at a time, so after the cursor the first member's name must
		// be gone.
		GameHarness.Tap("RightCursorButton");
		screen = Runner.Screen();
		Assert.Contains(party[1].name, screen);
		Assert.DoesNotContain(party[0].name, screen);
		// The equipment text is read from the controller's private field, because page two hides
		// the equipment panel.
		Assert.Contains(Text(TextManager.KEY.LABEL_EQUIP_NONE), Field<Text>(detail, "mEquip1").text);
		Assert.Contains(TableText(Db.GetSkillMasterTable().SelectFromPrimaryKey(2007).nameId), screen);	// Elf: 2007

		GameHarness.Tap("PageThreeButton");
		Assert.False(Panel(detail, "mOtherPanel").activeSelf);
		Assert.DoesNotContain(party[1].name, Runner.Screen());

		GameHarness.Tap("PageOneButton");
		GameHarness.Tap("RightCursorButton");
		// With two members the cursors wrap: Right from the second goes back to the first, and
		// Left from the first goes to the second.
		Assert.Contains(party[0].name, Runner.Screen());
		GameHarness.Tap("LeftCursorButton");
		Assert.Contains(party[1].name, Runner.Screen());
	}

	// Refused without EXP (with the need), one or several levels for their EXP, refused at the cap.
	[Fact]
	public void LevelUpSpendsExpAndStopsAtTheCap()
	{
		StartInTown();
		MakeMember(0, 0);
		OpenDetailOfFirstMember();

		// A level 1 member with no EXP needs 10 for the next level, and the refusal shows that
		// need as ": 10)".
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LEVEL_UP));
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_EXP), Runner.Screen());
		Assert.Contains(": 10)", Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_OK));

		UserData.AddExp(100);
		UserData.Save();
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LEVEL_UP));
		Assert.Contains("1 (6)", Runner.Screen());
		// With 100 EXP the most the member can gain is six levels, because 1 to 7 costs 85. "1
		// (6)" is the chosen count over that maximum, and +10 clamps to 6 and shows the cost of
		// 85.
		GameHarness.Tap("PlusTenButton");
		Assert.Contains("6 (6)", Runner.Screen());
		Assert.Contains("\n85\n", Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_LEVEL_UP));
		Assert.Equal(7, Member(0).level);
		// 100 − 85 = 15 EXP left.
		Assert.Equal(15, UserData.GetHaveExp());
		Assert.True(UserData.LevelUpActionAlreadyNoticeFlg);
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_LEVELUP), Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_OK));

		// Topping up to exactly the cost from 7 to the cap means the cap is reached with 0 EXP
		// left.
		UserData.AddExp(LevelManager.GetExpBetweenLevels(7, LevelManager.MAX) - 15);
		UserData.Save();
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LEVEL_UP));
		for (int i = 0; i < 50; i++) {
			// Click skips the simulated time a Tap runs, and the count clamps at the levels left
			// to the cap.
			Click("PlusTenButton");
		}
		TapLast(Text(TextManager.KEY.LABEL_LEVEL_UP));
		Assert.Equal(LevelManager.MAX, Member(0).level);
		Assert.Equal(0, UserData.GetHaveExp());
		TapLast(Text(TextManager.KEY.LABEL_OK));

		UserData.AddExp(1000);
		UserData.Save();
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LEVEL_UP));
		// At the cap the level-up is refused before any EXP is spent.
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_ALREADY_LEVEL_MAX), Runner.Screen());
		Assert.Equal(1000, UserData.GetHaveExp());
	}

	// The three slots; the list holds learned skills and the equipped item's skill, a non-multiple skill only once.
	[Fact]
	public void SkillSetPutsLearnedAndItemSkillsIntoSlots()
	{
		StartInTown();
		MakeMember(0, 0);
		AddItem(21);	// Flame Sword: item skill 4001
		OpenDetailOfFirstMember();
		// Equip first moves from the detail to the change-equipment screen, so the test returns to
		// the detail afterwards.
		Equip(Text(TextManager.KEY.LABEL_R_HAND), ItemName(21));
		GameHarness.Tap(Text(TextManager.KEY.LABEL_RETURN));
		GameHarness.RunUntilScene("GlobalMenuStatusDetail");

		GameHarness.Tap(Text(TextManager.KEY.LABEL_SKILL_SET));
		GameHarness.RunUntilScene("GlobalMenuStatusDetailSkillSet");
		// Skills that come from an equipped item are listed in brackets, which tells them apart
		// from learned skills.
		string itemSkill = "[" + SkillName(4001) + "]";
		Assert.Contains(SkillName(1), Runner.Screen());
		Assert.Contains(itemSkill, Runner.Screen());
		Assert.DoesNotContain(SkillName(5), Runner.Screen());	// not learned yet

		GameHarness.Tap(Text(TextManager.KEY.LABEL_SKILL_2));
		GameHarness.Tap(itemSkill);
		GameHarness.Tap(Text(TextManager.KEY.LABEL_DECIDE));
		// The slots are dot-separated. Slot 2 gets the item skill, and slots 1 and 3 keep Attack
		// (1).
		Assert.Equal("1.4001.1", Member(0).activeSkillIds);

		GameHarness.Tap(Text(TextManager.KEY.LABEL_SKILL_3));
		// The item skill already sits in slot 2, so it is not offered again for slot 3.
		Assert.DoesNotContain(itemSkill, Runner.Screen());
		Assert.Contains(SkillName(1), Runner.Screen());	// Attack may sit in several slots
	}

	// Prerequisites refused with their list, EXP spent per level, max level refused, EXP refused; the level
	// belongs to the job, so another member of the same job has it too.
	[Fact]
	public void LearnSkillChecksPrerequisitesExpAndMaxLevel()
	{
		StartInTown();
		MakeMember(0, 1);	// Human Wizard
		MakeMember(0, 1);
		UserData.AddExp(700);
		UserData.Save();
		OpenDetailOfFirstMember();
		GameHarness.Tap(Text(TextManager.KEY.LABEL_SKILL_SET));
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LEARN));
		GameHarness.RunUntilScene("GlobalMenuStatusDetailSkillSetLearn");

		// Skill 10 needs skill 2 at Lv2 first, so the level-up is refused with that prerequisite
		// listed.
		GameHarness.Tap(SkillName(10));
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LEVEL_UP));
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_NEED_LEARN_THIS_SKILLS), Runner.Screen());
		Assert.Contains(SkillName(2) + " Lv2", Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_OK));

		GameHarness.Tap(SkillName(2));
		// Three levels of skill 2 cost 53 + 150 + 300 = 503 EXP. Each level is the screen's
		// level-up, then the dialog's level-up, then its OK.
		foreach (int exp in new[] { 53, 150, 300 }) {
			GameHarness.Tap(Text(TextManager.KEY.LABEL_LEVEL_UP));
			Assert.Contains("\n" + exp + "\n", Runner.Screen());
			TapLast(Text(TextManager.KEY.LABEL_LEVEL_UP));
			TapLast(Text(TextManager.KEY.LABEL_OK));
		}
		// Row 4 of the job's learnable-skill captures ends at 3, and the next try is refused as
		// the maximum.
		Assert.Equal(3, Db.GetSkillLearnableJobCaptureTable().SelectFromPrimaryKey(4).level);
		Assert.Equal(700 - 503, UserData.GetHaveExp());
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LEVEL_UP));
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_ALREADY_LEVEL_MAX), Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_OK));

		GameHarness.Tap(SkillName(10));
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LEVEL_UP));
		TapLast(Text(TextManager.KEY.LABEL_LEVEL_UP));
		TapLast(Text(TextManager.KEY.LABEL_OK));
		Assert.Equal(1, Db.GetSkillLearnableJobCaptureTable().SelectFromPrimaryKey(5).level);
		// 700 − 503 = 197 before this; skill 10's first level took 53, leaving 144.
		Assert.Equal(144, UserData.GetHaveExp());
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LEVEL_UP));
		// 144 EXP does not cover the next level, so the refusal leaves the level at 1.
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_EXP), Runner.Screen());
		Assert.Equal(1, Db.GetSkillLearnableJobCaptureTable().SelectFromPrimaryKey(5).level);
		TapLast(Text(TextManager.KEY.LABEL_OK));

		// 二人目の魔法使いも同じレベルで使える
		GlobalMenuStatusDetailSkillSetController.sSelectedMemberId = Member(1).id;
		// Both controllers keep the selected member in statics. Setting them and returning through
		// the scenes rebuilds the screens on the second wizard without tapping through the list.
		GlobalMenuStatusDetailController.sSelectedMemberId = Member(1).id;
		GameHarness.Tap(Text(TextManager.KEY.LABEL_RETURN));
		GameHarness.RunUntilScene("GlobalMenuStatusDetailSkillSet");
		GameHarness.Tap(Text(TextManager.KEY.LABEL_RETURN));
		GameHarness.RunUntilScene("GlobalMenuStatusDetail");
		Assert.Contains(Member(1).name, Runner.Screen());
		GameHarness.Tap(Text(TextManager.KEY.LABEL_SKILL_SET));
		Assert.Contains(Member(1).name, Runner.Screen());
		Assert.Contains(SkillName(2), Runner.Screen());
		Assert.Contains(SkillName(10), Runner.Screen());
	}

	// The job's kinds by part, two-handed rules, take off, the item's skill reset when the item goes, the weight limit.
	[Fact]
	public void ChangeEquipmentByPart()
	{
		StartInTown();
		MakeMember(0, 0);	// Human Warrior
		MakeMember(1, 0);	// Fairy Warrior: only light equipment
		AddItem(21);	// Flame Sword, one hand, weight 1, skill 4001
		AddItem(4);		// Buckler, left hand
		AddItem(12);	// Battle Axe, two hands
		AddItem(1);		// Knife, weight 0
		AddItem(201);	// a body armour: not a hand item
		OpenDetailOfFirstMember();
		GameHarness.Tap(Text(TextManager.KEY.LABEL_CHANGE_EQUIP));
		GameHarness.RunUntilScene("GlobalMenuStatusDetailChangeEquip");
		Assert.Contains(ItemName(21), Runner.Screen());
		Assert.Contains(ItemName(12), Runner.Screen());
		// The screen opens on a part whose list holds the sword and the two-handed axe, but not
		// the left-hand buckler or the body armour.
		Assert.DoesNotContain(ItemName(4), Runner.Screen());
		Assert.DoesNotContain(ItemName(201), Runner.Screen());

		Equip(Text(TextManager.KEY.LABEL_R_HAND), ItemName(21));
		Equip(Text(TextManager.KEY.LABEL_L_HAND), ItemName(4));
		// The part ids follow the tabs used: 1 for the right hand, 2 for the left.
		Assert.Equal(1, Equipped(21).equipmentPartsId);
		Assert.Equal(2, Equipped(4).equipmentPartsId);

		// 装備品のスキルをスロット 1 へ
		GameHarness.Tap(Text(TextManager.KEY.LABEL_RETURN));
		GameHarness.RunUntilScene("GlobalMenuStatusDetail");
		GameHarness.Tap(Text(TextManager.KEY.LABEL_SKILL_SET));
		GameHarness.Tap("[" + SkillName(4001) + "]");
		GameHarness.Tap(Text(TextManager.KEY.LABEL_DECIDE));
		// The item skill goes into slot 1, and slots 2 and 3 keep Attack.
		Assert.Equal("4001.1.1", Member(0).activeSkillIds);
		GameHarness.Tap(Text(TextManager.KEY.LABEL_RETURN));
		GameHarness.RunUntilScene("GlobalMenuStatusDetail");

		Equip(Text(TextManager.KEY.LABEL_R_HAND), ItemName(12));
		Assert.Equal(1, Equipped(12).equipmentPartsId);
		Assert.Null(Equipped(21));
		Assert.Null(Equipped(4));
		// The axe takes both hands, so the sword and the buckler come off. With the sword gone,
		// slot 1 falls back from 4001 to Attack.
		Assert.Equal("1.1.1", Member(0).activeSkillIds);

		Equip(Text(TextManager.KEY.LABEL_L_HAND), ItemName(4));
		Assert.Null(Equipped(12));	// one hand in the left takes the two-handed axe off
		// The left-hand tab is still selected, so taking off removes the buckler.
		GameHarness.Tap(Text(TextManager.KEY.LABEL_TAKE_OFF));
		Assert.Null(Equipped(4));

		GameHarness.Tap(Text(TextManager.KEY.LABEL_RETURN));
		GameHarness.RunUntilScene("GlobalMenuStatusDetail");
		GameHarness.Tap("RightCursorButton");
		GameHarness.Tap(Text(TextManager.KEY.LABEL_CHANGE_EQUIP));
		GameHarness.RunUntilScene("GlobalMenuStatusDetailChangeEquip");
		Assert.Contains(Member(1).name, Runner.Screen());
		Assert.Contains(ItemName(1), Runner.Screen());
		// The second member is the Fairy Warrior, so the weight-0 knife is offered and the sword
		// and axe are not.
		Assert.DoesNotContain(ItemName(21), Runner.Screen());
		Assert.DoesNotContain(ItemName(12), Runner.Screen());
	}

	// Owned items with the "equipped by" mark, lock, refine with oil (certain) paying EXP and consuming 20 stones
	// and the oil, refusal of an item that cannot be refined.
	[Fact]
	public void InventoryLockAndRefine()
	{
		StartInTown();
		MakeMember(0, 0);
		AddItem(1);
		AddItem(1202, 21);	// refine stones
		AddItem(1203, 1);	// refine oil
		AddItem(1201);
		UserData.AddExp(1000);
		UserData.Save();
		OpenDetailOfFirstMember();
		GameHarness.Tap(Text(TextManager.KEY.LABEL_CHANGE_EQUIP));
		// The change-equipment tap above means Equip finds the scene already open and does not
		// navigate again.
		Equip(Text(TextManager.KEY.LABEL_R_HAND), ItemName(1));

		GameHarness.Tap("ItemButton");
		GameHarness.RunUntilScene("GlobalMenuItem");
		// An owned item that is equipped shows the equip mark followed by the wearer's name.
		Assert.Contains(Text(TextManager.KEY.LABEL_EQUIP_MARK) + Member(0).name, Runner.Screen());
		GameHarness.Tap(ItemName(1));
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LOCK));
		// The lock is set on the equipped knife row, which Equipped finds by a non-zero
		// equipmentId.
		Assert.True(Equipped(1).lockFlg);

		GameHarness.Tap(Text(TextManager.KEY.LABEL_REFINE));
		string screen = Runner.Screen();
		Assert.Contains("\n100\n", screen);	// rank 1 × 100 EXP
		Assert.Contains("\n50%\n", screen);
		// The last HighToggle is the refine dialog's own; switching it on selects oil and shows
		// 100%.
		Runner.Toggle(Runner.Controls().Last(c => c.Label == "HighToggle").Number);
		Assert.Contains("\n100%\n", Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_REFINE));
		// 1000 − 100 = 900 EXP after the refine.
		Assert.Equal(900, UserData.GetHaveExp());
		Assert.Contains(Text(TextManager.KEY.LABEL_SUCCESS), Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_CLOSE));
		Assert.Equal(2, Equipped(1).level);
		// 21 − 20 = 1 stone is left, and the single oil is used up.
		Assert.Equal(1, Db.GetItemCaptureTable().GetCaptureItemNum(1202));
		Assert.Equal(0, Db.GetItemCaptureTable().GetCaptureItemNum(1203));

		GameHarness.Tap(Text(TextManager.KEY.LABEL_ITEM));
		GameHarness.Tap(ItemName(1201));
		GameHarness.Tap(Text(TextManager.KEY.LABEL_REFINE));
		// Item 1201 cannot be refined, so the refine is refused with a message.
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_CANT_REFINE_THIS_ITEM), Runner.Screen());
	}

	// Full reroll for ENCHANT_REROLL_VAL gold, points only for ENCHANT_ONLY_POINT_VAL (the dearer), only the full
	// reroll between the two prices, buttons off without gold, saved on close.
	[Fact]
	public void EnchantRerollForGold()
	{
		StartInTown();
		AddItem(1);
		// 200 gold covers one full reroll (50), one points-only reroll (100), and one more full
		// reroll, which ends at 0.
		UserData.AddGold(200);
		UserData.Save();
		GameHarness.Tap("ItemButton");
		GameHarness.RunUntilScene("GlobalMenuItem");
		GameHarness.Tap(ItemName(1));
		GameHarness.Tap(Text(TextManager.KEY.LABEL_REROLLE));
		var rerolls = Runner.Controls().Where(c => c.Label == Text(TextManager.KEY.LABEL_REROLLE)).ToList();
		Assert.Equal(2, rerolls.Count);	// 2 enchant rows for rank 1, in front of the menu's own
		Runner.Tap(rerolls[0].Number);
		Assert.Equal(150, UserData.GetHaveGold());
		// Filtering on the Button kind keeps out other controls that carry the same label.
		var points = Runner.Controls().Where(c => c.Kind == "Button" && c.Label == Text(TextManager.KEY.LABEL_ONLY_POINT)).ToList();
		Assert.True(((Button)points[0].Target).interactable);
		Runner.Tap(points[0].Number);
		Assert.Equal(50, UserData.GetHaveGold());
		Assert.False(((Button)points[0].Target).interactable);
		// With 50 gold left the dearer points-only button turns off, and the full reroll stays on.
		Assert.True(((Button)rerolls[0].Target).interactable);
		Runner.Tap(rerolls[0].Number);
		Assert.Equal(0, UserData.GetHaveGold());
		Assert.All(Runner.Controls().Where(c => c.Label == Text(TextManager.KEY.LABEL_ONLY_POINT) || c.Label == Text(TextManager.KEY.LABEL_REROLLE)),
			c => Assert.False(((Button)c.Target).interactable));

		GameHarness.Tap("HelpButton");
		Assert.Contains(TextManager.Get("DESC_HELP_9"), Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_CLOSE));
		// The first close shuts the help and the second shuts the enchant menu, which writes the
		// enchants to the database.
		TapLast(Text(TextManager.KEY.LABEL_CLOSE));
		var knife = Db.GetItemCaptureTable().SelectFromItemIdAndLevelWhereNoEquip(1, 1);
		// Only the first row was rerolled, so it has a non-zero id and level while the second
		// row's id stays 0.
		Assert.NotEqual(0, StringUtil.ParseNumsArrayStringToIntList(knife.enchantIds)[0]);
		Assert.NotEqual(0, StringUtil.ParseNumsArrayStringToIntList(knife.enchantLevels)[0]);
		Assert.Equal(0, StringUtil.ParseNumsArrayStringToIntList(knife.enchantIds)[1]);
	}

	// The products with the store's prices; an unpaid purchase shows the game's failure; a paid one (set by this
	// test) brings the gold and reports the paid balance to the server.
	[Fact]
	public void BuyGoldThroughTheStore()
	{
		// There is one static server for the test run. It is stopped in finally even when an
		// assertion fails.
		var server = GameHarness.StartServer();
		try {
			StartInTown();
			GameHarness.Tap("ShopButton");
			GameHarness.RunUntilScene("GlobalMenuShop");
			Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_PURCHASE_CAUTION), Runner.Screen());
			foreach (var p in Db.GetPurchaseMasterTable().SelectAll()) {
				// Each product is shown with its name and yen price from the purchase master.
				Assert.Contains(TableText(p.nameId) + " ¥" + p.num, Runner.Screen());
			}
			TapLast(Text(TextManager.KEY.LABEL_OK));

			string small = TableText(Db.GetPurchaseMasterTable().SelectFromPrimaryKey(1).nameId);
			GameHarness.Tap(small);
			Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_ERROR_PURCHASE), Runner.Screen());
			Assert.Contains(Runner.Recorded, r => r == "Purchase gold_100 ¥100 unpaid");
			Assert.Equal(0, UserData.GetHaveGold());
			TapLast(Text(TextManager.KEY.LABEL_OK));

			// The pay flag is static, so it is set only around this one tap, and finally clears it
			// again.
			UnityPurchasing.sPayForTests = true;
			GameHarness.Tap(TableText(Db.GetPurchaseMasterTable().SelectFromPrimaryKey(2).nameId));
			UnityPurchasing.sPayForTests = false;
			Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_FINISH_PURCHASE), Runner.Screen());
			Assert.Equal(550, UserData.GetHaveGold());
			Assert.Contains("\n550\n", Runner.Screen());
			// The coin report reaches the server without waiting for the tap. The loop runs up to
			// ten simulated seconds until the state file mentions "buy".
			for (int i = 0; i < 10 && !File.ReadAllText(server.StateFile).Contains("\"buy\""); i++) {
				Runner.Run(1f);
			}
			var log = System.Text.Json.JsonDocument.Parse(File.ReadAllText(server.StateFile)).RootElement.GetProperty("CoinLog");
			// The server's CoinLog must hold a "buy" entry with Value 500.
			Assert.Contains(log.EnumerateArray(), e => e.GetProperty("Target").GetString() == "buy" && e.GetProperty("Value").GetInt64() == 500);
		} finally {
			UnityPurchasing.sPayForTests = false;
			GameHarness.StopServer();
		}
	}

	// Met enemies only; the detail hides what the release level does not show and opens the skills it does.
	[Fact]
	public void TacticsEnemyBookShowsByReleaseLevel()
	{
		StartInTown();
		// Enemy 2 gets no release level written and does not appear in the book.
		MeetEnemy(1, 0);
		MeetEnemy(3, 3);
		GameHarness.Tap("TacticsButton");
		GameHarness.RunUntilScene("GlobalMenuTactics");
		GameHarness.Tap(Text(TextManager.KEY.MENU_ENEMYS_BOOK));
		GameHarness.RunUntilScene("GlobalMenuTacticsEnemysBook");
		Assert.Contains(EnemyName(1), Runner.Screen());
		Assert.Contains(EnemyName(3), Runner.Screen());
		Assert.DoesNotContain(EnemyName(2), Runner.Screen());

		GameHarness.Tap(EnemyName(1));
		GameHarness.RunUntilScene("GlobalMenuTacticsEnemysBookDetail");
		// At release level 0 the detail shows blind buttons over hidden parts. Skill 1 tells the
		// special skill level it needs, which is 2.
		Assert.Contains(Runner.Controls(), c => c.Label == "StatusBlindButton");
		GameHarness.Tap(SkillName(1));
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_NEED_SPECIAL_SKILL_1) + "2", Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_OK));

		// The cursor moves on to the next met enemy, 3.
		GameHarness.Tap("RightCursorButton");
		Assert.Contains(EnemyName(3), Runner.Screen());
		// At release level 3 no blind buttons remain, and a skill opens its description.
		Assert.DoesNotContain(Runner.Controls(), c => c.Label.EndsWith("BlindButton"));
		GameHarness.Tap(SkillName(14));
		Assert.Contains(TableText(Db.GetSkillMasterTable().SelectFromPrimaryKey(14).descriptionId), Runner.Screen());
	}

	// Volume, share, review address, help pages, the language switch (texts change at once, Japanese legal rows),
	// the prologue replay and the user-ID rows once there is a user id.
	[Fact]
	public void SettingsRows()
	{
		StartInTown();
		GameHarness.Tap("SettingButton");
		GameHarness.RunUntilScene("GlobalMenuSettings");
		GameHarness.Tap(Text(TextManager.KEY.MENU_VOLUME_CONTROL));
		float bgm = UserData.BgmVolume;
		// The "-" button lowers the BGM volume stored in UserData.
		GameHarness.Tap("-");
		Assert.True(UserData.BgmVolume < bgm);
		TapLast(Text(TextManager.KEY.LABEL_CLOSE));

		GameHarness.Tap(Text(TextManager.KEY.MENU_SHARE));
		Assert.Contains(Runner.Recorded, r => r.StartsWith("Share " + Text(TextManager.KEY.APP_NAME)));
		GameHarness.Tap(Text(TextManager.KEY.MENU_REVIEW));
		// The review row asks first, and only OK opens the store address.
		TapLast(Text(TextManager.KEY.LABEL_OK));
		Assert.Contains("OpenURL " + Define.APP_STORE_URL, Runner.Recorded);

		GameHarness.Tap(Text(TextManager.KEY.MENU_HELP));
		GameHarness.RunUntilScene("GlobalMenuSettingsHelp");
		// The help page is the second row of the help master, found by its name and checked by its
		// description.
		var help = Db.GetHelpMasterTable().SelectAll()[1];
		GameHarness.Tap(TableText(help.nameId));
		Assert.Contains(TableText(help.descriptionId), Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_CLOSE));
		GameHarness.Tap(Text(TextManager.KEY.LABEL_RETURN));
		GameHarness.RunUntilScene("GlobalMenuSettings");

		GameHarness.Tap(Text(TextManager.KEY.MENU_SELECT_LANGUAGE));
		GameHarness.RunUntilScene("GlobalMenuSettingsSelectLanguage");
		// After the switch, Text and TableText return Japanese, so later labels are looked up in
		// Japanese.
		GameHarness.Tap("日本語");
		GameHarness.RunUntilScene("GlobalMenuSettings");
		Assert.Equal((int)TextManager.LANGUAGE.JAPANESE, UserData.UseLanguage);
		Assert.Contains("共有", Runner.Screen());
		// These two legal rows are looked up in Japanese, and each opens its own URL.
		GameHarness.Tap("特定商取引法に基づく表記");
		GameHarness.Tap("資金決済法に基づく表記");
		Assert.Contains("OpenURL " + Define.LAW_1_URL, Runner.Recorded);
		Assert.Contains("OpenURL " + Define.LAW_2_URL, Runner.Recorded);

		// The user id is saved and the settings are reopened, so its rows are built with the id
		// present.
		UserData.UserId = "12345678";
		UserData.Save();
		GameHarness.Tap("SettingButton");
		GameHarness.Tap(Text(TextManager.KEY.MENU_SHOW_USER_ID));
		Assert.Contains("12345678", Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_OK));
		Assert.Contains(Text(TextManager.KEY.MENU_TAKEOVER_DATA), Runner.Screen());

		GameHarness.Tap(Text(TextManager.KEY.MENU_PROLOGUE));
		GameHarness.RunUntilScene("Prologue");
		Assert.Empty(Runner.Errors);
	}

	// The share button captures the screen and shares the image with the app's text (and the settings' plain share above).
	[Fact]
	public void ScreenshotShareButton()
	{
		StartInTown();
		GameHarness.Tap("TweetButtonArea");
		// The screenshot is recorded once, with a file name relative to the persistent data
		// folder.
		var shot = Runner.Recorded.Single(r => r.StartsWith("CaptureScreenshot "));
		string path = Path.Combine(Runner.PersistentDataPath, shot.Substring("CaptureScreenshot ".Length));
		// TweetCanvasController waits for the file and ~1 real second before it shares
		var until = DateTime.Now.AddSeconds(5);
		// The wait is bounded by five real seconds, because the controller waits on real time
		// while Run advances simulated time.
		while (!Runner.Recorded.Any(r => r.StartsWith("Share ")) && DateTime.Now < until) {
			Runner.Run(0.2f);
		}
		Assert.Contains("Share " + Text(TextManager.KEY.APP_NAME) + Define.SHARE_TEXT + " image=" + path, Runner.Recorded);
	}

	// ---------------------------------------------------------------- rules

	[Fact]
	public void LevelManagerExpTable()
	{
		// Spent EXP is cumulative: spent(1) = 0 and next(1) = 10, so spent(2) = 10, and the loop
		// checks this for every level below MAX.
		Assert.Equal(0, LevelManager.GetSpentExp(1));
		Assert.Equal(10, LevelManager.GetNextLevelExp(1));
		Assert.Equal(85, LevelManager.GetExpBetweenLevels(1, 7));
		Assert.Equal(0, LevelManager.GetNextLevelExp(LevelManager.MAX));
		// Levels out of range, such as 0 or MAX + 1, give 0 rather than a cost.
		Assert.Equal(0, LevelManager.GetExpBetweenLevels(0, 2));
		Assert.Equal(0, LevelManager.GetExpBetweenLevels(1, LevelManager.MAX + 1));
		for (int level = 1; level < LevelManager.MAX; level++) {
			Assert.True(LevelManager.GetNextLevelExp(level) > 0, "level " + level);
			Assert.Equal(LevelManager.GetSpentExp(level + 1), LevelManager.GetSpentExp(level) + LevelManager.GetNextLevelExp(level));
		}

		// 9 EXP is short of 10, so no level. 106 EXP gives 6 levels, because 1 to 7 costs 85 and
		// 106 does not reach level 8.
		Assert.Equal(0, LevelManager.GetCanLevelUpMaxNum(1, 9));
		Assert.Equal(1, LevelManager.GetCanLevelUpMaxNum(1, 10));
		Assert.Equal(6, LevelManager.GetCanLevelUpMaxNum(1, 106));
		// Unlimited EXP stops at MAX − 1 levels from level 1 and at none from MAX.
		Assert.Equal(LevelManager.MAX - 1, LevelManager.GetCanLevelUpMaxNum(1, long.MaxValue));
		Assert.Equal(0, LevelManager.GetCanLevelUpMaxNum(LevelManager.MAX, long.MaxValue));
	}

	[Fact]
	public void DefaultStatusOfRaceJobLevelAndEquipment()
	{
		StartInTown();
		var table = Db.GetPartyCaptureTable();
		// The member is written straight to the table at level 3, with no equipment yet.
		var human = new PartyCaptureData { id = 1, name = "A", sexId = 1, raceId = 1, jobId = 1, level = 3, soulPoint = 9, activeSkillIds = "1.1.1" };
		table.Update(human);
		Status s = StatusUtil.GetDefaultStatus(human, null);
		// 30 + 10 + (6 + 4) × 2 = 60.
		Assert.Equal(30 + 10 + (6 + 4) * 2, s.hp);	// race + job + (race growth + job growth) × (level - 1)
		Assert.Equal(10 + 5 + (2 + 2) * 2, s.str);
		Assert.Equal(10 + 0 + (2 + 0) * 2, s.intl);

		// 装備 (Flame Sword STR+28) とエンチャント (STR, HP, 回避は 20 まで)
		StatusUtil.CheckAndAddItem(21, 1, 1, 2, "1.301.102.102", "5.20.15.10");
		// The unequipped level 1 sword row is equipped by writing its equipmentId and part
		// directly.
		var sword = Db.GetItemCaptureTable().SelectFromItemIdAndLevelWhereNoEquip(21, 1);
		sword.equipmentId = human.id;
		sword.equipmentPartsId = 1;
		Db.GetItemCaptureTable().Update(sword);
		Status equipped = StatusUtil.GetDefaultStatus(human, null);
		Assert.Equal(s.str + 28 + 5, equipped.str);
		Assert.Equal(s.hp + 20, equipped.hp);
		// The avoid enchants give 15 + 10 = 25, which the status caps at 20.
		Assert.Equal(20, equipped.avoidRate);
		// A member id with no equipped rows gives the unequipped HP.
		Assert.Equal(s.hp, StatusUtil.GetDefaultStatusOnlyHp(new PartyCaptureData { id = 9, raceId = 1, jobId = 1, level = 3 }).hp);

		// 種族の受動スキル 1115 (Dwarf) は毒・麻痺耐性を Lv×2
		var dwarf = new PartyCaptureData { id = 2, name = "B", sexId = 1, raceId = 4, jobId = 1, level = 1, soulPoint = 9, activeSkillIds = "1.1.1" };
		table.Update(dwarf);
		int poison = StatusUtil.GetDefaultStatus(dwarf, null).poisonRes;
		var capture = Db.GetSkillLearnableRaceCaptureTable().SelectFromPrimaryKey(6);
		capture.level = 2;
		Db.GetSkillLearnableRaceCaptureTable().Update(capture);
		Status learned = StatusUtil.GetDefaultStatus(dwarf, null);
		// Setting race capture row 6 to level 2 gives 2 × 2 = 4 more poison and paralysis
		// resistance.
		Assert.Equal(poison + 4, learned.poisonRes);
		Assert.Equal(poison + 4, learned.paralysisRes);
	}

	// ItemRefineDialogController: plain 50 % (failure back to Lv1), stone 70 % (failure −1, not below 1, 1 stone),
	// oil 100 % (20 stones + 1 oil), the Dwarf Warrior's special skill doubles a success, never above the max level,
	// refusal without EXP.
	[Fact]
	public void RefineOutcomeTable()
	{
		StartInTown();
		MakeMember(3, 0);	// Dwarf Warrior: SPECIAL_SKILL_6
		AddItem(1);			// Knife, max level 5, rank 1
		AddItem(1202, 99);
		AddItem(1203, 40);
		// The large EXP pool means the 100 EXP each refine costs never runs out during the loop.
		UserData.AddExp(1000000);
		UserData.Save();
		GameHarness.Tap("ItemButton");
		GameHarness.RunUntilScene("GlobalMenuItem");
		GameHarness.Tap(ItemName(1));

		var seen = new HashSet<string>();
		// The outcomes are random, so the loop cycles the three modes until all six outcomes are
		// seen or 400 tries pass.
		for (int i = 0; i < 400 && seen.Count < 6; i++) {
			int mode = i % 3;	// 0 plain, 1 stone, 2 oil
			var dialog = OpenRefine(mode);
			int before = Field<int>(dialog, "mItemLevel");
			int stones = Field<int>(dialog, "mRefineStoneNum"), oil = Field<int>(dialog, "mRefineOilNum");
			long exp = UserData.GetHaveExp();
			Click(Text(TextManager.KEY.LABEL_REFINE));
			Assert.True(exp - 100 == UserData.GetHaveExp(), i + " mode " + mode + " level " + before + " stones " + stones + " oil " + oil + "\n" + Runner.Screen());
			int after = Field<int>(dialog, "mItemLevel");
			Assert.Equal(exp - 100, UserData.GetHaveExp());
			// The stones used per mode are 0 for plain, 1 for stone and 20 for oil. Oil mode also
			// takes one oil.
			Assert.Equal(stones - (mode == 1 ? 1 : mode == 2 ? 20 : 0), Field<int>(dialog, "mRefineStoneNum"));
			Assert.Equal(oil - (mode == 2 ? 1 : 0), Field<int>(dialog, "mRefineOilNum"));
			// A refine at level 5 that stays at 5 counts as a success, since a success never goes
			// above the maximum.
			bool success = after > before || (before == 5 && after == 5);
			if (success) {
				// The Dwarf's double success gives +2, clamped at 5; for example 4 goes to 5.
				Assert.True(after == Math.Min(before + 1, 5) || after == Math.Min(before + 2, 5), before + "->" + after);
				if (after == before + 2) seen.Add("double");
				seen.Add("success" + mode);
			} else {
				Assert.NotEqual(2, mode);
				// A failed stone refine drops one level but not below 1 (2 → 1, 1 → 1). A failed
				// plain refine resets to 1, and oil never fails.
				Assert.Equal(mode == 1 ? Math.Max(before - 1, 1) : 1, after);
				seen.Add("failed" + mode);
			}
			Click(Text(TextManager.KEY.LABEL_CLOSE));
			Runner.RunFrame();
			// The stock is topped up whenever the next oil refine could not be paid.
			if (Db.GetItemCaptureTable().GetCaptureItemNum(1202) < 20 || Db.GetItemCaptureTable().GetCaptureItemNum(1203) < 1) {
				AddItem(1202, 40);
				AddItem(1203, 2);
			}
			// A knife at 5 is reset to 1, so later successes can still be seen.
			if (Knife().level == 5) {
				SetKnifeLevel(1);
			}
		}
		Assert.Subset(seen, new HashSet<string> { "success0", "failed0", "success1", "failed1", "success2", "double" });

		SetKnifeLevel(5);
		// At the maximum level the refine is refused before the dialog opens.
		GameHarness.Tap(Text(TextManager.KEY.LABEL_REFINE));
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_ALREADY_LEVEL_MAX), Runner.Screen());
		TapLast(Text(TextManager.KEY.LABEL_OK));
		SetKnifeLevel(1);
		// 99 EXP is below the 100 a refine costs, so it is refused and the EXP stays as it was.
		UserData.SetExp(99);
		UserData.Save();
		OpenRefine(0);
		Click(Text(TextManager.KEY.LABEL_REFINE));
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_EXP), Runner.Screen());
		Assert.Equal(99, UserData.GetHaveExp());
	}

	[Fact]
	public void ItemSpecWindowStatLines()
	{
		StartInTown();
		Assert.Equal("+5", ItemSpecWindowController.GetStatusValueString(5));
		Assert.Equal("-3", ItemSpecWindowController.GetStatusValueString(-3));
		// Positive values get a plus sign, and 0 shows as "-".
		Assert.Equal("-", ItemSpecWindowController.GetStatusValueString(0));

		var window = new GameObject("ItemSpecWindow").AddComponent<ItemSpecWindowController>();
		// The new component is given one frame before ShowItem is called.
		Runner.RunFrame();
		var status = new Status { hp = 5, str = -3, luk = 7, fireRes = 10, deathRes = -2 };
		window.ShowItem(1, "Sword", "desc", status, 2, 9, new List<int> { 0 }, new List<int> { 0 }, new List<int> { 2, 0 }, new List<int> { 4, 0 }, false);
		string nl = Define.ENTER;
		Assert.Equal(Text(TextManager.KEY.LABEL_HP) + nl + Text(TextManager.KEY.LABEL_STR) + nl + Text(TextManager.KEY.LABEL_LUK) + nl, Field<Text>(window, "mMainStatusLabel").text);
		// Only the non-zero main stats get a line, in HP, STR, LUK order, each ended by
		// Define.ENTER.
		Assert.Equal("+5" + nl + "-3" + nl + "+7" + nl, Field<Text>(window, "mMainStatus").text);
		var eRes = Field<Text[]>(window, "mERegists");
		var aRes = Field<Text[]>(window, "mARegists");
		Assert.Equal("+10", eRes[0].text);
		Assert.Equal("-", eRes[1].text);
		// fireRes fills the first element resistance and deathRes the seventh ailment resistance;
		// zero values show "-".
		Assert.Equal("-2", aRes[6].text);
		Assert.Equal(Text(TextManager.KEY.LABEL_RANK) + "9", Field<Text>(window, "mItemRank").text);
		Assert.StartsWith(TableText(Db.GetEnchantMasterTable().SelectFromPrimaryKey(2).nameId) + nl, Field<Text>(window, "mSubStatus1").text);
		// Enchant 2 heads the first sub status, and the enchant id 0 row shows Define.HYPHEN.
		Assert.Contains(Define.HYPHEN + nl, Field<Text>(window, "mSubStatus1").text);
		// A skill id of 0 hides the skill button; the 4001 call below shows it.
		Assert.False(Field<Button>(window, "mSkillButton").gameObject.activeSelf);

		window.ShowItem(2, "Flame", "desc", new Status(), 2, 0, new List<int> { 4001 }, new List<int> { 1 }, new List<int>(), new List<int>(), false);
		// An all-zero status leaves the stat label empty, and rank 0 leaves the rank text empty.
		Assert.Equal(string.Empty, Field<Text>(window, "mMainStatusLabel").text);
		Assert.Equal(string.Empty, Field<Text>(window, "mItemRank").text);
		Assert.True(Field<Button>(window, "mSkillButton").gameObject.activeSelf);

		window.ShowItem(3, "Stone", "use it", new Status(), Define.DB_OTHER_ITEM_KIND_FLG, 1, new List<int>(), new List<int>(), new List<int>(), new List<int>(), false);
		// For the other-item kind, the description goes to the use-only text field.
		Assert.Equal("use it", Field<Text>(window, "mDescriptionForOnlyUseItem").text);
	}

	// ---------------------------------------------------------------- helpers

	static int sMemberCount;

	/// <summary>
	/// StartGame clears MyDatabase's instance through ResetGameStatics, so the property reads it
	/// each time rather than caching it.
	/// </summary>
	static MyDatabase Db { get { return MyDatabase.Instance; } }

	/// <summary>A user past the opening, in the town.</summary>
	static void StartInTown()
	{
		// The pay flag is static, so it is cleared before each start.
		UnityPurchasing.sPayForTests = false;
		string dir = GameHarness.StartPastOpening();
	}

	/// <summary>Makes a member at the pub (dropdown indexes) and comes back to the town.</summary>
	static void MakeMember(int raceIndex, int jobIndex)
	{
		// The counter is static and never reset, so names are unique across the whole run, such as
		// "Member1x" and "Member2x".
		sMemberCount++;
		GameHarness.Tap(Text(TextManager.KEY.MENU_ADAS_PUB));
		GameHarness.Tap(Text(TextManager.KEY.MENU_CHARACTER_MAKE));
		GameHarness.RunUntilScene("MenuAdasPubCharaMake");
		// The first dropdown takes the race index and the second takes the job index.
		Runner.Select(Runner.Controls().Where(c => c.Kind == "Dropdown").ElementAt(0).Number, raceIndex);
		Runner.Select(Runner.Controls().Where(c => c.Kind == "Dropdown").ElementAt(1).Number, jobIndex);
		Runner.Type(Runner.Controls().First(c => c.Kind == "InputField").Number, "Member" + sMemberCount + "x");
		GameHarness.Tap(Text(TextManager.KEY.LABEL_DECIDE));
		TapLast(Text(TextManager.KEY.LABEL_OK));
		GameHarness.Tap("TownButton");
		GameHarness.RunUntilScene("MenuMain");
	}

	static void OpenDetailOfFirstMember()
	{
		GameHarness.Tap("StatusButton");
		GameHarness.RunUntilScene("GlobalMenuStatus");
		// This taps the first level cell, which opens the first member.
		GameHarness.Tap(Text(TextManager.KEY.LABEL_LEVEL));
		GameHarness.RunUntilScene("GlobalMenuStatusDetail");
	}

	/// <summary>From the detail or the equipment screen: puts the item on the part.</summary>
	static void Equip(string partTab, string itemName)
	{
		// Navigation is skipped when the change-equipment screen is already open.
		if (Runner.CurrentSceneName != "GlobalMenuStatusDetailChangeEquip") {
			GameHarness.Tap(Text(TextManager.KEY.LABEL_CHANGE_EQUIP));
			GameHarness.RunUntilScene("GlobalMenuStatusDetailChangeEquip");
		}
		GameHarness.Tap(partTab);
		TapLast(itemName);
		GameHarness.Tap(Text(TextManager.KEY.LABEL_DECIDE));
	}

	/// <summary>Items as a quest or a shop hands them over.</summary>
	static void AddItem(int itemId, int num = 1)
	{
		// Items are added at level 1, with the kind flag taken from the item master.
		StatusUtil.CheckAndAddItem(itemId, 1, num, Db.GetItemMasterTable().SelectFromPrimaryKey(itemId).itemKindFlg);
	}

	/// <summary>An enemy met in battle, with the release level the battle records.</summary>
	static void MeetEnemy(int enemyId, int releaseLevel)
	{
		var table = Db.GetEnemyCaptureTable();
		// The enemy's capture row is read and rewritten, so it must already exist.
		var data = table.SelectFromPrimaryKey(enemyId);
		data.releaseLevel = releaseLevel;
		table.Update(data);
	}

	static ItemRefineDialogController OpenRefine(int mode)
	{
		Click(Text(TextManager.KEY.LABEL_REFINE));
		var dialog = UnityEngine.Object.FindObjectOfType<ItemRefineDialogController>();
		// The toggles are switched through the dialog's private fields rather than through Runner.
		if (mode == 1) Field<Toggle>(dialog, "mToggle").isOn = true;
		if (mode == 2) Field<Toggle>(dialog, "mHighToggle").isOn = true;
		return dialog;
	}

	static ItemCaptureData Knife()
	{
		// Single fails the test if the knife has split into several rows.
		return Db.GetItemCaptureTable().SelectAll().Single(d => d.itemId == 1);
	}

	static void SetKnifeLevel(int level)
	{
		var knife = Knife();
		knife.level = level;
		Db.GetItemCaptureTable().Update(knife);
		// After the direct write, the item tab and the knife are selected again so the screen
		// shows the new level.
		GameHarness.Tap(Text(TextManager.KEY.LABEL_ITEM));
		GameHarness.Tap(Text(TextManager.KEY.LABEL_HAND));
		TapLast(ItemName(1));
	}

	static PartyCaptureData Member(int index)
	{
		// Members are picked by their position in SelectAll.
		return Db.GetPartyCaptureTable().SelectAll()[index];
	}

	static ItemCaptureData Equipped(int itemId)
	{
		// This returns only an equipped copy (equipmentId > 0), and null when none is equipped.
		return Db.GetItemCaptureTable().SelectAll().FirstOrDefault(d => d.itemId == itemId && d.equipmentId > 0);
	}

	/// <summary>
	/// Text is resolved in the language current at the call, so it follows a language switch.
	/// </summary>
	static string Text(TextManager.KEY key) { return TextManager.Get(key); }

	/// <summary>
	/// Master tables hold text ids, which are turned into a define and then looked up through
	/// TextManager.
	/// </summary>
	static string TableText(int textId) { return TextManager.Get(Db.GetTextMasterTable().SelectFromPrimaryKey(textId).define); }

	static string ItemName(int itemId) { return TableText(Db.GetItemMasterTable().SelectFromPrimaryKey(itemId).nameId); }

	static string SkillName(int skillId) { return TableText(Db.GetSkillMasterTable().SelectFromPrimaryKey(skillId).nameId); }

	static string EnemyName(int enemyId) { return TableText(Db.GetEnemyMasterTable().SelectFromPrimaryKey(enemyId).nameId); }

	/// <summary>Taps the last control whose label holds the text (a dialog's button over the screen's own).</summary>
	static void TapLast(string label)
	{
		// Labels match by substring, so the last control that contains the text wins.
		var control = Runner.Controls().LastOrDefault(c => c.Label.Contains(label));
		Assert.True(control != null, "no control '" + label + "' on screen:\n" + Runner.Screen());
		Runner.Tap(control.Number);
	}

	/// <summary>Clicks the last such button at once, without the second Tap runs after it (for loops).</summary>
	static void Click(string label)
	{
		// Only Button targets count, because the click is made through onClick.
		var control = Runner.Controls().LastOrDefault(c => c.Label.Contains(label) && c.Target is Button);
		Assert.True(control != null, "no button '" + label + "' on screen:\n" + Runner.Screen());
		((Button)control.Target).onClick.Invoke();
	}

	static GameObject Panel(object owner, string field) { return Field<GameObject>(owner, field); }

	static T Field<T>(object owner, string name)
	{
		// The walk goes up through base types, because GetField does not return a base class's
		// private fields.
		for (var type = owner.GetType(); type != null; type = type.BaseType) {
			var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (field != null) return (T)field.GetValue(owner);
		}
		// Reaching this throw means no type in the chain declares the field.
		throw new MissingFieldException(owner.GetType().Name, name);
	}
}

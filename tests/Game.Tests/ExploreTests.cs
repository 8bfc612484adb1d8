using System.Reflection;
using System.Text.RegularExpressions;
using MyLib;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

public class ExploreTests
{
	/// <summary>
	/// StartExploring taps this dungeon by its label "1. Old Mine 1", so this id and that label
	/// must name the same row.
	/// </summary>
	const int DungeonId = 101; // 1. Old Mine 1, the first normal dungeon

	/// <summary>
	/// Matches the whole label, unlike GameHarness.Tap, which takes the first label that only
	/// contains the text. Use it where a label is part of other labels.
	/// </summary>
	static void TapExact(string label)
	{
		var control = Runner.Controls().Find(c => c.Label == label);
		Assert.True(control != null, "no control '" + label + "' on screen:\n" + Runner.Screen());
		Runner.Tap(control.Number);
	}

	/// <summary>A new user through the opening, one member made and deployed in the pub, the first normal dungeon
	/// cleared (written as QuestBattleController.UpdateDungeonCapture writes a clear).</summary>
	static void NewPartyWithClearedDungeon()
	{
		GameHarness.StartGame();
		GameHarness.Tap("SkipButton");
		GameHarness.RunUntilScene("MenuTownGate");
		GameHarness.Tap("Talk");
		GameHarness.Tap("OK");
		GameHarness.RunUntilScene("MenuAdasPub");
		GameHarness.Tap("Talk");
		GameHarness.Tap("OK");
		GameHarness.Tap("Make a Character");
		GameHarness.RunUntilScene("MenuAdasPubCharaMake");
		GameHarness.Tap("Decide");
		GameHarness.Tap("OK");
		TapExact("Back");
		GameHarness.RunUntilScene("MenuAdasPub");
		GameHarness.Tap("Deploy Party");
		GameHarness.RunUntilScene("MenuAdasPubTactics");
		// Taps the member just made, found by the name the character maker gave it, since the name
		// is not known in advance.
		TapExact(MyDatabase.Instance.GetPartyCaptureTable().SelectAll()[0].name);
		GameHarness.Tap("PositionButton1");
		GameHarness.Tap("Decide");
		GameHarness.Tap("OK");

		// The capture row for DungeonId must already exist, or the increment below fails on null.
		// One clear is enough for StartExploring to offer Explore Mode.
		var captures = MyDatabase.Instance.GetDungeonCaptureTable();
		DungeonCaptureData capture = captures.SelectFromPrimaryKey(DungeonId);
		capture.clearNum++;
		captures.Update(capture);
	}

	/// <summary>From anywhere in town: the dungeon's dialog, auto-sell taps, Explore mode, the length.</summary>
	static void StartExploring(string length, int autoSellTaps = 0)
	{
		GameHarness.Tap("TownButton");
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN);
		TapExact("Town Gate");
		GameHarness.RunUntilScene("MenuTownGate");
		TapExact("Dungeons");
		GameHarness.RunUntilScene("MenuTownGateNormalDungeonSelect");
		GameHarness.Tap("1. Old Mine 1");
		for (int i = 0; i < autoSellTaps; i++) {
			GameHarness.Tap("Auto sell");
		}
		GameHarness.Tap("Explore Mode");
		GameHarness.Tap("OK"); // fewer than five members
		GameHarness.Tap(length);
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN);
	}

	/// <summary>The finish time put in the past in the save data, and the app started again (a new process).</summary>
	static void FinishTimePassesAndRestart()
	{
		// Stored as a DateTime.ToBinary string. One minute in the past makes the exploration count
		// as finished at the next start.
		UserData.FinishLeftDate = DateTime.Now.AddMinutes(-1).ToBinary().ToString();
		UserData.Save();
		// LeftTimeKeeper caches the finish time in a static. Clearing it makes the restarted game
		// read the saved date, as a new process would.
		typeof(LeftTimeKeeper).GetField("sFinishLeftData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// Restarts on the same data folder so the save written above is what the game loads.
		GameHarness.StartGame(Runner.PersistentDataPath);
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN);
	}

	static bool HasNormalMenu()
	{
		// The "Town Gate" control exists only in the normal menu. While exploring, the menu shows
		// only the countdown.
		return Runner.Controls().Exists(c => c.Label == "Town Gate");
	}

	// Start: a cleared normal dungeon, 1 hour, a deployed member wearing the time compressor (x0.8 = 48 minutes);
	// the main menu then shows only the countdown.
	[Fact]
	public void StartExploringShowsOnlyTheCountdownShortenedByTheTimeCompressor()
	{
		NewPartyWithClearedDungeon();
		var item = MyDatabase.Instance.GetItemMasterTable().SelectFromPrimaryKey(Define.DB_SPECIAL_ITEM_ID_TIME_COMPRESSOR);
		StatusUtil.CheckAndAddItem(item.id, 1, 1, item.itemKindFlg);
		GameHarness.Tap("StatusButton");
		GameHarness.RunUntilScene("GlobalMenuStatus");
		GameHarness.Tap("Lv");
		GameHarness.Tap("Equip");
		GameHarness.Tap("Misc");
		GameHarness.Tap("Time Compressor");
		GameHarness.Tap("Decide");

		StartExploring("1 hour");

		Assert.True(UserData.LeftStateFlg);
		Assert.Equal(DungeonId, UserData.LeftDungeonId);
		// The saved parameters have five dot-separated fields. The first is the encounter count:
		// the good save below multiplies per-encounter EXP by it, and "0.0.0.0.0" has no
		// encounter.
		Assert.Equal("10.0.0.0.0", UserData.LeftParameterString);
		double minutes = LeftTimeKeeper.GetTimeToComplete().TotalMinutes;
		// 60 minutes × 0.8 = 48. The lower bound leaves room for the seconds the harness spends
		// before this read.
		Assert.InRange(minutes, 47.5, 48);
		Assert.False(HasNormalMenu());
		// Just under 48 minutes are left, so the label reads 0:47, not 0:48.
		Assert.Contains(Runner.Controls(), c => c.Label.StartsWith("Exploring... ends in 0:47:"));
		Assert.Empty(Runner.Errors);
	}

	// Tap before the end: cancel keeps exploring, OK stops it and the normal menu comes back.
	[Fact]
	public void TapBeforeTheEndConfirmsAndAborts()
	{
		NewPartyWithClearedDungeon();
		StartExploring("30 minutes");
		Assert.Contains(Runner.Controls(), c => c.Label.StartsWith("Exploring... ends in 0:29:"));

		// Taps the countdown control, whose label starts with "Exploring".
		GameHarness.Tap("Exploring");
		Assert.Contains("Stop exploring?", Runner.Screen());
		GameHarness.Tap("Cancel");
		Assert.True(UserData.LeftStateFlg);
		Assert.False(HasNormalMenu());

		GameHarness.Tap("Exploring");
		GameHarness.Tap("OK");
		Assert.False(UserData.LeftStateFlg);
		Assert.True(HasNormalMenu());
		Assert.DoesNotContain(Runner.Controls(), c => c.Label.StartsWith("Exploring"));
		Assert.Empty(Runner.Errors);
	}

	// Tap after the end: the aggregate dialog, then the treasure list; items above the auto-sell rank (2) are kept
	// with random enchants, the rest are sold for EXP; the header shows the EXP; OK gives the normal menu back.
	[Fact]
	public void TapAfterTheEndGivesTheTreasureKeepsAboveTheSellRankAndSellsTheRest()
	{
		NewPartyWithClearedDungeon();
		// Two taps on the auto-sell button give rank 2, as asserted next. Items of rank 2 or lower
		// are then sold.
		StartExploring("8 hours", autoSellTaps: 2);
		Assert.Equal(2, UserData.AutoSellingRank);
		FinishTimePassesAndRestart();

		GameHarness.Tap("Exploration result");
		Assert.Contains("Please wait a moment.", Runner.Screen());
		// Two simulated seconds let the result, shown behind "Please wait a moment.", finish
		// before the screen is read.
		Runner.Run(2f);
		string screen = Runner.Screen();
		Assert.Contains("Treasure Found", screen);

		// what the list shows, sold and kept
		var db = MyDatabase.Instance;
		// Maps each item's shown name back to its master row. If two items share a name, the last
		// one read wins.
		var names = new Dictionary<string, ItemMasterData>();
		foreach (var im in db.GetItemMasterTable().SelectAll()) {
			names[TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(im.nameId).define)] = im;
		}
		int gotExp = int.Parse(Regex.Match(screen, @"EXP gained: (\d+)").Groups[1].Value);
		int sales = 0, kept = 0;
		// Parses one treasure line: " - name LvN ×count".
		foreach (Match m in Regex.Matches(screen, @" - (.+?) Lv(\d+) ×(\d+)")) {
			ItemMasterData im = names[m.Groups[1].Value];
			int level = int.Parse(m.Groups[2].Value), num = int.Parse(m.Groups[3].Value);
			// At or below the auto-sell rank the item was sold, at a value that depends on its
			// level. Above it, the item was kept.
			if (im.rank <= 2) {
				sales += num * ItemValue.GetSellValue(im.value, level);
			} else {
				kept += num;
			}
		}
		Assert.True(gotExp > 0);
		// ranks 3 and 2 drop 4:1: some are kept nearly always, some sold in most runs
		Assert.True(kept > 0, screen);
		// The new user held no EXP before, so the owned EXP is the EXP gained plus every sale.
		Assert.Equal(gotExp + sales, UserData.GetHaveExp());
		// The header shows that total as a line of its own.
		Assert.Contains((gotExp + sales).ToString(), screen.Split('\n'));
		var items = db.GetItemCaptureTable().SelectAll();
		// This holds only because the new user owned no items before the run, so everything owned
		// was kept from the treasure.
		Assert.Equal(kept, items.Sum(i => i.num));
		Assert.All(items, i => Assert.True(db.GetItemMasterTable().SelectFromPrimaryKey(i.itemId).rank > 2));
		// An item with no enchant has only zeros and dots in enchantIds, which trim to empty. At
		// least one kept item must have more.
		Assert.Contains(items, i => i.enchantIds.Trim('0', '.') != string.Empty);

		GameHarness.Tap("OK");
		Assert.False(UserData.LeftStateFlg);
		Assert.True(HasNormalMenu());
		Assert.Empty(Runner.Errors);
	}

	// Paused while exploring: the "explore finished" notification is reserved for the time left; resuming cancels
	// it (and clears any shown one). Not exploring: nothing is reserved.
	[Fact]
	public void PauseWhileExploringReservesTheNotificationAndResumeCancelsIt()
	{
		NewPartyWithClearedDungeon();
		StartExploring("1 hour");

		// Cleared so only what this pause records is checked.
		Runner.Recorded.Clear();
		Runner.Pause();
		string reserve = Assert.Single(Runner.Recorded, r => r.StartsWith("Notification reserve"));
		// The form is title | text | seconds until the notification fires | 0.
		var m = Regex.Match(reserve, @"^Notification reserve Exploration finished \| Tap to start \| (\d+) \| 0$");
		Assert.True(m.Success, reserve);
		// One hour is 3600 seconds. The lower bound allows for simulated time already run since
		// the start.
		Assert.InRange(int.Parse(m.Groups[1].Value), 3590, 3600);
		Runner.Resume();
		Assert.Contains("Notification cancel 0", Runner.Recorded);
		Assert.Contains("Notification clear 0", Runner.Recorded);

		GameHarness.Tap("Exploring");
		GameHarness.Tap("OK");
		Runner.Recorded.Clear();
		Runner.Pause();
		Runner.Resume();
		Assert.DoesNotContain(Runner.Recorded, r => r.StartsWith("Notification reserve") || r.StartsWith("Notification cancel"));
		// The clear is recorded on resume even when nothing was reserved.
		Assert.Contains("Notification clear 0", Runner.Recorded);
	}
	/// <summary>
	/// Records which callback GetExploreResult made. A save should end in exactly one of them.
	/// </summary>
	class ResultListener : ExploreManagerResultEventListener
	{
		public TreasureBag Bag;
		public bool Failed;
		public void OnExploreResult(TreasureBag bag) { Bag = bag; }
		public void OnExploreException() { Failed = true; }
	}

	// Unusable saved parameters: the result ends in the error dialog and OK gives the normal menu back. Each kind of
	// bad save (unknown dungeon, wrong count, not a number, no encounter, a bonus out of range) fails; a good one gives EXP.
	[Fact]
	public void UnusableSavedParametersEndInTheErrorDialog()
	{
		NewPartyWithClearedDungeon();
		StartExploring("30 minutes");
		// Three fields where five are read, so the restore fails with the error dialog.
		UserData.LeftParameterString = "6.0.0";
		FinishTimePassesAndRestart();
		GameHarness.Tap("Exploration result");
		Runner.Run(2f);
		Assert.Contains("Could not restore the battle.", Runner.Screen());
		GameHarness.Tap("OK");
		Assert.False(UserData.LeftStateFlg);
		Assert.True(HasNormalMenu());

		// Read after OK has brought back the main menu. GetExploreResult is handed this live
		// controller.
		var mono = UnityEngine.Object.FindObjectOfType<MenuMainController>();
		// The bonus fields accept 20, as in the good save, but not 21 or -1. Dungeon 9999 is
		// unknown.
		var saves = new (int dungeonId, string parameters, bool good)[] {
			(9999, "6.0.0.0.0", false), (DungeonId, "", false), (DungeonId, "6.0.0.0.0.0", false), (DungeonId, "6.x.0.0.0", false),
			(DungeonId, "0.0.0.0.0", false), (DungeonId, "6.21.0.0.0", false), (DungeonId, "6.0.0.-1.0", false), (DungeonId, "6.20.20.20.3", true),
		};
		foreach (var save in saves) {
			UserData.LeftDungeonId = save.dungeonId;
			UserData.LeftParameterString = save.parameters;
			var listener = new ResultListener();
			new ExploreManager().GetExploreResult(mono, listener);
			Runner.Run(2f);
			// A failing save must call OnExploreException, and only a good one may deliver a bag.
			Assert.True(save.good != listener.Failed, save.parameters);
			Assert.Equal(save.good, listener.Bag != null);
		}

		// a good save: 6 encounters with the dungeon's own non-boss enemies, their EXP with the +20% bonus
		var db = MyDatabase.Instance;
		// The EXP of one encounter is the sum over one non-boss template's enemies of ceil(haveExp
		// × 1.2). For example, haveExp 7 gives ceil(8.4) = 9.
		var perEncounter = db.GetEnemyTempleteMasterTable().SelectFromDungeonIdAndBossFlag(DungeonId, false).Select(t =>
			StatusUtil.ParseIdsTextToInt(t.enemyIds).Sum(id => (int)Math.Ceiling(db.GetEnemyMasterTable().SelectFromPrimaryKey(id).haveExp * 1.2))).ToList();
		UserData.LeftDungeonId = DungeonId;
		UserData.LeftParameterString = "6.0.0.20.0";
		var good = new ResultListener();
		new ExploreManager().GetExploreResult(mono, good);
		Runner.Run(2f);
		// Each of the 6 encounters uses one template, so the total lies between 6 × the cheapest
		// and 6 × the dearest.
		Assert.InRange(good.Bag.GetExp(), 6 * perEncounter.Min(), 6 * perEncounter.Max());
		Assert.Empty(Runner.Errors);
	}
}

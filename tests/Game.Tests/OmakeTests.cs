using MyLib;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

/// <summary>Game clear and the epilogue, the bonus scenario, the bonus dungeon, its power-up dialog and the story replays.</summary>
public class OmakeTests
{
	static string Label(TextManager.KEY key)
	{
		return TextManager.Get(key);
	}

	/// <summary>Taps the control whose label is exactly the text (several labels hold "Dungeons").</summary>
	static void TapExact(string label)
	{
		// An exact match keeps "Dungeons" from hitting other labels that contain it; when labels
		// repeat, the last listed control wins.
		var control = Runner.Controls().FindLast(c => c.Label == label);
		Assert.True(control != null, "no control '" + label + "' on screen:\n" + Runner.Screen());
		Runner.Tap(control.Number);
	}

	static void AssertScreen(string text)
	{
		string screen = Runner.Screen();
		Assert.True(screen.Contains(text), "'" + text + "' not on screen:\n" + screen);
	}

	/// <summary>Runs simulated time until the screen holds the text.</summary>
	static void RunUntilText(string text, float maxSeconds = 120f)
	{
		// Checks the screen before each one-second step, so 120 seconds means at most 120 steps;
		// AssertScreen then fails with the screen dump.
		for (float t = 0; t < maxSeconds && !Runner.Screen().Contains(text); t += 1f) {
			Runner.Run(1f);
		}
		AssertScreen(text);
	}

	static PartyCaptureData AddMember(string name, int level, int position, int jobId = Define.DB_JOB_ID_WARRIOR)
	{
		var table = MyDatabase.Instance.GetPartyCaptureTable();
		// The id is one past the row count, so it is new only while the ids run 1..n without gaps.
		var data = new PartyCaptureData {
			id = table.SelectAll().Count + 1, name = name, sexId = Define.DB_SEX_ID_MALE, raceId = Define.DB_RACE_ID_HUMAN, jobId = jobId,
			level = level, soulPoint = 9, positionId = position, activeSkillIds = "1.1.1",
		};
		table.Update(data);
		return data;
	}

	/// <summary>
	/// A player past the opening with five strong members plays dungeon 140 from the town; the game is stopped on its
	/// first floor and its own save is set to floor 8, so the restart plays floor 8 and the last boss floor 9.
	/// Ends in the main menu after the epilogue.
	/// </summary>
	static string ClearGame(UnityEngine.SystemLanguage language)
	{
		string dir = GameHarness.StartPastOpening(language);
		for (int i = 1; i <= 5; i++) {
			AddMember("M" + i, 60, i);
		}
		var dungeons = MyDatabase.Instance.GetDungeonCaptureTable();
		var capture = dungeons.SelectFromPrimaryKey(140);
		capture.releaseFlg = true;
		dungeons.Update(capture);

		TapExact(Label(TextManager.KEY.MENU_TOWN_GATE));
		TapExact(Label(TextManager.KEY.MENU_NORMAL_DUNGEON));
		GameHarness.Tap("40. ");
		GameHarness.Tap(Label(TextManager.KEY.LABEL_QUEST_MODE));
		GameHarness.RunUntilScene(Define.SCENE_QUEST_BATTLE);
		// Stops the game on the first floor so the save can be edited before the restart reads it.
		Runner.Pause();
		// Confirms the save records a battle in progress before its floor is moved.
		Assert.Equal(BattleUtil.BATTLE_NOW_FLG_SOUL_CATCH, UserData.BattleNowFlg);
		UserData.BattleFloorNum = 8;
		UserData.Save();

		GameHarness.StartGame(dir, language);
		GameHarness.RunUntilScene(Define.SCENE_QUEST_BATTLE);
		RunUntilText(Label(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
		// "9/9" shows the last boss floor was reached straight after floor 8.
		AssertScreen("9/9");
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));	// first clear bonus
		// The epilogue must start within five seconds of the last OK; the roll itself gets 300.
		GameHarness.RunUntilScene(Define.SCENE_EPILOGUE, 5f);
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN, 300f);
		return dir;
	}

	/// <summary>The flags the bonus scenario writes, Japanese, in the main menu with the given party.</summary>
	static string StartWithBonusDungeon(int members, int level)
	{
		string dir = GameHarness.NewFolder();
		Runner.PersistentDataPath = dir;
		// The flags are saved before StartGame so the game loads them. A scenario flag of 2 is the
		// value each talk leaves in BonusScenarioOpensTheBonusDungeon, so no NPC interrupts.
		UserData.OpeningFlg = false;
		UserData.GameClearFlg = true;
		UserData.GameClearAlreadyNoticeFlg = true;
		UserData.OmakeScenarioFlg1 = 2;
		UserData.OmakeScenarioFlg2 = 2;
		UserData.OmakeDungeonFlg = true;
		UserData.Save();
		GameHarness.StartGame(dir, UnityEngine.SystemLanguage.Japanese);
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN);
		for (int i = 1; i <= members; i++) {
			AddMember("M" + i, level, i);
		}
		return dir;
	}

	/// <summary>Main menu → town gate → bonus dungeon → the list item of that key.</summary>
	static void OpenBonusDungeonList(TextManager.KEY item)
	{
		TapExact(Label(TextManager.KEY.MENU_TOWN_GATE));
		TapExact(Label(TextManager.KEY.MENU_SPECIAL_DUNGEON));
		TapExact(Label(item));
	}

	static OmakeDungeonBonusCaptureData Bonus()
	{
		return MyDatabase.Instance.GetOmakeDungeonBonusCaptureTable().SelectFromPrimaryKey(1);
	}

	static List<UnityEngine.UI.Button> LevelUpButtons()
	{
		// Listed in the controls' order, which the tests take as the row order: [0] is the tab's
		// first row.
		return Runner.Controls().Where(c => c.Target.gameObject.name == "LevelUpButton").Select(c => (UnityEngine.UI.Button)c.Target).ToList();
	}

	/// <summary>The price a level-up button shows (its "Text" child).</summary>
	static string Price(UnityEngine.UI.Button button)
	{
		return button.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text;
	}

	static void TapButton(UnityEngine.UI.Button button)
	{
		// A button not on screen leaves Find with null, and reading Number then throws.
		Runner.Tap(Runner.Controls().Find(c => c.Target == button).Number);
	}

	// The first clear of dungeon 140 sets the clear flag, gives the clear mark, rolls the epilogue and shows the game-clear dialog with the fanfare.
	[Fact]
	public void GameClearRollsTheEpilogueAndShowsTheClearDialog()
	{
		ClearGame(UnityEngine.SystemLanguage.English);

		Assert.True(UserData.GameClearFlg);
		Assert.Single(MyDatabase.Instance.GetItemCaptureTable().SelectFromItemId(Define.DB_SPECIAL_ITEM_ID_CLEAR_MARK));
		Assert.Equal(1, MyDatabase.Instance.GetDungeonCaptureTable().SelectFromPrimaryKey(140).clearNum);
		int clearBgm = Runner.Recorded.FindIndex(r => r.StartsWith("Sound play " + Path.GetFileName(Define.BGM_GAME_CLEAR)));
		Assert.True(clearBgm >= 0);
		// The fanfare must be recorded after the clear BGM starts, not merely at some point.
		Assert.True(Runner.Recorded.FindIndex(r => r.StartsWith("Sound once " + Path.GetFileName(Define.SOUND_FANFARE))) > clearBgm);
		AssertScreen(Label(TextManager.KEY.DIALOG_TITLE_GAMECLEAR));
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_GAMECLEAR));
		Assert.True(UserData.GameClearAlreadyNoticeFlg);
		Assert.Equal(1, UserData.OmakeScenarioFlg1);

		// OK opens the store page; the dialog is shown once only
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		Assert.Contains("OpenURL " + Define.APP_STORE_URL, Runner.Recorded);
		TapExact(Label(TextManager.KEY.MENU_TOWN_GATE));
		GameHarness.Tap("Back");
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN);
		// One second in the main menu gives the dialog time to come back if it were shown again.
		Runner.Run(1f);
		Assert.DoesNotContain(Label(TextManager.KEY.DIALOG_TITLE_GAMECLEAR), Runner.Screen());
		// English: the bonus scenario's lady does not come (Japanese and Korean only)
		Assert.DoesNotContain(Label(TextManager.KEY.NPC_MENU_UNKNOWN_LEDY), Runner.Screen());
		Assert.Empty(Runner.Errors);
	}

	// After the game clear in Japanese the lady in the main menu talks, then the gatekeeper opens the bonus dungeon and the second enemy book.
	[Fact]
	public void BonusScenarioOpensTheBonusDungeon()
	{
		ClearGame(UnityEngine.SystemLanguage.Japanese);
		GameHarness.Tap(Label(TextManager.KEY.LABEL_REFUSE));
		Assert.DoesNotContain(Runner.Recorded, r => r.StartsWith("OpenURL"));
		TapExact(Label(TextManager.KEY.MENU_TOWN_GATE));
		// Only two menu buttons stand at the gate before the gatekeeper talks; the special dungeon
		// entry is checked after the talk.
		Assert.Equal(2, Runner.Controls().Count(c => c.Target.gameObject.name == "MenuButton(Clone)"));
		GameHarness.Tap("Back");
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN);
		Runner.Run(1f);

		AssertScreen(Label(TextManager.KEY.NPC_MENU_UNKNOWN_LEDY));
		GameHarness.Tap("Talk");
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_UNKNOWN_LEDY));
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		Assert.Equal(2, UserData.OmakeScenarioFlg1);
		Assert.Equal(1, UserData.OmakeScenarioFlg2);
		// Two seconds give the lady time to leave the menu.
		Runner.Run(2f);
		Assert.DoesNotContain(Label(TextManager.KEY.NPC_MENU_UNKNOWN_LEDY), Runner.Screen());

		TapExact(Label(TextManager.KEY.MENU_TOWN_GATE));
		GameHarness.Tap("Talk");
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_8));
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		Assert.Equal(2, UserData.OmakeScenarioFlg2);
		Assert.True(UserData.OmakeDungeonFlg);
		Assert.Equal(Define.SCENE_MENU_TOWN_GATE, Runner.CurrentSceneName);
		Assert.Contains(Runner.Controls(), c => c.Label == Label(TextManager.KEY.MENU_SPECIAL_DUNGEON));

		GameHarness.Tap("TacticsButton");
		GameHarness.RunUntilScene(Define.SCENE_GLOBAL_MENU_TACTICS);
		Assert.Contains(Runner.Controls(), c => c.Label == Label(TextManager.KEY.MENU_ENEMYS_BOOK) + " 2");
		Assert.Empty(Runner.Errors);
	}

	// The bonus dungeon from the town gate: ten floors with a boss every fifth, the turn limit, a rest, omake points for kills,
	// and the first clear rolls bonus epilogue 1 and (with Eliza in the party) 2, then back to the town.
	[Fact]
	public void BonusDungeonRunClearsAndRollsTheBonusEpilogues()
	{
		StartWithBonusDungeon(4, 30);
		AddMember("Eliza", 30, 5, Define.DB_JOB_ID_ELIZA);
		long gold = UserData.GetHaveGold();
		OpenBonusDungeonList(TextManager.KEY.DIALOG_LISTITEM_OMAKE_DUNGOEN_2);
		GameHarness.RunUntilScene(Define.SCENE_OMAKE_BATTLE);
		AssertScreen("1/10");
		AssertScreen(Label(TextManager.KEY.LABEL_REMAINDER_TURN) + " 50");
		AssertScreen("3/3");

		// the rest camp (bonus dungeon: plain events only) and back
		GameHarness.Tap(Label(TextManager.KEY.LABEL_REST));
		GameHarness.RunUntilScene(Define.SCENE_QUEST_BATTLE_REST, 60f);
		RunUntilText(Label(TextManager.KEY.LABEL_NEXT), 60f);
		GameHarness.Tap(Label(TextManager.KEY.LABEL_NEXT));
		GameHarness.RunUntilScene(Define.SCENE_OMAKE_BATTLE);
		// One frame lets the header show the floor and rests after the scene loads.
		Runner.RunFrame();
		// The rest takes the place of floor 1: the battle comes back on floor 2 with one of three
		// rests spent.
		AssertScreen("2/10");
		AssertScreen("2/3");

		RunUntilText(Label(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST), 300f);
		AssertScreen("10/10");
		long points = UserData.HaveOmakePoint;
		Assert.True(points > 0);
		AssertScreen(Label(TextManager.KEY.LABEL_GET_OMAKE_BONUS_VAL) + points);
		int turns = int.Parse(Runner.Screen().Split('\n').First(l => l.StartsWith(Label(TextManager.KEY.LABEL_REMAINDER_TURN))).Split(' ').Last());
		// The rest skipped floor 1, so floors 2 to 10 are nine fights: at most 50 − 9 = 41 turns
		// left.
		Assert.InRange(turns, 0, 50 - 9);	// one turn per floor at least
		// the bosses come from the boss templates of 301 (floor 5) and 302 (floor 10)
		var enemies = MyDatabase.Instance.GetEnemyCaptureTable();
		Assert.True(enemies.SelectFromPrimaryKey(1010).releaseLevel >= 0);
		Assert.True(enemies.SelectFromPrimaryKey(1020).releaseLevel >= 0);
		Assert.Equal(1, MyDatabase.Instance.GetDungeonCaptureTable().SelectFromPrimaryKey(301).clearNum);

		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));	// first clear bonus
		// The first clear bonus adds exactly 100 gold here.
		Assert.Equal(gold + 100, UserData.GetHaveGold());
		Assert.True(UserData.OmakeEpilogue1Flg);
		Assert.True(UserData.OmakeEpilogue2Flg);
		GameHarness.RunUntilScene(Define.SCENE_OMAKE_EPILOGUE1, 5f);
		GameHarness.RunUntilScene(Define.SCENE_OMAKE_EPILOGUE2, 300f);
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN, 300f);
		// Zero means the save no longer marks a battle in progress after the epilogues.
		Assert.Equal(0, UserData.BattleNowFlg);
		Assert.Empty(Runner.Errors);
	}

	// Bonus dungeon rules: running out of turns is a game over; treasure EXP ×3 become omake points, every member without skill 16
	// loses its soul points and is lost, and the EXP returned is the sum of each lost member's spent EXP × the bonus's rate.
	[Fact]
	public void BonusDungeonGameOverLosesThePartyAndReturnsExp()
	{
		string dir = StartWithBonusDungeon(2, 20);
		AddMember("Last", 30, 3);
		var bonus = Bonus();
		// With returnExp at 2 the expected return below is 20 % of each lost member's spent EXP.
		bonus.returnExp = 2;
		MyDatabase.Instance.GetOmakeDungeonBonusCaptureTable().Update(bonus);
		OpenBonusDungeonList(TextManager.KEY.DIALOG_LISTITEM_OMAKE_DUNGOEN_2);
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));	// fewer than five members
		GameHarness.RunUntilScene(Define.SCENE_OMAKE_BATTLE);
		// Pausing as floor 2 shows leaves the save holding floor 1's kills.
		RunUntilText("2/10");
		Runner.Pause();
		long treasureExp = UserData.BattleGetExp;
		long points = UserData.HaveOmakePoint;
		Assert.True(treasureExp > 0);
		Assert.Equal(treasureExp, points);	// the kills of floor 1
		// Zero turns in the save make the restart end the run as a game over.
		UserData.BattleRemainderTurn = 0;
		UserData.Save();
		long exp = UserData.GetHaveExp();

		GameHarness.StartGame(dir, UnityEngine.SystemLanguage.Japanese);
		GameHarness.RunUntilScene(Define.SCENE_OMAKE_BATTLE);
		RunUntilText(Label(TextManager.KEY.DIALOG_TITLE_LOST_MEMBER_LIST));
		// No member has skill 16, so all three are lost.
		Assert.Empty(MyDatabase.Instance.GetPartyCaptureTable().SelectAll());
		Assert.Equal(1, MyDatabase.Instance.GetDungeonCaptureTable().SelectFromPrimaryKey(301).failedNum);
		long gained = UserData.HaveOmakePoint - points;
		Assert.True(gained >= treasureExp * 3);
		// Two level-20 members count twice and the level-30 member once; each share is divided by
		// 100 in integers before the sum.
		Assert.Equal((long)(LevelManager.GetSpentExp(20) * 20 / 100 * 2 + LevelManager.GetSpentExp(30) * 20 / 100), UserData.GetHaveExp() - exp);

		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		AssertScreen(Label(TextManager.KEY.LABEL_GET_OMAKE_BONUS_VAL));
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN);
		// A lost run never sets the bonus epilogue flag.
		Assert.False(UserData.OmakeEpilogue1Flg);
	}

	// The power-up dialog from the town gate: tabs, a level bought with omake points, the bonus saved at once.
	[Fact]
	public void PowerUpDialogSpendsPointsAndSavesTheBonus()
	{
		StartWithBonusDungeon(1, 10);
		UserData.HaveOmakePoint = 100;
		UserData.Save();
		OpenBonusDungeonList(TextManager.KEY.DIALOG_LISTITEM_OMAKE_DUNGOEN_3);
		AssertScreen(Label(TextManager.KEY.DIALOG_TITLE_OMAKE_BONUS_POWERUP));
		AssertScreen(Label(TextManager.KEY.LABEL_HAVE_OMAKE_BONUS_POINT) + "100");
		AssertScreen(Label(TextManager.KEY.LABEL_OMAKE_BONUS_1));

		TapExact(Label(TextManager.KEY.LABEL_STATUS));
		AssertScreen(Label(TextManager.KEY.LABEL_OMAKE_BONUS_6));
		Assert.DoesNotContain(Label(TextManager.KEY.LABEL_OMAKE_BONUS_1), Runner.Screen());
		var hp = LevelUpButtons()[0];
		// HP rises by 2 per level, so level 0 shows its next step as +2.
		Assert.Equal("0 → +2", hp.transform.FindChild("Val").GetComponent<UnityEngine.UI.Text>().text);
		TapButton(hp);
		// The first status level costs 11: 100 − 11 = 89.
		Assert.Equal(89, UserData.HaveOmakePoint);
		AssertScreen(Label(TextManager.KEY.LABEL_HAVE_OMAKE_BONUS_POINT) + "89");
		AssertScreen("+2 → +4");
		Assert.Equal(1, Bonus().hp);	// written at once, with the spent points

		TapExact(Label(TextManager.KEY.LABEL_CLOSE));
		Assert.Equal(1, Bonus().hp);
		Assert.DoesNotContain(Label(TextManager.KEY.DIALOG_TITLE_OMAKE_BONUS_POWERUP), Runner.Screen());

		// the help button explains the bonus
		TapExact(Label(TextManager.KEY.DIALOG_LISTITEM_OMAKE_DUNGOEN_3));
		GameHarness.Tap("HelpButton");
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_ABOUT_OMAKE_BONUS_POWERUP));
		Assert.Empty(Runner.Errors);
	}

	// The power-up dialog's price table: each tab's rows and prices, the next price after a level, buttons only while the points
	// reach the price, MAX at the table's end, and a dialog closed without a level leaves the bonus as it was.
	[Fact]
	public void PowerUpPricesFollowItsTable()
	{
		StartWithBonusDungeon(1, 10);
		var bonus = Bonus();
		// The heal bonus at its last level shows MAX; deathRes 49 gives the resist table's last
		// price.
		bonus.firstHeal = 5;	// the heal table's last level
		bonus.deathRes = 49;
		MyDatabase.Instance.GetOmakeDungeonBonusCaptureTable().Update(bonus);
		UserData.HaveOmakePoint = 40;
		UserData.Save();
		OpenBonusDungeonList(TextManager.KEY.DIALOG_LISTITEM_OMAKE_DUNGOEN_3);

		// dungeon tab: turn, rest, heal, enemy HP, returned EXP
		var buttons = LevelUpButtons();
		Assert.Equal(5, buttons.Count);
		Assert.Equal(new[] { "13", "32", Label(TextManager.KEY.LABEL_MAX), "25", "318" }, buttons.Select(Price));
		// A button is live only while 40 points reach its price: 13, 32 and 25 do, 318 and MAX do
		// not.
		Assert.Equal(new[] { true, true, false, true, false }, buttons.Select(b => b.interactable));
		AssertScreen("+25");	// heal at its last level: 5 × 5 %

		// turn: 13, then 19; 8 points left reach nothing
		TapButton(buttons[0]);
		Assert.Equal("19", Price(buttons[0]));
		// 40 − 13 = 27, then 27 − 19 = 8, below every price left on the tab.
		Assert.Equal(27, UserData.HaveOmakePoint);
		TapButton(buttons[0]);
		Assert.Equal(8, UserData.HaveOmakePoint);
		Assert.Equal("28", Price(buttons[0]));
		Assert.All(LevelUpButtons(), b => Assert.False(b.interactable));

		// status tab (7 rows: HP by 2, the others by 1), element and ailment resist tabs (resist table)
		TapExact(Label(TextManager.KEY.LABEL_STATUS));
		Assert.Equal(7, LevelUpButtons().Count);
		Assert.All(LevelUpButtons(), b => Assert.Equal("11", Price(b)));
		TapExact(Label(TextManager.KEY.LABEL_E_RES));
		Assert.All(LevelUpButtons(), b => Assert.Equal("25", Price(b)));
		TapExact(Label(TextManager.KEY.LABEL_A_RES));
		Assert.Equal("10735181", Price(LevelUpButtons()[6]));	// death resist, level 49: the table's last price

		TapExact(Label(TextManager.KEY.LABEL_CLOSE));
		// The two turn levels bought are kept after closing.
		Assert.Equal(2, Bonus().remainderTurn);
		Assert.Equal(5, Bonus().firstHeal);
		Assert.Equal(49, Bonus().deathRes);
	}

	// The bonus applied to a run: turns and rests raised, enemies' max HP raised over their HP, the party's HP and
	// status raised; a level bought in the battle (the footer's button pauses it) is applied at once.
	[Fact]
	public void BonusAppliesToTheRun()
	{
		StartWithBonusDungeon(1, 30);
		var bonus = Bonus();
		// Turns 50 + 3 = 53, rests 3 + 2 = 5, HP +2 per level = +4, STR +3, fire resist +4, as
		// checked below.
		bonus.remainderTurn = 3;
		bonus.restNum = 2;
		// Five levels give the +10 % enemy max HP checked below: 80 → 88, 100 → 110.
		bonus.enemyMaxHp = 5;
		bonus.hp = 2;
		bonus.str = 3;
		bonus.fireRes = 4;
		MyDatabase.Instance.GetOmakeDungeonBonusCaptureTable().Update(bonus);
		// The turn level after level 3 costs 41, so one purchase leaves exactly 0.
		UserData.HaveOmakePoint = 41;
		UserData.Save();
		var member = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(1);
		Status org = new StatusManagerBuildSet(member).GetOrgStatus();

		OpenBonusDungeonList(TextManager.KEY.DIALOG_LISTITEM_OMAKE_DUNGOEN_2);
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));	// fewer than five members
		GameHarness.RunUntilScene(Define.SCENE_OMAKE_BATTLE);
		Runner.Run(0.5f);
		GameHarness.Tap("PauseButton");	// the battle stands still while the test reads it
		AssertScreen(Label(TextManager.KEY.LABEL_REMAINDER_TURN) + " 53");
		AssertScreen("5/5");
		// Current and max HP are both raised by 4 at the start.
		AssertScreen((org.hp + 4) + "\n" + (org.hp + 4));

		var battle = UnityEngine.Object.FindObjectOfType<OmakeBattleController>();
		// Reads the private field by name; renaming mPartyTeam breaks this line.
		var team = (TeamManager)typeof(OmakeBattleController).GetField("mPartyTeam", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(battle);
		Status now = team.GetStatusManagerList()[0].GetNowStatus();
		Assert.Equal(org.str + 3, now.str);
		Assert.Equal(org.fireRes + 4, now.fireRes);
		// VIT has no bonus level and must stay at the member's own value.
		Assert.Equal(org.vit, now.vit);

		// enemies: max HP +10 %, HP as the master's
		GameHarness.Tap("Enemies");
		AssertScreen("80\n88\n");
		AssertScreen("100\n110\n");

		// a level bought in the battle: the header's turns go up at once
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OMAKE_BONUS_LEVELUP));
		TapButton(LevelUpButtons()[0]);
		TapExact(Label(TextManager.KEY.LABEL_CLOSE));
		Assert.Equal(4, Bonus().remainderTurn);
		Assert.Equal(0, UserData.HaveOmakePoint);
		AssertScreen(Label(TextManager.KEY.LABEL_REMAINDER_TURN) + " 54");
		GameHarness.Tap("PauseButton");
		// The second tap on the pause button resumes the battle.
		Assert.NotEqual(0f, UnityEngine.Time.timeScale);
		Assert.Empty(Runner.Errors);
	}

	// The heal bonus: each floor won heals the living members by its rate of their max HP (capped at the max).
	[Fact]
	public void HealBonusHealsAfterEachFloor()
	{
		string dir = StartWithBonusDungeon(1, 60);
		var bonus = Bonus();
		bonus.firstHeal = 2;	// 10 %
		MyDatabase.Instance.GetOmakeDungeonBonusCaptureTable().Update(bonus);
		OpenBonusDungeonList(TextManager.KEY.DIALOG_LISTITEM_OMAKE_DUNGOEN_2);
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));	// fewer than five members
		GameHarness.RunUntilScene(Define.SCENE_OMAKE_BATTLE);
		// the game stopped before the first blow; its save holds the member at 100 HP
		Runner.Pause();
		var statuses = MyDatabase.Instance.GetBattleStatusCaptureTable();
		var member = statuses.SelectAll().First(d => d.side == 0);
		// 100 HP leaves room for a heal that is not cut off at the max.
		member.realHp = 100;
		statuses.Update(member);

		GameHarness.StartGame(dir, UnityEngine.SystemLanguage.Japanese);
		GameHarness.RunUntilScene(Define.SCENE_OMAKE_BATTLE);
		var hp = new System.Text.RegularExpressions.Regex("M1\nHP\n(?:<color=\\w+>)?(\\d+)(?:</color>)?\n(\\d+)\n");	// low HP is red
		System.Text.RegularExpressions.Match before = null;
		// At most 30 × 60 frames; before holds the last screen seen before "2/10".
		for (int i = 0; i < 30 * 60 && !Runner.Screen().Contains("2/10"); i++) {
			before = hp.Match(Runner.Screen());
			Runner.RunFrame();
		}
		var after = hp.Match(Runner.Screen());
		Assert.True(after.Success && before.Success, Runner.Screen());
		int max = int.Parse(after.Groups[2].Value);
		int prev = int.Parse(before.Groups[1].Value);
		// Below max − max / 10 the heal cannot hit the cap, so the sum below is exact.
		Assert.True(prev < max - max / 10, "no room to heal: " + prev + "/" + max);
		// The heal is rounded up: max 573 heals ceil(57.3) = 58.
		Assert.Equal(prev + (int)Math.Ceiling(max * 0.1), int.Parse(after.Groups[1].Value));
	}

	// Settings replays the prologue, the epilogue and the bonus epilogues, each coming back to Settings;
	// the replays offered follow the flags; holding the speed button ends a roll sooner.
	[Fact]
	public void StoryReplaysFromSettings()
	{
		StartWithBonusDungeon(1, 10);
		// Without the clear flag Settings must not offer the epilogue.
		UserData.GameClearFlg = false;
		UserData.Save();
		GameHarness.Tap("SettingButton");
		GameHarness.RunUntilScene(Define.SCENE_GLOBAL_MENU_SETTINGS);
		Assert.Contains(Runner.Controls(), c => c.Label == Label(TextManager.KEY.MENU_PROLOGUE));
		Assert.DoesNotContain(Runner.Controls(), c => c.Label == Label(TextManager.KEY.MENU_EPILOGUE));

		// the plain roll's length
		TapExact(Label(TextManager.KEY.MENU_PROLOGUE));
		GameHarness.RunUntilScene(Define.SCENE_PROLOGUE);
		AssertScreen(Label(TextManager.KEY.PROLOGUE_TEXT).Split('\n')[0]);
		int plain = 0;
		for (; plain < 600 && Runner.CurrentSceneName == Define.SCENE_PROLOGUE; plain++) {
			Runner.Run(1f);
		}
		GameHarness.RunUntilScene(Define.SCENE_GLOBAL_MENU_SETTINGS);

		// held: 10 s at four times the speed save 30 s
		TapExact(Label(TextManager.KEY.MENU_PROLOGUE));
		GameHarness.RunUntilScene(Define.SCENE_PROLOGUE);
		Runner.Hold(Runner.Controls().Find(c => c.Label == "SpeedButton").Number, 10f);
		// Starts at 11 to count the ten held seconds, and one more, in the roll's length.
		int held = 11;
		for (; held < 600 && Runner.CurrentSceneName == Define.SCENE_PROLOGUE; held++) {
			Runner.Run(1f);
		}
		GameHarness.RunUntilScene(Define.SCENE_GLOBAL_MENU_SETTINGS);
		// Ten seconds at four times the speed play 40 s of the roll, saving about 30.
		Assert.InRange(plain - held, 25, 35);

		UserData.GameClearFlg = true;
		UserData.OmakeEpilogue1Flg = true;
		UserData.OmakeEpilogue2Flg = true;
		UserData.Save();
		// Leaving and reopening Settings makes it read the changed flags.
		GameHarness.Tap("Back");
		GameHarness.Tap("SettingButton");
		GameHarness.RunUntilScene(Define.SCENE_GLOBAL_MENU_SETTINGS);
		var replays = new[] {
			(TextManager.KEY.MENU_EPILOGUE, Define.SCENE_EPILOGUE),
			(TextManager.KEY.MENU_OMAKE_EPILOGUE1, Define.SCENE_OMAKE_EPILOGUE1),
			(TextManager.KEY.MENU_OMAKE_EPILOGUE2, Define.SCENE_OMAKE_EPILOGUE2),
		};
		foreach (var (key, scene) in replays) {
			TapExact(Label(key));
			GameHarness.RunUntilScene(scene);
			// Each roll gets 300 seconds to end and return to Settings.
			GameHarness.RunUntilScene(Define.SCENE_GLOBAL_MENU_SETTINGS, 300f);
		}
		Assert.Contains(Runner.Recorded, r => r.StartsWith("Sound play " + Path.GetFileName(Define.BGM_OMAKE_EPILOGUE)));
		Assert.Equal(0, UserData.BattleNowFlg);
		Assert.Empty(Runner.Errors);
	}
}

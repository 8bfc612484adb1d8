/*
 * Drives the quest from the town's menus: picking and sorting beginner dungeons, refusals and
 * warnings at the gate, a full automatic clear, a rest camp, resuming after the app stops, and
 * opening a special dungeon with gold. Its helpers are shared with the other quest tests.
 * AddMember writes warrior rows straight into the party table, EnterBeginnerDungeon taps from the
 * town gate into quest mode, and RunUntilText advances simulated time one second at a time.
 * Controls are found by their on-screen labels, mostly from TextManager, so the tests follow the
 * chosen language.
 */
using MyLib;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

/// <summary>Dungeon selection, the quest battle, rest events and resuming a battle, played from the town.</summary>
public class QuestTests
{
	/// <summary>A player past the opening with the given party deployed, in the town's main menu.</summary>
	static string StartInTown(int members, int level = 5, UnityEngine.SystemLanguage language = UnityEngine.SystemLanguage.English)
	{
		// The language is passed on, so TextManager labels resolve in it.
		string dir = GameHarness.StartPastOpening(language);
		for (int i = 1; i <= members; i++) {
			AddMember("Member" + i, level, i);
		}
		return dir;
	}

	internal static PartyCaptureData AddMember(string name, int level, int position, int soulPoint = 9, bool dead = false)
	{
		var table = MyDatabase.Instance.GetPartyCaptureTable();
		// The id is the row count plus 1, so it stays unique only while ids run 1 to n with no
		// gaps. Position 0 leaves the member on the bench.
		var data = new PartyCaptureData {
			id = table.SelectAll().Count + 1, name = name, sexId = Define.DB_SEX_ID_MALE, raceId = Define.DB_RACE_ID_HUMAN, jobId = Define.DB_JOB_ID_WARRIOR,
			level = level, soulPoint = soulPoint, positionId = position, deadFlg = dead, activeSkillIds = "1.1.1",
		};
		table.Update(data);
		return data;
	}

	static void Release(int dungeonId)
	{
		var table = MyDatabase.Instance.GetDungeonCaptureTable();
		var capture = table.SelectFromPrimaryKey(dungeonId);
		// Only released dungeons appear in the list, so dungeon 2 must be released before the list
		// opens.
		capture.releaseFlg = true;
		table.Update(capture);
	}

	static string Label(TextManager.KEY key)
	{
		return TextManager.Get(key);
	}

	static List<string> Labels()
	{
		return Runner.Controls().Select(c => c.Label).ToList();
	}

	static void TapExact(string label)
	{
		// Find takes the first control with that label. TapLast takes the last one instead, for
		// stacked dialogs.
		var control = Runner.Controls().Find(c => c.Label == label);
		Assert.True(control != null, "no control '" + label + "' on screen:\n" + Runner.Screen());
		Runner.Tap(control.Number);
	}

	/// <summary>Taps the last control of that label: the dialog on top.</summary>
	static void TapLast(string label)
	{
		var control = Runner.Controls().FindLast(c => c.Label == label);
		Assert.True(control != null, "no control '" + label + "' on screen:\n" + Runner.Screen());
		Runner.Tap(control.Number);
	}

	/// <summary>Runs until the scene is shown and its Start has run.</summary>
	static void InScene(string scene)
	{
		GameHarness.RunUntilScene(scene);
		Runner.RunFrame();
		Runner.RunFrame();
	}

	static void AssertScreen(string text)
	{
		string screen = Runner.Screen();
		Assert.True(screen.Contains(text), "'" + text + "' not on screen:\n" + screen);
	}

	/// <summary>Runs simulated time until the screen holds the text.</summary>
	internal static void RunUntilText(string text, float maxSeconds = 120f)
	{
		// The screen is checked before each 1-second step, so nothing runs if the text is already
		// there. After maxSeconds steps, AssertScreen fails with a dump of the screen.
		for (float t = 0; t < maxSeconds && !Runner.Screen().Contains(text); t += 1f) {
			Runner.Run(1f);
		}
		AssertScreen(text);
	}

	/// <summary>Town gate → beginner list → the dungeon's dialog → quest mode.</summary>
	internal static void EnterBeginnerDungeon(string name)
	{
		GameHarness.Tap(Label(TextManager.KEY.MENU_TOWN_GATE));
		GameHarness.Tap(Label(TextManager.KEY.MENU_BEGINNER_DUNGEON));
		GameHarness.Tap(name);
		GameHarness.Tap(Label(TextManager.KEY.LABEL_QUEST_MODE));
		InScene(Define.SCENE_QUEST_BATTLE);
	}

	[Fact]
	public void ChooseDungeon()
	{
		StartInTown(5);
		Release(2);
		GameHarness.Tap(Label(TextManager.KEY.MENU_TOWN_GATE));
		GameHarness.Tap(Label(TextManager.KEY.MENU_BEGINNER_DUNGEON));
		GameHarness.RunUntilScene(Define.SCENE_MENU_TOWN_GATE_BEGINNER_DUNGEON_SELECT);

		// 開放済みのみ、古い順 → ソートで新しい順
		Assert.Equal(new[] { "1.", "2." }, Labels().Where(l => l.Contains(". ")).Select(s => s.Substring(0, 2)));
		GameHarness.Tap("SortButton");
		// The sort tap turns DungeonListSortFlg off and reverses the list.
		Assert.False(UserData.DungeonListSortFlg);
		Assert.Equal(new[] { "2.", "1." }, Labels().Where(l => l.Contains(". ")).Select(s => s.Substring(0, 2)));

		// ダンジョンのダイアログ: 階数・休憩数・説明、自動売却の切り替え
		GameHarness.Tap("1. ");
		string screen = Runner.Screen();
		// Dungeon 1 shows 3 floors and 1 rest.
		Assert.Contains(Label(TextManager.KEY.LABEL_FLOOR_NUM) + "3", screen);
		Assert.Contains(Label(TextManager.KEY.LABEL_RESTABLE_NUM) + "1", screen);
		GameHarness.Tap(Label(TextManager.KEY.LABEL_AUTO_SELLING));
		// One tap sets auto-selling to rank 1, and the button label changes to say so.
		Assert.Equal(1, UserData.AutoSellingRank);
		Assert.Contains(Label(TextManager.KEY.LABEL_AUTO_SELLING) + Label(TextManager.KEY.LABEL_UNDER_RANK_1), Labels());

		GameHarness.Tap(Label(TextManager.KEY.LABEL_QUEST_MODE));
		InScene(Define.SCENE_QUEST_BATTLE);
		Assert.Equal(1, QuestBattleController.sSelectedDungeonId);
		AssertScreen("Floor 1/3");
	}

	[Fact]
	public void DungeonRefusalsAndWarnings()
	{
		// 出撃メンバーなし → 断られる
		StartInTown(0);
		// Position 0 means nobody is deployed, so quest mode is refused and the select scene
		// stays.
		AddMember("Bench", 5, 0);
		GameHarness.Tap(Label(TextManager.KEY.MENU_TOWN_GATE));
		GameHarness.Tap(Label(TextManager.KEY.MENU_BEGINNER_DUNGEON));
		GameHarness.Tap("1. ");
		GameHarness.Tap(Label(TextManager.KEY.LABEL_QUEST_MODE));
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_CANNOT_GO_TO_STAGE));
		Assert.Equal(Define.SCENE_MENU_TOWN_GATE_BEGINNER_DUNGEON_SELECT, Runner.CurrentSceneName);

		// 5 人未満 → 確認してから出発
		var bench = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(1);
		// Moving the bench member to position 1 gives a party of one, so the next try asks to
		// confirm instead.
		bench.positionId = 1;
		MyDatabase.Instance.GetPartyCaptureTable().Update(bench);
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		GameHarness.Tap(Label(TextManager.KEY.LABEL_QUEST_MODE));
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_CONFIRM_PARTY_MEMBER_NUM));
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		InScene(Define.SCENE_QUEST_BATTLE);

		// 死んだメンバーがいると町の門で断られる
		StartInTown(1);
		AddMember("Dead", 5, 2, dead: true);
		GameHarness.Tap(Label(TextManager.KEY.MENU_TOWN_GATE));
		GameHarness.Tap(Label(TextManager.KEY.MENU_BEGINNER_DUNGEON));
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_CANNOT_GO_TO_STAGE_BECAUSE_DEAD));
		Assert.Equal(Define.SCENE_MENU_TOWN_GATE, Runner.CurrentSceneName);

		// 日本語: 101 未クリアで平均レベル 4 未満なら中級の前に警告、レベルが足りれば警告なし
		StartInTown(2, level: 3, language: UnityEngine.SystemLanguage.Japanese);
		GameHarness.Tap(Label(TextManager.KEY.MENU_TOWN_GATE));
		// TapExact needs the whole label to match, not part of it.
		TapExact(Label(TextManager.KEY.MENU_NORMAL_DUNGEON));
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_7));
		GameHarness.Tap(Label(TextManager.KEY.LABEL_PROCEED));
		GameHarness.RunUntilScene(Define.SCENE_MENU_TOWN_GATE_NORMAL_DUNGEON_SELECT);
		StartInTown(2, level: 4, language: UnityEngine.SystemLanguage.Japanese);
		GameHarness.Tap(Label(TextManager.KEY.MENU_TOWN_GATE));
		TapExact(Label(TextManager.KEY.MENU_NORMAL_DUNGEON));
		GameHarness.RunUntilScene(Define.SCENE_MENU_TOWN_GATE_NORMAL_DUNGEON_SELECT);
	}

	[Fact]
	public void QuestBattleClearsDungeon()
	{
		StartInTown(5);
		long gold = UserData.GetHaveGold();
		EnterBeginnerDungeon("1. ");
		AssertScreen("Floor 1/3");
		// No item message shows before any floor is won.
		Assert.DoesNotContain(Label(TextManager.KEY.LABEL_ITEM_GET), Runner.Screen());

		// 自動で進み、ボス階を倒すと宝の一覧
		RunUntilText(Label(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
		AssertScreen("Floor 3/3");
		var capture = MyDatabase.Instance.GetDungeonCaptureTable();
		Assert.Equal(1, capture.SelectFromPrimaryKey(1).clearNum);
		Assert.True(capture.SelectFromPrimaryKey(2).releaseFlg);
		Assert.True(MyDatabase.Instance.GetEnemyCaptureTable().SelectFromPrimaryKey(11).releaseLevel >= 0);
		Assert.True(UserData.GetHaveExp() > 0);
		Assert.NotEmpty(MyDatabase.Instance.GetItemCaptureTable().SelectAll());
		// The clear pays exactly 100 gold.
		Assert.Equal(gold + 100, UserData.GetHaveGold());

		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		// The first-clear bonus dialog follows the treasure list.
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_GET_FIRST_CLEAR_BONUS));
		GameHarness.Tap(Label(TextManager.KEY.LABEL_OK));
		// 一覧へ戻ると次のダンジョンが並ぶ
		GameHarness.RunUntilScene(Define.SCENE_MENU_TOWN_GATE_BEGINNER_DUNGEON_SELECT);
		Assert.Contains(Labels(), l => l.StartsWith("2. "));
		// The flag returns to 0 once the quest is over.
		Assert.Equal(0, UserData.BattleNowFlg);
	}

	[Fact]
	public void RestCampThenBackToBattle()
	{
		StartInTown(5);
		EnterBeginnerDungeon("1. ");
		GameHarness.Tap(Label(TextManager.KEY.LABEL_REST));
		InScene(Define.SCENE_QUEST_BATTLE_REST);
		// The quest flag stays set while the rest scene is open, which lets a restart return
		// there.
		Assert.Equal(BattleUtil.BATTLE_NOW_FLG_QUEST, UserData.BattleNowFlg);

		// 全員のイベントのあと襲撃判定、ログボードに記録され「次へ」
		RunUntilText(Label(TextManager.KEY.LABEL_NEXT), 60f);
		string screen = Runner.Screen();
		for (int i = 1; i <= 5; i++) {
			Assert.Contains("Member" + i + "：", screen);
		}
		// The rest screen already reads floor 2.
		Assert.Contains("Floor 2/3", screen);
		Assert.Contains("Rests 0/1", screen);

		GameHarness.Tap(Label(TextManager.KEY.LABEL_NEXT));
		InScene(Define.SCENE_QUEST_BATTLE);
		AssertScreen("Floor 2/3");
		AssertScreen("Rests 0/1");
		// Back in battle the flag returns to 0.
		Assert.Equal(0, UserData.BattleNowFlg);
		RunUntilText(Label(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
	}

	[Fact]
	public void ResumeBattleAndRest()
	{
		// 戦闘中にアプリが止まり、起動し直すとその戦闘に戻る
		string dir = StartInTown(5);
		EnterBeginnerDungeon("1. ");
		RunUntilText("Floor 2/3");
		Runner.Pause();
		// Mid-battle the flag is BATTLE_NOW_FLG_SOUL_CATCH, and all five party members have saved
		// status rows.
		Assert.Equal(BattleUtil.BATTLE_NOW_FLG_SOUL_CATCH, UserData.BattleNowFlg);
		long exp = UserData.BattleGetExp;
		Assert.True(exp > 0);
		Assert.Equal(5, MyDatabase.Instance.GetBattleStatusCaptureTable().SelectAll().Count(d => d.side == 0));

		// Starting again on the same save reopens the battle instead of the town.
		GameHarness.StartGame(dir);
		InScene(Define.SCENE_QUEST_BATTLE);
		AssertScreen("Floor 2/3");
		Assert.Equal(0, UserData.BattleNowFlg);
		RunUntilText(Label(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));

		// 休憩中に止まって起動し直すと休憩に戻り、次へで戦闘へ
		dir = StartInTown(5);
		EnterBeginnerDungeon("1. ");
		GameHarness.Tap(Label(TextManager.KEY.LABEL_REST));
		InScene(Define.SCENE_QUEST_BATTLE_REST);
		Runner.Pause();
		GameHarness.StartGame(dir);
		// A restart during the rest reopens the rest scene.
		InScene(Define.SCENE_QUEST_BATTLE_REST);
		RunUntilText(Label(TextManager.KEY.LABEL_NEXT), 60f);
		GameHarness.Tap(Label(TextManager.KEY.LABEL_NEXT));
		InScene(Define.SCENE_QUEST_BATTLE);
		AssertScreen("Floor 2/3");
		AssertScreen("Rests 0/1");
	}

	[Fact]
	public void SpecialDungeonReleasedForGold()
	{
		StartInTown(5);
		UnityEngine.SceneManagement.SceneManager.LoadScene("MenuTownGateSpecialDungeonSelect");
		GameHarness.RunUntilScene("MenuTownGateSpecialDungeonSelect");
		// The price comes from special dungeon 301, the "1. " entry in this list.
		int price = MyDatabase.Instance.GetDungeonSpecialMasterTable().SelectFromPrimaryKey(301).value;

		// ゴールドが足りない → ショップへ誘う
		UserData.SetGold(price - 1);
		GameHarness.Tap("1. ");
		AssertScreen(Label(TextManager.KEY.LABEL_NEED_SC_WITH_COLON) + price);
		GameHarness.Tap(Label(TextManager.KEY.LABEL_RELEASE_POWER));
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_SC));
		Assert.False(MyDatabase.Instance.GetDungeonCaptureTable().SelectFromPrimaryKey(301).releaseFlg);
		// TapLast closes the top dialog. The release button is then gone, so no release dialog
		// remains open.
		TapLast(Label(TextManager.KEY.LABEL_CANCEL));
		Assert.DoesNotContain(Label(TextManager.KEY.LABEL_RELEASE_POWER), Labels());

		// 足りる → 開放してゴールドを払う、次からは出発できる
		UserData.SetGold(price + 10);
		GameHarness.Tap("1. ");
		GameHarness.Tap(Label(TextManager.KEY.LABEL_RELEASE_POWER));
		AssertScreen(Label(TextManager.KEY.DIALOG_MESSAGE_CONFIRM_RELEASE_STAGE));
		Assert.True(MyDatabase.Instance.GetDungeonCaptureTable().SelectFromPrimaryKey(301).releaseFlg);
		// price + 10 − price leaves 10.
		Assert.Equal(10, UserData.GetHaveGold());
		TapLast(Label(TextManager.KEY.LABEL_OK));
		GameHarness.Tap("1. ");
		// Once released, the dungeon's dialog offers quest mode.
		Assert.Contains(Label(TextManager.KEY.LABEL_QUEST_MODE), Labels());
	}
}

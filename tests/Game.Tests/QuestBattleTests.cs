/*
 * Plays quest battles through the game harness to check four behaviours: a resumed battle with the
 * whole party down, how the speed and pause buttons set Unity's time scale, how an in-battle
 * status panel swaps a member's skill for that battle only, and what a rest's door event can lead
 * to. Each test starts a fresh player and edits master or capture tables directly to force its
 * case. It then drives taps and simulated time, and reads the screen text and the database back.
 * It shares AddMember, EnterBeginnerDungeon and RunUntilText with QuestTests, so every member here
 * is a warrior starting with skills "1.1.1".
 */
using MyLib;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

/// <summary>The quest battle's loss, speed, in-battle status panels and the rest's door event.</summary>
public class QuestBattleTests
{
	/// <summary>A player past the opening with the given party deployed, in the town's main menu.</summary>
	static string StartInTown(int members, int level = 30)
	{
		// The returned save directory lets a test restart the game on the same save with
		// GameHarness.StartGame.
		string dir = GameHarness.StartPastOpening();
		for (int i = 1; i <= members; i++) {
			// Member i is deployed at position i, so positions 1 to members are filled in order.
			QuestTests.AddMember("Member" + i, level, i);
		}
		return dir;
	}

	static void InScene(string scene)
	{
		// The two extra frames let the scene's Start run before anything is tapped or read.
		GameHarness.RunUntilScene(scene);
		Runner.RunFrame();
		Runner.RunFrame();
	}

	[Fact]
	public void LossHalvesTreasureExpAndLosesItems()
	{
		string dir = StartInTown(5);
		var dungeons = MyDatabase.Instance.GetDungeonMasterTable();
		var dungeon = dungeons.SelectFromPrimaryKey(1);
		// Rate 100 makes the won floor drop an item, which the NotEmpty check before the loss
		// needs.
		dungeon.dropItemRate = 100;
		dungeons.Update(dungeon);
		QuestTests.EnterBeginnerDungeon("1. ");
		QuestTests.RunUntilText("Floor 2/3");
		// Pausing here leaves the floor-2 battle state in the capture tables, as a stopped app
		// would, for StartGame to resume from.
		Runner.Pause();
		// 2 階の途中で中断、全員倒れた状態で再開すると全滅: 宝の EXP は半分、アイテムは失う
		int exp = UserData.BattleGetExp;
		long haveExp = UserData.GetHaveExp();
		Assert.True(exp > 1);
		Assert.NotEmpty(UserData.BattleGetItemIds);
		var statuses = MyDatabase.Instance.GetBattleStatusCaptureTable();
		// Only side 0 rows are zeroed, and they are the party's, so on resume the whole party is
		// down and the battle is lost at once.
		foreach (var status in statuses.SelectAll().Where(d => d.side == 0)) {
			status.realHp = 0;
			statuses.Update(status);
		}
		GameHarness.StartGame(dir);
		InScene(Define.SCENE_QUEST_BATTLE);
		QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
		// Integer halving: with exp 7, only 3 is added to the exp held before the loss.
		Assert.Equal(haveExp + exp / 2, UserData.GetHaveExp());
		Assert.Empty(MyDatabase.Instance.GetItemCaptureTable().SelectAll());
		Assert.Equal(1, MyDatabase.Instance.GetDungeonCaptureTable().SelectFromPrimaryKey(1).failedNum);
	}

	[Fact]
	public void SpeedButtonAndSpeedBooster()
	{
		// 速度ボタン: 等倍 → 2 倍 → 4 倍、一時停止は 0 から元の速さへ、終わると速さを覚える
		StartInTown(5);
		QuestTests.EnterBeginnerDungeon("1. ");
		Assert.Equal(1f, UnityEngine.Time.timeScale);
		GameHarness.Tap("SpeedButton");
		Assert.Equal(2f, UnityEngine.Time.timeScale);
		GameHarness.Tap("SpeedButton");
		Assert.Equal(4f, UnityEngine.Time.timeScale);
		GameHarness.Tap("PauseButton");
		Assert.Equal(0f, UnityEngine.Time.timeScale);
		GameHarness.Tap("PauseButton");
		// Unpausing restores the speed from before the pause, 4, not 1.
		Assert.Equal(4f, UnityEngine.Time.timeScale);
		QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
		// The last speed is saved in UserData.BattleSpeed, and the next battle starts from it.
		Assert.Equal(ANIMATION_SPEED.IMMEDIATELY, UserData.BattleSpeed);
		// The first OK closes the treasure list and the second closes the first-clear bonus
		// dialog.
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_OK));
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_OK));
		GameHarness.RunUntilScene(Define.SCENE_MENU_TOWN_GATE_BEGINNER_DUNGEON_SELECT);

		// 魔法の木槌を出撃メンバーが装備していると 1.5 倍
		var items = MyDatabase.Instance.GetItemCaptureTable();
		// Adds the speed booster as the next item row, equipped through equipmentId and
		// equipmentPartsId 1.
		items.Update(new ItemCaptureData { id = items.SelectAll().Count + 1, itemId = Define.DB_SPECIAL_ITEM_ID_SPEED_BOOSTER, level = 1, num = 1, equipmentId = 1, equipmentPartsId = 1 });
		GameHarness.Tap("1. ");
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_QUEST_MODE));
		InScene(Define.SCENE_QUEST_BATTLE);
		// The remembered 4 times 1.5 gives 6. One tap wraps the button back to 1, so 1 times 1.5
		// gives 1.5.
		Assert.Equal(6f, UnityEngine.Time.timeScale);
		GameHarness.Tap("SpeedButton");
		Assert.Equal(1.5f, UnityEngine.Time.timeScale);
	}

	[Fact]
	public void StatusPanelChangesSkillSet()
	{
		StartInTown(5);
		// 戦士が 2 つめのスキルを覚えている
		var learnables = MyDatabase.Instance.GetSkillLearnableJobCaptureTable();
		// Row 2 with level 1 lets the warrior choose a second skill, listed below as "Power
		// Strike".
		learnables.Update(new SkillLearnableJobCaptureData { id = 2, level = 1 });
		QuestTests.EnterBeginnerDungeon("1. ");

		// 戦闘中にメンバーのパネルを開くと止まり、スキル変更でスキル 1 を入れ替える
		GameHarness.Tap("Member1");
		Assert.Equal(0f, UnityEngine.Time.timeScale);
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_SKILL_CHANGE));
		GameHarness.Tap("Power Strike");
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_DECIDE));
		Assert.Contains("Power Strike Lv1", Runner.Screen());
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_RETURN));
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_RETURN));
		// The two returns close the skill list and then the panel.
		Assert.DoesNotContain(TextManager.Get(TextManager.KEY.LABEL_SKILL_CHANGE), Runner.Screen());

		// 一時停止を解くと続き、次の階からはこの戦闘の中だけ新しいスキルを使う
		GameHarness.Tap("PauseButton");
		// No speed tap came before, so unpausing from the panel gives 1.
		Assert.Equal(1f, UnityEngine.Time.timeScale);
		QuestTests.RunUntilText("Floor 2/3");
		Runner.Pause();
		var saved = MyDatabase.Instance.GetBattleStatusCaptureTable().SelectAll().Single(d => d.side == 0 && d.id == 1);
		// Only the battle's saved row takes the new skill id in the first slot. The party row
		// keeps "1.1.1", so the change ends with this battle.
		Assert.Equal("5.1.1", saved.activeSkillIds);
		Assert.Equal("1.1.1", MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(1).activeSkillIds);
	}

	/// <summary>Hears a rest event as the rest controller does, writing its log onto the controller's log board.</summary>
	class RestEventLog : QuestRestEventListener
	{
		/// <summary>
		/// Rest must be set before the event starts, because GetBackground and OnPutLog forward to
		/// it.
		/// </summary>
		public QuestBattleRestController Rest;
		public List<string> Logs = new List<string>();
		/// <summary>
		/// Items counts OnAddItem calls. Finished set by OnFinishEvent ends the frame loop in the
		/// test.
		/// </summary>
		public int Items;
		public bool Finished;

		public UnityEngine.GameObject GetBackground() { return Rest.GetBackground(); }
		public void OnAddExp(int exp) { }
		public void OnAddItem(int itemId, int level) { Items++; }
		public void OnFinishEvent(RestInfo info) { Finished = true; }
		public void OnPutLog(string text) { Logs.Add(text); Rest.OnPutLog(text); }
		public void OnRaidRiskUp() { }
	}

	[Fact]
	public void RestFindDoorWithTraps()
	{
		// 通常ダンジョン 101 で休憩に入り、キャンプの各イベントと襲撃判定が終わるまで
		StartInTown(5);
		// Setting the static dungeon id and loading the scene skips the town gate lists, as the
		// dungeon list itself does.
		QuestBattleController.sSelectedDungeonId = 101;
		LoadSceneManager.LoadScene(Define.SCENE_QUEST_BATTLE);
		InScene(Define.SCENE_QUEST_BATTLE);
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_REST));
		InScene(Define.SCENE_QUEST_BATTLE_REST);
		// Runs up to 120 simulated seconds, one at a time, until the Next control appears.
		for (int t = 0; t < 120 && !Runner.Controls().Any(c => c.Label == TextManager.Get(TextManager.KEY.LABEL_NEXT)); t++) {
			Runner.Run(1f);
			var buttons = Runner.Controls().Where(c => c.Kind == "Button").ToList();
			// The newline-bounded title matches only when the select-command title is a line of
			// its own. Only then is the last button tapped.
			if (buttons.Count > 0 && Runner.Screen().Contains("\n" + TextManager.Get(TextManager.KEY.DIALOG_TITLE_SELECT_COMMAND) + "\n")) {
				Runner.Tap(buttons[^1].Number);	// 各イベントのコマンドは最後の項目 (やめておく)
			}
		}
		QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.LABEL_NEXT), 1f);

		// 鍵壊し (スキル 1134) を持つ者が扉を見つける: 休憩の管理が起こすのと同じく呼び、罠にかかるまで繰り返す
		var rest = UnityEngine.Object.FindObjectOfType<QuestBattleRestController>();
		var member = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(1);
		// maxHp comes from member 1's default status, so each try starts at full HP.
		int maxHp = StatusUtil.GetDefaultStatusOnlyHp(member).hp;
		string caught = TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_16);
		string avoided = TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_15);
		string treasureRoom = TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_28);
		bool sawTrap = false, sawAvoid = false, sawRoom = false;
		// Outcomes are random, so up to 300 tries are made, stopping once a trap, an avoided trap
		// and a treasure room have each been seen.
		for (int n = 0; n < 300 && !(sawTrap && sawAvoid && sawRoom); n++) {
			// A fresh capture each try keeps earlier damage or states from carrying over.
			var capture = new BattleStatusCaptureData { id = 1, side = 0, orgPositionId = 1, realPositionId = 1, realHp = maxHp, activeSkillIds = "1.1.1", activeSkillLevels = "1.1.1" };
			var info = new RestInfo(capture, maxHp);
			var log = new RestEventLog { Rest = rest };
			var door = new QuestRestEventFindDoor(101, 0, 0, 0, 1, 0);
			door.SetEventListner(log);
			door.StartCoroutine(rest, info);
			// Each event gets up to 600 frames. Whenever the last log line holds message 25, list
			// item 5 is tapped in answer.
			for (int f = 0; f < 600 && !log.Finished; f++) {
				Runner.RunFrame();
				if (log.Logs.Count > 0 && log.Logs[^1].Contains(TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_25))) {
					Runner.TapText(TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_5));
				}
			}
			Assert.True(log.Finished, string.Join("\n", log.Logs) + "\n" + Runner.Screen());
			// 罠にかかると HP が 20/40% 減るか状態異常、避ければ無傷、宝部屋なら 3 個以上
			var after = info.GetDataAfterEvent();
			bool isCaught = log.Logs.Any(l => l.EndsWith(caught));
			if (!isCaught) {
				Assert.Equal(maxHp, after.realHp);
				Assert.Empty(after.realBuffAddStateIds);
			}
			else if (log.Logs.Any(l => l.Contains(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_4)))) {
				// The HP loss is 20% or 40%, using integer division. With maxHp 250 this gives 200
				// or 150.
				Assert.Contains(after.realHp, new[] { maxHp * 80 / 100, maxHp * 60 / 100 });
			}
			else {
				Assert.NotEmpty(after.realBuffAddStateIds);
			}
			bool isRoom = log.Logs.Any(l => l.EndsWith(treasureRoom));
			// Items come only from the treasure room, at least three. Any other outcome gives
			// none.
			Assert.True(isRoom ? log.Items >= 3 : log.Items == 0);
			sawTrap |= isCaught;
			sawAvoid |= log.Logs.Any(l => l.EndsWith(avoided));
			sawRoom |= isRoom;
		}
		Assert.True(sawTrap && sawAvoid && sawRoom);
		// The last try's trap message stays on the controller's log board, because OnPutLog
		// forwards every line to it.
		Assert.Contains(caught, Runner.Screen());
	}
}

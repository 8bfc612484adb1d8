using System.Reflection;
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
		string dir = GameHarness.NewFolder();
		Runner.PersistentDataPath = dir;
		UserData.OpeningFlg = false;
		UserData.Save();
		GameHarness.StartGame(dir);
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN);
		for (int i = 1; i <= members; i++) {
			QuestTests.AddMember("Member" + i, level, i);
		}
		return dir;
	}

	static void InScene(string scene)
	{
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
		dungeon.dropItemRate = 100;
		dungeons.Update(dungeon);
		QuestTests.EnterBeginnerDungeon("1. ");
		QuestTests.RunUntilText("Floor 2/3");
		Runner.Pause();
		// 中断した戦闘を弱らせて再開: 全滅する
		int exp = UserData.BattleGetExp;
		long haveExp = UserData.GetHaveExp();
		Assert.True(exp > 1);
		Assert.NotEmpty(UserData.BattleGetItemIds);
		var statuses = MyDatabase.Instance.GetBattleStatusCaptureTable();
		var party = MyDatabase.Instance.GetPartyCaptureTable();
		foreach (var status in statuses.SelectAll().Where(d => d.side == 0)) {
			status.realHp = 1;
			statuses.Update(status);
			var member = party.SelectFromPrimaryKey(status.id);
			member.level = 1;
			party.Update(member);
		}
		GameHarness.StartGame(dir);
		InScene(Define.SCENE_QUEST_BATTLE);
		QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
		QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.DIALOG_TITLE_DUNGEON_GAMEOVER));
		Console.Error.WriteLine(Runner.Screen());
		Assert.Equal(haveExp + exp / 2, UserData.GetHaveExp());
		Assert.Empty(MyDatabase.Instance.GetItemCaptureTable().SelectAll());
		Assert.Equal(1, MyDatabase.Instance.GetDungeonCaptureTable().SelectFromPrimaryKey(1).failedNum);
	}
}

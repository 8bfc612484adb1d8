using MyLib;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

public class TownTests
{
	/// <summary>A player past the opening, in the town's main menu.</summary>
	static void StartInTown()
	{
		string dir = GameHarness.NewFolder();
		Runner.PersistentDataPath = dir;
		UserData.OpeningFlg = false;
		UserData.Save();
		GameHarness.StartGame(dir);
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN);
	}

	static PartyCaptureData AddMember(string name, int level, int soulPoint = 9, bool dead = false, int raceId = Define.DB_RACE_ID_HUMAN, int jobId = Define.DB_JOB_ID_WARRIOR)
	{
		var table = MyDatabase.Instance.GetPartyCaptureTable();
		var data = new PartyCaptureData {
			id = table.SelectAll().Count + 1, name = name, sexId = Define.DB_SEX_ID_MALE, raceId = raceId, jobId = jobId,
			level = level, soulPoint = soulPoint, positionId = 0, deadFlg = dead, activeSkillIds = "1.1.1",
		};
		table.Update(data);
		return data;
	}

	[Fact]
	public void Scratch()
	{
		StartInTown();
		AddMember("Low", 10);
		AddMember("High", 60);
		GameHarness.Tap("Light Temple");
		GameHarness.Tap("Sacrifice");
		System.Console.Error.WriteLine(Runner.Screen());
	}
}

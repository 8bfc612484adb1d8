using MyLib;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

public class TakeoverTests
{
	static readonly System.Net.Http.HttpClient sHttp = new System.Net.Http.HttpClient();

	/// <summary>A player past the opening with one party member, registered in the Game Hall (so with a user id).</summary>
	static string RegisteredPlayer()
	{
		Runner.PersistentDataPath = GameHarness.NewFolder();
		UserData.OpeningFlg = false;
		UserData.Save();
		GameHarness.StartGame(Runner.PersistentDataPath);
		MyDatabase.Instance.GetPartyCaptureTable().Update(new PartyCaptureData { id = 1, name = "Ann", sexId = Define.DB_SEX_ID_MALE, raceId = Define.DB_RACE_ID_HUMAN, jobId = Define.DB_JOB_ID_WARRIOR, level = 3, soulPoint = 3, positionId = 1, activeSkillIds = "1.1.1" });
		GameHarness.Tap("Game Hall");
		// The last InputField is the one on the dialog drawn on top of the scene.
		Runner.Type(Runner.Controls().Last(c => c.Kind == "InputField").Number, "Ann");
		GameHarness.Tap("OK");
		// Send and Receive need this id, so registration must have produced one.
		Assert.False(string.IsNullOrEmpty(UserData.UserId));
		return UserData.UserId;
	}

	/// <summary>Settings → Transfer Data → OK: the save goes up and the user id is shown.</summary>
	static void Send(string uid)
	{
		GameHarness.Tap("SettingButton");
		GameHarness.Tap("Transfer Data");
		GameHarness.Tap("OK");
		// The second of running lets the upload finish before the screen is read.
		Runner.Run(1f);
		Assert.Contains(uid, Runner.Screen());
		Assert.True(UserData.IsDataTakeover);
	}

	/// <summary>The first start on a fresh data folder, stopped at the start-select list.</summary>
	static void StartAtTheStartSelect(string dir)
	{
		// The runner and the game statics are both reset, so the second device shares no state
		// with the first in memory. Only the data folder tells them apart.
		Runner.Reset();
		GameHarness.ResetGameStatics();
		Runner.PersistentDataPath = dir;
		SceneTable.Configure();
		Runner.Start("Title");
		Runner.Run(2f);
		Assert.Contains("New game", Runner.Screen());
	}

	/// <summary>Load moved data → the id in its three fields → OK.</summary>
	static void Receive(string uid)
	{
		GameHarness.Tap("Load moved data");
		// The id must have three dash-separated parts, one per field. With fewer parts, parts[i]
		// throws.
		string[] parts = uid.Split('-');
		var fields = Runner.Controls().Where(c => c.Kind == "InputField").ToList();
		for (int i = 0; i < 3; i++) {
			Runner.Type(fields[i].Number, parts[i]);
		}
		GameHarness.Tap("OK");
		Runner.Run(1f);
	}

	// Send from one device, receive on a fresh one: after the restart the party, items, gold and flags are there.
	[Fact]
	public void SaveSentFromOneDeviceArrivesOnAnother()
	{
		GameHarness.StartServer();
		string uid = RegisteredPlayer();
		StatusUtil.CheckAndAddItem(1201, 1, 3, Define.DB_OTHER_ITEM_KIND_FLG);
		UserData.AddGold(777);
		UserData.CharaMakeSceneAlreadyNoticeFlg = true;
		UserData.Save();
		Send(uid);
		// OK after a send quits the app, so the sending device is finished here.
		GameHarness.Tap("OK");
		Runner.Run(2f);
		Assert.True(Runner.QuitRequested);

		string other = GameHarness.NewFolder();
		StartAtTheStartSelect(other);
		Receive(uid);
		Assert.Contains("Please restart the app.", Runner.Screen());
		GameHarness.Tap("OK");
		Assert.True(Runner.QuitRequested);

		// This is the restart on the receiving folder. The asserts below read what arrived from
		// the save.
		GameHarness.StartGame(other);
		Assert.Equal("MenuMain", Runner.CurrentSceneName);
		Assert.Equal(uid, UserData.UserId);
		Assert.Equal(777, UserData.GetHaveGold());
		Assert.False(UserData.OpeningFlg);
		Assert.True(UserData.CharaMakeSceneAlreadyNoticeFlg);
		Assert.Equal("Ann", MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(1).name);
		Assert.Equal(3, MyDatabase.Instance.GetItemCaptureTable().GetCaptureItemNum(1201));
		Assert.Empty(Runner.Errors);
	}

	// A wrong id asks to retry; Retry opens the id dialog again, Cancel goes back to the list, and a new game still starts.
	[Fact]
	public void WrongIdAsksToRetry()
	{
		GameHarness.StartServer();
		StartAtTheStartSelect(GameHarness.NewFolder());
		// The wrong id keeps the three-part shape, so it reaches the server instead of failing in
		// Receive.
		Receive("ABCD-EFGH-JKM");
		Assert.Contains("Could not get the data. Try again?", Runner.Screen());
		GameHarness.Tap("Retry");
		Assert.Equal(3, Runner.Controls().Count(c => c.Kind == "InputField"));
		GameHarness.Tap("Cancel");
		GameHarness.Tap("New game");
		Assert.Equal("Prologue", Runner.CurrentSceneName);
		Assert.False(Runner.QuitRequested);
		Assert.Empty(Runner.Errors);
	}

	// Cancel after sending closes the takeover and the data stays here (the other device is refused);
	// once another device has taken the data, Cancel says so and the game quits.
	[Fact]
	public void CancelKeepsTheDataHereUnlessAlreadyTakenOver()
	{
		GameHarness.StartServer();
		string uid = RegisteredPlayer();
		string here = Runner.PersistentDataPath;
		Send(uid);
		GameHarness.Tap("Cancel");
		Runner.Run(1f);
		Assert.False(UserData.IsDataTakeover);
		Assert.False(Runner.QuitRequested);
		Assert.Equal("GlobalMenuSettings", Runner.CurrentSceneName);

		// After Cancel, the same id is refused on a fresh device.
		StartAtTheStartSelect(GameHarness.NewFolder());
		Receive(uid);
		Assert.Contains("Could not get the data. Try again?", Runner.Screen());

		GameHarness.StartGame(here);
		Send(uid);
		// another device takes the data meanwhile
		Assert.True(sHttp.GetByteArrayAsync(GameHarness.ServerPrefix + "takeover/data?uid=" + uid).Result.Length >= 250);
		GameHarness.Tap("Cancel");
		Runner.Run(2f);
		Assert.True(Runner.QuitRequested);
		Assert.Empty(Runner.Errors);
	}

	// A gift set on the server for the user id is granted at the next start (gold, EXP, medals, items as id.level.count), once.
	[Fact]
	public void GiftArrivesOnce()
	{
		var server = GameHarness.StartServer();
		string uid = sHttp.GetStringAsync(GameHarness.ServerPrefix + "user/id?name=Gil&pass=").Result;
		string dir = GameHarness.NewFolder();
		Runner.PersistentDataPath = dir;
		UserData.OpeningFlg = false;
		UserData.UserId = uid;
		UserData.Save();
		// Each item is id, level, count. For example, {1201, 1, 2} gives two of item 1201 at level
		// 1, which the first loop pass checks.
		server.AddGift(uid, 100, 500, 10, new[] { new long[] { 1201, 1, 2 }, new long[] { 1, 1, 1 } });

		// The totals are the same after the second start, so the gift was granted only once.
		for (int start = 0; start < 2; start++) {
			GameHarness.StartGame(dir);
			Assert.Equal("MenuMain", Runner.CurrentSceneName);
			Assert.Equal(100, UserData.GetHaveGold());
			Assert.Equal(500, UserData.GetHaveExp());
			Assert.Equal(10, UserData.HaveMedal);
			Assert.Equal(2, MyDatabase.Instance.GetItemCaptureTable().GetCaptureItemNum(1201));
			Assert.Equal(1, MyDatabase.Instance.GetItemCaptureTable().GetCaptureItemNum(1));
		}
		Assert.Empty(Runner.Errors);
	}
}

using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using MyLib;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

/// <summary>PvP in the game hall: upload a party, battle another player, report/share/help, reward medals.</summary>
public class PvpTests
{
	/// <summary>A server of its own for each test, so that a random opponent is one of the test's players.</summary>
	static GameServer.Server FreshServer()
	{
		// Stopping first drops the previous test's server and its players.
		GameHarness.StopServer();
		return GameHarness.StartServer();
	}

	static GameServer.ServerState State(GameServer.Server server)
	{
		return JsonSerializer.Deserialize<GameServer.ServerState>(File.ReadAllText(server.StateFile));
	}

	/// <summary>
	/// A new player past the opening with five deployed members (written as the pub makes them), registered in the
	/// game hall through its name dialog. Returns the data folder; the game stays in the hall.
	/// </summary>
	static string NewPlayer(string name, int level = 3)
	{
		string dir = GameHarness.StartPastOpening();
		for (int i = 1; i <= 5; i++) {
			// Member names are the first letter of the player's name plus the position, e.g. "B1"
			// to "B5" for Bob; name must not be empty.
			AddMember(name.Substring(0, 1) + i, level, i);
		}
		TapTop("Game Hall");
		// The name dialog's field lies over the scene's, so the last field is the dialog's.
		Runner.Type(Runner.Controls().Last(c => c.Kind == "InputField").Number, name);
		TapTop("OK");
		Runner.Run(1f);
		Assert.Equal(name, UserData.UserName);
		Assert.Contains("Your ID: " + UserData.PvId, Runner.Screen());
		return dir;
	}

	/// <summary>A character as MenuAdasPubCharaMakeController writes it, deployed as the tactics screen does.</summary>
	static PartyCaptureData AddMember(string name, int level, int positionId, int jobId = Define.DB_JOB_ID_WARRIOR)
	{
		var table = MyDatabase.Instance.GetPartyCaptureTable();
		// Ids follow the row count, so the first member added to an empty table gets id 1, the id
		// later tests select and change.
		var data = new PartyCaptureData {
			id = table.SelectAll().Count + 1, name = name, sexId = Define.DB_SEX_ID_MALE, raceId = Define.DB_RACE_ID_HUMAN,
			jobId = jobId, level = level, soulPoint = 3, positionId = positionId, deadFlg = false, activeSkillIds = "1.1.1",
		};
		table.Update(data);
		return data;
	}

	/// <summary>The game started again on a player's folder, back in the game hall.</summary>
	static void EnterHall(string dir)
	{
		GameHarness.StartGame(dir);
		GameHarness.RunUntilScene(Define.SCENE_MENU_MAIN);
		TapTop("Game Hall");
		Runner.Run(1f);
		Assert.Equal(Define.SCENE_MENU_GAME_HALL_USER_BATTLE, Runner.CurrentSceneName);
	}

	/// <summary>Upload button, confirm; returns the message the game ends on (its dialog closed).</summary>
	static string Upload()
	{
		TapTop("UploadButton");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_CONFIRM_DATA_UPLOAD);
		TapTop("OK");
		Runner.Run(1f);
		string screen = Runner.Screen();
		// The screen is read before this OK closes the result dialog.
		TapTop("OK");
		return screen;
	}

	static string Text(TextManager.KEY key)
	{
		// Line breaks are flattened to " / " so a multi-line text can be found in the one-line
		// screen dump.
		return TextManager.Get(key).Replace("\r", "").Replace("\n", " / ");
	}

	static void AssertShows(TextManager.KEY key)
	{
		Assert.Contains(Text(key), Runner.Screen());
	}

	/// <summary>Taps the top-most control labelled exactly so (a dialog's button over the scene's).</summary>
	static void TapTop(string label)
	{
		// Controls are listed bottom to top, so the last match is the top-most one.
		var control = Runner.Controls().LastOrDefault(c => c.Label == label);
		Assert.True(control != null, "no control '" + label + "' on screen:\n" + Runner.Screen());
		Runner.Tap(control.Number);
	}

	/// <summary>An item from the store, equipped in the right hand as the status screen's equipment change writes it.</summary>
	static ItemCaptureData Equip(PartyCaptureData member, int itemId, int level = 1, int partsId = 1)
	{
		var items = MyDatabase.Instance.GetItemCaptureTable();
		// Adds the item to the store, then picks a copy not yet equipped, so an already equipped
		// one is not moved.
		StatusUtil.CheckAndAddItem(itemId, level, 1, MyDatabase.Instance.GetItemMasterTable().SelectFromPrimaryKey(itemId).itemKindFlg);
		ItemCaptureData item = items.SelectFromItemIdAndLevelWhereNoEquip(itemId, level);
		item.equipmentId = member.id;
		item.equipmentPartsId = partsId;
		items.Update(item);
		return item;
	}

	static string ItemName(int itemId)
	{
		var db = MyDatabase.Instance;
		// Item master's nameId leads to a text master row, whose define is the text key.
		return TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(db.GetItemMasterTable().SelectFromPrimaryKey(itemId).nameId).define);
	}

	// The deployed party passes the check against the pristine data base and goes up with its version;
	// a party whose race row was altered in the player's data base is reported as surrender instead.
	[Fact]
	public void UploadSendsTheCheckedPartyOrReportsTheTamperedOne()
	{
		var server = FreshServer();
		string dir = NewPlayer("Alice");
		// A new player has uploaded nothing yet, so the version is 0.
		Assert.Equal(0, (int)UserData.SubmitPvDataVersion);

		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_COMPLETE), Upload());
		Assert.Equal(PvDataStruct.VERSION, (int)UserData.SubmitPvDataVersion);
		var me = State(server).Users.Single(u => u.Uid == UserData.UserId);
		Assert.Equal(PvDataStruct.VERSION, me.PvDataVersion);
		Assert.Equal(3, me.PvLevel);
		Assert.True(me.PvData.Length >= GameServer.Server.BLOB_MIN_LENGTH);
		Assert.False(me.Cheat);
		// the pristine copy was thrown away again
		Assert.False(Directory.Exists(Path.Combine(dir, "tmp", "trash")));

		// a cheater's edit of the data base file, read by the game's next start
		EditDatabase(dir, "UPDATE RaceMaster SET str = str + 50 WHERE id = " + Define.DB_RACE_ID_HUMAN);
		Upload();
		var state = State(server);
		// Single: the first upload passed, so this is the only surrender, and 3 is the race-row
		// reason.
		Assert.Equal(3, state.Surrenders.Single().Value);
		me = state.Users.Single(u => u.Uid == UserData.UserId);
		Assert.True(me.Cheat);
		// No uncheating record with the same PvP id is left behind.
		Assert.DoesNotContain(me.PvId, state.Users.Where(u => !u.Cheat).Select(u => u.PvId));
		AssertNoErrors();
	}

	// cheatCheck's reasons, each sent to the server as the surrender's reason.
	[Fact]
	public void CheatCheckReportsEachReason()
	{
		var server = FreshServer();
		string dir = NewPlayer("Carol");
		PartyCaptureData first = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(1);
		// Each tamper returns its undo, and every case is undone before the next so that only one
		// reason applies per upload.
		var cases = new (int reason, Func<Action> tamper)[] {
			(1, () => Member(m => m.level = 501)),
			(2, () => Member(m => m.raceId = 99)),
			(4, () => Member(m => m.jobId = 99)),
			(5, () => {
				EditDatabase(dir, "UPDATE JobMaster SET vit = vit + 7 WHERE id = " + Define.DB_JOB_ID_WARRIOR);
				return () => EditDatabase(dir, "UPDATE JobMaster SET vit = vit - 7 WHERE id = " + Define.DB_JOB_ID_WARRIOR);
			}),
			(7, () => Member(m => m.soulPoint = 10)),
			(8, () => Member(m => m.positionId = 10)),
			(11, () => Unequip(Equip(first, 1, 1, 4))),
			(12, () => {
				ItemCaptureData item = Equip(first, 1);
				EditDatabase(dir, "UPDATE ItemSpecMaster SET str = str + 9 WHERE id = 1 AND level = 1");
				return () => { Unequip(item)(); EditDatabase(dir, "UPDATE ItemSpecMaster SET str = str - 9 WHERE id = 1 AND level = 1"); };
			}),
			(13, () => {
				ItemCaptureData item = Equip(first, 1);
				item.enchantIds = "1.0.0";
				// Enchant level 9999 on the first enchant slot.
				item.enchantLevels = "9999.0.0";
				MyDatabase.Instance.GetItemCaptureTable().Update(item);
				return Unequip(item);
			}),
			(14, () => Member(m => m.activeSkillIds = "9999.1.1")),
			(102, () => {
				// Two members with the Eliza job.
				Action one = Member(m => m.jobId = Define.DB_JOB_ID_ELIZA, 1);
				Action two = Member(m => m.jobId = Define.DB_JOB_ID_ELIZA, 2);
				return () => { one(); two(); };
			}),
			(101, () => {
				// A sixth deployed member.
				PartyCaptureData sixth = AddMember("C6", 3, 6);
				// The sixth member is undeployed with position 0 rather than removed, so its row
				// stays.
				return () => { sixth.positionId = 0; MyDatabase.Instance.GetPartyCaptureTable().Update(sixth); };
			}),
		};
		foreach (var c in cases) {
			Action undo = c.tamper();
			Upload();
			// Each upload adds one surrender; the last is this case's.
			Assert.Equal(c.reason, (int)State(server).Surrenders.Last().Value);
			undo();
		}
		// One surrender per case, none merged or lost.
		Assert.Equal(cases.Length, State(server).Surrenders.Count);
		// put right again, the party goes up
		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_COMPLETE), Upload());
		// A clean upload adds no surrender.
		Assert.Equal(cases.Length, State(server).Surrenders.Count);
		// Carol is the server's only user, and the clean upload clears her cheat flag.
		Assert.False(State(server).Users.Single().Cheat);
		AssertNoErrors();
	}

	// A random battle: the opponent's party from its data, played without losing characters, the result sent
	// and the rating change shown; the result list shows the opponent's equipment, shares, and fights again.
	[Fact]
	public void RandomBattleAgainstAnotherPlayer()
	{
		var server = FreshServer();
		NewPlayer("Bob");
		// Bob's first member carries item 1, which the result list's equipment view must show.
		Equip(MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(1), 1);
		Upload();
		string bobPvId = UserData.PvId;
		// The second player on this server, so its random opponent can only be Bob.
		NewPlayer("Alice");
		Upload();

		TapTop(Text(TextManager.KEY.LABEL_RANDOM_BATTLE));
		GameHarness.RunUntilScene(Define.SCENE_PV_BATTLE);
		Assert.Contains("vs Bob", Runner.Screen());
		// The newest opponent is first in the history.
		PvHistory seen = PvHistoryManager.Load()[0];
		Assert.Equal(("Bob", bobPvId), (seen.name, seen.pvid));
		RunBattleToResult();
		var battle = State(server).Battles.Single();
		Assert.Equal(UserData.UserId, battle.Uid);
		// Formats the change as the result screen does: 12 gives "+12", 0 gives "±0", -8 gives
		// "-8".
		string delta = battle.Delta > 0 ? "+" + battle.Delta : (battle.Delta == 0 ? "±0" : battle.Delta.ToString());
		Assert.Contains(Text(TextManager.KEY.LABEL_RESULT_POINT) + delta, Runner.Screen());
		// nobody is lost, whatever happened in the battle
		var party = MyDatabase.Instance.GetPartyCaptureTable().SelectAll();
		Assert.Equal(5, party.Count);
		Assert.All(party, m => Assert.False(m.deadFlg));

		TapTop(Text(TextManager.KEY.DIALOG_LISTITEM_PV_BATTLE_1));
		Assert.Contains("B1", Runner.Screen());
		TapTop(Text(TextManager.KEY.LABEL_EQUIPMENT));
		Assert.Contains(ItemName(1), Runner.Screen());
		TapTop(Text(TextManager.KEY.LABEL_CLOSE));
		if (battle.Result != 3) {
			Runner.Recorded.Clear();
			TapTop(Text(TextManager.KEY.LABEL_SHARE));
			// TweetCanvasController waits for the screenshot file and a short while of clock time (DateTime.Now)
			for (int i = 0; i < 30 && !Runner.Recorded.Any(r => r.StartsWith("Share ")); i++) {
				System.Threading.Thread.Sleep(100);
				Runner.RunFrame();
			}
			Assert.Contains(Runner.Recorded, r => r.StartsWith("Share " + TextManager.Get(TextManager.KEY.APP_NAME)));
		}
		TapTop(Text(TextManager.KEY.DIALOG_LISTITEM_PV_BATTLE_2));
		// The rematch has left the result list.
		Assert.DoesNotContain(Text(TextManager.KEY.LABEL_RESULT_POINT), Runner.Screen());
		Assert.Contains("vs Bob", Runner.Screen());
		RunBattleToResult();
		// The rematch sends its result too.
		Assert.Equal(2, State(server).Battles.Count);
		TapTop(Text(TextManager.KEY.LABEL_RETURN));
		GameHarness.RunUntilScene(Define.SCENE_MENU_GAME_HALL_USER_BATTLE);
		AssertNoErrors();
	}

	// A battle by PvP id, from the ranking and from the history of opponents; none of them sends a result.
	[Fact]
	public void BattleByIdFromTheRankingAndFromTheHistory()
	{
		var server = FreshServer();
		NewPlayer("Bob");
		Upload();
		string bobPvId = UserData.PvId;
		string alice = NewPlayer("Alice");
		Upload();

		Runner.Type(Runner.Controls().First(c => c.Label == "IdInputField").Number, bobPvId);
		TapTop(Text(TextManager.KEY.LABEL_ID_BATTLE));
		GameHarness.RunUntilScene(Define.SCENE_PV_BATTLE);
		Assert.Contains("vs Bob", Runner.Screen());
		RunBattleToResult();
		// A battle by ID shows no rating change and sends no result.
		Assert.Contains(Text(TextManager.KEY.LABEL_RESULT_POINT) + "±0", Runner.Screen());
		Assert.Empty(State(server).Battles);
		TapTop(Text(TextManager.KEY.LABEL_RETURN));
		GameHarness.RunUntilScene(Define.SCENE_MENU_GAME_HALL_USER_BATTLE);

		// Ranking entries are labelled "<rank>. <name>".
		Runner.Tap(Runner.Controls().First(c => c.Label.EndsWith(". Bob")).Number);
		TapTop(Text(TextManager.KEY.LABEL_BATTLE_START));
		GameHarness.RunUntilScene(Define.SCENE_PV_BATTLE);
		Assert.Contains("vs Bob", Runner.Screen());

		// Restarting on Alice's folder leaves the battle; the history must survive the restart.
		EnterHall(alice);
		TapTop(Text(TextManager.KEY.LABEL_ID_INPUT_HISTORY));
		// History entries are labelled name, colon, PvP id.
		Runner.Tap(Runner.Controls().Last(c => c.Label == "Bob" + Define.COLON + bobPvId).Number);
		TapTop(Text(TextManager.KEY.LABEL_BATTLE_START));
		GameHarness.RunUntilScene(Define.SCENE_PV_BATTLE);
		Assert.Contains("vs Bob", Runner.Screen());
		Assert.Empty(State(server).Battles);
		AssertNoErrors();
	}

	// Report a player's name from the ranking, share one's PvP id, read the help.
	[Fact]
	public void ReportShareAndHelp()
	{
		var server = FreshServer();
		NewPlayer("Bob");
		Upload();
		string bobPvId = UserData.PvId;
		NewPlayer("Alice");
		Upload();

		Runner.Tap(Runner.Controls().First(c => c.Label.EndsWith(". Bob")).Number);
		TapTop(Text(TextManager.KEY.LABEL_REPORT_INAPPROPRIATE_NAME));
		Runner.Run(1f);
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_COMPLETE);
		TapTop("OK");
		var report = State(server).Reports.Single();
		Assert.Equal((UserData.UserId, bobPvId, 1L), (report.Uid, report.Target, report.Value));

		Runner.Recorded.Clear();
		TapTop("ShareButton");
		Assert.Contains(Runner.Recorded, r => r.StartsWith("Share " + TextManager.Get(TextManager.KEY.LABEL_PVP_APPEAL) + UserData.PvId));

		TapTop("HelpButton");
		AssertShows(TextManager.KEY.DIALOG_TITLE_USER_BATTLE_HELP);
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_USER_BATTLE_HELP);
		TapTop("OK");
		AssertNoErrors();
	}

	// A battle earns the medals of the player's rank tier, claimed once a day through the reward dialog, then spent in the medal shop.
	[Fact]
	public void RewardMedalsAreClaimedAndSpentInTheMedalShop()
	{
		var server = FreshServer();
		// Levels 1 against 99, so Alice's party wins, which the server records as result 2.
		NewPlayer("Bob", 1);
		Upload();
		string alice = NewPlayer("Alice", 99);
		Upload();

		TapTop(Text(TextManager.KEY.LABEL_RANDOM_BATTLE));
		GameHarness.RunUntilScene(Define.SCENE_PV_BATTLE);
		RunBattleToResult();
		Assert.Equal(2, State(server).Battles.Single().Result);
		TapTop(Text(TextManager.KEY.LABEL_RETURN));
		GameHarness.RunUntilScene(Define.SCENE_MENU_GAME_HALL_USER_BATTLE);

		TapTop(Text(TextManager.KEY.LABEL_REWARD));
		Runner.Run(1f);
		AssertShows(TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_1);
		// the winner ranks first: the first tier's medals, once a day
		Assert.Contains(Text(TextManager.KEY.LABEL_REWARD) + " " + GameServer.Server.REWARD_MEDALS[0], Runner.Screen());
		Assert.Equal(1000, (int)UserData.HaveMedal);
		TapTop(Text(TextManager.KEY.LABEL_CLOSE));
		TapTop(Text(TextManager.KEY.LABEL_REWARD));
		Runner.Run(1f);
		// A second claim the same day gives 0 and leaves the balance alone.
		Assert.Contains(Text(TextManager.KEY.LABEL_REWARD) + " 0", Runner.Screen());
		Assert.Equal(1000, (int)UserData.HaveMedal);
		TapTop(Text(TextManager.KEY.LABEL_CLOSE));

		TapTop(Text(TextManager.KEY.LABEL_MEDAL_SHOP));
		GameHarness.RunUntilScene(Define.SCENE_MENU_GAME_HALL_MEDAL_SHOP);
		GameHarness.Tap(ItemName(13));
		TapTop(Text(TextManager.KEY.LABEL_BUY));
		TapTop("OK");
		// Item 13 costs 200 medals here: 1000 before the purchase, 800 after.
		Assert.Equal(800, (int)UserData.HaveMedal);
		Assert.Single(MyDatabase.Instance.GetItemCaptureTable().SelectFromItemId(13));
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_CONFIRM_BUY_ITEM);
		TapTop("OK");
		AssertNoErrors();
	}

	// Gates: without uploaded data the player is asked to upload first, with data of an older version to upload
	// again; when a newer game has uploaded, the server's answer asks this one to update the app.
	[Fact]
	public void PlayersWithoutCurrentDataAreAskedToUploadAndOldGamesToUpdate()
	{
		var server = FreshServer();
		try {
			NewPlayer("Bob");
			Upload();
			string bobUid = UserData.UserId;
			NewPlayer("Carol");
			Runner.Type(Runner.Controls().First(c => c.Label == "IdInputField").Number, "12345678");
			foreach (string button in new[] { Text(TextManager.KEY.LABEL_RANDOM_BATTLE), Text(TextManager.KEY.LABEL_ID_BATTLE),
					Text(TextManager.KEY.LABEL_REWARD), "ShareButton", "1. Bob" }) {
				TapTop(button);
				AssertShows(TextManager.KEY.DIALOG_MESSAGE_PLEASE_UPLOAD_PVDATA);
				Assert.DoesNotContain(Text(TextManager.KEY.DIALOG_MESSAGE_EXIST_NEW_VERSION), Runner.Screen());
				TapTop("OK");
				Assert.Equal(Define.SCENE_MENU_GAME_HALL_USER_BATTLE, Runner.CurrentSceneName);
			}
			// One version behind the current one, so both the new-version and the upload messages
			// appear.
			UserData.SubmitPvDataVersion = PvDataStruct.VERSION - 1;
			TapTop(Text(TextManager.KEY.LABEL_RANDOM_BATTLE));
			AssertShows(TextManager.KEY.DIALOG_MESSAGE_EXIST_NEW_VERSION);
			AssertShows(TextManager.KEY.DIALOG_MESSAGE_PLEASE_UPLOAD_PVDATA);
			TapTop("OK");
			Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_COMPLETE), Upload());

			// Bob plays a newer game now and uploads its data version
			using (var http = new System.Net.Http.HttpClient())
			using (var form = new System.Net.Http.MultipartFormDataContent()) {
				form.Add(new System.Net.Http.StringContent(bobUid), "uid");
				// One above the game's own version, so this game is now the older one.
				form.Add(new System.Net.Http.StringContent((PvDataStruct.VERSION + 1).ToString()), "version");
				form.Add(new System.Net.Http.StringContent("3"), "level");
				// Bob's stored blob is sent again so that only the version differs from an
				// accepted upload.
				form.Add(new System.Net.Http.ByteArrayContent(State(server).Users.First(u => u.Uid == bobUid).PvData), "file", "pvdata");
				// Blocks until the server answers.
				Assert.True(http.PostAsync(GameHarness.ServerPrefix + "pv/upload", form).Result.IsSuccessStatusCode);
			}
			TapTop(Text(TextManager.KEY.LABEL_RANDOM_BATTLE));
			Runner.Run(1f);
			AssertShows(TextManager.KEY.DIALOG_MESSAGE_PLEASE_UPDATE_APP);
			TapTop("OK");
			Assert.Equal(Define.SCENE_MENU_GAME_HALL_USER_BATTLE, Runner.CurrentSceneName);
			AssertNoErrors();
		} finally {
			// the server now expects the newer version: no other test gets it
			GameHarness.StopServer();
		}
	}

	// The party's data as uploaded is what the opponent's game reads back: the deployed members in
	// position order with their status and equipment, encrypted and compressed on the way.
	[Fact]
	public void PvDataRoundTripsThroughTheDataSerializer()
	{
		string dir = GameHarness.NewFolder();
		// The opening flag is saved off before the game starts, so it starts past the opening.
		Runner.PersistentDataPath = dir;
		UserData.OpeningFlg = false;
		UserData.Save();
		GameHarness.StartGame(dir);
		UserData.UserName = "Dana";
		UserData.PvId = "12345678";
		PartyCaptureData second = AddMember("Dora", 7, 2);
		AddMember("Dirk", 9, 1);
		// Position 0 leaves Drew undeployed, so the data holds only Dirk (position 1) and then
		// Dora (position 2), though Dora was added first.
		AddMember("Drew", 5, 0);
		Equip(second, 1);

		// Encryption and compression are set as for an upload.
		DataSerializer.EnableEncryption(Define.ENCRYPTION_KEY_OF_DATA_SERIALIZER, Define.ENCRYPTION_IV_OF_DATA_SERIALIZER);
		DataSerializer.EnableCompression(true);
		PvDataStruct sent = new PvDataStruct().LoadData();
		DataSerializer.SetData(Define.FILE_NAME_OF_SEND_PVDATA, sent, true);
		byte[] blob = File.ReadAllBytes(DataSerializer.GetFilePath(Define.FILE_NAME_OF_SEND_PVDATA));
		Assert.True(blob.Length >= GameServer.Server.BLOB_MIN_LENGTH);
		// Encrypted, so no member name appears in the bytes.
		Assert.DoesNotContain("Dora", System.Text.Encoding.ASCII.GetString(blob));

		File.WriteAllBytes(DataSerializer.GetFilePath(Define.FILE_NAME_OF_RECV_PVDATA), blob);
		// The cached entry goes while the written file stays, so the read below has to decode the
		// bytes; NotSame checks it did.
		DataSerializer.RemoveData(Define.FILE_NAME_OF_RECV_PVDATA, false);
		PvDataStruct got = DataSerializer.GetData<PvDataStruct>(Define.FILE_NAME_OF_RECV_PVDATA);
		Assert.NotSame(sent, got);
		Assert.Equal(("Dana", "12345678"), (got.mName, got.mPvId));
		Assert.Equal(new[] { "Dirk", "Dora" }, got.mBuildSet.Select(b => b.GetName()));
		Assert.Equal(new[] { 9, 7 }, got.mBuildSet.Select(b => b.GetLevel()));
		for (int i = 0; i < 2; i++) {
			Status a = sent.mBuildSet[i].GetOrgStatus(), b = got.mBuildSet[i].GetOrgStatus();
			Assert.Equal((a.hp, a.str, a.vit, a.intl, a.agi, a.dex, a.luk), (b.hp, b.str, b.vit, b.intl, b.agi, b.dex, b.luk));
		}
		// Dora holds item 1 in the first of five slots; the rest are empty.
		Assert.Equal(new[] { 1, 0, 0, 0, 0 }, got.mBuildSet[1].GetEquipItemInfos().Select(e => e.mMasterId));
		Assert.All(got.mBuildSet[0].GetEquipItemInfos(), e => Assert.Equal(0, e.mMasterId));
	}

	/// <summary>A cheater's edit of the player's data base file; the game reads it at its next start (master rows are cached).</summary>
	static void EditDatabase(string dir, string sql)
	{
		// Opens the file directly, not through MyDatabase, whose master rows stay cached;
		// EnterHall restarts the game so the edit is read.
		new SqliteDatabase("gamedata.db", "gamedata.db", false).ExecuteNonQuery(sql);
		EnterHall(dir);
	}

	/// <summary>Changes a member (the first unless given) in the party table; returns the undo.</summary>
	static Action Member(Action<PartyCaptureData> change, int id = 1)
	{
		var party = MyDatabase.Instance.GetPartyCaptureTable();
		PartyCaptureData member = party.SelectFromPrimaryKey(id);
		// The copy is taken before change runs, because change mutates the same object that Update
		// writes; the undo writes the copy back over it.
		var saved = new PartyCaptureData {
			id = member.id, name = member.name, sexId = member.sexId, raceId = member.raceId, jobId = member.jobId, level = member.level,
			soulPoint = member.soulPoint, positionId = member.positionId, deadFlg = member.deadFlg, activeSkillIds = member.activeSkillIds,
		};
		change(member);
		party.Update(member);
		return () => party.Update(saved);
	}

	static Action Unequip(ItemCaptureData item)
	{
		return () => {
			// 0 marks the item as equipped by no one.
			item.equipmentId = 0;
			item.equipmentPartsId = 0;
			MyDatabase.Instance.GetItemCaptureTable().Update(item);
		};
	}

	/// <summary>Runs the battle until its result list is up.</summary>
	static void RunBattleToResult()
	{
		string result = Text(TextManager.KEY.LABEL_RESULT_POINT);
		// At most 600 seconds of game time.
		for (int t = 0; t < 600 && !Runner.Screen().Contains(result); t++) {
			Runner.Run(1f);
		}
		Assert.Contains(result, Runner.Screen());
	}

	static void AssertNoErrors()
	{
		// The recorded errors are listed in the failure message.
		Assert.True(Runner.Errors.Count == 0, string.Join("\n", Runner.Errors));
	}
}

/*
 * Drives the game through its menus against a local game server and checks saved user data, screen
 * text and the server's saved state. It then checks the server's rating, ranking and record rules
 * through raw HTTP calls, and finally the client's request helpers reading its replies. Job tests
 * start from NewPlayer, which starts the server, gives each test a fresh data folder past the
 * opening and waits in the main menu. Tests that fix the server clock or turn on paid purchases
 * undo that in finally blocks, because these settings outlive the test. Raw calls go through Get
 * and Post, while the helper tests collect every callback in a Recorder and step frames with
 * RunUntil.
 */
using System.Globalization;
using System.Net.Http;
using System.Text.Json;
using MyLib;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

/// <summary>A MonoBehaviour that runs the client helpers' requests (HttpManager needs one for its coroutine).</summary>
public class ServerProbe : MonoBehaviour
{
}

/// <summary>
/// The account jobs played against the server stand-in, its rating and ranking rules, and its replies read by the
/// client's own helpers.
/// </summary>
public class ServerTests
{
	/// <summary>
	/// One client serves every raw request in the class; each call blocks on .Result, so the reply
	/// is in hand before the next assertion runs.
	/// </summary>
	static readonly HttpClient sHttp = new HttpClient();

	// ---- the jobs, played from the game's start ----

	[Fact]
	public void TempleWorshipGivesTheBonusOncePerServerDay()
	{
		// The returned server lets the test set the clock it uses to decide which day a login
		// belongs to.
		var server = NewPlayer();
		try {
			server.Now = () => new DateTime(2024, 3, 1, 10, 0, 0);
			GameHarness.Tap("Light Temple");
			GameHarness.Tap("Worship");
			// The first worship of a server day pays LOGIN_BONUS_VAL gold and stores that day as
			// eight digits in LastLoginDate.
			Assert.Contains("Login Bonus", Runner.Screen());
			Assert.Equal(Define.LOGIN_BONUS_VAL, UserData.GetHaveGold());
			Assert.Equal("20240301", UserData.LastLoginDate);
			GameHarness.Tap("OK");

			// 同じ日にもう一度: 寺院を出て入り直しても断られる
			GameHarness.Tap("TownButton");
			GameHarness.Tap("Light Temple");
			GameHarness.Tap("Worship");
			// A second worship on the same server day is refused, and the gold stays at one bonus.
			Assert.Contains("already prayed", Runner.Screen());
			Assert.Equal(Define.LOGIN_BONUS_VAL, UserData.GetHaveGold());
			GameHarness.Tap("OK");

			// サーバーの日付が変われば、また受け取れる
			server.Now = () => new DateTime(2024, 3, 2, 0, 0, 1);
			GameHarness.Tap("TownButton");
			GameHarness.Tap("Light Temple");
			GameHarness.Tap("Worship");
			// One second past midnight already counts as a new server day, so the bonus is paid
			// again and the total doubles.
			Assert.Contains("Login Bonus", Runner.Screen());
			Assert.Equal(2 * Define.LOGIN_BONUS_VAL, UserData.GetHaveGold());
			Assert.Equal("20240302", UserData.LastLoginDate);
		} finally {
			// Restoring the wall clock in finally keeps a failed assertion from leaving the fixed
			// clock on the server for later tests.
			server.Now = () => DateTime.Now;
		}
		Assert.Empty(Runner.Errors);
	}

	[Fact]
	public void GameHallFirstEntryRegistersTheNameAndShowsThePvPId()
	{
		NewPlayer();
		GameHarness.Tap("Game Hall");
		Assert.Contains("PvP Registration", Runner.Screen());
		// 名前が空のうちは OK を押せない
		Assert.Contains(Runner.Controls(), c => c.Label == "OK" && !IsInteractable(c));

		TypeInDialog("Alice");
		GameHarness.Tap("OK");
		// Registration stores a server-made user ID: four, four and three capital letters or
		// digits joined by dashes.
		Assert.Matches("^[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{3}$", UserData.UserId);
		Assert.Equal("Alice", UserData.UserName);
		Assert.Contains("Your ID: " + UserData.PvId, Runner.Screen());
		// user/info answers with the PvP ID and the name joined by a tab, so this confirms the
		// server holds the registered name.
		Assert.Equal(UserData.PvId + "\tAlice", Get("user/info?uid=" + UserData.UserId));

		// 二度目は名前を聞かない
		GameHarness.Tap("TownButton");
		GameHarness.Tap("Game Hall");
		// With a user ID already saved, the hall skips the registration dialog.
		Assert.DoesNotContain("PvP Registration", Runner.Screen());
		Assert.Empty(Runner.Errors);
	}

	[Fact]
	public void SettingsRenamesTheUserAndShowsTheUserId()
	{
		NewPlayer();
		RegisterInGameHall("Alice");
		// The ID is kept before the rename to show that the rename applies to the same user on the
		// server.
		string uid = UserData.UserId;

		GameHarness.Tap("SettingButton");
		GameHarness.Tap("Show User ID");
		Assert.Contains(uid, Runner.Screen());
		GameHarness.Tap("OK");

		GameHarness.Tap("Change User Name");
		TypeInDialog("Bobby");
		GameHarness.Tap("OK");
		Assert.Contains("Done.", Runner.Screen());
		Assert.Equal("Bobby", UserData.UserName);
		// The server side changes as well: user/info for the same ID now returns the new name.
		Assert.Equal(UserData.PvId + "\tBobby", Get("user/info?uid=" + uid));
		Assert.Empty(Runner.Errors);
	}

	[Fact]
	public void GameHallShowsTheRankingBoardMyRankAndMyRecord()
	{
		NewPlayer();
		// 出撃中の仲間 1 人 (酒場で作った後の姿)
		MyDatabase.Instance.GetPartyCaptureTable().Update(new PartyCaptureData {
			id = 1, name = "Ann", sexId = Define.DB_SEX_ID_MALE, raceId = Define.DB_RACE_ID_HUMAN,
			jobId = Define.DB_JOB_ID_WARRIOR, level = 3, soulPoint = 3, positionId = 1, activeSkillIds = "1.1.1" });
		RegisterInGameHall("RankMe");
		GameHarness.Tap("Game Hall");
		// The local Tap is used here; it taps the first control whose label is exactly
		// UploadButton.
		Tap("UploadButton");
		GameHarness.Tap("OK");		// 仲間が少ない確認
		GameHarness.Tap("OK");		// アップロードの確認
		Assert.Contains("Done.", Runner.Screen());
		// A finished upload saves the current PvDataStruct version as the submitted one.
		Assert.Equal(PvDataStruct.VERSION, UserData.SubmitPvDataVersion);
		GameHarness.Tap("OK");

		// 他のプレイヤーたち: Bob が Carol に勝ち、Carol が自分に挑んで負ける
		string bob = RegisterOnServer("RankBob"), carol = RegisterOnServer("RankCarol");
		// Levels 7 and 5 are what the board's third line shows for these two players.
		UploadOnServer(bob, 7);
		UploadOnServer(carol, 5);
		// result=2 is a challenger win: both start at 1500, so the winner gains 16 and the loser
		// drops to 1484.
		Assert.Equal("16", Get("pv/result?uid=" + bob + "&pvid=" + PvIdOf(carol) + "&result=2"));
		// result=1 is a challenger loss: at 1484 against 1500 the challenger expects about 0.48,
		// and 32 × 0.48 rounds to 15, so it drops to 1469 while this player rises to 1515.
		Assert.Equal("-15", Get("pv/result?uid=" + carol + "&pvid=" + UserData.PvId + "&result=1"));

		GameHarness.Tap("TownButton");
		GameHarness.Tap("Game Hall");
		// Each board entry is three lines: the rank line ending in '. name', then a line ending in
		// the rating, then one ending in the level.
		var lines = Runner.Screen().Split('\n').ToList();
		int RowOf(string name, string rating, string level)
		{
			int i = lines.FindIndex(l => l.EndsWith(". " + name));
			Assert.True(i >= 0, name + " is not on the board:\n" + Runner.Screen());
			Assert.EndsWith(rating, lines[i + 1]);
			Assert.EndsWith(level, lines[i + 2]);
			// The rank is the number before the first dot of the name line.
			return int.Parse(lines[i].Substring(0, lines[i].IndexOf('.')));
		}
		// Expected ratings are 1516 after one win, 1515 after winning a challenge and 1469 after
		// two losses.
		int bobRank = RowOf("RankBob", "1516", "7"), myRank = RowOf("RankMe", "1515", "3"), carolRank = RowOf("RankCarol", "1469", "5");
		Assert.True(bobRank < myRank && myRank < carolRank);
		Assert.Contains("Your rank: " + myRank, Runner.Screen());

		GameHarness.Tap("Record");
		// Being challenged and winning counts in this player's record, so today shows one win.
		Assert.Contains("Today /  1W0L /  / Yesterday /  0W0L", DialogMessage());
		Assert.Empty(Runner.Errors);
	}

	[Fact]
	public void ProgressFlagsArePostedOnceWhenReached()
	{
		// The game is started here rather than through NewPlayer because the progress flags must
		// be saved before the first start.
		var server = GameHarness.StartServer();
		Runner.PersistentDataPath = GameHarness.NewFolder();
		UserData.OpeningFlg = false;
		UserData.ElizaAlreadyNoticeFlg = true;		// エリザが仲間になった
		UserData.OmakeEpilogue1Flg = true;			// おまけをクリアした
		UserData.Save();
		// The state file keeps flags from earlier tests, so only flags added after this count are
		// compared.
		int before = State(server).Flags.Count;

		StartGameAt(Runner.PersistentDataPath);
		Assert.True(UserData.ElizaClearAlreadyPostFlg);
		Assert.True(UserData.OmakeClearAlreadyPostFlg);
		Assert.False(UserData.GameClearAlreadyPostFlg);
		var flags = State(server).Flags.Skip(before).Select(f => f.Value).OrderBy(v => v).ToList();
		// The two reached milestones post the values 2 and 3; game clear is not reached and posts
		// nothing.
		Assert.Equal(new long[] { 2, 3 }, flags);

		// 町に戻っても二度は送らない
		GameHarness.Tap("Light Temple");
		GameHarness.Tap("TownButton");
		Assert.Equal("MenuMain", Runner.CurrentSceneName);
		// Returning to the town runs the check again, but the AlreadyPost flags block a second
		// post, so the count grows by two only.
		Assert.Equal(before + 2, State(server).Flags.Count);
		Assert.Empty(Runner.Errors);
	}

	[Fact]
	public void PaidGoldPurchaseAndItsUseAreLogged()
	{
		var server = NewPlayer();
		// Counting from here leaves coin log entries from earlier tests out of the comparison.
		int before = State(server).CoinLog.Count;
		UnityEngine.Purchasing.UnityPurchasing.sPayForTests = true;
		try {
			GameHarness.Tap("ShopButton");
			GameHarness.Tap("OK");	// the purchase caution
			GameHarness.Tap("550 SC");
			Assert.Contains("The purchase is complete.", Runner.Screen());
		} finally {
			UnityEngine.Purchasing.UnityPurchasing.sPayForTests = false;
		}
		// The whole 550 SC pack lands in the gold total.
		Assert.Equal(550, UserData.GetHaveGold());

		// 酒場の枠拡張 (100 SC) は有償分から使われる
		GameHarness.Tap("OK");
		GameHarness.Tap("TownButton");
		GameHarness.Tap("Adas Pub");
		GameHarness.Tap("More Party Slots");
		GameHarness.Tap("OK");
		Assert.Equal(450, UserData.GetHaveGold());
		var log = State(server).CoinLog.Skip(before).Select(e => e.Target + " " + e.Value).ToList();
		// The coin log records the pack as 'buy 500' and the slot extension as 'use 100', in that
		// order, while the balance goes from 550 to 450.
		Assert.Equal(new[] { "buy 500", "use 100" }, log);
		Assert.Empty(Runner.Errors);
	}

	[Fact]
	public void WithTheServerStoppedEachJobEndsInTheGamesOwnDialog()
	{
		NewPlayer();
		// Registration happens while the server is still up, so the later steps run as an already
		// registered user.
		RegisterInGameHall("Dave");
		// With the server stopped, every request below fails.
		GameHarness.StopServer();
		try {
			// 進行フラグ: 送れず、次に町へ来た時にまた送る
			UserData.ElizaAlreadyNoticeFlg = true;
			UserData.Save();
			GameHarness.Tap("Light Temple");
			GameHarness.Tap("TownButton");
			Assert.Equal("MenuMain", Runner.CurrentSceneName);
			// The post failed, so the AlreadyPost flag stays false and the next town visit tries
			// again.
			Assert.False(UserData.ElizaClearAlreadyPostFlg);

			GameHarness.Tap("Light Temple");
			GameHarness.Tap("Worship");
			// A failed bonus request shows the Error dialog and pays nothing.
			Assert.Equal("Error", DialogTitle());
			Assert.Equal(0, UserData.GetHaveGold());
			GameHarness.Tap("OK");

			GameHarness.Tap("SettingButton");
			GameHarness.Tap("Change User Name");
			TypeInDialog("Eve");
			GameHarness.Tap("OK");
			Assert.Equal("Error", DialogTitle());
			Assert.Equal("Dave", UserData.UserName);
			GameHarness.Tap("OK");

			GameHarness.Tap("TownButton");
			GameHarness.Tap("Game Hall");
			// With no reply, the rank and the record show No data instead of an error dialog.
			Assert.Contains("Your rank: No data", Runner.Screen());
			GameHarness.Tap("Record");
			Assert.Contains("No data", DialogMessage());
			GameHarness.Tap("OK");

			// 新しいユーザーの登録
			UserData.UserId = string.Empty;
			UserData.UserName = string.Empty;
			// Clearing the saved ID and name makes the hall ask for a new registration.
			UserData.Save();
			GameHarness.Tap("TownButton");
			GameHarness.Tap("Game Hall");
			TypeInDialog("Fay");
			GameHarness.Tap("OK");
			Assert.Equal("Error", DialogTitle());
			// A failed registration leaves the ID empty, and its OK leads back to the main menu.
			Assert.Equal(string.Empty, UserData.UserId);
			GameHarness.Tap("OK");
			Assert.Equal("MenuMain", Runner.CurrentSceneName);

			// 課金: 金貨は届き、記録の送信が失敗しても止まらない
			UnityEngine.Purchasing.UnityPurchasing.sPayForTests = true;
			GameHarness.Tap("ShopButton");
			GameHarness.Tap("OK");	// the purchase caution
			GameHarness.Tap("100 SC");
			Assert.Contains("The purchase is complete.", Runner.Screen());
			// The gold arrives even though the coin log post cannot reach the server.
			Assert.Equal(100, UserData.GetHaveGold());
		} finally {
			UnityEngine.Purchasing.UnityPurchasing.sPayForTests = false;
			// Restarting the server in finally leaves it running for the tests that follow.
			GameHarness.StartServer();
		}
		Assert.Empty(Runner.Errors);
	}

	// ---- the server's rules ----

	[Fact]
	public void RatingIsEloAndTheBoardRanksCurrentHonestPartiesByRating()
	{
		// These values fit the Elo rule with K = 32: equal ratings expect 0.5, so a win (2) gives
		// +16, a loss (1) −16 and a draw (3) 0.
		Assert.Equal(16, GameServer.Server.RatingChange(1500, 1500, 2));
		Assert.Equal(-16, GameServer.Server.RatingChange(1500, 1500, 1));
		Assert.Equal(0, GameServer.Server.RatingChange(1500, 1500, 3));
		// Against an opponent rated 200 higher, the expected score is 1/(1+10^(200/400)) ≈ 0.24. A
		// win therefore gives 32 × 0.76 ≈ 24, the favourite's win gives 32 × 0.24 ≈ 8, and a draw
		// gives 32 × (0.5 − 0.24) ≈ 8.
		Assert.Equal(24, GameServer.Server.RatingChange(1500, 1700, 2));	// 格上に勝つと多く
		Assert.Equal(8, GameServer.Server.RatingChange(1700, 1500, 2));
		Assert.Equal(8, GameServer.Server.RatingChange(1500, 1700, 3));		// 格上と引き分けると増える

		string dir = GameHarness.NewFolder();
		// A separate server on a free prefix and a new folder keeps this test's players and clock
		// apart from the shared server; the same folder is reused below for the restart check.
		var server = new GameServer.Server(GameServer.Server.FreePrefix(), dir);
		server.Start();
		try {
			string url = server.Prefix;
			// An empty pass gives each name a new user ID.
			string a = Get("user/id?name=A&pass=", url), b = Get("user/id?name=B&pass=", url), c = Get("user/id?name=C&pass=", url);
			string d = Get("user/id?name=D&pass=", url), e = Get("user/id?name=E&pass=", url), f = Get("user/id?name=F&pass=", url);
			// D never uploads, so it has no party and does not appear on the board.
			foreach (string uid in new[] { a, b, c, e, f }) UploadOnServer(uid, 4, url);
			Assert.Equal("ok", Post("pv/surrender", url, ("uid", c), ("reason", "7")).Body);	// 不正チェックに掛かった C は外れる

			// The clock is set before each result, so the results land on different days and
			// months for the record check below.
			server.Now = () => new DateTime(2024, 2, 20, 12, 0, 0);
			Assert.Equal("16", Get("pv/result?uid=" + a + "&pvid=" + PvIdOf(b, url) + "&result=2", url));
			server.Now = () => new DateTime(2024, 3, 1, 12, 0, 0);
			// A at 1516 now loses to B at 1484. A expects about 0.55, and 32 × 0.55 rounds to 17,
			// leaving A at 1499 and B at 1501.
			Assert.Equal("-17", Get("pv/result?uid=" + a + "&pvid=" + PvIdOf(b, url) + "&result=1", url));
			server.Now = () => new DateTime(2024, 3, 2, 12, 0, 0);
			// A draw between equal ratings changes neither rating.
			Assert.Equal("0", Get("pv/result?uid=" + e + "&pvid=" + PvIdOf(f, url) + "&result=3", url));
			// Challenging one's own PvP ID gets an error reply.
			Assert.Contains("error", Get("pv/result?uid=" + a + "&pvid=" + PvIdOf(a, url) + "&result=2", url));

			// A 1499, B 1501, E 1500, F 1500: 同じレーティングは同じ順位。データの無い D と降参した C は載らない
			string[] board = Get("pv/ranking", url).Split('\n');
			// After the tie at rank 2, the next rank skips to 4.
			Assert.Equal(new[] { "1 B 1501", "2 E 1500", "2 F 1500", "4 A 1499" },
				board.Select(l => l.Split('\t')).Select(v => v[0] + " " + v[1] + " " + v[2]));
			// myrank agrees with the board, and players who are not on the board get an error
			// reply.
			Assert.Equal("4", Get("pv/myrank?uid=" + a, url));
			Assert.Contains("error", Get("pv/myrank?uid=" + d, url));
			Assert.Contains("error", Get("pv/myrank?uid=" + c, url));

			// 戦績: 今日.昨日.今月.先月 (挑まれた対戦も数える)
			Assert.Equal("0W0L.0W1L.0W1L.1W0L", Get("pv/myrecord?uid=" + a, url));
			Assert.Equal("0W0L.1W0L.1W0L.0W1L", Get("pv/myrecord?uid=" + b, url));
			// A D count shows only where a draw happened; F's today and month carry 1D.
			Assert.Equal("0W0L1D.0W0L.0W0L1D.0W0L", Get("pv/myrecord?uid=" + f, url));

			// 古い版のデータは断り、古い版の相手探しには更新を促す
			Assert.Equal(400, Post("pv/upload", url, ("uid", a), ("version", "3"), ("level", "4"), ("file", null)).Status);
			// Asking for data with version 3 returns a short text containing INFOMATION, and its
			// length stays under BLOB_MIN_LENGTH.
			string old = Get("pv/data?uid=" + a + "&version=3&pvid=", url);
			Assert.Contains("INFOMATION", old);
			Assert.True(old.Length < GameServer.Server.BLOB_MIN_LENGTH);
		} finally {
			server.Stop();
		}

		// 再起動しても状態は残る
		var again = new GameServer.Server(GameServer.Server.FreePrefix(), dir);
		again.Start();
		try {
			Assert.StartsWith("1\tB\t1501\t4\t", Get("pv/ranking", again.Prefix));
		} finally {
			again.Stop();
		}
	}

	[Fact]
	public void AccountRepliesReadByTheClientsHelpers()
	{
		var server = GameHarness.StartServer();
		var probe = NewProbe();
		// The Recorder turns each callback into a tagged string, kept in arrival order.
		var rec = new Recorder();

		// A successful registration calls OnFinishGetUserInfo with the ID, the given name and an
		// eight-digit PvP ID.
		new GetUserIdHelper(rec).GetUserId(probe, "Zed 9", string.Empty);
		RunUntil(() => rec.Calls.Count == 1);
		string[] info = rec.Calls[0].Split('|');
		Assert.Equal("info", info[0]);
		Assert.Matches("^[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{3}$", info[1]);
		Assert.Equal("Zed 9", info[2]);
		Assert.Matches("^[0-9]{8}$", info[3]);
		string uid = info[1];

		// 名前は空や "error" を含むものを断る (クライアントは "error" を含む返事をエラーとみなす)
		new GetUserIdHelper(rec).GetUserId(probe, "myerror", string.Empty);
		new GetUserIdHelper(rec).GetUserId(probe, " ", string.Empty);
		new UpdateUserNameHelper().UpdateUserName(probe, uid, "Zed2", rec);
		new UpdateUserNameHelper().UpdateUserName(probe, "NONE-NONE-NON", "Zed3", rec);
		// That makes five callbacks: the first registration plus the four requests above, which
		// may finish in any order and are matched by content.
		RunUntil(() => rec.Calls.Count == 5);
		// Both 'myerror' and a single space get replies containing 'error'.
		Assert.Equal(2, rec.Calls.Count(s => s.StartsWith("infoError|error")));
		Assert.Contains("renamed|Zed2", rec.Calls);
		// Renaming an unknown user ID fails.
		Assert.Contains(rec.Calls, s => s.StartsWith("renameError|error"));
		Assert.EndsWith("\tZed2", Get("user/info?uid=" + uid));

		// 贈り物: 存在.確認済み / SC.能力.メダル / アイテム行。一度答えたら確認済み
		server.AddGift(uid, 100, 500, 10, new[] { new long[] { 3, 1, 2 } });
		// The first fetch is awaited alone so that it reports the gift as not yet confirmed; the
		// next fetch then sees it confirmed.
		GetCompensationHelper.GetCompensation(probe, uid, rec);
		RunUntil(() => rec.Calls.Count == 6);
		GetCompensationHelper.GetCompensation(probe, uid, rec);
		GetCompensationHelper.GetCompensation(probe, "NONE-NONE-NON", rec);
		// These two replies may arrive in either order, so they are found by content.
		RunUntil(() => rec.Calls.Count == 8);
		Assert.Equal("gift|True|False|100|500|10|3.1.2", rec.Calls[5]);
		Assert.Contains("gift|True|True|100|500|10|3.1.2", rec.Calls.Skip(6));
		// An unknown user gets no gift, zero costs and no item rows.
		Assert.Contains("gift|False|False|0|0|0|", rec.Calls.Skip(6));

		// 進行フラグと課金記録の返事
		Assert.Equal("ok", Get("flag?uid=&flg=1"));
		Assert.Equal(string.Empty, Get("coin/buy?balance=500"));
		Assert.Matches("^[0-9]{8}$", Get("date"));
	}

	[Fact]
	public void BoardRepliesReadByTheClientsHelpers()
	{
		GameHarness.StartServer();
		var probe = NewProbe();
		var rec = new Recorder();
		// BoardNone is registered but never uploads, so it has no rank.
		string x = RegisterOnServer("BoardX"), y = RegisterOnServer("Board Y"), none = RegisterOnServer("BoardNone");
		UploadOnServer(x, 12);
		UploadOnServer(y, 30);
		// X beats Y while both are at 1500, so X goes to 1516 and Y to 1484.
		Get("pv/result?uid=" + x + "&pvid=" + PvIdOf(y) + "&result=2");

		new GetRankingHelper(rec).GetRankingData(probe);
		new GetMyRankHelper(x, rec).GetRankingData(probe);
		new GetMyRankHelper(none, rec).GetRankingData(probe);
		new GetMyRecordHelper(y, rec).GetRecordData(probe);
		new GetMyRecordHelper("NONE-NONE-NON", rec).GetRecordData(probe);
		// The five expected callbacks are the board, one rank, one rank error, one record and one
		// record error.
		RunUntil(() => rec.Calls.Count == 5);

		// 行ごとに 5 項目、数値は Convert.ToInt32 で読める
		Assert.NotNull(rec.Ranking);
		// Each conversion throws on a non-number, which fails the test.
		Assert.All(rec.Ranking, r => { Convert.ToInt32(r.mRank); Convert.ToInt32(r.mInfo); Convert.ToInt32(r.mLevel); });
		var rx = rec.Ranking.Single(r => r.mName == "BoardX");
		var ry = rec.Ranking.Single(r => r.mName == "Board Y");
		// mInfo carries the rating, and mPvId matches the PvP ID from user/info.
		Assert.Equal(("1516", "12", PvIdOf(x)), (rx.mInfo, rx.mLevel, rx.mPvId));
		Assert.Equal(("1484", "30", PvIdOf(y)), (ry.mInfo, ry.mLevel, ry.mPvId));
		Assert.True(int.Parse(rx.mRank) < int.Parse(ry.mRank));

		Assert.Contains("rank|" + rx.mRank, rec.Calls);
		Assert.Contains(rec.Calls, s => s.StartsWith("rankError|error"));
		string record = rec.Calls.Single(s => s.StartsWith("record|")).Substring(7);
		// Y was challenged and lost, so the loss shows under today and this month.
		Assert.Equal("0W1L.0W0L.0W1L.0W0L", record);
		Assert.Contains(rec.Calls, s => s.StartsWith("recordError|error"));
	}

	// ---- helpers ----

	/// <summary>A new user past the opening (the opening is not what these jobs test), in the town with the server up.</summary>
	static GameServer.Server NewPlayer()
	{
		// A fresh data folder per player keeps out saved data from earlier tests, and saving
		// OpeningFlg false sends the start straight to the town.
		var server = GameHarness.StartServer();
		Runner.PersistentDataPath = GameHarness.NewFolder();
		UserData.OpeningFlg = false;
		UserData.Save();
		StartGameAt(Runner.PersistentDataPath);
		return server;
	}

	static void StartGameAt(string dir)
	{
		// Waits for the main menu and then one more simulated second; checks made right after,
		// such as the posted progress flags, rely on that extra run time.
		GameHarness.StartGame(dir);
		GameHarness.RunUntilScene("MenuMain");
		Runner.Run(1f);
	}

	static void RegisterInGameHall(string name)
	{
		// Expects an unregistered user, so the hall opens with the name dialog, and ends back in
		// the town.
		GameHarness.Tap("Game Hall");
		TypeInDialog(name);
		GameHarness.Tap("OK");
		Assert.Equal(name, UserData.UserName);
		GameHarness.Tap("TownButton");
	}

	static void TypeInDialog(string text)
	{
		// The last input field on the screen belongs to the topmost dialog.
		Runner.Type(Runner.Controls().Last(c => c.Kind == "InputField").Number, text);
	}

	static void Tap(string name)
	{
		// Taps the first control whose label equals the name exactly.
		Runner.Tap(Runner.Controls().First(c => c.Label == name).Number);
	}

	static bool IsInteractable(Control c)
	{
		// The cast throws if the control's target is not a Selectable.
		return ((UnityEngine.UI.Selectable)c.Target).interactable;
	}

	// 一番上のダイアログのタイトルとメッセージ (画面の最後の 2 行の文字)
	static string[] DialogTexts()
	{
		// The text before the first '--' line is the top dialog, and its last two lines are the
		// title and the message; 'A\nTitle\nMsg\n--\nB' gives Title and Msg.
		var texts = Runner.Screen().Split("\n--\n")[0].Split('\n');
		return texts.Skip(texts.Length - 2).ToArray();
	}

	static string DialogTitle() { return DialogTexts()[0]; }

	static string DialogMessage() { return DialogTexts()[1]; }

	static ServerProbe NewProbe()
	{
		// The Runner is reset before the probe object is made, and a new data folder keeps the
		// helpers' saved data apart.
		Runner.Reset();
		Runner.PersistentDataPath = GameHarness.NewFolder();
		return new GameObject("ServerProbe").AddComponent<ServerProbe>();
	}

	static void RunUntil(Func<bool> done)
	{
		// Runs at most 100 steps of 0.1 s, ten simulated seconds, before the condition is
		// asserted.
		for (int i = 0; i < 100 && !done(); i++) {
			Runner.Run(0.1f);
		}
		Assert.True(done());
	}

	static GameServer.ServerState State(GameServer.Server server)
	{
		// Reads the server's saved JSON state file, so it shows what the server has written so
		// far.
		return JsonSerializer.Deserialize<GameServer.ServerState>(File.ReadAllText(server.StateFile));
	}

	static string Get(string route, string prefix = null)
	{
		// A null prefix means the shared harness server.
		return sHttp.GetStringAsync((prefix ?? GameHarness.ServerPrefix) + route).Result;
	}

	static (int Status, string Body) Post(string route, string prefix, params (string Name, string Value)[] fields)
	{
		var form = new MultipartFormDataContent();
		foreach (var field in fields) {
			if (field.Value == null) {
				// A null value sends a 300-byte file part with the file name pvdata instead of a
				// text field.
				form.Add(new ByteArrayContent(new byte[300]), field.Name, "pvdata");
			} else {
				form.Add(new StringContent(field.Value), field.Name);
			}
		}
		var response = sHttp.PostAsync((prefix ?? GameHarness.ServerPrefix) + route, form).Result;
		// PostAsync returns error statuses instead of throwing, which lets the version check read
		// 400.
		return ((int)response.StatusCode, response.Content.ReadAsStringAsync().Result);
	}

	static string RegisterOnServer(string name, string prefix = null)
	{
		// Escaping lets a name with a space, such as Board Y, reach the server intact.
		return Get("user/id?name=" + Uri.EscapeDataString(name) + "&pass=", prefix);
	}

	static string PvIdOf(string uid, string prefix = null)
	{
		// The part before the first tab of the user/info reply is the PvP ID.
		return Get("user/info?uid=" + uid, prefix).Split('\t')[0];
	}

	// 他の端末からのパーティーのアップロード (中身はサーバーが開かない)
	static void UploadOnServer(string uid, int level, string prefix = null)
	{
		// Invariant culture keeps the numbers as plain digits whatever the machine's locale.
		var reply = Post("pv/upload", prefix, ("uid", uid), ("version", PvDataStruct.VERSION.ToString(CultureInfo.InvariantCulture)),
			("level", level.ToString(CultureInfo.InvariantCulture)), ("file", null));
		Assert.Equal(200, reply.Status);
	}

	/// <summary>
	/// One object implements every listener, so each helper reports into the same Calls list.
	/// </summary>
	class Recorder : OnFinishGetUserInfoEventListener, OnFinishUpdateUserNameEventListener, GetCompensationHelperEventListener,
		GetRankingHelperEventListener, GetMyRankHelperEventListener, GetMyRecordHelperEventListener
	{
		public readonly List<string> Calls = new List<string>();
		public List<RankingData> Ranking;

		public void OnFinishGetUserInfo(string uid, string userName, string pvId) { Calls.Add("info|" + uid + "|" + userName + "|" + pvId); }
		public void OnErrorGetUserInfo(string error) { Calls.Add("infoError|" + error); }
		public void OnFinishUpdateUserName(string userName) { Calls.Add("renamed|" + userName); }
		public void OnErrorUpdateUserName(string error) { Calls.Add("renameError|" + error); }
		public void OnGetCompensation(bool giftExists, bool giftConfirmed, long giftScCost, long giftAbilityCost, long giftMedalCost, List<long[]> giftItemGachaData)
		{
			Calls.Add(string.Join("|", "gift", giftExists, giftConfirmed, giftScCost, giftAbilityCost, giftMedalCost,
				string.Join(";", giftItemGachaData.Select(a => string.Join(".", a)))));
		}
		/// <summary>
		/// The parsed rows are kept so the test can check each field.
		/// </summary>
		public void OnGetRankingData(List<RankingData> datas) { Ranking = datas; Calls.Add("ranking|" + datas.Count); }
		public void OnErrorGetRankingData() { Calls.Add("rankingError"); }
		public void OnGetMyRank(string rank) { Calls.Add("rank|" + rank); }
		public void OnErrorGetMyRank(string error) { Calls.Add("rankError|" + error); }
		public void OnGetMyRecord(string record) { Calls.Add("record|" + record); }
		public void OnErrorGetMyRecord(string error) { Calls.Add("recordError|" + error); }
	}
}

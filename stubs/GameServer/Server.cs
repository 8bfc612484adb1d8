// Stand-in for the game's server (answers every Define.SERVER_URL_* route, and the PvP reward, from one state file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// ゲームサーバーの代わり。prefix (例 http://127.0.0.1:8080/) で待ち受け、
	/// 状態は dataDir/state.json ひとつに持ち、変更のたびに保存する。
	/// </summary>
	public class Server
	{
		public const int START_RATING = 1500;
		public const int RATING_K = 32;
		// 報酬の段 (DIALOG_LISTITEM_PV_REWARD_*): この順位まで、この枚数。ほかは REWARD_MEDALS_OTHERS 枚
		public static readonly int[] REWARD_RANKS = { 1, 3, 10, 30, 50, 100, 300, 500, 1000 };
		public static readonly int[] REWARD_MEDALS = { 1000, 800, 600, 500, 400, 300, 200, 150, 100 };
		public const int REWARD_MEDALS_OTHERS = 50;
		public const int RANKING_MAX = 100;
		// これより短い返事はクライアントがエラーとして扱う
		public const int BLOB_MIN_LENGTH = 250;
		// 引き継ぎ画面で打ち込める形 xxxx-xxxx-xxx (紛らわしい文字は使わない)
		private const string UID_CHARS = "ABCDEFGHJKMNPQRSTUVWXYZ23456789";

		private readonly object mLock = new object();
		private readonly string mPrefix;
		private readonly string mBasePath;
		private readonly Random mRandom = new Random();
		private ServerState mState;
		private HttpListener mListener;
		private Thread mThread;

		public string Prefix { get { return mPrefix; } }
		public string StateFile { get; private set; }
		/// <summary>サーバーの時計(日付・戦績の集計に使う)</summary>
		public Func<DateTime> Now { get; set; } = () => DateTime.Now;

		public Server(string prefix, string dataDir)
		{
			mPrefix = prefix.EndsWith("/") ? prefix : prefix + "/";
			mBasePath = new Uri(mPrefix).AbsolutePath;
			Directory.CreateDirectory(dataDir);
			StateFile = Path.Combine(dataDir, "state.json");
			mState = File.Exists(StateFile)
				? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(StateFile))
				: new ServerState();
		}

		/// <summary>空いているループバックのポートで prefix を作る(テスト用)</summary>
		public static string FreePrefix()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return "http://127.0.0.1:" + port + "/";
		}

		public void Start()
		{
			mListener = new HttpListener();
			mListener.Prefixes.Add(mPrefix);
			mListener.Start();
			mThread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			mThread.Start();
		}

		public void Stop()
		{
			if (mListener == null) return;
			mListener.Close();
			mThread.Join();
			mListener = null;
		}

		/// <summary>
		/// ユーザーへの贈り物(お詫び)を登録する。items の各要素は アイテムID.レベル.個数
		/// </summary>
		public void AddGift(string uid, long sc, long ability, long medal, IEnumerable<long[]> items)
		{
			lock (mLock)
			{
				mState.Gifts.Add(new ServerState.Gift {
					Uid = uid, Sc = sc, Ability = ability, Medal = medal,
					Items = items == null ? new List<long[]>() : items.ToList(),
				});
				Save();
			}
		}

		/// <summary>
		/// イロレーティングの増減。resultFlg: 1 = 負け, 2 = 勝ち, 3 = 引き分け。相手の増減は符号を反対にしたもの
		/// </summary>
		public static int RatingChange(int myRating, int opponentRating, int resultFlg)
		{
			double score = resultFlg == 2 ? 1.0 : (resultFlg == 3 ? 0.5 : 0.0);
			double expected = 1.0 / (1.0 + Math.Pow(10.0, (opponentRating - myRating) / 400.0));
			return (int)Math.Round(RATING_K * (score - expected), MidpointRounding.AwayFromZero);
		}

		private void Loop()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = mListener.GetContext();
				}
				catch (Exception)
				{
					// Stop() で閉じられた
					return;
				}
				Reply reply;
				lock (mLock)
				{
					try
					{
						reply = Route(context.Request);
					}
					catch (Exception e)
					{
						reply = Text("error " + e.GetType().Name, 500);
					}
				}
				try
				{
					context.Response.StatusCode = reply.Status;
					context.Response.ContentType = reply.ContentType;
					context.Response.ContentLength64 = reply.Body.Length;
					context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
					context.Response.Close();
				}
				catch (Exception)
				{
					// 相手が切断した
				}
			}
		}

		private class Reply
		{
			public int Status;
			public string ContentType;
			public byte[] Body;
		}

		private static Reply Text(string text, int status = 200)
		{
			return new Reply { Status = status, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
		}

		private static Reply Binary(byte[] data)
		{
			return new Reply { Status = 200, ContentType = "application/octet-stream", Body = data };
		}

		private Reply Route(HttpListenerRequest request)
		{
			string path = request.Url.AbsolutePath;
			if (path.StartsWith(mBasePath)) path = path.Substring(mBasePath.Length);
			var q = ParseQuery(request.RawUrl);
			switch (path)
			{
			case "user/id": return GetUserId(q("name"), q("pass"));
			case "user/info": return GetUserInfo(q("uid"));
			case "user/rename": return UpdateUserName(q("uid"), q("name"));
			case "flag": return PostFlag(q("uid"), q("flg"));
			case "compensation": return GetCompensation(q("uid"));
			case "coin/buy": return CoinLog("buy", q("balance"));
			case "coin/use": return CoinLog("use", q("balance"));
			case "pv/upload": return PostPvData(new FormReader(request));
			case "pv/surrender": return PostSurrender(new FormReader(request));
			case "pv/data": return GetPvData(q("uid"), q("version"), q("pvid"));
			case "pv/result": return PushPvResult(q("uid"), q("pvid"), q("result"));
			case "pv/ranking": return GetRanking();
			case "pv/myrank": return GetMyRank(q("uid"));
			case "pv/myrecord": return GetMyRecord(q("uid"));
			case "pv/reward": return GetPvReward(q("uid"));
			case "report": return PostReport(q("uid"), q("pvid"), q("kind"));
			case "takeover": return PostTakeover(q("uid"), q("flg"));
			case "takeover/upload": return PostGameData(new FormReader(request));
			case "takeover/data": return GetGameData(q("uid"));
			case "date": return Text(Now().ToString("yyyyMMdd", CultureInfo.InvariantCulture));
			default: return Text("error not found", 404);
			}
		}

		private static Func<string, string> ParseQuery(string rawUrl)
		{
			var values = new Dictionary<string, string>();
			int qm = rawUrl.IndexOf('?');
			if (qm != -1)
			{
				foreach (string pair in rawUrl.Substring(qm + 1).Split('&'))
				{
					if (pair.Length == 0) continue;
					int eq = pair.IndexOf('=');
					string key = Uri.UnescapeDataString(eq == -1 ? pair : pair.Substring(0, eq));
					values[key] = eq == -1 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
			}
			return key => values.TryGetValue(key, out var v) ? v : string.Empty;
		}

		private void Save()
		{
			string tmp = StateFile + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(mState));
			File.Move(tmp, StateFile, true);
		}

		private ServerState.User FindUser(string uid)
		{
			if (string.IsNullOrEmpty(uid)) return null;
			return mState.Users.FirstOrDefault(u => string.Equals(u.Uid, uid, StringComparison.OrdinalIgnoreCase));
		}

		private ServerState.User FindUserByPvId(string pvId)
		{
			if (string.IsNullOrEmpty(pvId)) return null;
			return mState.Users.FirstOrDefault(u => u.PvId == pvId);
		}

		// 名前の検査。問題なければ null
		private static string CheckName(ref string name)
		{
			name = name.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim();
			if (name.Length == 0) return "error empty name";
			// クライアントは "error" を含む返事をエラーとみなすので、その名前は受け付けない
			if (name.IndexOf("error") != -1) return "error this name cannot be used";
			return null;
		}

		private string NewUid()
		{
			while (true)
			{
				var sb = new StringBuilder();
				for (int i = 0; i < 11; i++)
				{
					if (i == 4 || i == 8) sb.Append('-');
					sb.Append(UID_CHARS[mRandom.Next(UID_CHARS.Length)]);
				}
				string uid = sb.ToString();
				if (FindUser(uid) == null) return uid;
			}
		}

		private string NewPvId()
		{
			while (true)
			{
				string pvId = mRandom.Next(10000000, 100000000).ToString(CultureInfo.InvariantCulture);
				if (FindUserByPvId(pvId) == null) return pvId;
			}
		}

		// 1. 登録: 新しいユーザーを作って uid を返す
		private Reply GetUserId(string name, string pass)
		{
			string error = CheckName(ref name);
			if (error != null) return Text(error);
			var user = new ServerState.User {
				Uid = NewUid(), Name = name, Pass = pass, PvId = NewPvId(),
				Rating = START_RATING, Created = Now(),
			};
			mState.Users.Add(user);
			Save();
			return Text(user.Uid);
		}

		// 2. pvId<TAB>名前
		private Reply GetUserInfo(string uid)
		{
			var user = FindUser(uid);
			if (user == null) return Text("error no user");
			return Text(user.PvId + "\t" + user.Name);
		}

		// 3. 名前の変更。成功は空の返事
		private Reply UpdateUserName(string uid, string name)
		{
			var user = FindUser(uid);
			if (user == null) return Text("error no user");
			string error = CheckName(ref name);
			if (error != null) return Text(error);
			user.Name = name;
			Save();
			return Text(string.Empty);
		}

		// 4. ゲーム進行フラグ (1 = クリア, 2 = エリザ, 3 = おまけ)。uid は空でもよい
		private Reply PostFlag(string uid, string flg)
		{
			if (!int.TryParse(flg, out int f) || f < 1 || f > 3) return Text("error flg");
			mState.Flags.Add(new ServerState.Entry { Uid = uid, Value = f, Time = Now() });
			Save();
			return Text("ok");
		}

		// 5. 贈り物: 存在.確認済み \n SC.能力.メダル [\n アイテムID.レベル.個数 ...]。答えたら確認済みにする
		private Reply GetCompensation(string uid)
		{
			if (string.IsNullOrEmpty(uid)) return Text(string.Empty);
			var gifts = mState.Gifts.Where(g => string.Equals(g.Uid, uid, StringComparison.OrdinalIgnoreCase)).ToList();
			var gift = gifts.FirstOrDefault(g => !g.Confirmed) ?? gifts.LastOrDefault();
			if (gift == null) return Text(string.Empty);
			var lines = new List<string> {
				"1." + (gift.Confirmed ? "1" : "0"),
				gift.Sc + "." + gift.Ability + "." + gift.Medal,
			};
			foreach (long[] item in gift.Items)
			{
				lines.Add(string.Join(".", item));
			}
			if (!gift.Confirmed)
			{
				gift.Confirmed = true;
				Save();
			}
			return Text(string.Join("\n", lines));
		}

		// 6, 7. 有償コインの購入・使用の記録
		private Reply CoinLog(string kind, string balance)
		{
			if (!long.TryParse(balance, out long b)) return Text("error balance");
			mState.CoinLog.Add(new ServerState.Entry { Target = kind, Value = b, Time = Now() });
			Save();
			return Text(string.Empty);
		}

		// 8. パーティーデータのアップロード (multipart: uid, version, level, file)
		private Reply PostPvData(FormReader form)
		{
			form.Fields.TryGetValue("uid", out string uid);
			var user = FindUser(uid);
			if (user == null) return Text("error no user", 400);
			if (!form.Fields.TryGetValue("version", out string v) || !int.TryParse(v, out int version)) return Text("error version", 400);
			if (version < mState.PvVersion) return Text("error old version", 400);
			form.Fields.TryGetValue("level", out string l);
			int.TryParse(l, out int level);
			if (!form.Files.TryGetValue("file", out byte[] data) || data.Length < BLOB_MIN_LENGTH) return Text("error no data", 400);
			user.PvData = data;
			user.PvDataVersion = version;
			user.PvLevel = level;
			user.PvUpdated = Now();
			user.Cheat = false;
			mState.PvVersion = version;
			Save();
			return Text("ok");
		}

		// 9. 不正チェックに掛かったパーティー: 記録して、次の正しいアップロードまでランキングから外す
		private Reply PostSurrender(FormReader form)
		{
			form.Fields.TryGetValue("uid", out string uid);
			var user = FindUser(uid);
			if (user == null) return Text("error no user", 400);
			form.Fields.TryGetValue("reason", out string r);
			long.TryParse(r, out long reason);
			mState.Surrenders.Add(new ServerState.Entry { Uid = user.Uid, Value = reason, Time = Now() });
			user.Cheat = true;
			Save();
			return Text("ok");
		}

		// 10. 対戦相手のデータ (pvid が空ならランダム)。エラーは 250 バイト未満の文字列
		private Reply GetPvData(string uid, string version, string pvId)
		{
			var user = FindUser(uid);
			if (user == null) return Text("error: unknown user");
			if (!int.TryParse(version, out int ver)) return Text("error: bad version");
			if (ver < mState.PvVersion) return Text("INFOMATION: a new version of the game exists");
			ServerState.User opponent;
			if (string.IsNullOrEmpty(pvId))
			{
				var candidates = mState.Users.Where(u => u != user && !u.Cheat && u.PvData != null && u.PvDataVersion == ver).ToList();
				if (candidates.Count == 0) return Text("error: no opponent yet");
				opponent = candidates[mRandom.Next(candidates.Count)];
			}
			else
			{
				opponent = FindUserByPvId(pvId);
				if (opponent == null) return Text("error: no player has this ID");
				if (opponent.PvData == null || opponent.PvDataVersion != ver) return Text("error: this player has no party data");
			}
			return Binary(opponent.PvData);
		}

		// 11. 対戦結果 (1 = 負け, 2 = 勝ち, 3 = 引き分け)。自分のレーティング増減を返す
		private Reply PushPvResult(string uid, string pvId, string result)
		{
			var user = FindUser(uid);
			if (user == null) return Text("error no user");
			var opponent = FindUserByPvId(pvId);
			if (opponent == null || opponent == user) return Text("error no opponent");
			if (!int.TryParse(result, out int flg) || flg < 1 || flg > 3) return Text("error result");
			int delta = RatingChange(user.Rating, opponent.Rating, flg);
			user.Rating += delta;
			opponent.Rating -= delta;
			mState.Battles.Add(new ServerState.Battle {
				Uid = user.Uid, OpponentUid = opponent.Uid, Result = flg, Delta = delta, Time = Now(),
			});
			Save();
			return Text(delta.ToString(CultureInfo.InvariantCulture));
		}

		// 今のバージョンのデータを持ち、降参していないユーザーをレーティング順に
		private List<ServerState.User> Ranked()
		{
			return mState.Users
				.Where(u => !u.Cheat && u.PvData != null && u.PvDataVersion == mState.PvVersion)
				.OrderByDescending(u => u.Rating).ThenBy(u => u.PvUpdated)
				.ToList();
		}

		// 同じレーティングは同じ順位
		private static int RankOf(List<ServerState.User> ranked, ServerState.User user)
		{
			return 1 + ranked.Count(u => u.Rating > user.Rating);
		}

		// 13. 順位<TAB>名前<TAB>レーティング<TAB>平均レベル<TAB>pvId の行
		private Reply GetRanking()
		{
			var ranked = Ranked();
			var lines = ranked.Take(RANKING_MAX).Select(u =>
				RankOf(ranked, u) + "\t" + u.Name + "\t" + u.Rating + "\t" + u.PvLevel + "\t" + u.PvId);
			return Text(string.Join("\n", lines));
		}

		// 14. 自分の順位
		private Reply GetMyRank(string uid)
		{
			var user = FindUser(uid);
			var ranked = Ranked();
			if (user == null || !ranked.Contains(user)) return Text("error no data");
			return Text(RankOf(ranked, user).ToString(CultureInfo.InvariantCulture));
		}

		// 15. 戦績: 今日.昨日.今月.先月 (例 3W2L、引き分けがあれば 1D を付ける)
		private Reply GetMyRecord(string uid)
		{
			var user = FindUser(uid);
			if (user == null) return Text("error no user");
			DateTime today = Now().Date;
			DateTime month = new DateTime(today.Year, today.Month, 1);
			var mine = MyResults(user).ToList();
			return Text(string.Join(".",
				Record(mine.Where(b => b.Time.Date == today)),
				Record(mine.Where(b => b.Time.Date == today.AddDays(-1))),
				Record(mine.Where(b => b.Time >= month && b.Time < month.AddMonths(1))),
				Record(mine.Where(b => b.Time >= month.AddMonths(-1) && b.Time < month))));
		}

		// 挑んだ対戦も挑まれた対戦も、このユーザーから見た結果で
		private IEnumerable<(int Result, DateTime Time)> MyResults(ServerState.User user, int from = 0)
		{
			for (int i = from; i < mState.Battles.Count; i++)
			{
				var b = mState.Battles[i];
				if (b.Uid == user.Uid)
				{
					yield return (b.Result, b.Time);
				}
				else if (b.OpponentUid == user.Uid)
				{
					yield return (b.Result == 1 ? 2 : (b.Result == 2 ? 1 : 3), b.Time);
				}
			}
		}

		private static string Record(IEnumerable<(int Result, DateTime Time)> results)
		{
			var list = results.ToList();
			int draw = list.Count(r => r.Result == 3);
			return list.Count(r => r.Result == 2) + "W" + list.Count(r => r.Result == 1) + "L" + (draw > 0 ? draw + "D" : string.Empty);
		}

		// 報酬: 前回受け取ってから対戦があれば一日に一度、今の順位の段の枚数。答えたら受け取り済み
		private Reply GetPvReward(string uid)
		{
			var user = FindUser(uid);
			if (user == null) return Text("error no user");
			int medals = 0;
			string today = Now().ToString("yyyyMMdd", CultureInfo.InvariantCulture);
			if (user.RewardDay != today && MyResults(user, user.RewardFrom).Any())
			{
				medals = RewardMedals(RankOf(Ranked(), user));
				user.RewardDay = today;
				user.RewardFrom = mState.Battles.Count;
				Save();
			}
			return Text(medals.ToString(CultureInfo.InvariantCulture));
		}

		public static int RewardMedals(int rank)
		{
			for (int i = 0; i < REWARD_RANKS.Length; i++)
			{
				if (rank <= REWARD_RANKS[i]) return REWARD_MEDALS[i];
			}
			return REWARD_MEDALS_OTHERS;
		}

		// 12. 通報
		private Reply PostReport(string uid, string pvId, string kind)
		{
			long.TryParse(kind, out long k);
			mState.Reports.Add(new ServerState.Entry { Uid = uid, Target = pvId, Value = k, Time = Now() });
			Save();
			return Text("ok");
		}

		// 16. 引き継ぎ 1 = 開始, 2 = 終了(取り消し)。既に他の端末が受け取っていたら al
		private Reply PostTakeover(string uid, string flg)
		{
			var user = FindUser(uid);
			if (user == null) return Text("error no user");
			if (flg == "1")
			{
				if (user.TakeoverData == null) return Text("error no data");
				user.TakeoverState = "started";
				Save();
				return Text("ok");
			}
			if (flg == "2")
			{
				if (user.TakeoverState == "completed") return Text("al");
				user.TakeoverState = "none";
				Save();
				return Text("ok");
			}
			return Text("error flg");
		}

		// 17. 引き継ぎデータのアップロード (multipart: uid, flg, file)
		private Reply PostGameData(FormReader form)
		{
			form.Fields.TryGetValue("uid", out string uid);
			var user = FindUser(uid);
			if (user == null) return Text("error no user", 400);
			if (!form.Files.TryGetValue("file", out byte[] data) || data.Length < BLOB_MIN_LENGTH) return Text("error no data", 400);
			user.TakeoverData = data;
			user.TakeoverState = "none";
			Save();
			return Text("ok");
		}

		// 18. 新しい端末への引き継ぎデータ。開始されている時だけ渡して完了にする
		private Reply GetGameData(string uid)
		{
			var user = FindUser(uid);
			if (user == null) return Text("error: unknown id");
			if (user.TakeoverState != "started" || user.TakeoverData == null) return Text("error: no takeover for this id");
			user.TakeoverState = "completed";
			Save();
			return Binary(user.TakeoverData);
		}
	}
}

// Stand-in for the game's server (its whole state, kept as one JSON file; blobs are base64 in it).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class ServerState
	{
		// 受け取った中で一番新しい対人戦データのバージョン(0 = まだ無い)
		public int PvVersion { get; set; }
		public List<User> Users { get; set; } = new List<User>();
		public List<Battle> Battles { get; set; } = new List<Battle>();
		public List<Entry> Reports { get; set; } = new List<Entry>();
		public List<Entry> Surrenders { get; set; } = new List<Entry>();
		public List<Entry> Flags { get; set; } = new List<Entry>();
		public List<Entry> CoinLog { get; set; } = new List<Entry>();
		public List<Gift> Gifts { get; set; } = new List<Gift>();

		public class User
		{
			public string Uid { get; set; }
			public string Name { get; set; }
			public string Pass { get; set; }
			public string PvId { get; set; }
			public int Rating { get; set; }
			public DateTime Created { get; set; }
			// 不正チェックで自ら降参したアカウント(次の正しいアップロードまでランキング・対戦相手から外す)
			public bool Cheat { get; set; }
			public byte[] PvData { get; set; }
			public int PvDataVersion { get; set; }
			public int PvLevel { get; set; }
			public DateTime PvUpdated { get; set; }
			// 報酬を受け取り済みの対戦数(Battles のこの位置から後が未受け取り)
			public int RewardFrom { get; set; }
			// 報酬を最後に受け取った日 (yyyyMMdd)
			public string RewardDay { get; set; }
			public byte[] TakeoverData { get; set; }
			// none / started / completed
			public string TakeoverState { get; set; } = "none";
		}

		public class Battle
		{
			public string Uid { get; set; }
			public string OpponentUid { get; set; }
			// 挑んだ側から見た結果: 1 = 負け, 2 = 勝ち, 3 = 引き分け
			public int Result { get; set; }
			public int Delta { get; set; }
			public DateTime Time { get; set; }
		}

		public class Gift
		{
			public string Uid { get; set; }
			public bool Confirmed { get; set; }
			public long Sc { get; set; }
			public long Ability { get; set; }
			public long Medal { get; set; }
			public List<long[]> Items { get; set; } = new List<long[]>();
		}

		// 通報・降参・進行フラグ・課金コインの記録
		public class Entry
		{
			public string Uid { get; set; }
			public string Target { get; set; }
			public long Value { get; set; }
			public DateTime Time { get; set; }
		}
	}
}

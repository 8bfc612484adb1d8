// Stand-in for the game's server (console start: listens where GAME_SERVER_URL points, keeps its state under GAME_SERVER_DATA).
//
//   dotnet run --project stubs/GameServer [-- --gift UID SC.ABILITY.MEDAL[;ITEMID.LEVEL.COUNT...]]...
//
//   GAME_SERVER_URL   where to listen (default http://127.0.0.1:8080/; the game's Define builds its URLs on it)
//   GAME_SERVER_DATA  folder of the state file state.json (default ~/.game-server)
//   --gift            a gift for that user id, answered once on the compensation route:
//                     SC (gold), ABILITY (EXP) and MEDAL amounts, then item lines "item id.level.count" split by ';'
//                     e.g. --gift ABCD-EFGH-JKM 100.500.10;3.1.2
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:8080/";
			string data = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
			if (string.IsNullOrEmpty(data)) data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-server");

			var server = new Server(url, data);
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--gift" && i + 2 < args.Length)
				{
					string[] parts = args[i + 2].Split(';');
					long[] amounts = Numbers(parts[0]);
					if (amounts.Length != 3 || parts.Skip(1).Any(p => Numbers(p).Length != 3))
					{
						Console.Error.WriteLine("bad gift: " + args[i + 2]);
						return 1;
					}
					server.AddGift(args[i + 1], amounts[0], amounts[1], amounts[2], parts.Skip(1).Select(Numbers).ToList());
					Console.WriteLine("gift for " + args[i + 1] + ": " + args[i + 2]);
					i += 2;
				}
				else
				{
					Console.Error.WriteLine("usage: GameServer [--gift UID SC.ABILITY.MEDAL[;ITEMID.LEVEL.COUNT...]]...");
					return 1;
				}
			}

			server.Start();
			Console.WriteLine("game server on " + server.Prefix + ", state in " + server.StateFile);
			var done = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
			done.WaitOne();
			server.Stop();
			return 0;
		}

		private static long[] Numbers(string text)
		{
			var list = new List<long>();
			foreach (string n in text.Split('.'))
			{
				if (!long.TryParse(n, out long v)) return new long[0];
				list.Add(v);
			}
			return list.ToArray();
		}
	}
}

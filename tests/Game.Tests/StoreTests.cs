using MyLib;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests;

public class StoreTests
{
	readonly ITestOutputHelper mOut;
	public StoreTests(ITestOutputHelper output) { mOut = output; }

	static void Exec(string what)
	{
		if (what == "exp") UserData.AddExp(100000);
		if (what == "gold") UserData.AddGold(1000);
	}

	[Fact]
	public void Explore()
	{
		string dir = GameHarness.NewFolder();
		Runner.PersistentDataPath = dir;
		UserData.OpeningFlg = false;
		UserData.Save();
		GameHarness.StartGame(dir);
		mOut.WriteLine(Runner.Screen());
		foreach (string c in (Environment.GetEnvironmentVariable("STORE_CMDS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries)) {
			mOut.WriteLine(">>> " + c);
			if (c.StartsWith("t:")) GameHarness.Tap(c.Substring(2)); else if (c.StartsWith("x:")) Exec(c.Substring(2)); else PlayerShell.Execute(c);
			mOut.WriteLine(Runner.Screen());
			mOut.WriteLine(string.Join("\n", Runner.Errors));
			Runner.Errors.Clear();
		}
	}
}

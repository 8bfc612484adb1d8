using MyLib;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests;

public class MenusTests
{
	readonly ITestOutputHelper mOut;
	public MenusTests(ITestOutputHelper output) { mOut = output; }

	[Fact]
	public void Explore()
	{
		string dir = GameHarness.NewFolder();
		Runner.PersistentDataPath = dir;
		UserData.OpeningFlg = false;
		UserData.Save();
		GameHarness.StartGame(dir);
		Runner.Run(2f);
		mOut.WriteLine(Runner.Screen());
		foreach (var cmd in (Environment.GetEnvironmentVariable("EXPLORE") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries)) {
			if (cmd.StartsWith("t:")) GameHarness.Tap(cmd.Substring(2));
			else if (cmd.StartsWith("w")) Runner.Run(float.Parse(cmd.Substring(1)));
			else Runner.Tap(int.Parse(cmd));
			mOut.WriteLine("> " + cmd);
			mOut.WriteLine(Runner.Screen());
		}
		foreach (var m in MyDatabase.Instance.GetPartyCaptureTable().SelectAll()) mOut.WriteLine("PARTY " + m.id + " " + m.name + " lv" + m.level + " skills " + m.activeSkillIds + " pos " + m.positionId);
		mOut.WriteLine("EXP " + UserData.GetHaveExp() + " GOLD " + UserData.GetHaveGold());
		foreach (var e in Runner.Errors) mOut.WriteLine("ERR " + e);
	}
}

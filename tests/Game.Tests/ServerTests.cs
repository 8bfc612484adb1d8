using MyLib;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests;

public class ServerTests
{
	readonly ITestOutputHelper mOut;
	public ServerTests(ITestOutputHelper o) { mOut = o; }

	[Fact]
	public void Explore()
	{
		GameHarness.StartServer();
		Runner.PersistentDataPath = GameHarness.NewFolder();
		UserData.OpeningFlg = false; UserData.Save();
		GameHarness.StartGame(Runner.PersistentDataPath);
		mOut.WriteLine(Runner.Screen());
		foreach (var step in new[]{"Game Hall"}) {
			GameHarness.Tap(step); Runner.Run(2);
			mOut.WriteLine(">>> " + step); mOut.WriteLine(Runner.Screen());
		}
		var field = Runner.Controls().Last(c => c.Kind == "InputField");
		Runner.Type(field.Number, "Alice 1");
		mOut.WriteLine(Runner.Screen());
		GameHarness.Tap("OK"); Runner.Run(2);
		mOut.WriteLine(Runner.Screen());
		mOut.WriteLine("uid " + UserData.UserId + " name " + UserData.UserName + " pv " + UserData.PvId);
		mOut.WriteLine("gold " + UserData.GetHaveGold() + " last " + UserData.LastLoginDate);
		foreach (var e in Runner.Errors) mOut.WriteLine("ERR " + e);
	}
}

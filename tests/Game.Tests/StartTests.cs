using MyLib;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

public class StartTests
{
	/// <summary>
	/// Takes the first control whose label contains the text, so a longer label that also contains
	/// it can match. Absent means false; the target is cast to Button, so a match on any other
	/// control type throws.
	/// </summary>
	static bool Usable(string label)
	{
		var control = Runner.Controls().Find(c => c.Label.Contains(label));
		return control != null && ((Button)control.Target).interactable;
	}

	// A new user: the database is installed, the prologue rolls, the town gate's and the pub's opening talks end the opening.
	[Fact]
	public void FirstStartPlaysTheOpeningUntilThePubTalk()
	{
		string data = GameHarness.NewFolder();
		GameHarness.StartGame(data);
		Assert.Equal("Prologue", Runner.CurrentSceneName);
		Assert.True(File.Exists(Path.Combine(data, "gamedata.db")));
		Assert.Equal(2, UserData.DatabaseVersion);

		GameHarness.Tap("SkipButton");
		GameHarness.RunUntilScene("MenuTownGate");
		// Status stays locked while the opening is still running.
		Assert.False(Usable("StatusButton"));
		GameHarness.Tap("Talk");
		GameHarness.Tap("OK");
		// the main menu moves on to the pub by itself
		GameHarness.RunUntilScene("MenuAdasPub");
		Assert.True(UserData.OpeningFlg);
		GameHarness.Tap("Talk");
		GameHarness.Tap("OK");

		// The pub talk is what clears the opening flag and unlocks the status button and character
		// making.
		Assert.False(UserData.OpeningFlg);
		Assert.True(Usable("StatusButton"));
		Assert.True(Usable("Make a Character"));
		Assert.Contains(Runner.Controls(), c => c.Label == "Back");
		Assert.Empty(Runner.Errors);
	}

	// A second start goes straight to the main menu, with the header's EXP and gold.
	[Fact]
	public void SecondStartGoesToTheMainMenuWithTheHeader()
	{
		string data = GameHarness.NewFolder();
		GameHarness.StartGame(data);
		// Clearing the opening flag and saving before the restart is what sends the second start
		// to the main menu instead of the prologue.
		UserData.OpeningFlg = false;
		UserData.AddExp(1234);
		UserData.AddGold(56);
		UserData.Save();

		GameHarness.StartGame(data);
		Assert.Equal("MenuMain", Runner.CurrentSceneName);
		string screen = Runner.Screen();
		// 1234 and 56 are the EXP and gold added above, shown in the header.
		Assert.Contains("1234", screen);
		Assert.Contains("56", screen);
		Assert.Contains("Town Gate", screen);
	}

	// The footer moves between the town and the global menus; return goes back to the save point.
	[Fact]
	public void FooterMovesBetweenTownAndGlobalMenus()
	{
		string data = GameHarness.NewFolder();
		GameHarness.StartGame(data);
		UserData.OpeningFlg = false;
		UserData.Save();
		GameHarness.StartGame(data);

		GameHarness.Tap("Town Gate");
		GameHarness.RunUntilScene("MenuTownGate");
		GameHarness.Tap("StatusButton");
		GameHarness.RunUntilScene("GlobalMenuStatus");
		GameHarness.Tap("SettingButton");
		GameHarness.RunUntilScene("GlobalMenuSettings");
		GameHarness.Tap("Back");
		GameHarness.RunUntilScene("MenuTownGate");
		GameHarness.Tap("ItemButton");
		GameHarness.RunUntilScene("GlobalMenuItem");
		GameHarness.Tap("TownButton");
		GameHarness.RunUntilScene("MenuMain");
		Assert.Empty(Runner.Errors);
	}
}

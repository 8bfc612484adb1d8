using System.Linq;
using MyLib;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

/// <summary>The town: main menu, talks, light temple, Adas pub, app exit.</summary>
public class TownTests
{
	/// <summary>A player past the opening, in the town's main menu.</summary>
	static void StartInTown()
	{
		string dir = GameHarness.StartPastOpening();
	}

	/// <summary>
	/// The new id is the row count plus one, so it is right only while the party is numbered 1..n.
	/// Position 0 means the member is not in the formation.
	/// </summary>
	static PartyCaptureData AddMember(string name, int level, int soulPoint = 9, bool dead = false,
		int raceId = Define.DB_RACE_ID_HUMAN, int jobId = Define.DB_JOB_ID_WARRIOR, int positionId = 0)
	{
		var table = MyDatabase.Instance.GetPartyCaptureTable();
		var data = new PartyCaptureData {
			id = table.SelectAll().Count + 1, name = name, sexId = Define.DB_SEX_ID_MALE, raceId = raceId, jobId = jobId,
			level = level, soulPoint = soulPoint, positionId = positionId, deadFlg = dead, activeSkillIds = "1.1.1",
		};
		table.Update(data);
		return data;
	}

	static System.Collections.Generic.List<PartyCaptureData> Party()
	{
		return MyDatabase.Instance.GetPartyCaptureTable().SelectAll();
	}

	static string Text(TextManager.KEY key)
	{
		// CR is dropped and line breaks become " / " before the text is looked for on the screen
		// or matched against labels.
		return TextManager.Get(key).Replace("\r", "").Replace("\n", " / ");
	}

	static void AssertShows(string text)
	{
		Assert.Contains(text, Runner.Screen());
	}

	static void AssertShows(TextManager.KEY key)
	{
		AssertShows(Text(key));
	}

	/// <summary>Taps the top-most control labelled exactly so (a dialog's button over the scene's).</summary>
	static void TapTop(string label)
	{
		// Later controls lie on top, so the last match is a dialog's button rather than the
		// scene's one under it.
		var control = Runner.Controls().LastOrDefault(c => c.Label == label);
		Assert.True(control != null, "no control '" + label + "' on screen:\n" + Runner.Screen());
		Runner.Tap(control.Number);
	}

	/// <summary>Taps the list row (or position slot) that shows the text.</summary>
	static void TapRow(string text)
	{
		// Only active Text children count, and the text must match exactly. The first matching row
		// is tapped.
		var control = Runner.Controls().FirstOrDefault(c => c.Target.GetComponentsInChildren<Text>(false).Any(t => t.text == text));
		Assert.True(control != null, "no row '" + text + "' on screen:\n" + Runner.Screen());
		Runner.Tap(control.Number);
	}

	static int RowsShowing(string text)
	{
		return Runner.Controls().Count(c => c.Target.GetComponentsInChildren<Text>(false).Any(t => t.text == text));
	}

	static void AssertNoErrors()
	{
		Assert.True(Runner.Errors.Count == 0, string.Join("\n", Runner.Errors));
	}

	// The main menu's five places, the footer's five menus, and the way back to town.
	[Fact]
	public void MainMenuLeadsToEachPlaceAndFooterMenu()
	{
		StartInTown();
		// Game Hall is tried last, on its own, because no way back from it is exercised.
		var places = new (string label, string scene)[] {
			("Town Gate", Define.SCENE_MENU_TOWN_GATE), ("Light Temple", Define.SCENE_MENU_LIGHT_TEMPLE),
			("Adas Pub", Define.SCENE_MENU_ADAS_PUB), ("Unice Store", Define.SCENE_MENU_UNICE_STORE),
		};
		foreach (var place in places) {
			TapTop(place.label);
			Assert.Equal(place.scene, Runner.CurrentSceneName);
			TapTop("Back");
			Assert.Equal(Define.SCENE_MENU_MAIN, Runner.CurrentSceneName);
		}
		var footer = new (string button, string scene)[] {
			("StatusButton", Define.SCENE_GLOBAL_MENU_STATUS), ("TacticsButton", Define.SCENE_GLOBAL_MENU_TACTICS),
			("ItemButton", Define.SCENE_GLOBAL_MENU_ITEM), ("ShopButton", Define.SCENE_GLOBAL_MENU_SHOP),
			("SettingButton", Define.SCENE_GLOBAL_MENU_SETTINGS),
		};
		foreach (var menu in footer) {
			TapTop(menu.button);
			Assert.Equal(menu.scene, Runner.CurrentSceneName);
			if (menu.scene == Define.SCENE_GLOBAL_MENU_SHOP) {
				TapTop("OK");	// the purchase caution
			}
			// away from the main menu the footer offers the way back to town instead of the exit
			Assert.DoesNotContain(Runner.Controls(), c => c.Label == "ExitButton");
			TapTop("TownButton");
			Assert.Equal(Define.SCENE_MENU_MAIN, Runner.CurrentSceneName);
			Assert.Contains(Runner.Controls(), c => c.Label == "ExitButton");
		}
		TapTop("Game Hall");
		Assert.Equal(Define.SCENE_MENU_GAME_HALL_USER_BATTLE, Runner.CurrentSceneName);
		AssertNoErrors();
	}

	/// <summary>
	/// The topics and messages are parallel arrays: message i answers topic i. The call starts and
	/// ends at the main menu.
	/// </summary>
	static void TalkThroughEveryTopic(string place, string scene, TextManager.KEY[] topics, TextManager.KEY[] messages)
	{
		TapTop(place);
		Assert.Equal(scene, Runner.CurrentSceneName);
		TapTop("Talk");
		// Every expected topic is on the list. A topic that should be missing is checked
		// separately by the caller.
		Assert.Equal(topics.Length, Runner.Controls().Count(c => topics.Any(t => c.Label == Text(t))));
		for (int i = 0; i < topics.Length; i++) {
			// the list stays open under each topic's message
			TapTop(Text(topics[i]));
			AssertShows(messages[i]);
			TapTop("OK");
			Assert.DoesNotContain(Text(messages[i]), Runner.Screen());
		}
		TapTop("Close");
		// Closing the list removes it, which the first topic's absence shows.
		Assert.DoesNotContain(Text(topics[0]), Runner.Screen());
		TapTop("Back");
	}

	// Each keeper's topics, the pub's review request after the mine, and Eliza's topic while her pendant is owned.
	[Fact]
	public void TalkToEachKeeper()
	{
		StartInTown();
		TalkThroughEveryTopic("Town Gate", Define.SCENE_MENU_TOWN_GATE,
			new[] { TextManager.KEY.DIALOG_LISTITEM_TOWN_GATE_1, TextManager.KEY.DIALOG_LISTITEM_TOWN_GATE_2, TextManager.KEY.DIALOG_LISTITEM_TOWN_GATE_4, TextManager.KEY.DIALOG_LISTITEM_TOWN_GATE_5, TextManager.KEY.DIALOG_LISTITEM_TOWN_GATE_6 },
			new[] { TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_1, TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_2, TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_4, TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_5, TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_6 });
		TalkThroughEveryTopic("Light Temple", Define.SCENE_MENU_LIGHT_TEMPLE,
			new[] { TextManager.KEY.DIALOG_LISTITEM_LIGHT_TEMPLE_1, TextManager.KEY.DIALOG_LISTITEM_LIGHT_TEMPLE_2, TextManager.KEY.DIALOG_LISTITEM_LIGHT_TEMPLE_3, TextManager.KEY.DIALOG_LISTITEM_LIGHT_TEMPLE_4, TextManager.KEY.DIALOG_LISTITEM_LIGHT_TEMPLE_5 },
			new[] { TextManager.KEY.DIALOG_MESSAGE_LIGHT_TEMPLE_1, TextManager.KEY.DIALOG_MESSAGE_LIGHT_TEMPLE_2, TextManager.KEY.DIALOG_MESSAGE_LIGHT_TEMPLE_3, TextManager.KEY.DIALOG_MESSAGE_LIGHT_TEMPLE_4, TextManager.KEY.DIALOG_MESSAGE_LIGHT_TEMPLE_5 });
		TalkThroughEveryTopic("Unice Store", Define.SCENE_MENU_UNICE_STORE,
			new[] { TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_1, TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_2, TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_3, TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_4, TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_5, TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_6 },
			new[] { TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_1, TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_2, TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_3, TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_4, TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_5, TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_6 });
		var pubTopics = new[] { TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_1, TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_2, TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_3, TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_4, TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_5, TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_6 };
		var pubMessages = new[] { TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_1, TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_2, TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_3, TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_4, TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_5, TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_6 };
		TalkThroughEveryTopic("Adas Pub", Define.SCENE_MENU_ADAS_PUB, pubTopics, pubMessages);
		Assert.DoesNotContain(Text(TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_7), Runner.Screen());

		// the mine (dungeon 108) cleared: the pub master asks once for a review, OK opens the store page
		var db = MyDatabase.Instance;
		var mine = db.GetDungeonCaptureTable().SelectFromPrimaryKey(108);
		mine.clearNum = 1;
		db.GetDungeonCaptureTable().Update(mine);
		TapTop("Adas Pub");
		TapTop("Talk");
		// The first Talk after the mine shows the review request instead of the topic list.
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_99);
		TapTop("OK");
		Assert.Contains(Runner.Recorded, r => r.Contains(Define.APP_STORE_URL));
		Assert.True(UserData.ReviewAlreadyNoticeFlg);
		// The second Talk lists the topics again, so the request comes only once.
		TapTop("Talk");
		AssertShows(TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_1);
		TapTop("Close");
		TapTop("Back");

		// Eliza's pendant owned: a seventh topic, read once
		db.GetItemCaptureTable().AddCaptureData(Define.DB_SPECIAL_ITEM_ID_ELIZA, 1, 1, Define.DB_OTHER_ITEM_KIND_FLG, "", "");
		Assert.False(UserData.ElizaAlreadyNoticeFlg);
		TalkThroughEveryTopic("Adas Pub", Define.SCENE_MENU_ADAS_PUB,
			pubTopics.Append(TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_7).ToArray(),
			pubMessages.Append(TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_7).ToArray());
		Assert.True(UserData.ElizaAlreadyNoticeFlg);
		AssertNoErrors();
	}

	// A member under level 50 is refused; at 50 the member is offered, the party closes ranks and gold comes back.
	[Fact]
	public void TempleSacrificeTakesMemberOfLevelFiftyForGold()
	{
		StartInTown();
		// Levels 49 and 50 sit on either side of the temple's limit. Third gets id 3 and must move
		// up to 2.
		AddMember("Young", 49);
		var old = AddMember("Elder", 50);
		AddMember("Third", 3);
		// The refund is read before the sacrifice, while the member still exists.
		long returnSc = StatusUtil.GetReturnSc(old);
		Assert.True(returnSc > 0);
		TapTop("Light Temple");
		TapTop("Sacrifice");

		TapRow("Young");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_CANT_SACRIFICE);
		TapTop("OK");
		Assert.Equal(3, Party().Count);

		TapRow("Elder");
		AssertShows(returnSc.ToString());
		TapTop("OK");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_SACRIFICE_MEMBER);
		Assert.Equal(returnSc, UserData.GetHaveGold());
		Assert.Equal(new[] { "Young", "Third" }, Party().Select(p => p.name));
		// The remaining members are renumbered 1..n in their old order.
		Assert.Equal(new[] { 1, 2 }, Party().Select(p => p.id));
		TapTop("OK");
		Assert.Equal(0, RowsShowing("Elder"));
		AssertNoErrors();
	}

	// One try on a dead member with one soul left: revived, or the soul lost and the member with it.
	[Fact]
	public void TempleResurrectionRevivesOrCostsSoul()
	{
		// The outcome is random, so both endings are checked below.
		StartInTown();
		AddMember("Alive", 5);
		AddMember("Ghost", 5, soulPoint: 1, dead: true);
		TapTop("Light Temple");
		TapTop("Resurrection");
		// Only dead members are offered for resurrection.
		Assert.Equal(0, RowsShowing("Alive"));
		TapRow("Ghost");
		AssertShows(Define.RESURRECTION_SUCCESS_PROBABILITY + Define.PERCENT);
		TapTop("OK");
		var ghost = Party().SingleOrDefault(p => p.name == "Ghost");
		if (ghost != null) {
			AssertShows(TextManager.KEY.DIALOG_MESSAGE_SUCCEED_RESURRECTION);
			Assert.False(ghost.deadFlg);
			// A success leaves the soul count unchanged.
			Assert.Equal(1, ghost.soulPoint);
		} else {
			AssertShows(TextManager.KEY.DIALOG_MESSAGE_LOST_CHARACTER);
			Assert.Equal(new[] { "Alive" }, Party().Select(p => p.name));
		}
		TapTop("OK");
		Assert.Equal(0, RowsShowing("Ghost"));
		AssertNoErrors();
	}

	static Control ControlOf<T>() where T : UnityEngine.Component
	{
		// This throws if no control's target is a T.
		return Runner.Controls().First(c => c.Target is T);
	}

	static UnityEngine.GameObject SceneChild<T>(string name) where T : UnityEngine.Component
	{
		var controller = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		// Find looks only among direct children, and a missing name throws.
		return controller.transform.Find(name).gameObject;
	}

	static Status Preview(int raceId, int jobId)
	{
		// Id -1 keeps the preview away from every party row. Level 1 and 9 souls match a freshly
		// made member.
		var data = new PartyCaptureData { id = -1, raceId = raceId, jobId = jobId, level = 1, soulPoint = 9 };
		return StatusUtil.GetDefaultStatus(data, null);
	}

	// Name (random default, letters and digits only), sex, race, job, the three pages and the preview, then a new member.
	[Fact]
	public void PubMakesCharacter()
	{
		StartInTown();
		TapTop("Adas Pub");
		TapTop("Make a Character");
		Assert.Equal(Define.SCENE_MENU_ADAS_PUB_CHARA_MAKE, Runner.CurrentSceneName);
		var name = ControlOf<InputField>();
		// The random default name comes from the male table. After the sex is switched, it comes
		// from the female one.
		Assert.Contains(((InputField)name.Target).text, Define.NAME_TABLE_MALE_ENGLISH);
		AssertShows(Preview(1, 1).hp + "\n" + Preview(1, 1).str);

		// The sex button shows the current sex, so tapping the button labelled male switches to
		// female.
		TapTop(StatusUtil.GetSexText(Define.DB_SEX_ID_MALE));
		Assert.Contains(((InputField)name.Target).text, Define.NAME_TABLE_FEMALE_ENGLISH);
		// Dropdown options follow id order, so index = id − 1: index 2 is race 3.
		Runner.Select(ControlOf<Dropdown>().Number, 2);	// Elf
		Runner.Select(Runner.Controls().Last(c => c.Target is Dropdown).Number, 1);	// Wizard
		var elfWizard = Preview(3, Define.DB_JOB_ID_WIZARD);
		Assert.NotEqual(Preview(1, 1).hp, elfWizard.hp);
		AssertShows(elfWizard.hp + "\n" + elfWizard.str + "\n" + elfWizard.vit);
		Runner.Type(name.Number, "Mi a-2!");
		// Spaces, "-" and "!" are dropped; only letters and digits stay.
		Assert.Equal("Mia2", ((InputField)name.Target).text);

		// page two: characteristics instead of status and equipment; page three: the picture alone
		string statusRows = elfWizard.hp + "\n" + elfWizard.str + "\n" + elfWizard.vit;
		string characteristics = StatusUtil.GetCharacteristicsText(3, Define.DB_JOB_ID_WIZARD).Replace("\n", " / ").Trim();
		Assert.NotEqual("", characteristics);
		Assert.DoesNotContain(characteristics, Runner.Screen());
		TapTop("PageTwoButton");
		AssertShows(characteristics);
		Assert.DoesNotContain(statusRows, Runner.Screen());
		Assert.DoesNotContain(Text(TextManager.KEY.LABEL_EQUIP_NONE), Runner.Screen());
		TapTop("PageThreeButton");
		Assert.DoesNotContain(characteristics, Runner.Screen());
		Assert.DoesNotContain(Runner.Controls(), c => c.Target is InputField || c.Target is Dropdown);
		TapTop("PageOneButton");
		AssertShows(statusRows);
		AssertShows(TextManager.KEY.LABEL_EQUIP_NONE);
		Assert.DoesNotContain(characteristics, Runner.Screen());
		Assert.Contains(Runner.Controls(), c => c.Target is InputField);

		// the race and job descriptions
		TapTop(Text(TextManager.KEY.LABEL_RACE_DESCRIPTION));
		TapTop(Text(TextManager.KEY.NAME_RACE_3));
		AssertShows(TextManager.KEY.DESC_RACE_3);
		TapTop("Close");
		TapTop("Close");
		TapTop(Text(TextManager.KEY.LABEL_JOB_DESCRIPTION));
		TapTop(Text(TextManager.KEY.NAME_JOB_2));
		AssertShows(TextManager.KEY.DESC_JOB_2);
		TapTop("Close");
		TapTop("Close");
		// Closing both dialogs leaves no job-name buttons behind.
		Assert.DoesNotContain(Runner.Controls(), c => c.Kind == "Button" && c.Label == Text(TextManager.KEY.NAME_JOB_2));

		TapTop("Decide");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_ADDED_NEW_FACE);
		var made = Assert.Single(Party());
		// A made member always starts at level 1 with 9 souls, off the formation (position 0),
		// alive, with skills "1.1.1".
		Assert.Equal((1, "Mia2", Define.DB_SEX_ID_FEMALE, 3, Define.DB_JOB_ID_WIZARD, 1, 9, 0, false, "1.1.1"),
			(made.id, made.name, made.sexId, made.raceId, made.jobId, made.level, made.soulPoint, made.positionId, made.deadFlg, made.activeSkillIds));
		TapTop("OK");
		// room for more: the page comes again, fresh
		Assert.Equal(Define.SCENE_MENU_ADAS_PUB_CHARA_MAKE, Runner.CurrentSceneName);
		Assert.DoesNotContain("Mia2", Runner.Screen());
		AssertNoErrors();
	}

	static bool SlotShowsMember(int slot)
	{
		return SceneChild<MenuAdasPubTacticsController>("PositionButton" + slot).transform.Find("Icon").gameObject.activeSelf;
	}

	// Members put on positions (member first or position first), refused over MAX_TACTICS, saved on Decide.
	[Fact]
	public void PubFormsParty()
	{
		StartInTown();
		// This makes one member more than the formation holds, to try the limit.
		for (int i = 1; i <= Define.MAX_TACTICS + 1; i++) {
			AddMember("M" + i, i);
		}
		TapTop("Adas Pub");
		TapTop("Deploy Party");
		Assert.Equal(Define.SCENE_MENU_ADAS_PUB_TACTICS, Runner.CurrentSceneName);
		for (int i = 1; i <= Define.MAX_TACTICS; i++) {
			TapRow("M" + i);
			TapTop("PositionButton" + i);
			Assert.True(SlotShowsMember(i));
		}
		Assert.Equal(Define.MAX_TACTICS.ToString(), SceneChild<MenuAdasPubTacticsController>("NumLabel").GetComponent<Text>().text);

		// one more is refused
		TapRow("M" + (Define.MAX_TACTICS + 1));
		// Slot 9 is never used by the loop above, so it stays free for the extra member.
		TapTop("PositionButton9");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_MAX_TACTICS);
		TapTop("OK");
		Assert.False(SlotShowsMember(9));

		// position first: the last member moves from the front to the rear corner
		TapTop("PositionButton9");
		TapRow("M" + Define.MAX_TACTICS);
		Assert.True(SlotShowsMember(9));
		Assert.False(SlotShowsMember(Define.MAX_TACTICS));
		// Placements stay on screen only until Decide.
		Assert.All(Party(), p => Assert.Equal(0, p.positionId));	// nothing saved yet

		TapTop("Decide");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_CHANGE_TACTICS);
		// The values follow id order. With MAX_TACTICS at 5, as FormationLimitRules' expected list
		// implies, this is 1, 2, 3, 4, 9, 0: the moved member on 9 and the extra member off.
		var expected = Enumerable.Range(1, Define.MAX_TACTICS - 1).Append(9).Append(0);
		Assert.Equal(expected, Party().Select(p => p.positionId));
		TapTop("OK");
		Assert.Equal(Define.SCENE_MENU_ADAS_PUB, Runner.CurrentSceneName);
		AssertNoErrors();
	}

	// A member leaves, the EXP spent on the member partly comes back, the party closes ranks.
	[Fact]
	public void PubFarewellReturnsExp()
	{
		StartInTown();
		AddMember("First", 3);
		var veteran = AddMember("Veteran", 20);
		AddMember("Last", 4);
		long returnExp = StatusUtil.GetReturnExp(veteran);
		Assert.True(returnExp > 0);
		TapTop("Adas Pub");
		TapTop("Farewell");
		TapRow("Veteran");
		AssertShows(Text(TextManager.KEY.LABEL_GET_EXP_VAL) + returnExp);
		// Cancel leaves the party and EXP untouched.
		TapTop("Cancel");
		Assert.Equal(3, Party().Count);
		TapRow("Veteran");
		TapTop("OK");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_FARWELL_MEMBER);
		Assert.Equal(returnExp, UserData.GetHaveExp());
		Assert.Equal(new[] { (1, "First"), (2, "Last") }, Party().Select(p => (p.id, p.name)));
		TapTop("OK");
		Assert.Equal(0, RowsShowing("Veteran"));
		AssertNoErrors();
	}

	// More party slots for gold; without gold the shop is offered.
	[Fact]
	public void PubExtendsPartyFrameForGold()
	{
		StartInTown();
		int cost = Define.PARTY_EXTENSION_VAL_ARRAY[0];
		TapTop("Adas Pub");
		TapTop("More Party Slots");
		AssertShows(Text(TextManager.KEY.LABEL_NEED_SC_WITH_COLON) + cost);
		TapTop("OK");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_SC);
		Assert.Equal(0, UserData.ExtensionPartyNum);
		TapTop("OK");
		Assert.Equal(Define.SCENE_GLOBAL_MENU_SHOP, Runner.CurrentSceneName);
		TapTop("Back");
		Assert.Equal(Define.SCENE_MENU_ADAS_PUB, Runner.CurrentSceneName);

		// The 50 over the price shows exactly one price was taken: 50 is left.
		UserData.AddGold(cost + 50);
		UserData.Save();
		TapTop("More Party Slots");
		TapTop("OK");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_PARTY_EXTENSION);
		Assert.Equal(50, UserData.GetHaveGold());
		Assert.Equal(1, UserData.ExtensionPartyNum);
		TapTop("OK");
		// The new balance is shown once the dialog closes.
		AssertShows("50");
		// the next slot costs the next price
		TapTop("More Party Slots");
		AssertShows(Text(TextManager.KEY.LABEL_NEED_SC_WITH_COLON) + Define.PARTY_EXTENSION_VAL_ARRAY[1]);
		AssertNoErrors();
	}

	// The exit button of the main menu's footer: the house ad (its banner opens the ad's page), then the app quits.
	[Fact]
	public void MainMenuExitShowsAdThenQuits()
	{
		StartInTown();
		TapTop("ExitButton");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_APP_FINISH);
		// && binds before ||, so this picks any EventTrigger, or a Pointer that is not the tweet
		// area.
		var banner = Runner.Controls().Last(c => c.Kind == "EventTrigger" || c.Kind == "Pointer" && c.Label != "TweetButtonArea");
		Runner.Tap(banner.Number);
		Assert.Contains(Runner.Recorded, r => r.Contains(SelfAdManager.GetAdUrl()));
		// Opening the ad page leaves the exit dialog up and does not quit.
		Assert.False(Runner.QuitRequested);
		TapTop("Cancel");
		Assert.DoesNotContain(Text(TextManager.KEY.DIALOG_MESSAGE_APP_FINISH), Runner.Screen());
		Assert.False(Runner.QuitRequested);

		TapTop("ExitButton");
		TapTop("OK");
		Assert.True(Runner.QuitRequested);
		Assert.Contains(Runner.Recorded, r => r.Contains("quit", System.StringComparison.OrdinalIgnoreCase));
		AssertNoErrors();
	}

	static void MakeCharacter(string name, int sexId, int jobIndex)
	{
		// Only male and female are handled. The button starts on male, so one tap makes female.
		// jobIndex is the job dropdown's option index. The final OK closes the "added" dialog.
		var field = ControlOf<InputField>();
		if (sexId == Define.DB_SEX_ID_FEMALE) {
			TapTop(StatusUtil.GetSexText(Define.DB_SEX_ID_MALE));
		}
		Runner.Select(Runner.Controls().Last(c => c.Target is Dropdown).Number, jobIndex);
		Runner.Type(field.Number, name);
		TapTop("Decide");
		TapTop("OK");
	}

	// Eliza: with her pendant a human wizard girl named Eliza joins as Eliza; on farewell she gives no EXP but keeps
	// her level and skills for her return; the temple does not take her.
	[Fact]
	public void ElizaJoinsWithPendantAndKeepsHerGrowthOverFarewell()
	{
		StartInTown();
		var db = MyDatabase.Instance;
		TapTop("Adas Pub");
		TapTop("Make a Character");
		MakeCharacter(TextManager.Get(TextManager.KEY.UNIQUE_NAME_ELIZA), Define.DB_SEX_ID_FEMALE, 1);
		// Index 1 is the wizard. Without the pendant, the name alone gives a plain human wizard.
		Assert.Equal((Define.DB_RACE_ID_HUMAN, Define.DB_JOB_ID_WIZARD), (Party()[0].raceId, Party()[0].jobId));	// no pendant: a plain wizard

		db.GetItemCaptureTable().AddCaptureData(Define.DB_SPECIAL_ITEM_ID_ELIZA, 1, 1, Define.DB_OTHER_ITEM_KIND_FLG, "", "");
		var special = db.GetPartySpecialCaptureTable().SelectFromPrimaryKey(Define.DB_SPECIAL_PARTY_CAPTURE_ID_ELIZA);
		MakeCharacter(TextManager.Get(TextManager.KEY.UNIQUE_NAME_ELIZA), Define.DB_SEX_ID_FEMALE, 1);
		var eliza = Party()[1];
		Assert.Equal((Define.DB_RACE_ID_ELIZA, Define.DB_JOB_ID_ELIZA, special.level, special.activeSkillIds),
			(eliza.raceId, eliza.jobId, eliza.level, eliza.activeSkillIds));
		// only one Eliza
		MakeCharacter(TextManager.Get(TextManager.KEY.UNIQUE_NAME_ELIZA), Define.DB_SEX_ID_FEMALE, 1);
		Assert.Equal(Define.DB_RACE_ID_HUMAN, Party()[2].raceId);

		// she grows, the temple will not take her, then she leaves
		eliza.level = 60;
		eliza.activeSkillIds = "2.3.1";
		db.GetPartyCaptureTable().Update(eliza);
		TapTop("TownButton");
		TapTop("Light Temple");
		TapTop("Sacrifice");
		// the two plain wizards named Eliza are listed, she (level 60) is not
		Assert.Equal(2, RowsShowing(eliza.name));
		// Level 60 belongs only to her, so a row showing "60" would be hers.
		Assert.Equal(0, RowsShowing("60"));
		TapTop("TownButton");
		TapTop("Adas Pub");
		TapTop("Farewell");
		// She is picked by her level, the one row showing "60".
		TapRow("60");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_FARWELL_UNIQUE);
		TapTop("OK");
		// Her farewell gives no EXP, and her level and skills go back to the special record.
		Assert.Equal(0, UserData.GetHaveExp());
		Assert.DoesNotContain(Party(), p => p.raceId == Define.DB_RACE_ID_ELIZA);
		special = db.GetPartySpecialCaptureTable().SelectFromPrimaryKey(Define.DB_SPECIAL_PARTY_CAPTURE_ID_ELIZA);
		Assert.Equal((60, "2.3.1"), (special.level, special.activeSkillIds));

		// she comes back as she left
		TapTop("OK");
		TapTop("Back");
		TapTop("Make a Character");
		MakeCharacter(TextManager.Get(TextManager.KEY.UNIQUE_NAME_ELIZA), Define.DB_SEX_ID_FEMALE, 1);
		eliza = Party().Single(p => p.raceId == Define.DB_RACE_ID_ELIZA);
		Assert.Equal((60, "2.3.1"), (eliza.level, eliza.activeSkillIds));
		AssertNoErrors();
	}

	// Sacrifice rules: the dead are not offered; fewer souls give back less (55 % at one soul), homunculi half.
	[Fact]
	public void SacrificeRulesListAndReturn()
	{
		StartInTown();
		var full = AddMember("Full", 50);
		var oneSoul = AddMember("OneSoul", 50, soulPoint: 1);
		var homunculus = AddMember("Homunculus", 50, raceId: Define.DB_RACE_ID_HOMUNCULUS);
		AddMember("Dead", 80, dead: true);
		long fullSc = StatusUtil.GetReturnSc(full);
		// The ±1 allows for rounding. For example, a full refund of 1000 gives 549..551 at one
		// soul and 499..500 for a homunculus.
		Assert.InRange(StatusUtil.GetReturnSc(oneSoul), fullSc * 55 / 100 - 1, fullSc * 55 / 100 + 1);
		Assert.InRange(StatusUtil.GetReturnSc(homunculus), fullSc / 2 - 1, fullSc / 2);

		TapTop("Light Temple");
		TapTop("Sacrifice");
		Assert.Equal(0, RowsShowing("Dead"));
		TapRow("OneSoul");
		AssertShows(Text(TextManager.KEY.LABEL_GET_SC_VAL) + StatusUtil.GetReturnSc(oneSoul));
		// The first OK confirms the sacrifice and the second closes the result.
		TapTop("OK");
		TapTop("OK");
		TapRow("Homunculus");
		TapTop("OK");
		Assert.Equal(StatusUtil.GetReturnSc(oneSoul) + StatusUtil.GetReturnSc(homunculus), UserData.GetHaveGold());
		Assert.Equal(new[] { "Full", "Dead" }, Party().Select(p => p.name));
		AssertNoErrors();
	}

	/// <summary>Tries to raise the member until the wanted end is seen (each try is a coin toss); returns its screen.</summary>
	static string TryResurrectionUntil(string name, bool wantRevived)
	{
		for (int i = 0; i < 40; i++) {
			TapRow(name);
			TapTop("OK");
			// The screen is read before its OK closes the result.
			string screen = Runner.Screen();
			bool revived = screen.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_SUCCEED_RESURRECTION));
			TapTop("OK");
			if (revived == wantRevived) {
				return screen;
			}
			// revived where a failure was wanted: let the member die again and come back to the temple
			var member = Party().Single(p => p.name == name);
			// The member is made dead again, and the list is reopened so it lists the member once
			// more.
			member.deadFlg = true;
			MyDatabase.Instance.GetPartyCaptureTable().Update(member);
			TapTop("Back");
			TapTop("Resurrection");
		}
		Assert.Fail("no " + (wantRevived ? "success" : "failure") + " in 40 tries");
		// This is never reached, since Assert.Fail throws. The return only satisfies the compiler.
		return null;
	}

	// Resurrection rules: a failure costs one soul; with none left the member is lost and the party closes ranks;
	// a living elf priest (special skill 2) makes every try succeed.
	[Fact]
	public void ResurrectionRulesSoulsAndPriest()
	{
		StartInTown();
		AddMember("First", 5, soulPoint: 3, dead: true);
		AddMember("Second", 5, soulPoint: 1, dead: true);
		AddMember("Third", 5);
		TapTop("Light Temple");
		TapTop("Resurrection");

		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_SP_DECREASED), TryResurrectionUntil("First", false));
		var first = Party().Single(p => p.name == "First");
		// A failure costs one soul, from 3 to 2, and the member stays dead.
		Assert.Equal((2, true), (first.soulPoint, first.deadFlg));

		Assert.Contains(Text(TextManager.KEY.DIALOG_MESSAGE_LOST_CHARACTER), TryResurrectionUntil("Second", false));
		// Losing the last soul removes Second. Third moves from id 3 to 2.
		Assert.Equal(new[] { (1, "First"), (2, "Third") }, Party().Select(p => (p.id, p.name)));
		Assert.Equal(0, RowsShowing("Second"));

		// a dead priest does not help; a living one does, every time
		AddMember("Priest", 5, dead: true, raceId: 3, jobId: Define.DB_JOB_ID_PRIEST);
		TapTop("Back");
		TapTop("Resurrection");
		TapRow("First");
		AssertShows(Define.RESURRECTION_SUCCESS_PROBABILITY + Define.PERCENT);
		TapTop("Cancel");
		var priest = Party().Single(p => p.name == "Priest");
		priest.deadFlg = false;
		MyDatabase.Instance.GetPartyCaptureTable().Update(priest);
		TapTop("Back");
		TapTop("Resurrection");
		// Five tries in a row all succeed, and none costs a soul.
		for (int i = 0; i < 5; i++) {
			TapRow("First");
			AssertShows("100" + Define.PERCENT);
			TapTop("OK");
			AssertShows(TextManager.KEY.DIALOG_MESSAGE_SUCCEED_RESURRECTION);
			TapTop("OK");
			first = Party().Single(p => p.name == "First");
			Assert.Equal((2, false), (first.soulPoint, first.deadFlg));
			first.deadFlg = true;
			MyDatabase.Instance.GetPartyCaptureTable().Update(first);
			TapTop("Back");
			TapTop("Resurrection");
		}
		AssertNoErrors();
	}

	// Party limit: MAX_MEMBER plus the bought slots; making the last member leads back to the pub; slots stop at MAX_PARTY_EXTENSION.
	[Fact]
	public void PartyLimitRules()
	{
		StartInTown();
		// One member short of MAX_MEMBER, so making one reaches the limit.
		for (int i = 1; i < Define.MAX_MEMBER; i++) {
			AddMember("M" + i, 1);
		}
		TapTop("Adas Pub");
		TapTop("Make a Character");
		MakeCharacter("Last", Define.DB_SEX_ID_MALE, 0);
		Assert.Equal(Define.MAX_MEMBER, Party().Count);
		// At the limit, Decide leads back to the pub instead of a fresh page.
		Assert.Equal(Define.SCENE_MENU_ADAS_PUB, Runner.CurrentSceneName);
		TapTop("Make a Character");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_NOTICE_MEMBER_MAX);
		TapTop("OK");
		Assert.Equal(Define.SCENE_MENU_ADAS_PUB, Runner.CurrentSceneName);

		// Exactly the first price, so the purchase goes through.
		UserData.AddGold(Define.PARTY_EXTENSION_VAL_ARRAY[0]);
		TapTop("More Party Slots");
		TapTop("OK");
		TapTop("OK");
		TapTop("Make a Character");
		Assert.Equal(Define.SCENE_MENU_ADAS_PUB_CHARA_MAKE, Runner.CurrentSceneName);
		TapTop("Cancel");

		// This is set directly to the cap, without buying every slot.
		UserData.ExtensionPartyNum = Define.MAX_PARTY_EXTENSION;
		TapTop("More Party Slots");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_NOTICE_EXTENSION_MAX);
		TapTop("OK");
		Assert.Equal(Define.MAX_PARTY_EXTENSION, UserData.ExtensionPartyNum);
		AssertNoErrors();
	}

	// Formation limit: a saved full formation takes no sixth member even position first; a member put on a taken slot
	// sends its holder to the reserve; tapping a taken slot first takes its holder off.
	[Fact]
	public void FormationLimitRules()
	{
		StartInTown();
		for (int i = 1; i <= Define.MAX_TACTICS; i++) {
			// The formation is already full and saved before the scene opens.
			AddMember("M" + i, i, positionId: i);
		}
		AddMember("Reserve", 1);
		TapTop("Adas Pub");
		TapTop("Deploy Party");
		Assert.True(Enumerable.Range(1, Define.MAX_TACTICS).All(SlotShowsMember));

		TapTop("PositionButton9");
		TapRow("Reserve");
		AssertShows(TextManager.KEY.DIALOG_MESSAGE_MAX_TACTICS);
		TapTop("OK");
		Assert.False(SlotShowsMember(9));

		// Putting Reserve on slot 1 sends M1 to the reserve, so the count is unchanged.
		TapRow("Reserve");
		TapTop("PositionButton1");
		Assert.True(SlotShowsMember(1));
		// Tapping a taken slot first takes its holder (M2) off.
		TapTop("PositionButton2");
		Assert.False(SlotShowsMember(2));
		TapTop("PositionButton2");	// the second tap only clears the choice
		Assert.Equal((Define.MAX_TACTICS - 1).ToString(), SceneChild<MenuAdasPubTacticsController>("NumLabel").GetComponent<Text>().text);

		TapTop("Decide");
		TapTop("OK");
		Assert.Equal(new[] { ("M1", 0), ("M2", 0), ("M3", 3), ("M4", 4), ("M5", 5), ("Reserve", 1) },
			Party().Select(p => (p.name, p.positionId)));
		AssertNoErrors();
	}

	static ItemCaptureData Equip(int id, int memberId, int partsId)
	{
		// Id is the item row. equipmentId is the member's id, where 0 means unequipped.
		var item = new ItemCaptureData { id = id, itemId = 1, level = 1, num = 1, equipmentId = memberId, equipmentPartsId = partsId };
		MyDatabase.Instance.GetItemCaptureTable().Update(item);
		return item;
	}

	// StatusUtil.LostPartyMember: the lost give back their equipment, the rest are numbered anew and keep theirs.
	[Fact]
	public void LostPartyMemberRenumbersPartyAndTakesOffEquipment()
	{
		StartInTown();
		foreach (string name in new[] { "A", "B", "C", "D", "E" }) {
			AddMember(name, 1);
		}
		// Items 1-4 are worn by members 2-5, and item 5 by nobody.
		Equip(1, 2, 1);
		Equip(2, 3, 1);
		Equip(3, 4, 2);
		Equip(4, 5, 3);
		Equip(5, 0, 0);
		var items = MyDatabase.Instance.GetItemCaptureTable();

		// Losing B frees item 1. C, D and E move down from ids 3-5 to 2-4, and their items follow.
		StatusUtil.LostPartyMember(new System.Collections.Generic.List<int> { 2 });
		Assert.Equal(new[] { (1, "A"), (2, "C"), (3, "D"), (4, "E") }, Party().Select(p => (p.id, p.name)));
		Assert.Equal(new[] { (0, 0), (2, 1), (3, 2), (4, 3), (0, 0) },
			items.SelectAll().OrderBy(i => i.id).Select(i => (i.equipmentId, i.equipmentPartsId)));

		// The ids are the current ones, so 1 and 3 are A and D. D's item 3 is freed, and E's item
		// moves to 2.
		StatusUtil.LostPartyMember(new System.Collections.Generic.List<int> { 1, 3 });
		Assert.Equal(new[] { (1, "C"), (2, "E") }, Party().Select(p => (p.id, p.name)));
		Assert.Equal(new[] { (0, 0), (1, 1), (0, 0), (2, 3), (0, 0) },
			items.SelectAll().OrderBy(i => i.id).Select(i => (i.equipmentId, i.equipmentPartsId)));
		// Freed items stay in the table; they are only taken off.
		Assert.Equal(5, items.SelectAll().Count);
	}

	static Dropdown RaceDropdown() { return (Dropdown)Runner.Controls().First(c => c.Target is Dropdown).Target; }
	static Dropdown JobDropdown() { return (Dropdown)Runner.Controls().Last(c => c.Target is Dropdown).Target; }

	// Character making by race: fairies are women, antiques men with one soul; homunculi and antiques cannot be priests
	// (or priest warriors), and a priest chosen before becomes a warrior.
	[Fact]
	public void CharaMakeRaceRules()
	{
		StartInTown();
		TapTop("Adas Pub");
		TapTop("Make a Character");
		var sexButton = Runner.Controls().First(c => c.Label == StatusUtil.GetSexText(Define.DB_SEX_ID_MALE));
		int allJobs = JobDropdown().options.Count;
		// Priest is chosen first, to see it replaced when the race forbids it.
		Runner.Select(Runner.Controls().Last(c => c.Target is Dropdown).Number, Define.DB_JOB_ID_PRIEST - 1);

		// Fairy forces female and locks the button, but keeps every job.
		Runner.Select(Runner.Controls().First(c => c.Target is Dropdown).Number, Define.DB_RACE_ID_FAIRY - 1);
		Assert.Equal(StatusUtil.GetSexText(Define.DB_SEX_ID_FEMALE), sexButton.Target.GetComponentInChildren<Text>().text);
		Assert.False(((Button)sexButton.Target).interactable);
		Assert.Equal(allJobs, JobDropdown().options.Count);

		Runner.Select(Runner.Controls().First(c => c.Target is Dropdown).Number, Define.DB_RACE_ID_ANTIQUE - 1);
		Assert.Equal(StatusUtil.GetSexText(Define.DB_SEX_ID_MALE), sexButton.Target.GetComponentInChildren<Text>().text);
		// Antique forces male and removes two jobs.
		Assert.Equal(allJobs - 2, JobDropdown().options.Count);
		Assert.DoesNotContain(JobDropdown().options, o => o.text == Text(TextManager.KEY.NAME_JOB_3));
		Runner.Type(Runner.Controls().First(c => c.Target is InputField).Number, "Golem");
		TapTop("Decide");
		var antique = Assert.Single(Party());
		// The priest chosen earlier became a warrior, and an antique has one soul.
		Assert.Equal((Define.DB_RACE_ID_ANTIQUE, Define.DB_SEX_ID_MALE, Define.DB_JOB_ID_WARRIOR, 1),
			(antique.raceId, antique.sexId, antique.jobId, antique.soulPoint));
		TapTop("OK");

		// on the fresh page a human may be anything again
		Runner.Select(Runner.Controls().First(c => c.Target is Dropdown).Number, Define.DB_RACE_ID_HOMUNCULUS - 1);
		Assert.Equal(allJobs - 2, JobDropdown().options.Count);
		Runner.Select(Runner.Controls().First(c => c.Target is Dropdown).Number, Define.DB_RACE_ID_HUMAN - 1);
		Assert.Equal(allJobs, JobDropdown().options.Count);
		// The sex is unknown here, so the button is found under either label.
		var freshSexButton = Runner.Controls().First(c => c.Label == StatusUtil.GetSexText(Define.DB_SEX_ID_MALE) || c.Label == StatusUtil.GetSexText(Define.DB_SEX_ID_FEMALE));
		Assert.True(((Button)freshSexButton.Target).interactable);
		AssertNoErrors();
	}
}

using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

/// <summary>
/// Starts the game from its first scene on a fresh data folder, as the player does, and gives the
/// tests a server stand-in on a free loopback port (Define reads GAME_SERVER_URL once a process).
/// </summary>
public static class GameHarness
{
	/// <summary>
	/// Chosen once per process. Init puts this same prefix in the environment, and every server of
	/// the run listens on it.
	/// </summary>
	public static readonly string ServerPrefix = GameServer.Server.FreePrefix();
	static GameServer.Server sServer;

	/// <summary>
	/// Runs before any test code. That is early enough to set GAME_SERVER_URL before Define reads
	/// it, which happens once per process.
	/// </summary>
	[ModuleInitializer]
	internal static void Init()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", ServerPrefix);
	}

	public static GameServer.Server StartServer()
	{
		// There is at most one server per process. Later calls reuse it, with its state folder.
		if (sServer == null) {
			sServer = new GameServer.Server(ServerPrefix, NewFolder());
			sServer.Start();
		}
		return sServer;
	}

	public static void StopServer()
	{
		sServer?.Stop();
		// Reset to null so the next StartServer builds a fresh server on a new folder.
		sServer = null;
	}

	public static string NewFolder()
	{
		// A new GUID folder per call, so saves of different tests never meet.
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>The game's start on a data folder (a new one unless given), run until its first scene has moved on.</summary>
	public static void StartGame(string dataDir = null, UnityEngine.SystemLanguage language = UnityEngine.SystemLanguage.English)
	{
		Runner.Reset();
		// The game keeps its state in statics. Without this reset, a second StartGame in the same
		// process would reuse the previous database and scene history.
		ResetGameStatics();
		Runner.PersistentDataPath = dataDir ?? NewFolder();
		Runner.SystemLanguage = language;
		SceneTable.Configure();
		Runner.Start("Title");
		// At most 30 simulated seconds. The loop stops once Title has moved on or the game has
		// asked to quit.
		for (int i = 0; i < 30 && Runner.CurrentSceneName == "Title" && !Runner.QuitRequested; i++) {
			Runner.Run(1f);
			// The result is not checked: until the start-select list is up, nothing matches and
			// the tap does nothing.
			Runner.TapText(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_START_SELECT_1));	// the first start's start-select list: new game
		}
	}

	/// <summary>A player past the opening: the game started on a new data folder, standing in the main menu. Returns the folder.</summary>
	public static string StartPastOpening(UnityEngine.SystemLanguage language = UnityEngine.SystemLanguage.English)
	{
		string dir = NewFolder();
		// Set before Save so the save with OpeningFlg off lands in the folder StartGame is given
		// next.
		Runner.PersistentDataPath = dir;
		UserData.OpeningFlg = false;
		UserData.Save();
		StartGame(dir, language);
		RunUntilScene("MenuMain");
		return dir;
	}

	/// <summary>The game keeps its state in statics, as a Unity process would: a new game starts them anew.</summary>
	public static void ResetGameStatics()
	{
		var asm = typeof(MyDatabase).Assembly;
		SetStatic(typeof(MyDatabase), "sInstance", null);
		var sceneManager = asm.GetType("MyLib.LoadSceneManager");
		((System.Collections.IList)GetStatic(sceneManager, "sPrevSceneNames")).Clear();
		SetStatic(sceneManager, "sSaveSceneName", null);
		SetStatic(sceneManager, "sHistoryMaxNum", 10);
		var textManager = asm.GetType("MyLib.TextManager");
		// The language and the loaded texts are cleared so a game started in another language
		// loads its own texts.
		SetStatic(textManager, "mLang", MyLib.TextManager.LANGUAGE.NONE);
		((System.Collections.IDictionary)GetStatic(textManager, "sDictionary")).Clear();
	}

	static object GetStatic(Type type, string name)
	{
		return type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
	}

	static void SetStatic(Type type, string name, object value)
	{
		type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}

	/// <summary>Runs simulated time until the scene is the given one.</summary>
	public static void RunUntilScene(string scene, float maxSeconds = 30f)
	{
		for (float t = 0; t < maxSeconds && Runner.CurrentSceneName != scene; t += 1f) {
			Runner.Run(1f);
		}
		// Checked after the loop so a timeout fails showing the scene actually reached.
		Assert.Equal(scene, Runner.CurrentSceneName);
	}

	/// <summary>Taps the first control whose label holds the text, failing the test where there is none.</summary>
	public static void Tap(string label)
	{
		// Takes the first match. TapExact and TapLast cover labels that other labels contain.
		Assert.True(Runner.TapText(label), "no control '" + label + "' on screen:\n" + Runner.Screen());
	}
}

using MyLib;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

public class SceneOneController : MonoBehaviour
{
	public static int sStarted;
	void Start() { sStarted++; }
}

public class SceneTwoController : MonoBehaviour
{
	public static int sStarted;
	void Start() { sStarted++; }
}

public class LoadSceneManagerTests
{
	// The scene history that every menu's return button and footer rests on.
	[Fact]
	public void HistorySavePointAndBackBuildAndStartEachScene()
	{
		Runner.Reset();
		GameHarness.ResetGameStatics();
		// The counters are statics and outlive earlier tests, so they are zeroed before the first
		// scene starts.
		SceneOneController.sStarted = SceneTwoController.sStarted = 0;
		LoadSceneManager.Init("SceneOne");
		Runner.Start("SceneOne");
		Runner.Run(0.1f);
		Assert.Equal(1, SceneOneController.sStarted);

		LoadSceneManager.SavePoint();
		LoadSceneManager.LoadScene("SceneTwo");
		Runner.Run(0.1f);
		Assert.Equal("SceneTwo", Runner.CurrentSceneName);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(SceneTwoController)));
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(SceneOneController)));
		Assert.Equal(1, SceneTwoController.sStarted);
		// Two entries: SceneOne from Init and SceneTwo from LoadScene.
		Assert.Equal(2, LoadSceneManager.GetStackSceneCount());

		// the same scene again is not a new history entry
		LoadSceneManager.LoadScene("SceneTwo");
		Runner.Run(0.1f);
		Assert.Equal(2, LoadSceneManager.GetStackSceneCount());
		// The stack stays at two, but the scene is still built anew, so Start runs a second time.
		Assert.Equal(2, SceneTwoController.sStarted);

		// restoring the save point drops the history above it
		LoadSceneManager.RestorePoint();
		Assert.Equal(1, LoadSceneManager.GetStackSceneCount());
		LoadSceneManager.LoadScene("SceneTwo");
		// BackScene comes straight after LoadScene, before any frame runs, and still lands on
		// SceneOne, which is built a second time.
		LoadSceneManager.BackScene();
		Runner.Run(0.1f);
		Assert.Equal("SceneOne", Runner.CurrentSceneName);
		Assert.Equal(2, SceneOneController.sStarted);
	}
}

// Stand-in for the Unity player (engine stand-in): loads the first scene and takes the commands on standard input.
using System;
using UnityEngine.StandIn;

public class Program
{
	public static int Main(string[] args)
	{
		SceneTable.Configure();
		Runner.Start("Title");
		Runner.Run(1f);
		string scene = Open(args.Length > 0 ? args[0] : null);
		Console.Write(Runner.Screen());
		string line;
		while (!Runner.QuitRequested && (line = Console.ReadLine()) != null)
		{
			bool goOn;
			try { goOn = PlayerShell.Execute(line); }
			catch (ArgumentException e)
			{
				Console.WriteLine("? " + e.Message);
				continue;
			}
			catch (InvalidOperationException e)
			{
				Console.WriteLine("? " + e.Message);
				continue;
			}
			if (!goOn) break;
			scene = Open(scene);
			Console.Write(Runner.Screen());
		}
		Runner.Close();
		return 0;
	}

	// 名前で指定したシーンは、Title が最初のシーンへ進んでから、ゲームと同じく LoadSceneManager で開く
	static string Open(string scene)
	{
		if (scene == null || Runner.CurrentSceneName == "Title" || Runner.QuitRequested) return scene;
		MyLib.LoadSceneManager.LoadScene(scene);
		Runner.Run(1f);
		return null;
	}
}

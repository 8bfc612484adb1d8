// Stand-in for the Unity player (engine stand-in): loads the first scene and takes the commands on standard input.
using System;
using UnityEngine.StandIn;

public class Program
{
	public static int Main(string[] args)
	{
		SceneTable.Configure();
		Runner.Start(args.Length > 0 ? args[0] : "Title");
		Runner.Run(1f);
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
			Console.Write(Runner.Screen());
		}
		Runner.Quit();
		return 0;
	}
}

// Stand-in for the Unity player's touch screen (engine stand-in): the commands of DESIGN rule 8.
using System;
using System.Globalization;
using UnityEngine.StandIn;

public class PlayerShell
{
	// 一行のコマンドを実行する。false なら終わり
	public static bool Execute(string line)
	{
		string[] p = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (p.Length == 0) return true;
		int n;
		switch (p[0])
		{
		case "quit":
			Runner.Close();
			return false;
		case "hold":
			Runner.Hold(Int(p, 1), Float(p, 2));
			break;
		case "type":
			Runner.Type(Int(p, 1), p.Length > 2 ? p[2] : "");
			break;
		case "select":
			Runner.Select(Int(p, 1), Int(p, 2));
			break;
		case "toggle":
			Runner.Toggle(Int(p, 1));
			break;
		case "wait":
			Runner.Run(Float(p, 1));
			break;
		case "pause":
			Runner.Pause();
			break;
		case "resume":
			Runner.Resume();
			break;
		default:
			if (!int.TryParse(p[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
				throw new ArgumentException("unknown command: " + line.Trim());
			Runner.Tap(n);
			break;
		}
		return !Runner.QuitRequested;
	}

	static int Int(string[] p, int i)
	{
		if (p.Length <= i) throw new ArgumentException("missing number");
		return int.Parse(p[i].Split(' ')[0], CultureInfo.InvariantCulture);
	}

	static float Float(string[] p, int i)
	{
		if (p.Length <= i) throw new ArgumentException("missing seconds");
		return float.Parse(p[i].Split(' ')[0], CultureInfo.InvariantCulture);
	}
}

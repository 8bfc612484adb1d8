// Stand-in for Unity's UnityEngine.Application (engine stand-in): device calls are recorded.
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Application
	{
		public static string persistentDataPath { get { return Runner.PersistentDataPath; } }
		public static string streamingAssetsPath { get { return Path.Combine(Engine.BaseDir, "StreamingAssets"); } }
		public static string dataPath { get { return Engine.BaseDir; } }
		public static SystemLanguage systemLanguage { get { return Runner.SystemLanguage; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }

		public static void OpenURL(string url) { Runner.Record("OpenURL " + url); }
		public static void CaptureScreenshot(string filename)
		{
			Runner.Record("CaptureScreenshot " + filename);
			// on a device the image is written under persistentDataPath; here an empty file stands for it
			string path = Path.Combine(persistentDataPath, filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, new byte[0]);
		}
		public static void Quit() { Runner.Record("Quit"); Runner.Quit(); }
	}
}

// Stand-in for Unity's UnityEngine.Screen (engine stand-in): a portrait phone screen.
namespace UnityEngine
{
	public class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}
}

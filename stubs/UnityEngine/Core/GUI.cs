// Stand-in for Unity's UnityEngine.GUI (engine stand-in): immediate-mode drawing draws nothing.
namespace UnityEngine
{
	public class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
	}
}

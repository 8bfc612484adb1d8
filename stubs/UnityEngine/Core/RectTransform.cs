// Stand-in for Unity's UnityEngine.RectTransform (engine stand-in).
namespace UnityEngine
{
	/// <summary>
	/// rect comes from sizeDelta and pivot alone, ignoring anchors and parent size, unlike Unity.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
		public Vector2 sizeDelta { get; set; } = new Vector2(Screen.width, Screen.height);	// 画面いっぱいに伸ばした UI の大きさ
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
	}
}

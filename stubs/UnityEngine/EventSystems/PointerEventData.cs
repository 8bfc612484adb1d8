// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData (engine stand-in).
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public GameObject pointerPress { get; set; }
		public int clickCount { get; set; }
	}
}

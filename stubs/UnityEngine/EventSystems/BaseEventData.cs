// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData (engine stand-in).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public GameObject selectedObject { get; set; }
	}
}

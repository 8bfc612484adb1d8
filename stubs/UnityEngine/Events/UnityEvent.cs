// Stand-in for Unity's UnityEngine.Events.UnityEvent (engine stand-in).
namespace UnityEngine.Events
{
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { mCalls.Add(call); }
		public void RemoveListener(UnityAction call) { mCalls.Remove(call); }
		public void Invoke() { foreach (UnityAction a in mCalls.ToArray()) a(); }
	}
}

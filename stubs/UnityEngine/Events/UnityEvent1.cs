// Stand-in for Unity's UnityEngine.Events.UnityEvent<T0> (engine stand-in).
namespace UnityEngine.Events
{
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { mCalls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { mCalls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in mCalls.ToArray()) a(arg0); }
	}
}

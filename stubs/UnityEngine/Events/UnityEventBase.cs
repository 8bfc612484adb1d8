// Stand-in for Unity's UnityEngine.Events.UnityEventBase (engine stand-in).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// GetPersistentEventCount always returns 0 here, unlike Unity.
	/// </summary>
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> mCalls = new List<Delegate>();

		public void RemoveAllListeners() { mCalls.Clear(); }
		public int GetPersistentEventCount() { return 0; }

		internal void InvokeAll(object[] args)
		{
			foreach (Delegate d in mCalls.ToArray()) d.DynamicInvoke(args);
		}
	}
}

// Stand-in for Unity's UnityEngine.Object (engine stand-in).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// DontDestroyOnLoad on a child object marks the root of its hierarchy, whereas Unity only
	/// honours it for root GameObjects or components on them.
	/// </summary>
	public class Object
	{
		static int sNextId = 1;
		internal readonly int mInstanceId = sNextId++;
		internal bool mDestroyed;
		string mName = "";

		public string name { get { return GetName(); } set { SetName(value); } }

		internal virtual string GetName() { return mName; }
		internal virtual void SetName(string value) { mName = value; }

		public int GetInstanceID() { return mInstanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && mDestroyed); }
		public override int GetHashCode() { return mInstanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, Time.time + t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.mDontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.AllSceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.mComponents)
					if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
			}
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent); }
	}
}

// Stand-in for Unity's component life cycle (engine stand-in): AddComponent, Awake, OnEnable/OnDisable, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Lifecycle
	{
		static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();

		internal static Component AddComponent(GameObject go, Type type, bool fill)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && go.FindComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0, fill);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = go;
			go.mComponents.Add(c);
			if (fill) SerializedFields.Fill(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && go.activeInHierarchy) Awaken(mb);
			return c;
		}

		internal static void Awaken(MonoBehaviour mb)
		{
			if (!mb.mAwoken)
			{
				mb.mAwoken = true;
				Send(mb, "Awake");
				Send(mb, "OnApplicationPause", false);	// Unity も起動時に Awake の後で送る
			}
			if (mb.enabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
		}

		internal static void SendEnable(MonoBehaviour mb, bool enabled)
		{
			if (enabled) Awaken(mb);
			else if (mb.mAwoken) Send(mb, "OnDisable");
		}

		// activeInHierarchy が変わったとき: Awake/OnEnable または OnDisable とコルーチンの停止
		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (!HierarchyActive(mb.gameObject, go, now)) continue;
				if (now) Awaken(mb);
				else
				{
					if (mb.enabled && mb.mAwoken) Send(mb, "OnDisable");
					Coroutines.StopAll(mb);
				}
			}
		}

		// go より下の部分が自分で有効か (go 自身の変化を除く)
		static bool HierarchyActive(GameObject target, GameObject top, bool topActive)
		{
			for (GameObject g = target; g != top; g = g.transform.parent.gameObject)
				if (!g.mActiveSelf) return false;
			return true;
		}

		internal static object Send(MonoBehaviour mb, string method, params object[] args)
		{
			MethodInfo m = Find(mb.GetType(), method, args.Length);
			if (m == null) return null;
			try { return m.Invoke(mb, args); }
			catch (Exception e) { Engine.ReportException(e); return null; }
		}

		internal static bool Has(Type type, string method) { return Find(type, method, 0) != null || Find(type, method, 1) != null; }

		static MethodInfo Find(Type type, string method, int argc)
		{
			string key = type.FullName + "#" + method + "#" + argc;
			MethodInfo found;
			if (sMethods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == method && m.GetParameters().Length == argc && !m.ContainsGenericParameters) { found = m; break; }
				if (found != null) break;
			}
			sMethods[key] = found;
			return found;
		}
	}
}

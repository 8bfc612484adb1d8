// Stand-in for Unity's player loop (engine stand-in): scene objects, frames, destroy, Invoke, scene loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// Time is simulated rather than read from a clock: each RunFrame adds exactly one 30 fps step,
	/// scaled by timeScale, and a frame sends Start, Update and OnGUI but never FixedUpdate or
	/// LateUpdate, unlike Unity's player loop.
	/// </summary>
	internal static class Engine
	{
		internal const float FRAME = 1f / 30f;

		static readonly List<GameObject> sRoots = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();
		static readonly List<Fade> sFades = new List<Fade>();
		static readonly List<WWW> sRequests = new List<WWW>();
		static string sPendingScene;
		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

		class InvokeEntry { public MonoBehaviour Owner; public string Method; public float At; }
		class Fade { public CanvasRenderer Target; public float From, To, Start, Duration; public bool Unscaled; }

		internal static string BaseDir { get { return Path.GetDirectoryName(typeof(Engine).Assembly.Location); } }

		// ---- scene objects
		internal static void AddRoot(GameObject go) { if (!sRoots.Contains(go)) sRoots.Add(go); }
		internal static void RemoveRoot(GameObject go) { sRoots.Remove(go); }
		internal static List<GameObject> Roots { get { return sRoots; } }

		// 描く順 (深さ優先) のすべてのシーンオブジェクト。DontDestroyOnLoad のものは Unity と同じく後ろ、手前に描くもの (rule 5) はそのルートの後ろ
		internal static List<GameObject> AllSceneObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in sRoots.ToArray()) if (!root.mDontDestroyOnLoad) WalkRoot(root, list);
			foreach (GameObject root in sRoots.ToArray()) if (root.mDontDestroyOnLoad) WalkRoot(root, list);
			return list;
		}
		static void WalkRoot(GameObject root, List<GameObject> list)
		{
			List<GameObject> front = new List<GameObject>();
			Walk(root, list, front);
			foreach (GameObject go in front) Walk(go, list, null);
		}
		static void Walk(GameObject go, List<GameObject> list, List<GameObject> front)
		{
			if (go.mDestroyed) return;
			if (front != null && go.mDrawnInFront) { front.Add(go); return; }
			list.Add(go);
			foreach (Transform child in go.transform.mChildren.ToArray()) Walk(child.gameObject, list, front);
		}

		internal static List<MonoBehaviour> ActiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in AllSceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.mComponents.ToArray())
					if (c is MonoBehaviour && !c.mDestroyed && ((MonoBehaviour)c).enabled) list.Add((MonoBehaviour)c);
			}
			return list;
		}

		// ---- type lookup (any namespace, all loaded assemblies)
		internal static Type FindType(string name)
		{
			Type found;
			if (sTypes.TryGetValue(name, out found)) return found;
			try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types)
					if (t.Name == name && !t.IsGenericTypeDefinition) { found = t; break; }
				if (found != null) break;
			}
			sTypes[name] = found;
			return found;
		}

		// ---- destroy
		internal static void ScheduleDestroy(Object obj, float at) { sDestroys.Add(new KeyValuePair<Object, float>(obj, at)); }

		static void RunDestroys()
		{
			List<KeyValuePair<Object, float>> due = sDestroys.Where(kv => kv.Value <= Time.time + 0.0001f).ToList();
			foreach (var kv in due) sDestroys.Remove(kv);
			foreach (var kv in due) DestroyNow(kv.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.mDestroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy)
					foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(false))
						if (mb.enabled && mb.mAwoken) Lifecycle.Send(mb, "OnDisable");
				DestroyTree(go);
				Transform p = go.transform.parent;
				if (p != null) p.mChildren.Remove(go.transform);
				sRoots.Remove(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.enabled && mb.mAwoken && c.gameObject.activeInHierarchy) Lifecycle.Send(mb, "OnDisable");
				if (mb != null && mb.mAwoken) Lifecycle.Send(mb, "OnDestroy");
				Coroutines.StopAll(mb);
				c.mDestroyed = true;
				c.gameObject.mComponents.Remove(c);
				return;
			}
			obj.mDestroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.mChildren.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					if (mb.mAwoken) Lifecycle.Send(mb, "OnDestroy");
					Coroutines.StopAll(mb);
				}
				c.mDestroyed = true;
			}
			go.mDestroyed = true;
		}

		// ---- Invoke
		internal static void ScheduleInvoke(MonoBehaviour owner, string method, float delay)
		{
			sInvokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.time + delay });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			sInvokes.RemoveAll(e => e.Owner == owner && (method == null || e.Method == method));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in sInvokes.Where(e => e.At <= Time.time + 0.0001f).ToList())
			{
				sInvokes.Remove(e);
				if (e.Owner == null || !e.Owner.isActiveAndEnabled) continue;
				Lifecycle.Send(e.Owner, e.Method);
			}
		}

		// ---- CrossFadeAlpha
		internal static void StartFade(CanvasRenderer target, float alpha, float duration, bool ignoreTimeScale)
		{
			sFades.RemoveAll(f => f.Target == target);
			if (duration <= 0f) { target.mAlpha = alpha; return; }
			sFades.Add(new Fade { Target = target, From = target.mAlpha, To = alpha, Start = ignoreTimeScale ? Time.unscaledTime : Time.time, Duration = duration, Unscaled = ignoreTimeScale });
		}
		static void RunFades()
		{
			foreach (Fade f in sFades.ToArray())
			{
				if (f.Target == null) { sFades.Remove(f); continue; }
				float t = ((f.Unscaled ? Time.unscaledTime : Time.time) - f.Start) / f.Duration;
				f.Target.mAlpha = Mathf.Lerp(f.From, f.To, t);
				if (t >= 1f) sFades.Remove(f);
			}
		}

		// ---- WWW
		internal static void AddRequest(WWW www) { lock (sRequests) sRequests.Add(www); }
		internal static bool RequestsInFlight { get { lock (sRequests) { sRequests.RemoveAll(w => w.isDone); return sRequests.Count > 0; } } }
		static void WaitRequests()
		{
			WWW[] list;
			lock (sRequests) list = sRequests.ToArray();
			foreach (WWW w in list)
			{
				try { w.mTask.Wait(TimeSpan.FromSeconds(40)); } catch (Exception) { }
			}
			lock (sRequests) sRequests.RemoveAll(w => w.isDone);
		}

		// ---- scenes
		internal static string CurrentScene;
		internal static void RequestScene(string name) { sPendingScene = name; }

		static void LoadPendingScene()
		{
			string name = sPendingScene;
			sPendingScene = null;
			foreach (GameObject go in sRoots.ToArray())
				if (!go.mDontDestroyOnLoad) DestroyNow(go);
			sDestroys.RemoveAll(kv => kv.Key == null);
			CurrentScene = name;
			GameObject root = new GameObject(name);
			// No scene file is read, unlike Unity's SceneManager: a scene is just a new root
			// object named after it, carrying the component named after the scene plus
			// "Controller", e.g. "Title" gets TitleController through FindType.
			Type controller = FindType(name + "Controller");
			if (controller != null && typeof(Component).IsAssignableFrom(controller)) root.AddComponent(controller);
			else Debug.LogError("Scene '" + name + "': no component " + name + "Controller");
		}

		// ---- frame
		internal static void RunFrame()
		{
			Time.sFrameCount++;
			Time.sDeltaTime = FRAME * Time.sTimeScale;
			Time.sTime += Time.sDeltaTime;
			Time.sUnscaledTime += FRAME;

			// Start は最初の Update の前
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in ActiveBehaviours())
				{
					if (mb.mStarted || mb.mDestroyed || !mb.isActiveAndEnabled) continue;
					mb.mStarted = true;
					any = true;
					Lifecycle.Send(mb, "Start");
				}
				if (!any) break;
			}
			foreach (MonoBehaviour mb in ActiveBehaviours())
				if (mb.mStarted && !mb.mDestroyed && mb.isActiveAndEnabled) Lifecycle.Send(mb, "Update");
			RunInvokes();
			// Unity runs downloads alongside frames; here the frame blocks until each pending
			// request ends or 40 seconds pass, before coroutines step.
			WaitRequests();
			Coroutines.StepAll();
			RunFades();
			// OnGUI goes out once per frame here, where Unity calls it once per GUI event, several
			// times a frame.
			foreach (MonoBehaviour mb in ActiveBehaviours())
				if (mb.mStarted && !mb.mDestroyed && mb.isActiveAndEnabled) Lifecycle.Send(mb, "OnGUI");
			RunDestroys();
			if (sPendingScene != null) LoadPendingScene();
		}

		internal static void ReportException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string text = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
			Runner.Errors.Add(text);
			Console.Error.WriteLine("Exception: " + text);
		}

		internal static void Reset()
		{
			// シーンを閉じてからアプリを終える順 (シーンのものが先)
			foreach (GameObject go in sRoots.ToArray()) if (!go.mDontDestroyOnLoad) DestroyNow(go);
			foreach (GameObject go in sRoots.ToArray()) DestroyNow(go);
			sRoots.Clear();
			sDestroys.Clear();
			sInvokes.Clear();
			sFades.Clear();
			lock (sRequests) sRequests.Clear();
			Coroutines.Clear();
			sPendingScene = null;
			CurrentScene = null;
			Time.sTime = 0f; Time.sUnscaledTime = 0f; Time.sDeltaTime = 0f; Time.sTimeScale = 1f; Time.sFrameCount = 0;
			Resources.ClearCache();
			PlayerPrefs.ClearCache();
		}
	}
}

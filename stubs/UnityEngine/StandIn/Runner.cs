// Stand-in driving API (engine stand-in): runs frames and presses controls like the Unity player and a finger would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// Controls are reached by list number, not by raycasting screen positions as Unity's
	/// EventSystem does, so an active, enabled control is listed even offscreen or covered, unless
	/// it lies before the last TouchBlocker in draw order.
	/// </summary>
	public static class Runner
	{
		static string sPersistentDataPath;
		static bool sPaused;

		public static bool QuitRequested { get; set; }
		public static List<string> Recorded { get; } = new List<string>();
		public static List<string> Errors { get; } = new List<string>();
		public static Dictionary<string, int> ArrayLengths { get; } = new Dictionary<string, int>();
		public static Dictionary<string, Type> ConcreteTypes { get; } = new Dictionary<string, Type>();
		public static HashSet<string> InactiveFields { get; } = new HashSet<string>();
		public static HashSet<Type> TouchBlockers { get; } = new HashSet<Type>();
		public static HashSet<string> FrontFields { get; } = new HashSet<string>();
		public static Dictionary<string, string> ParentFields { get; } = new Dictionary<string, string>();
		public static SystemLanguage SystemLanguage { get; set; } = LanguageOf(CultureInfo.CurrentUICulture);
		public static string CurrentSceneName { get { return Engine.CurrentScene; } }

		public static string PersistentDataPath
		{
			get
			{
				if (sPersistentDataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
					PersistentDataPath = !string.IsNullOrEmpty(env) ? env
						: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "mandala-game");
				}
				return sPersistentDataPath;
			}
			// Unity's persistentDataPath is read-only and fixed per platform; here it comes from
			// PERSISTENT_DATA_PATH or a folder under the user profile, and setting it clears the
			// PlayerPrefs cache.
			set
			{
				sPersistentDataPath = Path.GetFullPath(value);
				Directory.CreateDirectory(sPersistentDataPath);
				PlayerPrefs.ClearCache();
			}
		}

		static SystemLanguage LanguageOf(CultureInfo culture)
		{
			switch (culture.TwoLetterISOLanguageName)
			{
			case "ja": return SystemLanguage.Japanese;
			case "ko": return SystemLanguage.Korean;
			case "zh": return SystemLanguage.Chinese;
			default: return SystemLanguage.English;
			}
		}

		public static void Reset()
		{
			Engine.Reset();
			Recorded.Clear();
			Errors.Clear();
			QuitRequested = false;
			sPaused = false;
		}

		public static void Start(string firstScene)
		{
			SceneManager.LoadScene(firstScene);
			RunFrame();
		}

		public static void RunFrame() { Engine.RunFrame(); }

		// WWW が終わるまでは終わらない。中断中のアプリはフレームを進めない
		public static void Run(float seconds)
		{
			if (sPaused) return;
			int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FRAME));
			for (int i = 0; i < frames && !QuitRequested; i++) RunFrame();
			for (int i = 0; i < 3000 && Engine.RequestsInFlight && !QuitRequested; i++) RunFrame();
		}

		public static void Record(string what)
		{
			Recorded.Add(what);
			Console.Error.WriteLine("[device] " + what);
		}

		/// <summary>
		/// Unity, after OnApplicationQuit, disables and destroys every object; here objects stay
		/// until Reset, which sends OnDisable and OnDestroy.
		/// </summary>
		public static void Quit()
		{
			if (QuitRequested) return;
			foreach (MonoBehaviour mb in Engine.ActiveBehaviours()) Lifecycle.Send(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		// 電話と同じく、動いているアプリは中断してから閉じる
		public static void Close()
		{
			if (!QuitRequested) Pause();
			Quit();
		}

		// ---- screen
		public static List<Control> Controls()
		{
			List<Control> list = new List<Control>();
			List<GameObject> objects = Engine.AllSceneObjects();
			// 一番手前のダイアログの全画面の画像が、それより奥へのタッチを受け止める
			int front = objects.FindLastIndex(go => go.activeInHierarchy && go.mComponents.Exists(c => !c.mDestroyed && c is Behaviour && ((Behaviour)c).enabled && TouchBlockers.Any(t => t.IsInstanceOfType(c))));
			foreach (GameObject go in objects.Skip(Math.Max(front, 0)))
			{
				if (!go.activeInHierarchy) continue;
				Component target = null;
				string kind = null;
				foreach (Component c in go.mComponents)
				{
					if (c.mDestroyed || !(c is MonoBehaviour) || !((MonoBehaviour)c).enabled) continue;
					string k = KindOf(c);
					if (k != null && (kind == null || Rank(k) < Rank(kind))) { kind = k; target = c; }
				}
				if (kind != null) list.Add(new Control { Number = list.Count + 1, Kind = kind, Label = LabelOf(go), Target = target });
			}
			return list;
		}

		static readonly string[] KINDS = { "Button", "InputField", "Toggle", "Dropdown", "EventTrigger", "Pointer" };
		static int Rank(string kind) { return Array.IndexOf(KINDS, kind); }

		static string KindOf(Component c)
		{
			if (c is Button) return "Button";
			if (c is InputField) return "InputField";
			if (c is Toggle) return "Toggle";
			if (c is Dropdown) return "Dropdown";
			if (c is EventTrigger) return "EventTrigger";
			if (c is Selectable) return null;
			if (c is IPointerClickHandler || c is IPointerDownHandler || c is IPointerUpHandler) return "Pointer";
			return null;
		}

		static string LabelOf(GameObject go)
		{
			foreach (Text t in go.GetComponentsInChildren<Text>(false))
				if (t.enabled && t.text.Length > 0) return OneLine(t.text);
			return go.name;
		}

		static string OneLine(string s) { return s.Replace("\r", "").Replace("\n", " / "); }

		public static string Screen()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("== ").Append(CurrentSceneName).Append(" ==\n");
			foreach (GameObject go in Engine.AllSceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.mComponents)
				{
					Text t = c as Text;
					if (t != null && !t.mDestroyed && t.enabled && t.text.Trim().Length > 0) sb.Append(OneLine(t.text)).Append('\n');
				}
			}
			sb.Append("--\n");
			foreach (Control c in Controls())
			{
				sb.Append('[').Append(c.Number).Append("] ").Append(c.Kind).Append(": ").Append(c.Label);
				if (c.Target is Selectable && !((Selectable)c.Target).interactable) sb.Append(" (disabled)");
				if (c.Target is InputField) sb.Append(" = \"").Append(((InputField)c.Target).text).Append('"');
				if (c.Target is Toggle) sb.Append(((Toggle)c.Target).isOn ? " [on]" : " [off]");
				if (c.Target is Dropdown)
				{
					Dropdown d = (Dropdown)c.Target;
					sb.Append(" = ").Append(d.value).Append(" (").Append(string.Join(", ", d.options.Select((o, i) => i + ":" + o.text))).Append(')');
				}
				sb.Append('\n');
			}
			return sb.ToString();
		}

		// ---- touch
		static Control Get(int n)
		{
			if (sPaused) throw new InvalidOperationException("the app is paused: resume first");
			List<Control> list = Controls();
			if (n < 1 || n > list.Count) throw new ArgumentOutOfRangeException("n", "no control " + n + " on the screen (" + list.Count + " controls)");
			return list[n - 1];
		}

		static void Send<T>(GameObject go, Action<T, PointerEventData> call, PointerEventData data) where T : class
		{
			foreach (Component c in go.mComponents.ToArray())
			{
				T h = c as T;
				if (h == null || c.mDestroyed || !((Behaviour)c).isActiveAndEnabled) continue;
				try { call(h, data); }
				catch (Exception e) { Engine.ReportException(e); }
			}
		}

		static PointerEventData Data(GameObject go) { return new PointerEventData { pointerPress = go, clickCount = 1 }; }

		/// <summary>
		/// Only down, up and click are sent, all at once and with no position, without the enter,
		/// exit, select or drag events a real touch gives in Unity.
		/// </summary>
		public static void Tap(int n)
		{
			GameObject go = Get(n).Target.gameObject;
			PointerEventData data = Data(go);
			Send<IPointerDownHandler>(go, (h, d) => h.OnPointerDown(d), data);
			Send<IPointerUpHandler>(go, (h, d) => h.OnPointerUp(d), data);
			Send<IPointerClickHandler>(go, (h, d) => h.OnPointerClick(d), data);
			Run(1f);
		}

		public static void Hold(int n, float seconds)
		{
			GameObject go = Get(n).Target.gameObject;
			PointerEventData data = Data(go);
			Send<IPointerDownHandler>(go, (h, d) => h.OnPointerDown(d), data);
			Run(seconds);
			Send<IPointerUpHandler>(go, (h, d) => h.OnPointerUp(d), data);
			Send<IPointerClickHandler>(go, (h, d) => h.OnPointerClick(d), data);
			Run(1f);
		}

		public static void Type(int n, string text)
		{
			InputField field = Get(n).Target as InputField;
			if (field == null) throw new InvalidOperationException("control " + n + " is not an InputField");
			if (field.interactable)
			{
				try
				{
					field.text = "";
					foreach (char ch in text) field.TypeChar(ch);
					field.EndEdit();
				}
				catch (Exception e) { Engine.ReportException(e); }
			}
			Run(1f);
		}

		public static void Select(int n, int index)
		{
			Dropdown dropdown = Get(n).Target as Dropdown;
			if (dropdown == null) throw new InvalidOperationException("control " + n + " is not a Dropdown");
			if (dropdown.interactable)
			{
				try { dropdown.value = index; }
				catch (Exception e) { Engine.ReportException(e); }
			}
			Run(1f);
		}

		public static void Toggle(int n)
		{
			Toggle toggle = Get(n).Target as Toggle;
			if (toggle == null) throw new InvalidOperationException("control " + n + " is not a Toggle");
			Tap(n);
		}

		public static bool TapText(string label)
		{
			foreach (Control c in Controls())
				if (c.Label.Contains(label)) { Tap(c.Number); return true; }
			return false;
		}

		/// <summary>
		/// Only OnApplicationPause goes out; on a phone Unity also sends OnApplicationFocus(false).
		/// </summary>
		public static void Pause()
		{
			if (sPaused) return;
			foreach (MonoBehaviour mb in Engine.ActiveBehaviours()) Lifecycle.Send(mb, "OnApplicationPause", true);
			sPaused = true;
		}

		public static void Resume()
		{
			if (!sPaused) return;
			sPaused = false;
			foreach (MonoBehaviour mb in Engine.ActiveBehaviours()) Lifecycle.Send(mb, "OnApplicationPause", false);
			Run(1f);
		}
	}
}

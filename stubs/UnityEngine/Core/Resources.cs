// Stand-in for Unity's UnityEngine.Resources (engine stand-in): DESIGN rules 4 and 6.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// For GameObject or a concrete type, Load never returns null, unlike Unity, which returns null
	/// when no asset exists at the path; it builds a blank inactive object instead.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

		internal static void ClearCache() { sCache.Clear(); }

		static string Dir { get { return Path.Combine(Engine.BaseDir, "Resources"); } }
		static string LastPart(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

		public static Object Load(string path)
		{
			if (File.Exists(Path.Combine(Dir, path + ".txt"))) return Load(path, typeof(TextAsset));
			return Load(path, typeof(GameObject));
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object o;
			if (sCache.TryGetValue(key, out o) && o != null) return o;
			o = Make(path, type);
			if (o != null) sCache[key] = o;
			return o;
		}

		static Object Make(string path, Type type)
		{
			if (type == typeof(TextAsset))
			{
				string file = Path.Combine(Dir, path + ".txt");
				if (!File.Exists(file)) return null;
				return new TextAsset { name = LastPart(path), mText = File.ReadAllText(file, Encoding.UTF8) };
			}
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				string name = LastPart(path);
				GameObject go = new GameObject(name, false);
				go.mIsAsset = true;
				go.mActiveSelf = false;
				Type controller = Engine.FindType(name + "Controller");
				if (controller != null && typeof(Component).IsAssignableFrom(controller)) go.AddComponent(controller);
				return go;
			}
			if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
			if (type.IsAbstract) return null;
			Object blank = (Object)Activator.CreateInstance(type, true);
			blank.name = LastPart(path);
			return blank;
		}

		/// <summary>
		/// Returns a fixed count of loads, 16 unless Runner.ArrayLengths names one, not the assets
		/// actually present under the path as in Unity.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			// スプライトシート: <名前>_0 .. <名前>_N-1 の空のスプライト
			int count;
			if (!Runner.ArrayLengths.TryGetValue("Resources." + path, out count)) count = 16;
			string name = LastPart(path);
			T[] list = new T[count];
			for (int i = 0; i < count; i++) list[i] = Load<T>(path + "/" + name + "_" + i);
			return list;
		}
	}
}

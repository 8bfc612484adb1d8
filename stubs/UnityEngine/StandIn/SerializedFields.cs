// Stand-in for what Unity's scenes and prefabs hold (engine stand-in): DESIGN rule 2, null serialized references get children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class SerializedFields
	{
		const int MAX_DEPTH = 6;
		static readonly List<Component> sPath = new List<Component>();

		internal static IEnumerable<FieldInfo> Of(Type type)
		{
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly) yield return f;
		}

		static bool IsReference(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

		internal static void Fill(Component c)
		{
			Type type = c.GetType();
			// A GameObject or Component field that is still null is filled here with a matching
			// ancestor, a Resources prefab or a new child object; Unity's own loading leaves such
			// a reference null.
			if (sPath.Count >= MAX_DEPTH || sPath.Exists(p => p.GetType() == type)) return;
			sPath.Add(c);
			try
			{
				foreach (FieldInfo f in Of(type))
				{
					Type ft = f.FieldType;
					string key = f.DeclaringType.Name + "." + f.Name;
					if (Runner.ConcreteTypes.ContainsKey(type.Name + "." + f.Name) || Runner.ArrayLengths.ContainsKey(type.Name + "." + f.Name)) key = type.Name + "." + f.Name;
					if (IsReference(ft))
					{
						if (f.GetValue(c) as Object == null) f.SetValue(c, Ancestor(ft) ?? Make(ParentOf(c, key), ChildName(f.Name), ft, key));
					}
					else if (ft.IsArray && IsReference(ft.GetElementType()) && f.GetValue(c) == null)
					{
						Type et = ft.GetElementType();
						int n;
						Runner.ArrayLengths.TryGetValue(key, out n);
						Array array = Array.CreateInstance(et, n);
						for (int i = 0; i < n; i++) array.SetValue(Make(c.transform, ChildName(f.Name) + i, et, key), i);
						f.SetValue(c, array);
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsReference(ft.GetGenericArguments()[0]) && f.GetValue(c) == null)
					{
						Type et = ft.GetGenericArguments()[0];
						int n;
						Runner.ArrayLengths.TryGetValue(key, out n);
						IList list = (IList)Activator.CreateInstance(ft);
						for (int i = 0; i < n; i++) list.Add(Make(c.transform, ChildName(f.Name) + i, et, key));
						f.SetValue(c, list);
					}
					else if (f.GetValue(c) == null)
						f.SetValue(c, Plain(ft));
				}
			}
			finally { sPath.RemoveAt(sPath.Count - 1); }
		}

		// 埋めている途中の親と同じ型なら、その親を指す (循環を作らない)
		static Object Ancestor(Type type)
		{
			if (type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type)) return null;
			for (int i = sPath.Count - 1; i >= 0; i--)
				if (type.IsInstanceOfType(sPath[i])) return sPath[i];
			return null;
		}

		// Unity のシリアライザは文字列、配列、リスト、[Serializable] のクラスを null にしない
		static object Plain(Type t)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t.IsClass && !t.IsAbstract && (t.IsDefined(typeof(SerializableAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
				&& t.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(t);
			return null;
		}

		// 表 (rule 5) が別の参照先の子だと言うとき、その参照先の下に作る
		static Transform ParentOf(Component c, string key)
		{
			string parentField;
			if (!Runner.ParentFields.TryGetValue(key, out parentField)) return c.transform;
			object parent = Of(c.GetType()).First(f => f.Name == parentField).GetValue(c);
			GameObject go = parent as GameObject;
			return go != null ? go.transform : ((Component)parent).transform;
		}

		// 先頭の m / _ を除く (mOkButton -> OkButton)
		internal static string ChildName(string field)
		{
			if (field.StartsWith("m_")) return field.Substring(2);
			if (field.Length > 1 && field[0] == 'm' && char.IsUpper(field[1])) return field.Substring(1);
			return field.TrimStart('_');
		}

		// 抽象型の実体: 表 (rule 5) にあればそれ、なければ読み込み済みアセンブリで唯一の具象サブクラス
		internal static Type Concrete(Type type, string key)
		{
			Type concrete;
			if ((key != null && Runner.ConcreteTypes.TryGetValue(key, out concrete)) || Runner.ConcreteTypes.TryGetValue(type.Name, out concrete)) return concrete;
			if (!sUniqueSubclass.TryGetValue(type, out concrete))
			{
				var found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
					.Where(t => !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t)).Take(2).ToList();
				concrete = found.Count == 1 ? found[0] : null;
				sUniqueSubclass[type] = concrete;
			}
			return concrete;
		}
		static readonly Dictionary<Type, Type> sUniqueSubclass = new Dictionary<Type, Type>();

		static Object Make(Transform parent, string name, Type type, string key)
		{
			if (type.IsAbstract)
			{
				type = Concrete(type, key);
				if (type == null) return null;
			}
			// mPrefabXxx はシーンの外のプレハブ: Resources のプレハブと同じひな形 (rule 4)
			if (name.StartsWith("Prefab") && name.Length > 6)
			{
				GameObject asset = (GameObject)Resources.Load(name.Substring(6), typeof(GameObject));
				return type == typeof(GameObject) ? (Object)asset : asset.GetComponent(type);
			}
			GameObject go = new GameObject(name, false);
			go.transform.SetParent(parent, false);
			// 表 (rule 5) がこの参照先の持つコンポーネントを言うとき
			Type held;
			if (Runner.ConcreteTypes.TryGetValue(key, out held) && held != type) go.GetComponent(held);
			// 表 (rule 5) がシーンで非表示と言う参照先
			if (Runner.InactiveFields.Contains(key)) go.SetActive(false);
			// 表 (rule 5) がダイアログより手前に描くと言う参照先
			go.mDrawnInFront = Runner.FrontFields.Contains(key);
			if (type == typeof(GameObject)) return go;
			return go.GetComponent(type);
		}
	}
}

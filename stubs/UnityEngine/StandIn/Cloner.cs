// Stand-in for Unity's Object.Instantiate (engine stand-in): clones the hierarchy, references inside point at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// A field holding a non-Object reference, such as a plain class or a dictionary, ends up
	/// shared by original and clone, and lists and arrays are copied only one level deep; Unity's
	/// serializer instead gives the clone its own copies, or leaves a field it cannot serialize as
	/// the constructor set it.
	/// </summary>
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).gameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			GameObject clone = CopyTree(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);

			// アセット (Resources のテンプレート) は保存されたとき有効だったものとして置く
			clone.mActiveSelf = source.mIsAsset ? true : source.mActiveSelf;
			if (parent != null) clone.transform.SetParent(parent, false);
			else Engine.AddRoot(clone);
			if (clone.activeInHierarchy)
				foreach (MonoBehaviour mb in clone.GetComponentsInChildren<MonoBehaviour>(false))
					if (mb.enabled) Lifecycle.Awaken(mb);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.mActiveSelf = source.mActiveSelf;
			go.tag = source.tag;
			map[source] = go;
			RectTransform st = (RectTransform)source.transform, dt = (RectTransform)go.transform;
			map[st] = dt;
			dt.localPosition = st.localPosition; dt.localScale = st.localScale;
			dt.anchoredPosition = st.anchoredPosition; dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax;
			dt.offsetMin = st.offsetMin; dt.offsetMax = st.offsetMax; dt.sizeDelta = st.sizeDelta; dt.pivot = st.pivot;
			foreach (Component c in source.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.mGameObject = go;
				go.mComponents.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.mChildren)
			{
				if (child.mDestroyed) continue;
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.SetParent(go.transform, false);
			}
			return go;
		}

		// シリアライズされるフィールドと、エンジン側の状態 (テキスト、色、イベント...) を写す
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!engine && f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (engine && (f.Name == "mAwoken" || f.Name == "mStarted")) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map != null && map.TryGetValue(o, out mapped) ? mapped : value;
			}
			// 実行時に足したリスナーは写らない
			if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType(), true);
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		class ReferenceComparer : IEqualityComparer<Object>
		{
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}

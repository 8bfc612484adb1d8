// Stand-in for Unity's UnityEngine.GameObject (engine stand-in).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, whose GetComponent returns null when no component of the type is present,
	/// GetComponent here adds and returns a missing concrete component type, first mapping an
	/// abstract type through SerializedFields.Concrete; FindComponent gives the null-returning
	/// lookup.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mIsAsset;
		internal bool mDontDestroyOnLoad;
		internal bool mDrawnInFront;
		readonly RectTransform mTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool addToScene)
		{
			this.name = name;
			mTransform = new RectTransform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (addToScene) Engine.AddRoot(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return mTransform; } }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!mActiveSelf || mDestroyed) return false;
				Transform p = mTransform.parent;
				return p == null ? !mIsAsset : p.gameObject.activeInHierarchy;
			}
		}
		public string tag { get; set; }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			bool was = activeInHierarchy;
			mActiveSelf = value;
			Lifecycle.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Lifecycle.AddComponent(this, componentType, true); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
			if (typeof(Component).IsAssignableFrom(type) && type.IsAbstract) type = StandIn.SerializedFields.Concrete(type, null) ?? type;
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters)
				return AddComponent(type);
			return null;
		}
		internal Component FindComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			foreach (T c in GetComponentsInChildren<T>()) return c;
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.mComponents)
				if (c is T && !c.mDestroyed) list.Add((T)(object)c);
			foreach (Transform child in go.transform.mChildren.ToArray())
				Collect(child.gameObject, list, includeInactive);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.AllSceneObjects())
				if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}
	}
}

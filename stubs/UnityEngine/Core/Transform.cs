// Stand-in for Unity's UnityEngine.Transform (engine stand-in).
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// World position is the sum of the ancestors' local positions, ignoring their rotation and
	/// scale, unlike Unity.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> mChildren = new List<Transform>();
		Transform mParent;

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.position + localPosition; }
			set { localPosition = mParent == null ? value : value - mParent.position; }
		}

		public Transform parent { get { return mParent; } set { SetParent(value); } }
		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		/// <summary>
		/// worldPositionStays is ignored: localPosition is kept, so the world position moves with
		/// the new parent, whereas Unity with true adjusts localPosition to keep it.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, mParent)) return;
			bool was = gameObject.activeInHierarchy;
			if (mParent != null) mParent.mChildren.Remove(this);
			else Engine.RemoveRoot(gameObject);
			mParent = parent;
			if (parent != null) parent.mChildren.Add(this);
			else if (!gameObject.mIsAsset) Engine.AddRoot(gameObject);
			Lifecycle.ActiveChanged(gameObject, was);
		}

		public Transform GetChild(int index) { return mChildren[index]; }
		public int GetSiblingIndex() { return mParent == null ? 0 : mParent.mChildren.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (mParent == null) return;
			List<Transform> list = mParent.mChildren;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		// 無ければ作る (DESIGN rule 3)
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.mChildren)
					if (c.gameObject.name == part && !c.mDestroyed) { found = c; break; }
				if (found == null)
				{
					GameObject go = new GameObject(part, false);
					go.transform.SetParent(t, false);
					found = go.transform;
				}
				t = found;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
	}
}

// Stand-in for Unity's UnityEngine.UI.Scrollbar (engine stand-in).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler
	{
		public class ScrollEvent : UnityEvent<float> { }

		float mValue;
		ScrollEvent mOnValueChanged = new ScrollEvent();

		public ScrollEvent onValueChanged { get { return mOnValueChanged; } set { mOnValueChanged = value; } }
		public float size { get; set; } = 0.2f;
		public float value
		{
			get { return mValue; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (v == mValue) return;
				mValue = v;
				mOnValueChanged.Invoke(mValue);
			}
		}

		/// <summary>
		/// Empty drag handlers: dragging never changes value here, unlike Unity.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
	}
}

// Stand-in for Unity's UnityEngine.UI.ScrollRect (engine stand-in).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		RectTransform mContent;
		ScrollRectEvent mOnValueChanged = new ScrollRectEvent();

		// シーンでは Content が置かれている
		public RectTransform content
		{
			get { if (mContent == null && gameObject != null) mContent = (RectTransform)transform.Find("Content"); return mContent; }
			set { mContent = value; }
		}
		public ScrollRectEvent onValueChanged { get { return mOnValueChanged; } set { mOnValueChanged = value; } }
		public Vector2 velocity { get; set; }
		public bool horizontal { get; set; }
		public bool vertical { get; set; } = true;

		/// <summary>
		/// These handlers are empty, so dragging or scrolling never moves the content, unlike
		/// Unity's ScrollRect.
		/// </summary>
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
		public virtual void OnScroll(PointerEventData data) { }
	}
}

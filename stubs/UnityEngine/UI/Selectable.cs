// Stand-in for Unity's UnityEngine.UI.Selectable (engine stand-in).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public bool interactable { get; set; } = true;

		/// <summary>
		/// Only the flag counts in this stub; Unity's IsInteractable also returns false when an
		/// enclosing CanvasGroup blocks interaction.
		/// </summary>
		public virtual bool IsInteractable() { return interactable; }
		/// <summary>
		/// These pointer handlers do nothing here, whereas Unity's Selectable updates its selection
		/// and transition state on them.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}
}

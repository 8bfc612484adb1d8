// Stand-in for Unity's UnityEngine.UI.Toggle (engine stand-in).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }

		bool mIsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return mIsOn; }
			set
			{
				if (mIsOn == value) return;
				mIsOn = value;
				onValueChanged.Invoke(mIsOn);
			}
		}

		/// <summary>
		/// Ignores eventData; Unity also requires a left-button click.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) isOn = !isOn;
		}
	}
}

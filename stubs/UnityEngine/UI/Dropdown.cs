// Stand-in for Unity's UnityEngine.UI.Dropdown (engine stand-in).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text { get; set; }
			public Sprite image { get; set; }
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		public class DropdownEvent : UnityEvent<int> { }

		List<OptionData> mOptions = new List<OptionData>();
		DropdownEvent mOnValueChanged = new DropdownEvent();
		int mValue;

		public List<OptionData> options { get { return mOptions; } set { mOptions = value; } }
		public DropdownEvent onValueChanged { get { return mOnValueChanged; } set { mOnValueChanged = value; } }
		public int value
		{
			get { return mValue; }
			set
			{
				int v = mOptions.Count == 0 ? 0 : Mathf.Clamp(value, 0, mOptions.Count - 1);
				if (v == mValue) return;
				mValue = v;
				RefreshShownValue();
				mOnValueChanged.Invoke(mValue);
			}
		}

		// プレハブでは子の "Label" がキャプション
		Text mCaptionText;
		/// <summary>
		/// Unlike Unity, which returns only the assigned caption, a null caption here is looked up
		/// as the child Label's Text.
		/// </summary>
		public Text captionText { get { return mCaptionText != null ? mCaptionText : transform.Find("Label").GetComponent<Text>(); } set { mCaptionText = value; } }

		public void RefreshShownValue()
		{
			if (mValue < mOptions.Count) captionText.text = mOptions[mValue].text;
		}
	}
}

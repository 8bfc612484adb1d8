// Stand-in for Unity's UnityEngine.UI.InputField (engine stand-in).
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }

		string mText = "";
		OnChangeEvent mOnValueChanged = new OnChangeEvent();
		SubmitEvent mOnEndEdit = new SubmitEvent();

		public ContentType contentType { get; set; }
		public int characterLimit { get; set; }
		public OnValidateInput onValidateInput { get; set; }
		public OnChangeEvent onValueChanged { get { return mOnValueChanged; } set { mOnValueChanged = value; } }
		public SubmitEvent onEndEdit { get { return mOnEndEdit; } set { mOnEndEdit = value; } }

		public string text
		{
			get { return mText; }
			set
			{
				value = value ?? "";
				if (mText == value) return;
				mText = value;
				mOnValueChanged.Invoke(mText);
			}
		}

		// 一文字ずつの入力 (Runner.Type から)
		internal void TypeChar(char ch)
		{
			if (characterLimit > 0 && mText.Length >= characterLimit) return;
			if (onValidateInput != null) ch = onValidateInput(mText, mText.Length, ch);
			else ch = Validate(ch);
			if (ch == 0) return;
			text = mText + ch;
		}

		/// <summary>
		/// DecimalNumber, EmailAddress and the remaining types let every character through here,
		/// and Alphanumeric accepts any Unicode letter or digit, whereas Unity filters decimal and
		/// email input and limits alphanumeric input to ASCII.
		/// </summary>
		char Validate(char ch)
		{
			switch (contentType)
			{
			case ContentType.IntegerNumber:
			case ContentType.Pin:
				return char.IsDigit(ch) || (ch == '-' && mText.Length == 0 && contentType == ContentType.IntegerNumber) ? ch : '\0';
			case ContentType.Alphanumeric:
				return char.IsLetterOrDigit(ch) ? ch : '\0';
			case ContentType.Name:
				if (char.IsLetter(ch))
				{
					bool first = mText.Length == 0 || mText[mText.Length - 1] == ' ';
					return first ? char.ToUpper(ch) : char.ToLower(ch);
				}
				return ch == ' ' && mText.Length > 0 && mText[mText.Length - 1] != ' ' ? ch : (ch == '\'' ? ch : '\0');
			}
			return ch;
		}

		internal void EndEdit() { mOnEndEdit.Invoke(mText); }
	}
}

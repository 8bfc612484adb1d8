// Stand-in for Unity's UnityEngine.UI.Text (engine stand-in).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		// Unity API ではない: 中国語のときにフォントを Arial にする改造版 Text の印
		public static bool sIsArial;

		string mText = "";
		public virtual string text { get { return mText; } set { mText = value ?? ""; } }
		public int fontSize { get; set; } = 14;

		// 改行と幅での折り返しからの概算
		public virtual float preferredHeight
		{
			get
			{
				float width = rectTransform.sizeDelta.x;
				int perLine = width > 0f ? System.Math.Max(1, (int)(width / fontSize)) : int.MaxValue;
				int lines = 0;
				foreach (string line in mText.Split('\n'))
					lines += line.Length == 0 ? 1 : (line.Length + perLine - 1) / perLine;
				return lines * fontSize * 1.2f;
			}
		}
	}
}

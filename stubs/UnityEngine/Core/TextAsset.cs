// Stand-in for Unity's UnityEngine.TextAsset (engine stand-in).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal string mText = "";
		public string text { get { return mText; } }
		public override string ToString() { return mText; }
	}
}

// Stand-in for Unity's UnityEngine.Texture (engine stand-in).
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int mWidth = 1;
		internal int mHeight = 1;
		public virtual int width { get { return mWidth; } set { mWidth = value; } }
		public virtual int height { get { return mHeight; } set { mHeight = value; } }
	}
}

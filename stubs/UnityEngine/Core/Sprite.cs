// Stand-in for Unity's UnityEngine.Sprite (engine stand-in): a named blank.
namespace UnityEngine
{
	public class Sprite : Object
	{
		internal Texture2D mTexture;
		internal Rect mRect = new Rect(0f, 0f, 100f, 100f);

		public Texture2D texture { get { return mTexture; } }
		public Rect rect { get { return mRect; } }

		/// <summary>
		/// The pivot is ignored here, while Unity stores it on the sprite.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite s = new Sprite();
			s.mTexture = texture;
			s.mRect = rect;
			s.name = texture == null ? "" : texture.name;
			return s;
		}
	}
}

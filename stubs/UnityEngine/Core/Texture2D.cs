// Stand-in for Unity's UnityEngine.Texture2D (engine stand-in): keeps the size, not the pixels.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		static Texture2D sWhite;

		public Texture2D(int width, int height) { mWidth = width; mHeight = height; }
		internal Texture2D() { }

		public static Texture2D whiteTexture { get { if (sWhite == null) sWhite = new Texture2D(4, 4) { name = "white" }; return sWhite; } }

		/// <summary>
		/// Keeps only a PNG's size; other non-empty bytes give true, where Unity returns false.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			// PNG: IHDR の幅と高さ
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return data != null && data.Length > 0;
			mWidth = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			mHeight = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
		public void Compress(bool highQuality) { }
	}
}

// Stand-in for Unity's UnityEngine.CanvasRenderer (engine stand-in).
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		internal float mAlpha = 1f;
		public float GetAlpha() { return mAlpha; }
		public void SetAlpha(float alpha) { mAlpha = alpha; }
	}
}

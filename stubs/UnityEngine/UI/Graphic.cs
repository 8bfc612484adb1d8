// Stand-in for Unity's UnityEngine.UI.Graphic (engine stand-in).
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Color mColor = Color.white;

		public virtual Color color { get { return mColor; } set { mColor = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public CanvasRenderer canvasRenderer { get { return gameObject.GetComponent<CanvasRenderer>(); } }
		public bool raycastTarget { get; set; } = true;

		// 時間をかけて CanvasRenderer のアルファを変える
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			Engine.StartFade(canvasRenderer, alpha, duration, ignoreTimeScale);
		}
		public virtual void SetNativeSize() { }
	}
}

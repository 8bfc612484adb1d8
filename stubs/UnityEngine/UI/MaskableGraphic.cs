// Stand-in for Unity's UnityEngine.UI.MaskableGraphic (engine stand-in).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}
}

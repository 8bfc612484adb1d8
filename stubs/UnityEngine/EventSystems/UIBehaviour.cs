// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (engine stand-in).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

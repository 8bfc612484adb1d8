// Stand-in for Unity's UnityEngine.RuntimeAnimatorController (engine stand-in): a named blank.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }
}

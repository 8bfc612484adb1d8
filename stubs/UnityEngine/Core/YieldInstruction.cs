// Stand-in for Unity's UnityEngine.YieldInstruction (engine stand-in).
namespace UnityEngine
{
	public class YieldInstruction { }
}

// Stand-in for Unity's UnityEngine.WaitForSeconds (engine stand-in): scaled simulated time.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}
}

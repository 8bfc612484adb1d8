// Stand-in for Unity's UnityEngine.Coroutine (engine stand-in).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWaitFor;
		internal float mResumeAt;
		internal bool mDone;
		internal int mLastStepFrame = -1;
	}
}

// Stand-in for Unity's coroutine scheduler (engine stand-in): null, WaitForSeconds, WWW, nested IEnumerator and Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// A yielded object of any other type that is not an enumerator just resumes the routine on the
	/// next frame, whatever Unity would wait for; Unity, for one, resumes a WaitForEndOfFrame late
	/// in the same frame.
	/// </summary>
	internal static class Coroutines
	{
		static readonly List<Coroutine> sAll = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { mOwner = owner, mRoutine = routine };
			co.mStack.Push(routine);
			sAll.Add(co);
			// Unity と同じく最初の yield まではすぐに走る
			Advance(co);
			return co;
		}

		internal static void Stop(Coroutine co)
		{
			if (co == null) return;
			co.mDone = true;
			sAll.Remove(co);
		}
		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in sAll.ToArray())
				if (co.mOwner == owner && co.mRoutine == routine) Stop(co);
		}
		internal static void StopAll(MonoBehaviour owner)
		{
			if (ReferenceEquals(owner, null)) return;
			foreach (Coroutine co in sAll.ToArray())
				if (ReferenceEquals(co.mOwner, owner)) Stop(co);
		}
		internal static void Clear() { sAll.Clear(); }

		internal static void StepAll()
		{
			foreach (Coroutine co in sAll.ToArray())
			{
				if (co.mDone) continue;
				if (co.mOwner == null || !co.mOwner.gameObject.activeInHierarchy) { Stop(co); continue; }
				if (co.mLastStepFrame == Time.frameCount) continue;
				if (!Ready(co)) continue;
				Advance(co);
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.mWaitFor;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time + 0.0001f >= co.mResumeAt;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).mDone;
			return true;
		}

		static void Advance(Coroutine co)
		{
			co.mLastStepFrame = Time.frameCount;
			co.mWaitFor = null;
			while (!co.mDone)
			{
				IEnumerator top = co.mStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Engine.ReportException(e);
					Finish(co);
					return;
				}
				if (co.mDone) return;
				if (!more)
				{
					co.mStack.Pop();
					if (co.mStack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.mStack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) co.mResumeAt = Time.time + ((WaitForSeconds)y).mSeconds;
				if (y is Coroutine && ((Coroutine)y).mDone) continue;
				if (y is WWW && ((WWW)y).isDone) { co.mWaitFor = y; return; }
				co.mWaitFor = y;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.mDone = true;
			sAll.Remove(co);
		}
	}
}

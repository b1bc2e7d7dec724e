// Stand-in for the engine's coroutines and yield instructions: resumed by the frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate { }
	public sealed class WaitForEndOfFrame { }

	public sealed class Coroutine
	{
		readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			if (routine != null) stack.Push(routine);
			else done = true;
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		bool Waiting(bool fixedStep, bool endOfFrame)
		{
			switch (waitingFor)
			{
				case null: return false;
				case WaitForEndOfFrame _: return !endOfFrame;
				case WaitForSeconds _: return Time.time < resumeAt;
				case WaitForFixedUpdate _: return !fixedStep;
				case Coroutine c: return !c.done;
				case WWW w: return !w.isDone;
				// Any other yielded object, an AsyncOperation for one, never holds the routine: it
				// resumes in the next frame's Update pass, whereas Unity waits until an
				// AsyncOperation is done.
				default: return false;
			}
		}

		// Runs the routine until its next yield; resumed by the frame loop once what it waits for is done.
		internal void Step(bool fixedStep = false, bool endOfFrame = false)
		{
			if (done || Waiting(fixedStep, endOfFrame) || fixedStep && !(waitingFor is WaitForFixedUpdate) || endOfFrame && !(waitingFor is WaitForEndOfFrame)) return;
			waitingFor = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (System.Exception e) { Debug.LogException(e); Stop(); return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator inner) { stack.Push(inner); continue; }
				waitingFor = current ?? EngineLoop.nextFrame;
				if (current is WaitForSeconds s) resumeAt = Time.time + s.seconds;
				return;
			}
			Stop();
		}

		internal void FrameStarted() { if (waitingFor == EngineLoop.nextFrame) waitingFor = null; }
	}
}

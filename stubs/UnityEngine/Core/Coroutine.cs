// Stand-in for the engine's coroutines and yield instructions: resumed by the frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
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
				if (current is IEnumerator inner && !(current is CustomYieldInstruction && !((CustomYieldInstruction)current).keepWaiting)) { stack.Push(inner); continue; }
				if (current is CustomYieldInstruction) continue;
				waitingFor = current ?? EngineLoop.nextFrame;
				if (current is WaitForSeconds s) resumeAt = Time.time + s.seconds;
				return;
			}
			Stop();
		}

		internal bool WaitsForNextFrame { get { return waitingFor == EngineLoop.nextFrame; } }
		internal void FrameStarted() { if (waitingFor == EngineLoop.nextFrame) waitingFor = null; }
	}
}

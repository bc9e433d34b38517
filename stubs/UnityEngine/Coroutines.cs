// Stand-in for UnityEngine's coroutine types (YieldInstruction, WaitForSeconds, WaitForEndOfFrame, AsyncOperation, Coroutine), for running the game off-engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// A yielded object implementing this holds its coroutine until isDone (AsyncOperation, WWW).
	internal interface IYieldDone
	{
		bool isDone { get; }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction, IYieldDone
	{
		internal bool done;

		bool IYieldDone.isDone { get { return done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		readonly IEnumerator routine;
		internal readonly Behaviour owner;
		internal bool done;
		object current;
		int frame, endFrame;
		double until;

		Coroutine(Behaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		// Runs the routine up to its first yield now, like the engine.
		internal static Coroutine Start(Behaviour owner, IEnumerator routine)
		{
			if (!owner.owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!", owner);
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			running.Add(co);
			co.Step();
			return co;
		}

		void Step()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { EngineHost.LogException(e); more = false; }
			if (!more)
			{
				done = true;
				return;
			}
			current = routine.Current;
			frame = Time.frameCount;
			WaitForSeconds w = current as WaitForSeconds;
			if (w != null) until = Time.exactTime + w.seconds;
			endFrame = EngineHost.beforeEndOfFrame ? frame : frame + 1;
		}

		// WaitForEndOfFrame resumes in the end-of-frame pass, everything else after Update from the next frame on.
		bool Ready(bool endOfFrame)
		{
			if (current is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= endFrame;
			if (endOfFrame || Time.frameCount <= frame) return false;
			if (current is WaitForSeconds) return Time.exactTime >= until - 1e-6;
			IYieldDone d = current as IYieldDone;
			return d == null || d.isDone;
		}

		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in running.ToArray())
				if (!co.done && co.Ready(endOfFrame)) co.Step();
			running.RemoveAll(c => c.done);
		}

		internal static void StopAll(Behaviour owner)
		{
			foreach (Coroutine co in running)
				if (ReferenceEquals(co.owner, owner)) co.done = true;
		}
	}
}

// Stand-in for the Unity engine's coroutines and yield instructions: written from the game's calls,
// not from the engine's source. A coroutine runs to its first yield when started and then once a
// frame; a nested IEnumerator runs in place and a nested Coroutine is waited for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour _owner;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		object _waitingOn;
		internal readonly IEnumerator root;
		internal string methodName;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			root = routine;
			if (routine == null) done = true; else _stack.Push(routine);
		}

		internal void Stop() { done = true; _stack.Clear(); }

		bool Ready(bool endOfFrame)
		{
			switch (_waitingOn)
			{
				case null: return !endOfFrame;
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds w: return !endOfFrame && Time.time >= w.until;
				case WaitForSecondsRealtime r: return !endOfFrame && Time.realtimeSinceStartup >= r.until;
				case Coroutine c: return c.done;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case AsyncOperation op: return op.isDone;
				// A WaitForFixedUpdate falls to this default, so it resumes on the next frame's
				// step just like a yielded null, while Unity resumes it after the next physics
				// step.
				default: return !endOfFrame;
			}
		}

		/// <summary>Runs the coroutine on until its next wait, if what it waits for is ready.</summary>
		internal void Advance(bool endOfFrame)
		{
			if (done || !Ready(endOfFrame)) return;
			_waitingOn = null;
			while (_stack.Count > 0)
			{
				IEnumerator top = _stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (done) return;
				if (!more) { _stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { _stack.Push(nested); continue; }
				if (y is WaitForSeconds w) w.until = Time.time + w.seconds;
				if (y is WaitForSecondsRealtime r) r.until = Time.realtimeSinceStartup + r.seconds;
				if (y is Coroutine c && c.done) continue;
				_waitingOn = y;
				return;
			}
			done = true;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		internal float until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		internal readonly float seconds;
		internal float until;
		public WaitForSecondsRealtime(float time) { seconds = time; until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting { get { return !_predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting { get { return _predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		/// <summary>
		/// Progress is only 0 or 1 in this stub, following isDone, while Unity reports a fraction
		/// that rises as the load goes on.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}
}

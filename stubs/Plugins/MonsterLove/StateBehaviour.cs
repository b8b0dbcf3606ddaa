// Replacement for the state machine library's StateBehaviour: written from the game's calls, not
// from the library's source. A MonoBehaviour whose states are the values of an enum; for a state
// named S the subclass may define S_Enter, S_Update and S_Exit (found by reflection, any access).
// Enter and Exit may be coroutines (return IEnumerator); Update runs each frame in the state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
	/// <summary>Base class for a MonoBehaviour driven by the states of one enum.</summary>
	public class StateBehaviour : MonoBehaviour
	{
		/// <summary>One state and the subclass methods found for it; each is null when not defined.</summary>
		class StateMethods
		{
			public Enum state;
			public Func<IEnumerator> enter, exit;
			public Action update;
		}

		Dictionary<Enum, StateMethods> _states;
		StateMethods _current;
		Coroutine _enterRoutine, _exitRoutine;
		bool _exiting;
		int _changes;

		/// <summary>The current state; null before the first ChangeState.</summary>
		public Enum State { get { return _current == null ? null : _current.state; } }

		/// <summary>Makes the values of T the states, and finds each one's methods.</summary>
		protected void Initialize<T>() where T : struct, IConvertible
		{
			_states = new Dictionary<Enum, StateMethods>();
			_current = null;
			foreach (Enum value in Enum.GetValues(typeof(T)))
			{
				string name = value.ToString();
				MethodInfo update = FindStateMethod(name + "_Update");
				_states[value] = new StateMethods
				{
					state = value,
					enter = Bind(FindStateMethod(name + "_Enter")),
					exit = Bind(FindStateMethod(name + "_Exit")),
					update = update == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, update)
				};
			}
		}

		/// <summary>
		/// Leaves the current state (its Exit, waited for when it is a coroutine) and enters the new
		/// one. A running Enter or Exit coroutine of the state being left is stopped.
		/// </summary>
		public void ChangeState(Enum newState)
		{
			if (_states == null) { UnityEngine.Debug.LogError(GetType().Name + ".ChangeState(" + newState + ") before Initialize"); return; }
			StateMethods next = _states[newState];
			int change = ++_changes;
			if (_enterRoutine != null) { StopCoroutine(_enterRoutine); _enterRoutine = null; }
			if (_exitRoutine != null) { StopCoroutine(_exitRoutine); _exitRoutine = null; }
			_exiting = false;

			if (_current != null && _current.exit != null)
			{
				IEnumerator exitRoutine = _current.exit();
				if (change != _changes) return; // the Exit itself changed the state
				if (exitRoutine != null)
				{
					_exiting = true;
					Coroutine c = StartCoroutine(ExitThenEnter(exitRoutine, next, change));
					if (_exiting && change == _changes) _exitRoutine = c;
					return;
				}
			}
			Enter(next, change);
		}

		IEnumerator ExitThenEnter(IEnumerator exitRoutine, StateMethods next, int change)
		{
			yield return exitRoutine;
			_exiting = false;
			_exitRoutine = null;
			Enter(next, change);
		}

		void Enter(StateMethods next, int change)
		{
			_current = next;
			if (next.enter == null) return;
			IEnumerator enterRoutine = next.enter();
			if (enterRoutine == null || change != _changes) return;
			Coroutine c = StartCoroutine(enterRoutine);
			if (change == _changes) _enterRoutine = c;
		}

		void Update()
		{
			if (_current != null && !_exiting && _current.update != null) _current.update();
		}

		MethodInfo FindStateMethod(string name)
		{
			for (Type t = GetType(); t != null && t != typeof(StateBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) return m;
			}
			return null;
		}

		/// <summary>An Enter or Exit method as a call that gives its coroutine, or null for a plain method.</summary>
		Func<IEnumerator> Bind(MethodInfo m)
		{
			if (m == null) return null;
			if (m.ReturnType == typeof(IEnumerator)) return (Func<IEnumerator>)Delegate.CreateDelegate(typeof(Func<IEnumerator>), this, m);
			Action call = (Action)Delegate.CreateDelegate(typeof(Action), this, m);
			return () => { call(); return null; };
		}
	}
}

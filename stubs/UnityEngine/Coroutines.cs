// Plain stand-in for part of UnityEngine, written for this project: coroutines and the yield
// instructions the game waits on.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour _owner;
		readonly IEnumerator _routine;
		internal object _waiting;
		internal double _until;
		internal bool _done;
		internal int _lastFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_routine = routine;
		}

		// One step of the routine; an exception ends it and is logged, as in Unity.
		internal void Advance()
		{
			_lastFrame = Engine._frame;
			bool more;
			try {
				more = _routine.MoveNext();
			} catch (Exception e) {
				Engine.LogException(e);
				more = false;
			}
			if (!more) {
				_done = true;
				_waiting = null;
				return;
			}
			_waiting = _routine.Current;
			WaitForSeconds w = _waiting as WaitForSeconds;
			if (w != null)
				_until = Engine._time + w._seconds;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}

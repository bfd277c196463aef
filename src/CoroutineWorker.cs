/*
 * Runs a coroutine on a host MonoBehaviour and flattens nested coroutines. One driver loop steps
 * the iterator on top of a stack, pushes any yielded IEnumerator, and hands every other yielded
 * value to Unity. Each Start makes a fresh State that only its own driver checks. Stop clears the
 * stack and drops that flag, so the driver exits at its next step. A new Start is refused while a
 * run is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 实用的协同过程。
/// </summary>
/// 一般的协同过程，当宿主被销毁或过程执行结束后会变成不能使用的协同对象，需要重新开始过程。
public sealed class CoroutineWorker
{
	State state;
	int debugID_;
	object userData_;
	MonoBehaviour parent;
	/// <summary>
	/// Iterators of the current run, innermost on top; only the top one is stepped.
	/// </summary>
	Stack<IEnumerator> iters = new Stack<IEnumerator>();

	public CoroutineWorker(MonoBehaviour parent) {
		this.parent = parent;
	}

	public CoroutineWorker(MonoBehaviour parent, IEnumerator coroutine)
		: this(parent, coroutine, null) {}

	public CoroutineWorker(MonoBehaviour parent, IEnumerator coroutine, object userData)
		: this(parent) {
		Start(coroutine, userData);
	}

	public int debugID { get { return debugID_; } private set { debugID_ = value; } }

	public bool isRunning { get {
		if (state != null)
			return state.isRunning;
		return false;
	} }

	public object userData { get { return userData_; } }

	public bool Start(IEnumerator coroutine, object userData) {
		if (state != null && state.isRunning)
			return false;

		// A new random ID per run, from 0 up to int.MaxValue minus one, since Unity's integer
		// Range excludes its upper bound.
		debugID = UnityEngine.Random.Range(0, int.MaxValue);
		state = new State();
		userData_ = userData;
		iters.Push(coroutine);
		parent.StartCoroutine(Worker(state));
		return true;
	}

	public bool Start(IEnumerator coroutine) {
		return Start(coroutine, null);
	}

	public void Stop() {
		if (state != null && state.isRunning) {
			state.isRunning = false;
			iters.Clear();
		}
	}

	IEnumerator Worker(State st) {
		st.isRunning = true;

		while (st.isRunning) {
			if (iters.Count == 0)
				break;
			var iter = iters.Peek();
			// Do the MoveNext() first and then process the 'Current' after the loop.
			if (iter.MoveNext()) {
				object ret = iter.Current;
				// NOTE: More then two levels nested coroutine.
				if (ret is IEnumerator)
					iters.Push(ret as IEnumerator);
				else
					yield return ret;
			}
			else {
				// A finished iterator is removed; once the stack is empty the loop breaks and the
				// run ends.
				iters.Pop();
			}
		}

		// Reached both on normal completion and after Stop, so isRunning reads false either way.
		st.isRunning = false;
	}

	class State
	{
		public bool isRunning;
	}
}

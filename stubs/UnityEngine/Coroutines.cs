// Stand-in for Unity's coroutines and yield instructions (engine, not rebuilt): a per-frame scheduler.
using System;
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

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object wait;
		internal int yieldFrame;
		internal double waitUntil;
		internal int stamp;
		internal Coroutine() { }
	}

	// Level loads finish at the end of the frame that asked for them.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Unity raises progress step by step while loading, and while allowSceneActivation is
		/// false it holds progress at 0.9 with isDone false. Here progress stays fixed at 0.9 until
		/// isDone is set, and LoadPendingLevel marks the operation done without checking
		/// allowSceneActivation.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0.9f; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	internal static class Coroutines
	{
		internal enum Phase { Frame, EndOfFrame }

		static readonly List<Coroutine> all = new List<Coroutine>();
		static int stamp;

		internal static void Reset() { all.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			all.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.done) return;
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
			c.stamp = stamp;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.done) return;
			if (!more) { Finish(c); return; }
			object w = c.routine.Current;
			c.wait = w;
			c.yieldFrame = Time.frameCount;
			if (w is WaitForSeconds) c.waitUntil = Engine.time + ((WaitForSeconds)w).seconds;
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (var other in all.ToArray())
				if (!other.done && other.wait == c) Step(other);
		}

		internal static void Stop(MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (var c in all)
				if (c.owner == (object)owner && (methodName == null || c.methodName == methodName) && (routine == null || c.routine == routine))
					c.done = true;
		}

		internal static void StopOwner(MonoBehaviour owner) { Stop(owner, null, null); }

		static bool Ready(Coroutine c, Phase phase)
		{
			object w = c.wait;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.Frame || c.yieldFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Engine.time >= c.waitUntil - 1e-6;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		internal static void Run(Phase phase)
		{
			all.RemoveAll(c => c.done);
			stamp++;
			foreach (var c in all.ToArray())
				if (!c.done && c.stamp != stamp && Ready(c, phase)) Step(c);
		}
	}
}

// Stand-in for Unity's Input (engine, not rebuilt): keys, touches and mouse fed by the host for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	/// <summary>
	/// Only a handful of Unity's key codes are here, and the ones present keep Unity's numeric
	/// values.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F12 = 293, Mouse0 = 323
	}

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.phase = phase;
		}
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// State changes only in BeginFrame, from what the host queued, and never from a real device as
	/// in Unity.
	/// </summary>
	public static class Input
	{
		// Host side: wanted key state and touches for the next frame.
		internal static readonly HashSet<KeyCode> wantedKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> pressOnce = new HashSet<KeyCode>();
		internal static Touch[] nextTouches = new Touch[0];
		internal static Vector3 nextMouse = Vector3.zero;

		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Touch[] frameTouches = new Touch[0];
		static Vector3 mouse = Vector3.zero;

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (var k in held) if (!wantedKeys.Contains(k)) up.Add(k);
			foreach (var k in wantedKeys) if (!held.Contains(k)) down.Add(k);
			held.Clear();
			held.UnionWith(wantedKeys);
			// A pressed key is down for one frame and released on the next.
			foreach (var k in pressOnce) wantedKeys.Remove(k);
			pressOnce.Clear();
			frameTouches = nextTouches;
			nextTouches = new Touch[0];
			mouse = nextMouse;
		}

		internal static void Reset()
		{
			wantedKeys.Clear(); pressOnce.Clear(); held.Clear(); down.Clear(); up.Clear();
			nextTouches = frameTouches = new Touch[0];
			nextMouse = mouse = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }

		public static Vector3 mousePosition { get { return mouse; } }
	}
}

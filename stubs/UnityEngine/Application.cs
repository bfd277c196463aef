// Stand-in for Unity's Time and Application (engine, not rebuilt): deterministic clock, level requests, platform and paths set by the host.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public static class Time
	{
		static float scale = 1f;
		public static float time { get { return (float)Engine.time; } }
		// Inside FixedUpdate this is the fixed step, as in Unity.
		public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : Engine.deltaTime; } }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		// Advances by the unscaled frame step, never by the wall clock.
		public static float realtimeSinceStartup { get { return (float)Engine.realtime; } }
		public static int frameCount { get { return Engine.frameCount; } }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
		public static string dataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "Data");
		public static string persistentDataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		public static string loadedLevelName { get; internal set; } = "";

		// The load happens at the end of the current frame (see Host for the order).
		public static void LoadLevel(string name) { Engine.RequestLevel(name, null); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			Engine.RequestLevel(name, op);
			return op;
		}

		// OnApplicationQuit goes to every behaviour at the end of the frame (at once outside a frame); the host run then ends.
		public static void Quit()
		{
			if (Engine.inFrame) Engine.quitPending = true;
			else Engine.Quit();
		}
	}
}

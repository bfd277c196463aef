// The host API of the engine stand-in (not a Unity type): settings, frame stepping, input feeding, application events, reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Frame order (Step): Start of new behaviours, Post()ed actions, fixed steps from the accumulator
	// (FixedUpdate then Physics.Step(dt), each step), Update,
	// AudioSource.Step/Animation.Step, coroutines (null, WaitForSeconds, Coroutine, AsyncOperation),
	// LateUpdate, GUI.RunFrame(OnGUI), WaitForEndOfFrame coroutines, deferred destroys, level load
	// (then onLevelLoaded), pending Application.Quit.
	public static partial class Host
	{
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static float frameStep = 0.02f;
		// Called after a level load destroyed the old roots; may lay out the level's objects.
		public static Action<string> onLevelLoaded;
		public static string lastLevelRequested;
		public static bool quitRequested;
		public static bool echoLog = true;
		public static readonly List<string> logLines = new List<string>();
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static string loadedLevelName { get { return Application.loadedLevelName; } }
		public static RuntimePlatform platform { get { return Application.platform; } set { Application.platform = value; } }
		public static string dataPath { get { return Application.dataPath; } set { Application.dataPath = value; } }
		public static string persistentDataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; } }
		public static void SetScreen(int width, int height, float dpi)
		{
			Screen.width = width;
			Screen.height = height;
			Screen.dpi = dpi;
		}

		// Runs frames; stops early once the application has quit.
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames && !quitRequested; i++) Engine.RunFrame();
		}
		public static bool RunUntil(Func<bool> cond, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !quitRequested; i++) {
				if (cond()) return true;
				Engine.RunFrame();
			}
			return cond();
		}
		// Runs the action in the next frame (after its Start calls).
		public static void Post(Action a) { Engine.posted.Add(a); }

		// The key is down on the next frame and released on the one after.
		public static void PressKey(KeyCode key)
		{
			Input.wantedKeys.Add(key);
			Input.pressOnce.Add(key);
		}
		public static void SetKey(KeyCode key, bool held)
		{
			if (held) Input.wantedKeys.Add(key); else Input.wantedKeys.Remove(key);
		}
		// Touches seen by Input during the next frame only.
		public static void SetTouches(params Touch[] touches) { Input.nextTouches = touches ?? new Touch[0]; }
		public static void SetMousePosition(Vector3 position) { Input.nextMouse = position; }

		public static void Pause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }
		public static void Focus(bool focused) { Engine.Broadcast("OnApplicationFocus", focused); }
		public static void Quit() { Engine.Quit(); }

		// Drops every object without messages, clears caches, time, input and logs, and resets the other
		// stand-ins; host paths are kept, platform, screen and frame step go back to their defaults.
		public static void Reset()
		{
			Engine.Reset();
			Resources.Reset();
			Input.Reset();
			Random.Reset();
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			frameStep = 0.02f;
			Application.platform = RuntimePlatform.Android;
			Application.loadedLevelName = "";
			SetScreen(800, 480, 240f);
			onLevelLoaded = null;
			lastLevelRequested = null;
			quitRequested = false;
			logLines.Clear();
			exceptions.Clear();
			Physics.ResetAll();
			GUI.ResetAll();
			RenderTexture.active = null;
			TouchScreenKeyboard.ResetAll();
			AudioSource.ResetAll();
			AndroidJavaObject.ResetAll();
		}
	}
}

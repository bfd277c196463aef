// Stand-in for Unity's Debug, Screen and Random (engine, not rebuilt): log lines kept for the host, host-set screen, seeded random.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string line)
		{
			Host.logLines.Add(line);
			if (Host.echoLog) Console.Error.WriteLine(line);
		}
		public static void Log(object message) { Write("Log: " + message); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception)
		{
			Host.exceptions.Add(exception);
			Write("Exception: " + exception);
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 800;
		public static int height { get; internal set; } = 480;
		public static float dpi { get; internal set; } = 240f;
	}

	public static class Random
	{
		static System.Random rng = new System.Random(0);
		internal static void Reset() { rng = new System.Random(0); }

		public static float value { get { return (float)rng.NextDouble(); } }
		// Max is exclusive for ints and inclusive for floats, as in Unity.
		public static int Range(int min, int max) { return min >= max ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }
	}
}

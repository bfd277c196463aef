/*
 * Provides named loggers, created on demand and kept in a list, each with an enabled flag and a
 * minimum level. The logger methods d, i, w and e are Conditional, so calls to them are removed
 * unless the calling code defines the matching symbol. When kept, they format "name [level]: text"
 * and send it to the Unity console. The tag setters depend on __ENABLE_LOG in the same way.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;

/// <summary>
/// 实用的调试日志封装。
/// 选项功能：
/// 预编译选项：__ENABLE_LOG __ENABLE_LOG_DEBUG __ENABLE_LOG_INFO __ENABLE_LOG_WARNING
/// __ENABLE_LOG_ERROR.
/// 支持格式化：例如 "Hello, {0} {1}".
/// 集成日志等级：Debug, Info, Warning, Error.
/// 日志标签：根据不同的业务流程，做出不同的标签过滤。
/// </summary>
public static class GameLog {
	/// <summary>
	/// Searched linearly by name; an entry is never removed once added.
	/// </summary>
	private static List<Logger> loggers = new List<Logger>();

	// returns -1 if not found.
	static int IndexOfLogger(string name) {
		for (int i = 0; i < loggers.Count; ++i) {
			if (loggers[i].name == name)
				return i;
		}
		return -1;
	}

	public static Logger GetLogger(string name) {
		// A null or empty name maps to the shared "Global" logger.
		if (string.IsNullOrEmpty(name))
			name = "Global";
		var idx = IndexOfLogger(name);
		if (idx == -1) {
			loggers.Add(new Logger(name));
			idx = loggers.Count - 1;
		}
		return loggers[idx];
	}

	[Conditional("__ENABLE_LOG")]
	public static void SetTagEnabled(string tag, bool enabled) {
		// Creates the logger if it is absent, so a tag can be configured before anything logs with
		// it.
		GetLogger(tag).isEnabled = enabled;
	}

	[Conditional("__ENABLE_LOG")]
	public static void SetTagLevel(string tag, Level level) {
		GetLogger(tag).level = level;
	}

	public enum Level {
		Debug,
		Info,
		Warning,
		Error
	}

	public class Logger {
		string name_ = string.Empty;
		public bool isEnabled = true;
		public Level level = Level.Debug;

		internal Logger(string name) {
			this.name = name;
		}

		public string name {
			get { return name_; }
			private set { name_ = value; }
		}

		static string Message(string tag, string level, string msg) {
			return string.Format("{0} [{1}]: {2}", tag, level, msg);
		}

		static string Message(string tag, string level, string format, object[] objs) {
			return Message(tag, level, string.Format(format, objs));
		}

		/// <summary>
		/// Compares by enum order. With level Warning, Debug and Info are dropped while Warning and
		/// Error pass.
		/// </summary>
		bool CanLog(Level l) {
			return l >= level;
		}

		[Conditional("__ENABLE_LOG_DEBUG")]
		public void d(string format, params object[] objs) {
			// The format always goes through string.Format, even with no arguments, so literal
			// braces in a message must be doubled.
			if (isEnabled && CanLog(Level.Debug))
				Debug.Log(Message(name, "debug", format, objs));
		}

		[Conditional("__ENABLE_LOG_INFO")]
		public void i(string format, params object[] objs) {
			if (isEnabled && CanLog(Level.Info))
				Debug.Log(Message(name, "info", format, objs));
		}

		[Conditional("__ENABLE_LOG_WARNING")]
		public void w(string format, params object[] objs) {
			if (isEnabled && CanLog(Level.Warning))
				Debug.LogWarning(Message(name, "warning", format, objs));
		}

		[Conditional("__ENABLE_LOG_ERROR")]
		public void e(string format, params object[] objs) {
			if (isEnabled && CanLog(Level.Error))
				Debug.LogError(Message(name, "error", format, objs));
		}
	}

	[Conditional("__ENABLE_LOG_DEBUG")]
	public static void d(string tag, string format, params object[] objs) {}

	[Conditional("__ENABLE_LOG_INFO")]
	public static void i(string tag, string format, params object[] objs) {}

	[Conditional("__ENABLE_LOG_WARNING")]
	public static void w(string tag, string format, params object[] objs) {}

	[Conditional("__ENABLE_LOG_ERROR")]
	public static void e(string tag, string format, params object[] objs) {}
}

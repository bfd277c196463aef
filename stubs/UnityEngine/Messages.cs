// Stand-in for Unity's script message dispatch (engine, not rebuilt): finds message methods by reflection, private ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal sealed class Info
		{
			public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy;
			public readonly Dictionary<string, MethodInfo> byName = new Dictionary<string, MethodInfo>();
		}

		static readonly Dictionary<Type, Info> cache = new Dictionary<Type, Info>();

		internal static Info Get(Type type)
		{
			Info info;
			if (cache.TryGetValue(type, out info)) return info;
			info = new Info();
			cache[type] = info;
			info.Awake = Find(type, "Awake", true);
			info.OnEnable = Find(type, "OnEnable", true);
			info.Start = Find(type, "Start", true);
			info.FixedUpdate = Find(type, "FixedUpdate", true);
			info.Update = Find(type, "Update", true);
			info.LateUpdate = Find(type, "LateUpdate", true);
			info.OnGUI = Find(type, "OnGUI", true);
			info.OnDisable = Find(type, "OnDisable", true);
			info.OnDestroy = Find(type, "OnDestroy", true);
			return info;
		}

		// The most-derived declaration wins: lifecycle messages take no parameter; other messages take at
		// most one (the one-parameter form if both exist there).
		internal static MethodInfo Find(Type type, string name, bool noArgs = false)
		{
			var info = Get(type);
			MethodInfo found;
			string key = noArgs ? name + "()" : name;
			if (info.byName.TryGetValue(key, out found)) return found;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType) {
				foreach (var m in t.GetMethods(Flags)) {
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n > (noArgs ? 0 : 1)) continue;
					if (found == null || n == 1) found = m;
				}
				if (found != null) break;
			}
			info.byName[key] = found;
			return found;
		}

		internal static object Invoke(MonoBehaviour target, MethodInfo m, object arg, bool passArg)
		{
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) {
				if (!passArg && ps[0].HasDefaultValue) arg = ps[0].DefaultValue;
				if (arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) {
					Debug.LogError("Failed to call function " + m.Name + " of class " + target.GetType().Name + ": argument type mismatch");
					return null;
				}
				if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
				args = new[] { arg };
			}
			try {
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// Calls a lifecycle message (no parameters); Start (or any message) returning IEnumerator runs as a coroutine.
		internal static void Call(MonoBehaviour target, MethodInfo m)
		{
			if (m == null) return;
			object r;
			try { r = m.Invoke(target, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
			// Any lifecycle message returning IEnumerator starts a coroutine here; among these
			// Unity allows that only for Start and reports an error for an Awake or Update written
			// as a coroutine.
			if (r is IEnumerator && !target.destroyed) Coroutines.Start(target, (IEnumerator)r, null);
		}

		internal static bool Send(MonoBehaviour target, string name, object arg)
		{
			var m = Find(target.GetType(), name);
			if (m == null) return false;
			var r = Invoke(target, m, arg, true);
			if (r is IEnumerator && !target.destroyed) Coroutines.Start(target, (IEnumerator)r, null);
			return true;
		}
	}
}

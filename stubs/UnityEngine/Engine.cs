// Stand-in for Unity's player loop (engine, not rebuilt): object registry, lifecycle messages, destroys, level loads and the deterministic frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<Object> objects = new List<Object>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> delayedDestroys = new List<KeyValuePair<Object, double>>();
		internal static readonly List<Action> posted = new List<Action>();
		static readonly List<AsyncOperation> levelOps = new List<AsyncOperation>();

		internal static double time, realtime, fixedAccumulator;
		internal static float deltaTime;
		internal static int frameCount;
		internal static bool inFixed, inFrame, quitPending;
		internal static string pendingLevel;

		internal static Object[] ToTypedArray(List<Object> list, Type type)
		{
			if (!typeof(Object).IsAssignableFrom(type)) type = typeof(Object);
			var arr = (Object[])Array.CreateInstance(type, list.Count);
			list.CopyTo(arr);
			return arr;
		}

		static Messages.Info Msgs(MonoBehaviour mb) { return mb.msgs ?? (mb.msgs = Messages.Get(mb.GetType())); }

		// Brings every component under go in line with its activity: Awake once active, then OnEnable/OnDisable.
		internal static void Refresh(GameObject go)
		{
			if (go.destroyed || go.isAsset) return;
			foreach (var c in go.components.ToArray()) RefreshComponent(c);
			foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void RefreshComponent(Component c)
		{
			if (c.destroyed || c.isAsset || c.gameObject.dying) return;
			var go = c.gameObject;
			bool active = go.activeInHierarchy;
			var mb = c as MonoBehaviour;
			if (active && !c.awoken) {
				c.awoken = true;
				try { c.OnEngineAwake(); } catch (Exception e) { Debug.LogException(e); }
				if ((object)mb != null) {
					behaviours.Add(mb);
					pendingStart.Add(mb);
					Messages.Call(mb, Msgs(mb).Awake);
					if (c.destroyed) return;
					active = go.activeInHierarchy;
				}
			}
			var b = c as Behaviour;
			if ((object)b != null) {
				bool should = active && b.awoken && b.enabledFlag;
				if (should && !b.live) {
					b.live = true;
					if ((object)mb != null) Messages.Call(mb, Msgs(mb).OnEnable);
				}
				else if (!should) Disable(b);
			}
			if ((object)mb != null && !go.activeInHierarchy) Coroutines.StopOwner(mb);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (delay > 0f) delayedDestroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
			else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			if (obj is GameObject) DestroyGameObject((GameObject)obj);
			else if (obj is Component) DestroyComponent((Component)obj);
			else obj.destroyed = true;
		}

		// A live behaviour stops being live and gets OnDisable.
		static void Disable(Behaviour b)
		{
			if ((object)b == null || !b.live) return;
			b.live = false;
			var mb = b as MonoBehaviour;
			if ((object)mb != null) Messages.Call(mb, Msgs(mb).OnDisable);
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (var t in go.transform.children) Collect(t.gameObject, list);
		}

		static void DestroyGameObject(GameObject root)
		{
			if (root.dying) return;
			var list = new List<GameObject>();
			Collect(root, list);
			foreach (var g in list) g.dying = true;
			foreach (var g in list)
				foreach (var c in g.components.ToArray()) Disable(c as Behaviour);
			foreach (var g in list)
				foreach (var c in g.components.ToArray()) EndComponent(c);
			foreach (var g in list) {
				foreach (var c in g.components) c.destroyed = true;
				g.destroyed = true;
			}
			root.transform.SetParentRaw(null);
		}

		static void EndComponent(Component c)
		{
			var mb = c as MonoBehaviour;
			if ((object)mb != null) {
				Coroutines.StopOwner(mb);
				if (mb.awoken) Messages.Call(mb, Msgs(mb).OnDestroy);
				Coroutines.StopOwner(mb);
			}
			try { c.OnEngineDestroy(); } catch (Exception e) { Debug.LogException(e); }
		}

		static void DestroyComponent(Component c)
		{
			Disable(c as Behaviour);
			if (c.destroyed || c.ending) return;
			c.ending = true;
			EndComponent(c);
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		// As in Unity, a behaviour enabled during the pass waits for the next one; one disabled is skipped.
		static void CallAll(Func<Messages.Info, MethodInfo> pick)
		{
			foreach (var mb in behaviours.FindAll(b => !b.destroyed && b.started && b.live)) {
				if (mb.destroyed || !mb.live) continue;
				var m = pick(Msgs(mb));
				if (m != null) Messages.Call(mb, m);
			}
		}

		static void RunStarts()
		{
			bool any = true;
			while (any) {
				any = false;
				pendingStart.RemoveAll(mb => mb.destroyed || mb.started);
				foreach (var mb in pendingStart.ToArray()) {
					if (mb.destroyed || mb.started || !mb.live) continue;
					mb.started = true;
					any = true;
					Messages.Call(mb, Msgs(mb).Start);
				}
			}
		}

		internal static void InvokeOnGUI() { CallAll(i => i.OnGUI); }

		// One deterministic frame, in the order documented in Host.
		internal static void RunFrame()
		{
			inFrame = true;
			frameCount++;
			float unscaledDelta = Host.frameStep;
			deltaTime = unscaledDelta * Time.timeScale;
			time += deltaTime;
			realtime += unscaledDelta;
			Input.BeginFrame();

			// Actions posted during this frame, Start included, wait for the next one.
			var acts = posted.ToArray();
			posted.Clear();
			RunStarts();

			foreach (var a in acts) {
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			}

			fixedAccumulator += deltaTime;
			float fdt = Time.fixedDeltaTime;
			// Unity's Time.maximumDeltaTime limits how many fixed steps one long frame can run,
			// but no such cap applies here.
			while (fdt > 0f && fixedAccumulator >= fdt - 1e-6) {
				fixedAccumulator -= fdt;
				inFixed = true;
				CallAll(i => i.FixedUpdate);
				try { Physics.Step(fdt); } catch (Exception e) { Debug.LogException(e); }
				inFixed = false;
			}

			CallAll(i => i.Update);
			try { AudioSource.Step(deltaTime, unscaledDelta); } catch (Exception e) { Debug.LogException(e); }
			try { Animation.Step(deltaTime); } catch (Exception e) { Debug.LogException(e); }
			// Unity resumes yield-null and timed coroutines after Update and before its internal
			// animation update, whereas here Animation.Step runs first.
			Coroutines.Run(Coroutines.Phase.Frame);
			CallAll(i => i.LateUpdate);
			try { GUI.RunFrame(InvokeOnGUI); } catch (Exception e) { Debug.LogException(e); }
			Coroutines.Run(Coroutines.Phase.EndOfFrame);

			for (int i = delayedDestroys.Count - 1; i >= 0; i--)
				if (time >= delayedDestroys[i].Value - 1e-6) {
					QueueDestroy(delayedDestroys[i].Key, 0f);
					delayedDestroys.RemoveAt(i);
				}
			// Unity finishes zero-delay destroys after the current update loop and before
			// rendering, but here they wait until after OnGUI and the end-of-frame coroutines.
			for (int guard = 0; destroyQueue.Count > 0 && guard < 100; guard++) {
				var list = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (var o in list) DestroyNow(o);
			}

			if (pendingLevel != null) LoadPendingLevel();
			if (quitPending) Quit();

			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			inFrame = false;
		}

		internal static void RequestLevel(string name, AsyncOperation op)
		{
			pendingLevel = name;
			Host.lastLevelRequested = name;
			if (op != null) levelOps.Add(op);
		}

		static void LoadPendingLevel()
		{
			string level = pendingLevel;
			pendingLevel = null;
			var ops = levelOps.ToArray();
			levelOps.Clear();
			foreach (var o in objects.ToArray()) {
				var go = o as GameObject;
				if ((object)go == null || go.destroyed || go.isAsset || go.keepOnLoad) continue;
				if ((go.hideFlags & HideFlags.DontSave) != 0 || (object)go.transform.parentTransform != null) continue;
				DestroyNow(go);
			}
			Application.loadedLevelName = level;
			if (Host.onLevelLoaded != null) {
				try { Host.onLevelLoaded(level); } catch (Exception e) { Debug.LogException(e); }
			}
			foreach (var op in ops) op.isDone = true;
		}

		// Sends a message to every awake behaviour whose object is active (application events).
		internal static void Broadcast(string message, object arg)
		{
			foreach (var mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy) Messages.Send(mb, message, arg);
		}

		internal static void Quit()
		{
			quitPending = false;
			if (Host.quitRequested) return;
			Broadcast("OnApplicationQuit", null);
			Host.quitRequested = true;
		}

		internal static void Reset()
		{
			foreach (var o in objects) o.destroyed = true;
			objects.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			destroyQueue.Clear();
			delayedDestroys.Clear();
			posted.Clear();
			levelOps.Clear();
			Coroutines.Reset();
			time = realtime = fixedAccumulator = 0;
			deltaTime = 0f;
			frameCount = 0;
			inFixed = inFrame = quitPending = false;
			pendingLevel = null;
		}
	}
}

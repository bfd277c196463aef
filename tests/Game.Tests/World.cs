/*
 * Gives each test a freshly reset engine world with quiet logging, its own temporary saved-data
 * folder and cleared game statics, and deletes that folder on dispose. NewProcess clears static
 * fields by reflection so singletons rebuild as in a new run while the saved-data file stays, and
 * NewWorld runs Host.Reset before it. Reflection helpers read and write private fields; small
 * helpers build objects, step frames, feed touches and assert on conditions or logged exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Each test starts from a reset engine world, fresh game singletons and its own saved-data folder,
// as a new process of the game would.
public abstract class World : IDisposable
{
	protected readonly string dataDir;

	protected World()
	{
		Host.Reset();
		// Log lines are still kept in Host.logLines and exceptions in Host.exceptions; they just
		// are not written to standard error.
		Host.echoLog = false;
		// The "N" format gives 32 hex digits without hyphens, so each test gets its own folder
		// name.
		dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataDir);
		// Host.Reset keeps host paths, so this must be set here; it also comes before NewProcess,
		// which reads it back.
		Host.persistentDataPath = dataDir;
		NewProcess();
		// These are cleared only at test start and not in NewProcess, so stored scores and queued
		// pay results survive a NewWorld restart within one test.
		Playtomic.StoredScores.Clear();
		com.evlatra.MMPay.NextPayResult = null;
		com.evlatra.EgamePayWrapper.NextPayResult = null;
		cn.cmgame.billing.api.GameInterface.NextPayResult = null;
		cn.cmgame.billing.api.GameInterface.ConfirmExit = true;
	}

	// Forgets what a process keeps in its static fields; the saved-data file stays.
	protected static void NewProcess()
	{
		SetStatic(typeof(GameData), "instance", null);
		SetStatic(typeof(SceneData), "instance", null);
		SetStatic(typeof(FactoryManager), "instance", null);
		SetStatic(typeof(IAPStore), "inited", false);
		SetStatic(typeof(IAPStore), "request", null);
		SetStatic(typeof(IAPStore), "config", null);
		SetStatic(typeof(GameConfig), "cachedPhoneNumber", null);
		SetStatic(typeof(ShopUI), "hintBuy", false);
		SetStatic(typeof(AudioManager), "backgroundVolume_", 0.5f);
		SetStatic(typeof(AudioManager), "effectVolume_", 1f);
		SetStatic(typeof(AudioManager), "mute_", false);
		SetStatic(typeof(AudioManager), "pause_", false);
		// Each collection is cleared through its own Clear method found by reflection, so this
		// works whatever its element type.
		foreach (var name in new[] { "managed", "unmanaged", "freed" })
			GetStatic(typeof(AudioManager), name).GetType().GetMethod("Clear").Invoke(GetStatic(typeof(AudioManager), name), null);
		((System.Collections.IDictionary)GetStatic(typeof(SceneObject), "colliderMap")).Clear();
		// PlayerPrefs reads its file again when the data folder changes.
		string dir = Host.persistentDataPath;
		// The empty-key read runs under the other folder, so once the path is restored the next
		// read sees a changed folder again.
		Host.persistentDataPath = dir + "-elsewhere";
		PreviewLabs.PlayerPrefs.GetInt("", 0);
		Host.persistentDataPath = dir;
	}

	// The game started again as a new process: same saved-data folder, nothing else kept.
	protected static void NewWorld()
	{
		Host.Reset();
		NewProcess();
	}

	protected static object GetStatic(Type t, string name)
	{
		// An unknown field name makes GetField return null, so this throws NullReferenceException
		// rather than a named error.
		return t.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
	}

	protected static void SetStatic(Type t, string name, object value)
	{
		t.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
	}

	protected static object Get(object o, string name)
	{
		// Base types are walked because GetField on a derived type does not return private fields
		// declared in its base classes.
		for (var t = o.GetType(); t != null; t = t.BaseType) {
			var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) return f.GetValue(o);
		}
		throw new MissingFieldException(o.GetType().Name, name);
	}

	protected static void Set(object o, string name, object value)
	{
		for (var t = o.GetType(); t != null; t = t.BaseType) {
			var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) { f.SetValue(o, value); return; }
		}
		throw new MissingFieldException(o.GetType().Name, name);
	}

	protected static T Make<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	protected static UIAtlas Atlas() { return (UIAtlas)Resources.Load("UI/Atlas", typeof(UIAtlas)); }

	// The UI camera as the scenes have it, with the event generator on it.
	protected static UIOrthoCamera UiCamera()
	{
		var cam = Make<UIOrthoCamera>("UICamera");
		cam.gameObject.AddComponent<UIStandardEventGenerator>();
		return cam;
	}

	protected static GameObject Inactive(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	protected static void Frames(int n) { Host.Step(n); }

	// One touch (finger 0, screen pixels), seen for one frame.
	protected static void Touch(Vector2 p, TouchPhase phase)
	{
		// The touch lasts only the next frame, which Frames(1) runs; successive calls, say Began
		// then Ended, give one phase per frame.
		Host.SetTouches(new Touch(0, p, Vector2.zero, phase));
		Frames(1);
	}

	protected static void Until(Func<bool> cond, int maxFrames = 2000)
	{
		// RunUntil checks the condition before each frame and once after the last, so one already
		// true passes with no frame run.
		Assert.True(Host.RunUntil(cond, maxFrames), "condition not reached in " + maxFrames + " frames");
	}

	protected static void NoExceptions()
	{
		Assert.True(Host.exceptions.Count == 0, string.Join("\n", Host.exceptions));
	}

	public virtual void Dispose()
	{
		Host.Reset();
		// DirectoryNotFoundException derives from IOException, so a folder already gone is ignored
		// too.
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}
}

/*
 * Measures time elapsed since construction, on either the scaled game clock or unscaled real time.
 * A hidden updater object that is not saved with the scene runs a coroutine calling Update at the
 * end of every frame. It stores the real-time gap between those calls as the shared unscaled
 * deltaTime. The static constructor and each instance constructor create that object if it is
 * missing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class UnityTimer
{
	static float realtimeSinceStartup;
	// only update for once per frame.
	static float deltaTimeOfRealtime;
	static UnityTimerUpdater updater;

	bool ignoreTimeScale;
	float startTime;

	public UnityTimer(bool ignoreTimeScale) {
		this.ignoreTimeScale = ignoreTimeScale;

		// startTime uses the same clock as systemTime, so time starts at zero.
		if (ignoreTimeScale)
			startTime = Time.realtimeSinceStartup;
		else
			startTime = Time.time;

		// This uses Unity's overloaded null check, so an updater that has been destroyed is
		// created again.
		if (!updater) {
			CreateUpdater();
		}
	}

	static UnityTimer() {
		if (!updater) {
			CreateUpdater();
		}
	}

	public float time { get {
		return systemTime - startTime;
	} }

	public float systemTime { get {
		if (ignoreTimeScale)
			return Time.realtimeSinceStartup;
		return Time.time;
	} }

	public float deltaTime { get {
		if (ignoreTimeScale)
			return deltaTimeOfRealtime;
		return Time.deltaTime;
	} }

	static void CreateUpdater() {
		var go = new GameObject("_UnityTimerUpdater");
		go.hideFlags = HideFlags.HideAndDontSave;
		updater = go.AddComponent<UnityTimerUpdater>();
		// Seeds the last real time, so the first delta is measured from creation.
		realtimeSinceStartup = Time.realtimeSinceStartup;
	}

	internal static void Update() {
		float lastRealtime = realtimeSinceStartup;
		realtimeSinceStartup = Time.realtimeSinceStartup;
		// Example: end-of-frame times of 10.00 and 10.02 give 0.02, whatever Time.timeScale is.
		deltaTimeOfRealtime = realtimeSinceStartup - lastRealtime;
	}
}

public sealed class UnityTimerUpdater : MonoBehaviour
{
	void OnEnable() {
		// The coroutine is started on each enable, so it resumes after the object is re-enabled.
		StartCoroutine(DoUpdate());
	}

	IEnumerator DoUpdate() {
		for (;;) {
			yield return new WaitForEndOfFrame();
			UnityTimer.Update();
		}
	}
}

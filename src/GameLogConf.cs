/*
 * Applies the Inspector tag list to GameLog once per run, through Awake or Init, whichever happens
 * first. A shared static flag blocks the second call. The file defines __ENABLE_LOG so its
 * SetTagEnabled calls are compiled in.
 */
#define __ENABLE_LOG

using UnityEngine;

public class GameLogConf : MonoBehaviour
{
	[System.Serializable]
	public class Tag
	{
		public string tag;
		public bool enabled;
	}

	public Tag[] tags;

	static bool isInited = false;
	public static void Init() {
		if (isInited)
			return;
		isInited = true;

		// Finds an active GameLogConf in the scene. If there is none, no tags are set, yet the
		// flag stays true, so a later Awake does nothing.
		var conf = GameObject.FindObjectOfType(typeof(GameLogConf)) as GameLogConf;
		if (conf != null)
			conf.SetTags();
	}

	void SetTags() {
		foreach (var t in tags) {
			GameLog.SetTagEnabled(t.tag, t.enabled);
		}
	}

	void Awake() {
		if (isInited)
			return;
		isInited = true;

		SetTags();
	}
}

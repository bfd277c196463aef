/*
 * Starts an Umeng Analytics session on Awake, keeps the object across scenes, alternates onPause
 * and onResume on successive OnApplicationPause calls, starting with a pause, and reports
 * onKillProcess when the application quits.
 */
using UnityEngine;

public class UmengManager : MonoBehaviour {
	bool isPause = true;
	
	void Awake() {
		GameObject.DontDestroyOnLoad(gameObject);
		Umeng.Analytics.onResume(Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);
	}
    void OnApplicationPause () {
		if(isPause) {
			Umeng.Analytics.onPause ();
		} else {
			Umeng.Analytics.onResume (Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);
		}
		isPause = !isPause;
	}
	
    void OnApplicationQuit () {
		Umeng.Analytics.onKillProcess ();
    }
}

/*
 * Bridges a Java pay wrapper for one-shot payments. Init runs once: it creates a hidden host
 * object that persists across scenes, constructs the wrapper with the current Unity activity and
 * calls its init. Pay passes the wrapper a proxy listener whose onPayComplete records payId and
 * result and sets done; a coroutine on the host checks done every frame and then invokes the
 * caller's callback with those two strings.
 */
using UnityEngine;
using System.Collections;

public class EgamePay : MonoBehaviour {
	
	private class PayCallback : AndroidJavaProxy {
		public bool done;
		
		private string payId;
		private string result;
		
		private System.Action<string, string> cb;
		
		public PayCallback(System.Action<string, string> cb) : base("com.evlatra.EgamePayWrapper$IPayListener") {
			this.cb = cb;
		}
		
		/// <summary>
		/// errorCode and desc are dropped; only payId and result reach the callback.
		/// </summary>
		public void onPayComplete(string result, int errorCode, string payId, string desc) {
			done = true;
			this.payId = payId;
			this.result = result;
		}
		
		public void Respond() {
			if (cb != null) {
				cb(payId, result);
			}
		}
	}
	
	static EgamePay instance;
	static AndroidJavaObject obj;
	
	static AndroidJavaObject GetActivity() {
		var cls = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		return cls.GetStatic <AndroidJavaObject> ("currentActivity");
	}
	
	public static void Init() {
		if (instance != null) {
			return;
		}
		var go = new GameObject("_EgamePay");
		go.hideFlags = HideFlags.HideAndDontSave;
		DontDestroyOnLoad(go);
		instance = go.AddComponent<EgamePay>();
		
		obj = new AndroidJavaObject("com.evlatra.EgamePayWrapper", GetActivity());
		obj.Call("init");
	}
	
	public static void Pay(string payId, System.Action<string, string> callback) {
		var cb = new PayCallback(callback);
		// The middle argument is always passed as an empty string.
		obj.Call("pay", payId, string.Empty, cb);
		instance.CheckBilling(cb);
	}
	
	void CheckBilling(PayCallback cb) {
		StartCoroutine(StartCheckBilling(cb));
	}
	
	IEnumerator StartCheckBilling(PayCallback cb) {
		while (!cb.done) {
			yield return null;
		}
		cb.Respond();
	}
}

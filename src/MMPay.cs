/*
 * Bridges a Java MM pay wrapper, with the same callback pattern used for both setup and payments.
 * Init creates a hidden host object that persists across scenes, constructs the wrapper with the
 * current activity and calls init with the app id and key. A coroutine then polls isInitComplete
 * once per frame and passes isInitSuccess to the optional callback. Pay hands over a proxy that
 * records the pay code and result, and another per-frame coroutine forwards them to the caller
 * once done is set.
 */
using UnityEngine;
using System.Collections;

public class MMPay : MonoBehaviour {
	private class PayCallback : AndroidJavaProxy {
		public bool done;
		
		private System.Action<string, string> cb;
		
		private string paycode;
		private string result;
		
		public PayCallback(System.Action<string, string> cb) : base("com.evlatra.MMPay$IPayCallback") {
			this.cb = cb;
		}
		
		/// <summary>
		/// The integer code is ignored; only paycode and result are forwarded.
		/// </summary>
		public void onResult(string paycode, string result, int code) {
			done = true;
			this.paycode = paycode;
			this.result = result;
		}
		
		public void Respond() {
			if (cb != null) {
				cb(paycode, result);
			}
		}
	}
	
	static MMPay instance;
	static AndroidJavaObject obj;
	
	public static void Init(string appid, string appkey, System.Action<bool> cb) {
		// A repeated Init returns here without invoking cb, so only the first caller learns
		// whether setup succeeded.
		if (instance != null) {
			return;
		}
		
		var go = new GameObject("_MMPay");
		go.hideFlags = HideFlags.HideAndDontSave;
		DontDestroyOnLoad(go);
		instance = go.AddComponent<MMPay>();
		
		obj = new AndroidJavaObject("com.evlatra.MMPay", GetActivity());
		obj.Call("init", appid, appkey);
		
		instance.CheckInit(cb);
	}
	
	static AndroidJavaObject GetActivity() {
		var cls = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		return cls.GetStatic <AndroidJavaObject> ("currentActivity");
	}
	
	void CheckInit(System.Action<bool> cb) {
		StartCoroutine(StartCheckInit(cb));
	}
	
	IEnumerator StartCheckInit(System.Action<bool> cb) {
		while (!obj.Call<bool>("isInitComplete")) {
			yield return null;
		}
		if (cb != null) {
			cb(obj.Call<bool>("isInitSuccess"));
		}
	}
	
	/// <summary>
	/// count and data are passed to the Java pay call unchanged; Init must have completed first,
	/// since obj and instance are used directly.
	/// </summary>
	public static void Pay(string paycode, int count, string data, System.Action<string, string> callback) {
		var cb = new PayCallback(callback);
		obj.Call("pay", paycode, count, data, cb);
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

/*
 * Wraps a Java billing interface class through Unity's Android bridge, reached only through static
 * methods. Init creates a single hidden object that persists across scenes, whose component runs
 * coroutines, then initializes the Java side with the current Unity activity; every other static
 * call relies on the kc, activity and instance fields set there. Billing and ExitWithUI hand Java
 * a proxy whose callback only records the outcome, and a coroutine polls that record once per
 * frame, so the caller's callback or Application.Quit runs inside Unity's frame loop.
 */
using UnityEngine;
using System.Collections;

public class CmBillingUnity : MonoBehaviour {
	/// <summary>
	/// Java-side pay listener: onResult stores the outcome and sets done, and Respond is called
	/// later by StartCheckBilling to forward it.
	/// </summary>
	private class PayCallback : AndroidJavaProxy {
		public	bool	done;
		private	string	billingIndex;
		private	int		resultCode;
		private	System.Action<string/*billingIndex*/, string/*result*/>	cb;
		
		public PayCallback(System.Action<string, string> cb) : base("cn.cmgame.billing.api.GameInterface$IPayCallback") {
			this.cb = cb;
		}
		
		public void onResult(int resultCode, string billingIndex, string arg) {
			done = true;
			this.billingIndex	= billingIndex;
			this.resultCode		= resultCode;
		}
		
		public void Respond() {
			if (cb != null) {
				cb(billingIndex, TranslateResult(resultCode));
			}
		}
		
		/// <summary>
		/// Maps result codes 0 to 4 to names; for example 3 gives "Cancelled", and any other code
		/// gives "Unknown".
		/// </summary>
		static string TranslateResult(int resultCode) {
			switch (resultCode) {
			case 0: return "None";
			case 1: return "Success";
			case 2: return "Failed";
			case 3: return "Cancelled";
			case 4: return "Subscribed";
			default:
				return "Unknown";
			}
		}
	}
	
	private class ExitCallback : AndroidJavaProxy {
		public	enum Ret {
			None,
			Confirmed,
			Cancelled,
		}
		
		public	Ret	ret;
		
		public ExitCallback() : base("cn.cmgame.billing.api.GameInterface$GameExitCallback") {
		}
		
		public void onConfirmExit() {
			ret = Ret.Confirmed;
		}
		
		public void onCancelExit() {
			ret = Ret.Cancelled;
		}
	}
	
	static CmBillingUnity	instance;
	static AndroidJavaClass	kc;
	static AndroidJavaObject	activity;
	
	public static void Init() {
		// A repeated call returns here, so the host object is created and initializeApp is called
		// only once.
		if (instance != null) {
			return;
		}
		var obj = new GameObject("_CmBillingUnity");
		obj.hideFlags = HideFlags.HideAndDontSave;
		DontDestroyOnLoad(obj);
		instance = obj.AddComponent<CmBillingUnity>();
		
		instance.OnInit();
	}
	
	void OnInit() {
		kc = new AndroidJavaClass("cn.cmgame.billing.api.GameInterface");
		activity = GetActivity();
		kc.CallStatic("initializeApp", activity);
	}
	
	static AndroidJavaObject GetActivity() {
		var cls = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		return cls.GetStatic <AndroidJavaObject> ("currentActivity");
	}
	
	public static bool IsMusicEnabled() {
		return kc.CallStatic<bool>("isMusicEnabled");
	}
	
	public static void ViewMoreGame() {
		kc.CallStatic("viewMoreGames", activity);
	}
	
	public static bool GetActivateFlag(string billingIndex) {
		return kc.CallStatic<bool>("getActivateFlag", billingIndex);
	}
	
	/// <summary>
	/// Init must have run first, since kc, activity and instance are used directly; the callback
	/// receives the billing index and the translated result name.
	/// </summary>
	public static void Billing(bool useSms, bool isRepeated, string billingIndex, string cpParam, System.Action<string, string> callback) {
		var cb = new PayCallback(callback);
		kc.CallStatic("doBilling", activity, useSms, isRepeated, billingIndex, cpParam, cb);
		instance.CheckBilling(cb);
	}
	
	void CheckBilling(PayCallback cb) {
		StartCoroutine(StartCheckBilling(cb));
	}
	
	/// <summary>
	/// Waits frame by frame until onResult has set done, and only then forwards the stored result.
	/// </summary>
	IEnumerator StartCheckBilling(PayCallback cb) {
		while (!cb.done) {
			yield return null;
		}
		cb.Respond();
	}
	
	public static void ExitWithUI() {
		var cb = new ExitCallback();
		kc.CallStatic("exit", activity, cb);
		instance.CheckExit(cb);
	}
	
	void CheckExit(ExitCallback cb) {
		StartCoroutine(StartCheckExit(cb));
	}
	
	/// <summary>
	/// Loops until either exit callback has fired; only a confirmed exit quits, while a cancelled
	/// one just ends the coroutine.
	/// </summary>
	IEnumerator StartCheckExit(ExitCallback cb) {
		while (cb.ret == ExitCallback.Ret.None) {
			yield return null;
		}
		if (cb.ret == ExitCallback.Ret.Confirmed) {
			Application.Quit();
		}
	}
}

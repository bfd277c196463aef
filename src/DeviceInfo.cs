using UnityEngine;

/// <summary>
/// Device details read through the Android telephony service. Off Android there are none.
/// </summary>
public class DeviceInfo
{
	/// <summary>
	/// The SIM's line number, or null when the device does not report one or is not Android.
	/// </summary>
	public string GetPhoneNumber()
	{
		if (Application.platform != RuntimePlatform.Android) {
			return null;
		}

		AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
		// Context.TELEPHONY_SERVICE
		AndroidJavaObject telephony = activity.Call<AndroidJavaObject>("getSystemService", "phone");
		if (telephony == null) {
			return null;
		}
		return telephony.Call<string>("getLine1Number");
	}
}

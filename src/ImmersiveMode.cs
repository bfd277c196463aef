/*
 * Combines six Android View system-UI flags into one mask and passes it, through Unity's Java
 * bridge, to the current activity's decor view.
 */
using UnityEngine;

/// <summary>
/// Hides the Android status and navigation bars (sticky immersive mode) on the current activity.
/// Does nothing on other platforms.
/// </summary>
public static class ImmersiveMode
{
	// android.view.View flags.
	const int SYSTEM_UI_FLAG_HIDE_NAVIGATION = 0x00000002;
	const int SYSTEM_UI_FLAG_FULLSCREEN = 0x00000004;
	const int SYSTEM_UI_FLAG_LAYOUT_STABLE = 0x00000100;
	const int SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION = 0x00000200;
	const int SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN = 0x00000400;
	const int SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 0x00001000;

	/// <summary>
	/// The three LAYOUT flags lay content out as if the bars were already hidden, so it does not
	/// shift when they go; with IMMERSIVE_STICKY, bars shown by a swipe hide again by themselves.
	/// </summary>
	const int ImmersiveFlags = SYSTEM_UI_FLAG_LAYOUT_STABLE | SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION
		| SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN | SYSTEM_UI_FLAG_HIDE_NAVIGATION
		| SYSTEM_UI_FLAG_FULLSCREEN | SYSTEM_UI_FLAG_IMMERSIVE_STICKY;

	public static void SetImmersiveMode()
	{
		// AndroidJavaClass needs the Android Java runtime, so the check comes before any Java
		// call.
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}

		AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
		// The window's decor view is the top-level view, and its flags govern the bars.
		AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow");
		AndroidJavaObject decorView = window.Call<AndroidJavaObject>("getDecorView");
		decorView.Call("setSystemUiVisibility", ImmersiveFlags);
	}
}

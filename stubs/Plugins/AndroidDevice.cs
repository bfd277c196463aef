// Stand-in for the Android (Java) side the bridges reach by class name: the player's current activity, its window and the telephony service.
namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static android.app.Activity currentActivity = new android.app.Activity();
	}
}

namespace android.app
{
	public class Activity
	{
		readonly android.view.Window window = new android.view.Window();
		readonly android.telephony.TelephonyManager telephony = new android.telephony.TelephonyManager();

		public android.view.Window getWindow()
		{
			return window;
		}

		// Only Context.TELEPHONY_SERVICE ("phone") is offered.
		public object getSystemService(string name)
		{
			return name == "phone" ? telephony : null;
		}
	}
}

namespace android.view
{
	public class Window
	{
		readonly View decorView = new View();

		public View getDecorView()
		{
			return decorView;
		}
	}

	public class View
	{
		// The last flags set, as the system UI would keep them.
		public int systemUiVisibility;

		public void setSystemUiVisibility(int visibility)
		{
			systemUiVisibility = visibility;
		}

		public int getSystemUiVisibility()
		{
			return systemUiVisibility;
		}
	}
}

namespace android.telephony
{
	public class TelephonyManager
	{
		// No SIM here, so there is no line number.
		public string getLine1Number()
		{
			return null;
		}
	}
}

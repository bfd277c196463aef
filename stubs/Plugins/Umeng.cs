// Stand-in for the Umeng analytics SDK (outside service): Analytics and GA calls are only logged as "Umeng: ..." lines.
using System.Globalization;

namespace Umeng
{
	public static class Analytics
	{
		public static string AppKey { get; private set; }
		public static string ChannelId { get; private set; }

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			AppKey = appKey;
			ChannelId = channelId;
			Log("StartWithAppKeyAndChannelId", appKey, channelId);
		}

		public static void SetLogEnabled(bool value)
		{
			Log("SetLogEnabled", value);
		}

		public static void Event(string eventId)
		{
			Log("Event", eventId);
		}

		public static void onResume(string appKey, string channelId)
		{
			Log("onResume", appKey, channelId);
		}

		public static void onPause()
		{
			Log("onPause");
		}

		public static void onKillProcess()
		{
			Log("onKillProcess");
		}

		// Writes "Umeng: Name(arg1, arg2)".
		internal static void Log(string call, params object[] args)
		{
			string[] texts = new string[args.Length];
			for (int i = 0; i < args.Length; i++) {
				texts[i] = args[i] == null ? "null" : System.Convert.ToString(args[i], CultureInfo.InvariantCulture);
			}
			UnityEngine.Debug.Log("Umeng: " + call + "(" + string.Join(", ", texts) + ")");
		}
	}

	public static class GA
	{
		public enum PaySource { 移动 }
		public enum BonusSource { 玩家赠送, Source2, Source3 }

		public static void Pay(double cash, PaySource source, double coin)
		{
			Analytics.Log("GA.Pay", cash, source, coin);
		}

		public static void Pay(double cash, PaySource source, string item, int amount, double price)
		{
			Analytics.Log("GA.Pay", cash, source, item, amount, price);
		}

		public static void Buy(string item, int amount, double price)
		{
			Analytics.Log("GA.Buy", item, amount, price);
		}

		public static void Use(string item, int amount, double price)
		{
			Analytics.Log("GA.Use", item, amount, price);
		}

		public static void Bonus(double coin, BonusSource source)
		{
			Analytics.Log("GA.Bonus", coin, source);
		}

		public static void Bonus(string item, int amount, double price, BonusSource source)
		{
			Analytics.Log("GA.Bonus", item, amount, price, source);
		}
	}
}

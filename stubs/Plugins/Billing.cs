// Stand-in for the Java billing SDKs (MM, Egame, China Mobile game billing): init succeeds, payments answer unpaid unless a test sets the next answer.
using UnityEngine;

namespace com.evlatra
{
	public class MMPay
	{
		// Answer of the next pay call only ("Success", "Cancelled" or "Failed"); set by tests, never by the game.
		// Left null, a payment answers "Failed".
		public static string NextPayResult;

		bool initComplete;	// init always succeeds once complete

		public MMPay(object activity) { }

		public void init(string appid, string appkey)
		{
			Host.Post(() => { initComplete = true; });
		}

		public bool isInitComplete()
		{
			return initComplete;
		}

		public bool isInitSuccess()
		{
			return initComplete;
		}

		// Answers IPayCallback.onResult(paycode, result, code) on a later frame.
		public void pay(string paycode, int count, string data, AndroidJavaProxy callback)
		{
			string result = NextPayResult ?? "Failed";
			NextPayResult = null;
			int code = result == "Success" ? 0 : 1;
			Host.Post(() => callback.Invoke("onResult", new object[] { paycode, result, code }));
		}
	}

	public class EgamePayWrapper
	{
		// Answer of the next pay call only ("Success", "Cancelled" or "Failed"); set by tests, never by the game.
		// Left null, a payment answers "Failed".
		public static string NextPayResult;

		public EgamePayWrapper(object activity) { }

		public void init() { }

		// Answers IPayListener.onPayComplete(result, errorCode, payId, desc) on a later frame.
		public void pay(string payId, string extra, AndroidJavaProxy listener)
		{
			string result = NextPayResult ?? "Failed";
			NextPayResult = null;
			int errorCode = result == "Success" ? 0 : -1;
			Host.Post(() => listener.Invoke("onPayComplete", new object[] { result, errorCode, payId, string.Empty }));
		}
	}
}

namespace cn.cmgame.billing.api
{
	public class GameInterface
	{
		// Answer of the next doBilling call only ("Success", "Cancelled" or "Failed"); set by tests, never by the game.
		// Left null, a billing answers "Failed".
		public static string NextPayResult;
		// How the exit dialog is answered: confirmed (true) or cancelled (false). A host setting.
		public static bool ConfirmExit = true;
		// How many times the more-games page was asked for.
		public static int MoreGamesViewCount;

		public static void initializeApp(object activity) { }

		public static bool isMusicEnabled()
		{
			return true;
		}

		public static void viewMoreGames(object activity)
		{
			MoreGamesViewCount++;
		}

		public static bool getActivateFlag(string billingIndex)
		{
			return false;
		}

		// Answers IPayCallback.onResult(resultCode, billingIndex, arg) on a later frame; codes 1 paid, 2 failed, 3 cancelled.
		public static void doBilling(object activity, bool useSms, bool isRepeated, string billingIndex, string cpParam, AndroidJavaProxy callback)
		{
			string result = NextPayResult ?? "Failed";
			NextPayResult = null;
			int code = result == "Success" ? 1 : result == "Cancelled" ? 3 : 2;
			Host.Post(() => callback.Invoke("onResult", new object[] { code, billingIndex, cpParam }));
		}

		// Answers GameExitCallback.onConfirmExit or onCancelExit on a later frame.
		public static void exit(object activity, AndroidJavaProxy callback)
		{
			string answer = ConfirmExit ? "onConfirmExit" : "onCancelExit";
			Host.Post(() => callback.Invoke(answer, new object[0]));
		}
	}
}

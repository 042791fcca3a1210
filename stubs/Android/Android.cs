// Stand-ins for the Android side (a device and its SDKs, not rebuilt): Unity's player activity and
// message queue, the ad SDK and the pay SDK, with the members the game calls. What they would show the
// user is printed.
using UnityEngine;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static Activity currentActivity = new Activity();

		/// <summary>Reaches the named GameObject's method on the next frame.</summary>
		public static void UnitySendMessage(string gameObjectName, string methodName, string message)
		{
			Host.Send(gameObjectName, methodName, message);
		}
	}

	public class Activity
	{
		public Window getWindow() { return new Window(); }
	}

	public class Window { }
}

namespace com.offsdkcallnov
{
	using com.unity3d.player;

	/// <summary>The ad SDK: full-screen ads, rewarded videos (a shown video is watched and answers "1"),
	/// video icons, toasts, dialogs and sharing.</summary>
	public class UnityCallOffNov
	{
		static string handler;
		internal static bool iconShown;
		static float iconX, iconY, iconW, iconH;

		static void Show(string what) { Host.Print("[ad sdk] " + what); }

		public static void init(AndroidJavaObject activity) { Show("init"); }
		public static void setHandleName(AndroidJavaObject activity, string name) { handler = name; }
		public static void showFullAd(AndroidJavaObject activity, string type) { Show("full-screen ad " + type); }

		public static void showVideo(AndroidJavaObject activity, string type)
		{
			Show("video " + type + " shown and watched");
			UnityPlayer.UnitySendMessage(handler, "handleResult", "1");
		}

		public static void shareFb(AndroidJavaObject activity) { Show("share to Facebook"); }
		public static void toast(string text) { Show("toast: " + text); }
		public static void showAlertDialog(string message) { Show("alert dialog: " + message); }
		public static void showExitDialog(AndroidJavaObject activity, string message) { Show("exit dialog: " + message); }

		public static void showVideoIcon(string name, string position, int x, int y, int w, int h, bool animation)
		{
			iconShown = true;
			iconX = x; iconY = y; iconW = w; iconH = h;
			Show("video icon " + name + " at " + position + " (" + x + ", " + y + ", " + w + " x " + h + ")" + (animation ? " animated" : ""));
		}

		public static void hiddenVideoIcon()
		{
			iconShown = false;
			Show("video icon hidden");
		}

		public static bool checkVideoIconClick(float x, float y)
		{
			return iconShown && x >= iconX && x <= iconX + iconW && y >= iconY && y <= iconY + iconH;
		}
	}
}

namespace paycom.paynovoff
{
	using com.unity3d.player;

	/// <summary>The pay SDK: shows the charge and answers the handler with "0" (unpaid); only a test's own
	/// call to AnswerNextChargePaid makes the next charge answer "1".</summary>
	public class PayCallNovOff
	{
		static string handler;
		internal static bool nextPaid;

		public static void AnswerNextChargePaid() { nextPaid = true; }

		public static void onCreate(AndroidJavaObject activity) { Host.Print("[pay sdk] init"); }
		public static void setHandleName(string name) { handler = name; }
		public static void doCharge(int payId) { doCharge(payId, ""); }

		public static void doCharge(int payId, string payStr)
		{
			Host.Print("[pay sdk] charge " + payId + " " + payStr + ": " + (nextPaid ? "paid" : "unpaid"));
			UnityPlayer.UnitySendMessage(handler, "handleResult", nextPaid ? "1" : "0");
			nextPaid = false;
		}
	}
}

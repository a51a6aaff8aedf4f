// Stand-in for the IGAWorks Unity plug-in for Android (Adbrix analytics, LiveOps): each call is printed; nothing is sent.
using UnityEngine;

namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		IgaworksUnityPluginAOS() { }

		public delegate void CallbackLiveOpsPopupBtnClick();
		public delegate void CallbackSendCouponSucceed(string msg, int itemKey, string itemName, long quantity);
		public delegate void CallbackSendCouponFailed(string msg);

		/// <summary>
		/// This stub never raises these callbacks, so no popup click or coupon result ever reaches
		/// the game, unlike the plug-in, which calls them when those events happen.
		/// </summary>
		public static CallbackLiveOpsPopupBtnClick OnLiveOpsCancelPopupBtnClick;
		public static CallbackLiveOpsPopupBtnClick OnLiveOpsPopupClick;
		public static CallbackSendCouponFailed OnSendCouponFailed;
		public static CallbackSendCouponSucceed OnSendCouponSucceed;

		static void Print(string call)
		{
			Debug.Log("[IGAWorks] " + call);
		}

		public static void InitPlugin() { Print("InitPlugin()"); }

		public static class Common
		{
			public static void startSession() { Print("Common.startSession()"); }
			public static void endSession() { Print("Common.endSession()"); }
			public static void setUserId(string userId) { Print("Common.setUserId(" + userId + ")"); }
		}

		public static class Adbrix
		{
			public static void buy(string name) { Print("Adbrix.buy(" + name + ")"); }
			public static void buy(string name, string param) { Print("Adbrix.buy(" + name + ", " + param + ")"); }
			public static void firstTimeExperience(string name) { Print("Adbrix.firstTimeExperience(" + name + ")"); }
			public static void firstTimeExperience(string name, string param) { Print("Adbrix.firstTimeExperience(" + name + ", " + param + ")"); }
			public static void retention(string name) { Print("Adbrix.retention(" + name + ")"); }
			public static void retention(string name, string param) { Print("Adbrix.retention(" + name + ", " + param + ")"); }
		}

		public static class LiveOps
		{
			public static void initialize() { Print("LiveOps.initialize()"); }
			public static void resume() { Print("LiveOps.resume()"); }
			public static void requestPopupResource() { Print("LiveOps.requestPopupResource()"); }
			public static void setLiveOpsPopupEventListener() { Print("LiveOps.setLiveOpsPopupEventListener()"); }
			public static void showPopUp(string spaceKey) { Print("LiveOps.showPopUp(" + spaceKey + ")"); }
			public static void cancelClientPushEvent(int eventId) { Print("LiveOps.cancelClientPushEvent(" + eventId + ")"); }
			public static void setNormalClientPushEvent(long deliveryTime, string bodyText, int eventId, bool alwaysIsShown)
			{
				Print("LiveOps.setNormalClientPushEvent(" + deliveryTime + ", " + bodyText + ", " + eventId + ", " + alwaysIsShown + ")");
			}
		}
	}
}

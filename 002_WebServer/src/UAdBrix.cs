/*
 * Wraps the IgaworksUnityPluginAOS plugin for analytics events, live-ops popups, coupon callbacks
 * and local pushes. Inst finds or creates one persistent instance; Awake initialises the plugin,
 * Start logs a first-run event and registers the plugin callbacks, and OnApplicationPause saves
 * player prefs and ends or resumes the plugin session. The static event methods pass their codes
 * straight to the plugin, and TutorialManager uses UserSession to mark tutorial milestones.
 */
using UnityEngine;
using IgaworksUnityAOS;
using Newtonsoft.Json;
using System;

public class UAdbrix : MonoBehaviour
{
    static UAdbrix m_Instance = null;
    
    /// <summary>
    /// Searches the scene on every call and creates a new object only when none exists;
    /// DontDestroyOnLoad is reapplied each time.
    /// </summary>
    public static UAdbrix Inst()
    {
        m_Instance = (UAdbrix)FindObjectOfType(typeof(UAdbrix));
        if (m_Instance == null)
        {
            GameObject obj = new GameObject("UAdbrix");
            m_Instance = obj.AddComponent(typeof(UAdbrix)) as UAdbrix;
        }
        DontDestroyOnLoad(m_Instance);
        return m_Instance;
    }
    void Awake()
    {
        // The plugin is initialised as soon as the component is created, before Start registers
        // its callbacks.
        IgaworksUnityPluginAOS.InitPlugin();
    }
    public void Init()
    {
    }
    public void SetUserID (string userid)
    {
		// The user id is set before popup resources are requested and live ops initialised.
		IgaworksUnityPluginAOS.Common.setUserId(userid);
		IgaworksUnityPluginAOS.LiveOps.requestPopupResource();
		IgaworksUnityPluginAOS.LiveOps.initialize();
    }
    public void LoadPopupResource()
    {
        IgaworksUnityPluginAOS.LiveOps.requestPopupResource();
    }
    private bool m_ShowNoticePopup = false;
	public void ShowPopUp()
	{
        // The popup is shown at most once per instance; nothing in this class clears the flag.
        if (m_ShowNoticePopup == true)
            return;

		IgaworksUnityPluginAOS.LiveOps.showPopUp("BattleMonLeagueTheoneJoy");
        m_ShowNoticePopup = true;
	}
    void Start()
    {
        Debug.Log("Current Unity version is UNITY_5_3_OR_NEWER");
        // A first-run event is logged whenever no value is stored under "uacc".
        if (PlayerPrefs.GetString("uacc").Equals(string.Empty))
        {
            FirstTimeExperience("LoadMainLogo");
        }

		IgaworksUnityPluginAOS.LiveOps.setLiveOpsPopupEventListener();
		// The cancel, click and coupon callbacks are bound to handlers that do nothing.
		IgaworksUnityPluginAOS.OnLiveOpsCancelPopupBtnClick = mOnLiveOpsPopupCancel;
		IgaworksUnityPluginAOS.OnLiveOpsPopupClick = mOnLiveOpsPopupClick;

        IgaworksUnityPluginAOS.OnSendCouponSucceed = mOnSendCouponSucceed;
		IgaworksUnityPluginAOS.OnSendCouponFailed = mOnSendCouponFailed;
    }
	public static void ClearPush(int eventId)
	{
		IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(eventId);
	}
    /// <summary>
    /// Schedules a client push after `second`; eventId is the value ClearPush takes to cancel it.
    /// </summary>
    public static void LocalPush(long second, string contentText, int eventId)
    {
		IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(second, contentText, eventId, false);
    }
    void mOnLiveOpsPopupCancel()
    {
    }

	void mOnLiveOpsPopupClick()
	{
	}

    /// <summary>
    /// Both overloads log through firstTimeExperience; TutorialManager calls the one-argument form
    /// at each milestone.
    /// </summary>
    public static void UserSession(string _code, string _param)
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(_code, _param);
    }
    public static void UserSession(string _code)
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(_code);
    }
    //다음 차수 구매 유도
    public static void Retention(string _code)
    {
        IgaworksUnityPluginAOS.Adbrix.retention(_code);
    }
    //결제 관련 이벤트
    public static void Buy(string _code)
    {
        IgaworksUnityPluginAOS.Adbrix.buy(_code);
    }
    // 결재 관련 이벤트 params
    public static void Buy(string _code, string _param)
    {
        IgaworksUnityPluginAOS.Adbrix.buy(_code, _param);
    }
    //인게임 광고 같은 하나를 요청하는 이벤트
    public static void Retention(string _code, string _param)
    {
        IgaworksUnityPluginAOS.Adbrix.retention(_code, _param);
    }

    void Update()
    {

    }
    void OnApplicationPause(bool pauseStatus)
    {
        // On pause, player names are stored as JSON under "userName" and prefs are flushed before
        // the plugin session ends.
        if (pauseStatus == true)
        {
            if (GD.AIUserName != null)
            {
                string value = JsonConvert.SerializeObject(GD.AIUserName);
                PlayerPrefs.SetString("userName", value);
            }

            PlayerPrefs.Save();
        }
        if (pauseStatus)
        {
            IgaworksUnityPluginAOS.Common.endSession();
        }
        else
        {
            // On resume the plugin session and live ops are restarted.
            IgaworksUnityPluginAOS.Common.startSession();
            IgaworksUnityPluginAOS.LiveOps.resume();
        }
    }
    //FirstTimeExperience 함수 호출 예
    public void FirstTimeExperience(string strEvent)
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(strEvent);
    }
    void OnDestroy()
    {
        Debug.Log("OnDestroy");
    }
    void mOnSendCouponSucceed(string msg, int itemKey, string itemName, long quantity)
    {
    }

    void mOnSendCouponFailed(string msg)
    {
    }
}

/*
 * Wraps Facebook login through the SPFacebook singleton and keeps the resulting user id and access
 * token in static fields that other code reads. Awake subscribes to the plugin's init, focus, auth
 * and posting events, then starts init. OnInit then logs out if m_LogOutEvent is set, or cycles an
 * existing session through ReConnect, or auto-connects when PlayerPrefs "fls" is 1. OnAuth stores
 * the credentials and sets "fls" to 1, so later launches connect on their own. In link mode,
 * OnAuth also passes the credentials to LobbyManager.Web_FacebookLogin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Facebook.Unity;
using SA.Common.Models;
using SA.Common.Pattern;

public class FaceBookManager : MonoBehaviour {
    private static FaceBookManager _Instance = null; 
    public static string m_AccessTokenData = string.Empty;
    /// <summary>
    /// Every write goes through the setter, including the clear in Awake, so each token change is
    /// logged.
    /// </summary>
    public static string m_AccessToken
    {
        get { return m_AccessTokenData; }
        set {
            m_AccessTokenData = value;
            Debug.Log("-----------------------------" + " update Token" + "----------------------------- " );
            Debug.Log("update Token");
        }
    }
    public static string m_AccountID = string.Empty;
    public static bool m_LogOutEvent = false;
    /// <summary>
    /// Set true after a logged-in init or auth, and set false by LogOut. While true, Login logs out
    /// instead of logging in.
    /// </summary>
    public static bool IsAuntificated = false;
    SortedDictionary<int, FB_Score> m_FriendScoreData = null;
    /// <summary>
    /// Set by Login and consumed by the next OnAuth that carries a token. That auth is then
    /// forwarded to the lobby as an account link.
    /// </summary>
    bool m_AccountLinkMode = false;

    /// <summary>
    /// Returns the scene's FaceBookManager, or creates one on a new GameObject. It marks the
    /// component DontDestroyOnLoad so it survives scene loads.
    /// </summary>
    public static FaceBookManager Instance()
    {
        if (_Instance == null)
        {
            _Instance = (FaceBookManager)FindObjectOfType(typeof(FaceBookManager));
            if (_Instance == null)
            {
                GameObject obj = new GameObject("FaceBookManager"); // make new object with the manager in it.   
                _Instance = obj.AddComponent(typeof(FaceBookManager)) as FaceBookManager;
            }
            DontDestroyOnLoad(_Instance);
        }

        return _Instance;
    }
    /// <summary>
    /// Waits one frame, then logs out if a session exists. It polls every frame until the plugin
    /// reports logged out, then calls Connect, which starts a fresh login.
    /// </summary>
    public IEnumerator FaceBookReLoginEvent()
    {
        yield return true;

        if (Singleton<SPFacebook>.Instance.IsLoggedIn)
        {
            LogOut();
        }

        while (Singleton<SPFacebook>.Instance.IsLoggedIn)
        {
            yield return true;
        }

        Connect();
    } 
    public void ReConnect()
    {
        StartCoroutine(FaceBookReLoginEvent());
    }

    public void Init()
    {

    }

    void Awake()
    {
        m_FriendScoreData = new SortedDictionary<int, FB_Score>();

        // These are static events, so every component instance that runs Awake adds its own
        // handlers.
        SPFacebook.OnInitCompleteAction += OnInit;
        SPFacebook.OnFocusChangedAction += OnFocusChanged;
        SPFacebook.OnAuthCompleteAction += OnAuth;
        SPFacebook.OnPostingCompleteAction += OnPost;

        m_AccountID = string.Empty;
        m_AccessToken = string.Empty;
        Singleton<SPFacebook>.Instance.Init();

    }
    /// <summary>
    /// Logs in through the Facebook SDK directly with three read permissions. The result goes to
    /// HandleResult, not OnAuth.
    /// </summary>
    void CallFBLogin()
    {
        List<string> perms = new List<string>();
        perms.Add("public_profile");
        perms.Add("email");
        perms.Add("user_friends");
        FB.LogInWithReadPermissions(perms, HandleResult);
    }

    void CallFBLogout()
    {
        FB.LogOut();
    }

    protected void HandleResult(IResult result)
    {
    }

    void OnInitComplete()
    {
        string logMessage = string.Format(
            "OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",
            FB.IsLoggedIn,
            FB.IsInitialized);
    }

    void OnHideUnity(bool isGameShown)
    {
    }
      
    public void  Connect()
    {
        Login(false);
    }

    public void Login(bool link)
    {
        // An existing session is left untouched, and m_AccountLinkMode is not changed in that
        // case.
        if (Singleton<SPFacebook>.Instance.IsLoggedIn)
            return;

        m_AccountLinkMode = link;

        // With IsAuntificated already true, this call only logs out; a second Login call is needed
        // to log back in.
        if (!IsAuntificated)
        {
            Debug.Log("FaceBook ---------------------- Log in...");
            Singleton<SPFacebook>.Instance.Login();
        }
        else
        {
            LogOut();
            Debug.Log("IsAuntificated ... true");
        }
    }

    void OnInit()
    {
        Debug.Log("FaceBook ... Init");

        if (Singleton<SPFacebook>.Instance.IsLoggedIn)
        {
            if (m_LogOutEvent)
            {
                LogOut();
                m_LogOutEvent = false;
            }
            else
            {
                Debug.Log("FaceBook ... LoadUserData");

                // A session restored at init is logged out and logged in again by the coroutine.
                // The resulting OnAuth then refreshes the stored id and token.
                ReConnect();
                IsAuntificated = true;
            }
        }
        else
        {
            // "fls" is written as 1 only by OnAuth, so this auto-connect runs only after an
            // earlier successful login.
            if (PlayerPrefs.GetInt("fls") == 1)
            {
                Connect();
                Debug.Log("FaceBook ... Connect");
            }
        }
        
    }
    /// <summary>
    /// Freezes game time while the app is out of focus and resumes at normal speed when focus
    /// returns.
    /// </summary>
    private void OnFocusChanged(bool focus)
    {
        if (!focus)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    void LoadUserData() {

        // OnUserDataLoaded removes this handler when it fires, so each call receives one result.
        SPFacebook.OnUserDataRequestCompleteAction += OnUserDataLoaded;
        Singleton<SPFacebook>.Instance.LoadUserData();

        Singleton<SPFacebook>.Instance.LoadPlayerScores();
        SA_StatusBar.text = "Loadin user data..";
    }

    public void LogOut()
    {
        Debug.Log("IsAuntificated ... true");

        IsAuntificated = false;
        Singleton<SPFacebook>.Instance.Logout();
        
    }

    void OnUserDataLoaded(FB_Result result) {
        SPFacebook.OnUserDataRequestCompleteAction -= OnUserDataLoaded;

        if (result.Error == null) {
        }
    }

    void OnAuth(FB_Result result) {
        FB_LoginResult fbResult = (FB_LoginResult)result;

        // A null or empty token leaves the stored id, token, link mode and "fls" unchanged.
        if (fbResult.AccessToken == null || fbResult.AccessToken.Equals(string.Empty))
        {
            Debug.Log("OnAuth Clear");
            return;
        }

        m_AccountID = fbResult.UserId;
        m_AccessToken = fbResult.AccessToken;

        if (m_AccountLinkMode)
        {
            LobbyManager _Lobby = (LobbyManager)LobbyManager.Inst();
            if(_Lobby != null)
            {
                // Sends the PlayerPrefs "uacc" string, the Facebook user id and the token, with a
                // final argument of 0.
                _Lobby.Web_FacebookLogin(PlayerPrefs.GetString("uacc") , fbResult.UserId , fbResult.AccessToken , 0);
            }
            m_AccountLinkMode = false;
        }
        PlayerPrefs.SetInt("fls", 1);
        Debug.Log(string.Format("OnAuth ---------------------------------{0}", FN.DateTime_KoreanUtcNew().Ticks));

        Debug.Log(string.Format("OnAuth {0}", fbResult.UserId));
        // IsAuntificated and the user-data load depend on the plugin's login state, checked after
        // the token was already stored.
        if (Singleton<SPFacebook>.Instance.IsLoggedIn)
        {
            IsAuntificated = true;  
            LoadUserData();
            Debug.Log("user Login -> true");
        } else {
            Debug.Log("Failed to log in");
        }
    }

    void OnPost(FB_PostResult res) {
        if (res.IsSucceeded) {
            Debug.Log("Posting complete");
            Debug.Log("Posy id: " + res.PostId);
            SA_StatusBar.text = "Posting complete";
        } else {
            SA_StatusBar.text = "Oops, post failed, something was wrong " + res.Error;
            Debug.Log("Oops, post failed, something was wrong " + res.Error);
        }
    }

}

/*
 * Integrates Google Play Games: connection, an OAuth token for server login, one saved-game
 * snapshot, a leaderboard, gifts and device-account sign-in. Start subscribes the plugin's static
 * events and auto-connects when PlayerPrefs "ggs" is 1; Login writes that key. Once a player
 * connects, OnPlayerConnected requests an OAuth token. ActionOAuthTokenLoaded stores the token and
 * player id in static fields, and in link mode sends them to LobbyManager.GoogleLogin. Update
 * starts a leaderboard load once after connection. Leaderboard requests made while disconnected
 * are queued in m_EventType and replayed when the connection succeeds.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections;
using SA.Common.Models;
using SA.Common.Pattern;
using System.Collections.Generic;
using System.Text;

public class GPSManager : MonoBehaviour {

    public static GPSManager _Instance = null;
    //디버그시에는 ----부분에 개발자콘솔에 등록된 리더보드 ID를 넣어주세요. 
     
    private const string LEADERBOARD_NAME   = "Ranking";
    /// <summary>
    /// The one leaderboard id used for showing, submitting and reading scores.
    /// </summary>
    private const string LEADERBOARD_ID     = "----";
    private const string INCREMENTAL_ACHIEVEMENT_ID  = "----";

    /// <summary>
    /// Set true once a token has been received, and not reset here.
    /// </summary>
    public static bool OAuthData = false;
    public static string m_AccountToken = string.Empty;
    public static string m_Account = string.Empty;
    public static string m_JosinAccount = string.Empty;
    enum GPSEvent { eNone, eShowLeaderBoard }
    /// <summary>
    /// Holds a leaderboard request made while disconnected until ActionConnectionResultReceived can
    /// show it.
    /// </summary>
    GPSEvent m_EventType = GPSEvent.eNone;
    GPLeaderBoard loadedLeaderBoard;
    /// <summary>
    /// Set after the first leaderboard load and never cleared here, so Update issues at most one
    /// load per component.
    /// </summary>
    bool mydataloding = false;
    /// <summary>
    /// Title used both to load the snapshot and to accept a loaded one.
    /// </summary>
    string m_SaveDataName = "UserData";
    bool m_AccountLinkMode = false;

    public static bool m_JosinAccountMode = false;

    /// <summary>
    /// Finds the scene's GPSManager or creates one, then keeps it across scene loads with
    /// DontDestroyOnLoad.
    /// </summary>
    public static GPSManager Instance()
    {
        if (_Instance == null)
        {
            _Instance = (GPSManager)FindObjectOfType(typeof(GPSManager));
            if (_Instance == null)
            {
                GameObject obj = new GameObject("GPSManager"); // make new object with the manager in it.   
                _Instance = obj.AddComponent(typeof(GPSManager)) as GPSManager;
            }
            DontDestroyOnLoad(_Instance);
        }

        return _Instance;
    }

    public void Init()
    {

    }

    void Awake()
    {  
    }

    //TestCode
    void GoogleLogin()
    {
        Connect();
    }
     
    /// <summary>
    /// The handlers are subscribed to static plugin events, so each instance that runs Start adds
    /// its own.
    /// </summary>
    void Start()
    {   
        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
        GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
        GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
        GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
 
        GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
        GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;
        GooglePlayManager.ActionScoresListLoaded += ActionScoreRequestReceived;

        GooglePlayManager.ActionSendGiftResultReceived += OnGiftResult;
        GooglePlayManager.ActionPendingGameRequestsDetected += OnPendingGiftsDetected;
        GooglePlayManager.ActionGameRequestsAccepted += OnGameRequestAccepted;

        GooglePlayManager.ActionOAuthTokenLoaded += ActionOAuthTokenLoaded;
        GooglePlayManager.ActionAvailableDeviceAccountsLoaded += ActionAvailableDeviceAccountsLoaded;
        GooglePlayManager.ActionAchievementsLoaded += OnAchievmnetsLoadedInfoListner;

        if (PlayerPrefs.GetInt("ggs") == 1)
        {
            Connect();
        }
    }

    /// <summary>
    /// Waits a frame and disconnects if connected. It polls each frame until the state changes,
    /// then calls Connect.
    /// </summary>
    public IEnumerator GoogleLoginEvent()
    {
        yield return true;
        if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.Instance.disconnect();
        }

        while (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
        {
            yield return true;
        }

        Connect();
    }

    public void ReConnect()
    {
        StartCoroutine(GoogleLoginEvent());
    }

	public void Connect () {
		// Connect easily
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.Instance.connect();
        }
	}
    /// <summary>
    /// If already connected, no connection starts and "ggs" is not written. The link flag then
    /// waits for the next token load, from OnPlayerConnected or the static LoadToken.
    /// </summary>
    public void Login(bool link)
    {
        m_AccountLinkMode = link;

        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.Instance.connect();
            PlayerPrefs.SetInt("ggs", 1); 
        }
    }

    private void ActionNewGameSaveRequest()
    {
        SA_StatusBar.text = "New  Game Save Requested, Creating new save..";
        Debug.Log("New  Game Save Requested, Creating new save..");

        AndroidMessage.Create("Result", "New Game Save Request");
    }

    /// <summary>
    /// The game saves one snapshot, titled "UserData", the title that ActionGameSaveLoaded accepts;
    /// every slot loads that one.
    /// </summary>
    public void LoadSavedGames( int nSlot)
    {
        GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(m_SaveDataName);
    }
       
    private void OnConnectionResult(GooglePlayConnectionResult result) {
        Debug.Log("OnConnectionResult IsSuccess--------------------------");
    }

    void OnPlayerConnected()
    {
        if (GooglePlayManager.Instance.player.icon != null)
            Debug.Log("---------------------icon OK---------------------");
        else
            Debug.Log("---------------------icon NULL---------------------");
        if (GooglePlayManager.Instance.player.image != null)
            Debug.Log("---------------------image OK---------------------");
        else
            Debug.Log("---------------------image NULL---------------------");

        Debug.Log("---------------------OnPlayerConnected End---------------------");    
        // Requests a token with the games scope for the current account. The result arrives in
        // ActionOAuthTokenLoaded.
        GooglePlayManager.Instance.LoadToken(GooglePlayManager.Instance.currentAccount, "oauth2:https://www.googleapis.com/auth/games");        
    }
    /// <summary>
    /// Static entry to the same token request. The result still reaches the handler subscribed in
    /// Start.
    /// </summary>
    public static void LoadToken()
    {
        GooglePlayManager.Instance.LoadToken(GooglePlayManager.Instance.currentAccount, "oauth2:https://www.googleapis.com/auth/games");
    }

    public void GoogleSaveMyData()
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
            return;
    }

    public void GoogleLoadData(string strSaveData)
    {
        if(strSaveData == null || strSaveData.Equals(string.Empty))
        {
            GoogleSaveMyData();
            return;
        }

        // A value such as "Data,5,7" splits into "Data", "5" and "7". Any value whose first field
        // is not "Data" is ignored.
        string[] strLocalUserInfo = strSaveData.Split(',');

        if (strLocalUserInfo[0].Equals("Data") == false)
            return;
    }

    void ActionGameSaveLoaded(GP_SpanshotLoadResult result)
    {
        Debug.Log("ActionGameSaveLoaded: " + result.Message);

        if (result.IsSucceeded)
        {
            // Only a successful load of the snapshot titled m_SaveDataName reaches GoogleLoadData.
            if(result.Snapshot.meta.Title.Equals(m_SaveDataName))
            {
                GoogleLoadData(result.Snapshot.stringData);
            }

        }
    }

    void ActionConflict(GP_SnapshotConflict result)
    {
        Debug.Log("Conflict Detected: ");

        GP_Snapshot snapshot = result.Snapshot;
        GP_Snapshot conflictSnapshot = result.ConflictingSnapshot;

        // Resolve between conflicts by selecting the newest of the conflicting snapshots.
        GP_Snapshot mResolvedSnapshot = snapshot;

        // The snapshot with the later modification time wins. On equal timestamps, the first
        // snapshot is kept.
        if (snapshot.meta.LastModifiedTimestamp < conflictSnapshot.meta.LastModifiedTimestamp)
        {
            mResolvedSnapshot = conflictSnapshot;
        }

        result.Resolve(mResolvedSnapshot);
    }

    private void ActionGameSaveResult(GP_SpanshotLoadResult result)
    {
        // One-shot handler: subscribed just before CreateNewSnapshot and removed here on its first
        // result.
        GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
        Debug.Log("ActionGameSaveResult: " + result.Message);
        if (result.IsSucceeded)
        {
            GoogleLoadData(result.Snapshot.stringData);
        }
        else
        {
            Debug.Log("Games Saved: Failed");
        }
        // Shows a dialog with the current status bar text on both success and failure.
        AndroidMessage.Create("Game Save Result", SA_StatusBar.text);
    }

    IEnumerator MakeScreenshotAndSaveGameData(string strSaveData)
    {
        // We should only ever be accessing persistent data from the main unity thread, carefull when writing async code.
        yield return new WaitForEndOfFrame();

        int width = 8, height = 8;

        Texture2D Screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Copies an 8×8 block from the screen's bottom-left corner as the snapshot image.
        Screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        Screenshot.Apply();


        long TotalPlayedTime = 0;
        string currentSaveName = m_SaveDataName;
        // Local time formatted as month/day/year and 24-hour time.
        string description = "SaveDate : " + DateTime.Now.ToString("MM/dd/yyyy H:mm:ss");

        GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
        GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(currentSaveName, description, Screenshot, strSaveData, TotalPlayedTime);
        // The texture is destroyed right after being handed to CreateNewSnapshot.
        Destroy(Screenshot);
    }

    public void OnShowLeaderBoard()
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.Instance.connect();
            // The leaderboard opens later, in ActionConnectionResultReceived, once the connection
            // succeeds.
            m_EventType = GPSEvent.eShowLeaderBoard;
        }
        else
        {
            GooglePlayManager.Instance.ShowLeaderBoardById(LEADERBOARD_ID);
        }
    }

    void Update()
    {
        if (!mydataloding && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayManager.Instance.LoadLeaderBoards();
            mydataloding = true;
        }
    }

    public void ReportAchievement(string code)
    {
    }

    void OnAchievementUpdated(GooglePlayResult result) {
    }

    public void UpdateScore(int score)
    {
        if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
        {
            // OnLeaderBoardsLoaded removes itself after one call, so each submission adds one
            // pending handler.
            GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
            // The score is submitted twice: once by leaderboard name and once by id.
            GooglePlayManager.Instance.SubmitScore(LEADERBOARD_NAME, score);
            GooglePlayManager.Instance.SubmitScoreById(LEADERBOARD_ID, score);
        }
    }

    void OnLeaderBoardsLoaded(GooglePlayResult result)
    {
        GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
    }
        
    void OnPlayerDisconnected()
    {
    }

    IEnumerator UpdateConnectScore(int _Score)
    {
        // Delays the submission by one second before sending it through UpdateScore.
        yield return new WaitForSeconds(1f);

        UpdateScore(_Score);
    }

    void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        if (result.IsSuccess)
        {
            if (m_EventType == GPSEvent.eShowLeaderBoard)
            {
                // Replays the queued request once and clears it, so later connections do not
                // reopen the board.
                GooglePlayManager.Instance.ShowLeaderBoardById(LEADERBOARD_ID);
                m_EventType = GPSEvent.eNone;
            }

            if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
            {
            }
        }
        else
        {
            // On failure, shows the plugin's result code in a popup and in the log.
            AN_PoupsProxy.showMessage("Cnnection failed", result.code.ToString());
            Debug.Log("Cnnection failed with code: " + result.code.ToString());
        }
    }

    void OnScoreSubmited(GP_LeaderboardResult result) {
        // Each submit result triggers a fresh leaderboard load.
        GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
        GooglePlayManager.Instance.LoadLeaderBoards();
    }

    void ActionScoreRequestReceived(GooglePlayResult obj) {
        SA_StatusBar.text = "Scores Load Finished";
        loadedLeaderBoard = GooglePlayManager.Instance.GetLeaderBoard(LEADERBOARD_ID);
        if (loadedLeaderBoard == null) {
            Debug.Log("No Leaderboard found");
            return;
        }

        // Reads all-time public scores for LEADERBOARD_ID and logs rank, player id and score for
        // each.
        List<GPScore> Scores = loadedLeaderBoard.GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.PUBLIC);
        foreach (GPScore s in Scores) {
            Debug.Log("OnScoreUpdated " +s.Rank + " " + s.PlayerId +" " + s.LongScore);
        }

    }

    void OnGiftResult(GooglePlayGiftRequestResult result) {
        AN_PoupsProxy.showMessage("Gfit Send Complete", "Gift Send Result: " + result.code.ToString());
    }

    void OnPendingGiftsDetected(List<GPGameRequest> gifts) {

        // Confirming the dialog opens the plugin's request-accept dialog in
        // OnPromtGiftDialogClose.
        AndroidDialog dialog =  AndroidDialog.Create("Pending Gifts Detected", "You got few gifts from your friends, do you whant to take a look?");
        dialog.ActionComplete += OnPromtGiftDialogClose;
    }

    void OnPromtGiftDialogClose(AndroidDialogResult res) {
        if(res == AndroidDialogResult.YES) {
            GooglePlayManager.Instance.ShowRequestsAccepDialog();
        }
    }

    void OnGameRequestAccepted(List<GPGameRequest> gifts) {
        foreach(GPGameRequest request in gifts) {
            AN_PoupsProxy.showMessage("Gfit Accepted", request.playload + " is excepted");
        }
    }

    void ActionOAuthTokenLoaded(string token) {
        m_AccountToken = token;
        // The stored account is the connected player's id, paired with the token just received.
        m_Account = GooglePlayManager.Instance.player.playerId;
        if (m_AccountLinkMode)
        {
            LobbyManager _Lobby = LobbyManager.Inst();
            if (_Lobby != null)
            {
                // Sends the PlayerPrefs "uacc" string, the player id and the token, with a final
                // argument of 0. Link mode is then cleared so only one token is forwarded.
                _Lobby.GoogleLogin(PlayerPrefs.GetString("uacc"), m_Account, m_AccountToken, 0);
            }
            m_AccountLinkMode = false;
        }
        
        OAuthData = true;
        Debug.Log(string.Format("ActionOAuthTokenLoaded {0}", m_Account));
    }

    void ActionAvailableDeviceAccountsLoaded(List<string> accounts) {


        // Builds one line per account from the manager's device list, not from the accounts
        // argument.
        string accList = "Device contains following google accounts:\n";
        foreach(string acc in GooglePlayManager.Instance.deviceGoogleAccountList) {
            accList += acc +  "\n";
        }

        AndroidDialog alert = AndroidDialog.Create("Accounts Loaded", accList, "Sign With Fitst one", "Do Nothing");
        alert.ActionComplete += SighDialogComplete;
    }

    void SighDialogComplete(AndroidDialogResult res) {
        if(res == AndroidDialogResult.YES) {
            // Confirming connects with the first account in the device list.
            GooglePlayConnection.Instance.connect(GooglePlayManager.Instance.deviceGoogleAccountList[0]);
        }
    }

    void OnAchievmnetsLoadedInfoListner(GooglePlayResult res) {
        // Looks up the achievement stored under INCREMENTAL_ACHIEVEMENT_ID each time the
        // achievement list loads.
        GPAchievement achievement = GooglePlayManager.Instance.GetAchievement(INCREMENTAL_ACHIEVEMENT_ID);
        if(achievement != null) {
        }
    }
}

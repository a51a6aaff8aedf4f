/*
 * Runs the title screen from the end of the asset update through account creation or login, and
 * ends by loading the tutorial or lobby scene. Awake reads PlayerPrefs ("uacc", "ggs", "fls") to
 * decide whether this device is new, and MoveSceneLogin then branches to a Google or Facebook
 * coroutine, to OnLogin, or, for a new device, to NationCheck followed by OnJoin. Every server
 * request is sent as a "Type=<int>&Data=<json>" body to GD.WEB_SERVER_LOGIN and subscribes
 * WebResultEvent, which removes itself and dispatches on the JSON "type" field. The fields
 * m_Account, m_JoinMode (0 by default, 1 for Facebook, 2 for Google) and m_JoinAccount carry state
 * between these requests and their responses. An account-data response fills the GD globals, pads
 * inventories and grants default equipment before the next scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebServer;

using System.Text;
using System.IO;
using System.IO.Compression;

using CNetworkTCP;
using SA.Common.Pattern;
using SA.Common.Models;


/// <summary>
/// Works as a scene singleton: Awake stores the instance, and the coroutines reach it through
/// Instance().
/// </summary>
public class LoginManager : MonoBehaviour {

	public static LoginManager m_Instance = null;       // 자신 객체에 대한 참조

	/// <summary>
	/// Returns null until Awake has run, so callers such as NationCheck depend on this object
	/// already being awake.
	/// </summary>
	public static LoginManager Instance()
	{
		return m_Instance;
	}


	/** 상태 라벨**/
	public GameObject m_TableError;
	public UILabel m_StateMessage;
	
	/** 계약 약관 **/
	public UITextList m_AgreementInfo;
	public UITextList m_Agreementindividual;
	public GameObject m_TitleSound;

	/**  업데이트 페이지 **/
	public GameObject m_UpdatePage;
	public UILabel m_UpdateStateLabel;

	/** 로그인 페이지 **/
	public GameObject m_LoginPage;
	public GameObject uiLoading;
	public GameObject m_NewAccount;
	public GameObject m_LoginUser;
	public UILabel m_LoginMessage;
	
	/** 로딩바 **/
	public GameObject m_LodingSfx;
	public UISlider m_LodingSlider;
	/// <summary>
	/// The account MID sent as AccountMID with every request. It is loaded from "uacc", minted as
	/// device id plus ticks when empty, and replaced by the server's MID in the account-data branch
	/// when a social flag is set.
	/// </summary>
	private string m_Account = string.Empty;

	/** 경로 재확인**/
	public GameObject m_ReLoadPath;

	/** 관리자페이지 **/
	public GameObject m_AdminPage;

	/** 버젼 **/
	public UILabel m_Verion;

	/** 로그인 버튼 **/
	public GameObject m_LoginButton;

	/** 팝업 계약 **/
	public GameObject m_PopUpAgreement;
	public GameObject m_PopUpAgreementGameInfoCheck;
	public GameObject m_PopUpAgreementIndividualCheck;

	/// <summary>
	/// True only when there is no saved "uacc" and neither "ggs" nor "fls" is set. MoveSceneLogin
	/// uses it to choose between the nation check and the login paths.
	/// </summary>
	bool m_newAccount = false;

	/// <summary>
	/// A one-shot flag that NationCheck sets for the "kr" nation. Update consumes it on the next
	/// frame by filling both agreement lists, then clears it so the text is loaded only once.
	/// </summary>
	bool m_addMessage = false;


	/** 네트워크 에러 **/
	public GameObject m_NetworkError;
	public UILabel m_NetworkErrorLabel;

	/** 업데이트 스토어 **/
	public GameObject m_UpdateStroe;

    // 조인모드
    private int m_JoinMode = 0;
    /// <summary>
	/// 페이스북 조인 확인
	/// </summary>
	public GameObject m_PopupJoinSelect;   
	public UILabel m_PopupName;
	public UILabel m_PopupTrophy;

	/// <summary>
	/// Set by SelectJoinCheck and read by LoadAccount, so LoadAccount needs a prior Facebook or
	/// Google login result.
	/// </summary>
	WebServer.Web_LoginResult m_webAccountdata;

	public string gogoledata = string.Empty;


	void GoAdmin()
	{
		Application.LoadLevel("AdminScene");
	}
	
	
    // Awake는 참조 될 때 변수 초기화 (Instantiate되는 시점)
    void Awake() 
    {
		UAdbrix.Inst().Init();

		m_AdminPage.SetActive(false);
		m_ReLoadPath.SetActive(false);


		// Assigned here, before the manager Init calls below, so that anything they start can
		// already reach Instance().
		m_Instance = this;
		

		// These fallbacks look objects up by name when the inspector fields are empty. The label
		// lookup needs an active object named "UpdateStateLabel" that has a UILabel, because
		// GameObject.Find returns null otherwise.
		if(m_UpdatePage == null)
			m_UpdatePage = GameObject.Find("UpdateScene");

		if(m_LoginPage == null)
			m_LoginPage = GameObject.Find("LoginScene");


		if(m_UpdateStateLabel == null)
			m_UpdateStateLabel = GameObject.Find("UpdateStateLabel").GetComponent<UILabel>();

		// The update page shows first; the login page stays hidden until MoveSceneLogin.
		m_UpdatePage.SetActive(true);
		m_LoginPage.SetActive(false);

		m_Verion.text = string.Format("V.{0} {1}", GD.STORE_VERSION,AssetUpdate.m_Currentseek);

		m_Account= PlayerPrefs.GetString("uacc");

		m_NewAccount.SetActive(false);



		// A saved "uacc" means a returning account, and so does a social flag without one. Only
		// when both are absent is a fresh MID minted, by plain concatenation: device id "A1" and
		// ticks 638000000000000000 give "A1638000000000000000".
		if(m_Account.Equals(string.Empty))
		{
			if(PlayerPrefs.GetInt("ggs") == 0 && PlayerPrefs.GetInt("fls") == 0)
			{
				m_Account = string.Format("{0}{1}",SystemInfo.deviceUniqueIdentifier, System.DateTime.Now.Ticks.ToString());
				
				m_LoginUser.SetActive(false);
				
				m_newAccount = true;
			}
			else
			{
				m_LoginUser.SetActive(true);
				m_newAccount = false;
			}
		}
		else
		{
			
			m_LoginUser.SetActive(true);
			m_newAccount = false;
		}


		SetStateMessage(Localization.Get("l_login_step1"));

		m_TableError.SetActive(false);

		GPSManager.Instance().Init();

		FaceBookManager.Instance().Init();
    }
    
	public void SetStateMessage(string msg)
	{
		m_StateMessage.text = msg;
	}

	/// <summary>
	/// Toggles the game-info check. The agreement popup closes only once both checks are active,
	/// and unchecking one afterwards does not reopen it.
	/// </summary>
	public void GameInfoCheck()
	{
		m_PopUpAgreementGameInfoCheck.SetActive(!m_PopUpAgreementGameInfoCheck.active);

		if(m_PopUpAgreementGameInfoCheck.active && m_PopUpAgreementIndividualCheck.active)
			m_PopUpAgreement.SetActive(false);
	}
	
	public void GameIndividualCheck()
	{
		m_PopUpAgreementIndividualCheck.SetActive(!m_PopUpAgreementIndividualCheck.active);
		
		if(m_PopUpAgreementGameInfoCheck.active && m_PopUpAgreementIndividualCheck.active)
			m_PopUpAgreement.SetActive(false);
	}

	/// <summary>
	/// Values of 1.0 or more hide the effect and lower values show it, while the slider takes the
	/// value either way. The login steps use 0.05 to 0.25, and StartLoad drives the bar from 0.5 up
	/// to 0.95.
	/// </summary>
	public void LodingBar(float value)
	{
		if(value >= 1.0f)
		{
			if(m_LodingSfx.active)
				m_LodingSfx.SetActive(false);
		}
		else
		{
			if(!m_LodingSfx.active)
				m_LodingSfx.SetActive(true);
		}
		
		m_LodingSlider.value = value;
	}

	void Start()
	{
        STRUCT_AISTATE a = new STRUCT_AISTATE();		//#UNUSED_VARIABLE, 사용하지 않는 변수
		FN.NewStruct(ref a);						//#UNUSED_VARIABLE, 사용하지 않는 변수


		m_LoginButton.SetActive(true);

		// GetInt returns 0 for a missing key, so sound is on by default; any nonzero stored value
		// mutes NGUI and hides the title sound object.
		if(PlayerPrefs.GetInt("op_soundsfx") == 0)
		{
			NGUITools.soundVolume = 1.0f;
			GD.OPTION_SOUND = true;
			m_TitleSound.SetActive(true);
		}
		else
		{
			NGUITools.soundVolume = 0.0f;
			GD.OPTION_SOUND = false;
			m_TitleSound.SetActive(false);
		}

		LocalpushManager.Inst().Init();
	}
	void Update() 
	{
		
		
		if(m_addMessage)
		{
			// Each TextAsset is split with StringReader.ReadLine, so every line of the resource
			// becomes one entry in the list.
			m_AgreementInfo.Clear();
			
			TextAsset asset2 = Resources.Load("game_galletec") as TextAsset;
			System.IO.StringReader reader = new System.IO.StringReader(asset2.text);
			
			string temp = reader.ReadLine();
			while(temp != null)
			{
				m_AgreementInfo.Add(temp);
				temp = reader.ReadLine();
			}

			m_Agreementindividual.Clear();
			asset2 = Resources.Load("individual_galletec") as TextAsset;
			reader = new System.IO.StringReader(asset2.text);
			
			temp = reader.ReadLine();
			while(temp != null)
			{
				m_Agreementindividual.Add(temp);
				temp = reader.ReadLine();
			}

			m_addMessage = false;
		}

    }

	
	/// <summary>
	/// Called from WebError as well, so any transport error on a login request ends up here.
	/// </summary>
	public void ShowNotice()
	{
		m_UpdatePage.SetActive(false);

		StartCoroutine(GetNotice(GD.WEB_NOTICE_URL));
	}

	public void UpdateState(string _msg)
	{
		m_UpdateStateLabel.text = _msg;
	}

	public void NetError(int code)
	{
		m_NetworkError.SetActive(true);

		m_NetworkErrorLabel.text = string.Format("Error Code {0}",code);

	}

	public void MessageError(string message)
	{
		m_NetworkError.SetActive(true);
		
		m_NetworkErrorLabel.text = message;
	}

	public void StoreUpdate()
	{
		m_UpdatePage.SetActive(false);

		m_UpdateStroe.SetActive(true);
	}

	/// <summary>
	/// Asks the server for the login nation and waits up to 20 seconds with its own frame timer. A
	/// timeout, a WWW error or a non-JSON body shows error_net_web1, and a response of any other
	/// type is ignored without a message. On a match it stores GD.LoginNation; "kr" opens the
	/// agreement popup and queues its text, and in every matched case the new-account button is
	/// shown.
	/// </summary>
	public IEnumerator NationCheck() {
		Web_REQ req = new Web_REQ();
		req.type = (int)_WebProtocol._Web_ReqCheckNation;
		
		string json = JsonConvert.SerializeObject(req);
		// The body is not a JSON document but a form-style pair, for example "Type=5&Data="
		// followed by the serialized request. This is the same layout that every other request in
		// this class uses.
		string postdata = "Type=" + req.type + "&Data="+ json;
		byte[] data = Encoding.UTF8.GetBytes(postdata.ToCharArray());
		
		UnityEngine.WWW www = new UnityEngine.WWW(GD.WEB_SERVER_LOGIN , data);
		float timer = 0f;
		bool failed = false;
		float timeOut = 20.0f;
		
		// Yields once per frame and adds Time.deltaTime, so the 20 second limit follows game time,
		// which stops when Time.timeScale is 0.
		while(!www.isDone)
		{
			if(timer > timeOut)
			{
				failed = true;
				break;
			}
			
			timer += Time.deltaTime	;
			yield return null;
		}
		
		if(failed || !string.IsNullOrEmpty(www.error))
		{
			LoginManager.Instance ().ErrorMsg(Localization.Get("error_net_web1"));
			yield break;
		}


		JObject msg_type = WebEventManager.IsJson(www.text);
		if(msg_type == null)
		{
			LoginManager.Instance ().ErrorMsg(Localization.Get("error_net_web1"));
			yield break;
		}



		_WebProtocol type = (_WebProtocol)(int)msg_type["type"];
		
		if(type == _WebProtocol._Web_ResCheckNation)
		{
			Web_ResCheckNation ras = JsonConvert.DeserializeObject<Web_ResCheckNation> (www.text);

			GD.LoginNation = ras.nation;

			if(GD.LoginNation.Equals("kr"))
			{
				m_PopUpAgreement.SetActive(true);
				m_addMessage = true;
			}
			else
			{
				m_PopUpAgreement.SetActive(false);
			}

			m_NewAccount.SetActive(true);
		}
	}

	/// <summary>
	/// Resets the stored asset version and reloads UpdateScene so the assets are downloaded again.
	/// </summary>
	public void RePath()
	{
		AssetUpdate.Instance().ResetVersion();

		Application.LoadLevel("UpdateScene");

		m_TableError.SetActive(false);
	}

	public void MoveSceneLogin()
	{
		// DataManager.Inst() serves only as a probe here. Any exception it throws means the tables
		// did not load, so the table error panel is shown and login stops.
		try
		{
			DataManager m_DataMgr = DataManager.Inst();
		}
		catch
		{
			m_TableError.SetActive(true);
			return;
		}


		SetStateMessage(string.Empty);

		m_UpdatePage.SetActive(false);

		m_Verion.text = string.Format("V.{0} {1}", GD.STORE_VERSION,AssetUpdate.m_Currentseek);
		
		if(!m_newAccount)
		{
			// Google is checked before Facebook, so a device with both flags set logs in through
			// Google.
			if(PlayerPrefs.GetInt("ggs") == 1)
			{
                StartCoroutine(GoogleLoginEvent(0));
				SetStateMessage(Localization.Get("l_login_step7"));
			}
			else if(PlayerPrefs.GetInt("fls") == 1)
			{
				StartCoroutine(FaceBookLoginEvent(0));
				SetStateMessage(Localization.Get("l_login_step7"));
			}
			else
			{
				SetStateMessage(Localization.Get("l_login_step7"));
				m_LoginPage.SetActive(true);
				OnLogin();

			}
		}
		else
		{
			// A new device must pass the nation check, which reveals the join button, before
			// OnJoin can run.
			m_LoginPage.SetActive(true);
			Debug.Log("NationCheck");
			StartCoroutine(NationCheck());
		}
	}

    /// <summary>
    /// The login argument is 0 for automatic re-login (from MoveSceneLogin and MoveSceneRoby) and 1
    /// when the user presses the Google button.
    /// </summary>
    public IEnumerator GoogleLoginEvent(int login)
    {
        float wattime = 0.0f;

        LodingBar(0.05f);

        yield return true;
        yield return new WaitForSeconds(0.1f);


        bool reconnect = false;
        // Waits with no limit for a connection, but after 20 seconds it calls Connect once and
        // restarts the timer.
        while (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            wattime += Time.deltaTime;
            if (wattime > 20.0f && reconnect == false)
            {
                GPSManager.Instance().Connect();
                reconnect = true;
                SetStateMessage("ReConnect..");
                wattime = 0.0f;
            }
            yield return true;
        }

        wattime = 0.0f;
        bool relogin = false;
        // Waits for both the account and the token; after 30 seconds it calls FN.Rejoin and ends
        // the coroutine without sending anything.
        while (GPSManager.m_AccountToken.Equals(string.Empty) || GPSManager.m_Account.Equals(string.Empty))
        {

            wattime += Time.deltaTime;
            if (wattime > 30.0f && relogin == false)
            {
                FN.Rejoin();
                yield break;
            }

            yield return true;
        }

        LodingBar(0.1f);



        // Mints a MID with the same device-id-plus-ticks scheme as Awake when none is known yet.
        if (m_Account.Equals(string.Empty))
        {
            m_Account = string.Format("{0}{1}", SystemInfo.deviceUniqueIdentifier, System.DateTime.Now.Ticks.ToString());
        }

        Web_LoginGoogle req = new Web_LoginGoogle();
        req.type = (int)_WebProtocol._Web_LoginGoogle;
        req.AccountName = GPSManager.m_Account;
        req.GoogleAccToken = GPSManager.m_AccountToken;
        req.AccountMID = m_Account;
        req.Login = login;


        string json = JsonConvert.SerializeObject(req);
        string postdata = "Type=" + req.type + "&Data=" + json;
        uiLoading.SetActive(true);
        WebEventManager.WebResultEvent += WebResultEvent;
        WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN, postdata, true, 30f);

        Debug.Log("GoogleLoginEvent");

        // Set only after the request has been posted; WebResultEvent later reads it to choose the
        // follow-up request.
        m_JoinMode = 2;
    }

	/// <summary>
	/// With login == 1 it starts an explicit Facebook login if none is active. It then waits, with
	/// no time limit, for the logged-in state and for both the account ID and the access token
	/// before posting.
	/// </summary>
	public IEnumerator FaceBookLoginEvent(int login)
	{
        FaceBookManager.Instance().Init();

        yield return true;

		LodingBar(0.05f);

		yield return new WaitForSeconds(0.1f);

		if(login == 1)
		{
			if(!SPFacebook.Instance.IsLoggedIn)
            {
                FaceBookManager.Instance().Login(true);
            }
				
		}
		
		LodingBar(0.1f);

        yield return true;
        yield return new WaitForSeconds(0.1f);

        while (!SPFacebook.Instance.IsLoggedIn)
		{	

			yield return true;
		}

		while(FaceBookManager.m_AccountID.Equals(string.Empty) || FaceBookManager.m_AccessToken.Equals(string.Empty))
		{
			
			yield return true;
		}
		
		LodingBar(0.1f);

        m_JoinMode = 1;

        if (m_Account.Equals(string.Empty))
		{
			m_Account = string.Format("{0}{1}", SystemInfo.deviceUniqueIdentifier,System.DateTime.Now.Ticks.ToString());
		}

		
		Web_LoginFacebook req = new Web_LoginFacebook();
		req.type = (int)_WebProtocol._Web_LoginFacebook;
		req.AccountMID = m_Account;
		req.FacebookAccToken = FaceBookManager.m_AccessToken;
		// The APP token field receives the account ID. This matches the other Facebook requests,
		// which pass FaceBookManager.m_AccountID as apptoken.
		req.FacebookAPPToken = FaceBookManager.m_AccountID;
		req.Login = login;

		
		string json = JsonConvert.SerializeObject(req);
		string postdata = "Type=" + req.type + "&Data="+ json;
		uiLoading.SetActive(true);
		WebEventManager.WebResultEvent += WebResultEvent;
		WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN,postdata,true,30f);
	}

	
	/// <summary>
	/// Repeats MoveSceneLogin's provider choice without the UI changes, then hands uiLoading to
	/// WebEventManager.m_WebRequest and hides it.
	/// </summary>
	void MoveSceneRoby()
	{
        if (PlayerPrefs.GetInt("ggs") == 1)
        {
            StartCoroutine(GoogleLoginEvent(0));
        }
        else if (PlayerPrefs.GetInt("fls") == 1)
        {
            
            StartCoroutine(FaceBookLoginEvent(0));
        }
		else
		{

			OnLogin();
		}

		WebEventManager.m_WebRequest = uiLoading;
		uiLoading.SetActive(false);
	}

    /// <summary>
    /// Handler for the Google button. It connects if needed, sets join mode 2 and runs the
    /// coroutine with login = 1.
    /// </summary>
    public void GoogleLogin()
    {
        GPSManager.Instance().Init();

        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            GPSManager.Instance().Login(true);
        }

        m_JoinMode = 2;
        StartCoroutine(GoogleLoginEvent(1));
        m_NewAccount.SetActive(false);
    }

    /// <summary>
    /// Sends a Google login for an explicit MID. LoginType is 0 right after a new account is
    /// created and 1 from JoinAccount and LoadAccount.
    /// </summary>
    public void GoogleLogin(string account, string googleaccount, string token,int logintype)
	{
		Web_GoogleLogin req = new Web_GoogleLogin();
		req.type = (int)_WebProtocol._Web_GoogleLogin;
		req.AccountName = googleaccount;
		req.GoogleAccToken = token;
		req.AccountMID = account;
		req.LoginType = logintype;
		
		string json = JsonConvert.SerializeObject(req);
		string postdata = "Type=" + req.type + "&Data="+ json;
		uiLoading.SetActive(true);
		WebEventManager.WebResultEvent += WebResultEvent;
		WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN,postdata,true,30f);
	}
	
	/// <summary>
	/// The Facebook counterpart of the Google overload above, with the same body layout and the
	/// same 30 second timeout.
	/// </summary>
	public void Web_FacebookLogin(string account, string apptoken, string AccToken,int LoginType)
	{
		Web_FacebookLogin req = new Web_FacebookLogin();
		req.type = (int)_WebProtocol._Web_FacebookLogin;
		req.FacebookAPPToken = apptoken;
		req.FacebookAccToken = AccToken;
		req.AccountMID = account;
		req.LoginType = LoginType;
		
		string json = JsonConvert.SerializeObject(req);
		string postdata = "Type=" + req.type + "&Data="+ json;
		uiLoading.SetActive(true);
		WebEventManager.WebResultEvent += WebResultEvent;
		WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN,postdata,true,30f);
	}

	public void FaceBookLogin()
	{
		StartCoroutine(FaceBookLoginEvent(1));
        
        m_JoinMode = 1;

		m_NewAccount.SetActive(false);
	}
	

	
	
	
	public void FaceBookLogOut()
	{
		FaceBookManager.Instance().LogOut();
		PlayerPrefs.SetInt("fls", 0);
	}
	
	/// <summary>
	/// Clears "ggs" only when a connection exists to disconnect.
	/// </summary>
	public void GoogleLogOut()
	{
        if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.Instance.disconnect();
            PlayerPrefs.SetInt("ggs", 0);
        }
    }
	
	/// <summary>
	/// Keeps this device's MID and resends the social login with LoginType 1. The other provider is
	/// logged out so that only one social flag stays set.
	/// </summary>
	public void JoinAccount()
	{
		if(m_JoinMode == 1)
		{
            Web_FacebookLogin(m_Account, FaceBookManager.m_AccountID, FaceBookManager.m_AccessToken, 1);
			GoogleLogOut();
		}
		else if(m_JoinMode == 2)
		{
			FaceBookLogOut();
			GoogleLogin(m_Account, GPSManager.m_Account, GPSManager.m_AccountToken, 1);
		}

		m_PopupJoinSelect.SetActive(false);
	}

	/// <summary>
	/// Shows the server's account (nickname and trophies) so the user can choose it. With the "n0"
	/// format, a trophy count of 12345 appears with a group separator, for example "12,345".
	/// </summary>
	public void SelectJoinCheck(WebServer.Web_LoginResult rs)
	{
		m_webAccountdata = rs;
		m_PopupJoinSelect.SetActive(true);

		CAccountData data = JsonConvert.DeserializeObject<CAccountData> (rs.AccountData);

		m_PopupName.text = rs.AccountNickName;
		m_PopupTrophy.text = data.Trophy.ToString("n0");
	}

	/// <summary>
	/// Adopts the server's existing MID instead of the local one and saves it as "uacc". For Google
	/// it also records the MID in GPSManager's join fields. Tutorials 1 to 10 are marked done so
	/// the loaded account skips them.
	/// </summary>
	public void LoadAccount()
	{
		if(m_JoinMode == 1)
		{
			Web_FacebookLogin(m_webAccountdata.AccountMID,
			                  FaceBookManager.m_AccountID,
			                  FaceBookManager.m_AccessToken,
			                  1);
			
			GoogleLogOut();

			Debug.Log("m_AccountID" + FaceBookManager.m_AccountID);
		}
		else if(m_JoinMode == 2)
		{
			
			GoogleLogin(m_webAccountdata.AccountMID,
			            GPSManager.m_Account,
			            GPSManager.m_AccountToken,
			            1);

			GPSManager.m_JosinAccount = m_webAccountdata.AccountMID;

			GPSManager.m_JosinAccountMode = true;
			
			
			FaceBookLogOut();
		}

		m_PopupJoinSelect.SetActive(false);

		PlayerPrefs.SetString("uacc",m_webAccountdata.AccountMID);

		PlayerPrefs.SetInt("tutorial_1", 1);
		PlayerPrefs.SetInt("tutorial_2", 1);
		PlayerPrefs.SetInt("tutorial_3", 1);
		PlayerPrefs.SetInt("tutorial_4", 1);
		PlayerPrefs.SetInt("tutorial_5", 1);
		PlayerPrefs.SetInt("tutorial_6", 1);
		PlayerPrefs.SetInt("tutorial_7", 1);
		PlayerPrefs.SetInt("tutorial_8", 1);
		PlayerPrefs.SetInt("tutorial_9", 1);
		PlayerPrefs.SetInt("tutorial_10", 1);
	}
	
	
	
	/// <summary>
	/// Wipes all prefs, runs the language check again, zeroes the tutorial flags and calls OnJoin.
	/// OnJoin deletes the prefs once more unless GD.Account is already set; the missing keys still
	/// read as 0.
	/// </summary>
	void DataReset()
	{
		PlayerPrefs.DeleteAll();
		
		
		FN.CheckLanguage();
		
		PlayerPrefs.SetInt("tutorial_1", 0);
		PlayerPrefs.SetInt("tutorial_2", 0);
		PlayerPrefs.SetInt("tutorial_3", 0);
		PlayerPrefs.SetInt("tutorial_4", 0);
		PlayerPrefs.SetInt("tutorial_5", 0);
		PlayerPrefs.SetInt("tutorial_6", 0);
		PlayerPrefs.SetInt("tutorial_7", 0);
		PlayerPrefs.SetInt("tutorial_8", 0);
		PlayerPrefs.SetInt("tutorial_9", 0);
		PlayerPrefs.SetInt("tutorial_10", 0);
		
		OnJoin();
	}
	
	/// <summary>
	/// FileMode.Create truncates currentseek.cnt and writes the single character "0"; ASCII byte
	/// length equals msg.Length for digits. UpdateScene is then reloaded so it starts from that
	/// value.
	/// </summary>
	void ReLoadPath()
	{
		int value = 0;
		string m_FilePath = FN.DataPath + "/currentseek.cnt";
		FileStream fs = new FileStream(m_FilePath, FileMode.Create, FileAccess.Write);
		fs.Seek(0, SeekOrigin.Begin);
		string msg = value.ToString();
		fs.Write(System.Text.Encoding.ASCII.GetBytes(msg), 0, msg.Length);
		
		fs.Flush();
		fs.Close();
		fs.Dispose();
		fs = null;
		
		Application.LoadLevel("UpdateScene");
	}

    /// <summary>
    /// Returns early once GD.Account has been set by a new-account response, so a second join
    /// request cannot be sent.
    /// </summary>
    public void OnJoin()
    {

        if(GD.Account != null)
        {
            return;
        }

        m_LoginButton.SetActive(false);
		m_NewAccount.SetActive(false);

		// Deletes every pref, including "uacc", "ggs" and "fls", before the request; m_Account
		// stays in memory and is saved again when the join succeeds.
		PlayerPrefs.DeleteAll();
		SetStateMessage(Localization.Get("l_login_step5"));

		FN.CheckLanguage();

		Debug.Log("OnJoin");
		UAdbrix.UserSession("try_join");

		Web_ReqNewAccount req = new Web_ReqNewAccount();
		req.type = (int)_WebProtocol._Web_ReqNewAccount;
		req.version = 1;
		req.clientversion = 0;
		req.Name = string.Empty;
		req.AccountMID = m_Account;

		string json = JsonConvert.SerializeObject(req);

		string postdata = "Type=" + req.type + "&Data="+ json;
		uiLoading.SetActive(true);
		WebEventManager.WebResultEvent += WebResultEvent;
		WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN,postdata, true,FN.WEB_LOGIN_TIME);
		LodingBar(0.15f);
	}
	
	
	
	/// <summary>
	/// Logs in with the current m_Account and is the path used when no social flag is set.
	/// </summary>
	public void OnLogin()
	{
        m_LoginButton.SetActive(false);

		UAdbrix.UserSession("try_login");
		Debug.Log("OnLogin");
		m_LoginMessage.text = "OnLogin";

		Web_ReqLoginAccount req = new Web_ReqLoginAccount();
		req.type = (int)_WebProtocol._Web_ReqLoginAccount;
		req.version = 1;
		req.clientversion = 0;
		req.AccountMID = m_Account;
		
		string json = JsonConvert.SerializeObject(req);
		
		string postdata = "Type=" + req.type + "&Data="+ json;
		uiLoading.SetActive(true);
		WebEventManager.WebResultEvent += WebResultEvent;
		WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN,postdata, true,FN.WEB_LOGIN_TIME);
		LodingBar(0.25f);
	}
	
	void MoveScene(string scene)
	{
		StartCoroutine(StartLoad(scene));
	}
	
	private bool IsDone = false;
	AsyncOperation async_operation;
	/// <summary>
	/// Maps load progress from 0 to 0.9 onto the bar range 0.5 to 0.95; for example, progress 0.4
	/// gives 0.5 + 0.2 = 0.7. IsDone is never reset, so only the first call drives the bar, while
	/// later calls still start a load.
	/// </summary>
	public IEnumerator StartLoad(string strSceneName)
	{
        async_operation = Application.LoadLevelAsync(strSceneName);
		
		if(!IsDone)
		{	
			
			IsDone = true;
			
			// Unity reports 0.9 once loading is done and only activation remains, so the loop
			// would never end if it waited for 1.0.
			while( async_operation.progress < 0.9f )
			{				
				float fvalue = 0.5f + ( async_operation.progress * 0.5f );
				
				LodingBar(fvalue);
				yield return true;
			}
		}

	}

	
	/// <summary>
	/// Polls for up to 15 seconds and stops early on an error. Only a completed download with no
	/// error is loaded as localization CSV and opens the notice UI; a timeout shows nothing.
	/// </summary>
	IEnumerator GetNotice (string url) {
		float WWWUpdateTimeOut = 0.0f;
		
		WWW www = new WWW(url);
		
		FN.Log("GetSystemTable : " + url);
		
		while (!www.isDone && string.IsNullOrEmpty(www.error) && WWWUpdateTimeOut < 15.0f)
		{
			WWWUpdateTimeOut += Time.deltaTime;
			
			yield return 0;
		}
		
		if(www.error != null)
		{
			FN.Log ("www.error! " + www.error);
		}
		
		
		if (www.isDone && string.IsNullOrEmpty(www.error)) 
		{
			Localization.LoadCSV(www.bytes, true);
			m_NoticeUI.SetActive(true);
		}
	}
	public void GameClose()
	{
		Application.Quit ();
	}
	public GameObject m_NoticeUI;
	public void ErrorMsg(string msg)
	{
		m_NetworkError.SetActive(true);
		
		m_NetworkErrorLabel.text = msg;
	}
	
	/// <summary>
	/// Ignores the error text and always shows the notice.
	/// </summary>
	void WebError(string error)
	{
		ShowNotice ();
	}





	public void MarketUpdate()
	{
		Application.OpenURL(GD.STORE_URL);
	}


	/// <summary>
	/// True only after this session created a new account. Together with "tutorial_1" == 0, it
	/// sends the player to TutorialScene.
	/// </summary>
	private bool m_JoinAccount = false;
	public void WebResultEvent(string result, string _error)
	{
		m_LoginMessage.text = result;
		// Unsubscribes first, so each request that added the handler gets exactly one callback.
		WebEventManager.WebResultEvent -= WebResultEvent;
		uiLoading.SetActive(false);
        

        if (!_error.Equals(""))
        {
            WebError(_error);
            return;
        }

        // A body that is not JSON is dropped with no message, and uiLoading has already been
        // hidden.
        JObject jsonObject = WebEventManager.IsJson(result);
		if(jsonObject == null)
			return;
		
		_WebProtocol _protocol   = (_WebProtocol)(int)jsonObject["type"];

        // A new account is followed at once by a login through the same provider with LoginType 0,
        // or through OnLogin when join mode is 0.
        if (_protocol == _WebProtocol._Web_ResNewAccount)
		{
            Web_ResNewAccount rs = JsonConvert.DeserializeObject<Web_ResNewAccount>(result);

			if(rs == null)
				return;
			
			m_JoinAccount = true;

			Debug.Log("_Web_ResNewAc                count");
			GD.Account = rs;

			// 가입이 될 때 계정아이디가 설정 된다. m_Account -> rs.AccountMID
			PlayerPrefs.SetString("uacc",m_Account);

			UAdbrix.UserSession("join_complete");


			if(m_JoinMode == 1)
			{
				Web_FacebookLogin(m_Account,
				                  FaceBookManager.m_AccountID,
				                  FaceBookManager.m_AccessToken,
				                  0);
			}
			else if(m_JoinMode == 2)
			{
				GoogleLogin(m_Account,
				            GPSManager.m_Account,
				            GPSManager.m_AccountToken,
				            0);
			}
			else
				OnLogin();

			SetStateMessage(Localization.Get("l_login_step6"));
			LodingBar(0.25f);
		}
		else if(_protocol == _WebProtocol._Web_FacebookLoginResult)
		{
            // Facebook and Google login results do not log in directly; they open the selection
            // popup that leads to JoinAccount or LoadAccount.
            Web_LoginResult rs = JsonConvert.DeserializeObject<Web_LoginResult>(result);

            SelectJoinCheck(rs);
			m_JoinAccount = false;

			
		}
		else if(_protocol == _WebProtocol._Web_GoogleLoginResult)
		{
            Web_LoginResult rs = JsonConvert.DeserializeObject<Web_LoginResult>(result);

            SelectJoinCheck(rs);
			m_JoinAccount = false;
		}
		else if(_protocol == _WebProtocol._Web_Error)
		{
            Web_Error rs = JsonConvert.DeserializeObject<Web_Error>(result);

            if (rs == null)
				return;

			
			// 강제 종료 메시지
			if(rs.Error == 3)
			{
				MessageError(Localization.Get("update_loginError1"));
				SetStateMessage(Localization.Get("l_login_step9"));
			}
			else if(rs.Error == 1011)
			{
				ErrorMsg(Localization.Get("error_msg_face_1"));
                if (SPFacebook.Instance.IsLoggedIn)
				{
					FaceBookManager.Instance().LogOut();
					PlayerPrefs.SetInt("fls", 0);
				}
			}
			else if(rs.Error == 1012)
			{
				ErrorMsg(Localization.Get("error_msg_face_2"));
                if (SPFacebook.Instance.IsLoggedIn)
				{
					FaceBookManager.Instance().LogOut();
					PlayerPrefs.SetInt("fls", 0);
				}
			}
			else if(rs.Error == 1013)
			{
				ErrorMsg(Localization.Get("error_msg_face_3"));
                if (SPFacebook.Instance.IsLoggedIn)
				{
					FaceBookManager.Instance().LogOut();
					PlayerPrefs.SetInt("fls", 0);
				}
			}
			else if(rs.Error == 1014)
			{
				ErrorMsg(Localization.Get("error_msg_face_4"));
                if (SPFacebook.Instance.IsLoggedIn)
				{
					FaceBookManager.Instance().LogOut();
					PlayerPrefs.SetInt("fls", 0);
				}
			}
            else if(rs.Error == 1007)
            {
                ErrorMsg(Localization.Get("error_msg_google_1"));
                if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
                {
                    GooglePlayConnection.Instance.disconnect();
                }
                PlayerPrefs.SetInt("ggs", 0);
            }
            else if(rs.Error == 1008)
            {
                ErrorMsg(Localization.Get("error_msg_google_2"));
                if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
                {
                    GooglePlayConnection.Instance.disconnect();
                }
                PlayerPrefs.SetInt("ggs", 0);
            }
            else if(rs.Error == 1009)
            {
                ErrorMsg(Localization.Get("error_msg_google_3"));
                if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
                {
                    GooglePlayConnection.Instance.disconnect();
                }
                PlayerPrefs.SetInt("ggs", 0);
            }
            else if(rs.Error == 1010)
            {
                ErrorMsg(Localization.Get("error_msg_google_4"));
                if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
                {
                    GooglePlayConnection.Instance.disconnect();
                }
                PlayerPrefs.SetInt("ggs", 0);
            }
            else
			{
				ErrorMsg(string.Format(Localization.Get("error_msg_data"), rs.Error));
			}
		}
		else if(_protocol == _WebProtocol._Web_ResAccountData)
		{
            Web_ResAccountData rs = JsonConvert.DeserializeObject<Web_ResAccountData>(result);

            if (rs == null)
				return;


			// An AccountUID of 0 is treated as a failed lookup and reported as network error 1.
			if(rs.AccountUID == 0)
			{
				NetError(1);
				return;
			}



			// Zero-pads the UID to ten digits; UID 42 becomes "U0000000042".
			string str_account = string.Format("U{0:0000000000}", rs.AccountUID);

			// 계정상태 ( 0 정상 / 그밖에 제제)
			if(rs.AccountState != 0)
			{
				MessageError(string.Format("계정:{0}\n현재 사용이 불가능한 상태 입니다.",str_account));
				return;
			}

			// 계정 아이디가 이전과 다르다? 계정 아이디 갱신 또는 복구
			if(!rs.AccountMID.Equals(m_Account))
			{
				// Only a social login adopts the server's MID; a login without a social flag keeps
				// the local one.
				if(PlayerPrefs.GetInt("ggs") != 0 || PlayerPrefs.GetInt("fls") != 0)
				{
					m_Account = rs.AccountMID;
					PlayerPrefs.SetString("uacc",m_Account);
				}
			}
			
			
			SetStateMessage(Localization.Get("l_login_step8"));
			GD.GAMEPLAY_COUNT = 0;
			UAdbrix.UserSession("login_complete");
            
            Debug.Log("_Web_ResAccountData");
            
            // Stores the server clock minus the local clock; a server at 12:00:05 and a device at
            // 12:00:00 give +5 seconds.
            FN.WebSererDeff = rs.LoginTime - System.DateTime.Now;

			GD.AccountInfo = rs;
			GD.AccountID = new NET_INT64();
			FN.NewStruct(ref GD.AccountID);
			
			GD.AccountID.I64 = rs.AccountUID;
			GD.AccountLogin = rs.AccountLogin;
			GD.MailItem = rs.MailItem;
			
			// The next notice refresh is due 30 minutes after the current server time.
			GD.NoticeMessageUpdateTime = FN.WebServerTime() + new System.TimeSpan(0,30,0);
			
			GD.UpdateNotice(rs.NoticeMessage);
			GD.UpdateEvent(rs.EventData);

			GD.MatchingMaxLevel = rs.MaxLevel;
			GD.MatchingMinLevel = rs.MinLevel;

			string sts = PlayerPrefs.GetString("userName");
			// The "userName" pref holds a JSON name-to-time map; when deserialization yields null,
			// an empty dictionary is used.
			GD.AIUserName = JsonConvert.DeserializeObject<Dictionary<string,System.DateTime>>(sts);
			if(GD.AIUserName == null)
			{
				GD.AIUserName = new Dictionary<string, System.DateTime>();
			}

			GD.AccountData = JsonConvert.DeserializeObject<CAccountData>(rs.AccountData);
			GD.Achievement = JsonConvert.DeserializeObject<CAchievement>(rs.AccountAchievement);
			// The slot count is the default plus purchased slots, clamped to _CardSlot_MyMax.
			GD.nInventoryCardSlot = GD.DefaultEquipCard + GD.AccountData.nInventoryCardMaxSlot;

			if(GD.nInventoryCardSlot > (int)_CardSlotMax._CardSlot_MyMax)
				GD.nInventoryCardSlot = (int)_CardSlotMax._CardSlot_MyMax;

			// Pads each card inventory with zeros up to _CardSlot_MyMax; if that limit were 10 and
			// a list had 7 entries, 3 zeros would be added.
			if(GD.AccountData.InventoryCard_1.Count < (int)_CardSlotMax._CardSlot_MyMax)
			{
				int count = (int)_CardSlotMax._CardSlot_MyMax - GD.AccountData.InventoryCard_1.Count;
				
				for(int i = 0 ; i < count ; i++)
				{
					GD.AccountData.InventoryCard_1.Add(0);
				}
			}


			if(GD.AccountData.InventoryCard_2.Count < (int)_CardSlotMax._CardSlot_MyMax)
			{
				int count = (int)_CardSlotMax._CardSlot_MyMax - GD.AccountData.InventoryCard_2.Count;
				
				for(int i = 0 ; i < count ; i++)
				{
					GD.AccountData.InventoryCard_2.Add(0);
				}
			}


			UAdbrix.Inst().SetUserID(str_account);



			// 아이템 지급
			WebServer.stItem item = new WebServer.stItem();
			// An empty equipment list gets six fixed item indices. Only nIndex is stored; nLevel
			// is set on the temporary stItem and never saved.
			if(GD.AccountData.InventoryEquip.Count == 0)
			{

				item = new WebServer.stItem();
				item.nIndex  = 10601;
				item.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(item.nIndex);

				item = new WebServer.stItem();
				item.nIndex  = 10701;
				item.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(item.nIndex);

				item = new WebServer.stItem();
				item.nIndex  = 10801;
				item.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(item.nIndex);

				item = new WebServer.stItem();
				item.nIndex  = 10901;
				item.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(item.nIndex);

				item = new WebServer.stItem();
				item.nIndex  = 10101;
				item.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(item.nIndex);

				item = new WebServer.stItem();
				item.nIndex  = 10401;
				item.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(item.nIndex);
			}

			// Each of the four slots is checked separately, and its default index is added when
			// GetEquipSlot returns index 0.
			WebServer.stItem eitem = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Helmet);
			if(eitem.nIndex == 0)
			{
				item = new WebServer.stItem();
				item.nIndex  = 10601;
				item.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(item.nIndex);
			}

			eitem = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Armor);
			if(eitem.nIndex == 0)
			{
				item = new WebServer.stItem();
				item.nIndex  = 10701;
				item.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(item.nIndex);
			}

			eitem = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Gloves);
			if(eitem.nIndex == 0)
			{
				item = new WebServer.stItem();
				item.nIndex  = 10801;
				item.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(item.nIndex);
			}

            eitem = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Shoes);
			if(eitem.nIndex == 0)
			{
				item = new WebServer.stItem();
				item.nIndex  = 10901;
				item.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(item.nIndex);
			}


			// The tutorial runs only when its first step is not done and the account was created
			// in this session; otherwise the lobby loads.
			if(PlayerPrefs.GetInt("tutorial_1") == 0 && m_JoinAccount)
			{
				MoveScene("TutorialScene");
			}
			else
			{
				MoveScene("LobbyScene");
			}
			// Restores normal game speed before the new scene runs.
			Time.timeScale = 1;
		}

    }
}

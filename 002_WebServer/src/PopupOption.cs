using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Options popup: effect sound and music on or off (PlayerPrefs op_soundsfx / op_soundbg, 0 =
/// on), language (op_language, as FN.CheckLanguage reads it) and linking the account to Google
/// or Facebook. When the social id already belongs to another account the server answers with
/// that account, and the player picks which one to keep, as in LoginManager.
/// </summary>
public class PopupOption : MonoBehaviour
{
	public GameObject m_SoundOn;
	public GameObject m_SoundOff;
	public GameObject m_BgmOn;
	public GameObject m_BgmOff;
	public UILabel m_Language;
	public GameObject m_GoogleLinked;
	public GameObject m_FacebookLinked;

	public GameObject m_PopupJoinSelect;
	public UILabel m_PopupName;
	public UILabel m_PopupTrophy;

	// 1 페이스북, 2 구글
	int m_JoinMode = 0;
	WebServer.Web_LoginResult m_webAccountdata = null;

	void OnEnable()
	{
		Refresh();
	}

	void Refresh()
	{
		bool sound = PlayerPrefs.GetInt("op_soundsfx") == 0;
		m_SoundOn.SetActive(sound);
		m_SoundOff.SetActive(!sound);

		bool bgm = PlayerPrefs.GetInt("op_soundbg") == 0;
		m_BgmOn.SetActive(bgm);
		m_BgmOff.SetActive(!bgm);

		m_Language.text = Localization.language;
		m_GoogleLinked.SetActive(PlayerPrefs.GetInt("ggs") == 1);
		m_FacebookLinked.SetActive(PlayerPrefs.GetInt("fls") == 1);
	}

	public void OnClosePopup()
	{
		m_PopupJoinSelect.SetActive(false);
		gameObject.SetActive(false);
	}

	public void OnSoundSfx()
	{
		bool sound = PlayerPrefs.GetInt("op_soundsfx") != 0;
		PlayerPrefs.SetInt("op_soundsfx", sound ? 0 : 1);
		NGUITools.soundVolume = sound ? 1f : 0f;
		GD.OPTION_SOUND = sound;
		Refresh();
	}

	public void OnSoundBgm()
	{
		bool bgm = PlayerPrefs.GetInt("op_soundbg") != 0;
		PlayerPrefs.SetInt("op_soundbg", bgm ? 0 : 1);
		LobbyManager.Inst().m_ObjectBgSound.SetActive(bgm);
		Refresh();
	}

	/// <summary>
	/// _param is the op_language value: 1 Korean, 2 English, 3 Chinese, 4 Japanese. Every
	/// localized label of the lobby is refreshed.
	/// </summary>
	public void SetLanguage(string _param)
	{
		int language;
		if (!int.TryParse(_param, out language) || language < 1 || language > 4)
			return;

		PlayerPrefs.SetInt("op_language", language);
		FN.CheckLanguage();
		LobbyManager.Inst().BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		Refresh();
	}

	// 구글 연동: 이미 접속되어 토큰이 있으면 바로, 아니면 접속 후 GPSManager가 요청한다.
	public void OnGoogleLink()
	{
		m_JoinMode = 2;
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED
			&& !GPSManager.m_Account.Equals(string.Empty) && !GPSManager.m_AccountToken.Equals(string.Empty))
		{
			LobbyManager.Inst().GoogleLogin(PlayerPrefs.GetString("uacc"), GPSManager.m_Account, GPSManager.m_AccountToken, 0);
			return;
		}
		GPSManager.Instance().Login(true);
	}

	// 페이스북 연동: 로그인되어 토큰이 있으면 바로, 아니면 로그인 후 FaceBookManager가 요청한다.
	public void OnFacebookLink()
	{
		m_JoinMode = 1;
		if (SPFacebook.Instance.IsLoggedIn
			&& !FaceBookManager.m_AccountID.Equals(string.Empty) && !FaceBookManager.m_AccessToken.Equals(string.Empty))
		{
			LobbyManager.Inst().Web_FacebookLogin(PlayerPrefs.GetString("uacc"), FaceBookManager.m_AccountID, FaceBookManager.m_AccessToken, 0);
			return;
		}
		FaceBookManager.Instance().Login(true);
	}

	/// <summary>
	/// The social id is bound to another account: show it (nickname, trophies) so the player
	/// chooses between LoadAccount and JoinAccount.
	/// </summary>
	public void SelectJoinCheck(WebServer.Web_LoginResult result)
	{
		if (result == null)
			return;

		m_webAccountdata = result;
		if (m_JoinMode == 0)
			m_JoinMode = PlayerPrefs.GetInt("ggs") == 1 ? 2 : 1;

		gameObject.SetActive(true);
		m_PopupJoinSelect.SetActive(true);

		WebServer.CAccountData data = JsonConvert.DeserializeObject<WebServer.CAccountData>(result.AccountData);
		m_PopupName.text = result.AccountNickName;
		m_PopupTrophy.text = data != null ? data.Trophy.ToString("n0") : string.Empty;
	}

	/// <summary>
	/// Switches to the account the social id belongs to. Its 101 reply makes the lobby store it as
	/// this device's account and reload.
	/// </summary>
	public void LoadAccount()
	{
		if (m_webAccountdata == null)
			return;

		GPSManager.m_JosinAccount = m_webAccountdata.AccountMID;
		GPSManager.m_JosinAccountMode = true;
		SendLink(m_webAccountdata.AccountMID);
	}

	/// <summary>
	/// Keeps this account and moves the social id to it.
	/// </summary>
	public void JoinAccount()
	{
		SendLink(PlayerPrefs.GetString("uacc"));
	}

	public void CloseJoinSelect()
	{
		m_PopupJoinSelect.SetActive(false);
	}

	// LoginType 1: 선택 완료. 다른 쪽 연동은 끊어 하나만 남긴다.
	void SendLink(string account)
	{
		m_PopupJoinSelect.SetActive(false);

		if (m_JoinMode == 1)
		{
			LobbyManager.Inst().Web_FacebookLogin(account, FaceBookManager.m_AccountID, FaceBookManager.m_AccessToken, 1);
			if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
				GooglePlayConnection.Instance.disconnect();
			PlayerPrefs.SetInt("ggs", 0);
		}
		else if (m_JoinMode == 2)
		{
			LobbyManager.Inst().GoogleLogin(account, GPSManager.m_Account, GPSManager.m_AccountToken, 1);
			FaceBookManager.Instance().LogOut();
			PlayerPrefs.SetInt("fls", 0);
		}
	}
}

// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// The requests LoginManager (and the lobby's link and notice refresh) post to /login: nation
// check, new account, device login, Google / Facebook sign-in and link, server state.
using System;
using Newtonsoft.Json;
using WebServer;

namespace Servers
{
	internal sealed class LoginHandlers
	{
		const string Endpoint = "login";
		readonly WebState m_State;

		public LoginHandlers(WebState state)
		{
			m_State = state;
		}

		public void Register(WebDispatcher dispatcher)
		{
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqCheckNation, NationCheck);
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqNewAccount, NewAccount);
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqLoginAccount, Login);
			dispatcher.Add(Endpoint, _WebProtocol._Web_LoginGoogle, GoogleSignIn);
			dispatcher.Add(Endpoint, _WebProtocol._Web_LoginFacebook, FacebookSignIn);
			dispatcher.Add(Endpoint, _WebProtocol._Web_GoogleLogin, GoogleLink);
			dispatcher.Add(Endpoint, _WebProtocol._Web_FacebookLogin, FacebookLink);
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqServerState, ServerState);
		}

		// 146 -> 147
		object NationCheck(string data)
		{
			Web_ResCheckNation res = new Web_ResCheckNation();
			res.type = (int)_WebProtocol._Web_ResCheckNation;
			res.nation = StandInServers.Nation;
			res.LoginTime = StandInServers.Now();
			return res;
		}

		// 1 -> 3. A device that already has an account gets that account's id again.
		object NewAccount(string data)
		{
			Web_ReqNewAccount req = JsonConvert.DeserializeObject<Web_ReqNewAccount>(data);
			if (string.IsNullOrEmpty(req.AccountMID))
				return WebDispatcher.Error(_Web_Error_Code._Web_Error_Invalid_ParamData, "no AccountMID");
			Account account = m_State.Accounts.ByDevice(req.AccountMID);
			if (account == null)
			{
				if (!string.IsNullOrEmpty(req.Name) && m_State.Accounts.NameTaken(req.Name))
					return WebDispatcher.Error(_Web_Error_Code._Web_Error_NotAvailableName, "name in use");
				account = m_State.Accounts.Create(req.AccountMID, req.Name, m_State.Tables);
			}
			return NewAccountAnswer(account);
		}

		// 2 -> 101, or error 3 when the device has no account.
		object Login(string data)
		{
			Web_ReqLoginAccount req = JsonConvert.DeserializeObject<Web_ReqLoginAccount>(data);
			Account account = string.IsNullOrEmpty(req.AccountMID) ? null : m_State.Accounts.ByDevice(req.AccountMID);
			if (account == null)
				return WebDispatcher.Error(_Web_Error_Code._Web_Error_NoAccount, "no account for this device");
			return AccountData(account);
		}

		// 154 -> 101 / 141 / 3
		object GoogleSignIn(string data)
		{
			Web_LoginGoogle req = JsonConvert.DeserializeObject<Web_LoginGoogle>(data);
			return SignIn(true, req.AccountName, req.GoogleAccToken, req.AccountMID);
		}

		// 155 -> 101 / 139 / 3. FacebookAPPToken carries the Facebook user id.
		object FacebookSignIn(string data)
		{
			Web_LoginFacebook req = JsonConvert.DeserializeObject<Web_LoginFacebook>(data);
			return SignIn(false, req.FacebookAPPToken, req.FacebookAccToken, req.AccountMID);
		}

		// The social id's account when it is this device's or the device has none; the
		// choose-account answer when the device has another account; the device's account, now
		// linked, when the social id is new. When neither is known the account is made for this
		// device and answered with 3: LoginManager then links it with 140/138 (LoginType 0).
		object SignIn(bool google, string socialId, string token, string mid)
		{
			if (string.IsNullOrEmpty(socialId) || string.IsNullOrEmpty(token))
				return SocialError(google);
			if (string.IsNullOrEmpty(mid))
				return WebDispatcher.Error(_Web_Error_Code._Web_Error_Invalid_ParamData, "no AccountMID");
			Account linked = Linked(google, socialId);
			Account device = m_State.Accounts.ByDevice(mid);
			if (linked != null && device != null && linked != device)
				return ChooseAccount(google, linked);
			if (linked != null)
				return AccountData(linked);
			if (device != null)
			{
				SetLink(google, device, socialId);
				return AccountData(device);
			}
			return NewAccountAnswer(m_State.Accounts.Create(mid, string.Empty, m_State.Tables));
		}

		// 140 -> 101 / 141
		object GoogleLink(string data)
		{
			Web_GoogleLogin req = JsonConvert.DeserializeObject<Web_GoogleLogin>(data);
			return Link(true, req.AccountName, req.GoogleAccToken, req.AccountMID, req.LoginType);
		}

		// 138 -> 101 / 139
		object FacebookLink(string data)
		{
			Web_FacebookLogin req = JsonConvert.DeserializeObject<Web_FacebookLogin>(data);
			return Link(false, req.FacebookAPPToken, req.FacebookAccToken, req.AccountMID, req.LoginType);
		}

		// Links the social id to the account of AccountMID. With LoginType 0 a social id that
		// belongs to another account is not moved: the player is asked to choose. With
		// LoginType 1 (the choice made) it is moved.
		object Link(bool google, string socialId, string token, string mid, int loginType)
		{
			if (string.IsNullOrEmpty(socialId) || string.IsNullOrEmpty(token))
				return SocialError(google);
			Account account = string.IsNullOrEmpty(mid) ? null : m_State.Accounts.ByDevice(mid);
			if (account == null)
				return WebDispatcher.Error(_Web_Error_Code._Web_Error_NoAccount, "no account for this AccountMID");
			Account linked = Linked(google, socialId);
			if (linked != null && linked != account)
			{
				if (loginType == 0)
					return ChooseAccount(google, linked);
				SetLink(google, linked, null);
			}
			SetLink(google, account, socialId);
			return AccountData(account);
		}

		// 142 -> 143
		object ServerState(string data)
		{
			Web_ResServerState res = new Web_ResServerState();
			res.type = (int)_WebProtocol._Web_ResServerState;
			res.msg = m_State.Notices;
			res.EventData = m_State.Events;
			return res;
		}

		Account Linked(bool google, string socialId)
		{
			return google ? m_State.Accounts.ByGoogle(socialId) : m_State.Accounts.ByFacebook(socialId);
		}

		static void SetLink(bool google, Account account, string socialId)
		{
			if (google)
				account.GoogleId = socialId;
			else
				account.FacebookId = socialId;
		}

		static Web_Error SocialError(bool google)
		{
			return WebDispatcher.Error(google ? _Web_Error_Code._Web_Error_GoogleFail1 : _Web_Error_Code._Web_Error_FacebookFail1, "no id or token");
		}

		static Web_ResNewAccount NewAccountAnswer(Account account)
		{
			Web_ResNewAccount res = new Web_ResNewAccount();
			res.type = (int)_WebProtocol._Web_ResNewAccount;
			res.AccountID = account.AccountUID;
			res.AccountPwd = string.Empty;	// no password: the device id is the key
			res.Name = account.NickName;
			return res;
		}

		static Web_LoginResult ChooseAccount(bool google, Account account)
		{
			Web_LoginResult res = new Web_LoginResult();
			res.type = (int)(google ? _WebProtocol._Web_GoogleLoginResult : _WebProtocol._Web_FacebookLoginResult);
			res.AccountMID = account.AccountMID;
			res.AccountNickName = account.NickName;
			res.AccountData = JsonConvert.SerializeObject(account.Data);
			return res;
		}

		// 101: a new session, the account, its unexpired mail (with the mail for every account it has
		// not found yet), the notices and events, and the grade range of the UserGrade table as the
		// matching level range.
		Web_ResAccountData AccountData(Account account)
		{
			m_State.Accounts.NewSession(account);
			DateTime now = StandInServers.Now();
			Web_ResAccountData res = new Web_ResAccountData();
			res.type = (int)_WebProtocol._Web_ResAccountData;
			res.AccountMID = account.AccountMID;
			res.AccountNickName = account.NickName;
			res.AccountUID = account.AccountUID;
			res.AccountLogin = account.AccountLogin;
			res.AccountState = account.AccountState;
			res.AccountData = JsonConvert.SerializeObject(account.Data);
			res.AccountAchievement = JsonConvert.SerializeObject(account.Achievement);
			res.LoginTime = now;
			for (; account.MailFound < m_State.Mail.Count; account.MailFound++)
				account.Mail.Add(m_State.Mail[account.MailFound]);
			res.MailItem = account.Mail.FindAll(m => m.ItemexpireTime > now);
			res.NoticeMessage = m_State.Notices;
			res.EventData = m_State.Events;
			LobbyRules.GradeRange(m_State.Tables, out res.MinLevel, out res.MaxLevel);
			return res;
		}
	}
}

// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// The admin requests posted to /login: the event upload of UIAdminEvent (its download is the
// server state, 142, in LoginHandlers), the billing log of UIAdminBillingData, and the account data
// the lobby's admin panel sends. No request carries an admin credential; the server is reached only
// on this machine.
using System;
using System.Globalization;
using Newtonsoft.Json;
using WebServer;

namespace Servers
{
	internal sealed class AdminHandlers
	{
		const string Endpoint = "login";
		readonly WebState m_State;

		public AdminHandlers(WebState state)
		{
			m_State = state;
		}

		public void Register(WebDispatcher dispatcher)
		{
			dispatcher.Add(Endpoint, _WebProtocol._Web_AdminReqUpdateEvent, UpdateEvent);
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqAdminBillingLog, BillingLog);
			dispatcher.Add(Endpoint, _WebProtocol._Web_AdminUpdateAccountData, UpdateAccountData);
		}

		// 206 -> 5 (Error 0): the ten event slots, all replaced.
		object UpdateEvent(string data)
		{
			Web_AdminReqUpdateEvent req = JsonConvert.DeserializeObject<Web_AdminReqUpdateEvent>(data);
			if (req.EventData == null || req.EventData.Length != m_State.Events.Length)
				return WebDispatcher.Error(_Web_Error_Code._Web_Error_Invalid_ParamData, "EventData needs " + m_State.Events.Length + " slots");
			Array.Copy(req.EventData, m_State.Events, m_State.Events.Length);
			return WebDispatcher.Error(_Web_Error_Code._Web_Error_Success, string.Empty);
		}

		// 221 -> 222: the recorded purchases of one account (Findtype 0), of one order id (1), or
		// credited between two server times (2; an end without a time of day takes in that day).
		object BillingLog(string data)
		{
			Web_ReqAdminBillingLog req = JsonConvert.DeserializeObject<Web_ReqAdminBillingLog>(data);
			Predicate<Purchase> match;
			if (req.Findtype == 0)
				match = p => p.AccountUID == req.AccountUID;
			else if (req.Findtype == 1 && !string.IsNullOrEmpty(req.BillCode))
				match = p => p.OrderId == req.BillCode;
			else if (req.Findtype == 2)
			{
				DateTime from, to;
				if (!DateTime.TryParse(req.SendTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out from)
					|| !DateTime.TryParse(req.ExpireTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out to))
					return WebDispatcher.Error(_Web_Error_Code._Web_Error_Invalid_ParamData, "SendTime and ExpireTime must be dates");
				if (to.TimeOfDay == TimeSpan.Zero)
					to = to.AddDays(1);
				match = p => p.Time >= from && p.Time < to;
			}
			else
				return WebDispatcher.Error(_Web_Error_Code._Web_Error_Invalid_ParamData, "no Findtype " + req.Findtype + " with these fields");

			Web_ResAdminBillingLog res = new Web_ResAdminBillingLog();
			res.type = (int)_WebProtocol._Web_ResAdminBillingLog;
			foreach (Purchase p in m_State.Purchases.FindAll(match))
			{
				CUserBillLogAdmin row = new CUserBillLogAdmin();
				row.idx = p.Idx;
				row.UserID = p.AccountUID.ToString(CultureInfo.InvariantCulture);
				row.SKU = p.SKU;
				row.OrderID = p.OrderId;
				res.List.Add(row);
			}
			return res;
		}

		// 127 -> 5 (Error 0): the account's data replaced by the data sent.
		object UpdateAccountData(string data)
		{
			Web_AdminUpdateAccountData req = JsonConvert.DeserializeObject<Web_AdminUpdateAccountData>(data);
			Account account;
			if (!m_State.Accounts.All.TryGetValue(req.AccountUID, out account))
				return WebDispatcher.Error(_Web_Error_Code._Web_Error_NoAccount, "no account " + req.AccountUID);
			CAccountData accountData = string.IsNullOrEmpty(req.AccountData) ? null : JsonConvert.DeserializeObject<CAccountData>(req.AccountData);
			if (accountData == null)
				return WebDispatcher.Error(_Web_Error_Code._Web_Error_Invalid_ParamData, "no AccountData");
			account.Data = accountData;
			return WebDispatcher.Error(_Web_Error_Code._Web_Error_Success, string.Empty);
		}
	}
}

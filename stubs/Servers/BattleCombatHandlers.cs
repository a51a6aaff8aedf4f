// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// The battle's gold on /game: a revive paid with gold (UIRevive), and the entry fee given back when
// the battle room could not be joined (UIManager.JoinRoomErrorData sends it as a negative revive).
using System.Collections.Generic;
using Newtonsoft.Json;
using WebServer;

namespace Servers
{
	internal sealed class BattleCombatHandlers
	{
		const string Endpoint = "game";
		readonly LobbyRules m_Rules;

		public BattleCombatHandlers(WebState state)
		{
			m_Rules = new LobbyRules(state);
		}

		public void Register(WebDispatcher dispatcher)
		{
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqReviveGold, ReviveGold);
		}

		// 131 -> 135 with the coins left. A refund gives back at most the grade's entry fee.
		object ReviveGold(string data)
		{
			Web_ReqReviveGold req = JsonConvert.DeserializeObject<Web_ReqReviveGold>(data);
			Web_Error error;
			Account account = m_Rules.Session(req.AccountUID, req.AccountLogin, out error);
			if (account == null)
				return error;
			CAccountData d = account.Data;
			if (req.UseGold == 0)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "no gold");
			if (req.UseGold < 0)
			{
				Dictionary<string, string> grade = m_Rules.Row("UserGrade", "Level", d.nLevel);
				if (grade == null || -req.UseGold > Tables.Int(grade, "Admission"))
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "more than the entry fee");
				d.nCoin -= req.UseGold;
			}
			else
			{
				if (d.nCoin < req.UseGold)
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_NotEnough_Gold, "needs " + req.UseGold + " gold");
				d.nCoin -= req.UseGold;
				if (StandInServers.Now() < LobbyRules.LaunchEventEnd)
					d.LaunchingEvent_180400_UseCoin += req.UseGold;
			}
			Web_ResReviveGold res = new Web_ResReviveGold();
			res.type = (int)_WebProtocol._Web_ResReviveGold;
			res.AccountUID = account.AccountUID;
			res.TotalGold = d.nCoin;
			res.LaunchingEvent_180400_UseCoin = d.LaunchingEvent_180400_UseCoin;
			return res;
		}
	}
}

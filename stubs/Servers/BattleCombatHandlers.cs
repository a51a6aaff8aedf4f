// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// The battle's gold on /game: a revive paid with gold (UIRevive), and the entry fee given back when
// the battle room could not be joined (UIManager.JoinRoomErrorData sends it as a negative revive).
using System.Collections.Generic;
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
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqReviveGold, m_Rules.InSession<Web_ReqReviveGold>(ReviveGold));
		}

		// 131 -> 135 with the coins left. A refund gives back at most the grade's entry fee.
		object ReviveGold(Web_ReqReviveGold req, Account account)
		{
			CAccountData d = account.Data;
			if (req.UseGold == 0)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "no gold");
			if (req.UseGold > 0)
				return LobbyRules.Spend(d, req.UseGold, StandInServers.Now()) ?? (object)LobbyRules.Coins(account);
			Dictionary<string, string> grade = m_Rules.Row("UserGrade", "Level", d.nLevel);
			if (grade == null || -req.UseGold > Tables.Int(grade, "Admission"))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "more than the entry fee");
			d.nCoin -= req.UseGold;
			return LobbyRules.Coins(account);
		}
	}
}

// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// The battle's requests on /game: the entry fee charged when a battle is joined (126), and the war
// reward saved at the end of a battle (106 -> 107): gold, trophies, grade, records, achievements,
// the monster kill counts, mission points and, for a win, a box in a free reward slot.
using System;
using System.Collections.Generic;
using WebServer;

namespace Servers
{
	internal sealed class BattleWebHandlers
	{
		const string Endpoint = "game";
		const int MaxMission = 20;
		readonly WebState m_State;
		readonly LobbyRules m_Rules;

		public BattleWebHandlers(WebState state)
		{
			m_State = state;
			m_Rules = new LobbyRules(state);
		}

		public void Register(WebDispatcher dispatcher)
		{
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqAdmission, m_Rules.InSession<Web_ReqAdmission>(Admission));
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqWarReward, m_Rules.InSession<Web_UpdateWarReward>(WarReward));
		}

		// 126: the grade's entry fee; the answer is the coins left (135, as the client reads them).
		object Admission(Web_ReqAdmission req, Account account)
		{
			CAccountData d = account.Data;
			Dictionary<string, string> grade = m_Rules.Row("UserGrade", "Level", d.nLevel);
			if (grade == null || req.Coin != Tables.Int(grade, "Admission"))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "the entry fee of grade " + d.nLevel + " is not " + req.Coin);
			return LobbyRules.Spend(d, req.Coin, StandInServers.Now()) ?? (object)LobbyRules.Coins(account);
		}

		// 106 -> 107. The client sends what the battle earned (UIManager.WarResult): gold, trophies,
		// the grade it reached (one step at most), its kills and whether it won, was the MVP and
		// died (Dead 1 = no death), and its monster kill totals.
		object WarReward(Web_UpdateWarReward req, Account account)
		{
			CAccountData d = account.Data;
			if (req.addCoin < 0 || req.KillUser < 0 || req.KillMob < 0 || req.KillTower < 0 || req.Mission < 0 || req.Mission > MaxMission
				|| !Flag(req.Win) || !Flag(req.Mvp) || !Flag(req.Dead) || Math.Abs(req.Level - d.nLevel) > 1 || m_Rules.Row("UserGrade", "Level", req.Level) == null)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "not a battle's reward");
			DateTime now = StandInServers.Now();

			d.nCoin += req.addCoin;
			d.Trophy = Math.Max(0, d.Trophy + req.addTrophy);
			d.MaxTrophy = Math.Max(d.MaxTrophy, d.Trophy);
			d.nLevel = req.Level;
			if (d.nBestLevel < d.nLevel)
			{
				d.nBestLevel = d.nLevel;
				d.BestLevelUpTime = now;
			}
			d.nBotMode = d.nLevel == 1 ? 1 : 0;
			d.MaxWin += req.Win;
			d.MaxMVP += req.Mvp;
			d.MaxKillUser = Math.Max(d.MaxKillUser, req.KillUser);
			d.MissionPoint = Math.Min(MaxMission, d.MissionPoint + req.Mission);
			if (req.MobKillList != null)
			{
				foreach (KeyValuePair<int, stMobKill> kill in req.MobKillList)
					d.MobKillList[kill.Key] = new stMobKill(kill.Key, kill.Value.nKillCount);
			}
			if (req.Win == 1 && now < LobbyRules.LaunchEventEnd)
				d.LaunchingEvent_180400_Win++;

			// The client's own count of the same records (UIManager.WarResult): 1 players killed,
			// 2 monsters, 3 towers, 4 a battle without dying, 5 wins, 6 wins in a row, 7 MVPs.
			stAchievemnt[] list = account.Achievement.AchievementList;
			list[1].Count += req.KillUser;
			list[2].Count += req.KillMob;
			list[3].Count += req.KillTower;
			if (req.Dead == 1 && list[4].Count == 0)
				list[4].Count = 1;
			list[5].Count += req.Win;
			list[6].Count = req.Win == 1 ? list[6].Count + 1 : 0;
			list[7].Count += req.Mvp;

			if (req.Win == 1)
			{
				int slot = Array.IndexOf(d.RewardBox, 0);
				if (slot >= 0)
				{
					d.RewardBox[slot] = WarBox();
					d.RewardBoxLevel[slot] = d.nLevel;
					d.RewardOpenBoxTime[slot] = default(DateTime);
				}
			}

			Web_ResWarReward res = new Web_ResWarReward();
			res.type = (int)_WebProtocol._Web_ResWarReward;
			res.MissionPoint = d.MissionPoint;
			res.LaunchingEvent_180400_Win = d.LaunchingEvent_180400_Win;
			res.LaunchingEvent_180400_UseCoin = d.LaunchingEvent_180400_UseCoin;
			res.nBotMode = d.nBotMode;
			LobbyRules.GradeRange(m_Rules.Tables, out res.MinLevel, out res.MaxLevel);
			res.RewardBox = (int[])d.RewardBox.Clone();
			res.RewardLevel = (int[])d.RewardBoxLevel.Clone();
			res.msg = m_State.Notices;
			res.EventData = m_State.Events;
			return res;
		}

		static bool Flag(int value)
		{
			return value == 0 || value == 1;
		}

		// A won box: System rows WAR_BOX_n give a box kind (p1) and its weight (p2).
		int WarBox()
		{
			List<int> boxes = new List<int>();
			int total = 0;
			foreach (Dictionary<string, string> row in m_Rules.Tables.Read("System"))
			{
				if (!row["DEF_TYPE"].StartsWith("WAR_BOX_", StringComparison.Ordinal))
					continue;
				boxes.Add(Tables.Int(row, "p1"));
				boxes.Add(Tables.Int(row, "p2"));
				total += Tables.Int(row, "p2");
			}
			if (total <= 0)
				throw new InvalidOperationException("System table has no WAR_BOX_ rows");
			int roll = m_Rules.Roll(total);
			for (int i = 0; ; i += 2)
			{
				roll -= boxes[i + 1];
				if (roll < 0)
					return boxes[i];
			}
		}
	}
}

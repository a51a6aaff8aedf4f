// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// What a new account starts with, worked out from the data tables the client also loads.
using System.Collections.Generic;
using WebServer;

namespace Servers
{
	internal static class NewAccountData
	{
		public static CAccountData Build(Tables tables)
		{
			CAccountData d = new CAccountData();

			// The lowest grade of the UserGrade table, at the bottom of its trophy range.
			Dictionary<string, string> grade = null;
			foreach (Dictionary<string, string> row in tables.Read("UserGrade"))
			{
				if (grade == null || Tables.Int(row, "Level") < Tables.Int(grade, "Level"))
					grade = row;
			}
			d.nLevel = Tables.Int(grade, "Level");
			d.nBestLevel = d.nLevel;
			d.BestLevelUpTime = StandInServers.Now();	// the grade is reached now: the limited offers count days from it
			d.Trophy = Tables.Int(grade, "DemotePoint");
			d.MaxTrophy = d.Trophy;
			// The lobby saves level-1 accounts with bot matches on (LobbyManager.Send_AdminWebData).
			d.nBotMode = d.nLevel == 1 ? 1 : 0;

			// Coins and diamonds to start with: System.csv rows the client itself ignores.
			foreach (Dictionary<string, string> row in tables.Read("System"))
			{
				if (row["DEF_TYPE"] == "NEW_ACCOUNT_COIN")
					d.nCoin = Tables.Int(row, "p1");
				else if (row["DEF_TYPE"] == "NEW_ACCOUNT_DIAMOND")
					d.nDiamond = Tables.Int(row, "p1");
			}

			// One piece of equipment for each slot: the first group of that ItemType open at
			// this grade, at level 1, worn.
			Dictionary<int, int> bySlot = new Dictionary<int, int>();
			foreach (Dictionary<string, string> row in tables.Read("EquipItem"))
			{
				int group = Tables.Int(row, "Group");
				int slot = Tables.Int(row, "ItemType");
				int open = Tables.Int(row, "OpenGrade");
				if (Tables.Int(row, "Level") != 1 || open == 0 || open > d.nLevel)
					continue;
				if (!bySlot.ContainsKey(slot) || group < bySlot[slot])
					bySlot[slot] = group;
			}
			foreach (int group in bySlot.Values)
			{
				d.InventoryItem[group] = new stItem(group, 1, 0);
				d.InventoryEquip.Add(group);
			}
			// The starter card, the cheapest monster (Type 1) open at this grade, owned and in deck 1's
			// first slot: the tutorial's summon lesson summons it from the card bar.
			Dictionary<string, string> card = null;
			foreach (Dictionary<string, string> row in tables.Read("Monster"))
			{
				if (Tables.Int(row, "Type") != 1 || Tables.Int(row, "Level") != 1 || Tables.Int(row, "OpenGrade") > d.nLevel)
					continue;
				if (card == null || Tables.Int(row, "CostMP") < Tables.Int(card, "CostMP"))
					card = row;
			}
			int id = Tables.Int(card, "Group");
			d.InventoryItem[id] = new stItem(id, 1, 0);
			d.InventoryCard_1.Add(id);
			return d;
		}

		// One entry per achievement id of the Achievement table; the client indexes the list by id.
		public static CAchievement BuildAchievement(Tables tables)
		{
			int last = 0;
			foreach (Dictionary<string, string> row in tables.Read("Achievement"))
			{
				if (Tables.Int(row, "ID") > last)
					last = Tables.Int(row, "ID");
			}
			CAchievement achievement = new CAchievement();
			achievement.AchievementList = new stAchievemnt[last + 1];
			for (int i = 0; i <= last; i++)
				achievement.AchievementList[i] = new stAchievemnt();
			return achievement;
		}
	}
}

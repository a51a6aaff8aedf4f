// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// The lobby's requests about the player's things and standing: nickname,
// card and equipment level-up, decks and worn equipment, card slots, achievements, ranking,
// monster-kill rewards and the server group. Each answer is worked out from the account and the
// data tables; a reply with an inventory carries all of it.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using WebServer;

namespace Servers
{
	internal sealed class LobbyItemHandlers
	{
		// The card slots every deck has before any is bought (GD.DefaultEquipCard).
		const int DefaultCardSlots = 4;

		readonly WebState m_State;
		readonly LobbyRules m_Rules;

		public LobbyItemHandlers(WebState state)
		{
			m_State = state;
			m_Rules = new LobbyRules(state);
		}

		public void Register(WebDispatcher dispatcher)
		{
			dispatcher.Add("login", _WebProtocol._Web_ReqNickName, m_Rules.InSession<Web_ReqNickName>(NickName));
			dispatcher.Add("game", _WebProtocol._Web_CardLevelUp, m_Rules.InSession<Web_CardLevelUp>(CardLevelUp));
			dispatcher.Add("game", _WebProtocol._Web_UpdateCardList, m_Rules.InSession<Web_UpdateCardList>(UpdateCardList));
			dispatcher.Add("game", _WebProtocol._Web_OpenCardSlot, m_Rules.InSession<Web_OpenCardSlot>(OpenCardSlot));
			dispatcher.Add("game", _WebProtocol._Web_ReqAchievementList, m_Rules.InSession<Web_ReqAchievementList>(AchievementList));
			dispatcher.Add("game", _WebProtocol._Web_ReqAchievementReward, m_Rules.InSession<Web_ReqAchievementReward>(AchievementReward));
			dispatcher.Add("game", _WebProtocol._Web_ReqRankList, RankList);
			dispatcher.Add("game", _WebProtocol._Web_ReqMonsterKillReward, m_Rules.InSession<Web_ReqMonsterKillReward>(MonsterKillReward));
			dispatcher.Add("game", _WebProtocol._Web_ReqSetServer, m_Rules.InSession<Web_ReqSetServer>(SetServer));
		}

		// 104 -> 105. The rules the client checks before sending (at most 22 bytes and 19 letters,
		// letters and digits only, no banned word), and a name no other player has.
		object NickName(Web_ReqNickName req, Account account)
		{
			string name = req.NickName ?? string.Empty;
			if (name.Length == 0 || name.Length >= 20 || Encoding.UTF8.GetByteCount(name) > 22 || !FN.IsVaildString(name) || HasBadWord(name))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_NotAvailableName, "name not allowed");
			foreach (Account other in m_State.Accounts.All.Values)
			{
				if (other != account && string.Equals(other.NickName, name, StringComparison.OrdinalIgnoreCase))
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_NotAvailableName, "name in use");
			}
			account.NickName = name;
			Web_ResNickName res = new Web_ResNickName();
			res.type = (int)_WebProtocol._Web_ResNickName;
			res.AccountID = account.AccountUID;
			res.NickName = name;
			res.nDiamond = account.Data.nDiamond;
			res.NickNameResult = 1;
			return res;
		}

		bool HasBadWord(string name)
		{
			foreach (Dictionary<string, string> row in m_State.Tables.Read("BadWord"))
			{
				if (row["Word"].Length > 0 && name.IndexOf(row["Word"], StringComparison.OrdinalIgnoreCase) >= 0)
					return true;
			}
			return false;
		}

		// 114 -> 113. The owned item at the level the client saw; the CardLevelUp row of its rarity and
		// level gives the copies used up and the gold paid.
		object CardLevelUp(Web_CardLevelUp req, Account account)
		{
			CAccountData d = account.Data;
			stItem item;
			if (!d.InventoryItem.TryGetValue(req.CardIndex, out item) || item.nLevel != req.LevelUp)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "no such item at that level");
			bool equipment = item.nIndex < FN.MAX_ITEMCARD;
			Dictionary<string, string> info = Row(equipment ? "EquipItem" : "Monster", item.nIndex, item.nLevel);
			Dictionary<string, string> cost = info == null ? null : m_State.Tables.Read("CardLevelUp").Find(r =>
				Tables.Int(r, "Rank") == Tables.Int(info, "Rarity") && Tables.Int(r, "Level") == item.nLevel);
			if (cost == null || Tables.Int(cost, "Card") <= 0 || Row(equipment ? "EquipItem" : "Monster", item.nIndex, item.nLevel + 1) == null)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "highest level");
			if (item.nCount < Tables.Int(cost, "Card"))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_NeedMoreSameItem, "not enough copies");
			if (d.nCoin < Tables.Int(cost, "Coin"))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_NotEnough_Gold, "not enough gold");
			d.nCoin -= Tables.Int(cost, "Coin");
			d.LaunchingEvent_180400_UseCoin += Tables.Int(cost, "Coin");
			item.nCount -= Tables.Int(cost, "Card");
			item.nLevel++;
			// Achievements 8 (equipment grown) and 9 (cards grown).
			account.Achievement.AchievementList[equipment ? (int)ACHIEVEMENT_LIST.GROW_EQUIPMENTS : 9].Count++;
			return m_Rules.Inventory(account);
		}

		// 115 -> 113. Worn equipment: owned, one a slot. Decks: owned cards, none twice, none in a slot
		// not yet opened.
		object UpdateCardList(Web_UpdateCardList req, Account account)
		{
			CAccountData d = account.Data;
			List<int> slots = new List<int>();
			foreach (int index in req.InventoryEquip ?? new List<int>())
			{
				if (index == 0)
					continue;
				Dictionary<string, string> info = index < FN.MAX_ITEMCARD && d.InventoryItem.ContainsKey(index) ? Row("EquipItem", index, 1) : null;
				int slot = info == null ? 0 : Math.Min(Tables.Int(info, "ItemType"), (int)EQUIP_ITEM_TYPE.WeaponRange);
				if (info == null || slots.Contains(slot))
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "equipment " + index + " not owned or its slot taken");
				slots.Add(slot);
			}
			if (req.nUseCardInventory < 0 || req.nUseCardInventory > 1 || !DeckAllowed(d, req.InventoryCard_1) || !DeckAllowed(d, req.InventoryCard_2))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "deck not allowed");
			d.InventoryEquip = req.InventoryEquip ?? new List<int>();
			d.InventoryCard_1 = req.InventoryCard_1;
			d.InventoryCard_2 = req.InventoryCard_2;
			d.nUseCardInventory = req.nUseCardInventory;
			return m_Rules.Inventory(account);
		}

		static bool DeckAllowed(CAccountData d, List<int> deck)
		{
			if (deck == null || deck.Count > (int)_CardSlotMax._CardSlot_MyMax)
				return false;
			int open = DefaultCardSlots + d.nInventoryCardMaxSlot;
			for (int i = 0; i < deck.Count; i++)
			{
				if (deck[i] == 0)
					continue;
				if (i >= open || deck[i] < FN.MAX_ITEMCARD || !d.InventoryItem.ContainsKey(deck[i]) || deck.IndexOf(deck[i]) != i)
					return false;
			}
			return true;
		}

		// 116 -> 113. The next closed slot only, at the client's prices (FN.CostCardSlot5 and 6).
		object OpenCardSlot(Web_OpenCardSlot req, Account account)
		{
			CAccountData d = account.Data;
			if ((req.CardSlot != 1 && req.CardSlot != 2) || d.nInventoryCardMaxSlot != req.CardSlot - 1)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "slot " + req.CardSlot + " is not the next one");
			int price = req.CardSlot == 1 ? FN.CostCardSlot5 : FN.CostCardSlot6;
			if (d.nDiamond < price)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_NotEnough_Diamond, "not enough diamonds");
			d.nDiamond -= price;
			d.nInventoryCardMaxSlot++;
			return m_Rules.Inventory(account);
		}

		// 120 -> 121
		object AchievementList(Web_ReqAchievementList req, Account account)
		{
			Web_ResAchievementList res = new Web_ResAchievementList();
			res.type = (int)_WebProtocol._Web_ResAchievementList;
			res.AccountID = account.AccountUID;
			res.AchievementList = JsonConvert.SerializeObject(account.Achievement);
			return res;
		}

		// 122 -> 123. The next step only, once its condition is met; gold for reward type 1,
		// diamonds otherwise.
		object AchievementReward(Web_ReqAchievementReward req, Account account)
		{
			stAchievemnt[] list = account.Achievement.AchievementList;
			Dictionary<string, string> row = m_State.Tables.Read("Achievement").Find(r =>
				Tables.Int(r, "ID") == req.AchievementID && Tables.Int(r, "Step") == req.Step);
			if (row == null || req.AchievementID >= list.Length || list[req.AchievementID].RewardStep != req.Step - 1)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "no such step to claim");
			if (list[req.AchievementID].Count < Tables.Int(row, "Condition1"))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "not reached yet");
			if (Tables.Int(row, "RewardType") == 1)
				account.Data.nCoin += Tables.Int(row, "Reward");
			else
				account.Data.nDiamond += Tables.Int(row, "Reward");
			list[req.AchievementID].RewardStep = req.Step;
			Web_ResAchievementReward res = new Web_ResAchievementReward();
			res.type = (int)_WebProtocol._Web_ResAchievementReward;
			res.AccountID = account.AccountUID;
			res.AchievementList = JsonConvert.SerializeObject(account.Achievement);
			res.Coin = account.Data.nCoin;
			res.Diamond = account.Data.nDiamond;
			return res;
		}

		// 124 -> 125. The players of grade Level (all when 0) by trophies, page Page of Count rows,
		// and the caller's own row.
		object RankList(string data)
		{
			Web_ReqRankList req = JsonConvert.DeserializeObject<Web_ReqRankList>(data);
			Web_Error error;
			Account me = m_Rules.ById(req.AccountID, out error);
			if (me == null)
				return error;
			if (req.Count <= 0 || req.Page < 0)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "bad page");
			List<Account> players = new List<Account>();
			foreach (Account a in m_State.Accounts.All.Values)
			{
				if (req.Level == 0 || a.Data.nLevel == req.Level || a == me)
					players.Add(a);
			}
			players.Sort((a, b) => a.Data.Trophy != b.Data.Trophy ? b.Data.Trophy.CompareTo(a.Data.Trophy) : a.AccountUID.CompareTo(b.AccountUID));
			List<CRank> page = new List<CRank>();
			for (int i = req.Page * req.Count; i < players.Count && page.Count < req.Count; i++)
				page.Add(Rank(players, i));
			Web_ResRankList res = new Web_ResRankList();
			res.type = (int)_WebProtocol._Web_ResRankList;
			res.RankList = JsonConvert.SerializeObject(page);
			res.RankMine = JsonConvert.SerializeObject(Rank(players, players.IndexOf(me)));
			return res;
		}

		static CRank Rank(List<Account> players, int i)
		{
			CRank rank = new CRank();
			rank.Rank = i + 1;
			rank.AccountNickName = players[i].NickName;
			rank.Trophy = players[i].Data.Trophy;
			return rank;
		}

		// 152 -> 153. monsterID is a kill counter of MobKillList (a monster's Achievement id, as the
		// battle counts them): once it reaches step 1 of that achievement (GD.IsMonsterKill), one
		// copy of that monster's card, and the counter starts over from what is left.
		object MonsterKillReward(Web_ReqMonsterKillReward req, Account account)
		{
			CAccountData d = account.Data;
			stMobKill kills;
			Dictionary<string, string> goal = m_State.Tables.Read("Achievement").Find(r => Tables.Int(r, "ID") == req.monsterID && Tables.Int(r, "Step") == 1);
			Dictionary<string, string> monster = m_State.Tables.Read("Monster").Find(r => Tables.Int(r, "Level") == 1 && Tables.Int(r, "Achievement") == req.monsterID);
			if (req.monsterID == 0 || goal == null || monster == null)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "no reward for monster " + req.monsterID);
			if (!d.MobKillList.TryGetValue(req.monsterID, out kills) || kills.nKillCount < Tables.Int(goal, "Condition1"))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "not enough kills");
			kills.nKillCount -= Tables.Int(goal, "Condition1");
			LobbyRules.AddItem(d, Tables.Int(monster, "Group"), 1);
			Web_ResMonsterKillReward res = new Web_ResMonsterKillReward();
			res.type = (int)_WebProtocol._Web_ResMonsterKillReward;
			res.AccountID = account.AccountUID;
			res.MobKillList = d.MobKillList;
			res.Inventory = d.InventoryItem;
			return res;
		}

		// 163 -> 164. A server group the server list has (its matching server at (group+1)*100).
		object SetServer(Web_ReqSetServer req, Account account)
		{
			if (req.Server < 0 || m_State.Tables.Read("ServerList").Find(r => Tables.Int(r, "Channel") == (req.Server + 1) * 100) == null)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "no server group " + req.Server);
			account.Data.nServerGroup = req.Server;
			Web_ResSetServer res = new Web_ResSetServer();
			res.type = (int)_WebProtocol._Web_ResSetServer;
			res.Server = req.Server;
			return res;
		}

		// The row of an item table (EquipItem or Monster) for that item and level, or null.
		Dictionary<string, string> Row(string table, int index, int level)
		{
			return m_State.Tables.Read(table).Find(r => Tables.Int(r, "Group") == index && Tables.Int(r, "Level") == level);
		}
	}
}

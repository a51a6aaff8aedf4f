// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// What the lobby's requests share: the session check, the running events, the premium boost, gold
// spent, and opening a box (gold and cards from the ShopBox table, the cards among the items the
// box's grade has unlocked).
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using WebServer;

namespace Servers
{
	internal sealed class LobbyRules
	{
		// The launch event's last day, as the client shows it (PopUpLaunchingEvent, SceneLobby).
		public static readonly DateTime LaunchEventEnd = new DateTime(2018, 6, 1);

		readonly WebState m_State;
		readonly Random m_Random = new Random();

		public LobbyRules(WebState state)
		{
			m_State = state;
		}

		public Tables Tables
		{
			get { return m_State.Tables; }
		}

		// The account of a request; error 7 when its session is not the account's latest login.
		public Account Session(long uid, int login, out Web_Error error)
		{
			Account account;
			error = null;
			if (!m_State.Accounts.All.TryGetValue(uid, out account))
				error = WebDispatcher.Error(_Web_Error_Code._Web_Error_NoAccount, "no account " + uid);
			else if (account.AccountLogin != login)
				error = WebDispatcher.Error(_Web_Error_Code._Web_Error_Overlap_Logouted, "logged in elsewhere");
			return error == null ? account : null;
		}

		// A handler of requests made in a session (AccountUID or AccountID, AccountLogin): it gets the
		// request and its account, or the request gets Session's error.
		public WebHandler InSession<T>(Func<T, Account, object> handler)
		{
			FieldInfo uid = typeof(T).GetField("AccountUID") ?? typeof(T).GetField("AccountID");
			FieldInfo login = typeof(T).GetField("AccountLogin");
			return data =>
			{
				T req = JsonConvert.DeserializeObject<T>(data);
				Web_Error error;
				Account account = Session((long)uid.GetValue(req), (int)login.GetValue(req), out error);
				return account == null ? error : handler(req, account);
			};
		}

		public Account ById(long uid, out Web_Error error)
		{
			Account account;
			m_State.Accounts.All.TryGetValue(uid, out account);
			error = account == null ? WebDispatcher.Error(_Web_Error_Code._Web_Error_NoAccount, "no account " + uid) : null;
			return account;
		}

		public static Web_Error Refuse(_Web_Error_Code code, string text)
		{
			return WebDispatcher.Error(code, text);
		}

		// Gold spent, counted for the launch event until its end; null, or the error when it is short.
		public static Web_Error Spend(CAccountData d, int gold, DateTime now)
		{
			if (d.nCoin < gold)
				return Refuse(_Web_Error_Code._Web_Error_NotEnough_Gold, "needs " + gold + " gold");
			d.nCoin -= gold;
			if (now < LaunchEventEnd)
				d.LaunchingEvent_180400_UseCoin += gold;
			return null;
		}

		// 135: the coins left after a battle's payment or refund.
		public static Web_ResReviveGold Coins(Account account)
		{
			Web_ResReviveGold res = new Web_ResReviveGold();
			res.type = (int)_WebProtocol._Web_ResReviveGold;
			res.AccountUID = account.AccountUID;
			res.TotalGold = account.Data.nCoin;
			res.LaunchingEvent_180400_UseCoin = account.Data.LaunchingEvent_180400_UseCoin;
			return res;
		}

		// The grade range of the UserGrade table, sent as the matching level range.
		public static void GradeRange(Tables tables, out int min, out int max)
		{
			min = int.MaxValue;
			max = 0;
			foreach (Dictionary<string, string> row in tables.Read("UserGrade"))
			{
				min = Math.Min(min, Tables.Int(row, "Level"));
				max = Math.Max(max, Tables.Int(row, "Level"));
			}
		}

		public static bool IsBoost(CAccountData d, DateTime now)
		{
			return d.PrimiumBoostExpireTime > now;
		}

		// The box-time cut of the events running now, in percent (the largest, as GD.EventCheck).
		public int EventBoxOpen(DateTime now)
		{
			int cut = 0;
			foreach (stEvent e in m_State.Events)
			{
				if (e.stYear < 1 || e.edYear < 1)
					continue;
				DateTime start = new DateTime(e.stYear, e.stMonth, e.stDay, e.stHour, e.stMinute, 0);
				DateTime end = new DateTime(e.edYear, e.edMonth, e.edDay, e.edHour, e.edMinute, 0);
				if (now >= start && now <= end)
					cut = Math.Max(cut, e.nBoxtime);
			}
			return cut;
		}

		// p1 (and p2) of a System table row the server keeps its own settings in.
		public int Setting(string name, int column = 1)
		{
			foreach (Dictionary<string, string> row in Tables.Read("System"))
			{
				if (row["DEF_TYPE"] == name)
					return Tables.Int(row, "p" + column);
			}
			throw new InvalidOperationException("System table has no " + name);
		}

		public Dictionary<string, string> Row(string table, string key, int value, string key2 = null, int value2 = 0)
		{
			foreach (Dictionary<string, string> row in Tables.Read(table))
			{
				if (Tables.Int(row, key) == value && (key2 == null || Tables.Int(row, key2) == value2))
					return row;
			}
			return null;
		}

		// The rarity of an item or card (its level-1 row), 0 when the tables do not have it.
		public int Rarity(int index)
		{
			Dictionary<string, string> row = Row(index < FN.MAX_ITEMCARD ? "EquipItem" : "Monster", "Group", index, "Level", 1);
			return row == null ? 0 : Tables.Int(row, "Rarity");
		}

		// Items and cards open at that grade: level-1 rows with 0 < OpenGrade <= grade.
		public List<KeyValuePair<int, int>> Unlocked(int grade)
		{
			List<KeyValuePair<int, int>> items = new List<KeyValuePair<int, int>>();
			foreach (string table in new[] { "EquipItem", "Monster" })
			{
				foreach (Dictionary<string, string> row in Tables.Read(table))
				{
					int open = Tables.Int(row, "OpenGrade");
					if (Tables.Int(row, "Level") == 1 && open > 0 && open <= grade)
						items.Add(new KeyValuePair<int, int>(Tables.Int(row, "Group"), Tables.Int(row, "Rarity")));
				}
			}
			return items;
		}

		public int Roll(int count)
		{
			return m_Random.Next(count);
		}

		public static void AddItem(CAccountData d, int index, int count)
		{
			stItem item;
			if (d.InventoryItem.TryGetValue(index, out item))
				item.nCount += count;
			else
				d.InventoryItem[index] = new stItem(index, 1, count);
		}

		// Opens box `box` of grade `level` into the account: gold in [gold, gold + goldbonus], card1
		// cards of rarity 1, card2 of rarity 2, card3 of rarity 3 and up; a tier the grade has not
		// unlocked gives the best lower one. Answers the gold.
		public int OpenBox(CAccountData d, int box, int level)
		{
			Dictionary<string, string> row = Row("ShopBox", "Box", box, "Level", Math.Max(1, level));
			if (row == null)
				throw new InvalidOperationException("ShopBox table has no box " + box + " of grade " + level);
			int gold = Tables.Int(row, "gold") + m_Random.Next(Tables.Int(row, "goldbonus") + 1);
			d.nCoin += gold;
			List<KeyValuePair<int, int>> unlocked = Unlocked(Math.Max(1, level));
			for (int tier = 1; tier <= 3; tier++)
			{
				List<int> pool = new List<int>();
				for (int want = tier; want >= 1 && pool.Count == 0; want--)
				{
					foreach (KeyValuePair<int, int> item in unlocked)
					{
						if (item.Value == want || (tier == 3 && item.Value > 3))
							pool.Add(item.Key);
					}
				}
				for (int i = Tables.Int(row, "card" + tier); i > 0 && pool.Count > 0; i--)
					AddItem(d, pool[m_Random.Next(pool.Count)], 1);
			}
			return gold;
		}

		public Web_UpdateInventory Inventory(Account account)
		{
			Web_UpdateInventory res = new Web_UpdateInventory();
			res.type = (int)_WebProtocol._Web_UpdateInventory;
			res.AccountID = account.AccountUID;
			res.Inventory = account.Data.InventoryItem;
			res.nDiamond = account.Data.nDiamond;
			res.nCoin = account.Data.nCoin;
			res.LaunchingEvent_180400_UseCoin = account.Data.LaunchingEvent_180400_UseCoin;
			return res;
		}
	}
}

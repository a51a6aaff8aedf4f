// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// The lobby's daily rewards and boxes on /game: attendance, the premium-boost box, mail items, the
// launch event, the ad reward, the free and crown boxes and the war-reward boxes. Each reply that
// carries the inventory carries all of it.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebServer;

namespace Servers
{
	internal sealed class LobbyHandlers
	{
		const string Endpoint = "game";
		readonly LobbyRules m_Rules;

		public LobbyHandlers(WebState state)
		{
			m_Rules = new LobbyRules(state);
		}

		public void Register(WebDispatcher dispatcher)
		{
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqAttendance, m_Rules.InSession<Web_ReqAttendance>(Attendance));
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqPrimiumBoostGetBox, m_Rules.InSession<Web_ReqPrimiumBoostGetBox>(BoostGetBox));
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqPrimiumBoostBoxOpen, m_Rules.InSession<Web_ReqPrimiumBoostBoxOpen>(BoostBoxOpen));
			dispatcher.Add(Endpoint, _WebProtocol._WEB_ReqWebMailItem, MailItem);
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqLaunchingEvent, m_Rules.InSession<Web_ReqLaunchingEvent>(LaunchingEvent));
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqAdReward, m_Rules.InSession<Web_ReqAdReward>(AdReward));
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqOpenBox, m_Rules.InSession<Web_ReqOpenBox>(OpenBox));
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqOpenBoxWarReward, OpenWarBox);
		}

		// 144 -> 145. Once a day, for ten days: the Attendance row of the day, and the rows 100 at
		// the fifth and 101 at the tenth. The date is today's in every answer, so the client stops
		// asking.
		object Attendance(Web_ReqAttendance req, Account account)
		{
			CAccountData d = account.Data;
			DateTime now = StandInServers.Now();
			Web_ResAttendance res = new Web_ResAttendance();
			res.type = (int)_WebProtocol._Web_ResAttendance;
			res.AccountID = account.AccountUID;
			if (d.AttendanceContinuityTime.Date != now.Date && d.AttendanceContinuityData < 10)
			{
				d.AttendanceContinuityData++;
				Grant(d, Row("Attendance", "Day", d.AttendanceContinuityData), res);
				if (d.AttendanceContinuityData == 5)
					Grant(d, Row("Attendance", "Day", 100), res);
				else if (d.AttendanceContinuityData == 10)
					Grant(d, Row("Attendance", "Day", 101), res);
			}
			if (d.AttendanceContinuityTime.Date != now.Date)
				d.AttendanceContinuityTime = now;
			res.AttendanceData = d.AttendanceContinuityData;
			res.AttendanceTime = d.AttendanceContinuityTime;
			res.Inventory = d.InventoryItem;
			res.nDiamond = d.nDiamond;
			res.nCoin = d.nCoin;
			return res;
		}

		// type 1 gold cnt, 2 diamonds cnt, 3 box number cnt at the player's grade.
		void Grant(CAccountData d, Dictionary<string, string> row, Web_ResAttendance res)
		{
			int type = Tables.Int(row, "type"), cnt = Tables.Int(row, "cnt");
			if (type == 1)
				d.nCoin += cnt;
			else if (type == 2)
				d.nDiamond += cnt;
			else if (type == 3)
			{
				res.nBox = cnt;
				res.nBoxGold += m_Rules.OpenBox(d, cnt, d.nLevel);
			}
		}

		// 158 -> 159. While the boost runs, one box a day: its type drawn among the ShopBox boxes
		// but the free one, kept until it is opened.
		object BoostGetBox(Web_ReqPrimiumBoostGetBox req, Account account)
		{
			CAccountData d = account.Data;
			DateTime now = StandInServers.Now();
			if (!LobbyRules.IsBoost(d, now))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "no premium boost");
			if (d.PrimiumBoostSelectBox == 0)
			{
				if (d.PrimiumBoostBoxOpenTime.Date == now.Date)
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "today's box is open");
				List<int> boxes = new List<int>();
				foreach (Dictionary<string, string> row in m_Rules.Tables.Read("ShopBox"))
				{
					int box = Tables.Int(row, "Box");
					if (box != 2 && !boxes.Contains(box))
						boxes.Add(box);
				}
				d.PrimiumBoostSelectBox = boxes[m_Rules.Roll(boxes.Count)];
			}
			Web_ResPrimiumBoostGetBox res = new Web_ResPrimiumBoostGetBox();
			res.type = (int)_WebProtocol._Web_ResPrimiumBoostGetBox;
			res.nSelectBox = d.PrimiumBoostSelectBox;
			res.PrimiumBoostBoxOpenTime = d.PrimiumBoostBoxOpenTime;
			return res;
		}

		// 160 -> 161: the chosen box, at the player's grade.
		object BoostBoxOpen(Web_ReqPrimiumBoostBoxOpen req, Account account)
		{
			CAccountData d = account.Data;
			if (d.PrimiumBoostSelectBox == 0)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "no box chosen");
			Web_ResPrimiumBoostBoxOpen res = new Web_ResPrimiumBoostBoxOpen();
			res.type = (int)_WebProtocol._Web_ResPrimiumBoostBoxOpen;
			res.nBox = d.PrimiumBoostSelectBox;
			res.nBoxGold = m_Rules.OpenBox(d, d.PrimiumBoostSelectBox, d.nLevel);
			d.PrimiumBoostSelectBox = 0;
			d.PrimiumBoostBoxOpenTime = StandInServers.Now();
			res.Inventory = d.InventoryItem;
			res.nCoin = d.nCoin;
			res.nDiamond = d.nDiamond;
			res.PrimiumBoostBoxOpenTime = d.PrimiumBoostBoxOpenTime;
			return res;
		}

		// 148 -> 149: an unexpired mail of the account, once: goodstype 1 gold, 2 diamonds, 3 box
		// `goods` at the player's grade, 4 item `goods`, goodscount of each.
		object MailItem(string data)
		{
			WEB_ReqWebMailItem req = JsonConvert.DeserializeObject<WEB_ReqWebMailItem>(data);
			Web_Error error;
			Account account = m_Rules.ById(req.AccountUID, out error);
			if (account == null)
				return error;
			CMailItem mail = account.Mail.Find(m => m.idx == req.mailitemidx && m.ItemexpireTime > StandInServers.Now());
			if (mail == null)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "no such mail");
			CAccountData d = account.Data;
			WEB_ResWebMailItem res = new WEB_ResWebMailItem();
			res.type = (int)_WebProtocol._WEB_ResWebMailItem;
			res.AccountID = account.AccountUID;
			if (mail.goodstype == 1)
				d.nCoin += mail.goodscount;
			else if (mail.goodstype == 2)
				d.nDiamond += mail.goodscount;
			else if (mail.goodstype == 3)
			{
				res.nBox = mail.goods;
				res.nBoxGold = m_Rules.OpenBox(d, mail.goods, d.nLevel);
			}
			else if (mail.goodstype == 4 && m_Rules.Rarity(mail.goods) != 0)
				LobbyRules.AddItem(d, mail.goods, mail.goodscount);
			else
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "mail holds nothing known");
			account.Mail.Remove(mail);
			res.webitem = mail.idx;
			res.Inventory = d.InventoryItem;
			res.nDiamond = d.nDiamond;
			res.nCoin = d.nCoin;
			return res;
		}

		// 156 -> 157: until the event's end, goal `slot` (as PopUpLaunchingEvent checks it) met and
		// not yet claimed: its bit is set and the System row LAUNCH_EVENT_REWARD_<slot+1> paid (p1
		// gold, p2 diamonds).
		object LaunchingEvent(Web_ReqLaunchingEvent req, Account account)
		{
			CAccountData d = account.Data;
			if (StandInServers.Now() >= LobbyRules.LaunchEventEnd)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "the launch event is over");
			if (req.slot < 0 || req.slot > 5 || (d.LaunchingEvent_180400_Reward & (1 << req.slot)) != 0 || !GoalMet(d, req.slot))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "goal not met or claimed");
			d.LaunchingEvent_180400_Reward |= 1 << req.slot;
			d.nCoin += m_Rules.Setting("LAUNCH_EVENT_REWARD_" + (req.slot + 1), 1);
			d.nDiamond += m_Rules.Setting("LAUNCH_EVENT_REWARD_" + (req.slot + 1), 2);
			Web_ResLaunchingEvent res = new Web_ResLaunchingEvent();
			res.type = (int)_WebProtocol._Web_ResLaunchingEvent;
			res.Coin = d.nCoin;
			res.Diamond = d.nDiamond;
			res.Reward = d.LaunchingEvent_180400_Reward;
			res.Win = d.LaunchingEvent_180400_Win;
			res.UseCoin = d.LaunchingEvent_180400_UseCoin;
			return res;
		}

		bool GoalMet(CAccountData d, int slot)
		{
			switch (slot)
			{
			case 0:
				return d.LaunchingEvent_180400_Win >= 3;
			case 1:
				foreach (stItem item in d.InventoryItem.Values)
				{
					if (item.nIndex <= FN.MAX_ITEMCARD && item.nLevel >= 5)
						return true;
				}
				return false;
			case 2:
				return d.LaunchingEvent_180400_UseCoin >= 10000;
			case 3:
				return d.nInventoryCardMaxSlot == 2;
			case 4:
				return d.nBestLevel >= 4;
			default:
				foreach (Dictionary<string, string> row in m_Rules.Tables.Read("Monster"))
				{
					if (Tables.Int(row, "Level") == 1 && Tables.Int(row, "OpenGrade") != 0 && !d.InventoryItem.ContainsKey(Tables.Int(row, "Group")))
						return false;
				}
				return true;
			}
		}

		// 150 -> 151: after the cool-down, the gold of the player's grade (UserGrade ADCoin, not the
		// client's figure); the next ad after AD_REWARD_COOLTIME minutes.
		object AdReward(Web_ReqAdReward req, Account account)
		{
			CAccountData d = account.Data;
			DateTime now = StandInServers.Now();
			if (d.ADTime > now)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "the next ad is not due");
			int gold = Tables.Int(Row("UserGrade", "Level", d.nLevel), "ADCoin");
			d.nCoin += gold;
			d.ADTime = now.AddMinutes(m_Rules.Setting("AD_REWARD_COOLTIME"));
			Web_ResAdReward res = new Web_ResAdReward();
			res.type = (int)_WebProtocol._Web_ResAdReward;
			res.AccountUID = account.AccountUID;
			res.TotalGold = d.nCoin;
			res.TotalDiamond = d.nDiamond;
			res.ADTime = d.ADTime;
			res.AddGold = gold;
			return res;
		}

		// 112: BoxType 1 the free box, every FN.OPEN_TIME_FREE_BOX (the next one sooner by the
		// box-time event) -> 113; BoxType 2 the crown box at 20 mission points, every 12 hours -> 118.
		object OpenBox(Web_ReqOpenBox req, Account account)
		{
			CAccountData d = account.Data;
			DateTime now = StandInServers.Now();
			if (req.BoxType == 1)
			{
				if (now - d.FreeBoxTime < FN.OPEN_TIME_FREE_BOX)
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "the free box is not ready");
				d.FreeBoxTime = now - TimeSpan.FromSeconds((int)(FN.OPEN_TIME_FREE_BOX.TotalSeconds * m_Rules.EventBoxOpen(now) / 100));
				m_Rules.OpenBox(d, 2, d.nLevel);
				return m_Rules.Inventory(account);
			}
			if (req.BoxType != 2)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "no box type " + req.BoxType);
			if (d.MissionPoint < 20 || now - d.MissionBoxTime < FN.OPEN_TIME_CROWN_BOX)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "the crown box is not ready");
			d.MissionPoint = 0;
			d.MissionBoxTime = now;
			m_Rules.OpenBox(d, m_Rules.Setting("CROWN_BOX"), d.nLevel);
			return WarBoxes(account);
		}

		// 117 -> 118. A war box unlocks in its open time (FN: 1 old, 3 iron, 4 silver, others gold),
		// cut by the box-time event and halved by the boost: the start is set back by the cut, so
		// that the client's count-down, which runs on the full time, ends when the box is ready.
		// OpenNow 0 starts it (one at a time) or collects it when ready; 1 opens it now for 1
		// diamond plus one each 10 minutes left; 2 opens it now for a watched ad. The legacy body
		// names the slot BoxType.
		object OpenWarBox(string data)
		{
			JObject json = JObject.Parse(data);
			Web_Error error;
			Account account = m_Rules.Session((long)json["AccountID"], (int)json["AccountLogin"], out error);
			if (account == null)
				return error;
			int slot = (int)(json["BoxSlot"] ?? json["BoxType"]);
			int openNow = (int?)json["OpenNow"] ?? 0;
			CAccountData d = account.Data;
			DateTime now = StandInServers.Now();
			if (slot < 0 || slot >= d.RewardBox.Length || d.RewardBox[slot] == 0)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "no box in slot " + slot);
			TimeSpan full = OpenTime(d.RewardBox[slot]);
			TimeSpan time = full - TimeSpan.FromSeconds((int)(full.TotalSeconds * m_Rules.EventBoxOpen(now) / 100));
			if (LobbyRules.IsBoost(d, now))
				time = TimeSpan.FromSeconds((int)(time.TotalSeconds * 0.5));
			bool started = d.RewardOpenBoxTime[slot].Ticks != 0;
			TimeSpan left = started ? full - (now - d.RewardOpenBoxTime[slot]) : time;
			if (openNow == 0 && !started)
			{
				for (int i = 0; i < d.RewardBox.Length; i++)
				{
					if (i != slot && d.RewardBox[i] != 0 && d.RewardOpenBoxTime[i].Ticks != 0 && now - d.RewardOpenBoxTime[i] < OpenTime(d.RewardBox[i]))
						return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "another box is opening");
				}
				d.RewardOpenBoxTime[slot] = now - (full - time);
				return WarBoxes(account);
			}
			if (openNow == 0 && left > TimeSpan.Zero)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "the box is not ready");
			if (openNow == 1 && left > TimeSpan.Zero)
			{
				int price = 1 + (int)(left.TotalMinutes / 10);
				if (d.nDiamond < price)
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_NotEnough_Diamond, "needs " + price + " diamonds");
				d.nDiamond -= price;
			}
			else if (openNow > 2)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "OpenNow " + openNow);
			m_Rules.OpenBox(d, d.RewardBox[slot], d.RewardBoxLevel[slot]);
			d.RewardBox[slot] = 0;
			d.RewardBoxLevel[slot] = 0;
			d.RewardOpenBoxTime[slot] = default(DateTime);
			return WarBoxes(account);
		}

		static TimeSpan OpenTime(int box)
		{
			return box == 1 ? FN.OPEN_TIME_OLD_BOX : box == 3 ? FN.OPEN_TIME_IRON_BOX : box == 4 ? FN.OPEN_TIME_SILBER_BOX : FN.OPEN_TIME_GOLD_BOX;
		}

		// 118 overwrites the client's boxes, mission point and times: all of them are sent.
		static Web_ResOpenBoxWarReward WarBoxes(Account account)
		{
			CAccountData d = account.Data;
			Web_ResOpenBoxWarReward res = new Web_ResOpenBoxWarReward();
			res.type = (int)_WebProtocol._Web_ResOpenBoxWarReward;
			res.AccountID = account.AccountUID;
			res.Inventory = d.InventoryItem;
			res.nDiamond = d.nDiamond;
			res.nCoin = d.nCoin;
			res.MissionPoint = d.MissionPoint;
			res.MissionBoxTime = d.MissionBoxTime;
			res.RewardBox = d.RewardBox;
			res.RewardBoxTime = d.RewardOpenBoxTime;
			return res;
		}

		Dictionary<string, string> Row(string table, string key, int value)
		{
			Dictionary<string, string> row = m_Rules.Row(table, key, value);
			if (row == null)
				throw new InvalidOperationException(table + " table has no " + key + " " + value);
			return row;
		}
	}
}

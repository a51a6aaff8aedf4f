// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// The lobby's shop on /game: the daily card offers (list, paid refresh, buying copies with gold),
// boxes and gold for diamonds, and the store purchases (diamond packs, premium boost, limited
// offers) once the store's receipt has come.
using System;
using System.Collections.Generic;
using WebServer;

namespace Servers
{
	internal sealed class ShopHandlers
	{
		const string Endpoint = "game";
		// The gold amounts the shop's buttons send, in CoinPrice order.
		static readonly int[] GoldButtons = { 1000, 2000, 5250, 11000, 24000, 65000 };
		static readonly Dictionary<string, int> DiamondPacks = new Dictionary<string, int>
		{
			{ "cash_100", 100 }, { "cash_260", 260 }, { "cash_550", 550 }, { "cash_1200", 1200 }, { "cash_3250", 3250 }, { "cash_7500", 7500 },
		};
		static readonly Dictionary<string, int> BoostDays = new Dictionary<string, int> { { "premium_15", 15 }, { "premium_30", 30 } };

		readonly LobbyRules m_Rules;
		readonly PurchaseLog m_Purchases;

		public ShopHandlers(WebState state)
		{
			m_Rules = new LobbyRules(state);
			m_Purchases = state.Purchases;
		}

		public void Register(WebDispatcher dispatcher)
		{
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqShopList, m_Rules.InSession<Web_ReqShopList>(ShopList));
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqBuyItem, m_Rules.InSession<Web_ReqBuyItem>(BuyItem));
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqBuyGold, m_Rules.InSession<Web_ReqBuyGold>(BuyGold));
			dispatcher.Add(Endpoint, _WebProtocol._Web_ReqBuyDiamon, m_Rules.InSession<Web_ReqBuyDiamon>(BuyDiamond));
		}

		// 108 -> 109. The day's four offers (two pieces of equipment, two monster cards, open at the
		// player's grade), new each day; a paid refresh (Diamond = 20 + (int)((r+2)^2 * 0.4) * 10,
		// r the refreshes so far today) draws new ones. nCount of an offer is the copies bought.
		object ShopList(Web_ReqShopList req, Account account)
		{
			CAccountData d = account.Data;
			DateTime now = StandInServers.Now();
			if (req.Diamond > 0)
			{
				int price = 20 + (int)((d.CardShopRefresh + 2) * (d.CardShopRefresh + 2) * 0.4) * 10;
				if (req.Diamond != price)
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "a refresh costs " + price);
				if (d.nDiamond < price)
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_NotEnough_Diamond, "needs " + price + " diamonds");
				d.nDiamond -= price;
				d.CardShopRefresh++;
				d.CardShopList = NewOffers(d.nLevel);
			}
			else if (d.CardShopList.Count != 4 || d.CardShopTime.Date.AddDays(1) <= now)
			{
				d.CardShopTime = now.Date;
				d.CardShopRefresh = 0;
				d.CardShopList = NewOffers(d.nLevel);
			}
			Web_ResShopList res = new Web_ResShopList();
			res.type = (int)_WebProtocol._Web_ResShopList;
			res.AccountID = account.AccountUID;
			res.Shoptype = 0;
			res.limitTime = d.CardShopTime;
			res.Refresh = d.CardShopRefresh;
			res.TotalDiamond = d.nDiamond;
			res.ShopItem = d.CardShopList;
			return res;
		}

		List<stItem> NewOffers(int grade)
		{
			List<int> equipment = new List<int>(), cards = new List<int>();
			foreach (KeyValuePair<int, int> item in m_Rules.Unlocked(grade))
				(item.Key < FN.MAX_ITEMCARD ? equipment : cards).Add(item.Key);
			if (equipment.Count < 2 || cards.Count < 2)
				throw new InvalidOperationException("grade " + grade + " opens fewer than 2 items or cards");
			List<stItem> offers = new List<stItem>();
			foreach (List<int> pool in new[] { equipment, cards })
			{
				for (int i = 0; i < 2; i++)
				{
					int pick = m_Rules.Roll(pool.Count);
					offers.Add(new stItem(pool[pick], 1, 0));
					pool.RemoveAt(pick);
				}
			}
			return offers;
		}

		// 110 -> 113. Shoptype 0: copies of today's offer BuyItem for gold, at most the rarity's
		// stock (FN.SHOP_MAX_CARD_RARITY_COUNT) a day, each copy dearer (DataManager.CardPrice's
		// rule); the gold counts for the launch event until its end. Shoptype 1: box 4, 5 or 6 for
		// the diamonds of ShopBoxPrice card1, card2 or card3 at the player's grade. As the client
		// counts them (SceneShop): each copy bought adds 1 to achievement 10, each box 1 to 11.
		object BuyItem(Web_ReqBuyItem req, Account account)
		{
			CAccountData d = account.Data;
			DateTime now = StandInServers.Now();
			if (req.Shoptype == 1)
			{
				if (req.BuyItem < 4 || req.BuyItem > 6)
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "no box " + req.BuyItem + " in the shop");
				int price = Tables.Int(m_Rules.Row("ShopBoxPrice", "Level", d.nLevel), "card" + (req.BuyItem - 3));
				if (d.nDiamond < price)
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_NotEnough_Diamond, "needs " + price + " diamonds");
				d.nDiamond -= price;
				m_Rules.OpenBox(d, req.BuyItem, d.nLevel);
				account.Achievement.AchievementList[(int)ACHIEVEMENT_TYPE.OPEN_BOX].Count++;
				return m_Rules.Inventory(account);
			}
			stItem offer = d.CardShopTime.Date.AddDays(1) > now ? d.CardShopList.Find(o => o.nIndex == req.BuyItem) : null;
			if (req.Shoptype != 0 || offer == null)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_ShopListTimeLate, "not on today's offers");
			int rarity = m_Rules.Rarity(offer.nIndex);
			if (req.BuyCount < 1 || offer.nCount + req.BuyCount > FN.SHOP_MAX_CARD_RARITY_COUNT[rarity])
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Contents, "sold out");
			int gold = 0;
			for (int i = offer.nCount; i < offer.nCount + req.BuyCount; i++)
				gold += FN.SHOP_MAX_CARD_RARITY_BASEPRICE[rarity] + FN.SHOP_MAX_CARD_RARITY_PRICE[rarity] * i;
			Web_Error error = LobbyRules.Spend(d, gold, now);
			if (error != null)
				return error;
			offer.nCount += req.BuyCount;
			LobbyRules.AddItem(d, offer.nIndex, req.BuyCount);
			account.Achievement.AchievementList[(int)ACHIEVEMENT_TYPE.GOODS_BUY].Count += req.BuyCount;
			return m_Rules.Inventory(account);
		}

		// 132 -> 136: a CoinPrice row, found by its gold or by the button's place, for its diamonds.
		object BuyGold(Web_ReqBuyGold req, Account account)
		{
			CAccountData d = account.Data;
			Dictionary<string, string> row = m_Rules.Row("CoinPrice", "coin", req.BuyGold) ?? m_Rules.Row("CoinPrice", "Index", Array.IndexOf(GoldButtons, req.BuyGold) + 1);
			if (row == null)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_Invalid_ParamData, "no gold pack of " + req.BuyGold);
			int jewel = Tables.Int(row, "jewel");
			if (d.nDiamond < jewel)
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_NotEnough_Diamond, "needs " + jewel + " diamonds");
			d.nDiamond -= jewel;
			d.nCoin += Tables.Int(row, "coin");
			Web_ResBuyGold res = new Web_ResBuyGold();
			res.type = (int)_WebProtocol._Web_ResBuyGold;
			res.AccountUID = account.AccountUID;
			res.TotalGold = d.nCoin;
			res.TotalDiamond = d.nDiamond;
			return res;
		}

		// 133: a store purchase, credited once per order with the server's own amounts: a diamond
		// pack -> 137; premium boost, 15 or 30 days more -> 162; a LimitedGoods offer (the 1xx ones
		// once, the 2xx ones again after 14 days): its gold, diamonds and box -> 134.
		object BuyDiamond(Web_ReqBuyDiamon req, Account account)
		{
			if (string.IsNullOrEmpty(req.SKU) || string.IsNullOrEmpty(req.Token) || string.IsNullOrEmpty(req.orderId))
				return LobbyRules.Refuse(_Web_Error_Code._Web_Error_GoogleInApp1, "no receipt");
			CAccountData d = account.Data;
			DateTime now = StandInServers.Now();
			int amount, days;
			if (DiamondPacks.TryGetValue(req.SKU, out amount))
			{
				if (!m_Purchases.Record(account.AccountUID, req.SKU, req.orderId))
					return Credited();
				d.nDiamond += amount;
				Web_ResBuyDiamon res = new Web_ResBuyDiamon();
				res.type = (int)_WebProtocol._Web_ResBuyDiamon;
				res.AccountUID = account.AccountUID;
				res.TotalDiamond = d.nDiamond;
				return res;
			}
			if (BoostDays.TryGetValue(req.SKU, out days))
			{
				if (!m_Purchases.Record(account.AccountUID, req.SKU, req.orderId))
					return Credited();
				d.PrimiumBoostExpireTime = (d.PrimiumBoostExpireTime > now ? d.PrimiumBoostExpireTime : now).AddDays(days);
				Web_ResUpdatePrimiumBoostTime res = new Web_ResUpdatePrimiumBoostTime();
				res.type = (int)_WebProtocol._Web_ResUpdatePrimiumBoostTime;
				res.PrimiumBoostExpireTime = d.PrimiumBoostExpireTime;
				res.PrimiumBoostBoxOpenTime = d.PrimiumBoostBoxOpenTime;
				return res;
			}
			foreach (Dictionary<string, string> row in m_Rules.Tables.Read("LimitedGoods"))
			{
				if (row["item_id"] != req.SKU)
					continue;
				DateTime bought;
				if (d.LimitGoods.TryGetValue(req.SKU, out bought) && (Tables.Int(row, "Index") < 200 || (now - bought).TotalDays < 14))
					return LobbyRules.Refuse(_Web_Error_Code._Web_Error_GoogleInApp3, "offer already bought");
				if (!m_Purchases.Record(account.AccountUID, req.SKU, req.orderId))
					return Credited();
				d.nCoin += Tables.Int(row, "Coin");
				d.nDiamond += Tables.Int(row, "Jewel");
				Web_ResLimitedGoods res = new Web_ResLimitedGoods();
				res.type = (int)_WebProtocol._Web_ResLimitedGoods;
				res.AccountID = account.AccountUID;
				res.nBox = Tables.Int(row, "box");
				if (res.nBox != 0)
					res.nBoxGold = m_Rules.OpenBox(d, res.nBox, Tables.Int(row, "box_level") == 0 ? d.nLevel : Tables.Int(row, "box_level"));
				d.LimitGoods[req.SKU] = now;
				res.LimitGoods = d.LimitGoods;
				res.Inventory = d.InventoryItem;
				res.nDiamond = d.nDiamond;
				res.nCoin = d.nCoin;
				return res;
			}
			return LobbyRules.Refuse(_Web_Error_Code._Web_Error_GoogleInApp4, "no product " + req.SKU);
		}

		static Web_Error Credited()
		{
			return LobbyRules.Refuse(_Web_Error_Code._Web_Error_GoogleInApp2, "order already credited");
		}
	}
}

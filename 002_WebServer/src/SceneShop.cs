/*
 * Runs the in-game shop screen. ShowPage switches between its pages: 0 premium, 1 card, 2 box, 3
 * crystal and 4 coin. Popups confirm each purchase before it goes to LobbyManager or
 * BilingManager. BuildShop takes the server's shop list, keeps it in m_ShopData and lays out two
 * equipment and two monster cards priced through DataManager. BuyPopup then records the chosen
 * card, and PopbuyItem or PopbuyAllItem buy from it, write the new count back into m_ShopData and
 * call BuildShop again. Update recolours price labels when GD.AccountData coin or diamond totals
 * change and calls TimerSec once a second for the countdowns. Each popup method stores its slot,
 * price or SKU in fields that its confirm handler reads, so the popup must open before its confirm
 * handler runs.
 */
using UnityEngine;
using System;

public class SceneShop : MonoBehaviour
{
	public GameObject 	m_PopupCardRefresh;
	public UILabel		m_PopupCardRefreshDiamondLabel;
	public UILabel		m_CardRefreshDiamondLabel;
	/// <summary>
	/// Diamond cost of a card-shop refresh. BuildShop computes it, and PopupCardRefresh and
	/// ShopRefreshDiamond check it. It stays 0 until BuildShop first runs.
	/// </summary>
	int 				m_CardRefreshDiamond;
	public UILabel[]	m_PremiumBoostPriceLabel;

	public GameObject	m_PopupCrystal;
	public UILabel		m_PopupCrystalCount;
	public UILabel		m_PopupCrystalPrice;
	public GameObject[]	m_PopupCrystalIcon;

	public GameObject	m_PopupCoin;
	public UILabel		m_PopupCoinCount;
	public UILabel		m_PopupPrice;
	public GameObject[]	m_PopupIcon;
	
	public GameObject	m_PopupBuy;
	public UIEquipItem	m_PopupEquipCard;
	public UICardItem	m_PopupMonsterCard;
	public UILabel		m_PopupOneCnt;
	public UILabel		m_PopupOnePrice;
	/// <summary>
	/// Coin price of the one-card option in the buy popup. BuyPopup sets it so that Update can
	/// recolour m_PopupOnePrice when the coin total changes.
	/// </summary>
	public int			m_PopupOnePriceCoin;
	public UILabel		m_PopupAllCnt;
	public UILabel		m_PopupAllPrice;
	/// <summary>
	/// Coin price of the buy-all option, kept for the same recolouring in Update.
	/// </summary>
	public int			m_PopupAllPriceCoin;
	public UILabel		m_PopupBuyCnt;
	
	public UIEquipItem[]		m_equipItem;
	public UILabel[]			m_EquipItemPrice;
	/// <summary>
	/// Coin prices of the two equipment slots, reallocated on each BuildShop call. A sold-out slot
	/// keeps 0, so Update paints its label white.
	/// </summary>
	public int[]				m_EquipItemPriceCoin;
	public GameObject[] 		m_equipItemSoldout;
	
	public UICardItem[]		m_carditem;
	public UILabel[]		m_carditemPrice;
	/// <summary>
	/// Coin prices of the two monster slots, with the same sold-out rule as m_EquipItemPriceCoin.
	/// </summary>
	public int[]			m_carditemPriceCoin;
	public GameObject[] 	m_carditemSoldout;
	public UILabel			m_PremiumBoostTimeLabel;
	
	LobbyManager 			lobbymanager;
	/// <summary>
	/// Finds the LobbyManager in the scene on first use and caches it. The buy handlers call
	/// through this property, while other methods use LobbyManager.Inst().
	/// </summary>
	private LobbyManager Lobby {
		get {
			if (lobbymanager == null) {lobbymanager = FindObjectOfType(typeof(LobbyManager)) as LobbyManager;}
			return lobbymanager;
		}
	}

	public ShopCardItem[]	m_ShopCardList;

	/// <summary>
	/// Set in Awake, so Inst() returns null until a SceneShop has awakened, and after that the most
	/// recently awakened one.
	/// </summary>
	private static SceneShop m_Instance = null;
	public static SceneShop Inst()
	{
		return m_Instance;
	}	
	
	void Awake()
	{
		m_Instance = this;
	}	

	/// <summary>
	/// Fills the coin tab for the six price tiers, which DataManager numbers 1 to 6 while the label
	/// arrays use 0 to 5. It then hides both buy popups and turns off the BoxCollider2D on the shop
	/// card widgets.
	/// </summary>
	void Start()
	{
		for (int i=0; i <6; i++)
		{
			STRUCT_COINPRICE data = DataManager.Inst().GetCoinPrice(i+1);
			m_CoinTabCoinCount[i].text = data.coin.ToString("n0");
			m_CoinTabJewelCount[i].text = data.jewel.ToString("n0");
		}
		m_PopupBuy.SetActive(false);
		m_PopupBox.SetActive(false);
		
		for( int i = 0; i < m_carditem.Length; ++i ) {
			BoxCollider2D collider2d = m_equipItem[i].GetComponent<BoxCollider2D>();
			if( collider2d != null )	collider2d.enabled = false;
		}
		for( int i = 0; i < m_carditem.Length; ++i ) {
			BoxCollider2D collider2d = m_carditem[i].GetComponent<BoxCollider2D>();
			if( collider2d != null )	collider2d.enabled = false;
		}
	}	
	
	/// <summary>
	/// Opens the refresh confirmation only when GD.AccountData.nDiamond is at least
	/// m_CardRefreshDiamond. Otherwise the tap does nothing.
	/// </summary>
	public void PopupCardRefresh()
	{
		if (m_CardRefreshDiamond > GD.AccountData.nDiamond)
			return;
		m_PopupCardRefresh.SetActive(true);
	}
	
	public void PopupCardRefreshClose() {m_PopupCardRefresh.SetActive(false);}
	
	/// <summary>
	/// Last coin and diamond totals seen by Update. Colours are recomputed only when the live total
	/// differs, so starting at 0 means a first pass happens only if a total is non-zero.
	/// </summary>
	int m_CheckCoin = 0;
	int m_CheckDiamond = 0;
	void Update()
	{
		// m_EventSecTime starts at 0, so TimerSec runs on the first frame and then at most once
		// per second of Time.time.
		if (m_EventSecTime < Time.time)
		{
			TimerSec();
			m_EventSecTime = Time.time + 1.0f;
		}
		
		// A price turns red when it exceeds GD.AccountData.nCoin. A price equal to the coin total
		// counts as affordable and stays white.
		if (m_CheckCoin != GD.AccountData.nCoin)
		{
			for (int i=0; i<m_EquipItemPriceCoin.Length; i++)
			{
				if (m_EquipItemPriceCoin[i] <= GD.AccountData.nCoin)
					m_EquipItemPrice[i].color = Color.white;
				else
					m_EquipItemPrice[i].color = Color.red;
			}
			for (int i=0; i<m_carditemPriceCoin.Length; i++)
			{
				if (m_carditemPriceCoin[i] <= GD.AccountData.nCoin)
					m_carditemPrice[i].color = Color.white;
				else
					m_carditemPrice[i].color = Color.red;
			}
			if (m_PopupAllPriceCoin <= GD.AccountData.nCoin) m_PopupAllPrice.color = Color.white;
			else m_PopupAllPrice.color = Color.red;
			if (m_PopupOnePriceCoin <= GD.AccountData.nCoin) m_PopupOnePrice.color = Color.white;
			else m_PopupOnePrice.color = Color.red;

			
			m_CheckCoin = GD.AccountData.nCoin;
		}
		
		// Recolours the diamond costs of coin tiers 1 to 6 against the current diamond total.
		if (m_CheckDiamond != GD.AccountData.nDiamond)
		{
			for (int i=0; i<6; i++)
			{
				STRUCT_COINPRICE data = DataManager.Inst().GetCoinPrice(i+1);
				if (GD.AccountData.nDiamond < data.jewel)
				{
					m_CoinTabJewelCount[i].color = Color.red;
				}
				else
					m_CoinTabJewelCount[i].color = Color.white;
				
			}
			m_CheckDiamond = GD.AccountData.nDiamond;
		}
	}	
	

	/// <summary>
	/// Each time the shop is shown, the box tab is reset for the account level. The arena labels
	/// get the grade ID as their localisation key, and the three box prices are reloaded and
	/// coloured red when diamonds fall below them. PopbuyBox1..3 and ShowPage later check the
	/// m_ShopboxPrice read here.
	/// </summary>
	void OnEnable()
	{
		LobbyManager.Inst().m_MyMp = GD.GetUserMP();
		m_PopupBuy.SetActive(false);
		m_PopupBox.SetActive(false);
		
		string grade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel).ID;
		
		for (int i=0; i<m_BoxArenaName.Length; i++)
		{
			m_BoxArenaName[i].key = grade;
		}
		m_PopupboxArena.key = grade;
		
		m_ShopboxPrice = DataManager.Inst().GetShopBoxPrice(GD.AccountData.nLevel);
		m_BoxPrice[0].text = m_ShopboxPrice.card1.ToString("n0");
		m_BoxPrice[1].text = m_ShopboxPrice.card2.ToString("n0");
		m_BoxPrice[2].text = m_ShopboxPrice.card3.ToString("n0");
		
		if (GD.AccountData.nDiamond < m_ShopboxPrice.card1)
			m_BoxPrice[0].color = Color.red;
		else
			m_BoxPrice[0].color = Color.white;
		if (GD.AccountData.nDiamond < m_ShopboxPrice.card2)
			m_BoxPrice[1].color = Color.red;
		else
			m_BoxPrice[1].color = Color.white;
		if (GD.AccountData.nDiamond < m_ShopboxPrice.card3)
			m_BoxPrice[2].color = Color.red;
		else
			m_BoxPrice[2].color = Color.white;
		
	}
	void OnDisable()
	{
	}
	
	public UILocalize[]	m_BoxArenaName;

	public UILabel[]	m_BoxPrice;

	/// <summary>
	/// slot 0 to 5 selects coin tier slot+1, and the popup opens only if the account has enough
	/// diamonds for that tier. The label shows data.coin, but PopupCoinBil grants the count passed
	/// in by the PopbuyGold handler, along with its UAdbrix code.
	/// </summary>
	private void	PopupCoin(int slot, int count, string code)
	{
		STRUCT_COINPRICE data = DataManager.Inst().GetCoinPrice(slot+1);
		if (GD.AccountData.nDiamond < data.jewel)
			return;
		m_buyCoin = count;
		m_uadbrixBuyCode = code;

		// Shows only the icon that matches slot.
		for (int i=0; i<m_PopupIcon.Length; i++)
		{
			if (i == slot)
				m_PopupIcon[i].SetActive(true);
			else
				m_PopupIcon[i].SetActive(false);
		}
		m_PopupCoinCount.text = data.coin.ToString("n0");
		m_PopupPrice.text = data.jewel.ToString("n0");
		m_PopupCoin.SetActive(true);
	}
	
	/// <summary>
	/// Uses m_buyCoin and m_uadbrixBuyCode from the last PopupCoin call. Without an earlier call it
	/// passes 0 and an empty code.
	/// </summary>
	public void PopupCoinBil()
	{
		LobbyManager.Inst().BuyGold(m_buyCoin);
		UAdbrix.Buy(m_uadbrixBuyCode);
		UAdbrix.UserSession(m_uadbrixBuyCode);

		m_PopupCoin.SetActive(false);
	}
	
	public void PopupCoinBilClose()
	{
		m_PopupCoin.SetActive(false);
	}
	
	/// <summary>
	/// Set by PopupCoin for PopupCoinBil.
	/// </summary>
	string m_uadbrixBuyCode = string.Empty;
	int m_buyCoin;
	public UILabel[] m_GooglePriceLabel;
	/// <summary>
	/// Searches the Google inventory for SKU, and if no product matches, no popup opens. On a match
	/// it shows the localized store price, the icon for slot and the crystal count from the local
	/// table (slot 2 shows 550). It also keeps SKU for PopbuyCrystalBil.
	/// </summary>
	private void	PopbuyCrystal(int slot, string SKU)
	{
		bool found = false;
		foreach (GoogleProductTemplate	product in AndroidInAppPurchaseManager.Client.Inventory.Products)
		{
			if( product.SKU.Equals(SKU) )
			{
				found = true;
				m_PopupCrystalPrice.text = product.LocalizedPrice;
			}
			
		}
		if (!found)
			return;
		for (int i=0; i<m_PopupCrystalIcon.Length; i++)
		{
			if (i == slot)
				m_PopupCrystalIcon[i].SetActive(true);
			else
				m_PopupCrystalIcon[i].SetActive(false);
		}
		// Crystal counts for slots 0 to 5, in the same order as the SKUs passed by
		// PopbuyCrystal1..6.
		int[] cost = new int[] { 100,260,550,1200,3250,7500 };
		m_PopupCrystalCount.text = cost[slot].ToString("n0");
		
		m_PopupSKU = SKU;
		m_PopupCrystal.SetActive(true);
	}
	
	public void PopbuyCrystalClose()
	{
		m_PopupCrystal.SetActive(false);
	}
	
	/// <summary>
	/// Empty until a crystal popup has opened, and PopbuyCrystalBil refuses to buy while it is
	/// empty.
	/// </summary>
	string m_PopupSKU = string.Empty;
	public void PopbuyCrystalBil()
	{
		if (m_PopupSKU.Equals(string.Empty))
			return;
		
		// Hides the popup before starting the purchase. m_PopupSKU is kept, so confirming again
		// without a new popup repeats the same SKU.
		m_PopupCrystal.SetActive(false);
		BilingManager.purchase(m_PopupSKU);
	}
	
	public void PopbuyCrystal1()
	{
		PopbuyCrystal(0, "cash_100");
	}
	
	public void PopbuyCrystal2()
	{
		PopbuyCrystal(1, "cash_260");
	}
	
	public void PopbuyCrystal3()
	{
		PopbuyCrystal(2, "cash_550");
	}
	
	public void PopbuyCrystal4()
	{
		PopbuyCrystal(3, "cash_1200");
	}
	
	public void PopbuyCrystal5()
	{
		PopbuyCrystal(4, "cash_3250");
	}
	
	public void PopbuyCrystal6()
	{
		PopbuyCrystal(5, "cash_7500");
	}
	
	/// <summary>
	/// Premium purchases go straight to BilingManager with no confirmation popup. OnPremium fills
	/// their price labels.
	/// </summary>
	public void PremiumBoost_15day()
	{
		BilingManager.purchase("premium_15");
	}
	
	public void PremiumBoost_30day()
	{
		BilingManager.purchase("premium_30");
	}
	
	/// <summary>
	/// Each gold button passes PopupCoin its tier slot, the coin amount to grant and its UAdbrix
	/// code.
	/// </summary>
	public void PopbuyGold1()
	{
		PopupCoin(0, 1000, "buy_coin1");
	}
	public void PopbuyGold2()
	{
		PopupCoin(1, 2000, "buy_coin2");
	}
	public void PopbuyGold3()
	{
		PopupCoin(2, 5250, "buy_coin3");
	}
	public void PopbuyGold4()
	{
		PopupCoin(3, 11000, "buy_coin4");
	}
	public void PopbuyGold5()
	{
		PopupCoin(4, 24000, "buy_coin5");
	}
	public void PopbuyGold6()
	{
		PopupCoin(5, 65000, "buy_coin6");
	}
	
	
	/// <summary>
	/// Adds 1000 to the local coin total only, and Update recolours the prices on the next frame.
	/// </summary>
	public void	OnAddCoin()
	{
		Debug.Log("OnAddCoin");
		GD.AccountData.nCoin = GD.AccountData.nCoin + 1000;
	}
	
	/// <summary>
	/// Adds 1000 to the local diamond total only.
	/// </summary>
	public void	OnAddCrystal()
	{
		Debug.Log("OnAddCrystal");
		GD.AccountData.nDiamond = GD.AccountData.nDiamond + 1000;
	}
	
	/// <summary>
	/// Rechecks the diamond cost and asks LobbyManager to refresh. It then reports a UAdbrix
	/// session named for the refresh this will be. With CardShopRefresh at 2 it sends
	/// buy_Refresh_3, and from a count of 5 upward it sends buy_Refresh_6over.
	/// </summary>
	public void ShopRefreshDiamond()
	{
		if (m_CardRefreshDiamond > GD.AccountData.nDiamond)
			return;
		
		LobbyManager.Inst().ShopRefreshDiamond(m_CardRefreshDiamond);
		int Refresh = GD.AccountData.CardShopRefresh + 1;
		if (Refresh < 6)
		{
			UAdbrix.UserSession(string.Format("buy_Refresh_{0}", Refresh));
		}
		else
		{
			UAdbrix.UserSession("buy_Refresh_6over");
		}
		m_PopupCardRefresh.SetActive(false);
	}
	//갱신된 card와 coin을 반영한다.
	public void BuildShop(WebServer.Web_ResShopList res)
	{
		// Kept so that OnCard and both buy handlers can rebuild the layout later.
		m_ShopData = res;

		// Refresh cost grows with the square of the refresh count, and the product is truncated
		// before the times ten. For CardShopRefresh 0, 2*2*0.4 = 1.6 becomes 1, so the cost is
		// 20+10 = 30. For 1, 3.6 becomes 3 and the cost is 50; for 3 it is 10, giving 120.
		m_CardRefreshDiamond = 20 + (int)((GD.AccountData.CardShopRefresh + 2) * (GD.AccountData.CardShopRefresh + 2) * 0.4) * 10;
		// White needs the cost strictly below the diamond total, while PopupCardRefresh and
		// ShopRefreshDiamond accept an equal total.
		if (m_CardRefreshDiamond < GD.AccountData.nDiamond)
		{
			m_PopupCardRefreshDiamondLabel.color = Color.white;
			m_CardRefreshDiamondLabel.color = Color.white;
		}
		else
		{
			m_PopupCardRefreshDiamondLabel.color = Color.red;
			m_CardRefreshDiamondLabel.color = Color.red;
		}
		m_PopupCardRefreshDiamondLabel.text = m_CardRefreshDiamond.ToString("n0");
		m_CardRefreshDiamondLabel.text = m_CardRefreshDiamond.ToString("n0");

		// Fresh zeroed arrays, so any slot left sold out or unfilled below keeps a price of 0.
		m_EquipItemPriceCoin = new int[m_EquipItemPrice.Length];
		m_carditemPriceCoin = new int[m_carditemPrice.Length];
		
		// Only the date of limitTime is kept. TimerSec counts down to that date plus 24 hours.
		GD.AccountData.CardShopTime = new System.DateTime(res.limitTime.Year, res.limitTime.Month, res.limitTime.Day);
		
		// Only Shoptype 0 is laid out. Other types get only the refresh cost, the price arrays and
		// the shop date set above.
		if (res.Shoptype == 0)
		{
			GD.AccountData.CardShopList.Clear();
			// Copies up to four items before the count check below.
			for (int i=0; i<4 && i<res.ShopItem.Count; i++)
				GD.AccountData.CardShopList.Add(res.ShopItem[i]);
			
			// The card grid is shown only for exactly four items. With any other count every
			// m_ShopCardList entry is hidden, though CardShopList still gets the copied items.
			if (res.ShopItem.Count == 4)
			{
				for (int i=0; i<m_ShopCardList.Length; i++)
				{
					m_ShopCardList[i].gameObject.SetActive(true);
				}
				
				// Splits the four items by nIndex. Those below FN.MAX_ITEMCARD go to the equipment
				// pair and the rest to the monster pair, each pair capped at two. An owned copy
				// found by GD.FindInvenItem lends its nLevel to the displayed card.
				WebServer.stItem[] shopitem_cost = new WebServer.stItem[2];
				WebServer.stItem[] shopitem_common = new WebServer.stItem[2];
				int count_cost = 0;
				int count_common = 0;
				for (int i=0; i<4; i++)
				{
					WebServer.stItem card = res.ShopItem[i];
					WebServer.stItem invenItem = GD.FindInvenItem(card.nIndex);
					// A lookup result with nIndex 0 is treated as not owned.
					if (invenItem.nIndex != 0)
						card.nLevel = invenItem.nLevel;
					if (res.ShopItem[i].nIndex < FN.MAX_ITEMCARD)
					{
						if (count_cost < 2)
						{
							shopitem_cost[count_cost] = card;
							++count_cost;
						}
					}
					else
					{
						if (count_common < 2)
						{
							shopitem_common[count_common] = card;
							++count_common;
						}
					}
				}
				
				STRUCT_EQUIPITEM itemequip1 = DataManager.Inst().GetEquipItemData(shopitem_cost[0].nIndex);
				STRUCT_EQUIPITEM itemequip2 = DataManager.Inst().GetEquipItemData(shopitem_cost[1].nIndex);
				// Orders the pair so slot 0 holds the lower rarity. With rarities 3 and 1 the
				// second item goes first, and with equal rarities the second item also goes first.
				if (itemequip1.Rarity < itemequip2.Rarity)
				{
					m_equipItem[0].SetItemInfo(shopitem_cost[0], itemequip1);
					m_equipItem[1].SetItemInfo(shopitem_cost[1], itemequip2);
					m_ShopCardList[0].initShopItem(shopitem_cost[0]);
					m_ShopCardList[1].initShopItem(shopitem_cost[1]);
					// Cards left to buy are the per-rarity cap minus nCount, and CardPrice is
					// asked for one card at the current bought count. At 0 or below, the slot
					// shows the localized sold-out text and its overlay, and its price stays 0.
					int cnt = FN.SHOP_MAX_CARD_RARITY_COUNT[itemequip1.Rarity]-shopitem_cost[0].nCount;
					if (cnt > 0)
					{
						int nNeedCost = DataManager.Inst().CardPrice(itemequip1.Rarity, shopitem_cost[0].nCount,1);
						m_EquipItemPrice[0].text = nNeedCost.ToString("n0");
						
						if (nNeedCost <= GD.AccountData.nCoin)
							m_EquipItemPrice[0].color = Color.white;
						else
							m_EquipItemPrice[0].color = Color.red;
						
						m_EquipItemPriceCoin[0] = nNeedCost;
					
						m_equipItemSoldout[0].SetActive(false);
					}
					else
					{
						m_EquipItemPrice[0].text = Localization.Get("soldout");
						m_EquipItemPrice[0].color = Color.white;
						m_equipItemSoldout[0].SetActive(true);
					}
					
					cnt= FN.SHOP_MAX_CARD_RARITY_COUNT[itemequip2.Rarity]-shopitem_cost[1].nCount;
					if (cnt > 0)
					{
						int nNeedCost =  DataManager.Inst().CardPrice(itemequip2.Rarity, shopitem_cost[1].nCount,1);
						m_EquipItemPrice[1].text = nNeedCost.ToString("n0");
						
						if (nNeedCost <= GD.AccountData.nCoin)
							m_EquipItemPrice[1].color = Color.white;
						else
							m_EquipItemPrice[1].color = Color.red;
						
						m_equipItemSoldout[1].SetActive(false);
						m_EquipItemPriceCoin[1] = nNeedCost;
						
						
						
					}
					else
					{
						m_EquipItemPrice[1].text = Localization.Get("soldout");
						m_EquipItemPrice[1].color = Color.white;
						m_equipItemSoldout[1].SetActive(true);			
					}
				}
				else
				{
					// Same layout with the pair swapped, so price and sold-out indexes follow
					// display order, not server order.
					m_equipItem[0].SetItemInfo(shopitem_cost[1], itemequip2);
					m_equipItem[1].SetItemInfo(shopitem_cost[0], itemequip1);
					m_ShopCardList[0].initShopItem(shopitem_cost[1]);
					m_ShopCardList[1].initShopItem(shopitem_cost[0]);
					int cnt = FN.SHOP_MAX_CARD_RARITY_COUNT[itemequip2.Rarity]-shopitem_cost[1].nCount;
					if (cnt > 0)
					{
						int nNeedCost = DataManager.Inst().CardPrice(itemequip2.Rarity, shopitem_cost[1].nCount,1);
						m_EquipItemPrice[0].text = nNeedCost.ToString("n0");
						if (nNeedCost <= GD.AccountData.nCoin)
							m_EquipItemPrice[0].color = Color.white;
						else
							m_EquipItemPrice[0].color = Color.red;
						
						m_EquipItemPriceCoin[0] = nNeedCost;
						
						m_equipItemSoldout[0].SetActive(false);
					}
					else
					{
						m_EquipItemPrice[0].text = Localization.Get("soldout");
						m_EquipItemPrice[0].color = Color.white;
						m_equipItemSoldout[0].SetActive(true);
					}
					
					cnt= FN.SHOP_MAX_CARD_RARITY_COUNT[itemequip1.Rarity]-shopitem_cost[0].nCount;
					if (cnt > 0)
					{
						int nNeedCost =  DataManager.Inst().CardPrice(itemequip1.Rarity, shopitem_cost[0].nCount,1);
						m_EquipItemPrice[1].text = nNeedCost.ToString("n0");
						
						if (nNeedCost <= GD.AccountData.nCoin)
							m_EquipItemPrice[1].color = Color.white;
						else
							m_EquipItemPrice[1].color = Color.red;
						
						
						m_equipItemSoldout[1].SetActive(false);
						m_EquipItemPriceCoin[1] = nNeedCost;
						
						
					}
					else
					{
						m_EquipItemPrice[1].text = Localization.Get("soldout");
						m_EquipItemPrice[1].color = Color.white;
						m_equipItemSoldout[1].SetActive(true);				
					}
				}
				
				
				// The monster pair uses the same rarity ordering and sold-out rules, filling
				// m_carditem and m_ShopCardList entries 2 and 3.
				STRUCT_MONSTER itemMon1 = DataManager.Inst().GetMonsterData(shopitem_common[0].nIndex);
				STRUCT_MONSTER itemMon2 = DataManager.Inst().GetMonsterData(shopitem_common[1].nIndex);
				if (itemMon1.Rarity < itemMon2.Rarity)
				{
					m_carditem[0].SetItemInfo(shopitem_common[0].nIndex);
					m_carditem[1].SetItemInfo(shopitem_common[1].nIndex);
					m_ShopCardList[2].initShopItem(shopitem_common[0]);
					m_ShopCardList[3].initShopItem(shopitem_common[1]);
					int cnt = FN.SHOP_MAX_CARD_RARITY_COUNT[itemMon1.Rarity]-shopitem_common[0].nCount;
					if (cnt > 0)
					{
						int nNeedCost = DataManager.Inst().CardPrice(itemMon1.Rarity, shopitem_common[0].nCount,1);
						m_carditemPrice[0].text = nNeedCost.ToString("n0");
						
						if (nNeedCost <= GD.AccountData.nCoin)
							m_carditemPrice[0].color = Color.white;
						else
							m_carditemPrice[0].color = Color.red;
						
						m_carditemSoldout[0].SetActive(false);
						m_carditemPriceCoin[0] = nNeedCost;
					}
					else
					{
						m_carditemPrice[0].text = Localization.Get("soldout");
						m_carditemPrice[0].color = Color.white;
						m_carditemSoldout[0].SetActive(true);
					}
					
					cnt= FN.SHOP_MAX_CARD_RARITY_COUNT[itemMon2.Rarity]-shopitem_common[1].nCount;
					if (cnt > 0)
					{
						int nNeedCost =  DataManager.Inst().CardPrice(itemMon2.Rarity, shopitem_common[1].nCount,1);
						m_carditemPrice[1].text = nNeedCost.ToString("n0");
						
						if (nNeedCost <= GD.AccountData.nCoin)
							m_carditemPrice[1].color = Color.white;
						else
							m_carditemPrice[1].color = Color.red;
						
						m_carditemSoldout[1].SetActive(false);
						m_carditemPriceCoin[1] = nNeedCost;
					}
					else
					{
						m_carditemPrice[1].text = Localization.Get("soldout");
						m_carditemPrice[1].color = Color.white;
						m_carditemSoldout[1].SetActive(true);			
					}
				}
				else
				{
					m_carditem[0].SetItemInfo(shopitem_common[1].nIndex);
					m_carditem[1].SetItemInfo(shopitem_common[0].nIndex);
					m_ShopCardList[2].initShopItem(shopitem_common[1]);
					m_ShopCardList[3].initShopItem(shopitem_common[0]);
					int cnt = FN.SHOP_MAX_CARD_RARITY_COUNT[itemMon2.Rarity]-shopitem_common[1].nCount;
					if (cnt > 0)
					{
						int nNeedCost = DataManager.Inst().CardPrice(itemMon2.Rarity, shopitem_common[1].nCount,1);
						m_carditemPrice[0].text = nNeedCost.ToString("n0");
						
						if (nNeedCost <= GD.AccountData.nCoin)
							m_carditemPrice[0].color = Color.white;
						else
							m_carditemPrice[0].color = Color.red;
						
						m_carditemSoldout[0].SetActive(false);
						m_carditemPriceCoin[0] = nNeedCost;
					}
					else
					{
						m_carditemPrice[0].text = Localization.Get("soldout");
						m_carditemPrice[0].color = Color.white;
						m_carditemSoldout[0].SetActive(true);
					}
					
					cnt= FN.SHOP_MAX_CARD_RARITY_COUNT[itemMon1.Rarity]-shopitem_common[0].nCount;
					if (cnt > 0)
					{
						
						int nNeedCost =  DataManager.Inst().CardPrice(itemMon1.Rarity, shopitem_common[0].nCount,1);
						m_carditemPrice[1].text = nNeedCost.ToString("n0");
						
						if (nNeedCost <= GD.AccountData.nCoin)
							m_carditemPrice[1].color = Color.white;
						else
							m_carditemPrice[1].color = Color.red;
						
						m_carditemSoldout[1].SetActive(false);
						m_carditemPriceCoin[1] = nNeedCost;
					}
					else
					{
						m_carditemPrice[1].text = Localization.Get("soldout");
						m_carditemPrice[1].color = Color.white;
						m_carditemSoldout[1].SetActive(true);	
					}
				}
			}
			else
			{
				for (int i=0; i<m_ShopCardList.Length; i++)
				{
					m_ShopCardList[i].gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Next Time.time at which Update calls TimerSec.
	/// </summary>
	float m_EventSecTime = 0;
	/// <summary>
	/// Set once the countdown goes negative, so GoShop is requested a single time. Nothing in this
	/// class clears it.
	/// </summary>
	bool UpdateShop = false;
	public UILabel		m_CardTabTime;
	/// <summary>
	/// Counts down to midnight of GD.AccountData.CardShopTime plus one day, measured against
	/// FN.WebServerTime(). A shop date of day 10 with a server time of 22:30 on day 10 leaves
	/// 1:30:00.
	/// </summary>
	public void TimerSec()
	{
		DateTime DailyRewardCheckTime = new DateTime(GD.AccountData.CardShopTime.Year, GD.AccountData.CardShopTime.Month, GD.AccountData.CardShopTime.Day);
		TimeSpan updateTimeSpane = new TimeSpan(24, 0, 0);
		DailyRewardCheckTime += updateTimeSpane;
		TimeSpan ts = DailyRewardCheckTime - FN.WebServerTime();
		// The test reads ts.Seconds, the seconds part of the span. When it is negative the label
		// shows zeros, and LobbyManager.GoShop is called the first time.
		if (ts.Seconds < 0)
		{
			if (!UpdateShop)
			{
				UpdateShop = true;
				LobbyManager.Inst().GoShop();
			}
			m_CardTabTime.text = string.Format(Localization.Get("r_box_open_popuptime"), 0, 0, 0);
		}
		else
		{
			m_CardTabTime.text = string.Format(Localization.Get("r_box_open_popuptime"), ts.Hours, ts.Minutes, ts.Seconds);
		}

		// Shows whole days from TotalDays plus the hour and minute parts of the span to
		// PrimiumBoostExpireTime. Without an active boost it shows zeros.
		if (GD.IsPrimiumBoost())
		{
			updateTimeSpane = (GD.AccountData.PrimiumBoostExpireTime - FN.WebServerTime());
			int days = (int)updateTimeSpane.TotalDays;
			int hour = updateTimeSpane.Hours;
			int minute = updateTimeSpane.Minutes;
			m_PremiumBoostTimeLabel.text = string.Format(Localization.Get("r_shop_premium_time"), days, hour, minute);
		}
		else
			m_PremiumBoostTimeLabel.text = string.Format(Localization.Get("r_shop_premium_time"),0,0,0);
	}
	public GameObject[] m_MenuPage;

	/// <summary>
	/// Activates only m_MenuPage[page]. Opening the box page rechecks the three box prices against
	/// the diamond total, because only OnEnable and this method colour them.
	/// </summary>
	void	ShowPage(int page)
	{
		for (int i=0; i<m_MenuPage.Length; i++)
		{
			if (i == page)
				m_MenuPage[i].SetActive(true);
			else
				m_MenuPage[i].SetActive(false);
		}
		if (page == 2)
		{
			if (GD.AccountData.nDiamond < m_ShopboxPrice.card1)
				m_BoxPrice[0].color = Color.red;
			else
				m_BoxPrice[0].color = Color.white;
			if (GD.AccountData.nDiamond < m_ShopboxPrice.card2)
				m_BoxPrice[1].color = Color.red;
			else
				m_BoxPrice[1].color = Color.white;
			if (GD.AccountData.nDiamond < m_ShopboxPrice.card3)
				m_BoxPrice[2].color = Color.red;
			else
				m_BoxPrice[2].color = Color.white;
		}
	}
	public GameObject	m_PopupGold;
	public UILabel[]		m_CoinTabCoinCount;
	public UILabel[]		m_CoinTabJewelCount;
	
	
	/// <summary>
	/// Fills the two premium price labels from inventory products with matching SKUs, and a label
	/// stays unchanged when its SKU is absent. TimerSec then refreshes the remaining time at once.
	/// </summary>
	public void	OnPremium()
	{
		ShowPage(0);
		foreach (GoogleProductTemplate	product in AndroidInAppPurchaseManager.Client.Inventory.Products)
		{
			if( product.SKU.Equals("premium_15") )
			{
				m_PremiumBoostPriceLabel[0].text = product.LocalizedPrice;
			}else if( product.SKU.Equals("premium_30") )
			{
				m_PremiumBoostPriceLabel[1].text = product.LocalizedPrice;
			}
		}
		TimerSec();
	}
	
	public void	OnCard()
	{
		ShowPage(1);
		// Rebuilds from the last stored response, so prices and colours reflect coins spent since
		// the previous BuildShop.
		BuildShop(m_ShopData);
	}
	
	public void	OnBox()
	{
		ShowPage(2);
	}
	
	public void	OnCrystal()
	{
		ShowPage(3);
		// Each cash SKU found updates the label at its tier index, and missing SKUs keep their
		// previous text.
		foreach (GoogleProductTemplate	product in AndroidInAppPurchaseManager.Client.Inventory.Products)
		{
			if( product.SKU.Equals("cash_100") )
			{
				m_GooglePriceLabel[0].text = product.LocalizedPrice;
			}else if( product.SKU.Equals("cash_260") )
			{
				m_GooglePriceLabel[1].text = product.LocalizedPrice;
			}else if( product.SKU.Equals("cash_550") )
			{
				m_GooglePriceLabel[2].text = product.LocalizedPrice;
			}else if( product.SKU.Equals("cash_1200") )
			{
				m_GooglePriceLabel[3].text = product.LocalizedPrice;
			}else if( product.SKU.Equals("cash_3250") )
			{
				m_GooglePriceLabel[4].text = product.LocalizedPrice;
			}else if( product.SKU.Equals("cash_7500") )
			{
				m_GooglePriceLabel[5].text = product.LocalizedPrice;
			}
		}
	}

	/// <summary>
	/// Box id (4, 5 or 6) of the last box popup, or 0 if none has opened.
	/// </summary>
	public int GetBuyBox() { return m_popupbox; }

	public void	OnCoin()
	{
		ShowPage(4);
	}
	
	/// <summary>
	/// Set by BuyPopup and read by PopbuyItem and PopbuyAllItem: the chosen card and its one-card
	/// and all-remaining coin prices.
	/// </summary>
	WebServer.Web_ResShopList m_ShopData;
	WebServer.stItem m_PopupCard;
	int m_OnePrice;
	int m_AllPrice;
	/// <summary>
	/// Opens the buy popup for one shop card unless its remaining count, the per-rarity cap minus
	/// nCount, is 0 or less. It shows either the equipment or the monster widget and prices one
	/// card and all remaining cards through CardPrice(rarity, nCount, n). It records both prices
	/// and the card for the confirm handlers, and m_PopupCard is replaced only when the popup
	/// actually opens.
	/// </summary>
	public void BuyPopup(WebServer.stItem card)
	{
		WebServer.stItem invenItem = GD.FindInvenItem(card.nIndex);
		// An nIndex below FN.MAX_ITEMCARD marks an equipment card, as in BuildShop.
		if( card.nIndex < FN.MAX_ITEMCARD)
		{
			STRUCT_EQUIPITEM itemequip = DataManager.Inst().GetEquipItemData(card.nIndex);
			int cnt = FN.SHOP_MAX_CARD_RARITY_COUNT[itemequip.Rarity] - card.nCount;
			if (cnt <= 0)
				return;
			m_PopupBuy.SetActive(true);
			m_PopupEquipCard.SetItemInfo(card, itemequip);
			m_PopupEquipCard.gameObject.SetActive(true);
			m_PopupMonsterCard.gameObject.SetActive(false);
			
			m_PopupOneCnt.text = Localization.Get("r_shop_card_p_one");
			int nNeedCost = DataManager.Inst().CardPrice(itemequip.Rarity, card.nCount, 1);
			m_PopupOnePrice.text = nNeedCost.ToString("n0");
			if (nNeedCost <= GD.AccountData.nCoin)
				m_PopupOnePrice.color = Color.white;
			else
				m_PopupOnePrice.color = Color.red;
			
			m_OnePrice = nNeedCost;
			m_PopupOnePriceCoin = nNeedCost;
			
			// The all option covers every remaining card. With a cap of 5 and nCount 2 it shows 3
			// and prices CardPrice(rarity, 2, 3).
			m_PopupAllCnt.text = string.Format(Localization.Get("r_shop_card_p_all"),cnt);
			nNeedCost =  DataManager.Inst().CardPrice(itemequip.Rarity, card.nCount, cnt);
			
			m_PopupAllPrice.text = nNeedCost.ToString("n0");
			if (nNeedCost <= GD.AccountData.nCoin)
				m_PopupAllPrice.color = Color.white;
			else
				m_PopupAllPrice.color = Color.red;
			m_PopupAllPriceCoin = nNeedCost;
			
			m_PopupBuyCnt.text = string.Format("X {0}", cnt);
			m_AllPrice = nNeedCost;
		}
		else  //카드구매
		{
			
			// Monster cards follow the same steps using the monster widget and GetMonsterData
			// rarity.
			STRUCT_MONSTER itemMon = DataManager.Inst().GetMonsterData(card.nIndex);
			int cnt = FN.SHOP_MAX_CARD_RARITY_COUNT[itemMon.Rarity] - card.nCount;
			if (cnt <= 0)
				return;
			
			m_PopupBuy.SetActive(true);
			m_PopupEquipCard.gameObject.SetActive(false);
			m_PopupMonsterCard.gameObject.SetActive(true);
			m_PopupMonsterCard.SetItemInfo(card.nIndex);
			
			
			m_PopupOneCnt.text = Localization.Get("r_shop_card_p_one");			
			int nNeedCost = DataManager.Inst().CardPrice(itemMon.Rarity, card.nCount,1);
			m_PopupOnePrice.text = nNeedCost.ToString("n0");
			
			if (nNeedCost <= GD.AccountData.nCoin)
				m_PopupOnePrice.color = Color.white;
			else
				m_PopupOnePrice.color = Color.red;
			
			m_OnePrice = nNeedCost;
			m_PopupOnePriceCoin = nNeedCost;
			
			m_PopupAllCnt.text = string.Format(Localization.Get("r_shop_card_p_all"),cnt);
			nNeedCost =  DataManager.Inst().CardPrice(itemMon.Rarity, card.nCount, cnt);
			m_PopupAllPrice.text = nNeedCost.ToString("n0");
			
			if (nNeedCost <= GD.AccountData.nCoin)
				m_PopupAllPrice.color = Color.white;
			else
				m_PopupAllPrice.color = Color.red;
			m_PopupAllPriceCoin = nNeedCost;
			m_AllPrice = nNeedCost;
			
			m_PopupBuyCnt.text = string.Format("X {0}", cnt);
		}
		m_PopupCard = card;
	}

	public bool IsOpenBoxShop()
	{
		// True while the box page, index 2, is active.
		return m_MenuPage[2].active;
	}

	/// <summary>
	/// Passes an inventory refresh to every shop card widget and to both popup widgets.
	/// </summary>
	public void UpdateInven()
	{
		for( int i = 0; i < m_equipItem.Length; ++i ) {
			m_equipItem[i].UpdateInven();
		}

		for( int i = 0; i < m_carditem.Length; ++i ) {
			m_carditem[i].UpdateInven();
		}

		m_PopupEquipCard.UpdateInven();
		m_PopupMonsterCard.UpdateInven();
	}

	public void CloseBuyPopup()
	{
		m_PopupBuy.SetActive(false);
	}
	
	/// <summary>
	/// Buys one copy of m_PopupCard. The coin and remaining-count checks come first, then the
	/// UAdbrix events. After that the local nCount rises by one and LobbyManager.BuyCardItem is
	/// called. Finally the card is written into every m_ShopData entry with the same nIndex, and
	/// the shop is rebuilt.
	/// </summary>
	public void PopbuyItem()
	{
		if (GD.AccountData.nCoin < m_OnePrice)
			return;

		int count = 0;
		if( m_PopupCard.nIndex < FN.MAX_ITEMCARD)
		{
			STRUCT_EQUIPITEM itemequip = DataManager.Inst().GetEquipItemData(m_PopupCard.nIndex);
			count = FN.SHOP_MAX_CARD_RARITY_COUNT[itemequip.Rarity] - m_PopupCard.nCount;
			if (count <= 0)
				return;

		// Weapon types (melee, range and special range) report buy_weapon, and every other
		// equipment type reports buy_armor.
		if (itemequip.ItemType == (int)EQUIP_ITEM_TYPE.WeaponMelee || itemequip.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange || itemequip.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
				{
					
			UAdbrix.UserSession("buy_weapon");
		}
				else  
		{
			UAdbrix.UserSession("buy_armor");
		}
		
			string retention = string.Format("buy_{0}", itemequip.ID);
		UAdbrix.Retention(retention);
		}
		else
		{
			STRUCT_MONSTER itemMon = DataManager.Inst().GetMonsterData(m_PopupCard.nIndex);
			count = FN.SHOP_MAX_CARD_RARITY_COUNT[itemMon.Rarity] - m_PopupCard.nCount;
			if (count <= 0)
				return;
			
			string retention = string.Format("buy_{0}", itemMon.ID);
			
			UAdbrix.UserSession("buy_mon");
			
			UAdbrix.Retention(retention);
			
		}
		// nCount rises before the write-back, so BuildShop and a reopened popup both see the new
		// purchase.
		m_PopupCard.nCount++;
		Lobby.BuyCardItem(0, m_PopupCard.nIndex, 1);
		for (int i=0; i<m_ShopData.ShopItem.Count; i++)
		{
			if (m_ShopData.ShopItem[i].nIndex == m_PopupCard.nIndex)
				m_ShopData.ShopItem[i] = m_PopupCard;
		}

		BuildShop(m_ShopData);

		// count is the number left before this purchase, so a value above 1 means at least one
		// remains and the popup reopens with updated prices. With 2 left it reopens for the last
		// one.
		if( count > 1 ) {
			BuyPopup( m_PopupCard );
		}
		else {
			m_PopupBuy.SetActive(false);

		}
		// Sends one event for each GOODS_BUY threshold this purchase crosses. Going from 9 to 10
		// crosses threshold 10 at j=1 and sends achievement_10_02.
		int before = GD.Achievement.AchievementList[(int)WebServer.ACHIEVEMENT_TYPE.GOODS_BUY].Count;
		GD.Achievement.AchievementList[(int)WebServer.ACHIEVEMENT_TYPE.GOODS_BUY].Count += 1;
		
		int [] buyAchievement = { 1, 10, 50, 100, 200, 300, 400, 500, 1000 };
		for (int j=0; j<9; j++)
		{
			if (before < buyAchievement[j] && GD.Achievement.AchievementList[(int)WebServer.ACHIEVEMENT_TYPE.GOODS_BUY].Count >= buyAchievement[j])
			{
				string achievement = string.Format("achievement_10_{0:00}",j+1);
				UAdbrix.Retention(achievement);
			}
		}
	}
	
	/// <summary>
	/// Buys every remaining copy of m_PopupCard in one BuyCardItem call, after checking coins
	/// against m_AllPrice. The second UAdbrix argument reads ID/count/price, so 3 cards at 450
	/// coins give ID/3/450.
	/// </summary>
	public void PopbuyAllItem()
	{
		if (GD.AccountData.nCoin < m_AllPrice)
			return;

		int count = 0;
		if( m_PopupCard.nIndex < FN.MAX_ITEMCARD)
		{
			STRUCT_EQUIPITEM itemequip = DataManager.Inst().GetEquipItemData(m_PopupCard.nIndex);
			count = FN.SHOP_MAX_CARD_RARITY_COUNT[itemequip.Rarity] - m_PopupCard.nCount;
			if (count <= 0)
				return;

		
		string retention = string.Format("buy_{0}", itemequip.ID);
		string retention2 = string.Format("{0}/{1}/{2}", itemequip.ID, count, m_AllPrice);
		
		
		if (itemequip.ItemType == (int)EQUIP_ITEM_TYPE.WeaponMelee || itemequip.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange || itemequip.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
		{
			
			UAdbrix.UserSession("buy_weapon", retention2);
		}
		else  
			UAdbrix.UserSession("buy_armor", retention2);
		
		
		UAdbrix.Retention(retention,retention2);
		
		// Sets nCount to the rarity cap so that BuildShop shows the card as sold out.
		m_PopupCard.nCount = FN.SHOP_MAX_CARD_RARITY_COUNT[itemequip.Rarity];
		}
		else
		{
			STRUCT_MONSTER itemawake = DataManager.Inst().GetMonsterData(m_PopupCard.nIndex);
			count = FN.SHOP_MAX_CARD_RARITY_COUNT[itemawake.Rarity] - m_PopupCard.nCount;
			if (count <= 0)
				return;

			string retention = string.Format("buy_{0}", itemawake.ID);
		string retention2 = string.Format("{0}/{1}/{2}", itemawake.ID, count, m_AllPrice);
		
		
		UAdbrix.UserSession("buy_mon", retention2);
		
		
		
		UAdbrix.Retention(retention, retention2);
		
		m_PopupCard.nCount = FN.SHOP_MAX_CARD_RARITY_COUNT[itemawake.Rarity];
		}
		Lobby.BuyCardItem(0, m_PopupCard.nIndex, count);
		for (int i=0; i<m_ShopData.ShopItem.Count; i++)
		{
			if (m_ShopData.ShopItem[i].nIndex == m_PopupCard.nIndex)
				m_ShopData.ShopItem[i] = m_PopupCard;
		}

		BuildShop(m_ShopData);


		m_PopupBuy.SetActive(false);
		
		// A bulk buy can cross several thresholds at once, and each sends its event. From 8 with
		// count 3 the total reaches 11 and only threshold 10 fires; from 0 with count 12,
		// thresholds 1 and 10 both fire.
		int before = GD.Achievement.AchievementList[(int)WebServer.ACHIEVEMENT_TYPE.GOODS_BUY].Count;
		GD.Achievement.AchievementList[(int)WebServer.ACHIEVEMENT_TYPE.GOODS_BUY].Count += count;

		int [] buyAchievement = { 1, 10, 50, 100, 200, 300, 400, 500, 1000 };
		for (int j=0; j<9; j++)
		{
			if (before < buyAchievement[j] && GD.Achievement.AchievementList[(int)WebServer.ACHIEVEMENT_TYPE.GOODS_BUY].Count >= buyAchievement[j])
			{
				string achievement = string.Format("achievement_10_{0:00}",j+1);
				UAdbrix.Retention(achievement);
			}
		}
	}
	
	/// <summary>
	/// Each box button checks diamonds against its price in m_ShopboxPrice, sets the popup title
	/// key and price, and opens the popup for box id 4, 5 or 6.
	/// </summary>
	public void PopbuyBox1()
	{
		if (GD.AccountData.nDiamond < m_ShopboxPrice.card1)
			return;
		
		m_PopupboxName.key = "r_shop_box_1";
		m_PopupboxPriceDiamond = m_ShopboxPrice.card1;
		m_PopupboxPrice.text = m_ShopboxPrice.card1.ToString("n0");
		
		PopupboxShow(4);
	}
	public void PopbuyBox2()
	{
		if (GD.AccountData.nDiamond < m_ShopboxPrice.card2)
			return;
		
		m_PopupboxName.key = "r_shop_box_2";
		m_PopupboxPriceDiamond = m_ShopboxPrice.card2;
		m_PopupboxPrice.text = m_ShopboxPrice.card2.ToString("n0");
		
		PopupboxShow(5);
	}
	
	public void PopbuyBox3()
	{
		if (GD.AccountData.nDiamond < m_ShopboxPrice.card3)
			return;
		m_PopupboxName.key = "r_shop_box_3";
		m_PopupboxPriceDiamond = m_ShopboxPrice.card3;
		m_PopupboxPrice.text = m_ShopboxPrice.card3.ToString("n0");
		
		PopupboxShow(6);
	}
	public GameObject	m_PopupBox;
	public UILocalize	m_PopupboxName;
	public UILocalize	m_PopupboxArena;
	public UILabel		m_PopupboxPrice;
	/// <summary>
	/// Price of the box in the open popup, checked again by PopbuyBox.
	/// </summary>
	int m_PopupboxPriceDiamond = 0;
	public UILabel m_PopupboxCardTotal;
	public GameObject		m_PopupboxCard1Icon;
	public UILabel m_PopupboxCard1Cnt;
	public GameObject		m_PopupboxCard2Icon;
	public UILabel m_PopupboxCard2Cnt;
	public UILabel m_PopupboxGoldCnt;
	/// <summary>
	/// Box id of the last popup, read by PopbuyBox and GetBuyBox.
	/// </summary>
	int m_popupbox = 0;
	public UISprite 		m_popupboxBox;
	/// <summary>
	/// Box prices for the account level, loaded in OnEnable.
	/// </summary>
	STRUCT_SHOPBOXPRICE m_ShopboxPrice;

	/// <summary>
	/// Fills the box popup for box id. It sets the sprite name, replaces the box preview under the
	/// sprite with a new instance of the box prefab, and then shows the contents DataManager gives
	/// for that box and the account level.
	/// </summary>
	private void	PopupboxShow(int box)
	{
		m_popupbox = box;
		// The sprite itself is turned off, and only its transform is used below as the parent of
		// the preview.
		m_popupboxBox.enabled = false;
		
		Transform TempTransform	= m_popupboxBox.transform;
		
		m_popupboxBox.spriteName = FN.BOX_SPRITE_NAME[box];
		
		GameObject box_prefab = ResourcesManager.Load(FN.BOX_Obj_NAME[box]);
		if (box_prefab != null) 
		{
			// Destroys the previous preview first, so repeated openings keep a single instance. If
			// the prefab does not load, the old preview stays.
			if (m_BoxPoBoxObject != null)
			{
				FN.DestroyObject(m_BoxPoBoxObject);
				m_BoxPoBoxObject = null;
			}
			m_BoxPoBoxObject = FN.CreateGameObject(TempTransform, box_prefab, Vector3.zero, Vector3.zero);
			if(m_BoxPoBoxObject!=null) {
				// Starts the box_idle state when the preview has an Animator, and sets its UIPanel
				// depth to 11 when it has one.
				Animator animator = m_BoxPoBoxObject.GetComponent<Animator>();
				if(animator!=null) {
					animator.Play("box_idle");
				}
				UIPanel m_panel = m_BoxPoBoxObject.GetComponent<UIPanel>();
				if(m_panel != null) {
					m_panel.depth = 11;
				}
			}
		}
		STRUCT_SHOPBOX data = DataManager.Inst().GetShoxBoxData(box, GD.AccountData.nLevel);
		
		// The gold range runs from gold to gold+goldbonus, so gold 100 with bonus 50 shows
		// 100~150.
		m_PopupboxGoldCnt.text = string.Format("{0}~{1}", data.gold, data.gold+data.goldbonus);
		m_PopupBox.SetActive(true);
		// A zero card2 or card3 hides that row, while card1 is always shown as the total.
		if (data.card2 == 0)
		{
			m_PopupboxCard1Icon.SetActive(false);
			m_PopupboxCard1Cnt.gameObject.SetActive(false);
		}
		else
		{
			m_PopupboxCard1Icon.SetActive(true);
			m_PopupboxCard1Cnt.gameObject.SetActive(true);
			m_PopupboxCard1Cnt.text = string.Format("{0}", data.card2);
		}
		if (data.card3 == 0)
		{
			m_PopupboxCard2Icon.SetActive(false);
			m_PopupboxCard2Cnt.gameObject.SetActive(false);
		}
		else
		{
			m_PopupboxCard2Icon.SetActive(true);
			m_PopupboxCard2Cnt.gameObject.SetActive(true);
			m_PopupboxCard2Cnt.text = string.Format("{0}", data.card3);
		}
		m_PopupboxCardTotal.text = string.Format("{0}", data.card1);
		// Reloads the three box price texts for the current level and leaves their colours as they
		// were.
		STRUCT_SHOPBOXPRICE priceData = DataManager.Inst().GetShopBoxPrice(GD.AccountData.nLevel);
		m_BoxPrice[0].text = priceData.card1.ToString("n0");
		m_BoxPrice[1].text = priceData.card2.ToString("n0");
		m_BoxPrice[2].text = priceData.card3.ToString("n0");
	}
	
	/// <summary>
	/// Rechecks the diamond price and sends UAdbrix events named by box id and by the account level
	/// padded to three digits; level 7 with box 5 gives buy_Grade007_goldbox. It then asks
	/// LobbyManager to buy m_popupbox and closes the popup.
	/// </summary>
	public void PopbuyBox()
	{
		if (m_PopupboxPriceDiamond > GD.AccountData.nDiamond)
			return;
		if (m_popupbox == 4)
		{
			string retention = string.Format("buy_Grade{0:000}_silverbox",GD.AccountData.nLevel);
			UAdbrix.Buy(retention);
			UAdbrix.Retention(retention);
			UAdbrix.UserSession(retention);
		}
		else if (m_popupbox == 5)
		{
			string retention = string.Format("buy_Grade{0:000}_goldbox",GD.AccountData.nLevel);
			UAdbrix.Buy(retention);
			UAdbrix.Retention(retention);
			UAdbrix.UserSession(retention);
		}
		else if (m_popupbox == 6)
		{
			string retention = string.Format("buy_Grade{0:000}_magicbox",GD.AccountData.nLevel);
			UAdbrix.Buy(retention);
			UAdbrix.Retention(retention);
			UAdbrix.UserSession(retention);
		}
		
		Lobby.BuyBoxItem(m_popupbox);
		
		m_PopupBox.SetActive(false);
		
		// OPEN_BOX thresholds fire like the card ones and send achievement_11_ plus the two-digit
		// threshold position, so the first box ever opened sends achievement_11_01.
		int before = GD.Achievement.AchievementList[(int)WebServer.ACHIEVEMENT_TYPE.OPEN_BOX].Count;
		GD.Achievement.AchievementList[(int)WebServer.ACHIEVEMENT_TYPE.OPEN_BOX].Count += 1;
		
		int [] buyAchievement = { 1, 5, 10, 50, 100, 200, 300, 400, 500 };
		for (int j=0; j<9; j++)
		{
			if (before < buyAchievement[j] && GD.Achievement.AchievementList[(int)WebServer.ACHIEVEMENT_TYPE.OPEN_BOX].Count >= buyAchievement[j])
			{
				string achievement = string.Format("achievement_11_{0:00}",j+1);
				UAdbrix.Retention(achievement);
			}
		}
	}
	
	public void CloseBoxPopup()
	{
		m_PopupBox.SetActive(false);
	}
	public GameObject  m_PopupError1;

	public void		CloseErrorPopup()
	{
		m_PopupError1.SetActive(false);
	}
	/// <summary>
	/// Box preview spawned by PopupboxShow and replaced on each call.
	/// </summary>
	GameObject m_BoxPoBoxObject = null;
}

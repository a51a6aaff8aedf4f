/*
 * Wraps the Android in-app billing client so that every purchase ends as a consumed item that is
 * credited through LobbyManager. init registers the SKUs, subscribes the handlers and connects. A
 * successful connection requests product details. When the details arrive, any items still owned
 * are consumed and isInited becomes true. At run time, purchase leads to OnProductPurchased, which
 * calls consume. OnProductConsumed then credits the item, logs analytics and saves data. All state
 * is static and shared by the single component that Instance finds or creates.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class BilingManager : MonoBehaviour
{
	 public const string COINS_ITEM1 = "cash_100";
	 public const string COINS_ITEM2 = "cash_260";
	 public const string COINS_ITEM3 = "cash_550";
	 public const string COINS_ITEM4 = "cash_1200";
	 public const string COINS_ITEM5 = "cash_3250";
	 public const string COINS_ITEM6 = "cash_7500";

	 public const string PRIMINUMBOOST_ITEM1 = "premium_15";
	 public const string PRIMINUMBOOST_ITEM2 = "premium_30";

	private const string Base64_public = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

	/// <summary>
	/// Filled only by the static helpers below. Nothing in this class reads it.
	/// </summary>
	public static List<GoogleProductTemplate> m_ShopItem;

	/// <summary>
	/// Set once, after product details are retrieved successfully, and never reset.
	/// </summary>
	private static bool        _isInited  = false;
	private static BilingManager m_Instance;

	/// <summary>
	/// Keeps init from adding products and event handlers a second time. Without it, every Awake
	/// would subscribe the handlers again, so each purchase would be consumed and credited more
	/// than once.
	/// </summary>
	private static bool 		ListnersAdded = false;

    /// <summary>
    /// Returns the component already in the scene, or creates a GameObject that carries one. That
    /// object survives scene loads, so the static handlers keep a live host.
    /// </summary>
    public static BilingManager Instance()
    {
        if (m_Instance == null)
        {
            m_Instance = UnityEngine.Object.FindObjectOfType(typeof(BilingManager)) as BilingManager;
            if (m_Instance == null)
            {
                GameObject obj = new GameObject("BilingManager");
                m_Instance = obj.AddComponent(typeof(BilingManager)) as BilingManager;
            }
            DontDestroyOnLoad(m_Instance);
        }

        return m_Instance;
    }

    void Awake()
    {
		init();
    }


	/// <summary>
	/// Creates the list on first use, so it must be called before AddShopList. m_ShopItem starts
	/// null, and Add on it would throw.
	/// </summary>
	public static void ShopListClear()
	{
		if(null == m_ShopItem)
			m_ShopItem = new List<GoogleProductTemplate>();

		m_ShopItem.Clear();
	}

	public static void AddShopList(GoogleProductTemplate item)
	{
		m_ShopItem.Add(item);
	}

	//adding listeners method
	public static void init() {
		if(ListnersAdded) {
			return;
		}

		AndroidInAppPurchaseManager.Client.AddProduct (COINS_ITEM1);
		AndroidInAppPurchaseManager.Client.AddProduct (COINS_ITEM2);
		AndroidInAppPurchaseManager.Client.AddProduct (COINS_ITEM3);
		AndroidInAppPurchaseManager.Client.AddProduct (COINS_ITEM4);
		AndroidInAppPurchaseManager.Client.AddProduct (COINS_ITEM5);
		AndroidInAppPurchaseManager.Client.AddProduct (COINS_ITEM6);
		AndroidInAppPurchaseManager.Client.AddProduct (PRIMINUMBOOST_ITEM1);
		AndroidInAppPurchaseManager.Client.AddProduct (PRIMINUMBOOST_ITEM2);

		foreach (KeyValuePair<int, STRUCT_LIMITEDGOODS> pair in DataManager.g_LimitedGoods)
			AndroidInAppPurchaseManager.Client.AddProduct (pair.Value.item_id);		


		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
		
		
		// Subscribed before Connect so the setup callback cannot be missed. OnBillingConnected
		// removes itself after it runs once.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
		AndroidInAppPurchaseManager.Client.Connect (Base64_public);
		ListnersAdded = true;
		Debug.Log ("---------- Init BilingManager");
	}
	
	/// <summary>
	/// Only starts the purchase flow. Crediting happens later, in the consume callback, not here.
	/// </summary>
	public static void purchase(string SKU) {
		AndroidInAppPurchaseManager.Client.Purchase (SKU);
	}
	
	public static void consume(string SKU) {
		AndroidInAppPurchaseManager.Client.Consume (SKU);
	}

	public static bool isInited
	{
		get { return  _isInited;}
	}

	
	/// <summary>
	/// Every branch, default included, calls consume with the purchase's own SKU. In effect, every
	/// successful purchase of any SKU is consumed right away.
	/// </summary>
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
		switch (purchase.SKU) {
		case COINS_ITEM1:
			consume (COINS_ITEM1);
			break;
		case COINS_ITEM2:
			consume (COINS_ITEM2);
			break;
		case COINS_ITEM3:
			consume (COINS_ITEM3);
			break;
		case COINS_ITEM4:
			consume (COINS_ITEM4);
			break;
		case COINS_ITEM5:
			consume (COINS_ITEM5);
			break;
		case COINS_ITEM6:
			consume (COINS_ITEM6);
			break;
		case PRIMINUMBOOST_ITEM1:
			consume (PRIMINUMBOOST_ITEM1);
			break;
		case PRIMINUMBOOST_ITEM2:
			consume (PRIMINUMBOOST_ITEM2);
			break;
		default:
			consume (purchase.SKU);
			break;
		}
	}


	/// <summary>
	/// Credits the player once the store confirms consumption. Each coin SKU passes the amount that
	/// matches its name: for example, "cash_550" calls BuyDiamond(550, ...). The purchase token,
	/// order id and time go along with it. Both premium SKUs and all other SKUs pass 0.
	/// </summary>
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) {

		switch (purchase.SKU) {
		case COINS_ITEM1:
			LobbyManager.Inst().BuyDiamond (100, purchase.SKU, purchase.Token, purchase.OrderId, purchase.Time);
            UAdbrix.Buy("buy_jewel_100");
            UAdbrix.UserSession("buy_jewel_100");
            break;
		case COINS_ITEM2:
			LobbyManager.Inst().BuyDiamond (260, purchase.SKU, purchase.Token, purchase.OrderId, purchase.Time);
            UAdbrix.Buy("buy_jewel_260");
            UAdbrix.UserSession("buy_jewel_260");
            break;
		case COINS_ITEM3:
			LobbyManager.Inst().BuyDiamond(550, purchase.SKU, purchase.Token, purchase.OrderId, purchase.Time);
            UAdbrix.Buy("buy_jewel_550");
            UAdbrix.UserSession("buy_jewel_550");
            break;
		case COINS_ITEM4:
			LobbyManager.Inst().BuyDiamond (1200, purchase.SKU, purchase.Token, purchase.OrderId, purchase.Time);
            UAdbrix.Buy("buy_jewel_1200");
            UAdbrix.UserSession("buy_jewel_1200");
            break;
		case COINS_ITEM5:
			LobbyManager.Inst().BuyDiamond (3250, purchase.SKU, purchase.Token, purchase.OrderId, purchase.Time);
            UAdbrix.Buy("buy_jewel_3250");
            UAdbrix.UserSession("buy_jewel_3250");
            break;
		case COINS_ITEM6:
			LobbyManager.Inst().BuyDiamond (7500, purchase.SKU, purchase.Token, purchase.OrderId, purchase.Time);
            UAdbrix.Buy("buy_jewel_7500");
            UAdbrix.UserSession("buy_jewel_7500");
            break;
		case PRIMINUMBOOST_ITEM1:
			LobbyManager.Inst().BuyDiamond (0, purchase.SKU, purchase.Token, purchase.OrderId, purchase.Time);
            UAdbrix.Buy("buy_Premium_15");
            UAdbrix.UserSession("buy_Premium_15");
            break;
		case PRIMINUMBOOST_ITEM2:
			LobbyManager.Inst().BuyDiamond (0, purchase.SKU, purchase.Token, purchase.OrderId, purchase.Time);
            UAdbrix.Buy("buy_Premium_30");
            UAdbrix.UserSession("buy_Premium_30");
            break;
		// Any SKU not listed above, such as a limited-goods pack, lands here. It triggers OnCard
		// when a shop scene exists, records the purchase with 0, and logs analytics only for the
		// pack SKUs it names.
		default:

				SceneShop scene = SceneShop.Inst();
				
				if(scene != null) scene.OnCard();

			LobbyManager.Inst().BuyDiamond (0, purchase.SKU, purchase.Token, purchase.OrderId, purchase.Time);

                if (purchase.SKU.Equals("starter_boost_pack"))
                {
                    UAdbrix.Buy("buy_Limited_start");
                    UAdbrix.UserSession("buy_Limited_start");
                }
                else if(purchase.SKU.Equals("rookie1_entry_pack"))
                {
                    UAdbrix.Buy("buy_Limited_up_Grade002");
                    UAdbrix.UserSession("buy_Limited_up_Grade002");
                }
                else if (purchase.SKU.Equals("rookie2_entry_pack"))
                {
                    UAdbrix.Buy("buy_Limited_up_Grade003");
                    UAdbrix.UserSession("buy_Limited_up_Grade003");
                }
                else if (purchase.SKU.Equals("veteran1_entry_pack"))
                {
                    UAdbrix.Buy("buy_Limited_up_Grade004");
                    UAdbrix.UserSession("buy_Limited_up_Grade004");
                }
                else if (purchase.SKU.Equals("veteran2_entry_pack"))
                {
                    // From here to the end of the chain, only Buy is logged, not UserSession. An
                    // unnamed SKU logs no analytics at all.
                    UAdbrix.Buy("buy_Limited_up_Grade005");
                }
                else if (purchase.SKU.Equals("veteran3_entry_pack"))
                {
                    UAdbrix.Buy("buy_Limited_up_Grade006");
                }
                else if (purchase.SKU.Equals("elite1_entry_pack"))
                {
                    UAdbrix.Buy("buy_Limited_up_Grade007");
                }
                else if (purchase.SKU.Equals("elite2_entry_pack"))
                {
                    UAdbrix.Buy("buy_Limited_up_Grade008");
                }
                else if (purchase.SKU.Equals("elite3_entry_pack"))
                {
                    UAdbrix.Buy("buy_Limited_up_Grade009");
                }
                else if (purchase.SKU.Equals("master_entry_pack"))
                {
                    UAdbrix.Buy("buy_Limited_up_Grade010");
                }
                else if (purchase.SKU.Equals("rookie1_cheer_pack"))
                {
                    UAdbrix.Buy("buy_Limited_cheer_Grade002");
                }
                else if (purchase.SKU.Equals("rookie2_cheer_pack"))
                {
                    UAdbrix.Buy("buy_Limited_cheer_Grade003");
                }
                else if (purchase.SKU.Equals("veteran1_cheer_pack"))
                {
                    UAdbrix.Buy("buy_Limited_cheer_Grade004");
                }
                else if (purchase.SKU.Equals("veteran2_cheer_pack"))
                {
                    UAdbrix.Buy("buy_Limited_cheer_Grade005");
                }
                else if (purchase.SKU.Equals("veteran3_cheer_pack"))
                {
                    UAdbrix.Buy("buy_Limited_cheer_Grade006");
                }
                else if (purchase.SKU.Equals("elite1_cheer_pack"))
                {
                    UAdbrix.Buy("buy_Limited_cheer_Grade007");
                }
                else if (purchase.SKU.Equals("elite2_cheer_pack"))
                {
                    UAdbrix.Buy("buy_Limited_cheer_Grade008");
                }
                else if (purchase.SKU.Equals("elite3_cheer_pack"))
                {
                    UAdbrix.Buy("buy_Limited_cheer_Grade009");
                }
                break;
		}
		
		// Runs after every successful consume, whatever the SKU.
		GPSManager.Instance().GoogleSaveMyData ();
	}
	
	//Event Handlers
	private static void OnProductPurchased(BillingResult result) {
		if(result.IsSuccess) {
			OnProcessingPurchasedProduct(result.Purchase);
		}
		
		Debug.Log("Purchased Responce: " + result.Response.ToString() + " " + result.Message);

	}
	
	/// <summary>
	/// Only a successful consume leads to crediting. A failed consume leaves the item owned until
	/// UpdateStoreData finds it on the next successful product retrieval.
	/// </summary>
	private static void OnProductConsumed(BillingResult result) {
		

		if(result.IsSuccess) {
			
			OnProcessingConsumeProduct(result.Purchase);
		}
		
		Debug.Log("Cousume Responce: " + result.Response.ToString() + " " + result.Message);

	}

	//Event Handlers
	private static void OnBillingConnected(BillingResult result) {
		// Unsubscribes first so that a later setup event cannot start a second product retrieval.
		// Product details are requested only when the connection succeeds.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		if(result.IsSuccess) {
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
			AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
		}
		
		Debug.Log("Connection Responce: " + result.Response.ToString() + " " + result.Message);


	}
	
	private static void OnRetrieveProductsFinised(BillingResult result) {
		// On failure, _isInited stays false and owned items are not swept. Because the handler has
		// already removed itself, a new retrieval must subscribe it again.
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
		if(result.IsSuccess) {
			UpdateStoreData();
			_isInited = true;
		}
	}
	


	/// <summary>
	/// Consumes any item the inventory still shows as owned, for example a purchase whose consume
	/// never finished. Each consume goes through OnProductConsumed, so these items are credited at
	/// that point.
	/// </summary>
	private static void UpdateStoreData() {


		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased (COINS_ITEM1)) {
			consume (COINS_ITEM1);
		}
		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased (COINS_ITEM2)) {
			consume (COINS_ITEM2);
		}
		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased (COINS_ITEM3)) {
			consume (COINS_ITEM3);
		}
		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased (COINS_ITEM4)) {
			consume (COINS_ITEM4);
		}
		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased (COINS_ITEM5)) {
			consume (COINS_ITEM5);
		}
		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased (COINS_ITEM6)) {
			consume (COINS_ITEM6);
		}
		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased (PRIMINUMBOOST_ITEM1)) {
			consume (PRIMINUMBOOST_ITEM1);
		}
		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased (PRIMINUMBOOST_ITEM2)) {
			consume (PRIMINUMBOOST_ITEM2);
		}

		// Stops at the first owned limited-goods item. If two are owned, only the first one in
		// dictionary order is consumed in this pass.
		foreach (KeyValuePair<int, STRUCT_LIMITEDGOODS> pair in DataManager.g_LimitedGoods)
		{
			string itemId = pair.Value.item_id;			
			
			if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased (itemId)) {
				consume (itemId);
				break;
			}
		}		
	}

}

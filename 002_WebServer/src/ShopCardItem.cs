/*
 * Holds one shop item set by initShopItem and, when BuyItem is called, passes that item to the
 * shop scene's purchase popup.
 */
using UnityEngine;

public class ShopCardItem : MonoBehaviour
{
	WebServer.stItem m_card;
	
	LobbyManager 	m_Roby;
	
	public void initShopItem(WebServer.stItem card)
	{
		m_card = card;
	}
	
	// Use this for initialization
	void Awake () {
		if( m_Roby == null )
		{
			m_Roby = GameObject.FindObjectOfType(typeof(LobbyManager)) as LobbyManager;
		}
	}
	
	
	public void BuyItem()
	{
		SceneShop.Inst().BuyPopup(m_card);
	}
	
	void onClick()
	{
	}
}

/*
 * Closes the topmost open UI layer when Escape is pressed, checked once per frame in Update.
 * Popups are checked in a fixed order and only the first active one is hidden. When no popup is
 * open, the press returns to lobby page 0. From that page, it opens LobbyManager's exit dialog. A
 * half-second gap between accepted presses keeps a held key from closing several layers at once.
 */
using UnityEngine;
using DG.Tweening;

public class EscapeManager : MonoBehaviour {

    public GameObject m_PopupSelectEquipment = null;
    public GameObject m_PopupCompareEquipment = null;
    public GameObject m_PopupInfoCard = null;
    public GameObject m_PopupChoiceCard = null;
    public GameObject m_PopupBuyCardSlot = null;
    public GameObject m_PopupProfile = null;
    public GameObject m_PopupRanking = null;
    public GameObject m_PopupBox = null;
    public GameObject m_PopupShopCard = null;
    public GameObject m_PopupShopBox = null;

    /// <summary>
    /// Earliest time, in Time.time seconds, at which the next Escape press is accepted. It starts
    /// at 0, so the first press always passes.
    /// </summary>
    private float EventTime;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // GetKey is true for every frame the key is held, so the gap below sets the repeat rate. A
        // press at t=10.0 sets EventTime to 10.5, and the next layer closes only on a frame after
        // 10.5.
        if (Input.GetKey(KeyCode.Escape) && EventTime < Time.time){
            EventTime = Time.time + 0.5f;

            // Each accepted press reads every popup field in this order, so each field must
            // reference an object. Each branch returns, so one press closes one popup.
            if (m_PopupSelectEquipment.active){ 
                m_PopupSelectEquipment.SetActive(false);
                return;
            }
            if (m_PopupCompareEquipment.active){ 
                m_PopupCompareEquipment.SetActive(false);
                return;
            }
            if (m_PopupInfoCard.active)
            {
                m_PopupInfoCard.SetActive(false);
                return;
            }
            if (m_PopupChoiceCard.active)
            {
                m_PopupChoiceCard.SetActive(false);
                return;
            }
            if (m_PopupBuyCardSlot.active)
            {
                m_PopupBuyCardSlot.SetActive(false);
                return;
            }
            if (m_PopupProfile.active)
            {
                m_PopupProfile.SetActive(false);
                return;
            }
            if (m_PopupRanking.active)
            {
                m_PopupRanking.SetActive(false);
                return;
            }
            if (m_PopupBox.active)
            {
                m_PopupBox.SetActive(false);
                return;
            }
            if (m_PopupShopCard.active)
            {
                m_PopupShopCard.SetActive(false);
                return;
            }
            if (m_PopupShopBox.active)
            {
                m_PopupShopBox.SetActive(false);
                return;
            }

            // Reached only when no popup is active. Any lobby page other than 0 goes back to page
            // 0 first.
            if (LobbyManager.Inst().m_RobyPage[0].active==false)
            {
                LobbyManager.Inst().ShowPage(0);
                return;
            }

            // On page 0 with the exit dialog already showing, the press does nothing.
            if (LobbyManager.Inst().m_GameExit.active == false)
            {
                LobbyManager.Inst().m_GameExit.SetActive(true);
                return;
            }
          

        }

      
    }
}

/*
 * Runs the reward-opening screen. BuildReworld resets the card layout and loads a box model for
 * one reward. Each call to GetNextItem then advances a tap-driven sequence: the gold card first,
 * then the diamond card when diamonds were granted, then one item or monster card per list entry,
 * and finally all cards laid out in a row. Each step runs as the BoxOpenEvent coroutine, whose
 * handle in m_TimerEvent makes the diamond and item taps wait until the step ends. Update animates
 * the gold and diamond totals counting up from their pre-reward values, and OnEnable borrows the
 * lobby's character model and poses it on this screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using WebServer;

public class RewardScene : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and returned by Instance(); if more than one RewardScene wakes, the last one
    /// wins.
    /// </summary>
    public static RewardScene m_Instance = null;
    private LobbyManager _parent;
    private LobbyModelView _modelView;
    public Transform    posModelView;
    public Transform    boxroot;
    private GameObject  m_BoxObject = null;
    public GameObject   m_GetGold;
    public UILabel      m_Gold;
    public GameObject   m_GetDiamond;
    public UILabel      m_DiamondLabel;

    /// <summary>
    /// The card currently shown face up under getcardroot. The next item tap moves it into the row
    /// under cardlistroot, and it is null once the row is complete.
    /// </summary>
    private GameObject m_ActiveCard = null;

    /// <summary>
    /// Cards still to reveal, shown as "xN" on the counter label; each BoxOpenEvent decrements it
    /// at its start.
    /// </summary>
    private int         m_RewardCount = 0;
    /// <summary>
    /// Item list passed to BuildReworld, held by reference; reworldcnt indexes into it.
    /// </summary>
    private List<stItem> m_ReworldList = null;

    public Transform    cardlistroot;
    public Transform    getcardroot;
    public GameObject   m_Opening;

    public GameObject   m_CurrentGold;
    /// <summary>
    /// Handle of the running BoxOpenEvent, cleared at that coroutine's end, so a non-null value
    /// makes the diamond and item taps in GetNextItem return early.
    /// </summary>
    private Coroutine   m_TimerEvent = null;
    public UILabel      m_MyGold;
    public UILabel      m_RewardCountLabel;
    public UILabel      m_GoldLabel;

    public GameObject   m_CurrentDiamond;
    public UILabel      m_MyDiamond;
    public UILabel      m_RewardDiamond;
    /// <summary>
    /// Diamond total before this reward, the starting value of the diamond count-up.
    /// </summary>
    private int         m_DiamondGold = 0;

    /// <summary>
    /// Time.time at which a count-up began; 0 means idle, and Update sets it back to 0 once a
    /// second has passed.
    /// </summary>
    private float       m_GoldUpTime = 0f;
    private float       m_DiamondUpTime = 0f;
    /// <summary>
    /// X position of the next card placed in the row; starts at -90 per card beyond the first and
    /// grows by 180 per placed card, so the row is centred on 0.
    /// </summary>
    private float       m_listpos = 0f;
    /// <summary>
    /// Index of the next m_ReworldList entry to reveal; after the finishing tap it sits one past
    /// the list's count, which GetNextItem reads as the signal to close.
    /// </summary>
    private int         reworldcnt = 0;

    /// <summary>
    /// False until the gold step has started for the current reward.
    /// </summary>
    private bool        ShowGold = false;
    private int         m_ReworldGold = 0;
    private int         m_ReworldDiamond = 0;
    private int         m_UserGold = 0;
    /// <summary>
    /// Diamond amount still waiting to be revealed; cleared when the diamond tap starts, so that
    /// step runs only once per reward.
    /// </summary>
    private int         m_AddDiamond = 0;

    /// <summary>
    /// Box kind from BuildReworld; 0 and 1 select the same model.
    /// </summary>
    private int         m_boxtype = 1;
    private GameObject  SoundObj = null;

    private Animator    m_Animator = null;

    void Awake()
    {
        m_Instance = this;
    }

    void Start()
    {

    }

    public static RewardScene Instance()
    {
        return m_Instance;
    }


    void Update()
    {
        if( m_GoldUpTime != 0f )
        {
            // per is the seconds since the count-up began, so the label goes linearly from base to
            // base plus reward in one second. E.g. base 1000 and reward 500 at 0.5 s shows 1,250.
            float per = Time.time - m_GoldUpTime;
            if( per > 1f )
            {
                per = 1f;
                m_GoldUpTime = 0f;
                // After the second ends, the label shows the account's actual total rather than
                // the interpolated value.
                m_MyGold.text = GD.AccountData.nCoin.ToString("n0");
            }
            else
            {
                int Gold = m_UserGold + (int)(m_ReworldGold * per);
                m_MyGold.text = Gold.ToString("n0");
            }
        }

        if( m_DiamondUpTime != 0f )
        {
            // Same one-second count-up for diamonds, starting from m_DiamondGold.
            float per = Time.time - m_DiamondUpTime;
            if( per > 1f )
            {
                per = 1f;
                m_DiamondUpTime = 0f;
                m_MyDiamond.text = GD.AccountData.nDiamond.ToString("n0");
            }
            else
            {
                int diamond = m_DiamondGold + (int)(m_ReworldDiamond * per);
                m_MyDiamond.text = diamond.ToString("n0");
            }
        }
    }


    /// <summary>
    /// Prepares the screen for one reward and must run before the first GetNextItem, which reads
    /// m_ReworldList. The count-ups start at the account totals minus gold and diamond and end at
    /// the account totals, so these amounts are expected to be already added to GD.AccountData.
    /// </summary>
    public void BuildReworld(int box, int gold, int diamond, List< stItem > item)
    {
        List<GameObject> removeObjs = new List<GameObject>();
        for( int i = 0; i < getcardroot.childCount; i++ )
        {
            Transform t = getcardroot.GetChild(i);
            removeObjs.Add(t.gameObject);
        }

        // The three reused cards stay under getcardroot and are only reparented later; every other
        // child there, such as earlier item cards and effects, is destroyed.
        for( int i = 0; i < removeObjs.Count; i++ )
        {
            if( removeObjs[i] == m_GetGold )
                continue;

            if( removeObjs[i] == m_GetDiamond )
                continue;

            if( removeObjs[i] == m_CurrentGold )
                continue;

            FN.DestroyObject(removeObjs[i], false);
        }

        //첫장은 보상으로 무조건 화면에 보여지도록...
        m_RewardCount = item.Count + 1;

        // m_RewardCount counts the gold card plus one card per item, and a diamond reward adds one
        // more. E.g. 2 items with diamonds gives 4.
        if( diamond > 0 )
        {
            m_AddDiamond = diamond;
            m_ReworldDiamond = diamond;

            m_RewardCount++;
            m_DiamondGold = GD.AccountData.nDiamond - diamond;
            m_MyDiamond.text = m_DiamondGold.ToString("n0");

            m_RewardDiamond.text = string.Format("+{0}", diamond);
            m_DiamondLabel.text = string.Format("+{0}", diamond);
            m_DiamondLabel.gameObject.SetActive(false);
        }

        m_CurrentDiamond.SetActive(false);

        m_GoldLabel.text = string.Format("+{0}", gold);
        m_GoldLabel.gameObject.SetActive(false);

        m_Gold.text = string.Format("+{0}", gold);

        m_RewardCountLabel.text = string.Format("x{0}", m_RewardCount);

        m_ReworldList = item;
        reworldcnt = 0;
        // Centres the row. With 3 cards the first lands at -180 and the later ones at 0 and 180.
        m_listpos = -90.0f * (m_RewardCount - 1);
        m_boxtype = box;

        // Gold base is the account coins minus the reward, so the count-up from here ends at the
        // account total.
        int gamegold = GD.AccountData.nCoin - gold;
        m_UserGold = gamegold;
        m_ReworldGold = gold;

        m_CurrentGold.SetActive(false);
        m_MyGold.text = gamegold.ToString("n0");

        // The gold card is the first card shown face up, so it starts as the active card.
        m_ActiveCard = m_GetGold;
        m_GetGold.SetActive(false);
        m_GetGold.transform.parent = getcardroot;
        m_GetGold.transform.localPosition = Vector3.zero;

        m_GetDiamond.SetActive(false);
        m_GetDiamond.transform.parent = getcardroot;
        m_GetDiamond.transform.localPosition = Vector3.zero;

        removeObjs.Clear();
        for( int i = 0; i < cardlistroot.childCount; i++ )
        {
            Transform t = cardlistroot.GetChild(i);
            removeObjs.Add(t.gameObject);
        }

        // The row container is emptied of the previous reward's cards and then hidden until the
        // finishing tap shows the completed row.
        cardlistroot.gameObject.SetActive(true);
        for( int i = 0; i < removeObjs.Count; i++ )
        {
            FN.DestroyObject(removeObjs[i], false);
        }
        cardlistroot.gameObject.SetActive(false);

        removeObjs.Clear();

        ShowGold = false;
        m_Opening.SetActive(true);

        if( m_BoxObject != null )
        {
            FN.DestroyObject(m_BoxObject, false);
            m_BoxObject = null;
        }

        GameObject objbox = null;

        SoundObj = ResourcesManager.Load("Sound/BoxOpen");
        // Box types 0 and 1 share model entry 1 and types 2 to 6 use their own entry. Any other
        // value loads no model, so no new box is created.
        if( m_boxtype == 0 || m_boxtype == 1 )
        {
            objbox = ResourcesManager.Load(FN.BOX_Obj_NAME[1]);
        }
        else if( m_boxtype == 2 )
        {
            objbox = ResourcesManager.Load(FN.BOX_Obj_NAME[2]);
        }
        else if( m_boxtype == 3 )
        {
            objbox = ResourcesManager.Load(FN.BOX_Obj_NAME[3]);
        }
        else if( m_boxtype == 4 )
        {
            objbox = ResourcesManager.Load(FN.BOX_Obj_NAME[4]);
        }
        else if( m_boxtype == 5 )
        {
            objbox = ResourcesManager.Load(FN.BOX_Obj_NAME[5]);
        }
        else if( m_boxtype == 6 )
        {
            objbox = ResourcesManager.Load(FN.BOX_Obj_NAME[6]);
        }

        if( objbox != null )
        {
            m_BoxObject = FN.CreateGameObject(boxroot, objbox, Vector3.zero, Vector3.zero, false );
            m_Animator = m_BoxObject.GetComponent<Animator>();
            if( m_Animator != null )
            {
                m_Animator.Play("box_idle");
            }
        }
    }

    void OnEnable()
    {
        //최초 한번만 lobby에서 생성하여 전달 받는다......

        if( _parent == null )
        {
            // The LobbyManager and its model view are looked up only while still null. On every
            // enable the model is moved under posModelView with a reset local transform and set to
            // idle.
            _parent = (LobbyManager)FindObjectOfType(typeof(LobbyManager));
        }

        if( _parent != null && null == _modelView )
        {
            _modelView = _parent.GetModelView();
        }

        if( null != _modelView )
        {
            _modelView.transform.parent = posModelView;
            _modelView.transform.localPosition = Vector3.zero;
            _modelView.transform.localRotation = Quaternion.identity;
            _modelView.transform.localScale = Vector3.one;

            _modelView.PlayAnimation(Player.ANIMATION.eIdle1);
        }
    }

    private void SetBox(int box)
    {
    }

    /// <summary>
    /// One reveal step. moneytype 1 reveals gold and 2 reveals diamonds. Any other value files the
    /// active card into the row and reveals the next list entry, or shows the finished row when the
    /// list is exhausted.
    /// </summary>
    private IEnumerator BoxOpenEvent(int moneytype, float time)
    {
        m_RewardCount--;

        // The box-open effect, sound and delay of time seconds play only while list entries
        // remain; with an empty list the gold step runs at once.
        if( reworldcnt < m_ReworldList.Count )
        {
            GameObject objboxopen = ResourcesManager.Load("UI/sfx_boxopen");
            GameObject boxsfx = FN.CreateGameObject(boxroot, objboxopen, new Vector3(0, 0, 0), Vector3.zero, false);
            boxsfx.transform.localScale = objboxopen.transform.localScale;
            boxsfx.SetActive(true);

            m_RewardCountLabel.text = string.Format("x{0}", m_RewardCount);

            LobbyManager.Inst().PlaySfxSound( "opencard", 1f );

            yield return new WaitForSeconds(time);
        }

        if( moneytype == 1 )
        {
            // Shows the gold card; the coin count-up starts 0.1 s later.
            m_GetGold.SetActive(true);

            GameObject objcardopen = ResourcesManager.Load("UI/sfx_cardopen");
            GameObject cardSfx = FN.CreateGameObject(getcardroot, objcardopen, new Vector3(0, 0, 0), Vector3.zero, false);
            cardSfx.transform.localScale = objcardopen.transform.localScale;
            cardSfx.SetActive(true);

            m_CurrentGold.SetActive(true);
            m_RewardCountLabel.text = string.Format("x{0}", m_RewardCount);

            yield return new WaitForSeconds(0.1f);

            m_GoldUpTime = Time.time;

            yield return new WaitForSeconds(0.2f);
        }
        else if( moneytype == 2 )
        {
            // Diamond step: the gold card is hidden and the diamond card becomes active. After 0.3
            // s the gold card is moved into the row's next slot, so it comes first in the row when
            // diamonds were granted.
            m_DiamondUpTime = Time.time;

            m_CurrentGold.SetActive(false);

            GameObject objcardopen = ResourcesManager.Load("UI/sfx_cardopen");
            GameObject cardSfx = FN.CreateGameObject(getcardroot, objcardopen, new Vector3(0, 0, 0), Vector3.zero, false);
            cardSfx.transform.localScale = objcardopen.transform.localScale;
            cardSfx.SetActive(true);

            m_GetGold.SetActive(false);

            m_GetDiamond.SetActive(true);
            m_ActiveCard = m_GetDiamond;

            m_RewardCountLabel.text = string.Format("x{0}", m_RewardCount);

            yield return new WaitForSeconds(0.1f);
            yield return new WaitForSeconds(0.2f);

            m_GetGold.transform.parent = cardlistroot;
            m_GetGold.transform.localPosition = new Vector3(m_listpos, 0, 0);
            m_listpos += 180.0f;
        }
        else
        {
            // Files the face-up card into the row at m_listpos and hides its info panel, whichever
            // of the two card components it carries.
            if( m_ActiveCard != null )
            {
                if( m_ActiveCard == m_GetGold )
                {
                    m_CurrentGold.SetActive(false);
                }

                if( m_ActiveCard == m_GetDiamond )
                {
                    m_CurrentDiamond.SetActive(false);
                    m_DiamondLabel.gameObject.SetActive(true);

                    // The gold card was deactivated in the diamond step but already sits in the
                    // row, so it is switched back on when the diamond card is filed.
                    m_GetGold.SetActive(true);
                }

                m_ActiveCard.transform.parent = cardlistroot;
                m_ActiveCard.transform.localPosition = new Vector3(m_listpos, 0, 0);

                UIEquipBoxItem equipbox = m_ActiveCard.GetComponent<UIEquipBoxItem>();
                if( equipbox != null )
                    equipbox.HideInfo();

                UICardBoxItem cardbox = m_ActiveCard.GetComponent<UICardBoxItem>();
                if( cardbox != null )
                    cardbox.HideInfo();

                m_listpos += 180.0f;
            }

            if( reworldcnt < m_ReworldList.Count )
            {
                stItem itemcard = m_ReworldList[reworldcnt];
                int Rarity = 0;
                // Indexes below FN.MAX_ITEMCARD are equipment and use the equip card prefab; all
                // others are monster cards. The last SetItemInfo flag is true when
                // GD.FindInvenItem returns an entry whose nIndex is 0.
                if( itemcard.nIndex < FN.MAX_ITEMCARD )
                {
                    GameObject newObject = ResourcesManager.Load("UI/lobby/ui_equip_box_item");
                    m_ActiveCard = FN.CreateGameObject(getcardroot, newObject, new Vector3(0, 0, 0), Vector3.zero, false);
                    UIEquipBoxItem equipbox = m_ActiveCard.GetComponent<UIEquipBoxItem>();

                    STRUCT_EQUIPITEM eqitem = DataManager.Inst().GetEquipItemData(itemcard.nIndex, itemcard.nLevel);
                    equipbox.SetItemInfo(itemcard, eqitem, GD.IsEquipItem(itemcard.nIndex), (GD.FindInvenItem(itemcard.nIndex).nIndex == 0) ? true : false);

                    Rarity = eqitem.Rarity;
                }
                else
                {
                    GameObject newObject = ResourcesManager.Load("UI/lobby/ui_card_box_item");
                    m_ActiveCard = FN.CreateGameObject(getcardroot, newObject, new Vector3(0, 0, 0), Vector3.zero, false);
                    m_ActiveCard.SetActive(true);
                    UICardBoxItem cardbox = m_ActiveCard.GetComponent<UICardBoxItem>();

                    cardbox.SetItemInfo(itemcard.nCount, itemcard.nIndex);

                    Rarity = DataManager.Inst().GetMonsterData(itemcard.nIndex, itemcard.nLevel).Rarity;
                }

                GameObject objcardopen = null;
                // Rarity 4 and 5 get their own opening effects, and every other rarity uses the
                // normal one.
                if( Rarity == 4 )
                {
                    objcardopen = ResourcesManager.Load("UI/sfx_cardopen1");
                }
                else if( Rarity == 5 )
                {
                    objcardopen = ResourcesManager.Load("UI/sfx_cardopen2");
                }
                else
                {
                    objcardopen = ResourcesManager.Load("UI/sfx_cardopen");
                }

                GameObject cardSfx = FN.CreateGameObject(getcardroot, objcardopen, new Vector3(0, 0, 0), Vector3.zero, false);
                cardSfx.transform.localScale = objcardopen.transform.localScale;
                cardSfx.SetActive(true);

                LobbyManager.Inst().PlaySfxSound( "GetCard", 1f );

                yield return new WaitForSeconds(0.4f);
            }
            else
            {
                // List exhausted: no card stays active, the row is shown, the opening overlay is
                // hidden and the gold total label appears.
                m_ActiveCard = null;
                cardlistroot.gameObject.SetActive(true);

                m_Opening.SetActive(false);

                m_GoldLabel.gameObject.SetActive(true);
            }

            // Incremented on both branches, so the finishing step leaves reworldcnt at count + 1.
            // E.g. with 2 items, the taps reveal gold, item 0 and item 1, the fourth tap completes
            // the row (reworldcnt 3), and the fifth closes the screen.
            reworldcnt++;

            if( m_ReworldList.Count == reworldcnt )
            {
                // m_Animator is only set when a box model was loaded, so it is checked first.
                if( m_Animator != null )
                    m_Animator.Play("box_empty");
            }
        }

        // Clearing the handle is what lets GetNextItem start the next diamond or item step.
        if( m_TimerEvent != null )
        {
            StopCoroutine( m_TimerEvent );
            m_TimerEvent = null;
        }
    }

    /// <summary>
    /// Called once per tap. The step is picked from state: gold first, then diamonds once if
    /// granted, then list entries, then closing.
    /// </summary>
    public void GetNextItem()
    {
        // The gold tap does not check m_TimerEvent; ShowGold alone keeps it from repeating.
        if( ShowGold == false )
        {
            if( m_Animator != null )
            {
                m_Animator.Play("box_get");
            }

            // SoundObj is loaded in BuildReworld and instantiated without a parent on each opening
            // tap, only when GD.OPTION_SOUND is set.
            if( GD.OPTION_SOUND && SoundObj != null )
            {
                GameObject soundobj = FN.CreateGameObject(null, SoundObj, new Vector3(0, 0, 0), Vector3.zero, false);
            }

            m_TimerEvent = StartCoroutine(BoxOpenEvent(1, 0.42f));
            ShowGold = true;
            return;
        }
        else if( m_AddDiamond != 0 )
        {
            if( m_TimerEvent != null )
                return;

            if( m_Animator != null )
            {
                m_Animator.Play("box_get");
            }

            if( GD.OPTION_SOUND && SoundObj != null )
            {
                GameObject soundobj = FN.CreateGameObject(null, SoundObj, new Vector3(0, 0, 0), Vector3.zero, false);
            }

            m_TimerEvent = StartCoroutine(BoxOpenEvent(2, 0.42f));
            m_AddDiamond = 0;

            // Switches the visible counter from gold to diamond as soon as the tap is taken,
            // without waiting for the coroutine's delays.
            m_CurrentGold.SetActive(false);
            m_CurrentDiamond.SetActive(true);

            return;
        }
        else
        {
            // Closes only after the finishing step has pushed reworldcnt past the count. The
            // screen deactivates itself and notifies the lobby.
            if( m_ReworldList.Count < reworldcnt )
            {
                gameObject.SetActive(false);
                LobbyManager.Inst().OnRewardSceneClose();
            }
            else
            {
                if( m_TimerEvent != null )
                    return;

                if( m_Animator != null )
                {
                    // On the finishing tap, when reworldcnt equals the count, the box shows empty.
                    // Otherwise box_get restarts from its first frame with the open sound.
                    if( m_ReworldList.Count == reworldcnt )
                    {
                        m_Animator.Play("box_empty");
                    }
                    else
                    {
                        m_Animator.ForceStateNormalizedTime(0.0f);
                        m_Animator.Play("box_get");
                        if( GD.OPTION_SOUND && SoundObj != null )
                        {
                            GameObject soundobj = FN.CreateGameObject(null, SoundObj, new Vector3(0, 0, 0), Vector3.zero, false);
                        }
                    }
                }

                m_TimerEvent = StartCoroutine(BoxOpenEvent(0, 0.42f));
            }
        }
    }
}

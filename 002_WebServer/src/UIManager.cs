/*
 * Drives the in-battle HUD of a Unity scene and the client side of one match, from loading to the
 * result screen. Start launches DataLodingEvent, which loads the map and then runs
 * GameServerLoginEvent. That coroutine connects, joins or rejoins a room, and waits for packet
 * callbacks such as ServerConnectOK and RoomData to advance m_LodingStep. During play, Update
 * polls timers that other methods set: summon cooldowns, MP regeneration, recall, imprint, the
 * tower countdown, the HP trail and a ping watchdog, while Timer1Sec drives the match clock.
 * WarResult computes and posts the rewards; in mode 3 WarEnd then waits for the web reply before
 * showing the result panel, and PlayerPrefs keys carry room and player state across a restart for
 * rejoining.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CNetwork;
using GameProtocol;
using GameMsgPacket;

using Facebook.Unity;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WebServer;

/// <summary>
/// Single scene instance, published by Awake through m_Instance and returned by Inst(). Network
/// callbacks are attached to and detached from the static CNetworkManager events throughout. Every
/// path that leaves the match removes ServerConnect, GameManager's PacketProc and
/// OnNetworkDisconnected before shutting the connection down, so the shutdown is not counted as a
/// drop.
/// </summary>
public class UIManager : MonoBehaviour
{
    private static UIManager m_Instance = null;

    public UILabel m_SummonCountLabel;
    public GameObject m_UserMessagePanel;
    public GameObject m_PrimiumBoostCoin;
    public GameObject m_PrimiumBoostTrophyWin;
    public GameObject m_PrimiumBoostTrophyLose;

    public GameObject m_PopupReConnect;
    public GameObject m_MsgStatePingObject;
    public GameObject m_MsgStateObject;    

    public UILabel m_ExpLabel;    
    public UILabel m_LodingLabel;
    public UISlider m_LodingBar;
    public GameObject m_PopupCloseUser;
    public GameObject m_TowerMessage;
    public GameObject m_IntrudeMessage;

    public GameObject m_ServerStateObject;

    private LodingStep m_LodingStep;
    public GameObject m_GetMaterialsObject;
    public GameObject m_FullMPObject;
    public UILabel m_MapNameLabel;
    public GameObject m_LodingScene;
    public UILabel m_LodingStateLabel;
    public UILocalize m_GameTip;
    public GameObject m_GameScene;

    public UILabel m_MyUserLabel;
    public UILabel[] m_UserLabel;
    public UILabel[] m_UserOpingLabel;
    public GameObject m_UserOping;

    public GameObject m_UnitTargetCorssObject;
    public GameObject m_UnitTargetCorsshair;
    public UISprite m_UnitTargetCorss;
    int m_CursorState = 0;


    public UISprite m_WeaponAttackTypeSprite;

    public GameObject m_ServerDisconnect;
    /// <summary>
    /// False makes Update show m_ServerDisconnect and hide the reconnect popup. It is set false
    /// when the saved room id can't be parsed, when the internet wait times out, or on the third
    /// disconnect; ConnectGSSrver sets it back to true.
    /// </summary>
    bool m_ServerConnect = true;
    /// <summary>
    /// Counts OnNetworkDisconnected calls. The third call stops reconnecting, and a successful
    /// rejoin in ReServerConnect resets the count to 0.
    /// </summary>
    int m_ReServerConnect = 0;

    /// <summary>
    /// Handle of the running OutRoomEvent coroutine; while it is non-null, CloseEvnet refuses to
    /// start a second one.
    /// </summary>
    Coroutine m_OutRoomEvent = null;
    public UICardHelp m_CardHelp;

    UISprite[] m_ShortCutCoolSprite;

    /// <summary>
    /// These six-entry per-slot arrays are allocated in Awake and filled by BuildShortcut: card id
    /// (0 means empty), card level, cooldown end in Time.time seconds, cooldown length, MP cost and
    /// material cost.
    /// </summary>
    ushort[] m_ShortCutMonster;
    ushort[] m_ShortCutMonsterLevel;
    float[] m_ShortCutCoolTime;
    float[] m_ShortCutCoolTimeValue;
    float[] m_ShortCutMPCost;
    int[] m_ShortCutGoldCost;

    /// <summary>
    /// Spawned card widgets for each slot. BuildShortcut destroys and recreates them, and a null
    /// m_ShortcutInfo entry tells Update's graying pass that the slot has no card.
    /// </summary>
    GameObject[] m_ShortCutCard = new GameObject[6];
    UICardShortcut[] m_ShortcutInfo = new UICardShortcut[6];

    /// <summary>
    /// Material count spent on summons. RebuildMateralUI clamps negative values to 0 before it
    /// writes the label.
    /// </summary>
    int m_Materials;

    UILabel m_MaterialLabel;


    UISlider m_MPProgressBar;
    UILabel m_MPLabel;
    /// <summary>
    /// MP is a float so that per-frame regeneration can add fractions; the label shows its floor,
    /// and Update caps it at m_MaxMP.
    /// </summary>
    float m_CurrnetMP = 100;
    float m_MaxMP = 100;
    float m_ChargeMP = 2;

    public UISlider m_BattleExpSlider;
    public UILabel m_BattleLabel;

    public UIProgressBar m_HPSlider;
    public UIProgressBar m_HPOldSlider;
    /// <summary>
    /// Time.time of the last HP change. While this is non-zero, Update lerps the trailing bar from
    /// m_HpSliderOldValue toward the live value, then resets it to 0.
    /// </summary>
    float m_HpSliderUpdateTime = 0;
    float m_HpSliderOldValue = 0;

    public UILabel m_GamePlayTimeLabel;

    public GameObject m_SfxHitUI;
    /// <summary>
    /// Owner of each of the three capture spots, as set by UpdateSpotVersus. The value 2 is treated
    /// as nobody's; any other value is compared with a player's m_Team. WarEnd passes this array to
    /// the result panel.
    /// </summary>
    int[] m_Versus = new int[3] { 2, 1, 2 };

    public UIRevive m_ReviveUI;
    public UISprite[] m_SpotVersusSprite;

    public UITowerCrisisEvent[] m_TowerCrisisEvent;

    public ChattMessage m_ChattMessage;

    public UIWarResult m_WarResult;
    public UILabel m_FPSLabel;

    float m_UpdateFPSTime = 0;
    int m_UpdateFPSCnt = 0;
    /// <summary>
    /// Ring buffer that GameFpsCheck fills with the last 20 per-frame FPS samples.
    /// </summary>
    float[] m_RenderFPS = new float[20];


    /// <summary>
    /// Time.time of the last ServerMsg call; Update's watchdog measures server silence from it.
    /// </summary>
    float m_UpdateTime = 0;
    /// <summary>
    /// 0 means no probe ping is outstanding, a positive value is the time the probe was sent, and
    /// -1 means the watchdog has given up. The -1 keeps Update from sending another probe or
    /// starting another reconnect check.
    /// </summary>
    float m_SendPingTime = 0;

    public Transform[] m_ShortCut;
    public GameObject[] m_ShortCutBg;

    public GameObject m_PlayInfo;

    public Transform m_DamageTrans;
    public Transform m_ExpTrans;
    public UILabel m_AdmissionGold;

    public GameObject m_UserMessage;
    public GameObject m_TimeOut;

    public Transform m_SfxHPDest;
    public Transform m_SfxGoldDest;
    /// <summary>
    /// ServerTick before which Timer1Sec will not request another wave of item drops.
    /// </summary>
    long m_HpUnitCreateTime = 0;

    public GameObject m_BGM;


    public GameObject m_SelectTarget;
    public UISlider m_SelectTargetHp;

    public GameObject m_Imprint;
    public UISlider m_ImprintBar;
    public UILabel m_ImprintTime;
    public GameObject m_ImprintBtn;
    public Transform m_MinimapRoot;

    /// <summary>
    /// Position where imprinting began. CheckImprintPos cancels the imprint if the player moves
    /// more than 5 units from it.
    /// </summary>
    Vector3 m_ImprintPoint;
    Player m_ImprintTower = null;
    /// <summary>
    /// ServerTick when the imprint countdown started; Update measures 8000 ms from this value.
    /// </summary>
    long m_ImprintTick = 0;

    public GameObject m_GameStartObject;
    public UILabel m_GameStartMessage;

    public UILabel m_TowerTime;
    Vector3 m_TowerPos;
    /// <summary>
    /// ServerTick deadline of the 30-second countdown that starts when all three spots have one
    /// owner; 0 means no countdown is running.
    /// </summary>
    long m_TowerEndTime = 0;

    public Transform m_TransUserStateMP;
    public Transform m_TransUserStateMaterials;

    public GameObject m_WarMode1;
    public GameObject m_WarMode2;

    public UISlider m_TowerHP1;
    public UISprite m_TowerHPSprite1;
    public GameObject m_TowerHPSfxSprite1;
    public UISprite m_TowerHPRegenSfxSprite1;
    public UITowerCrisisEvent m_TowerHPHit1;

    public UISlider m_TowerHP2;
    public UISprite m_TowerHPSprite2;
    public GameObject m_TowerHPSfxSprite2;
    public UITowerCrisisEvent m_TowerHPHit2;
    public UISprite m_TowerHPRegenSfxSprite2;


    public UISlider m_RecallBar;
    public UILabel m_RecalLabel;
    public float m_RecallActionTime = 0;
    public UISprite m_RecallCoolSprite;
    public UILabel m_RecallCoolLabel;
    public float m_RecallCoolTime = 0;

    public UISprite m_AttackEventCool;

    public GameObject m_GameServerConnectError;
    public GameObject m_GameServerConnectFalse;
    public GameObject m_ErrorGameRoom;
    public UILabel m_ErrorGameRoomLabel;

    public GameObject m_MapNamePopup;

    /// <summary>
    /// Set by CloseUser. It disables Update's ping watchdog for the rest of the scene.
    /// </summary>
    bool m_GameClose = false;

    Coroutine m_MaterialsObjectEvent;

    /// <summary>
    /// m_WarReport is set when the war reward reply arrives and releases WarEnd's wait.
    /// m_WarReportBS is set in WarResult so that Timer1Sec stops hiding the start panel, which then
    /// shows reward status. m_WarResultWebMsg makes WebError resend the stored reward request.
    /// </summary>
    bool m_WarReport = false;
    bool m_WarReportBS = false;
    bool m_WarResultWebMsg = false;

    /// <summary>
    /// The last war reward request, kept so that ReSendWarReward can post it again.
    /// </summary>
    Web_UpdateWarReward m_webRewardMsg;

    /// <summary>
    /// Set by OnNetworkDisconnected on the first two drops; Update consumes the flag once to start
    /// a reconnect.
    /// </summary>
    bool m_ReConnectGameServer = false;
    enum MyUnitMoveDir
    {
        eNone   = 0,
        eUP     = 1,
        eDOWN   = 2,
        eLEFT   = 3,
        eRIGHT  = 4
    }
    /// <summary>
    /// Direction held down through UnitMove. Update turns it into a MyUnitMove call every frame
    /// until UnitMoveStop clears it.
    /// </summary>
    MyUnitMoveDir m_UnitMoveDirection = MyUnitMoveDir.eNone;

    public bool m_bTutorial = false;

	Coroutine m_GameServerLoginEvent;
    /// <summary>
    /// Vsync and frame rate saved by RefreshForcedFrameRate so it can restore them later; a
    /// cachedVSync of -1 means nothing is cached.
    /// </summary>
    int cachedVSync;
    int cachedFrameRate;
    int forcedFrameRate;
    bool forceFrameRate;
    public static UIManager Inst()
    {
        return m_Instance;
    }

    /// <summary>
    /// Ends the session for good. Clearing "ri" and "bs" makes the next GameServerLoginEvent do a
    /// fresh join instead of a rejoin. The handlers come off before the shutdown so the disconnect
    /// does not trigger a reconnect. WebResultEvent calls this on the overlap-logout error.
    /// </summary>
    public void CloseUser()
    {
        m_GameClose = true;

        m_GameScene.SetActive(false);
        
        PlayerPrefs.SetString("ri", string.Empty);
        PlayerPrefs.SetString("bs", string.Empty);

        CNetworkManager.OnConnectEvent -= ServerConnect;
        CNetworkManager.PacketProc -= GameManager.Inst().PacketProc;
        CNetworkManager.OnDisconnected -= OnNetworkDisconnected;

        StartCoroutine(CloseUserEvent());
    }

    public Coroutine m_ReConnectCheckObj;
    /// <summary>
    /// Started by Update once a probe ping has gone 10 seconds without an answer. The handlers are
    /// removed first so the forced shutdown is not counted by OnNetworkDisconnected. The popup
    /// appears only after IsConnected reports false, and its button calls REConnectBtn.
    /// </summary>
    public IEnumerator ReConnectCheckUser()
    {
        // 해당 패킷 핸들러를 중지 한다.
        CNetworkManager.OnConnectEvent -= ServerConnect;
        CNetworkManager.PacketProc -= GameManager.Inst().PacketProc;
        CNetworkManager.OnDisconnected -= OnNetworkDisconnected;

        // 연결을 종료 한다.
        CNetworkManager.GetInstance().OnShutdown();

        while(CNetworkManager.GetInstance().IsConnected())
            yield return 0;

        m_PopupReConnect.SetActive(true);
    }

    public void REConnectBtn()
    {

        // Without internet access, InternetCheck waits up to 10 seconds and then connects by
        // itself. Otherwise the connection starts here. In both cases ReServerConnect receives the
        // result and decides about the rejoin.
        if (!FN.InternetCheck)
        {
            StartCoroutine(InternetCheck());
        }
        else
        {
            if (m_ServerStateObject != null)
                m_ServerStateObject.SetActive(true);
           
            // ReServerConnect removes itself after the first connect result, so each press adds
            // exactly one subscription that fires once.
            CNetworkManager.OnConnectEvent += ReServerConnect;
            CNetworkManager.GetInstance().ConnectNetwork(GD.BS_SERVER, GD.BS_SERVER_PORT);

            // 패킷 핸들러를 바인드 한다.
            CNetworkManager.PacketProc += GameManager.Inst().PacketProc;
            CNetworkManager.OnDisconnected += OnNetworkDisconnected;
        }
        m_PopupReConnect.SetActive(false);
    }

    /// <summary>
    /// Waits a frame, shuts the connection down, then after one second shows the closed-user popup.
    /// Zeroing GD.m_WarRemainTime stops Update's ping watchdog, which needs more than 1 second
    /// remaining.
    /// </summary>
    IEnumerator CloseUserEvent()
    {
        yield return 0;

        // 연결을 종료 한다.
        CNetworkManager.GetInstance().OnShutdown();
        yield return new WaitForSeconds(1.0f);

        m_PopupCloseUser.SetActive(true);
        GD.m_WarRemainTime = 0;
    }

    public void GameClose()
    {
        Application.Quit();
    }


    /// <summary>
    /// Turns a tower's HP into a 0–1 fraction and drives bar 1 for the local player's team and bar
    /// 2 for the other team. Negative HP counts as 0 and fractions above 1 are clamped; for
    /// example, hp 150 of maxhp 1000 gives 0.15. Nothing happens until GD.MyPlayer exists, because
    /// the team sides depend on it.
    /// </summary>
    public void UpdateTowerHP(int team, int hp, int maxhp)
    {
        if (hp < 0) hp = 0;
        float value = (float)hp / (float)maxhp;

        if (value > 1) value = 1;

        if (GD.MyPlayer == null)
            return;

        if (team == GD.MyPlayer.m_Team)
        {
            m_TowerHPHit1.SetValue(value);
            
            if (hp != 0)
            {
                // Compares the bar's previous value with the new one, so the warning fires only on
                // a downward crossing of 20% or 10%. For example, 0.25 → 0.18 fires, 0.18 → 0.15
                // does not, and 0.15 → 0.08 fires again. At hp 0 the warning never shows.
                if (m_TowerHP1.value > 0.2f && value <= 0.2f)
                {
                    if (m_TowerMessage != null)
                        m_TowerMessage.SetActive(true);
                }
                else if (m_TowerHP1.value > 0.1f && value <= 0.1f)
                {
                    if (m_TowerMessage != null)
                        m_TowerMessage.SetActive(true);
                }
            }

            // A rise in value means regeneration. The regen sprite is filled to the new value and
            // shown before the bar itself moves.
            if (m_TowerHP1.value < value && m_TowerHPRegenSfxSprite1  != null)
            {
                m_TowerHPRegenSfxSprite1.fillAmount = value;
                m_TowerHPRegenSfxSprite1.gameObject.SetActive(true);
            }
            m_TowerHP1.value = value;

            // Below 20% the danger effect stays on; any later update at or above 20% turns it off.
            if (value < 0.2f)
            {
                m_TowerHPSfxSprite1.SetActive(true);
            }
            else
            {
                m_TowerHPSfxSprite1.SetActive(false);
            }
        }
        else
        {
            // The enemy bar gets the same regen and danger handling but no warning message.
            if (m_TowerHP2.value < value && m_TowerHPRegenSfxSprite2 != null)
            {
                m_TowerHPRegenSfxSprite2.fillAmount = value;
                m_TowerHPRegenSfxSprite2.gameObject.SetActive(true);
            }
            m_TowerHP2.value = value;
            m_TowerHPHit2.SetValue(value);
            if (value < 0.2f)
            {
                m_TowerHPSfxSprite2.SetActive(true);
            }
            else
            {
                m_TowerHPSfxSprite2.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Sets GD.m_ImprintMode to 2, which makes Update run the 8-second countdown from this
    /// ServerTick and fill the progress bar.
    /// </summary>
    public void StartImprint()
    {
        m_ImprintTick = FN.ServerTick;
        GD.m_ImprintMode = 2;

        if (!m_ImprintBar.gameObject.active)
        {
            m_ImprintBar.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Releases the claim only when the current tower is held by this player's mob, sending code 0
    /// to the server. It then hides the panel and clears the player's imprint mode. With check
    /// true, it scans for an enemy tower within 2 units that is free or already ours and reopens
    /// the prompt for it. If several towers qualify, the last one in GD.m_TowerPlayer wins.
    /// </summary>
    public void CancelImprint(bool check = false)
    {
        if (m_ImprintTower != null && m_ImprintTower.m_ImprintMob == GD.m_MyMob)
        {
            NetMSGManager.MSG_Imprint(GD.m_MyMob, m_ImprintTower.m_Mob, 0);
            m_ImprintTower.m_ImprintMob = 0;
            m_ImprintTick = 0;
        }

        if (m_Imprint.active)
        {
            m_Imprint.SetActive(false);
            GD.m_ImprintMode = 0;
        }

        GD.MyPlayer.SetImprintMode(false, 0);

        if (check)
        {
            bool onImprint = false;
            Player player = null;
            for (int i = 0; i < 3; i++)
            {
                if (GD.m_TowerPlayer[i] == null)
                    continue;

                if (GD.m_TowerPlayer[i].m_ImprintMob != 0 && GD.m_TowerPlayer[i].m_ImprintMob != GD.m_MyMob)
                    continue;

                if (GD.m_TowerPlayer[i].m_Team == GD.MyPlayer.m_Team)
                    continue;

                if(FN.UnitDistance(GD.m_MyPlayer, GD.m_TowerPlayer[i]) < 2.0f)
                {
                    onImprint = true;
                    player = GD.m_TowerPlayer[i];
                }
            }

            if (onImprint)
                SetImprint(onImprint, player);
        }
    }

    /// <summary>
    /// mode true is honoured only while GD.m_ImprintMode is 0, so it cannot interrupt a running
    /// imprint. A free tower (m_ImprintMob 0) shows the start button, a tower held by our mob shows
    /// the progress bar, and a tower held by another mob hides the panel. mode false closes the
    /// panel and, if we hold the tower, releases it with code 0 just as CancelImprint does.
    /// </summary>
    public void SetImprint(bool mode, Player tower)
    {
        if (mode)
        {
            if (GD.m_ImprintMode == 0)
            {
                if (!m_Imprint.active)
                {
                    m_Imprint.SetActive(true);
                }

                if (tower.m_ImprintMob == 0)
                {
                    if (m_ImprintBar.gameObject.active)
                    {
                        m_ImprintBar.gameObject.SetActive(false);
                    }

                    if (!m_ImprintBtn.active)
                    {
                        m_ImprintBtn.SetActive(true);
                    }
                    m_ImprintTower = tower;
                }
                else if (tower.m_ImprintMob == GD.m_MyMob)
                {
                    m_ImprintTower = tower;
                    if (!m_ImprintBar.gameObject.active)
                    {
                        m_ImprintBar.gameObject.SetActive(true);
                    }

                    if (m_ImprintBtn.active)
                    {
                        m_ImprintBtn.SetActive(false);
                    }
                }
                else
                {
                    if (m_Imprint.active)
                    {
                        m_Imprint.SetActive(false);
                    }

                    m_ImprintTower = null;
                }
            }
        }
        else
        {
            if (m_Imprint.active)
            {
                m_Imprint.SetActive(false);
                GD.m_ImprintMode = 0;
            }


            if (m_ImprintTower != null && m_ImprintTower.m_ImprintMob == GD.m_MyMob)
            {
                NetMSGManager.MSG_Imprint(GD.m_MyMob, m_ImprintTower.m_Mob, 0);
                m_ImprintTower.m_ImprintMob = 0;
                m_ImprintTick = 0;
            }

            m_ImprintTower = null;
        }
    }


    /// <summary>
    /// Distance is measured from the point ImprintEvent recorded. Moving from (0,0,0) to (4,0,4),
    /// about 5.66 units, is more than 5 and cancels the imprint.
    /// </summary>
    public void CheckImprintPos()
    {
        if (m_ImprintTower == null)
            return;

        float distance = Vector3.Distance(m_ImprintPoint, GD.MyPlayer.GetTransFormLocalPos());

        if (distance > 5f)
        {
            CancelImprint();
        }
    }
    /// <summary>
    /// Button handler. It marks the tower as held by our mob locally, records the start position
    /// for CheckImprintPos, and sends code 1 to the server. The countdown itself begins only when
    /// StartImprint is called.
    /// </summary>
    void ImprintEvent()
    {
        if (m_ImprintTower == null)
            return;

        m_ImprintTower.m_ImprintMob = GD.m_MyMob;
        m_ImprintPoint = GD.MyPlayer.GetTransFormLocalPos();

        if (m_ImprintBtn.active)
        {
            m_ImprintBtn.SetActive(false);
        }
        
        m_ImprintTime.text = string.Empty;

        NetMSGManager.MSG_Imprint(GD.m_MyMob, m_ImprintTower.m_Mob, 1);
    }


    /// <summary>
    /// Instantiates the minimap icon prefab under m_MinimapRoot and binds it to the player; the
    /// caller keeps the returned object.
    /// </summary>
    public GameObject AddMinimapIcon(Player player)
    {
        GameObject prefab = ResourcesManager.Load("UI/game/MinimapIcon");

        GameObject obj = FN.CreateGameObject(m_MinimapRoot, prefab, Vector3.zero, Vector3.zero, false);
        UIMinimapIcon uiminimap = obj.GetComponent<UIMinimapIcon>();
        uiminimap.InitData(player);            
      
        return obj;
    }
    /// <summary>
    /// Toggles the quick-message panel; picking a message in UserMessage closes it again.
    /// </summary>
    void OpenUserMessage()
    {
        if (m_UserMessage.active)
        {
            m_UserMessage.SetActive(false);
        }
        else
        {
            m_UserMessage.SetActive(true);
        }
    }
    void CloseUserMessage()
    {
        m_UserMessage.SetActive(false);
    }
    /// <summary>
    /// The parameter is a slot string from the UI. Slots 0–20 are added to eUserMessage1 to form
    /// the action type, so "3" gives eUserMessage1 + 3. int.Parse throws on a non-numeric string.
    /// The message is broadcast as an action cast and also shown locally through AddUserMessage.
    /// </summary>
    void UserMessage(string _param)
    {
        int slot = int.Parse(_param);

        if (slot < 0 || slot > 20)
            return;

        GameManager.ACTIONTYPE msg = (GameManager.ACTIONTYPE)((short)((short)GameManager.ACTIONTYPE.eUserMessage1 + (short)slot));

        NetMSGManager.MSG_ActionCast(GD.m_MyMob, msg, GD.m_MyPlayer.GetTransFormLocalPos(), 0, 0);

        m_UserMessage.SetActive(false);


        AddUserMessage(GD.m_MyPlayer.m_strName, msg);


    }
    /// <summary>
    /// Turns an action type into localized text (messages 1–10) or an emoticon sprite name (icons
    /// 1–8). Icons 9 and 10 pass through with both strings empty. Any other action type returns
    /// without showing anything.
    /// </summary>
    public void AddUserMessage(string user, GameManager.ACTIONTYPE msg)
    {
        string message = string.Empty;
        string icon = string.Empty;

        if (msg == GameManager.ACTIONTYPE.eUserMessage1)
        {
            //말풍선 내용만 교체
            message = Localization.Get("battle_user_msg1");
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessage2)
        {
            message = Localization.Get("battle_user_msg2");
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessage3)
        {
            message = Localization.Get("battle_user_msg3");
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessage4)
        {
            message = Localization.Get("battle_user_msg4");
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessage5)
        {
            message = Localization.Get("battle_user_msg5");
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessage6)
        {
            message = Localization.Get("battle_user_msg6");
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessage7)
        {
            message = Localization.Get("battle_user_msg7");
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessage8)
        {
            message = Localization.Get("battle_user_msg8");
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessage9)
        {
            message = Localization.Get("battle_user_msg9");
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessage10)
        {
            message = Localization.Get("battle_user_msg10");
        }

        else if (msg == GameManager.ACTIONTYPE.eUserMessageIcon1)
        {
            icon = "emoti_good";
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessageIcon2)
        {
            icon = "emoti_angry";
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessageIcon3)
        {
            icon = "emoti_cry";
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessageIcon4)
        {
            icon = "emoti_laugh";
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessageIcon5)
        {
            icon = "emoti_fright";
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessageIcon6)
        {
            icon = "emoti_sorry";
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessageIcon7)
        {
            icon = "emoti_love";
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessageIcon8)
        {
            icon = "emoti_boring";
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessageIcon9)
        {
            icon = string.Empty;
        }
        else if (msg == GameManager.ACTIONTYPE.eUserMessageIcon10)
        {
            icon = string.Empty;
        }
        else
        {
            return;
        }



        m_ChattMessage.UserMessageMessage(user, message, icon);

    }

    public void Setcursor(int _type)
    {
        m_CursorState = _type;
    }


    /// <summary>
    /// Records the new owner of a spot and restyles the HUD; slots outside 0–2 are ignored. Outside
    /// mode 3, a capture by team 0 or 1 plays the occupy sound. In mode 3, a captured spot's unit
    /// goes to the own-team or enemy tower hit widget.
    /// </summary>
    public void UpdateSpotVersus(int slot, int Versus, Player unit, Vector3 pos)
    {
        if (slot < 0 || slot >= 3)
            return;

        m_Versus[slot] = Versus;

        var zoneData = GD.m_ZoneData;

        if (zoneData.Mode != 3)
        {
            if (Versus == 0 || Versus == 1)
                GameManager.Inst().PlaySfxSound("OccupyTower", Vector3.zero, 1.0f);
        }

        int team = 0;
        if (GD.m_MyPlayer != null)
            team = GD.m_MyPlayer.m_Team;


        if (zoneData.Mode == 3 && Versus != 2)
        {
            if (team == Versus)
            {
                if (m_TowerHPHit1 != null)
                {
                    m_TowerHPHit1.SetTowerUnit(unit);
                }
            }
            else
            {
                if (m_TowerHPHit2 != null)
                {
                    m_TowerHPHit2.SetTowerUnit(unit);
                }
            }
        }

        // Team 0 sees the slots in order. Any other team (including the default 0 when there is no
        // player) sees slots 0 and 2 swapped onto the right and left flags, which mirrors the
        // view. The sprite gets _w when Versus is 2, _b when Versus equals the local team, and _r
        // otherwise.
        if (team == 0)
        {
            if (slot == 0)
            {
                if (Versus == 2)
                {
                    m_SpotVersusSprite[0].spriteName = "icon_flag_left_w";
                }
                else if (Versus == team)
                {
                    m_SpotVersusSprite[0].spriteName = "icon_flag_left_b";
                }
                else
                {
                    m_SpotVersusSprite[0].spriteName = "icon_flag_left_r";
                }

                m_TowerCrisisEvent[0].SetTowerUnit(unit);
            }
            else if (slot == 1)
            {
                if (Versus == 2)
                {
                    m_SpotVersusSprite[1].spriteName = "icon_flag_center_w";
                }
                else if (Versus == team)
                {
                    m_SpotVersusSprite[1].spriteName = "icon_flag_center_b";
                }
                else
                {
                    m_SpotVersusSprite[1].spriteName = "icon_flag_center_r";
                }
                m_TowerCrisisEvent[1].SetTowerUnit(unit);
            }
            else if (slot == 2)
            {
                if (Versus == 2)
                {
                    m_SpotVersusSprite[2].spriteName = "icon_flag_right_w";
                }
                else if (Versus == team)
                {
                    m_SpotVersusSprite[2].spriteName = "icon_flag_right_b";
                }
                else
                {
                    m_SpotVersusSprite[2].spriteName = "icon_flag_right_r";
                }
                m_TowerCrisisEvent[2].SetTowerUnit(unit);
            }
        }
        else
        {
            if (slot == 2)
            {
                if (Versus == 2)
                {
                    m_SpotVersusSprite[0].spriteName = "icon_flag_left_w";
                }
                else if (Versus == team)
                {
                    m_SpotVersusSprite[0].spriteName = "icon_flag_left_b";
                }
                else
                {
                    m_SpotVersusSprite[0].spriteName = "icon_flag_left_r";
                }
                m_TowerCrisisEvent[0].SetTowerUnit(unit);
            }
            else if (slot == 1)
            {
                if (Versus == 2)
                {
                    m_SpotVersusSprite[1].spriteName = "icon_flag_center_w";
                }
                else if (Versus == team)
                {
                    m_SpotVersusSprite[1].spriteName = "icon_flag_center_b";
                }
                else
                {
                    m_SpotVersusSprite[1].spriteName = "icon_flag_center_r";
                }
                m_TowerCrisisEvent[1].SetTowerUnit(unit);
            }
            else if (slot == 0)
            {
                if (Versus == 2)
                {
                    m_SpotVersusSprite[2].spriteName = "icon_flag_right_w";
                }
                else if (Versus == team)
                {
                    m_SpotVersusSprite[2].spriteName = "icon_flag_right_b";
                }
                else
                {
                    m_SpotVersusSprite[2].spriteName = "icon_flag_right_r";
                }
                m_TowerCrisisEvent[2].SetTowerUnit(unit);
            }
        }

        // When every spot has the same owner, a 30-second countdown starts once and keeps pos; any
        // split cancels it. Because m_Versus starts as {2, 1, 2}, at least two captures must
        // happen before this can fire. Update renders the remaining seconds.
        if (Versus != 2 && zoneData.Mode != 3)
        {
            if (m_Versus[0] == m_Versus[1] && m_Versus[0] == m_Versus[2])
            {
                if (m_TowerEndTime == 0)
                {
                    m_TowerEndTime = FN.ServerTick + 30000;
                    m_TowerPos = pos;
                    m_TowerTime.gameObject.SetActive(true);
                }
            }
            else
            {
                if (m_TowerEndTime != 0)
                {
                    m_TowerEndTime = 0;
                    m_TowerTime.text = string.Empty;
                    m_TowerTime.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Spawns a floating exp label under m_ExpTrans. A spawned object without a UIGetExp component
    /// is destroyed again; SetMyDamage follows the same pattern with UIDamage.
    /// </summary>
    public void AddMyExp(int damage)
    {
        GameObject prefab = ResourcesManager.Load("UI/game/UIGetExp");

        GameObject obj = FN.CreateGameObject(m_ExpTrans, prefab, Vector3.zero, Vector3.zero, false);
        if (obj == null) return;

        UIGetExp temgetDmage = obj.GetComponent<UIGetExp>();
        if (temgetDmage == null)
        {
            FN.DestroyObject(obj, false);
            return;
        }
        temgetDmage.AddExp(damage);
    }

    public void SetMyDamage(int damage)
    {
        GameObject prefab = ResourcesManager.Load("UI/game/UIDamage");

        GameObject obj = FN.CreateGameObject(m_DamageTrans, prefab, Vector3.zero, Vector3.zero, false);
        if (obj == null) return;

        UIDamage temgetDmage = obj.GetComponent<UIDamage>();
        if (temgetDmage == null)
        {
            FN.DestroyObject(obj, false);
            return;
        }
        temgetDmage.SetDamage(damage);
    }

    /// <summary>
    /// Shows the material-gain badge for 2 seconds. Callers stop any running instance first, so
    /// each gain restarts the full 2 seconds.
    /// </summary>
    IEnumerator GetMaterialsObjectEvent()
    {        
        yield return 0;

        if(m_GetMaterialsObject != null)
            m_GetMaterialsObject.SetActive(true);

        yield return new WaitForSeconds(2f);

        if (m_GetMaterialsObject != null)
            m_GetMaterialsObject.SetActive(false);

        m_MaterialsObjectEvent = null;
    }

    /// <summary>
    /// Sets materials to an absolute value and shows the gain badge only when the value rises. With
    /// 0, MP becomes one below max, which keeps Update's regeneration branch running so the MP bar
    /// and label refresh on the next frame.
    /// </summary>
    public void ResetMateralMP(int mater = 0)
    {        
        if (m_Materials < mater)
        {
            if (m_MaterialsObjectEvent != null)
            {
                StopCoroutine(m_MaterialsObjectEvent);
                m_MaterialsObjectEvent = null;
            }

            m_MaterialsObjectEvent = StartCoroutine(GetMaterialsObjectEvent());
        }

        m_Materials = mater;

        if (mater == 0)
        {
            m_CurrnetMP = m_MaxMP - 1;
            m_MPLabel.text = string.Format("{0}", Mathf.Floor(m_CurrnetMP));
        }
        RebuildMateralUI();

    }
    /// <summary>
    /// Applies only the material value; the HP and MP arguments are not read here.
    /// </summary>
    public void UpdateMateralMsg(int HP, int MP, int materal)
    {
        m_Materials = materal;

        RebuildMateralUI();        
    }


    void RebuildMateralUI()//Material Make UI
    {        
        if (m_Materials < 0)
            m_Materials = 0;
        m_MaterialLabel.text = string.Format("{0}", m_Materials);
    }
    /// <summary>
    /// Adds a fixed amount for each pickup type: drops give 1, 3 or 5, and gets give 5, 8 or 10.
    /// Any other type adds nothing but still restarts the gain badge.
    /// </summary>
    public void AddMateral(int type)//Material UP
    {
        if (type == (int)GameManager.ACTIONTYPE.eMUICoinDrop1)
        {
            m_Materials = m_Materials + 1;
        }
        else if (type == (int)GameManager.ACTIONTYPE.eMUICoinDrop2)
        {
            m_Materials = m_Materials + 3;
        }
        else if (type == (int)GameManager.ACTIONTYPE.eMUICoinDrop3)
        {
            m_Materials = m_Materials + 5;
        }
        else if (type == (int)GameManager.ACTIONTYPE.eMUICoinget1)
        {
            m_Materials += 5;
        }
        else if (type == (int)GameManager.ACTIONTYPE.eMUICoinget2)
        {
            m_Materials += 8;
        }
        else if (type == (int)GameManager.ACTIONTYPE.eMUICoinget3)
        {
            m_Materials += 10;
        }
        
        if (m_MaterialsObjectEvent != null)
        {
            StopCoroutine(m_MaterialsObjectEvent);
            m_MaterialsObjectEvent = null;
        }

        m_MaterialsObjectEvent = StartCoroutine(GetMaterialsObjectEvent());

        RebuildMateralUI();
    }


    /// <summary>
    /// Fills the battle exp slider with progress inside the current level, using the level-up exp
    /// table. For example, threshold 100 for this level, 250 for the next and 175 exp give 75 / 150
    /// = 0.5. A next threshold of 0 is treated as max level and fills the bar; exp at or below the
    /// current threshold shows 0.
    /// </summary>
    public void UpdateBattleExp()
    {
        if (GD.m_MyPlayer == null)
            return;


        int level = GD.m_MyPlayer.m_BattleLevel;

        m_BattleLabel.text = string.Format("Lv.{0}", level);

        float ret = 0;            

        int level_exp = DataManager.Inst().GetLevelUpExp(level);
        int next_exp = DataManager.Inst().GetLevelUpExp(level + 1);

        if (next_exp == 0)
        {
            m_BattleExpSlider.value = 1;
            return;
        }

        int leaval_exp = next_exp - level_exp;
        int temp_exp = GD.m_MyPlayer.m_BattleExp - level_exp;

        if (temp_exp > 0 && leaval_exp > 0)
        {
            ret = (float)temp_exp / (float)leaval_exp;
        }
        else if (temp_exp < 0)
        {
            ret = 0;
        }

        m_BattleExpSlider.value = ret;
    }

    public void SetMeleeTarget(bool check)
    {
        m_UnitTargetCorss.color = check ? Color.red : Color.white;
    }
	// Use this for initialization
	void Awake()
    {
        // Runs before Start. It publishes the singleton, resets the room state, and looks up by
        // name any widget not assigned in the inspector. GameObject.Find only returns active
        // objects, so those widgets must be active when the scene loads.
        GD.m_RoomState = ROOM_STATE.ROOM_STATE_EMPTY;
        
        m_Instance = this;

        if (m_GameScene == null)
            m_GameScene = GameObject.Find("GamePlayScene");
        
        if (m_LodingStateLabel == null)
            m_LodingStateLabel = GameObject.Find("GameLodingStateLabel").GetComponent<UILabel>();

        if (m_WeaponAttackTypeSprite == null)
            m_WeaponAttackTypeSprite = GameObject.Find("WeaponAttackType").GetComponent<UISprite>();

        m_CardHelp.gameObject.SetActive(false);

        if (m_MPProgressBar == null)
            m_MPProgressBar = GameObject.Find("UserStateMpProgressBar").GetComponent<UISlider>();
        if (m_MPLabel == null)
            m_MPLabel = GameObject.Find("UserStateMpLabel").GetComponent<UILabel>();

        if (m_MaterialLabel == null)
            m_MaterialLabel = GameObject.Find("UserStateMaterialLabel").GetComponent<UILabel>();

        m_SfxHitUI.SetActive(false);

        // Every per-slot array holds six entries, matching the six shortcut buttons that
        // BuildShortcut indexes.
        m_ShortCutMonster = new ushort[6];
        m_ShortCutMonsterLevel = new ushort[6];
        m_ShortCutMPCost = new float[6];
        m_ShortCutGoldCost = new int[6];

        m_ShortCutCoolTime = new float[6];
        m_ShortCutCoolTimeValue = new float[6];
        m_ShortCutCoolSprite = new UISprite[6];

        m_ShortCutCoolSprite[0] = GameObject.Find("ShortCutNameCool1").GetComponent<UISprite>();
        m_ShortCutCoolSprite[1] = GameObject.Find("ShortCutNameCool2").GetComponent<UISprite>();
        m_ShortCutCoolSprite[2] = GameObject.Find("ShortCutNameCool3").GetComponent<UISprite>();
        m_ShortCutCoolSprite[3] = GameObject.Find("ShortCutNameCool4").GetComponent<UISprite>();
        m_ShortCutCoolSprite[4] = GameObject.Find("ShortCutNameCool5").GetComponent<UISprite>();
        m_ShortCutCoolSprite[5] = GameObject.Find("ShortCutNameCool6").GetComponent<UISprite>();

        // The shortcut bar is built here only if account data is already loaded.
        if (GD.AccountData != null)
            BuildShortcut(GD.AccountData.nUseCardInventory);

        Debug.Log("init--------Scene");
        m_LodingScene.SetActive(true);
        m_GameScene.SetActive(false);

        m_WarResult.gameObject.SetActive(false);
        // Materials start at the base gold value from the score table.
        m_Materials = DataManager.m_BaseScore.BASEGOLD;
        RebuildMateralUI();

        m_ReviveUI.gameObject.SetActive(false);

        m_HpSliderUpdateTime = 0f;
        
        m_UserMessage.SetActive(false);
        m_BattleExpSlider.value = 0;

        m_TimeOut.SetActive(false);

        if (m_RecallCoolSprite != null)
            m_RecallCoolSprite.fillAmount = 0;
        if (m_RecallCoolLabel != null)
            m_RecallCoolLabel.text = string.Empty;

        m_RecallCoolTime = 0;
        m_RecallActionTime = 0;
        if (m_RecallBar != null)
            m_RecallBar.gameObject.SetActive(false);

        if (m_AttackEventCool != null)
            m_AttackEventCool.fillAmount = 0;

        m_UnitTargetCorssObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the recall channel. It is blocked before the match clock starts (remaining time
    /// still at or above FN.WAR_TIME) and while the player is dead. Cancelling sends eRecallCancel.
    /// Starting requires a clear cooldown and records Time.time, from which Update completes the
    /// recall after FN.RECALL_TIME.
    /// </summary>
    public void Recall()
    {
        if (GD.m_WarRemainTime >= FN.WAR_TIME)
            return;
		
		if( GD.MyPlayer.m_HP <= 0 )
			return;

        if (GD.MyPlayer.m_RecallMode)
        {
            GD.MyPlayer.RecallMode(false);
            NetMSGManager.MSG_ActionCast(GD.m_MyMob, GameManager.ACTIONTYPE.eRecallCancel, GD.m_MyPlayer.GetTransFormLocalPos(), 0, 0);

            m_RecallBar.gameObject.SetActive(false);
            m_RecallBar.value = 0;
            m_RecallActionTime = 0;
        }
        else
        {
            if (m_RecallCoolTime != 0)
                return;

            GD.MyPlayer.RecallMode(true);
            NetMSGManager.MSG_ActionCast(GD.m_MyMob, GameManager.ACTIONTYPE.eRecallStart, GD.m_MyPlayer.GetTransFormLocalPos(), 0, 0);

            m_RecallBar.gameObject.SetActive(true);
            m_RecallBar.value = 0;
            m_RecallActionTime = Time.time;

        }
    }
	
	/// <summary>
	/// Rebuilds the shortcut bar from card inventory 0 or 1. Every slot first gets a 3-second
	/// cooldown and an MP cost of 5. Occupied slots then take their MP and material costs from the
	/// monster table at the card's owned level.
	/// </summary>
	public void BuildShortcut(int active)
    {
        for (int i = 0; i < m_ShortCutCoolSprite.Length; i++)
        {
            if (m_ShortCutCoolSprite[i] != null)
                m_ShortCutCoolSprite[i].fillAmount = 0;

            
            m_ShortCutCoolTimeValue[i] = 3f;
            m_ShortCutMPCost[i] = 5;
        }

        int inventory = active;

        // Ids fill slots from the start of the chosen list; slots past the end of the list keep
        // the ids they had before.
        if (inventory == 0)
        {
            for (int i = 0; i < GD.AccountData.InventoryCard_1.Count; i++)
            {
                m_ShortCutMonster[i] = (ushort)GD.AccountData.InventoryCard_1[i];
            }
        }
        else
        {
            for (int i = 0; i < GD.AccountData.InventoryCard_2.Count; i++)
            {
                m_ShortCutMonster[i] = (ushort)GD.AccountData.InventoryCard_2[i];
            }
        }

        // The number of visible slots is GD.nInventoryCardSlot clamped to the range 4–6.
        int slotcount = GD.nInventoryCardSlot;
        if (slotcount < 4)
            slotcount = 4;

        if (slotcount > 6)
            slotcount = 6;

        for (int i = 0; i < 6; i++)
        {
            if (m_ShortCutCard[i] != null)
            {
                FN.DestroyObject(m_ShortCutCard[i], false);
                m_ShortCutCard[i] = null;
            }

            m_ShortcutInfo[i] = null;
        }

        float posx = 0;

        // Slots are 110 units apart and centred. Four slots start at -165 (-165, -55, 55, 165),
        // five at -220, and six at -275 running to 275. The MP and material widgets move to match.
        if (slotcount == 4)
        {
            posx = -165;
            m_TransUserStateMP.localPosition = new Vector3(15, -360, 0);
            m_TransUserStateMaterials.localPosition = new Vector3(-15, -360, 0);
        }
        else if (slotcount == 5)
        {
            posx = -220;
            m_TransUserStateMP.localPosition = new Vector3(-40, -360, 0);
            m_TransUserStateMaterials.localPosition = new Vector3(40, -360, 0);
        }
        else if (slotcount == 6)
        {
            posx = -275;
            m_TransUserStateMP.localPosition = new Vector3(-95, -360, 0);
            m_TransUserStateMaterials.localPosition = new Vector3(95, -360, 0);
        }


        GameObject prefab = ResourcesManager.Load("UI/game/ui_card_Shortcut");


        for (int i = 0; i < slotcount; i++)
        {            
            m_ShortCut[i].localPosition = new Vector3(posx, 45, 0);
            m_ShortCut[i].gameObject.SetActive(true);
            posx = posx + 110;

            // An empty slot shows its background. A card id not found in the inventory (nIndex 0)
            // leaves the slot blank with no card widget.
            if (m_ShortCutMonster[i] == 0)
            {
                m_ShortCutBg[i].SetActive(true);
                continue;
            }

            m_ShortCutBg[i].SetActive(false);


            WebServer.stItem item = GD.FindInvenItem(m_ShortCutMonster[i]);

            if (item.nIndex == 0)
                continue;

            STRUCT_MONSTER md = DataManager.Inst().GetMonsterData(m_ShortCutMonster[i], item.nLevel);

            m_ShortCutMonsterLevel[i] = (ushort)item.nLevel;
            m_ShortCutMPCost[i] = md.CostMP;
            m_ShortCutGoldCost[i] = md.CostMat;


            m_ShortCutCard[i] = FN.CreateGameObject(m_ShortCut[i], prefab, Vector3.zero, Vector3.zero, false);
            UICardShortcut cardinfo = m_ShortCutCard[i].GetComponent<UICardShortcut>();

            m_ShortcutInfo[i] = cardinfo;

            cardinfo.SetItemInfo(m_ShortCutMonster[i]);
        }

        // Buttons beyond the visible count are hidden and show only their background.
        for (int i = slotcount; i < m_ShortCut.Length; i++)
        {                                 
            m_ShortCut[i].gameObject.SetActive(false);
            m_ShortCutBg[i].SetActive(true);
        }
	}

    /// <summary>
    /// Deactivating first lets the re-activation restart the hit effect even while it is still
    /// showing.
    /// </summary>
    public void SetMyUnitHit()
    {
        if (m_SfxHitUI.active)
        {
            m_SfxHitUI.SetActive(false);
        }
        m_SfxHitUI.SetActive(true);
    }
    /// <summary>
    /// The trailing bar starts from the higher of the old and new values, so healing snaps at once
    /// while damage drains. For example, 0.8 → 0.5 leaves the trail at 0.8, and Update slides it to
    /// 0.5 over about 1.5 seconds. At 0 HP the revive timer starts, joystick and attack input are
    /// cancelled, and in mode 2 any imprint is released.
    /// </summary>
    public void SetMyHP(int hp, int maxhp)
    {
        float value = (float)hp / (float)maxhp;

        m_HpSliderOldValue = Mathf.Max(m_HPSlider.value, value);

        m_HPSlider.value = value;
        m_HpSliderUpdateTime = Time.time;

        if (hp == 0)
        {
            m_ReviveUI.SetReviveTime();
            JoyStickEvent.m_Inst.EventCancel();
            AttackEvent.m_Inst.EventCancel();

            if (GD.m_ZoneData.Mode == 2)
            {
                SetImprint(false, null);
            }
        }
    }

    /// <summary>
    /// reset restores MP from GD.RejoinMP. The rejoin paths fill that value from the live MP or the
    /// saved "ump" key; the fresh-join path sets it to 0.
    /// </summary>
    public void SetMyUnitData(bool reset, int maxmp, float chargemp)
    {
        if (reset)
        {
            m_CurrnetMP = GD.RejoinMP;
        }

        m_MaxMP = maxmp;
        m_ChargeMP = chargemp;
    }
    /// <summary>
    /// Opens the help popup for the card in the given slot; an empty slot does nothing. While the
    /// popup is open, ShortcutSelect refuses and ShortcutUse only closes it.
    /// </summary>
    void ShowCardHelp(string _param)
    {
        int slot = int.Parse(_param);
        ushort id = m_ShortCutMonster[slot];

        if (id == 0)
            return;
   
   
        m_CardHelp.buildHelp(id);

        m_CardHelp.gameObject.SetActive(true);
    }

    /// <summary>
    /// Leaves the match in a fixed order. It sends the optional out-room message, waits one second
    /// for it to go out, and removes the handlers so the shutdown is not treated as a drop. It then
    /// shuts down, waits until disconnected, clears the object list, loads the lobby and restores
    /// time scale 1.
    /// </summary>
    IEnumerator OutRoomEvent(bool MoveScne)
    {
        yield return 0;

        if (MoveScne)
        {
            NetMSGManager.MSG_OutRoom(1);
        }

         yield return new WaitForSeconds(1);

         CNetworkManager.OnConnectEvent -= ServerConnect;
         CNetworkManager.PacketProc -= GameManager.Inst().PacketProc;
         CNetworkManager.OnDisconnected -= OnNetworkDisconnected;

        yield return 0;

        CNetworkManager.GetInstance().OnShutdown();

        while (CNetworkManager.GetInstance().IsConnected())
            yield return 0;

		FN.ObjectListClear();
		
        m_OutRoomEvent = null;

        Application.LoadLevel("LobbyScene");
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Clearing "bs" means GameServerLoginEvent will not try to rejoin this room later.
    /// </summary>
    public void OutRoom()
    {
        PlayerPrefs.SetString("bs", string.Empty);

        CloseEvnet();        
    }

    public void ServerDisconnect()
    {
        CloseEvnet();
    }
    /// <summary>
    /// Re-entry guard: only one OutRoomEvent runs at a time, and OutRoom and ServerDisconnect both
    /// come through here.
    /// </summary>
    public void CloseEvnet()
    {
        if (m_OutRoomEvent != null)
            return;

        m_OutRoomEvent = StartCoroutine(OutRoomEvent(true));
    }

    /// <summary>
    /// Unlike OutRoom, this sends no out-room message. Without a connection it skips the coroutine
    /// and loads the lobby at once.
    /// </summary>
    public void GoLobbyScene()
    {
        PlayerPrefs.SetString("bs", string.Empty);

        if (CNetworkManager.GetInstance().IsConnected())
        {
            m_OutRoomEvent = StartCoroutine(OutRoomEvent(false));
        }
        else
        {
            FN.ObjectListClear();
            Application.LoadLevel("LobbyScene");
            Time.timeScale = 1.0f;
        }
    }
    /// <summary>
    /// Computes and applies the end-of-match reward. result is the winning team; on the losing
    /// side, the value 2 suppresses the lose sound and the tower focus. Gold and trophies go into
    /// account data locally and are posted through Web_ReqAchievementReward. Analytics events, the
    /// result panel and achievement counters follow. In mode 3 this also starts WarEnd, which waits
    /// for the web reply.
    /// </summary>
    public void WarResult(bool timeout, int result, int[] userTrophy, STRUCT_KILLSCORE[] UserScore)
    {
        bool BoostCoin = GD.IsPrimiumBoost();
                
        m_WarReportBS = true;

        // TotalKill sums every session's score, and the entry whose session is our mob becomes
        // GD.m_MyWarScore.
        int TotalKill = 0;
        for (int i = 0; i < GD.m_UserSession.Length; i++)
        {
            TotalKill += UserScore[i].Score;

            if (GD.m_UserSession[i] == GD.m_MyMob)
            {
                GD.m_MyWarScore = UserScore[i];
            }
        }

        // Averages trophies over occupied sessions. When the map level is above 1, sessions
        // numbered at or above FN.MAX_USER also add the RaisePoint of the grade one below the map
        // level. With no occupied session, the player's own trophies are used, and an average of 0
        // or less becomes 1.
        int totalTrophy = 0;
        int userCnt = 0;
        for (int i = 0; i < userTrophy.Length; i++)
        {
            if (GD.m_UserSession[i] == 0)
                continue;

            if (GD.m_UserSession[i] >= FN.MAX_USER && GD.m_MapLevel > 1)
            {
                STRUCT_USERGRADE usergrade = DataManager.Inst().GetUserGradeData(GD.m_MapLevel - 1);
                totalTrophy += usergrade.RaisePoint;
            }
            totalTrophy += userTrophy[i];
            userCnt += 1;
        }

        STRUCT_USERGRADE userMaxGrade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);

        int totalAdmissionGold = GD.m_TotalAdmission;

        int _trophy = 0;
        if (userCnt == 0)
        {
            _trophy = GD.AccountData.Trophy;
        }
        else
        {

            _trophy = totalTrophy / userCnt;
            if (_trophy <= 0)
                _trophy = 1;
        }


        STRUCT_USERGRADE grade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);

        #region 전투보상

        int mvp = 0;

        if (result == GD.m_MyPlayer.m_Team)
        {
            if (GD.m_ZoneData.Mode == 3)
            {
                Vector3 towerpos = Vector3.zero;

                if (!timeout)
                {
                    for (int i = 0; i < GD.m_TowerPlayer.Length; i++)
                    {
                        Player tower = GD.m_TowerPlayer[i];

                        if (tower == null)
                            continue;

                        if (tower.m_Team != GD.m_MyPlayer.m_Team)
                        {
                            towerpos = tower.GetTransFormLocalPos();
                            break;
                        }
                    }
                }

                StartCoroutine(WarEnd(timeout, towerpos));
            }

            GameManager.Inst().PlaySfxSound("Win", GD.m_MyPlayer.GetTransFormLocalPos(), 4f);


            mvp = 1;
            // MVP only if no session's score is higher than ours; a tie still counts as MVP.
            for (int i = 0; i < GD.m_UserSession.Length; i++)
            {
                if (UserScore[i].Score > GD.m_MyWarScore.Score)
                {
                    mvp = 0;
                    break;
                }
            }
            // Win gold is the integer share admission × (score + 5) / (TotalKill + 20), times 0.8,
            // plus the grade's Admission. Example: 1000 total, score 3, 12 kills gives 8000 / 32 =
            // 250, × 0.8 = 200, plus Admission 50 = 250. MVP then adds 10%, giving 275.
            GD.m_MyWarGold = (int)((totalAdmissionGold * (GD.m_MyWarScore.Score + 5)) / (TotalKill + 20) * 0.8) + userMaxGrade.Admission;

            if (mvp == 1)
                GD.m_MyWarGold = (GD.m_MyWarGold * 110) / 100;

            // Win trophies scale with the average trophies against the player's own, capped at 1.5
            // × RewardPoint. Example: RewardPoint 20, average 500, own 300 gives 20 × 600 / 400 =
            // 30, with a cap of 30.
            GD.m_MyWarTrophy = (userMaxGrade.RewardPoint * (_trophy + 100)) / (GD.AccountData.Trophy + 100);
            
            int incomethropy = (userMaxGrade.RewardPoint * 150) / 100;

            if (incomethropy < GD.m_MyWarTrophy)
                GD.m_MyWarTrophy = incomethropy;

            // With the boost and an event bonus of 20, boost is 1.2 and the gold total becomes 2.2
            // times the base; without an event bonus the gold doubles. Trophies double with the
            // boost. Without the boost only the event bonus applies, so 20 gives 1.2 times.
            if (BoostCoin == true)
            {
                if (GD.EventCoinReward != 0)
                {
                    float boost = 1 + (GD.EventCoinReward * 0.01f);
                    GD.m_MyWarGold += (int)((float)GD.m_MyWarGold * boost);
                }
                else
                {
                    GD.m_MyWarGold += GD.m_MyWarGold;
                }
                GD.m_MyWarTrophy += GD.m_MyWarTrophy;

                m_PrimiumBoostCoin.SetActive(true);
                m_PrimiumBoostTrophyWin.SetActive(true);
                m_PrimiumBoostTrophyLose.SetActive(false);
            }
            else
            {
                if (GD.EventCoinReward != 0)
                {
                    float boost = GD.EventCoinReward * 0.01f;
                    GD.m_MyWarGold += (int)((float)GD.m_MyWarGold * boost);
                }

                m_PrimiumBoostCoin.SetActive(false);
                m_PrimiumBoostTrophyWin.SetActive(false);
                m_PrimiumBoostTrophyLose.SetActive(false);
            }


            GD.m_MyWarResult = 1;

            GD.LobbyUnitAnimation = "roVictory";
        }
        else
        {
            if (GD.m_ZoneData.Mode == 3)
            {
                Vector3 towerpos = Vector3.zero;

                if (result != 2 && !timeout)
                {
                    for (int i = 0; i < GD.m_TowerPlayer.Length; i++)
                    {
                        Player tower = GD.m_TowerPlayer[i];

                        if (tower == null)
                            continue;

                        if (tower.m_Team == GD.m_MyPlayer.m_Team)
                        {
                            towerpos = tower.GetTransFormLocalPos();
                            break;
                        }
                    }
                }
                StartCoroutine(WarEnd(timeout, towerpos));
            }


            if (result != 2)
            {
                GameManager.Inst().PlaySfxSound("Lose", GD.m_MyPlayer.GetTransFormLocalPos(), 4f);
            }

            // Loss gold is the same share times 0.2 plus 30% of Admission. Loss trophies are
            // (RewardPoint - 4) × (own + 200) / (average + 200) in integers, times 0.9. Example:
            // RewardPoint 20, own 300, average 500 gives 16 × 500 / 700 = 11, × 0.9 = 9.9,
            // truncated to 9.
            GD.m_MyWarGold = (int)((totalAdmissionGold * (GD.m_MyWarScore.Score + 5)) / (TotalKill + 20) * 0.2) + (int)((userMaxGrade.Admission * 0.3f));
            GD.m_MyWarTrophy = (int)((((userMaxGrade.RewardPoint - 4) * (GD.AccountData.Trophy + 200)) / (_trophy + 200)) * 0.9f);

            // The loss is floored at 0, capped at 1.5 × RewardPoint, and kept below the player's
            // trophies so at least 1 remains; then it is negated.
            if (GD.m_MyWarTrophy < 0)
                GD.m_MyWarTrophy = 0;

            int incomethropy = (userMaxGrade.RewardPoint * 150) / 100;

            if (incomethropy < GD.m_MyWarTrophy)
                GD.m_MyWarTrophy = incomethropy;

            if (GD.m_MyWarTrophy >= GD.AccountData.Trophy)
                GD.m_MyWarTrophy = GD.AccountData.Trophy - 1;

            GD.m_MyWarTrophy = -GD.m_MyWarTrophy;
            // With the boost, the negative trophy change shrinks by half its size using integer
            // division, so -9 + 4 = -5. Gold gets the same multipliers as a win.
            if (BoostCoin == true)
            {
                if (GD.m_MyWarTrophy < 0)
                {
                    GD.m_MyWarTrophy += (-GD.m_MyWarTrophy / 2);
                }
                else
                {
                    GD.m_MyWarTrophy += (GD.m_MyWarTrophy / 2);
                }
                if (GD.EventCoinReward != 0)
                {
                    float boost = 1 + (GD.EventCoinReward * 0.01f);
                    GD.m_MyWarGold += (int)((float)GD.m_MyWarGold * boost);
                }
                else
                {
                    GD.m_MyWarGold += GD.m_MyWarGold;
                }

                m_PrimiumBoostCoin.SetActive(false);
                m_PrimiumBoostTrophyWin.SetActive(false);
                m_PrimiumBoostTrophyLose.SetActive(true);
            }
            else
            {
                m_PrimiumBoostCoin.SetActive(false);
                m_PrimiumBoostTrophyWin.SetActive(false);
                m_PrimiumBoostTrophyLose.SetActive(false);

                if (GD.EventCoinReward != 0)
                {
                    float boost = GD.EventCoinReward * 0.01f;
                    GD.m_MyWarGold += (int)((float)GD.m_MyWarGold * boost);
                }
            }

            GD.m_MyWarResult = 0;
        }

        // The grade check uses trophies after this match: reaching RaisePoint promotes, and
        // falling to DemotePoint or below demotes, but only above level 2. Afterwards the level is
        // capped at 10 and mission points at 20, and a new best level records its time.
        int _trophyAdd = GD.AccountData.Trophy + GD.m_MyWarTrophy;

        int levelup = 0;
        int leveldown = 0;
        GD.m_LevelUPRank = 0;

        if (grade.RaisePoint <= _trophyAdd)
        {
            GD.AccountData.nLevel += 1;
            levelup = GD.AccountData.nLevel;
            GD.m_LevelUPRank = levelup;
        }
        else if (GD.AccountData.nLevel > 2 && grade.DemotePoint >= _trophyAdd)
        {
            GD.AccountData.nLevel -= 1;
            leveldown = GD.AccountData.nLevel;
        }

        GD.AccountData.nCoin += GD.m_MyWarGold;
        GD.AccountData.Trophy += GD.m_MyWarTrophy;

        if (GD.AccountData.Trophy > GD.AccountData.MaxTrophy)
        {
            GD.AccountData.MaxTrophy = GD.AccountData.Trophy;
        }
        

        if (GD.AccountData.nLevel > 10)
        {
            GD.AccountData.nLevel = 10;

        }

        if (GD.m_MyMissionPoint > 20)
        {
            GD.m_MyMissionPoint = 20;
        }

        if (GD.AccountData.nBestLevel < GD.AccountData.nLevel)
        {
            GD.AccountData.nBestLevel = GD.AccountData.nLevel;
            GD.AccountData.BestLevelUpTime = FN.WebServerTime();
        }
        // Posts the reward to the web server. The reply sets m_WarReport, which WarEnd waits for.
        Web_ReqAchievementReward(GD.m_MyWarGold, GD.m_MyWarTrophy, GD.m_MyWarScore.Kill,
                                GD.m_MyWarKillMonster, GD.m_MyWarKillTower,   GD.m_MyWarScore.Death,
                                GD.m_MyWarResult,  mvp, GD.AccountData.nLevel, GD.m_MyMissionPoint);


        GD.m_MyWarDataUpdate = true;

        // Reuses the start-message panel to show reward status until the web reply hides it.
        if (m_GameStartObject != null)
            m_GameStartObject.SetActive(true);
        m_GameStartMessage.text = Localization.Get("g_war_reward");
        
        #endregion

        // Events fire when GD.REVICE_GOLD_COUNT or GD.REVICE_COUNT is still 0 at the end of the
        // match.
        if (GD.REVICE_GOLD_COUNT == 0)
        {
            UAdbrix.UserSession("mode_tower_fastrebirth0");
            UAdbrix.Retention("mode_tower_fastrebirth0");
        }
        if (GD.REVICE_COUNT == 0)
        {
            UAdbrix.UserSession("mode_tower_rebirth0");
            UAdbrix.Retention("mode_tower_rebirth0");
        }


        // Kill and death counts have different caps per event: kills at 20 for Retention and 7 for
        // UserSession, deaths at 15 and 4. They are formatted to three digits, so 9 kills gives
        // towermode_Kill009 and towermode_Kill007.
        int KillCount = GD.m_MyWarScore.Kill;
        if (KillCount > 20)
            KillCount = 20;
        UAdbrix.Retention(string.Format("towermode_Kill{0:000}", KillCount));
        if (KillCount > 7)
            KillCount = 7;
        UAdbrix.UserSession(string.Format("towermode_Kill{0:000}", KillCount));


        int DeathCount = GD.m_MyWarScore.Death;
        if (DeathCount > 15)
            DeathCount = 15;
        UAdbrix.Retention(string.Format("User_Death{0:000}", DeathCount));
        if (DeathCount > 4)
            DeathCount = 4;
        UAdbrix.UserSession(string.Format("User_Death{0:000}", DeathCount));


        if (GD.m_ZoneData.Mode == 3)
        {
            if (GD.m_MyWarResult == 1)
            {
                UAdbrix.UserSession("mode_tower_win");
            }
            else if (GD.m_MyWarResult == 0)
            {
                UAdbrix.UserSession("mode_tower_lose");
            }
        }
        // Promotion events fire only for new levels 2–9, and demotion events for levels 1–9.
        if (levelup >= 2 && levelup <= 9)
        {
            string getname = string.Format("Grade{0:000}_complete", levelup);

            UAdbrix.UserSession(getname);
            UAdbrix.Retention(getname);
        }

        if (leveldown > 0 && leveldown < 10)
        {
            string getname = string.Format("Grade{0:000}_down", leveldown);
            UAdbrix.Retention(getname);
        } 
        UAdbrix.Retention("mode_tower_clear");
        UAdbrix.Retention("Use_Total_Gold", string.Format("{0}", GD.m_UseTotalGold)); 
        // A failure while building the result panel is swallowed, so the achievement updates below
        // still run.
        try
        {
            m_WarResult.BuildWarResult(result, UserScore);
        }
        catch (Exception)
        {

        }

        #region 업적
        //업적
        if (GD.m_MyWarScore.Death == 0 && GD.Achievement.AchievementList[4].Count == 0)
        {
            // Achievement slot 4 is set once, in the first match that ends with no deaths.
            GD.Achievement.AchievementList[4].Count = 1;
            UAdbrix.Retention("achievement_04");
        }

        if (mvp == 1)
        {

            // Each milestone list is checked as old count < threshold <= new count. A milestone
            // therefore reports exactly once, even when one match jumps past several; for example,
            // wins going 9 → 10 report achievement_05_02.
            int mvpcount = GD.Achievement.AchievementList[7].Count;

            GD.Achievement.AchievementList[7].Count += 1;
            GD.AccountData.MaxMVP += 1;

            int[] mvps = new int[10] { 1, 10, 50, 100, 300, 500, 1000, 3000, 5000, 10000 };

            for (int i = 0; i < 10; i++)
            {
                if (mvpcount < mvps[i] && GD.Achievement.AchievementList[7].Count >= mvps[i])
                {
                    string getname = string.Format("achievement_07_{0:00}", i + 1);
                    UAdbrix.Retention(getname);
                }
            }

        }
        if (GD.m_MyWarResult == 1)
        {
            int wincount = GD.Achievement.AchievementList[5].Count;

            GD.Achievement.AchievementList[5].Count += 1;

            int[] winrates = new int[10] { 1, 10, 50, 100, 300, 500, 1000, 3000, 5000, 10000 };

            for (int i = 0; i < 10; i++)
            {
                if (wincount < winrates[i] && GD.Achievement.AchievementList[5].Count >= winrates[i])
                {
                    string getname = string.Format("achievement_05_{0:00}", i + 1);
                    UAdbrix.Retention(getname);
                }
            }

            GD.AccountData.MaxWin += 1;

            wincount = GD.Achievement.AchievementList[6].Count;

            GD.Achievement.AchievementList[6].Count += 1;

            winrates = new int[7] { 3, 5, 10, 15, 20, 25, 30 };

            for (int i = 0; i < 7; i++)
            {
                if (wincount < winrates[i] && GD.Achievement.AchievementList[6].Count >= winrates[i])
                {
                    string getname = string.Format("achievement_06_{0:00}", i + 1);
                    UAdbrix.Retention(getname);
                }
            }
        }
        else
        {
            // A loss resets slot 6. Wins increment that slot and losses reset it, so its 3–30
            // thresholds measure consecutive wins.
            GD.Achievement.AchievementList[6].Count = 0;
        }

        if ( GD.m_MyWarKillMonster > 0 )
        {
            int mobcount = GD.Achievement.AchievementList[2].Count;

            GD.Achievement.AchievementList[2].Count += GD.m_MyWarKillMonster;
            int[] GD_AchievementKillMob = new int[10] { 10, 100, 500, 1000, 3000, 5000, 10000, 30000, 50000, 100000 };

            for (int i = 0; i < 10; i++)
            {
                if (mobcount < GD_AchievementKillMob[i] && GD.Achievement.AchievementList[2].Count >= GD_AchievementKillMob[i])
                {
                    string getname = string.Format("achievement_02_{0:00}", i + 1);
                    UAdbrix.Retention(getname);
                }
            }
        }
        if (GD.m_MyWarScore.Kill > 0)
        {
            int usercount = GD.Achievement.AchievementList[1].Count;

            GD.Achievement.AchievementList[1].Count += GD.m_MyWarScore.Kill;

            if (GD.AccountData.MaxKillUser < GD.m_MyWarScore.Kill)
            {
                GD.AccountData.MaxKillUser = GD.m_MyWarScore.Kill;
            }

            int[] GD_AchievementKillUser = new int[10] { 10, 100, 500, 1000, 3000, 5000, 10000, 30000, 50000, 100000 };

            for (int i = 0; i < 10; i++)
            {
                if (usercount < GD_AchievementKillUser[i] && GD.Achievement.AchievementList[1].Count >= GD_AchievementKillUser[i])
                {
                    string getname = string.Format("achievement_01_{0:00}", i + 1);
                    UAdbrix.Retention(getname);
                }
            }
        }

        if (GD.m_MyWarKillTower > 0)
        {
            int count = GD.Achievement.AchievementList[3].Count;

            GD.Achievement.AchievementList[3].Count += GD.m_MyWarKillTower;
            int[] towers = new int[14] { 1, 10, 30, 50, 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000 };
            for (int i = 0; i < 14; i++)
            {
                if (count < towers[i] && GD.Achievement.AchievementList[3].Count >= towers[i])
                {
                    string getname = string.Format("achievement_03_{0:00}", i + 1);
                    UAdbrix.Retention(getname);
                }
            }
        }

        // Writes the per-mob kill totals into the account list. The values replace rather than
        // add, because GameServerLoginEvent seeded m_MyWarKillMonsterData from this same list.
        foreach (var kill in GD.m_MyWarKillMonsterData)
        {
            if (!GD.AccountData.MobKillList.ContainsKey(kill.Key))
            {
                stMobKill md = new stMobKill(kill.Key, kill.Value);
                GD.AccountData.MobKillList.Add(kill.Key, md);
            }
            else
            {
                GD.AccountData.MobKillList[kill.Key].nKillCount = kill.Value;
            }
        }
        #endregion
    }
    /// <summary>
    /// Builds the reward request and keeps it in m_webRewardMsg for resending. Dead is sent as 1
    /// for a match with no deaths and 0 otherwise, and a level of 0 or below is sent as 1. Setting
    /// m_WarResultWebMsg makes later web errors retry this request.
    /// </summary>
    public void Web_ReqAchievementReward(int addcoin, int addTrophy, int KillUser, int KillMob, int KillTower, int Dead, int Win, int Mvp, int level, int mission)
    {
        m_WarResultWebMsg = true;
        if (level <= 0)
        {
            level = 1;
        }
        Web_UpdateWarReward req = new Web_UpdateWarReward();

        req.type = (int)_WebProtocol._Web_ReqWarReward;
        req.AccountID = GD.AccountID.I64;
        req.AccountLogin = GD.AccountLogin;

        req.addCoin = addcoin;
        req.addTrophy = addTrophy;
        req.KillUser = KillUser;
        req.KillMob = KillMob;
        req.KillTower = KillTower;
        if (Dead == 0)
            req.Dead = 1;
        else
            req.Dead = 0;

        req.Win = Win;
        req.Mvp = Mvp;
        req.Level = level;
        req.Mission = mission;

        req.MobKillList = new Dictionary<int, stMobKill>();

        foreach (var kill in GD.m_MyWarKillMonsterData)
        {
            stMobKill mb = new stMobKill(kill.Key, kill.Value);
            req.MobKillList.Add(kill.Key, mb);
        }

        m_webRewardMsg = req;

        Send_WebMessage(req.type, req, true);
    }
    /// <summary>
    /// Posts the admission fee taken at a fresh join; GameServerLoginEvent has already deducted the
    /// coins locally.
    /// </summary>
    public void Web_ReqAdmission(int coin, int trophy)
    {
        Web_ReqAdmission req = new Web_ReqAdmission();
                
        req.type = (int)_WebProtocol._Web_ReqAdmission;
        req.AccountID = GD.AccountID.I64;
        req.AccountLogin = GD.AccountLogin;

        req.Trophy = trophy;
        req.Coin = coin;

        Send_WebMessage(req.type, req, false);
    }
    
    /// <summary>
    /// Posts form data "Type=&lt;type&gt;&amp;Data=&lt;JSON&gt;" to GD.WEB_SERVER_GAME, passing 30
    /// as the last argument. WebResultEvent is subscribed for each send and removes itself when a
    /// result arrives.
    /// </summary>
    void Send_WebMessage(int type, object req, bool loding = true)
    {
        string p = JsonConvert.SerializeObject(req);

        string data = "Type=" + type + "&Data=" + p;

        WebEventManager.WebResultEvent += WebResultEvent;
        WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_GAME, data, true, 30);

    }

    /// <summary>
    /// Sends a gold amount to use. JoinRoomErrorData passes the negated admission here.
    /// </summary>
    public void Web_ReviveGold(int gold)
    {
        Web_ReqReviveGold req = new Web_ReqReviveGold();

        req.type = (int)_WebProtocol._Web_ReqReviveGold;
        req.AccountUID = GD.AccountID.I64;
        req.AccountLogin = GD.AccountLogin;
        req.UseGold = gold;

        Send_WebMessage(req.type, req, false);
    }
    /// <summary>
    /// Retries the stored reward request after 0.1 seconds and shows the retry text.
    /// </summary>
    IEnumerator ReSendWarReward()
    {
        yield return new WaitForSeconds(0.1f);

        m_GameStartMessage.text = Localization.Get("g_war_re_reward");
        Send_WebMessage(m_webRewardMsg.type, m_webRewardMsg, true);
    }

    /// <summary>
    /// Errors whose text contains GD.WEB_SERVER_PORT are ignored. Otherwise, once a reward request
    /// has been sent, the error text is shown and the request is retried; this repeats on every
    /// further error.
    /// </summary>
    void WebError(string error)
    {
        if (error.Contains(GD.WEB_SERVER_PORT))
        {
            return;
        }

        if (m_WarResultWebMsg)
        {
            m_GameStartMessage.text = error;

            StartCoroutine(ReSendWarReward());
        }

        Debug.Log(error);

    }
    /// <summary>
    /// Routes web replies by their "type" field. A revive-gold reply overwrites the coin total. An
    /// error reply triggers a rejoin or CloseUser. A war-reward reply updates reward boxes, event
    /// data and the matching range, then sets m_WarReport.
    /// </summary>
    public void WebResultEvent(string result,string _error)
    {
        WebEventManager.WebResultEvent -= WebResultEvent;

        Debug.Log(result);

        if (!_error.Equals(string.Empty))
        {
            WebError(_error);
            return;
        }

        if (result.Equals(string.Empty))
        {
            return;
        }
        JObject jsonData = WebEventManager.IsJson(result);    // Json 포멧이 아니면 null
        if (jsonData == null)
        {
            return;
        }
        _WebProtocol msgType = (_WebProtocol)jsonData["type"].Value<int>();

        if (msgType == _WebProtocol._Web_ResReviveGold)
        {
            Web_ResReviveGold res = JsonConvert.DeserializeObject<Web_ResReviveGold>(result);
            if (res == null)
            {
                return;
            }

            GD.AccountData.nCoin = res.TotalGold;
            GD.AccountData.LaunchingEvent_180400_UseCoin = res.LaunchingEvent_180400_UseCoin;
        }
        else if (msgType == _WebProtocol._Web_Error)
        {
            WebServer.Web_Error res = JsonConvert.DeserializeObject<WebServer.Web_Error>(result);

            if (res == null)
            {
                return;
            }

            var errorCode = (WebServer._Web_Error_Code)res.Error;
            Debug.Log(errorCode.ToString());
            Debug.Log(res.strerr);

            if (errorCode == _Web_Error_Code._Web_Error_ReJoin)
            {
                FN.Rejoin();
            }
            else if (errorCode == _Web_Error_Code._Web_Error_Overlap_Logouted)
            {
                CloseUser();
            }
        }
        else if (msgType == _WebProtocol._Web_ResWarReward)
        {
            
            Web_ResWarReward res = JsonConvert.DeserializeObject<Web_ResWarReward>(result);

            if (res == null)
            {
                return;
            }
            if (m_GameStartObject != null)
                m_GameStartObject.SetActive(false);
            m_GameStartMessage.text = string.Empty;
        
            int getcastleid = 0;

            // A box whose id differs from the stored one counts as newly granted. Its open time
            // resets to DateTime(0), and the last such id goes to the result panel.
            for (int i = 0; i < res.RewardBox.Length; i++)
            {
                if (GD.AccountData.RewardBox[i] != res.RewardBox[i])
                {
                    getcastleid = res.RewardBox[i];
                    GD.AccountData.RewardOpenBoxTime[i] = new DateTime(0);
                }
                GD.AccountData.RewardBox[i] = res.RewardBox[i];
                GD.AccountData.RewardBoxLevel[i] = res.RewardLevel[i];
            }

            if (getcastleid != 0)
            {
                m_WarResult.SetBox(getcastleid);
            }
            GD.AccountData.LaunchingEvent_180400_Win = res.LaunchingEvent_180400_Win;
            GD.AccountData.LaunchingEvent_180400_UseCoin = res.LaunchingEvent_180400_UseCoin;
            GD.AccountData.MissionPoint = res.MissionPoint;
            GD.AccountData.nBotMode = res.nBotMode;

            GD.MatchingMaxLevel = res.MaxLevel;
            GD.MatchingMinLevel = res.MinLevel;

            GD.UpdateNotice(res.msg);
            GD.UpdateEvent(res.EventData);

            m_WarReport = true;
        }
    }    

    /// <summary>
    /// One-shot handler for a reconnect attempt. On success it rejoins the room saved under "ri"
    /// and "rn", sending the live battle level, exp and materials, and keeps the current MP in
    /// GD.RejoinMP. It removes the local player's mob and clears GD.MyPlayer. An unparsable room id
    /// marks the server as lost; a failed connect counts as a disconnect.
    /// </summary>
    private void ReServerConnect(bool _connect)
    {
        Debug.Log("ReServerConnect......");

        if (_connect)
        {
            if (m_ServerStateObject != null)
                m_ServerStateObject.SetActive(false);

            string value = PlayerPrefs.GetString("ri");

            uint roomidx = 0;
            if (!uint.TryParse(value, out roomidx))
            {
                m_ServerConnect = false;
            }
            else
            {
                GD.m_RoomIdx = (ushort)PlayerPrefs.GetInt("rn");
                GD.RejoinMP = m_CurrnetMP;
                NetMSGManager.MSG_ReJoinRoom(roomidx, GD.MyPlayer.m_BattleLevel, GD.MyPlayer.m_BattleExp, m_Materials);
                Debug.Log(string.Format("ReJoin......{0}---{1}", GD.MyPlayer.m_Mob, GD.m_MyMob));
                GD.RECONNECT_EVENT = true;
                GameManager.Inst().RemoveMob(GD.MyPlayer.m_Mob, false);
                SetMeleeAttackMode();
                GD.MyPlayer = null;
                // Resets the drop counter after a successful rejoin.
                m_ReServerConnect = 0;
            }
        }        
        else
        {
            OnNetworkDisconnected(0);
        }
        CNetworkManager.OnConnectEvent -= ReServerConnect;
    }

    /// <summary>
    /// On failure, the packet and disconnect handlers also come off and the connection-failed panel
    /// is shown; on success the loading step advances through ServerConnectOK.
    /// </summary>
    public void ServerConnect(bool _connect)
    {
        // 한번만 호출 될 수 있도록
        CNetworkManager.OnConnectEvent -= ServerConnect;

        if (_connect)
        {
            ServerConnectOK();
        }
        else
        {
            ServerConnectFalse();

            CNetworkManager.PacketProc -= GameManager.Inst().PacketProc;
            CNetworkManager.OnDisconnected -= OnNetworkDisconnected;
        }
    }
    /// <summary>
    /// Checks FN.InternetCheck every frame for up to 10 seconds; on timeout the server is marked as
    /// lost. Each handler is removed before it is added, so each ends up subscribed exactly once,
    /// and then the connection starts.
    /// </summary>
    IEnumerator InternetCheck()
    {
        yield return new WaitForSeconds(0.1f);
        float waittime = 0;
        while (!FN.InternetCheck)
        {
            waittime += Time.deltaTime;

            if (waittime > 10f)
            {
                m_ServerConnect = false;
                yield break;
            }

            yield return 0;
        }

        CNetworkManager.OnConnectEvent += ReServerConnect;
        CNetworkManager.PacketProc -= GameManager.Inst().PacketProc;
        CNetworkManager.PacketProc += GameManager.Inst().PacketProc;
        CNetworkManager.OnDisconnected -= OnNetworkDisconnected;
        CNetworkManager.OnDisconnected += OnNetworkDisconnected;
        CNetworkManager.GetInstance().ConnectNetwork(GD.BS_SERVER, GD.BS_SERVER_PORT);
    }

    /// <summary>
    /// Counts drops. The first two set m_ReConnectGameServer so that Update retries. The third
    /// marks the server as lost and detaches every handler, which Update turns into the disconnect
    /// panel.
    /// </summary>
    public void OnNetworkDisconnected(int result)
    {
        Debug.Log(string.Format("OnNetworkDisconnected.....{0}", m_ReServerConnect));

        m_ReServerConnect++;
        
        if (m_ReServerConnect == 3)
        {
            m_ServerConnect = false;

            CNetworkManager.PacketProc -= GameManager.Inst().PacketProc;
            CNetworkManager.OnDisconnected -= OnNetworkDisconnected;
            CNetworkManager.OnConnectEvent -= ReServerConnect;
            CNetworkManager.OnConnectEvent -= ServerConnect;
        }
        else
        {
            m_ReConnectGameServer = true;
        }
    }
    /// <summary>
    /// Subscribes ServerConnect, packet processing and disconnect handling exactly once each,
    /// removing them first, then connects to GD.BS_SERVER with the room state set to waiting.
    /// </summary>
    void ConnectGSSrver()
    {
        GD.m_RoomState = ROOM_STATE.ROOM_STATE_WAIT;
        
        m_ServerConnect = true;
        m_ServerDisconnect.SetActive(false);

        CNetworkManager.OnConnectEvent -= ServerConnect;
        CNetworkManager.PacketProc -= GameManager.Inst().PacketProc;
        CNetworkManager.OnDisconnected -= OnNetworkDisconnected;
        CNetworkManager.OnConnectEvent += ServerConnect;
        CNetworkManager.PacketProc += GameManager.Inst().PacketProc;
        CNetworkManager.OnDisconnected += OnNetworkDisconnected;
        
        CNetworkManager.GetInstance().ConnectNetwork(GD.BS_SERVER, GD.BS_SERVER_PORT);
    }

    public void SetLongAttackMode()
    {
        m_WeaponAttackTypeSprite.spriteName = "joystick_weapon1";
    }
    public void SetMeleeAttackMode()
    {
        m_WeaponAttackTypeSprite.spriteName = "joystick_weapon2";
    }
    /// <summary>
    /// The sprite name holds the mode: weapon1 switches to weapon2 and hides the crosshair, and
    /// weapon2 switches to weapon1 and shows it. Ignored while m_bStateMoveUP is set.
    /// </summary>
    public void WeaponAttackTypeChange()
    {
        if (GD.m_MyPlayer.m_bStateMoveUP)
            return;

        if (m_WeaponAttackTypeSprite.spriteName == "joystick_weapon1")
        {
            m_WeaponAttackTypeSprite.spriteName = "joystick_weapon2";
            GameManager.Inst().WeaponAttackTypeChange(false);
            m_UnitTargetCorssObject.SetActive(false);
        }
        else
        {
            m_WeaponAttackTypeSprite.spriteName = "joystick_weapon1";
            GameManager.Inst().WeaponAttackTypeChange(true);
            m_UnitTargetCorssObject.SetActive(true);
        }
    }

    public void SetUnitTarget(bool target)
    {
        m_UnitTargetCorsshair.SetActive(target);
    }
    /// <summary>
    /// Only one direction can be held at a time; presses while another direction is held are
    /// ignored.
    /// </summary>
    void UnitMove(string param)
    {

        if (m_UnitMoveDirection != MyUnitMoveDir.eNone)
            return;

        if (param.Equals("UP"))
        {
            m_UnitMoveDirection = MyUnitMoveDir.eUP;
        }
        else if (param.Equals("DOWN"))
        {
            m_UnitMoveDirection = MyUnitMoveDir.eDOWN;
        }
        else if (param.Equals("LEFT"))
        {
            m_UnitMoveDirection = MyUnitMoveDir.eLEFT;
        }
        else if (param.Equals("RIGHT"))
        {
            m_UnitMoveDirection = MyUnitMoveDir.eRIGHT;
        }
    }
    /// <summary>
    /// A release stops movement only if it matches the held direction.
    /// </summary>
    void UnitMoveStop(string param)
    {
        if (param.Equals("UP") && m_UnitMoveDirection == MyUnitMoveDir.eUP)
        {
            m_UnitMoveDirection = MyUnitMoveDir.eNone;
            GameManager.Inst().MyUnitMove(0, 0);
        }
        else if (param.Equals("DOWN") && m_UnitMoveDirection == MyUnitMoveDir.eDOWN)
        {
            m_UnitMoveDirection = MyUnitMoveDir.eNone;
            GameManager.Inst().MyUnitMove(0, 0);
        }
        else if (param.Equals("LEFT") && m_UnitMoveDirection == MyUnitMoveDir.eLEFT)
        {
            m_UnitMoveDirection = MyUnitMoveDir.eNone;
            GameManager.Inst().MyUnitMove(0, 0);
        }
        else if (param.Equals("RIGHT") && m_UnitMoveDirection == MyUnitMoveDir.eRIGHT)
        {
            m_UnitMoveDirection = MyUnitMoveDir.eNone;
            GameManager.Inst().MyUnitMove(0, 0);
        }
    }
    /// <summary>
    /// Resets input statics left over from an earlier scene and starts DataLodingEvent. It applies
    /// the background music option ("op_soundbg" 0 means on) and picks one of tips 1–15, because
    /// the integer form of RandomRange excludes its upper bound.
    /// </summary>
    void Start()
    {
        m_UserOping.SetActive(false);
        if (m_GameStartObject != null)
            m_GameStartObject.SetActive(false);
        m_GameStartMessage.text = string.Empty;

        m_FPSLabel.gameObject.SetActive(false);

        JoyStickEvent.m_IsPress = false;
        AttackEvent.m_IsPress = false;
        AttackEvent.m_ATTCK = false;

        if (JoyStickEvent.m_Inst != null)
            JoyStickEvent.m_Inst.EventCancel();

        if (AttackEvent.m_Inst != null)
            AttackEvent.m_Inst.EventCancel();

        StartCoroutine(DataLodingEvent());

        if (PlayerPrefs.GetInt("op_soundbg") == 0)
        {
            m_BGM.SetActive(true);
        }
        else
        {
            m_BGM.SetActive(false);
        }

        m_GameTip.key = string.Format("gametip{0}", UnityEngine.Random.RandomRange(1, 16));
        m_GameTip.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Label colours alternate: green for even indices and red for odd ones.
    /// </summary>
    public void SetColor(int _team)
    {
        Color one;
        Color two;

        if (_team == 0)
        {
            one = Color.green;
            two = Color.red;
        }
        else
        {
            one = Color.red;
            two = Color.green;
        }

        for (int i = 0; i < m_UserLabel.Length; i++)
        {
            if (i % 2 == 0)
            {
                m_UserLabel[i].color = Color.green;
                m_UserOpingLabel[i].color = Color.green;
            }
            else
            {
                m_UserLabel[i].color = Color.red;
                m_UserOpingLabel[i].color = Color.red;
            }
        }
    }

    /// <summary>
    /// For team 0, a slot maps to the label with the same index. Otherwise slots 0–11 swap in pairs
    /// (0↔1, 2↔3 and so on) and 12–15 stay put, so each team's view is mirrored across SetColor's
    /// green and red columns.
    /// </summary>
    public void RoomMob(int slot, string name)
    {
        if (GD.m_MyPlayer.m_Team == 0)
        {
            m_UserLabel[slot].text = name;
            m_UserOpingLabel[slot].text = name;
        }
        else
        {
            int[] slotList = { 1, 0, 3, 2, 5, 4, 7, 6, 9, 8, 11, 10, 12, 13, 14 ,15};

            m_UserLabel[slotList[slot]].text = name;
            m_UserOpingLabel[slotList[slot]].text = name;
        }
    }

    public void MYInfo(string name)
    {
        m_MyUserLabel.text = name;
    }


    public void ServerConnectFalse()
    {
        m_LodingStateLabel.text = "서버와의 접속이 실패 했습니다.";
        m_GameServerConnectFalse.SetActive(true);
    }

    /// <summary>
    /// Advances the loading step that GameServerLoginEvent polls.
    /// </summary>
    public void ServerConnectOK()
    {
        m_LodingStep = LodingStep.eConnectOK;
    }

    public void RoomData()
    {
        m_LodingStep = LodingStep.eGamePlay;
    }
    /// <summary>
    /// Handles a refused join. In every case it posts a revive-gold request with the negated
    /// admission and clears "bs" so no rejoin is tried. Codes 1, 2 and 3 have their own messages;
    /// any other code is formatted into a generic one.
    /// </summary>
    public void JoinRoomErrorData(int code)
    {
        if (code == 1)
        {
            STRUCT_USERGRADE usergrade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);

            Web_ReviveGold(-usergrade.Admission);

            m_ErrorGameRoom.SetActive(true);
            m_ErrorGameRoomLabel.text = Localization.Get("g_room_errormsg");

            PlayerPrefs.SetString("bs", string.Empty);
        }
        else
        {
            PlayerPrefs.SetString("bs", string.Empty);
            STRUCT_USERGRADE usergrade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);

            Web_ReviveGold(-usergrade.Admission);

            if (code == 2)
            {
                m_ErrorGameRoomLabel.text = Localization.Get("g_room_joinerror1");
            }
            else if (code == 3)
            {
                m_ErrorGameRoomLabel.text = Localization.Get("g_room_joinerror2");
            }
            else
            {
                m_ErrorGameRoomLabel.text = string.Format(Localization.Get("g_room_joinerror3"), code);
            }


            m_ErrorGameRoom.SetActive(true);
        }
    }

    public void SetAdmissionGold(int gold)
    {
        m_AdmissionGold.text = gold.ToString("n0");
    }

    /// <summary>
    /// Acts only while the connection-error panel is up, and restarts the login after a clean
    /// shutdown.
    /// </summary>
    public void ReConnectGameServer()
    {
        if (!m_GameServerConnectError.active)
            return;

        m_GameServerConnectError.SetActive(false);
        
        StartCoroutine(ReGameServerLoginEvent());
    }
    /// <summary>
    /// Shuts down any live connection and waits until it is fully closed. It then restarts
    /// GameServerLoginEvent, first stopping an older instance so only one polls m_LodingStep.
    /// </summary>
    IEnumerator ReGameServerLoginEvent()
    {
        yield return new WaitForSeconds(0.1f);

        if (CNetworkManager.GetInstance().IsConnected())
        {
            CNetworkManager.GetInstance().OnShutdown();
            yield return new WaitForSeconds(0.5f);
        }

        while (CNetworkManager.GetInstance().IsConnected())
            yield return 0;

        if (m_GameServerLoginEvent != null)
        {
            StopCoroutine(m_GameServerLoginEvent);
            m_GameServerLoginEvent = null;
        }

        m_GameServerLoginEvent = StartCoroutine(GameServerLoginEvent());
    }

    /// <summary>
    /// Connects (except in the tutorial) and decides between a fresh join and a rejoin. It resets
    /// the per-match session arrays, fills GD.m_UserInfoDB from the equipment, sends the join, and
    /// waits for the loading steps before revealing the game scene.
    /// </summary>
    IEnumerator GameServerLoginEvent()
    {
        yield return new WaitForSeconds(0.1f);

        GameLoding(0.45f);

        GD.RECONNECT_EVENT = false;
        if(!m_bTutorial)
            ConnectGSSrver();

        // Rejoins only when "bs" holds a server and "bs_acc" matches this account. Otherwise it
        // saves the current server, map, room index and account for a later rejoin.
        string strRejoinacc = PlayerPrefs.GetString("bs_acc");
        long rejoinacc = 0;
        if (!long.TryParse(strRejoinacc, out rejoinacc))
        {
            rejoinacc = 0;
        }


        bool rejoin = true;
        if (PlayerPrefs.GetString("bs").Equals(string.Empty) || rejoinacc != GD.AccountID.I64)
        {
            PlayerPrefs.SetString("bs", GD.BS_SERVER);
            PlayerPrefs.SetInt("m", (int)GD.m_MapID);
            PlayerPrefs.SetInt("rn", GD.m_RoomIdx);
            PlayerPrefs.SetString("bs_acc", string.Format("{0}", GD.AccountID.I64));
            rejoin = false;
        }
        else
        {
            GD.BS_SERVER = PlayerPrefs.GetString("bs");
        }


        // Seeds the match kill tally with the account's lifetime kill counts for each mob.
        GD.m_MyWarKillMonsterData.Clear();

        foreach (var kill in GD.AccountData.MobKillList)
        {
            GD.m_MyWarKillMonsterData.Add(kill.Key, kill.Value.nKillCount);
        }

        if (GD.m_UserSession == null)
            GD.m_UserSession = new ushort[16];
        if (GD.m_UserNetState == null)
            GD.m_UserNetState = new ushort[16];
        if (GD.m_UserInfo == null)
            GD.m_UserInfo = new STRUCT_MATCH_USERINFO[16];

        for (int i = 0; i < GD.m_UserSession.Length; i++)
        {
            GD.m_UserSession[i] = 0;
            GD.m_UserNetState[i] = 0;
        }

        GD.m_BotCount = 0;

        // Mode 3 has two towers; every other mode has three.
        if (GD.m_ZoneData.Mode == 3)
        {
            GD.m_TowerPlayer = new Player[2];
            GD.m_TowerSession = new ushort[2];
        }
        else
        {
            GD.m_TowerPlayer = new Player[3];
            GD.m_TowerSession = new ushort[3];
        }
        for (int i = 0; i < GD.m_TowerPlayer.Length; i++)
        {
            GD.m_TowerPlayer[i] = null;
        }

        GameLoding(0.5f);

        if (!m_bTutorial)
        {
            // Waits for m_LodingStep to reach numeric value 5, which ServerConnectOK and RoomData
            // advance.
            while ((int)m_LodingStep < 5)
            {
                yield return 0;
            }

            m_LodingStateLabel.text = "접속 완료...";

            yield return new WaitForSeconds(1f);
        }
        GameLoding(0.55f);

        GD.MyPlayer = null;

        GD.m_LevelUPRank = 0;
        GD.m_UserInfoDB = new STRUCT_USERINFO_DB();
        FN.NewStruct<STRUCT_USERINFO_DB>(ref GD.m_UserInfoDB);

        FN.CopyStringByteData(ref GD.m_UserInfoDB.UserName.name, GD.AccountInfo.AccountNickName);
        // Equip slots 0–4 come from EQUIP_ITEM_TYPE values 0–4; slots 5 and 6 hold the melee and
        // ranged weapons.
        for (int i = 0; i < 5; i++)
        {
            WebServer.stItem item = GD.GetEquipSlot((EQUIP_ITEM_TYPE)i);

            GD.m_UserInfoDB.Equip[i].CardIndex = (short)item.nIndex;
            GD.m_UserInfoDB.Equip[i].CardLevel = (byte)item.nLevel;
        }
        
        WebServer.stItem citem = GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponMelee);
        GD.m_UserInfoDB.Equip[5].CardIndex = (short)citem.nIndex;
        GD.m_UserInfoDB.Equip[5].CardLevel = (byte)citem.nLevel;

        citem = GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponRange);
        GD.m_UserInfoDB.Equip[6].CardIndex = (short)citem.nIndex;
        GD.m_UserInfoDB.Equip[6].CardLevel = (byte)citem.nLevel;

        
        GD.SfxFontStopTime = Time.time + 10f;

        if (!m_bTutorial)
        {
            STRUCT_USERGRADE usergrade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);

            GD.LobbyUnitAnimation = "roDefeat";

            string strmapuid = PlayerPrefs.GetString("ri");
            uint mapuid = 0;
            if (!uint.TryParse(strmapuid, out mapuid))
            {
                mapuid = 0;
            }

            // A rejoin resends the battle level, exp and materials that OnApplicationPause saved.
            // A fresh join clears those keys, deducts the admission locally with a floor of 0,
            // posts it, and sends the join.
            if (rejoin && mapuid != 0)
            {
                GD.m_RoomIdx = (ushort)PlayerPrefs.GetInt("rn");
                int battlevel = PlayerPrefs.GetInt("ublv");
                int battleexp = PlayerPrefs.GetInt("ubex");
                int materials = PlayerPrefs.GetInt("umat");


                GD.RejoinMP = PlayerPrefs.GetFloat("ump");

                NetMSGManager.MSG_ReJoinRoom(mapuid, battlevel, battleexp, materials);
            }
            else
            {
                GD.RejoinMP = 0;

                PlayerPrefs.SetInt("ublv", 0);
                PlayerPrefs.SetInt("ubex", 0);
                PlayerPrefs.SetInt("umat", 0);

                GD.AccountData.nCoin -= usergrade.Admission;
                if (GD.AccountData.nCoin < 0)
                    GD.AccountData.nCoin = 0;

                GD.m_Admission = usergrade.Admission;

                Web_ReqAdmission(usergrade.Admission, 0);
                NetMSGManager.MSG_JoinRoom(0, usergrade.Admission);

                GD.IntrudeCheck = true;
            }

            GameLoding(0.7f);

            m_LodingStateLabel.text = "대기중...";

            float connectTime = 0f;

            // Waits for step 7. A lost connection or a 20-second timeout shows the
            // connection-error panel; an open join-error panel ends the wait quietly.
            while ((int)m_LodingStep < 7)
            {
                connectTime += Time.deltaTime;

                if (!CNetworkManager.GetInstance().IsConnected() || connectTime > 20f)
                {
                    m_GameServerConnectError.SetActive(true);
                    yield break;
                }

                if (m_ErrorGameRoom.active)
                    yield break;

                yield return 0;
            }


        }

        GameLoding(0.8f);

        m_LodingStateLabel.text = "완료....";

        yield return new WaitForSeconds(0.5f);

        m_LodingScene.SetActive(false);
        
        if (!m_bTutorial)
        {
            // In modes 1 and 2 the HUD appears only once the waiting time has passed; other modes
            // show it at once.
            if (GD.m_ZoneData.Mode == 2 || GD.m_ZoneData.Mode == 1)
            {
                m_WarMode1.SetActive(true);
                m_WarMode2.SetActive(false);

                if (GD.m_WarWatingTime <= FN.ServerTick)
                {
                    m_GameScene.SetActive(true);
                }
            }
            else
            {
                m_WarMode1.SetActive(false);
                m_WarMode2.SetActive(true);
                m_GameScene.SetActive(true);
            }

            // Start events: the first play sends one name, and plays 2–12 send numbered names.
            if (GD.GAMEPLAY_COUNT == 0)
            {
                UAdbrix.UserSession("mode_tower_start");
                UAdbrix.Retention("mode_tower_start");
            }
            else if (GD.GAMEPLAY_COUNT >= 1 && GD.GAMEPLAY_COUNT <= 11)
            {
                string getname = string.Format("mode_tower_start{0}", GD.GAMEPLAY_COUNT + 1);

                UAdbrix.Retention(getname);
                UAdbrix.UserSession(getname);
            }
            GD.GAMEPLAY_COUNT++;
        }
        else
        {
            TutorialManager.Inst().CreateUnit();
        }

        GD.m_AttackCoolTime = 0;

        // If more than FN.WAR_TIME seconds remain, the map-name popup shows and then hides after
        // remaindTime - 600 seconds.
        if (m_MapNamePopup != null)
        {
            int remaindTime = (int)((GD.m_WarTime - FN.ServerTick) / 1000);
            if (remaindTime > FN.WAR_TIME)
            {
                m_MapNamePopup.SetActive(true);
                StartCoroutine(MapNameHideEvent(remaindTime - 600));
            }
            else
            {
                m_MapNamePopup.SetActive(false);
            }
        }


        GameLoding(1.0f);
    }

    /// <summary>
    /// Sets the loading bar and the percentage label; for example, 0.45 shows "45%".
    /// </summary>
    void GameLoding(float _value)
    {
        if (m_LodingBar != null)
            m_LodingBar.value = _value;

        if (m_LodingLabel != null)
            m_LodingLabel.text = string.Format("{0}%", _value * 100f);
    }

    IEnumerator MapNameHideEvent(float time)
    {
        yield return new WaitForSeconds(time);
        m_MapNamePopup.SetActive(false);
    }

    /// <summary>
    /// First loading stage, started by Start. It clears the room labels, instantiates prefab sets,
    /// loads and builds the map for GD.m_MapID (7 in the tutorial), and resets per-match data and
    /// options. Along the way m_LodingStep moves through its start, map-data and map-build values,
    /// and at the end it hands off to GameServerLoginEvent.
    /// </summary>
    IEnumerator DataLodingEvent()
    {
        GameLoding(0.1f);

        for (int i = 0; i < m_UserLabel.Length; i++)
        {
            m_UserLabel[i].text = string.Empty;
            m_UserOpingLabel[i].text = string.Empty;
        }

        // Audio is muted during the load and turned back on right after the handoff.
        AudioListener.volume = 0;

        if (m_bTutorial)
        {
            GD.m_MapID = 7;
        }

        yield return new WaitForSeconds(0.1f);


        // Each Sfx prefab is instantiated 10 times, each NPC prefab 8 times and each Sound prefab
        // twice. All copies are destroyed before map loading, so these instantiations happen
        // behind the loading screen.
        List<GameObject> removeObj = new List<GameObject>();

        List<GameObject> sfxlist = ResourcesManager.LoadAll("Sfx");

        GameLoding(0.14f);
        int tempbuff = 10;
        for (int i = 0; i < sfxlist.Count; i++)
        {
            for (int ii = 0; ii < tempbuff; ii++)
            {
                GameObject cloneObj =  FN.CreateGameObject(null, sfxlist[i], Vector3.zero, Vector3.zero, false);
                removeObj.Add(cloneObj);
            }
        }
        yield return 0;

        GameLoding(0.16f);
        tempbuff = 8;
        List<GameObject> NPClist = ResourcesManager.LoadAll("NPC");

        for (int i = 0; i < NPClist.Count; i++)
        {
            for (int ii = 0; ii < tempbuff; ii++)
            {
                GameObject cloneObj = FN.CreateGameObject(null, NPClist[i], Vector3.zero, Vector3.zero, false);
                removeObj.Add(cloneObj);
            }
        }
        yield return 0;

        GameLoding(0.18f);
        tempbuff = 2;
        List<GameObject> Sound = ResourcesManager.LoadAll("Sound");

        for (int i = 0; i < Sound.Count; i++)
        {
            for (int ii = 0; ii < tempbuff; ii++)
            {
                GameObject cloneObj = FN.CreateGameObject(null, Sound[i], Vector3.zero, Vector3.zero, false);
                removeObj.Add(cloneObj);
            }
        }
        GameLoding(0.2f);
        List<GameObject> UI = ResourcesManager.LoadAll("UI");
        yield return 0;


        for (int i = 0; i < removeObj.Count; i++)
        {
            FN.DestroyObject(removeObj[i], false);
        }

        removeObj.Clear();
        m_LodingStateLabel.text = "맵데이터 로딩 .. ";
        yield return 0;
        GameLoding(0.25f);
        m_LodingStep = LodingStep.eStart;

        GD.m_ZoneData = DataManager.Inst().GetZoneData(GD.m_MapID);
        if (m_MapNameLabel != null)
            m_MapNameLabel.text = Localization.Get(GD.m_ZoneData.MapName);

        // Map file paths use the two-digit map number; for example, map 3 gives
        // /Asset/Map/MapData03.map and MapData03.txt.
        FN.MAP_NAME = string.Format("/Asset/Map/MapData{0:00}.map", GD.m_ZoneData.Map);
        FN.MAP_MINERAL_NAME = string.Format("/Asset/Map/MapData{0:00}.txt", GD.m_ZoneData.Map);


        WorldGeneraterManager.Inst().LoadMap(FN.MAP_NAME);

        m_LodingStep = LodingStep.eMapData;

        yield return 0;
        GameLoding(0.3f);
        m_LodingStateLabel.text = "맵데이터 빌드 .. ";
        WorldGeneraterManager.Inst().LoadMineralGroup();
        WorldGeneraterManager.Inst().LoadMineralPoint(FN.MAP_MINERAL_NAME);

        yield return 0;
        GameLoding(0.35f);
        WorldGeneraterManager.Inst().CheckAllGroud();

        m_LodingStep = LodingStep.eMapBuild;
        m_LodingStateLabel.text = "맵데이터 빌드 완료... ";
        yield return 0;
        GameLoding(0.4f);
        #region 맵몹 무브 좌표 테이블

        GD.AIMapPointList = DataManager.Inst().GetAiMapPoint(GD.m_MapID);

        #endregion
        // Resets the per-match result data that WarResult and the achievement code read at the
        // end.
        GD.m_MyWarScore = new STRUCT_KILLSCORE();
        GD.m_MyWarResult = -1;
        GD.m_WarRemainTime = 0;
        GD.m_UseTotalGold = 0;
        GD.EVENING_EVENT = false;
        GD.m_ReportMob = 0;
        GD.m_MyWarResult = -1;
        GD.m_MyWarKillMonster = 0;
        GD.m_MyWarKillTower = 0;
        GD.m_MyWarGold = 0;
        GD.m_MyWarTrophy = 0;
        GD.m_MyMissionPoint = 0;
        GD.m_MyWarDataUpdate = false;

        GD.m_TotalAdmission = 0;
        GD.m_Admission = 0;
        GD.m_LevelUPRank = 0;

        GD.m_MyWarKillMonsterData = new Dictionary<int, int>();

        GD.OPTION_GRAPHIC = PlayerPrefs.GetInt("op_graphic");
        FN.UpdateGraphicOption();
        // The saved "op_viewspeed" value is used as an index into FN.VIEW_SPEED.
        int viewspeed = PlayerPrefs.GetInt("op_viewspeed");
        GD.OPTION_CAM_VIEWSPEED = FN.VIEW_SPEED[viewspeed];

        FN.MainCamera = Camera.main;
        FN.MainCameraTrans = Camera.main.transform;        
        FN.MainCamerFar = GD.m_ZoneData.FogMax;

        // Stops any login coroutine still running before starting a new one.
        if (m_GameServerLoginEvent != null)
        {
            StopCoroutine(m_GameServerLoginEvent);
            m_GameServerLoginEvent = null;
        }

        m_GameServerLoginEvent = StartCoroutine(GameServerLoginEvent());
        AudioListener.volume = 1;
        
    }

    /// <summary>
    /// Raises the selected button to y 70 and puts all others at 45; -1 resets them all.
    /// </summary>
    void ActiveShortcut(int slot)
    {
        Vector3 pos;

        for (int i = 0; i < m_ShortCut.Length; i++)
        {
            pos = m_ShortCut[i].localPosition;
            pos.y = 45;
            m_ShortCut[i].localPosition = pos;
        }

        if (slot >= 0 && slot < m_ShortCut.Length)
        {
            pos = m_ShortCut[slot].localPosition;
            pos.y = 70;
            m_ShortCut[slot].localPosition = pos;
        }
    }


    /// <summary>
    /// Press check before the summon preview appears. It refuses while help is open, when dead,
    /// during imprint, for an empty slot, during cooldown, when MP is below the level-1 cost, or
    /// when the player already owns 5 mobs.
    /// </summary>
    public bool ShortcutSelect(string _param) //OnClick
    {
        if (m_CardHelp.gameObject.active)
            return false;

		if( GD.MyPlayer.m_HP <= 0 )
			return false;
			
        if (GD.m_ImprintMode != 0)
            return false;

        int slot = int.Parse(_param);
        ushort id = m_ShortCutMonster[slot];

        if (id == 0)
            return false;

        if (m_ShortCutCoolTime[slot] > Time.time)
            return false;


        STRUCT_MONSTER md = DataManager.Inst().GetMonsterData(id, 1);

        if (m_CurrnetMP < md.CostMP)
            return false;

        int ownercnt = GameManager.Inst().OwnerMobCnt(GD.m_MyMob);

        if (ownercnt >= 5)
        {
            return false;
        }

        ActiveShortcut(slot);
        GameManager.Inst().CreateMonsterSetView(md);

        return true;
    }

    void CardHelpClose()
    {
        m_CardHelp.gameObject.SetActive(false);
    }

	/// <summary>
	/// Every summon failure plays the same error sound, whatever the type.
	/// </summary>
	void SummonError(int type)
	{
		//대기시간, 비용부족, 개체수 부족으로 소환불가 시 할 수있으나, 공간이 확보 되지 않았을때
		GameManager.Inst().PlaySfxSound("error", Vector3.zero, 1);
	}

    /// <summary>
    /// True when the UI ray currently hits a shortcut button. ShortcutUse uses this to cancel a
    /// summon that is released over the bar.
    /// </summary>
    public bool IsShortCutSlot()
    {
        for (int i = 0; i < m_ShortCut.Length; i++)
        {
            if (m_ShortCut[i].gameObject == UICamera.mRayHitObject)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Release handler that places the summon. It clears the preview and the raised button,
    /// rechecks cooldown, card and MP at the slot's stored level, and picks a target position. If
    /// the body volume there is blocked it aborts. Otherwise it spends materials, sends the summon
    /// request, and starts the cooldown and MP cost.
    /// </summary>
    void ShortcutUse(string _param)    // OnPress
    {
        if (m_CardHelp.gameObject.active)
        {
            m_CardHelp.gameObject.SetActive(false);
            return;
        }
		
		if( GD.MyPlayer.m_HP <= 0 )
		{
			SummonError(1);
			return;
		}
			
		
		int myMobCnt = GameManager.Inst().OwnerMobCnt(GD.m_MyMob);
		if (myMobCnt >= 5)
		{
            SummonError(1);
			return;
		}

        ActiveShortcut(-1);

        GameManager.Inst().CreateMonsterHideView();

        if (GD.m_ImprintMode != 0)
            return;

        int slot = int.Parse(_param);

        if (m_ShortCutCoolTime[slot] > Time.time)
        {
            SummonError(2);
            return;
        }
		
        if (IsShortCutSlot())
	    {
            SummonError(3);
		    return;
	    }

        ushort index = m_ShortCutMonster[slot];

        if (index == 0)
        {
            SummonError(4);
            return;
        }

        ushort monsterlevel = m_ShortCutMonsterLevel[slot];
        STRUCT_MONSTER md = DataManager.Inst().GetMonsterData(index, monsterlevel);

        if (m_CurrnetMP < md.CostMP)
        {
            SummonError(5);
            return;
        }
        Vector3 _point = GameManager.Inst().GetCreateMonsterPos();

		
        if (index == 0 || _point == Vector3.zero)
        {
            SummonError(6);
            return;
        }

        // If the target is occupied, searches a 6×6 grid from floor(x) - 3 to floor(x) + 2 on both
        // x and z; for example, x 10.4 gives columns 7–12. When the tile at posY is solid, the
        // candidate moves up to posY + 4. One free point is picked at random, and none at all
        // aborts.
        if (GameManager.Inst().InBoxUnit(_point))
        {
            int posX = (int)Mathf.Floor(_point.x) + 3;
            int posY = (int)Mathf.Floor(_point.y);
            int posZ = (int)Mathf.Floor(_point.z) + 3;

            List<Vector3> freePoints = new List<Vector3>();
            for (int x = posX - 6; x < posX; x++)
            {
                for (int z = posZ - 6; z < posZ; z++)
                {
                    int posHeight = posY;

                    if (WorldGeneraterManager.Inst().CheckTileData(x, posY, z) != 0)
                    {
                        bool underTile = false;
                        for (int i = 0; i < 5; i++)
                        {
                            posHeight = posY + i;

                            if (WorldGeneraterManager.Inst().CheckTileData(x, posHeight, z) != 0)
                            {
                                underTile = true;
                            }
                        }

                        if (!underTile)
                            continue;
                    }

                    Vector3 tempPos = new Vector3(x, posHeight, z);

                    if (GameManager.Inst().InBoxUnit(tempPos))
                        continue;

                    freePoints.Add(tempPos);
                }
            }

            if (freePoints.Count != 0)
            {
                int index2 = UnityEngine.Random.RandomRange(0, freePoints.Count);
                _point = freePoints[index2];
            }
            else
            {
                SummonError(7);
                return;
            }
        }


        #region 소환 가능 검산

        // Checks the body volume from y + Move_Type upward for Height + 1 layers. Sizes up to 1
        // test a single column. Larger sizes are made odd and tested from posX1 - size/2 to minX +
        // size inclusive; for example, size 2 becomes 3 and covers x - 1 to x + 2. Any solid tile
        // aborts.
        int posX1 = (int)_point.x;
        int posY1 = (int)(_point.y + md.Move_Type);
        int posZ1 = (int)_point.z;

        int startY = posY1;
        int endY = (posY1 + (int)md.Height + 1);

        if (md.Size <= 1.0f)
        {
            for (int y = startY; y < endY; y++)
            {
                short tileData = WorldGeneraterManager.Inst().CheckTileData(posX1, y, posZ1);

                if (tileData != 0)
                {
                    // 소환불가 위치!
                    SummonError(9);
                    return;
                }
            }
        }
        else
        {
            int tempSize = (int)md.Size;
            tempSize |= 1;

            int minX = posX1 - (tempSize >> 1);
            int maxX = minX + tempSize;

            int minZ = posZ1 - (tempSize >> 1);
            int maxZ = minZ + tempSize;

            for (int z = minZ; z <= maxZ; z++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    for (int y = startY; y < endY; y++)
                    {
                        short tileData = WorldGeneraterManager.Inst().CheckTileData(x, y, z);

                        if (tileData != 0)
                        {
                            // 소환불가 위치!
                            SummonError(9);
                            return;
                        }
                    }
                }
            }
        }
        #endregion

        // Materials are spent locally before the request and added to GD.m_UseTotalGold for the
        // result analytics.
        if (md.CostMat != 0)
        {
            if (md.CostMat > m_Materials)
            {
                SummonError(10);
                return;
            }

            m_Materials -= md.CostMat;
            RebuildMateralUI();
        }

        if (md.CostMat != 0)
        {
            GD.m_UseTotalGold += md.CostMat;
        }

        UAdbrix.Retention(string.Format("Summon_{0}", md.ID));

        NetMSGManager.MSG_ReqSummonMob(GD.m_MyMob, index, monsterlevel, _point);

        // The cooldown and MP cost come from the slot's stored values set by BuildShortcut.
        m_ShortCutCoolTime[slot] = Time.time + m_ShortCutCoolTimeValue[slot];
        m_ShortCutCoolSprite[slot].fillAmount = 1;
        m_CurrnetMP -= m_ShortCutMPCost[slot];
    }
    void GameFpsCheck()
    {
        int index = m_UpdateFPSCnt % m_RenderFPS.Length;

        float fps = 1f / Time.deltaTime;
        m_RenderFPS[index] = fps;
        m_UpdateFPSCnt++;
    }
    /// <summary>
    /// Called on server traffic. It resets the silence timer and clears any pending probe ping.
    /// </summary>
    public void ServerMsg()
    {
        m_UpdateTime = UnityEngine.Time.time;
        m_SendPingTime = 0;
    }
    /// <summary>
    /// Per-frame driver for every timer and indicator that other methods start. The owned-mob count
    /// from the cooldown block is reused for the summon count label.
    /// </summary>
    void Update()
    {
        GameFpsCheck();

        if (GD.MyPlayer != null)
        {
            // The watchdog runs only mid-match (remaining time between 1 and FN.WAR_TIME - 10
            // seconds), while not closed and connected. After 2 seconds of silence it shows the
            // indicator; after 5 it sends one probe ping. If 10 more seconds pass without
            // ServerMsg, it starts ReConnectCheckUser.
            if (GD.m_WarRemainTime < FN.WAR_TIME - 10 && GD.m_WarRemainTime > 1 && !m_GameClose && CNetworkManager.GetInstance().IsConnected())
            {
                float timer = Time.time - m_UpdateTime;
                if (timer > 2)
                {
                    if (m_MsgStateObject != null && !m_MsgStateObject.active)
                    {
                        m_MsgStateObject.SetActive(true);
                    }

                    if (timer > 5)
                    {
                        // 핑을 확인하고
                        if (m_SendPingTime == 0)
                        {
                            m_SendPingTime = UnityEngine.Time.time;

                            NetMSGManager.MSG_TestPing(UnityEngine.Time.time);
                            NetMSGManager.MSGSEND_TIME = Time.time + 5f;

                            if (m_MsgStatePingObject != null)
                            {
                                m_MsgStatePingObject.SetActive(true);
                            }
                        }
                    }
                }
                else if (m_MsgStateObject != null && m_MsgStateObject.active)
                {
                    m_MsgStateObject.SetActive(false);

                    if (m_MsgStatePingObject != null)
                    {
                        m_MsgStatePingObject.SetActive(false);
                    }

                    m_SendPingTime = 0;
                }

                if (m_SendPingTime > 0)
                {
                    timer = Time.time - m_SendPingTime;
                    if (timer > 10f)
                    {
                        StartCoroutine(ReConnectCheckUser());
                        m_SendPingTime = -1;
                    }
                }
            }
        }

        // Consumes the reconnect flag set by OnNetworkDisconnected, once per drop.
        if (m_ReConnectGameServer)
        {
            if (!FN.InternetCheck)
            {
                StartCoroutine(InternetCheck());
            }
            else
            {
                if (m_ServerStateObject != null)
                    m_ServerStateObject.SetActive(true);
                CNetworkManager.OnConnectEvent += ReServerConnect;
                CNetworkManager.GetInstance().ConnectNetwork(GD.BS_SERVER, GD.BS_SERVER_PORT);
            }

            m_ReConnectGameServer = false;
        }
        #region 이동조작 유니티 레벨에서 처리하는게 문제가 있는 듯
        if (m_UnitMoveDirection != MyUnitMoveDir.eNone)
        {
            if (m_UnitMoveDirection == MyUnitMoveDir.eUP)
            {
                GameManager.Inst().MyUnitMove(0, 1);
            }
            else if (m_UnitMoveDirection == MyUnitMoveDir.eDOWN)
            {
                GameManager.Inst().MyUnitMove(0, -1);
            }
            else if (m_UnitMoveDirection == MyUnitMoveDir.eLEFT)
            {
                GameManager.Inst().MyUnitMove(-1, 0);
            }
            else if (m_UnitMoveDirection == MyUnitMoveDir.eRIGHT)
            {
                GameManager.Inst().MyUnitMove(1, 0);
            }
        }
        #endregion

        #region 공격버튼 컨트롤
        // The attack cooldown fill is the remaining fraction of GD.m_AttackCoolTimeMax, floored at
        // 0.
        if (GD.m_AttackCoolTime != 0)
        {
            float value = (GD.m_AttackCoolTime - Time.time) / GD.m_AttackCoolTimeMax;
            if (value < 0f)
                value = 0;

            m_AttackEventCool.fillAmount = value;
        }
        #endregion


        // Once elapsed time exceeds FN.RECALL_TIME, the player moves to the team's revive point,
        // the server is told, and the cooldown starts. The label shows elapsed seconds.
        if (m_RecallActionTime != 0)
        {
            float value = (Time.time - m_RecallActionTime) / FN.RECALL_TIME;
            if (value > 1f)
            {
                Vector3 pos = GD.RevivePos(GD.m_MyPlayer.m_Team);

                GD.MyPlayer.RecallMode(false);
                NetMSGManager.MSG_ActionCast(GD.m_MyMob, GameManager.ACTIONTYPE.eRecall, pos, 0, 0);
                GD.MyPlayer.OnRecall(pos);

                m_RecallBar.gameObject.SetActive(false);
                m_RecallActionTime = 0;
                m_RecallCoolTime = Time.time + FN.RECALL_COOL_TIME;
                m_RecallCoolSprite.gameObject.SetActive(true);
                m_RecallCoolLabel.gameObject.SetActive(true);
            }
            m_RecalLabel.text = string.Format("{0:F2}", (FN.RECALL_TIME * value));
            m_RecallBar.value = value;
        }

        // The cooldown fill and label count down. When the cooldown ends, the widgets hide and
        // m_RecallCoolTime returns to 0, which lets Recall start again.
        if (m_RecallCoolTime != 0)
        {
            float value = (m_RecallCoolTime - Time.time) / FN.RECALL_COOL_TIME;

            if (value < 0)
            {
                m_RecallCoolTime = 0;
                value = 0;
                m_RecallCoolSprite.gameObject.SetActive(false);
                m_RecallCoolLabel.gameObject.SetActive(false);
            }
            m_RecallCoolSprite.fillAmount = value;
            m_RecallCoolLabel.text = string.Format("{0:F2}", (FN.RECALL_COOL_TIME * value));
        }
        // Shows whole seconds left in the spot countdown; for example, 12500 ms shows "12". At
        // expiry it shows "00" and stops.
        if (m_TowerEndTime != 0)
        {
            long remain = m_TowerEndTime - FN.ServerTick;

            if (remain < 0)
            {
                m_TowerEndTime = 0;
                m_TowerTime.text = string.Format("{0:00}", 0);
            }
            else
            {
                remain = remain / 1000;

                m_TowerTime.text = string.Format("{0:00}", remain);
            }
        }

        // Imprint countdown of 8000 ms: after 3000 ms the bar reads 0.625 and the label reads 5.
        // On completion, code 8 is sent and the panel closes.
        if (GD.m_ImprintMode == 2)
        {
            float value = 0;
            value = (FN.ServerTick - m_ImprintTick) / 8000f;
            if (value >= 1.0f)
            {
                GD.m_ImprintMode = 0;
                m_Imprint.SetActive(false);

                NetMSGManager.MSG_Imprint(GD.m_MyMob, m_ImprintTower.m_Mob, 8);

                GD.MyPlayer.SetImprintMode(false, 0);
            }

            m_ImprintTime.text = string.Format("{0}", 8 - (FN.ServerTick - m_ImprintTick) / 1000);

            m_ImprintBar.value = 1 - value;
        }
        // The trailing bar catches up at 0.67 per second and reaches the live value after about
        // 1.5 seconds.
        if (m_HpSliderUpdateTime != 0)
        {
            float value = (Time.time - m_HpSliderUpdateTime) * 0.67f;
            if (value > 1f)
            {
                value = 1;
                m_HpSliderUpdateTime = 0;
            }
            m_HPOldSlider.value = Mathf.Lerp(m_HpSliderOldValue, m_HPSlider.value, value);
        }

        // The target HP bar follows GD.m_TargetUser and hides when there is no target.
        if (m_SelectTarget.active && GD.m_TargetUser == null)
        {
            m_SelectTarget.SetActive(false);
        }

        else if (GD.m_TargetUser != null)
        {
            if (!m_SelectTarget.active)
                m_SelectTarget.SetActive(true);

            float value = (float)GD.m_TargetUser.m_HP / (float)GD.m_TargetUser.m_MaxHP;

            m_SelectTargetHp.value = value;
        }

        #region 쿨타임 & MP & 소환 제한 처리
        // Only slots still cooling are recomputed. A fill that reaches 0 stays at 0 until
        // ShortcutUse sets it back to 1.
        for (int i = 0; i < m_ShortCutCoolSprite.Length; i++)
        {
            if (m_ShortCutCoolSprite[i] == null)
                continue;


            if (m_ShortCutCoolSprite[i].fillAmount != 0)
            {
                float value1 = (m_ShortCutCoolTime[i] - Time.time) / m_ShortCutCoolTimeValue[i];

                if (value1 < 0)
                {
                    value1 = 0;
                }

                m_ShortCutCoolSprite[i].fillAmount = value1;
            }
        }

        // All cards gray out at 5 owned mobs. Below that, each card grays out on its own when MP,
        // materials or its cooldown block it.
        int ownercnt = GameManager.Inst().OwnerMobCnt(GD.m_MyMob);

        if (ownercnt >= 5)
        {
            for (int i = 0; i < m_ShortCutMPCost.Length; i++)
            {
                if (m_ShortcutInfo[i] == null)
                    continue;

                m_ShortcutInfo[i].SetGray(true);
            }
        }
        else
        {
            for (int i = 0; i < m_ShortCutMPCost.Length; i++)
            {
                if (m_ShortcutInfo[i] == null)
                    continue;

                if (m_ShortCutMPCost[i] > m_CurrnetMP || m_ShortCutGoldCost[i] > m_Materials || m_ShortCutCoolSprite[i].fillAmount != 0)
                {                    
                    m_ShortcutInfo[i].SetGray(true);
                }
                else
                {                    
                    m_ShortcutInfo[i].SetGray(false);
                }
            }
        }
        #endregion


        #region 서버 접속 끊김 체크
        if (m_ServerConnect == false && m_ServerDisconnect.active == false)
        {
            m_ServerDisconnect.SetActive(true);
            if (m_PopupReConnect != null)
            {
                m_PopupReConnect.SetActive(false);
            }
        }

        #endregion

        // MP regenerates at m_ChargeMP per second, or 1.5 times that during GD.EVENING_EVENT, so 2
        // becomes 3 per second. The full-MP marker shows at max or for the whole event.
        if (m_CurrnetMP < m_MaxMP)
        {
            if (GD.EVENING_EVENT)
            {
                m_CurrnetMP += m_ChargeMP * Time.deltaTime * 1.5f;
            }
            else
            {
                m_CurrnetMP += m_ChargeMP * Time.deltaTime;
            }
            if (m_CurrnetMP > m_MaxMP)
                m_CurrnetMP = m_MaxMP;
            m_MPProgressBar.value = m_CurrnetMP / m_MaxMP;
            m_MPLabel.text = string.Format("{0}", Mathf.Floor(m_CurrnetMP));

            if (GD.EVENING_EVENT)
            {
                if (m_FullMPObject != null && !m_FullMPObject.active)
                {
                    m_FullMPObject.SetActive(true);
                }
            }
            else
            {
                if (m_FullMPObject != null && m_FullMPObject.active)
                {
                    m_FullMPObject.SetActive(false);
                }
            }
        }
        else if (m_FullMPObject != null && !m_FullMPObject.active)
        {
            m_FullMPObject.SetActive(true);
        }


        // The summon count label turns red at the 5-mob cap.
        if (m_SummonCountLabel != null)
        {
            if (ownercnt >= 5)
            {
                m_SummonCountLabel.text = string.Format("5/5");
                m_SummonCountLabel.color = Color.red;
            }
            else
            {
                m_SummonCountLabel.text = string.Format("{0}/5", ownercnt);
                m_SummonCountLabel.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Graphic options 0–2 are saved to "op_graphic", which DataLodingEvent reads back.
    /// </summary>
    void SettingLevel1()
    {
        GD.OPTION_GRAPHIC = 0;
        PlayerPrefs.SetInt("op_graphic", 0);
        FN.UpdateGraphicOption();
    }

    void SettingLevel2()
    {
        GD.OPTION_GRAPHIC = 1;
        PlayerPrefs.SetInt("op_graphic", 1);
        FN.UpdateGraphicOption();
    }

    void SettingLevel3()
    {
        GD.OPTION_GRAPHIC = 2;
        PlayerPrefs.SetInt("op_graphic", 2);
        FN.UpdateGraphicOption();
    }

    void OptionFog()
    {
        RenderSettings.fog = !RenderSettings.fog;
    }

    void OptionShader()
    {
        WorldGeneraterManager.Inst().gameObject.SetActive(!WorldGeneraterManager.Inst().gameObject.active);        
    }

    void OP_TowerAllKill()
    {
    }
    void OP_TimeOver()
    {
    }

    void OP_LevelUp()
    {
    }

    void OptionGrond()
    {
        GD.OPTION_TILE = !(GD.OPTION_TILE);
        WorldGeneraterManager.Inst().RebildTile();        
    }

    void OptionSound()
    {
        GD.OPTION_SOUND = !GD.OPTION_SOUND;
    }

    /// <summary>
    /// Closes the match. It hides the HUD, sets the result state, clears "bs" so no rejoin is
    /// tried, stops the clock at the current tick, and passes the spot owners to the panel. A
    /// timeout shows a banner for 1 second; otherwise the camera shows the last tower for 5
    /// seconds. It idles all units, detaches the handlers before shutdown, and shows the panel once
    /// WebResultEvent sets m_WarReport.
    /// </summary>
    IEnumerator WarEnd(bool timeout, Vector3 pos)
    {
        m_GameScene.SetActive(false);

        if (GD.m_RoomState != ROOM_STATE.ROOM_STATE_RESULT)
        {
            GD.m_RoomState = ROOM_STATE.ROOM_STATE_RESULT;
        }

        PlayerPrefs.SetString("bs", string.Empty);

        PlayerPrefs.SetInt("wt", 0);

        GD.m_WarTime = FN.ServerTick;

        m_WarResult.SetMode(timeout, m_Versus);
        yield return 0;

        if (timeout)
        {
            m_TimeOut.SetActive(true);
            yield return new WaitForSeconds(1.0f);
        }

        if (!timeout)
        {
            if (GameManager.Inst().m_CamMode == 0)
                GameManager.Inst().CamModeChange();

            GameManager.Inst().LasetTowerView(pos);
            yield return new WaitForSeconds(5f);
        }


        #region 승패 처리
		GameManager.Inst().AllSetIdle();
        #endregion
        CNetworkManager.OnConnectEvent -= ServerConnect;
        CNetworkManager.PacketProc -= GameManager.Inst().PacketProc;
        CNetworkManager.OnDisconnected -= OnNetworkDisconnected;
        CNetworkManager.GetInstance().OnShutdown();

        float checkTime = 0;
        while (!m_WarReport)
        {
            checkTime += Time.deltaTime;

            yield return 0;
        }

        {
            m_WarResult.gameObject.SetActive(true);
			yield break;
        }
    }

    /// <summary>
    /// Recomputes GD.m_WarRemainTime as whole seconds until GD.m_WarTime, floored at 0. Values
    /// above FN.WAR_TIME mean the pre-start phase.
    /// </summary>
    public void Timer1Sec()
    {        
        int remain = (int)((GD.m_WarTime - FN.ServerTick) / 1000);        
        if (remain < 0)
            remain = 0;

        GD.m_WarRemainTime = remain;

        // Counts down from 5 to 1 as remaining time passes FN.WAR_TIME + 5 through FN.WAR_TIME +
        // 1, keeping the start panel and user list visible.
        if (remain == FN.WAR_TIME + 5)
        {
            if (m_GameStartObject != null)
                m_GameStartObject.SetActive(true);
            m_GameStartMessage.text = string.Format(Localization.Get("MsgGameStartTime"), 5);

            if (!m_UserOping.active)
            {
                m_UserOping.SetActive(true);
            }
        }
        else if (remain == FN.WAR_TIME + 4)
        {
            m_GameStartMessage.text = string.Format(Localization.Get("MsgGameStartTime"), 4);

            if (m_GameStartObject != null)
                m_GameStartObject.SetActive(true);
            if (!m_UserOping.active)
            {
                m_UserOping.SetActive(true);
            }
        }
        else if (remain == FN.WAR_TIME + 3)
        {
            m_GameStartMessage.text = string.Format(Localization.Get("MsgGameStartTime"), 3);
            if (m_GameStartObject != null)
                m_GameStartObject.SetActive(true);
            if (!m_UserOping.active)
            {
                m_UserOping.SetActive(true);
            }
        }
        else if (remain == FN.WAR_TIME + 2)
        {
            m_GameStartMessage.text = string.Format(Localization.Get("MsgGameStartTime"), 2);
            if (m_GameStartObject != null)
                m_GameStartObject.SetActive(true);
            if (!m_UserOping.active)
            {
                m_UserOping.SetActive(true);
            }
        }
        else if (remain == FN.WAR_TIME + 1)
        {
            m_GameStartMessage.text = string.Format(Localization.Get("MsgGameStartTime"), 1);
            if (m_GameStartObject != null)
                m_GameStartObject.SetActive(true);
            if (!m_UserOping.active)
            {
                m_UserOping.SetActive(true);
            }
        }
        else if (remain > FN.WAR_TIME + 5)
        {
            m_GameStartMessage.text = Localization.Get("MsgGameStart");
            if (m_GameStartObject != null && !m_GameStartObject.active)
            {
                m_GameStartObject.SetActive(true);
            }
        }
        else if (remain != 0)
        {

            // After the start, hides the start panel once unless reward status is using it, and
            // returns to view mode 0 if the saved option is 1.
            if (!m_WarReportBS)
            {
                if (m_GameStartObject != null && m_GameStartObject.active)
                {
                    m_GameStartMessage.text = string.Empty;
                    m_GameStartObject.SetActive(false);
                    m_UserOping.SetActive(false);
                    if (PlayerPrefs.GetInt("op_viewmode") == 1)
                    {
                        GameManager.Inst().SetViewModeChange(0);
                    }
                }
            }
        }


        // The display is clamped to FN.WAR_TIME and formatted as mm:ss; for example, 125 shows
        // "02:05".
        if (remain > FN.WAR_TIME)
            remain = FN.WAR_TIME;

        int min = remain / 60;
        remain = remain % 60;
        m_GamePlayTimeLabel.text = string.Format("{0:00}:{1:00}", min, remain);

        // Item drops begin only once remaining time falls to ItemStartTime or to 1 second.
        if (GD.m_WarRemainTime > GD.m_ZoneData.ItemStartTime && GD.m_WarRemainTime > 1)
            return;

        if (m_HpUnitCreateTime < FN.ServerTick)
        {
            // Only the client whose mob equals GD.m_ReportMob requests drops. The count is drawn
            // from tier 3, 2 or 1 depending on remaining time, with the max included. Each drop
            // lands at a random drop point offset by -5 to 5 on x and z. The next wave waits
            // ItemCoolTime on every client.
            if (GD.m_ReportMob == GD.m_MyMob)
            {
                List<Vector3> dropList = DataManager.Inst().GetDropPoint(GD.m_ZoneData.Map);


                if (dropList != null)
                {
                    int cnt = 0;
                    if (GD.m_WarRemainTime < GD.m_ZoneData.ItemMin3)
                    {
                        cnt = UnityEngine.Random.RandomRange(GD.m_ZoneData.ItemMin3,
                            GD.m_ZoneData.ItemMax3 + 1);
                    }
                    else if (GD.m_WarRemainTime < GD.m_ZoneData.ItemMin2)
                    {
                        cnt = UnityEngine.Random.RandomRange(GD.m_ZoneData.ItemMin2,
                            GD.m_ZoneData.ItemMax2 + 1);
                    }
                    else
                    {
                        cnt = UnityEngine.Random.RandomRange(GD.m_ZoneData.ItemMin1,
                            GD.m_ZoneData.ItemMax1 + 1);
                    }


                    for (int i = 0; i < cnt; i++)
                    {
                        Vector3 _point = dropList[UnityEngine.Random.RandomRange(0, dropList.Count)];
                        _point += new Vector3(UnityEngine.Random.RandomRange(-5, 6), 0, UnityEngine.Random.RandomRange(-5, 6));

                        NetMSGManager.MSG_ReqSummonMob(0, 20020, 1, _point);
                    }
                }
            }

            m_HpUnitCreateTime = FN.ServerTick + GD.m_ZoneData.ItemCoolTime;
        }
    }


    public void CloseOption()
    {
        m_PlayInfo.SetActive(false);
    }

    void OptionShowBtn()
    {
        if (m_PlayInfo.active)
        {
            m_PlayInfo.SetActive(false);
        }
        else
        {
            m_PlayInfo.SetActive(true);
        }
    }

    public void AddKillMessage(ushort killer, ushort dead)
    {
        m_ChattMessage.KillMessage(killer, dead);
    }

    void CamModeChange()
    {
        GameManager.Inst().CamModeChange();
    }

    public void ShowMainUI(bool show)
    {
        m_GameScene.SetActive(show);
    }

    /// <summary>
    /// Saves vsync and frame rate once, then applies forcedFrameRate with vsync off. Disabling
    /// restores the saved values and marks the cache empty.
    /// </summary>
    private void RefreshForcedFrameRate(bool disabling)
    {
        if (forceFrameRate && !disabling)
        {
            if (cachedVSync == -1)
            {
                cachedVSync = QualitySettings.vSyncCount;
                cachedFrameRate = Application.targetFrameRate;
                QualitySettings.vSyncCount = 0;
            }

            Application.targetFrameRate = forcedFrameRate;
        }
        else if (cachedVSync != -1)
        {
            QualitySettings.vSyncCount = cachedVSync;
            Application.targetFrameRate = cachedFrameRate;
            cachedVSync = -1;
        }
    }

    /// <summary>
    /// On pause, if at most one session is below FN.MAX_USER, "bs" is cleared so no rejoin is
    /// tried. Battle level, exp, materials and MP are saved for the rejoin path in
    /// GameServerLoginEvent.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            int usercount = 0;
            for (int i = 0; i < GD.m_UserSession.Length; i++)
            {
                if (GD.m_UserSession[i] < FN.MAX_USER)
                    usercount++;
            }
            if (usercount <= 1)
            {
                PlayerPrefs.SetString("bs", string.Empty);
            }
        }
        if (GD.MyPlayer != null)
        {
            PlayerPrefs.SetInt("ublv", GD.MyPlayer.m_BattleLevel);
            PlayerPrefs.SetInt("ubex", GD.MyPlayer.m_BattleExp);
            PlayerPrefs.SetInt("umat", m_Materials);
            PlayerPrefs.SetFloat("ump", m_CurrnetMP);
        }
        // Written to disk when going to the background, as the app may be killed there.
        if (pauseStatus)
            PlayerPrefs.Save();
    }
}

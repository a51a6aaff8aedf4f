/*
 * Runs the matchmaking screen. It shows the player's server group and the zone list, colours the
 * entry cost against the player's coins, and on a start press connects to the game server, logs in
 * and asks for a room match. The ConnectGSEvent coroutine moves m_EventStep forward and polls it,
 * while the network callbacks ServerConnect, PacketProc and OnNetworkDisconnected write the same
 * field as replies arrive. After a room is assigned, Update compares elapsed time with thresholds
 * picked by room size and then asks the server to start. A room-state packet with state 2 closes
 * the socket and loads the play scene. Each OnShutdown call here comes right after the three
 * CNetworkManager handlers are removed, and m_JoinServer blocks a second join while one is
 * running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;

using System;
using System.Net.Sockets;

public class SceneMatching : MonoBehaviour
{
    /// <summary>
    /// Steps of the game-server session. ConnectGSEvent waits using &lt; comparisons, so the
    /// declared order matters: eServerFull comes after eLoginData, which lets the login wait also
    /// end when the disconnect handler sets it.
    /// </summary>
    public enum GSEventStep
    {
        eNone =0,
        eStart,
        eConnect, 
        eLogin,
        eLoginData,
        eReqRoomMath,
        eMachRoomData,
        eGameReady,
        eServerFull,
    };

    /// <summary>
    /// Display names indexed by server group. BuildMyServer indexes this with nServerGroup, and
    /// Start copies one name per change-list label, so it needs at least that many entries.
    /// </summary>
    public string[] m_ServerName;

    //--서버 구분. 
    public GameObject m_MyServer;
    public UILabel m_MyServerLabel;

    /// <summary>
    /// The panel and its two arrays share one index per server group; ShowChagneServerList hides
    /// the entry at the player's own group.
    /// </summary>
    public GameObject m_ChagneServerList;
    public UILabel[] m_ChagneServerListLabel;
    public Transform[] m_ChagneServerListTrans;

    public GameObject m_GameStartLoding;
    public GameObject m_PopupCloseUser;
    public UILocalize connectStateMessage;
    public UILabel debugMessage;
    public GameObject battleRoom;

    private Coroutine m_MatchingFalseEvent = null;
    /// <summary>
    /// Handle of the running ConnectGSEvent, kept so that MatchingCancel and a failed connect can
    /// stop it.
    /// </summary>
    private Coroutine m_GSServerConEvent = null;

    /// <summary>
    /// Shared between ConnectGSEvent, which writes eStart, eLogin and eReqRoomMath and then polls,
    /// and the network callbacks, which write eConnect, eLoginData, eMachRoomData or eServerFull,
    /// or reset it to eNone.
    /// </summary>
    private GSEventStep m_EventStep = GSEventStep.eNone;

    /// <summary>
    /// Set by OnJoinMatchingRoom once a room is assigned and cleared at the start of each connect
    /// attempt. While connected, the start handlers send a room-state request only when it is true.
    /// </summary>
    private bool RoomReady;

    public GameObject m_GoLoby;

    public GameObject m_MatchingCancel;

    public Transform m_MacahingMapRoot;
    public GameObject m_MacahingMapItem;

    public UILabel[] m_JoinCost;
    public GameObject m_FreeCoin;

    public UIButton m_ButtonMode1;

    public GameObject m_VerstionPopup;
    public UILabel m_VerstionLabel;

    public GameObject m_PopUpServerFull;

    /// <summary>
    /// Five elapsed-time limits in seconds: four for the room-size tiers in Update and a last one
    /// that applies to any room size. ConnectGSEvent fills them, five seconds longer each in bot
    /// mode.
    /// </summary>
    private float[] m_fMatchTime = new float[5];
    /// <summary>
    /// Time.time when the first match request went out. Zero means no match timer is running, so
    /// the cancel and room-state paths turn the timer off by writing 0.
    /// </summary>
    private float m_MachingTime = 0;
    /// <summary>
    /// Time.time of the last keep-alive. Update sends MSG_TestPing after more than ten seconds, and
    /// only while the match timer runs.
    /// </summary>
    private float m_SendPingMsg = 0;

    /// <summary>
    /// Blocks OnJoinGSServer while a join is in progress. A failed connect and each teardown
    /// coroutine clear it.
    /// </summary>
    private bool m_JoinServer = false;
    private Coroutine m_UpdateChangeRoomStateEvent = null;
    private bool m_SendRoomState = false;

    private Coroutine m_SetRoomStateEvent = null;

    /// <summary>
    /// Number of occupied user-session slots in the current room. Update uses it to choose a time
    /// tier, and an update-room-state packet resets it to zero.
    /// </summary>
    private int m_RoomCount = 0;

    /// <summary>
    /// Once CloseUser sets this, PacketProc drops every later packet.
    /// </summary>
    private bool m_CloseGame = false;

    /// <summary>
    /// Set when the room reaches state 2. It ends SetRoomState_Game's wait and makes repeated
    /// state-2 packets return early, so MoveGameScene starts once.
    /// </summary>
    private bool m_ConnectGameServer = false;



    /// <summary>
    /// Hides the status, debug and room panels; in Unity's order this runs before OnEnable and
    /// Start.
    /// </summary>
    void Awake()
    {
        this.InitScene();
    }

    //-------------------------------
    public void CloseServerFull()
    {
        m_PopUpServerFull.SetActive(false);
    }

    /// <summary>
    /// Shows the popup and then runs the full cancel path: it stops ConnectGSEvent, disconnects and
    /// calls the lobby's battle cancel.
    /// </summary>
    public void ShowServerFull()
    {
        m_PopUpServerFull.SetActive(true);
        MatchingCancel();
    }

    /// <summary>
    /// Hides the player's own group and stacks the others downward, 50 units apart. With three
    /// entries and group 1, entry 0 sits at y 0, entry 2 at y -50, and entry 1 is hidden.
    /// </summary>
    public void ShowChagneServerList()
    {
        float yPos = 0;
        
        for (int i = 0; i < (int)m_ChagneServerListTrans.Length; i++)
        {
            if (i == GD.AccountData.nServerGroup)
            {
                m_ChagneServerListTrans[i].gameObject.SetActive(false);
            }
            else
            {
                m_ChagneServerListTrans[i].gameObject.SetActive(true);

                m_ChagneServerListTrans[i].localPosition = new Vector3(0, yPos, 0);
                yPos -= 50;                
            }
        }

        m_ChagneServerList.SetActive(true);
    }

    public void CloseChagneServerList()
    {
        m_ChagneServerList.SetActive(false);
    }

    /// <summary>
    /// Sets the label and derives GD.GS_SERVER, the address ConnectGSServer connects to, from the
    /// player's server group.
    /// </summary>
    public void BuildMyServer()
    {
        if (this.m_ServerName == null)
        {
            return;
        }

        //--마을 서버 정보.. 내 서버다..		
        if (this.m_MyServerLabel != null)
        {
            // nServerGroup must be a valid index into m_ServerName.
            this.m_MyServerLabel.text = this.m_ServerName[GD.AccountData.nServerGroup];
        }

        // Server-list key for the group: group 0 reads key 100 and group 2 reads key 300.
        int channel = (GD.AccountData.nServerGroup + 1) * 100;
        GD.GS_SERVER = DataManager.Inst().GetServerList(channel).serverip;
    }

    /// <summary>
    /// Each select handler passes its fixed group index to the lobby's server request and then
    /// closes the list.
    /// </summary>
    public void SelectServer1()
    {
        LobbyManager.Inst().Web_ReqSetServer(0);
        CloseChagneServerList();
    }

    public void SelectServer2()
    {
        LobbyManager.Inst().Web_ReqSetServer(1);
        CloseChagneServerList();
    }

    public void SelectServer3()
    {
        LobbyManager.Inst().Web_ReqSetServer(2);
        CloseChagneServerList();
    }



    void Start()
    {        
        // Fills the version label from GD.STORE_VERSION; the same value is sent with the login
        // message.
        this.m_VerstionLabel.text = string.Format("Vestion{0}", GD.STORE_VERSION);

        if (this.m_MacahingMapRoot != null && this.m_MacahingMapItem != null)
        {            
            GameObject itemObj;
            UIMachingMap machingMap;
            
            // One map item per zone, placed 440 units apart on x. A Dictionary does not promise
            // key order, so the items follow ZoneData's enumeration order.
            Dictionary<int, STRUCT_ZONEDATA> zoneData = DataManager.Inst().ZoneData;
            float posx = 0;

            foreach (var zone in zoneData)

            {
                itemObj = FN.CreateGameObject(this.m_MacahingMapRoot, this.m_MacahingMapItem, Vector3.zero, Vector3.zero, false);
                itemObj.SetActive(true);                                
                machingMap = itemObj.GetComponent<UIMachingMap>();
                itemObj.transform.localPosition = new Vector3(posx, 0, 0);
                posx += 440;

                // Each item gets its zone key and data; UIMachingMap decides what it shows.
                machingMap.InitData(zone.Key, zone.Value);
            }            
        }


        // Indexes m_ServerName by label index, so there must be no more labels than names.
        for (int i = 0; i < m_ChagneServerListLabel.Length; i++)
        {
            m_ChagneServerListLabel[i].text = m_ServerName[i];
        }
    }

    private void CloseFreeCoin()
    {
        m_FreeCoin.SetActive(false);
    }

    /// <summary>
    /// Shared by Awake and OnCloseScene to return the screen to its hidden state.
    /// </summary>
    private void InitScene()
    {
        this.connectStateMessage.gameObject.SetActive(false);
        this.debugMessage.gameObject.SetActive(false);
        this.battleRoom.SetActive(false);
    }

    /// <summary>
    /// Shows the room panel and turns off the match timer and ping loop by zeroing their start
    /// times.
    /// </summary>
    public void OnSelectRoom()
    {
        this.battleRoom.SetActive(true);
        m_MachingTime = 0;
        m_SendPingMsg = 0;
        this.debugMessage.text = string.Empty;
    }

    /// <summary>
    /// Starts a connect. The two PlayerPrefs entries are cleared before the guard, so a repeated
    /// press still clears them. The method then marks the join, starts ConnectGSEvent and shows the
    /// connect message.
    /// </summary>
    public void OnJoinGSServer()
    {
        PlayerPrefs.SetString("ri", string.Empty);
        PlayerPrefs.SetString("bs", string.Empty);

        Debug.Log("------------OnJoinGSServer");

        if (m_JoinServer)
        {
            return;
        }

        this.debugMessage.text = "서버 접속...";

        if (this.m_MatchingFalseEvent != null)
        {
            this.StopCoroutine(this.m_MatchingFalseEvent);
            this.m_MatchingFalseEvent = null;
        }

        this.m_JoinServer = true;

        this.m_GSServerConEvent = StartCoroutine(this.ConnectGSEvent());
        this.connectStateMessage.gameObject.SetActive(true);
        this.connectStateMessage.key = "BattleRoomConnect";
        // Changing the key alone does not change the label. Broadcasting OnLocalize makes the
        // localize component and its children reload text for the new key, and DontRequireReceiver
        // avoids an error when none listens.
        this.connectStateMessage.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
        this.debugMessage.gameObject.SetActive(true);
        this.debugMessage.text = string.Empty;
    }

    /// <summary>
    /// Runs the session in order. It connects and waits for eConnect, logs in with the store
    /// version and waits for login data or server full. It then sends up to four match requests and
    /// waits three seconds after each, widening the level range on the second and third. If no room
    /// data has come after the last wait, it cancels matching.
    /// </summary>
    IEnumerator ConnectGSEvent()
    {
        yield return 0;
        this.RoomReady = false;
        this.m_EventStep = GSEventStep.eStart;
        this.ConnectGSServer();

        // This wait has no timeout; on a failed connect ServerConnect stops this coroutine
        // instead.
        while (this.m_EventStep < GSEventStep.eConnect)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(0.5f);

        this.debugMessage.text = Localization.Get("r_matching_login");
        NetMSGManager.MSG_Login((ushort)GD.STORE_VERSION);
        this.m_EventStep = GSEventStep.eLogin;
        // Both eLoginData from PacketProc and eServerFull from OnNetworkDisconnected end this
        // wait, because both sort at or after eLoginData.
        while (this.m_EventStep < GSEventStep.eLoginData)
        {
            yield return 0;
        }

        if (this.m_EventStep == GSEventStep.eServerFull)
        {
            yield return new WaitForSeconds(0.1f);
            ShowServerFull();
            yield break;
        }

        this.debugMessage.text = Localization.Get("r_matching_loginok");


        yield return new WaitForSeconds(0.5f);

        this.debugMessage.text = Localization.Get("r_matching_getroom");
        this.m_EventStep = GSEventStep.eReqRoomMath;

        // Bot mode sends map type 1 and adds five seconds to each limit. If FN.MATCH_S_T_1 were
        // 20, the first tier would fire at 25 seconds.
        byte mapType = 0;
        if (GD.AccountData.nBotMode == 1)
        {
            mapType = 1;

            m_fMatchTime[0] = FN.MATCH_S_T_1 + 5;
            m_fMatchTime[1] = FN.MATCH_S_T_2 + 5;
            m_fMatchTime[2] = FN.MATCH_S_T_3 + 5;
            m_fMatchTime[3] = FN.MATCH_S_T_4 + 5;
            m_fMatchTime[4] = FN.MATCH_S_T_5 + 5;
        }
        else
        {
            m_fMatchTime[0] = FN.MATCH_S_T_1;
            m_fMatchTime[1] = FN.MATCH_S_T_2;
            m_fMatchTime[2] = FN.MATCH_S_T_3;
            m_fMatchTime[3] = FN.MATCH_S_T_4;
            m_fMatchTime[4] = FN.MATCH_S_T_5;
        }

        // All three levels start at the player's own level, so the first request asks for an
        // exact-level range.
        short AreneLevel = (short)GD.AccountData.nLevel;
        short AreneMinLevel = (short)GD.AccountData.nLevel;
        short AreneMaxLevel = (short)GD.AccountData.nLevel;

        // Room index 0 makes Update show the waiting message until PacketProc stores a real room
        // index.
        GD.m_RoomIdx = 0;

        // Non-zero timestamps start Update's match timer and ping loop from this moment.
        m_MachingTime = Time.time;
        m_SendPingMsg = Time.time;

        m_RoomCount = 0;

        // First request with third argument 0; the retries send 1 and then 2 along with the wider
        // range.
        NetMSGManager.MSG_ReqRoomMatch(0, 0, 0, mapType, GD.m_MapID, GD.m_MatchMapID, AreneLevel, AreneMinLevel, AreneMaxLevel);

        // Waits up to three seconds of summed frame time for PacketProc to set eMachRoomData.
        float waitTime = 0;
        while (waitTime < 3)
        {
            waitTime += Time.deltaTime;
            
            if (this.m_EventStep == GSEventStep.eMachRoomData)
            {
                break;
            }

            yield return 0;
        }

        // Widens the range by one on each side, floors the minimum at 0, and clamps to
        // GD.MatchingMinLevel and MatchingMaxLevel when those are non-zero. At level 10 this gives
        // 9 to 11, and 8 to 12 on the next retry.
        if (this.m_EventStep < GSEventStep.eMachRoomData)
        {
            //--2
            AreneMinLevel -= 1;
            AreneMaxLevel += 1;

            if (AreneMinLevel < 0)
            {
                AreneMinLevel = 0;
            }

            if (GD.MatchingMinLevel != 0)
            {
                if (AreneMinLevel < GD.MatchingMinLevel)
                {
                    AreneMinLevel = (short)GD.MatchingMinLevel;
                }
            }

            if (GD.MatchingMaxLevel != 0)
            {
                if (AreneMaxLevel > GD.MatchingMaxLevel)
                {
                    AreneMaxLevel = (short)GD.MatchingMaxLevel;
                }
            }

            NetMSGManager.MSG_ReqRoomMatch(0, 0, 1, mapType, GD.m_MapID, GD.m_MatchMapID, AreneLevel, AreneMinLevel, AreneMaxLevel);

            waitTime = 0;
            while (waitTime < 3)
            {
                waitTime += Time.deltaTime;
                
                if (this.m_EventStep == GSEventStep.eMachRoomData)
                {
                    break;
                }
                yield return 0;
            }
        }
        // Runs only if the second wait also failed. A player at level 0 stays at minimum 0 while
        // the maximum grows to 2.
        if (this.m_EventStep < GSEventStep.eMachRoomData)
        {
            //--3
            AreneMinLevel -= 1;
            AreneMaxLevel += 1;

            if (AreneMinLevel < 0)
            {
                AreneMinLevel = 0;
            }

            if (GD.MatchingMinLevel != 0)
            {
                if (AreneMinLevel < GD.MatchingMinLevel)
                {
                    AreneMinLevel = (short)GD.MatchingMinLevel;
                }
            }

            if (GD.MatchingMaxLevel != 0)
            {
                if (AreneMaxLevel > GD.MatchingMaxLevel)
                {
                    AreneMaxLevel = (short)GD.MatchingMaxLevel;
                }
            }

            NetMSGManager.MSG_ReqRoomMatch(0, 0, 2, mapType, GD.m_MapID, GD.m_MatchMapID, AreneLevel, AreneMinLevel, AreneMaxLevel);

            waitTime = 0;
            while (waitTime < 3)
            {
                waitTime += Time.deltaTime;

                if (this.m_EventStep == GSEventStep.eMachRoomData)
                {
                    break;
                }
                yield return 0;
            }

            //------------------------------------
            if (this.m_EventStep < GSEventStep.eMachRoomData)
            {
                NetMSGManager.MSG_ReqRoomMatch(0, 0, 2, mapType, GD.m_MapID, GD.m_MatchMapID, AreneLevel, AreneMinLevel, AreneMaxLevel);
                waitTime = 0;

                while (waitTime < 3)
                {
                    waitTime += Time.deltaTime;

                    if (this.m_EventStep == GSEventStep.eMachRoomData)
                    {
                        break;
                    }

                    yield return 0;
                }

                //------------------------------------

                if (this.m_EventStep < GSEventStep.eMachRoomData)
                {
                    // MatchingCancel stops this coroutine through m_GSServerConEvent, and the
                    // yield break ends it here as well.
                    MatchingCancel();
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Subscribes the three handlers before connecting so the connect result and early packets
    /// reach this screen. The teardown paths remove them with -=, which works because delegates
    /// made from the same instance method compare equal.
    /// </summary>
    private void ConnectGSServer()
    {
        CNetworkManager.OnConnectEvent += new Action<bool>(this.ServerConnect);
        CNetworkManager.PacketProc += new Action<byte[], bool>(this.PacketProc);
        CNetworkManager.OnDisconnected += new Action<int>(this.OnNetworkDisconnected);
        CNetworkManager.GetInstance().ConnectNetwork(GD.GS_SERVER, GD.GS_SERVER_PORT);

        this.m_RoomCount = 0;
        this.m_GoLoby.SetActive(false);
    }

    /// <summary>
    /// Success only advances the step for ConnectGSEvent's wait. Failure stops that coroutine,
    /// unsubscribes, re-enables the mode-1 button, shows the failure text and the lobby button, and
    /// clears m_JoinServer so a retry is allowed.
    /// </summary>
    void ServerConnect(bool _connect)
    {
        if (_connect)
        {
            this.m_EventStep = GSEventStep.eConnect;
        }
        else
        {
            this.StopCoroutine(this.m_GSServerConEvent);
            this.m_EventStep = GSEventStep.eNone;

            CNetworkManager.OnConnectEvent -= new Action<bool>(this.ServerConnect);
            CNetworkManager.PacketProc -= new Action<byte[], bool>(this.PacketProc);
            CNetworkManager.OnDisconnected -= new Action<int>(this.OnNetworkDisconnected);

            this.debugMessage.text = Localization.Get("r_matching_connecterror");

            if (this.m_ButtonMode1 != null)
            {
                this.m_ButtonMode1.isEnabled = true;
            }

            this.connectStateMessage.gameObject.SetActive(true);
            this.connectStateMessage.key = "BattleRoomConnectFail";
            this.connectStateMessage.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
            this.battleRoom.SetActive(false);
            this.m_GoLoby.SetActive(true);
            this.m_JoinServer = false;
        }
    }

    /// <summary>
    /// Stops the timers and ConnectGSEvent at once. The disconnect is left to MatchingCancelEvent,
    /// because waiting for the socket to close takes several frames.
    /// </summary>
    public void MatchingCancel()
    {
        this.m_MatchingCancel.SetActive(false);
        this.m_MachingTime = 0;
        this.m_SendPingMsg = 0;
        if (this.m_GSServerConEvent != null)
        {
            this.StopCoroutine(this.m_GSServerConEvent);
            this.m_GSServerConEvent = null;
        }
        this.StartCoroutine(this.MatchingCancelEvent());
    }

    /// <summary>
    /// Removes the handlers before OnShutdown so no packet or disconnect callbacks reach this
    /// screen during teardown, then polls IsConnected once per frame.
    /// </summary>
    IEnumerator MatchingCancelEvent()
    {
        if (this.m_ButtonMode1 != null)
        {
            this.m_ButtonMode1.isEnabled = true;
        }
        
        CNetworkManager.OnConnectEvent -= new Action<bool>(this.ServerConnect);
        CNetworkManager.PacketProc -= new Action<byte[], bool>(this.PacketProc);
        CNetworkManager.OnDisconnected -= new Action<int>(this.OnNetworkDisconnected);

        CNetworkManager.GetInstance().OnShutdown();

        while (CNetworkManager.GetInstance().IsConnected() == true)
        {
            yield return 0;
        }

        this.m_GoLoby.SetActive(true);

        this.m_JoinServer = false;

        // A short pause before the lobby's battle cancel; m_JoinServer is cleared both before and
        // after it.
        yield return new WaitForSeconds(0.1f);

        LobbyManager.Inst().OnBattleCancel();
        this.m_JoinServer = false;
    }



    /// <summary>
    /// Started when the server reports a room change. It shows a message, waits one second, then
    /// disconnects like a cancel, but leaves m_GoLoby hidden before calling the lobby's battle
    /// cancel.
    /// </summary>
    private IEnumerator UpdateChangeRoomState()
    {
        this.debugMessage.text = "오류 발생..";

        yield return new WaitForSeconds(1.0f);

        CNetworkManager.OnConnectEvent -= new Action<bool>(this.ServerConnect);
        CNetworkManager.PacketProc -= new Action<byte[], bool>(this.PacketProc);
        CNetworkManager.OnDisconnected -= new Action<int>(this.OnNetworkDisconnected);

        CNetworkManager.GetInstance().OnShutdown();

        this.m_JoinServer = false;
        while (CNetworkManager.GetInstance().IsConnected() == true)
        {
            yield return 0;
        }

        if (this.m_ButtonMode1 != null)
        {
            this.m_ButtonMode1.isEnabled = true;
        }

        this.m_GoLoby.SetActive(false);
        this.m_JoinServer = false;
        LobbyManager.Inst().OnBattleCancel();
    }


    /// <summary>
    /// Asks for room state 2 and waits up to ten seconds for PacketProc to set m_ConnectGameServer.
    /// On timeout it runs the same teardown as UpdateChangeRoomState and leaves the loop.
    /// </summary>
    IEnumerator SetRoomState_Game()
    {
        yield return 0;

        this.m_SendRoomState = true;
        this.debugMessage.text = string.Empty;        

        NetMSGManager.MSG_ReqRoomState(2);
        float msgSendTime = 0;
        while (this.m_ConnectGameServer == false)
        {
            msgSendTime += Time.deltaTime;

            // msgSendTime sums Time.deltaTime, so the ten-second limit is counted in scaled game
            // time.
            if (msgSendTime > 10)
            {
                CNetworkManager.OnConnectEvent -= new Action<bool>(this.ServerConnect);
                CNetworkManager.PacketProc -= new Action<byte[], bool>(this.PacketProc);
                CNetworkManager.OnDisconnected -= new Action<int>(this.OnNetworkDisconnected);

                CNetworkManager.GetInstance().OnShutdown();

                this.m_JoinServer = false;
                while (CNetworkManager.GetInstance().IsConnected() == true)
                {
                    yield return 0;
                }

                if (this.m_ButtonMode1 != null)
                {
                    this.m_ButtonMode1.isEnabled = true;
                }

                this.m_GoLoby.SetActive(false);
                this.m_JoinServer = false;
                LobbyManager.Inst().OnBattleCancel();
                break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Called from Update once a time tier passes. Without an assigned room it cancels instead.
    /// Restarting SetRoomState_Game replaces any earlier wait so only one timeout runs.
    /// </summary>
    private void StartGame()
    {
        if (this.m_EventStep < GSEventStep.eMachRoomData)
        {
            MatchingCancel();
            return;
        }

        if (this.m_SetRoomStateEvent != null)
        {
            this.StopCoroutine(this.m_SetRoomStateEvent);
            this.m_SetRoomStateEvent = null;
        }

        this.m_SetRoomStateEvent = StartCoroutine(this.SetRoomState_Game());

        // The cancel button is hidden once the start request is out.
        if (this.m_MatchingCancel != null)
        {
            this.m_MatchingCancel.SetActive(false);
        }
    }

    //--
    void Update()
    {
        // While the timer runs, tiers are checked in order, and the first one whose room-size cap
        // covers m_RoomCount and whose limit has passed fires. If MATCH_S_U_1 were 4 and
        // m_fMatchTime[0] 30, a room of 3 would start at 30 seconds. The last tier applies to any
        // room size.
        if (this.m_MachingTime != 0)
        {
            float currTime = Time.time - m_MachingTime;
            if (this.m_RoomCount <= FN.MATCH_S_U_1 && currTime >= this.m_fMatchTime[0])
            {
                StartGame();
                // Zeroing the start time stops the timer, so StartGame runs once per match; every
                // branch does this.
                this.m_MachingTime = 0;
            }
            else if (this.m_RoomCount <= FN.MATCH_S_U_2 && currTime >= this.m_fMatchTime[1])
            {
                StartGame();
                this.m_MachingTime = 0;
            }
            else if (this.m_RoomCount <= FN.MATCH_S_U_3 && currTime >= this.m_fMatchTime[2])
            {
                StartGame();
                this.m_MachingTime = 0;
            }
            else if (this.m_RoomCount <= FN.MATCH_S_U_4 && currTime >= this.m_fMatchTime[3])
            {
                StartGame();
                this.m_MachingTime = 0;
            }
            else if (currTime >= this.m_fMatchTime[4])
            {
                StartGame();
                this.m_MachingTime = 0;
            }

            // The keep-alive runs only inside the timer block, so it stops together with the match
            // timer.
            if (this.m_SendPingMsg != 0)
            {
                float currTime2 = Time.time - m_SendPingMsg;
                if (currTime2 > 10)
                {
                    NetMSGManager.MSG_TestPing(0);
                    this.m_SendPingMsg = Time.time;
                }
            }

            // Before a room is assigned the message shows only elapsed seconds; after that it also
            // shows the room index.
            if (GD.m_RoomIdx == 0)
            {
                this.debugMessage.text = string.Format(Localization.Get("r_matchroom_message"), (int)currTime);
            }
            else
            {
                this.debugMessage.text = string.Format(Localization.Get("r_matching_message"), (int)currTime, GD.m_RoomIdx, 1);
            }
        }

        //--------------------------
		STRUCT_USERGRADE userGradeData = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);
		// Recoloured every frame: red when the admission cost for the player's level is more than
		// their coins, white otherwise. The colour follows coin changes without reopening the
		// screen.
		if ( userGradeData.Admission > GD.AccountData.nCoin )	
		{
            for (int i = 0; i < m_JoinCost.Length; i++)
            {
                m_JoinCost[i].color = Color.red;
            }
		}
		else
		{
            for (int i = 0; i < m_JoinCost.Length; i++)
            {
                m_JoinCost[i].color = Color.white;
            }
		}
    }

    /// <summary>
    /// Reads a fixed header from each packet: structure size at bytes 0 to 1, message type at 4 to
    /// 5, and server tick at 8 to 11. It then dispatches on the type, and each branch converts the
    /// bytes with that size and returns if conversion fails.
    /// </summary>
    private void PacketProc(byte[] data, bool netMsg = false)
    {
        if (this.m_CloseGame)
        {
            return;
        }

        short nStructSize = BitConverter.ToInt16(data, 0);
        short nReserved = BitConverter.ToInt16(data, 2);
        MESSAGETYPE nType = (MESSAGETYPE)BitConverter.ToInt16(data, 4);
        short nParam = BitConverter.ToInt16(data, 6);
        uint m_dwTick = BitConverter.ToUInt32(data, 8);


        // A drift of more than 500 between the local server tick and the packet's tick re-bases
        // the offset. A packet tick of 10000 with CurrentTick 9000 gives ServerDefTick 1000.
        float deff = (FN.ServerTick - m_dwTick);
        if (deff > 500 || deff < -500)
        {
            FN.ServerDefTick = (int)(m_dwTick - FN.CurrentTick);
        }


        // An error with Param 1 opens the version popup and disconnects; other params are ignored.
        // This is a separate if, ahead of the else-if chain below.
        if (nType == MESSAGETYPE._MSG_Error)
        {
            MSG_STD _data = new MSG_STD();

            if (PacketToStruct<MSG_STD>.ToStruct(data, nStructSize, ref _data) == false)
            {
                return;
            }

            if (_data.Param == 1)
            {
                this.m_VerstionPopup.SetActive(true);

                CNetworkManager.OnConnectEvent -= new Action<bool>(this.ServerConnect);
                CNetworkManager.PacketProc -= new Action<byte[], bool>(this.PacketProc);
                CNetworkManager.OnDisconnected -= new Action<int>(this.OnNetworkDisconnected);
                CNetworkManager.GetInstance().OnShutdown();
            }
        }

        // Storing the session and setting eLoginData releases ConnectGSEvent's login wait; the
        // cancel button becomes available from here.
        if (nType == MESSAGETYPE._MSG_LoginData)
        {
            MSG_LoginData _data = new MSG_LoginData();

            if (PacketToStruct<MSG_LoginData>.ToStruct(data, nStructSize, ref _data) == false)
            {
                return;
            }

            GD.m_MyMob = _data.Session;

            this.m_EventStep = GSEventStep.eLoginData;

            if (this.m_MatchingCancel != null)
            {
                this.m_MatchingCancel.SetActive(true);
            }
        }
        else if (nType == MESSAGETYPE._MSG_MatchRoomData)
        {
            // Records the room, map and channel, then sets the battle-server address. Group 1 with
            // channel 2 reads key (1+1)*100 + (2+1) = 203.
            MSG_MatchRoomData _data = new MSG_MatchRoomData();

            if (PacketToStruct<MSG_MatchRoomData>.ToStruct(data, nStructSize, ref _data) == false)
            {
                return;
            }

            GD.m_RoomIdx = _data.RoomIdx;
            GD.m_MapID = _data.MapID;

            GD.m_Channel = _data.Channel;            

            int channel = ((GD.AccountData.nServerGroup + 1) * 100) + (GD.m_Channel + 1);

            GD.BS_SERVER = DataManager.Inst().GetServerList(channel).serverip;

            GD.m_UserSession = _data.UserSession;
            GD.m_UserInfo = _data.UserInfo;

            this.debugMessage.text = Localization.Get("r_matching_getroomjoin");

            // Setting eMachRoomData ends ConnectGSEvent's retry waits and allows StartGame to
            // proceed.
            this.m_EventStep = GSEventStep.eMachRoomData;

            this.OnJoinMatchingRoom();

            int counta = 0;

            // Counts occupied slots, first at even indexes and then at odd ones; a non-zero
            // session marks a filled slot. The sum becomes m_RoomCount for Update's tier choice.
            for (int i = 0; i < GD.m_UserSession.Length; i += 2)
            {
                if (GD.m_UserSession[i] != 0)
                {
                    counta++;
                }
            }

            int countb = 0;

            for (int i = 1; i < GD.m_UserSession.Length; i += 2)
            {
                if (GD.m_UserSession[i] != 0)
                {
                    countb++;
                }
            }

            GD.m_MatchingUser = m_RoomCount = counta + countb;

            // With 12 or more players the start request is sent at once, without waiting for a
            // time tier.
            if (this.m_RoomCount >= 12)
            {
                NetMSGManager.MSG_ReqRoomState(2);
            }
        }
        else if (nType == MESSAGETYPE._MSG_UpdateRoomState)
        {
            MSG_UpdateRoomState _data = new MSG_UpdateRoomState();

            if (PacketToStruct<MSG_UpdateRoomState>.ToStruct(data, nStructSize, ref _data) == false)
            {
                return;
            }

            // Updates the room info and resets m_RoomCount; only state 2 triggers further action.
            GD.m_RoomIdx = _data.RoomIdx;
            GD.m_MapID = _data.MapID;
            GD.m_Channel = _data.Channel;

            this.m_RoomCount = 0;

            // Handled once because of the m_ConnectGameServer guard. It unsubscribes, shuts the
            // socket, stops the timers and starts MoveGameScene, which waits for the disconnect
            // before loading.
            if (_data.RoomState == 2)
            {
                if (this.m_ConnectGameServer)
                {
                    return;
                }

                if (this.m_MatchingCancel != null)
                {
                    this.m_MatchingCancel.SetActive(false);
                }

                CNetworkManager.OnConnectEvent -= new Action<bool>(this.ServerConnect);
                CNetworkManager.PacketProc -= new Action<byte[], bool>(this.PacketProc);
                CNetworkManager.OnDisconnected -= new Action<int>(this.OnNetworkDisconnected);
                CNetworkManager.GetInstance().OnShutdown();

                this.m_MachingTime = 0.0f;
                this.m_SendPingMsg = 0;
                this.m_ConnectGameServer = true;


                this.StartCoroutine(this.MoveGameScene());
            }
            
        }
        else if (nType == MESSAGETYPE._MSG_UpdateChangeRoomState)
        {
            // Stops any pending start wait and any earlier change handler. This keeps one
            // UpdateChangeRoomState running and stops SetRoomState_Game's timeout from tearing
            // down a second time.
            if (this.m_SetRoomStateEvent != null)
            {
                this.StopCoroutine(this.m_SetRoomStateEvent);
                this.m_SetRoomStateEvent = null;
            }

            if (this.m_UpdateChangeRoomStateEvent != null)
            {
                this.StopCoroutine(this.m_UpdateChangeRoomStateEvent);
                this.m_UpdateChangeRoomStateEvent = null;
            }

            this.m_UpdateChangeRoomStateEvent = StartCoroutine(this.UpdateChangeRoomState());
        }
        else if(nType == MESSAGETYPE._MSG_AccountClose)
        {
            MSG_AccountClose _data = new MSG_AccountClose();

            if (PacketToStruct<MSG_AccountClose>.ToStruct(data, nStructSize, ref _data) == false)
            {
                return;
            }

            // The packet's fields are not used; a successful conversion alone triggers CloseUser.
            this.CloseUser();
        }
    }    

    #region Lobby

    /// <summary>
    /// Sets m_CloseGame first so packets still arriving are dropped. It unsubscribes and leaves the
    /// shutdown and popup to CloseUserEvent on the next frame.
    /// </summary>
    public void CloseUser()
    {
        this.m_CloseGame = true;
        CNetworkManager.OnConnectEvent -= new Action<bool>(this.ServerConnect);
        CNetworkManager.PacketProc -= new Action<byte[], bool>(this.PacketProc);
        CNetworkManager.OnDisconnected -= new Action<int>(this.OnNetworkDisconnected);

        this.StartCoroutine(this.CloseUserEvent());
    }



    private IEnumerator CloseUserEvent()
    {
        yield return 0;
        CNetworkManager.GetInstance().OnShutdown();

        this.m_PopupCloseUser.SetActive(true);
    }


    /// <summary>
    /// Shows loading for one second, waits until the socket has closed, clears FN's object list and
    /// loads GamePlayScene. Application.LoadLevel switches scenes only after the frame, so the two
    /// GD resets after it still run.
    /// </summary>
    private IEnumerator MoveGameScene()
    {
        this.debugMessage.text = "loading...";

        yield return new WaitForSeconds(1.0f);

        if (this.m_GameStartLoding != null)
        {
            this.m_GameStartLoding.SetActive(true);
        }

        while (CNetworkManager.GetInstance().IsConnected() == true)
        {
            yield return 0;
        }

        FN.ObjectListClear();

        Application.LoadLevel("GamePlayScene");
        GD.m_MyMob = 0;
        GD.m_MyPlayer = null;
    }

    /// <summary>
    /// Marks the room ready for the start handlers and swaps the connect message for the room
    /// panel.
    /// </summary>
    private void OnJoinMatchingRoom()
    {
        this.RoomReady = true;
        this.connectStateMessage.gameObject.SetActive(false);
        this.battleRoom.SetActive(true);
    }

    /// <summary>
    /// Only a disconnect during login counts as server full. Jumping past eLoginData ends
    /// ConnectGSEvent's login wait, and it then takes the server-full branch.
    /// </summary>
    private void OnNetworkDisconnected(int result)
    {
        if (this.m_EventStep == GSEventStep.eLogin)
        {
            this.m_EventStep = GSEventStep.eServerFull;
        }
    }

    #endregion Lobby

    /// <summary>
    /// Each start handler sets the map, then joins if not connected. If already connected with a
    /// room assigned, it asks for room state 2.
    /// </summary>
    public void OnStartGame1()
    {
        Debug.Log("OnStartGame");

        GD.m_MapID = 1;

        if (!CNetworkManager.GetInstance().IsConnected())
        {
            this.OnJoinGSServer();
        }
        else
        {
            if (this.RoomReady)
            {
                NetMSGManager.MSG_ReqRoomState(2);
            }
        }
    }

    public void OnStartGame2()
    {
        Debug.Log("OnStartGame");

        GD.m_MapID = 2;

        if (!CNetworkManager.GetInstance().IsConnected())
        {
            this.OnJoinGSServer();
        }
        else
        {
            if (this.RoomReady)
            {
                NetMSGManager.MSG_ReqRoomState(2);
            }
        }
    }

    public void GameStart(string map)
    {
        // byte.TryParse writes 0 into GD.m_MapID when the text is not a valid byte.
        byte.TryParse(map, out GD.m_MapID);


        if (!CNetworkManager.GetInstance().IsConnected())
        {
            this.OnJoinGSServer();
        }
        else
        {
            if (this.RoomReady)
            {
                NetMSGManager.MSG_ReqRoomState(2);
            }
        }
    }

    public void GameStart(byte map)
    {
        GD.m_MapID = map;

        if (!CNetworkManager.GetInstance().IsConnected())
        {
            this.OnJoinGSServer();
        }
        else
        {
            if (this.RoomReady)
            {
                NetMSGManager.MSG_ReqRoomState(2);
            }
        }
    }

    /// <summary>
    /// Resets the panels through InitScene and deactivates this object, which stops its Update
    /// loop.
    /// </summary>
    public void OnCloseScene()
    {        
        Debug.Log("OnCloseScene");
        this.InitScene();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the version popup and stops when GD.SERVER_CHECK_TIME is earlier than the web server
    /// time. Without enough coins, it offers the free-coin panel only when ads are initialised and
    /// ready and the account's ADTime has passed. With enough coins and no connection, it disables
    /// the button, picks a map and joins.
    /// </summary>
    public void OpenMode1()
    {
        GD.m_MatchMapID = 0;

        DateTime webTime = FN.WebServerTime();
        if (GD.SERVER_CHECK_TIME.Ticks < webTime.Ticks)
        {

            this.m_VerstionPopup.SetActive(true);
            return;
        }


        STRUCT_USERGRADE userGradeData = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);

        if (userGradeData.Admission > GD.AccountData.nCoin)
        {
            if (!Advertisement.isInitialized)
            {
                return;
            }
            if (!Advertisement.IsReady())
            {
                return;
            }

            DateTime now = FN.WebServerTime();
            if (GD.AccountData.ADTime.Ticks > now.Ticks)
            {
                return;
            }

            m_FreeCoin.SetActive(true);
        }
        else
        {
            if (!CNetworkManager.GetInstance().IsConnected())
            {
                if (this.m_ButtonMode1 != null)
                {
                    this.m_ButtonMode1.isEnabled = false;
                }

                //랜덤하게 맵 돌리기
                Dictionary<int, STRUCT_ZONEDATA> zoneData = DataManager.Inst().ZoneData;

                // Candidates are zones of Mode 3 whose OpenGrade does not exceed the player's
                // level.
                List<int> candidate = new List<int>();

                foreach ( var zone in zoneData )
                {
                    STRUCT_ZONEDATA value = zone.Value;

                    if ( value.OpenGrade > GD.AccountData.nLevel )
                    {
                        continue;
                    }

                    if (value.Mode == 3)
                    {
                        candidate.Add(zone.Key);
                    }
                }
                // The int overload excludes the upper bound, so with three candidates idx is 0, 1
                // or 2, each equally likely.
                int idx = UnityEngine.Random.RandomRange( 0, candidate.Count );
                GD.m_MapID = (byte)candidate[idx];

                this.OnJoinGSServer();
            }
        }
    }

    /// <summary>
    /// Follows the same coin gate as OpenMode1 but without the server-time check or ADTime, and it
    /// also records a retention event when coins are short. With enough coins it joins on a random
    /// Mode 2 zone without disabling the button.
    /// </summary>
    public void OpenMode2()
    {
        STRUCT_USERGRADE userGradeData = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);
        if (userGradeData.Admission > GD.AccountData.nCoin)
        {
            if ( !Advertisement.isInitialized )
            {
                return;
            }
            if ( !Advertisement.IsReady() )
            {
                return;
            }

            m_FreeCoin.SetActive(true);
            UAdbrix.Retention("Insufficiency_Coin");
        }
        else
        {

            if (!CNetworkManager.GetInstance().IsConnected())
            {
                // 게임 서버 접속하기.
                //랜덤하게 대전 맵 돌리기
                Dictionary<int, STRUCT_ZONEDATA> zoneData = DataManager.Inst().ZoneData;

                List<int> candidate = new List<int>();

                foreach (var zone in zoneData)
                {
                    STRUCT_ZONEDATA value = zone.Value;

                    if (value.OpenGrade > GD.AccountData.nLevel)
                    {
                        continue;
                    }

                    if (value.Mode == 2)
                    {
                        candidate.Add(zone.Key);
                    }
                }

                // With the int overload, idx ranges from 0 up to candidate.Count minus one.
                int idx = UnityEngine.Random.RandomRange(0, candidate.Count);

                GD.m_MapID = (byte)candidate[idx];

                this.OnJoinGSServer();
            }
        }
    }

    /// <summary>
    /// Refreshes the cost text with group separators: "n0" turns 12000 into 12,000 under an English
    /// culture. It sets the colour the same way Update does, hides the cancel and free-coin panels,
    /// and re-derives the server address from the current group.
    /// </summary>
    private void OnEnable()
    {
        STRUCT_USERGRADE userGradeData = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);

        for (int i =0; i < m_JoinCost.Length; i++)
        {
            m_JoinCost[i].text = userGradeData.Admission.ToString("n0");
        }
        

		
		if ( userGradeData.Admission > GD.AccountData.nCoin )	
		{
            for (int i = 0; i < m_JoinCost.Length; i++)
            {
                m_JoinCost[i].color = Color.red;
            }
		}
		else
		{
            for (int i = 0; i < m_JoinCost.Length; i++)
            {
                m_JoinCost[i].color = Color.white;
            }
		}


        if (this.m_MatchingCancel != null)
        {
            this.m_MatchingCancel.SetActive(false);
        }

        m_FreeCoin.SetActive(false);
        this.BuildMyServer();
    }    
}

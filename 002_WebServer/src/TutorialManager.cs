/*
 * Runs a scripted single-player tutorial by building room, player and mob packets locally and
 * feeding them to GameManager.PacketProc as if a server had sent them. Progress is a state machine
 * in m_EventStep: MessageBoxEvent advances it one step and applies that step's UI, movement and
 * spawn changes, while Update and PacketProc watch for the condition that ends a waiting step
 * (reaching a point, nearing a unit, a kill, a weapon swap, a mined block, a summon) and then call
 * MessageBoxEvent. m_MessageStep separately selects the localized text, and several branches
 * rewind either counter to replay a hint. Step 28 records completion in PlayerPrefs and loads the
 * lobby scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour {

    public GameObject m_GameUI;
    public GameObject m_MoveUI;
    public GameObject m_AttackUI;
    public GameObject m_GoldCardUI;
    public GameObject m_WeaponChangeUI;

    public GameObject m_MsgBox;
    public UILocalize m_MsgBoxMessage;
    
    /// <summary>
    /// Next id for a tutorial mob; CreateUnit starts it at FN.MAX_USER + 1 and it is incremented
    /// after each mob is created.
    /// </summary>
    private ushort m_SummonMonsterMob;

    // 튜토리얼 모션 커서
    public GameObject m_CursorEvent1;
    public GameObject m_CursorEvent2;
    public GameObject m_CursorEvent3_1;
    public GameObject m_CursorEvent3_2;
    public GameObject m_CursorEvent4;
    public GameObject m_CursorEvent5;

    public GameObject m_BoxSfx;

    /// <summary>
    /// Hidden in CreateUnit; nothing in this class shows them again.
    /// </summary>
    public GameObject[] m_HideUI;

    Camera gameCamera = null;
    Camera uiCamera = null;

    GameObject m_SfxMoveTarget;

    /// <summary>
    /// Set in Awake, so Inst returns null until this component has awoken.
    /// </summary>
    public static TutorialManager m_Instance = null;

    public static TutorialManager Inst()
    {
        return m_Instance;
    }
    void Awake()
    {
        m_Instance = this;
    }
    void Start()
    {
        // The main camera's parent is the pivot that step 20 turns toward the mineral.
        m_TransCam = Camera.main.transform.parent;

        m_MsgBox.SetActive(false);

        if (gameCamera == null)
        {
            gameCamera = Camera.main;
        }

        m_CursorEvent1.SetActive(false);
        m_CursorEvent2.SetActive(false);
        m_CursorEvent3_1.SetActive(false);
        m_CursorEvent3_2.SetActive(false);
        m_CursorEvent4.SetActive(false);
        m_CursorEvent5.SetActive(false);
    }

    /// <summary>
    /// m_EventStep is the tutorial state and m_MessageStep the number appended to "tutorialstep"
    /// for the next message; both start at 1 and move independently.
    /// </summary>
    int m_EventStep = 1;
    int m_MessageStep = 1;
    /// <summary>
    /// Destination of the move lesson at step 6; its z of 11 is also where Update pulls a player
    /// back who walks too far.
    /// </summary>
    Vector3 m_MovePoint = new Vector3(33f, 9.5f, 11f);
    Vector3 m_MonsterSummon = new Vector3(31.5f, 6.5f, 30f);
    /// <summary>
    /// The tower from CreateUnit, the monster spawned at step 7, and the unit the player summons at
    /// step 24.
    /// </summary>
    Player m_AITower;
    Player m_AIMOB;
    Player m_SummonMOB;

    /// <summary>
    /// Block used by the mining lesson; PacketProc ignores brick updates at any other position.
    /// </summary>
    Vector3 m_MineralPos = new Vector3(32f, 7f, 31f);

    // ingame 신설정
    public void CreateUnit()
    {
        #region ROOM
        // The player takes mob id 1, while tutorial mobs are numbered from FN.MAX_USER + 1.
        GD.m_MyMob = 1;
        m_SummonMonsterMob = (ushort)(FN.MAX_USER + 1);

        MSG_RoomData roommsg;
        roommsg = new MSG_RoomData();
        FN.NewStruct<MSG_RoomData>(ref roommsg);
        roommsg.RoomIdx = 1;
        roommsg.MapID = 7;
        roommsg.RoomUID = 1;
        roommsg.WarTime = 300;
        roommsg.TotalAdmission = 0;
        roommsg.RoomLevel = 1;
        roommsg.UserSession[0] = 1;
        
        STRUCT_USERINFO userInfo;
        userInfo = new STRUCT_USERINFO();
        FN.NewStruct<STRUCT_USERINFO>(ref userInfo);
        userInfo.Pos = new Vector3(31f,10f,9f);
        userInfo.Hp = 1000;
        userInfo.Mp = 1;
        userInfo.VisualInfo = 0;
        // Team 1 for the player; tutorial enemies are created with Versus 2, and the player's own
        // summons reuse MyPlayer.m_Team.
        userInfo.Versus = 1;
        userInfo.BattleExp = 0;
        userInfo.BattleLevel = 1;

        WebServer.stItem item;

        // Slots 0 to 4 take the first five EQUIP_ITEM_TYPE values in order; slots 5 and 6 take the
        // melee and ranged weapons.
        for (int i = 0; i < 5; i++)
        {
            item = GD.GetEquipSlot((EQUIP_ITEM_TYPE)i);
            userInfo.Equip[i].CardIndex = (short)item.nIndex;
            userInfo.Equip[i].CardLevel = (byte)item.nLevel;
        }

        item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponMelee);
        userInfo.Equip[5].CardIndex = (short)item.nIndex;
        userInfo.Equip[5].CardLevel = (byte)item.nLevel;
        item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponRange);
        userInfo.Equip[6].CardIndex = (short)item.nIndex;
        userInfo.Equip[6].CardLevel = (byte)item.nLevel;

        roommsg.UserInfo[0] = userInfo;
        FN.CopyStringByteData(ref roommsg.UserName[0].name, "Player");
        // This packet is not sent anywhere; its ToSend bytes go straight into
        // GameManager.PacketProc, which builds the room and units locally.
        PacketStruct<MSG_RoomData> roomPacket = new PacketStruct<MSG_RoomData>((short)MESSAGETYPE._MSG_RoomData, GD.m_MyMob, 0, roommsg);
        
        // 유닛 생성
        GameManager.Inst().PacketProc(roomPacket.ToSend());
        
        // 적팀으로 시작하여 테스트를 위한 강제 회전
        Vector3 dest = GD.MyPlayer.m_DestAngle;
        dest.y = dest.y + 180f;
        GD.MyPlayer.UpdateAngle(dest);  

        STRUCT_MONSTER data;

        // Mob 20003 at level 1 becomes m_AITower, whose HP Update checks at step 26 to end the
        // tutorial.
        data = DataManager.Inst().GetMonsterData(20003, 1);

        MSG_CreateMob createMobMsg;
        createMobMsg = new MSG_CreateMob();
        FN.NewStruct<MSG_CreateMob>(ref createMobMsg);
        createMobMsg.RoomIdx = GD.m_RoomIdx;
        createMobMsg.InfoType = 1;
        createMobMsg.MobId = 20003;
        createMobMsg.Owner = 0;  
        Vector3 pos;
        
        pos.x = 31f;
        pos.y = 6f;
        pos.z = 44f;
        createMobMsg.Pos = pos;
        createMobMsg.HP = data.HP;
        createMobMsg.Versus = 2;
        createMobMsg.Level = 1;
        createMobMsg.LifeTime = 0;
        createMobMsg.CreateTime = 0;
        
        GD.m_WarWatingTime = FN.ServerTick+10;
        PacketStruct<MSG_CreateMob> packet = new PacketStruct<MSG_CreateMob>((short)MESSAGETYPE._MSG_CreateMob, m_SummonMonsterMob, 0, createMobMsg);

        GameManager.Inst().PacketProc(packet.ToSend());
        // The result is used at once, so this relies on PacketProc having created the mob before
        // returning; the tower's AI stays off until step 26.
        m_AITower = GameManager.Inst().FindMob(m_SummonMonsterMob);
        m_AITower.m_AIProc.enabled = false;

        m_SummonMonsterMob++;        
        #endregion

        m_MsgBox.SetActive(false);

        m_AttackUI.SetActive(false);
        m_WeaponChangeUI.SetActive(false);

        for (int i = 0; i < m_HideUI.Length; i++)
        {
            m_HideUI[i].SetActive(false);
        }
        // The first message, tutorialstep1, appears 3 seconds later.
        StartCoroutine(ShowStartMessage());
    }
    IEnumerator ShowStartMessage()
    {
        yield return new WaitForSeconds(3f);

        ShowMessage();
    }
    void ShowMessage()
    {
        m_MsgBox.SetActive(true);
        // Example: with m_MessageStep 5 the key becomes "tutorialstep5", the localize receivers
        // under the box reload their text, and the counter moves to 6 for the next call.
        m_MsgBoxMessage.key = string.Format("tutorialstep{0}", m_MessageStep);
        m_MsgBoxMessage.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
        m_MessageStep++;
    }
    /// <summary>
    /// Advances m_EventStep by one and runs the branch for the new value, so a caller that wants
    /// branch N sets the step to N-1 first, as Update does with 13 and the 99-to-100 path. Steps
    /// that hide the box (6, 8, 12, 15, 18, 21, 24, 26) are then advanced by Update or PacketProc
    /// once their condition is met.
    /// </summary>
    void MessageBoxEvent()
    {
        m_EventStep++;

        if (m_EventStep == 2)
        {
            ShowMessage();

            m_AITower.m_AIProc.enabled = false;
        }
        else if (m_EventStep == 3)
        {
            m_MoveUI.SetActive(true);
            m_GameUI.SetActive(true);

            m_CursorEvent1.SetActive(true);

            // The marker is spawned only if the prefab loads; step 7 destroys it once the player
            // has arrived.
            GameObject prefab = ResourcesManager.Load("Sfx/movepoint");
            if (prefab != null)
            {
                m_SfxMoveTarget = FN.CreateGameObject(null, prefab, m_MovePoint, Vector3.zero);
            }
            ShowMessage();
        }
        else if (m_EventStep == 4)
        {
            ShowMessage();
        }
        else if (m_EventStep == 5)
        {
            ShowMessage();
        }
        else if (m_EventStep == 6)
        {
            m_MsgBox.SetActive(false);
        }
        else if (m_EventStep == 7)
        {
            // Movement is locked and the current move stopped while this message is up; steps 9,
            // 16 and 22 do the same, and steps 8, 14, 20 and 100, plus a summon at step 24, unlock
            // it.
            GD.MY_UNIT_MOVE = false;
            GD.MyPlayer.MyUnitMove(Vector3.zero, 0);
            
            if (m_SfxMoveTarget != null)
                FN.DestroyObject(m_SfxMoveTarget);

            ShowMessage();


            // Mob 20031 becomes m_AIMOB, the target of the attack lesson, with its AI left off.
            STRUCT_MONSTER data = DataManager.Inst().GetMonsterData(20031, 1);
            MSG_CreateMob createMobMsg;
            createMobMsg = new MSG_CreateMob();
            FN.NewStruct<MSG_CreateMob>(ref createMobMsg);
            createMobMsg.RoomIdx = GD.m_RoomIdx;
            createMobMsg.InfoType = 1;
            createMobMsg.MobId = 20031;
            createMobMsg.Owner = 0;

            createMobMsg.Pos = m_MonsterSummon;
            createMobMsg.HP = data.HP;
            createMobMsg.Versus = 2;
            createMobMsg.Level = 1;
            createMobMsg.LifeTime = 0;
            createMobMsg.CreateTime = (uint)FN.ServerTick;

            PacketStruct<MSG_CreateMob> packet = new PacketStruct<MSG_CreateMob>((short)MESSAGETYPE._MSG_CreateMob, m_SummonMonsterMob, (uint)FN.ServerTick, createMobMsg);
            // 유닛 생성
            GameManager.Inst().PacketProc(packet.ToSend());
            m_AIMOB = GameManager.Inst().FindMob(m_SummonMonsterMob);
            m_AIMOB.m_AIProc.enabled = false;
            m_SummonMonsterMob++;
        }
        else if (m_EventStep == 8)
        {
            m_MsgBox.SetActive(false);
            GD.MY_UNIT_MOVE = true;
        }
        else if (m_EventStep == 9)
        {
            ShowMessage();
            GD.MY_UNIT_MOVE = false;
            GD.MyPlayer.MyUnitMove(Vector3.zero, 0);
        }
        else if (m_EventStep == 10)
        {
            ShowMessage();

            m_AttackUI.SetActive(true);
            m_CursorEvent2.SetActive(true);

            // Long-range mode is set on both GameManager and UIManager; step 19 switches both back
            // to melee.
            GameManager.Inst().SetLongAttackMode();
            UIManager.Inst().SetLongAttackMode();
            UIManager.Inst().m_UnitTargetCorssObject.SetActive(true);
        }
        else if (m_EventStep == 11)
        {
            ShowMessage();
        }
        else if (m_EventStep == 12)
        {
            m_MsgBox.SetActive(false);
        }
        else if (m_EventStep == 13)
        {
            // Runs only when MessageBoxEvent is called while at 12; it shows the current message
            // and returns to 12 so the kill check in Update stays active.
            ShowMessage();
            m_EventStep = 12;
        }
        else if (m_EventStep == 14)
        {
            // Forces message 11 after the kill regardless of how many failed-attack hints were
            // shown.
            m_MessageStep = 11;
            ShowMessage();
            GD.MY_UNIT_MOVE = true;
        }
        else if (m_EventStep == 15)
        {
            m_MsgBox.SetActive(false);
        }
        else if (m_EventStep == 16)
        {
            ShowMessage();
            GD.MY_UNIT_MOVE = false;
            GD.MyPlayer.MyUnitMove(Vector3.zero, 0);

            m_GoldCardUI.SetActive(true);

            // Material MP is cleared here and set to 10 when the mineral block is mined.
            UIManager.Inst().ResetMateralMP(0);
            m_WeaponChangeUI.SetActive(true);

            m_CursorEvent3_1.SetActive(true);
            m_CursorEvent3_2.SetActive(true);
        }
        else if (m_EventStep == 17)
        {
            m_CursorEvent3_1.SetActive(false);
            m_CursorEvent3_2.SetActive(false);
            ShowMessage();

            m_CursorEvent4.SetActive(true);
        }
        else if (m_EventStep == 18)
        {
            m_MsgBox.SetActive(false);
        }
        else if (m_EventStep == 19)
        {
            m_CursorEvent4.SetActive(false);
            ShowMessage();

            // Re-entering this step after a weapon swap calls AddMineral again and reactivates the
            // existing marker instead of spawning a second one.
            WorldGeneraterManager.Inst().AddMineral(m_MineralPos);

            UIManager.Inst().SetMeleeAttackMode();
            GameManager.Inst().SetMeleeAttackMode();

            if (m_BoxSfx == null)
            {
                GameObject prefab = ResourcesManager.Load("Sfx/movepoint");
                if (prefab != null)
                {
                    m_BoxSfx = FN.CreateGameObject(null, prefab, m_MineralPos, Vector3.zero);
                }
            }
            else
            {
                m_BoxSfx.SetActive(true);
            }
        }
        else if (m_EventStep == 20)
        {
            ShowMessage();

            GD.MY_UNIT_MOVE = true;
            // Turns the camera pivot toward a point half a unit below the mineral.
            m_TransCam.LookAt(m_MineralPos + new Vector3(0f, -0.5f, 0f));
        }
        else if (m_EventStep == 21)
        {
            m_MsgBox.SetActive(false);
        }
        else if (m_EventStep == 22)
        {            
            m_BoxSfx.SetActive(false);
            ShowMessage();

            GD.MY_UNIT_MOVE = false;
            GD.MyPlayer.MyUnitMove(Vector3.zero, 0);
        }
        else if (m_EventStep == 23)
        {
            ShowMessage();
            
            m_CursorEvent5.SetActive(true);

            m_AITower.m_AIProc.enabled = false;
        }
        else if (m_EventStep == 24)
        {
            m_MsgBox.SetActive(false);
        }
        else if (m_EventStep == 25)
        {
            m_CursorEvent5.SetActive(false);
            ShowMessage();
        }
        else if (m_EventStep == 26)
        {
            m_MsgBox.SetActive(false);

            // m_SummonMOB is set only by a summon arriving at step 24, which is the event that
            // leads here.
            m_SummonMOB.m_AIProc.enabled = true;
            m_AITower.m_AIProc.enabled = true;
        }
        else if (m_EventStep == 27)
        {
            m_MessageStep = 21;
            ShowMessage();
        }
        else if (m_EventStep == 28)
        {
            // Completion is stored under "tutorial_1" before the scene changes.
            PlayerPrefs.SetInt("tutorial_1", 1);

            m_MsgBox.SetActive(false);

            FN.MoveScene("LobbyScene");        
        }
        else if (m_EventStep == 100)
        {
            // Reached from the 99 state set in Update; it restores step 21 directly, so the 21
            // branch is not run. Example: the teleport target (32, 6.6, 29) is about 2.04 units
            // from the mineral at (32, 7, 31), inside Update's 5-unit limit.
            m_EventStep = 21;

            m_MsgBox.SetActive(false);
            GD.MY_UNIT_MOVE = true;
            Vector3 tp = new Vector3(32f, 6.6f, 29);
            GD.MyPlayer.OnTeleport(tp);
        }
    }

    #region PROC
    
    void Update()
    {
        // Keeps the war time 600000 ticks ahead of the current tick every frame, so it stays in
        // the future however long the tutorial runs.
        GD.m_WarTime = FN.ServerTick + 600000;

        if (m_EventStep == 6)
        {
            Vector3 MyPos = GD.MyPlayer.GetTransFormLocalPos();
            float dist = Vector3.Distance(m_MovePoint,MyPos);

            // Arriving within 1 unit of m_MovePoint ends the move lesson.
            if (dist < 1f)
            {
                UAdbrix.UserSession("complete_tutorial_1");

                MessageBoxEvent();
            }

            // Walking past z 12 replays message 5 from step 5 and puts the player back at z 11.
            // Both checks cannot fire in one frame: within 1 unit of m_MovePoint, whose z is 11, z
            // stays below 12.
            if (MyPos.z > 12f)
            {
                m_EventStep = 5;
                m_MessageStep = 5;

                ShowMessage();

                MyPos.z = 11; 
                GD.MyPlayer.OnTeleport(MyPos);

                JoyStickEvent.m_IsPress = false;
                if(JoyStickEvent.m_Inst != null)
                    JoyStickEvent.m_Inst.EventCancel();
            }

        }
        else if (m_EventStep == 8)
        {
            // Coming within 10 units of the monster ends step 8.
            float dist = FN.UnitDistance(m_AIMOB, GD.MyPlayer);
            if (dist < 10f)
            {
                MessageBoxEvent();
            }
        }
        else if (m_EventStep == 12)
        {
            // Setting 13 before the call makes MessageBoxEvent run the step 14 branch.
            if (m_AIMOB.m_HP == 0)
            {
                m_EventStep = 13;
                MessageBoxEvent();

                UAdbrix.UserSession("complete_tutorial_2");
            }

            // Two AttackCastUnit packets with no applied _MSG_Attack resetting the count, and then
            // 1.1 s after the latest one, show hint 10 and drop to step 11, so dismissing it
            // returns to 12. Example: casts at 5.0 s and 5.5 s with no hit show the hint once
            // Time.time passes 6.6 s.
            if (m_AttackFail >= 2)
            {
                if (m_AttackHitCool < Time.time)
                {
                    m_MessageStep = 10;
                    m_EventStep = 11;
                    ShowMessage();

                    m_AttackFail = 0;
                }
            }
        }
        else if (m_EventStep == 15)
        {
            // Coming within 12.5 units of the tower ends step 15.
            float dist = FN.UnitDistance(m_AITower, GD.MyPlayer);
            if (dist < 12.5f)
            {
                MessageBoxEvent();
            }
        }
        else if (m_EventStep == 21)
        {
            float dist = Vector3.Distance(m_MineralPos, GD.MyPlayer.GetTransFormLocalPos());
            // Straying more than 5 units from the mineral parks the state at 99, shows message 22
            // and then sets the counter to 16; the next MessageBoxEvent lands on 100, which
            // teleports the player back.
            if (dist > 5f)
            {
                GD.MY_UNIT_MOVE = false;
                GD.MyPlayer.MyUnitMove(Vector3.zero, 0);

                m_EventStep = 99;
                m_MessageStep = 22;
                ShowMessage();

                m_MessageStep = 16;
            }
        }
        else if (m_EventStep == 26)
        {
            // Using <= also catches HP that has dropped below zero.
            if (m_AITower.m_HP <= 0)
            {

                UAdbrix.UserSession("complete_tutorial_fin");
                UAdbrix.UserSession("Grade001_complete");

                MessageBoxEvent();
            }
        }

    }
    
    /// <summary>
    /// m_AttackFail counts unit-targeted casts since the last applied hit, m_BrickFail counts
    /// type-3 action casts at step 21, and m_AttackHitCool is the Time.time after which the miss
    /// hint may appear.
    /// </summary>
    int m_AttackFail = 0;
    int m_BrickFail = 0;
    float m_AttackHitCool = 0;
    Transform m_TransCam;

    /// <summary>
    /// Reads the 12-byte header (size, id, type, sender id and time at offsets 0, 2, 4, 6 and 8)
    /// and handles only the message types below; one packet matches at most one of them, and a body
    /// that fails to parse ends the call.
    /// </summary>
    public void PacketProc(byte[] data)
    {
        short size = System.BitConverter.ToInt16(data, 0);
        short id = System.BitConverter.ToInt16(data, 2);
        MESSAGETYPE proto = (MESSAGETYPE)System.BitConverter.ToInt16(data, 4);
        short sId = System.BitConverter.ToInt16(data, 6);
        uint time = System.BitConverter.ToUInt32(data, 8);

        if (proto == MESSAGETYPE._MSG_ReqSummonMob)
        {
            MSG_SummonMob summon;
            summon = new MSG_SummonMob();
            if (PacketToStruct<MSG_SummonMob>.ToStruct(data, size, ref summon) == false)
            {
               return; 
            }
            
            FN.ServerDefTick = 0;
            GD.m_WarWatingTime = FN.ServerTick;
            STRUCT_MONSTER data2 = DataManager.Inst().GetMonsterData(summon.MobId, summon.Level);

            // Summon requests are answered locally: the request becomes a _MSG_CreateMob on the
            // player's team under the next tutorial mob id.
            MSG_CreateMob createMobMsg;
            createMobMsg = new MSG_CreateMob();
            FN.NewStruct<MSG_CreateMob>(ref createMobMsg);
            createMobMsg.RoomIdx = GD.m_RoomIdx;
            createMobMsg.InfoType = 1;
            createMobMsg.MobId = summon.MobId;
            // owner를 내팀으로 설정 하여 준다.
            createMobMsg.Owner = GD.m_MyMob;

            createMobMsg.Pos = summon.Pos;
            createMobMsg.HP = data2.HP;
            createMobMsg.Versus = GD.MyPlayer.m_Team;
            createMobMsg.Level = (byte)summon.Level;
            createMobMsg.LifeTime = 0;
            createMobMsg.CreateTime = (uint)FN.ServerTick;

            PacketStruct<MSG_CreateMob> packet = new PacketStruct<MSG_CreateMob>((short)MESSAGETYPE._MSG_CreateMob, m_SummonMonsterMob, (uint)FN.ServerTick, createMobMsg);
            // 유닛 생성
            GameManager.Inst().PacketProc(packet.ToSend());

            
            // Only the summon that completes step 24 has its AI switched off until step 26;
            // summons at other steps are created without this.
            if (m_EventStep == 24)
            {
                UAdbrix.UserSession("complete_tutorial_4");

                m_SummonMOB = GameManager.Inst().FindMob(m_SummonMonsterMob);
                m_SummonMOB.m_AIProc.enabled = false;

                GD.MY_UNIT_MOVE = true;
                MessageBoxEvent();
            }
            
            m_SummonMonsterMob++;          
        }

        if (proto == MESSAGETYPE._MSG_Move)
        {
            // The first move during step 6 hides the movement cursor.
            if (m_EventStep == 6)
            {
                if (m_CursorEvent1.active == true)
                    m_CursorEvent1.SetActive(false);
            }
        }
         
        if (proto == MESSAGETYPE._MSG_SwapWeapon)
        {
            MSG_SwapWeapon msg;
            msg = new MSG_SwapWeapon();
            if (PacketToStruct<MSG_SwapWeapon>.ToStruct(data, size, ref msg) == false)
            {
               return; 
            }

            // A swap at 18 advances to 19. A swap during 19 to 21 steps back one, shows hint 16
            // and forces melee again, so the next MessageBoxEvent reruns the current step;
            // example: at 21 the step becomes 20 and dismissing the hint runs the 21 branch again.
            if (m_EventStep == 18)
            {
                MessageBoxEvent();
            }
            else if (m_EventStep >= 19 && m_EventStep <= 21)
            {
                m_EventStep -= 1;
                m_MessageStep = 16;
                ShowMessage();

                UIManager.Inst().SetMeleeAttackMode();
                GameManager.Inst().SetMeleeAttackMode();
            }
        }

        if (proto == MESSAGETYPE._MSG_UpdateBrick)
        {
            MSG_UpdateBrick msg;
            msg = new MSG_UpdateBrick();
            if (PacketToStruct<MSG_UpdateBrick>.ToStruct(data, size, ref msg) == false)
            {
                return;
            }
            // Vector3 == compares approximately. Bricks here are forwarded to GameManager; type 0
            // also queues message 17, sets material MP to 10 and advances, which at step 21 moves
            // to 22.
            if (msg.Pos == m_MineralPos)
            {
                if (msg.Type == 0)
                {
                    m_MessageStep = 17;
                    UIManager.Inst().ResetMateralMP(10);
                    MessageBoxEvent();

                    UAdbrix.UserSession("complete_tutorial_3");
                }
                GameManager.Inst().PacketProc(data);
            }                        
        }

        if (proto == MESSAGETYPE._MSG_ActionCast)
        {
            MSG_ActionCast msg;
            msg = new MSG_ActionCast();
            if (PacketToStruct<MSG_ActionCast>.ToStruct(data, size, ref msg) == false)
            {
               return; 
            }

            // Three type-3 casts at step 21 show hint 23 and drop to step 20, so dismissing it
            // returns to 21; the decrement after ShowMessage leaves m_MessageStep at 23 instead of
            // 24.
            if (m_EventStep == 21 && msg.ActionType == 3)
            {
                m_BrickFail++;
                if (m_BrickFail >= 3)
                {
                    m_MessageStep = 23;
                    m_EventStep = 20;
                    ShowMessage();
                    m_MessageStep--;
                    m_BrickFail = 0;
                }
            }
            
            if (msg.ActionType == 1)
            {
                // A type-1 cast at step 12 hides the attack cursor.
                if (m_EventStep == 12)
                {
                    if (m_CursorEvent2.active)
                        m_CursorEvent2.SetActive(false);
                }
            }
        }

        if (proto == MESSAGETYPE._MSG_Attack)
        {
            MSG_Attack msg;
            msg = new MSG_Attack();
            if (PacketToStruct<MSG_Attack>.ToStruct(data, size, ref msg) == false)
            {
               return; 
            }

            // Damage is rewritten so the monster dies on the second hit; example: MaxHP 300 gives
            // 150 on the first hit and the remaining 150 on the next. Hits on any other target are
            // then dropped.
            if (m_EventStep == 12)
            {
                // ai monster
                if (m_AIMOB.m_MaxHP == m_AIMOB.m_HP)
                {
                    msg.Damage = (ushort)(m_AIMOB.m_MaxHP/2);
                }
                else
                {
                    msg.Damage = (ushort)(m_AIMOB.m_HP);
                }
                if (msg.Target != m_AIMOB.m_Mob)
                {
                    return;
                }
            }
            else
            {
                // Outside steps 12 and 26 attacks are discarded; at 26 damage is the player's
                // m_ScoreAtk.
                if (m_EventStep != 26)
                {
                    return;
                }
                msg.Damage = (ushort)GD.MyPlayer.m_ScoreAtk;
            }
            
            msg.Cri = 0;

            // The rewritten attack, with critical cleared, is re-stamped as coming from the player
            // at the current tick and applied through GameManager.
            PacketStruct<MSG_Attack> packet = new PacketStruct<MSG_Attack>((short)MESSAGETYPE._MSG_Attack, GD.m_MyMob, (uint)FN.ServerTick, msg);
            
            GameManager.Inst().PacketProc(packet.ToSend());

            m_AttackFail = 0;
        }
        else if (proto == MESSAGETYPE._MSG_AttackCastUnit)
        {            
            // Each unit-targeted cast counts as a miss until an applied _MSG_Attack resets the
            // count; the hint waits 1.1 s after the latest cast.
            m_AttackHitCool = Time.time + 1.1f;
            m_AttackFail++;
        }        
    }
    #endregion
}

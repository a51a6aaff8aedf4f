using UnityEngine;
using System.Collections;
using MapInfo = STRUCT_BASEMAPDATA;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameManager : MonoBehaviour
{
    public static GameManager m_Instance = null;
    public static GameManager Inst()
    {
        return m_Instance;
    }

    public Dictionary<int, Player> m_MobCon = null;             // 유저 관리 컨테이너 평소 유닛 컨트롤
    public Dictionary<Vector3, BlockAttackSfx> m_BloackAttackCon = null;
    public Dictionary<int, float>  m_SoundData = null;

    private Vector3 m_SendMovePos = Vector3.zero;       //이동 패킷 전송 패킷
    private ushort m_StandoffAttackCount = 1;

    private float m_AttackDistance = 2f;
    public static Vector3 m_PickBoxPos = Vector3.zero;
    private Vector3 m_UpdateViewAngle = Vector3.zero;   //시야 전송용 변수
    
    public int m_CamMode = 0;

    //유닛 생성 마크
    private GameObject m_PickCreateMonsterObject = null;
    public Transform m_TransCamPickTile = null;
    public Transform m_PickCreateMonster = null;
    public Transform m_PickTest = null;
    public Transform m_SkyBox = null;
    public Renderer m_SkyRender = null;
    public Light m_Light = null;

    private Transform m_TransCam = null;
    private Transform m_TransGameManager = null;
    private float m_MSGMoveTime = 0f;       //이동간격
    private float m_AttackPressTime = 0f;      //공격키 누른시간
    int m_AttackWeaponType = 0;

    public static float m_editping = 0f;

    private List<Material> m_CreateMonsterRender = new List<Material>();
    private List<Shader> m_CreateMonsterRenderShader = new List<Shader>();

    private float m_CamFieldOfView = 45f;

    float m_UpdateViewAngleTime = 0f;
    float m_JumpPressTime = 0f;

    private Vector3 m_TowerViewPos = Vector3.zero;

    public Transform m_AudioListener = null;

    private Vector3 m_CamEulerAngles = Vector3.zero;

    Dictionary<int, AIUserProc> m_UserAIList = null;
    Dictionary<int, AIProc> m_MonserAIList1 = null;
    Dictionary<int, AIProc> m_MonserAIList2 = null;

    public Camera m_ClearCamer = null;
    private float m_SkyBoxHeight = 20f;

    private Transform m_TransMainCam;

    private Player m_ViewTarget = null;
    private bool m_ViewLocak = false;
    private float m_CamFieldOfViewTime = 0f;
    private float m_CreateWallEffect = 0f;
    private float m_MoveEventTime = 0f;
    private int AICnt = 1;
    private int AI_cont = 1;

    private void Awake()
    {
        m_Instance = this;

        m_TransGameManager = this.transform;
        m_MobCon = new Dictionary<int, Player>();
        m_BloackAttackCon = new Dictionary<Vector3, BlockAttackSfx>();
        m_UserAIList = new Dictionary<int, AIUserProc>();
        m_MonserAIList1 = new Dictionary<int, AIProc>();
        m_MonserAIList2 = new Dictionary<int, AIProc>();

        GD.m_ZoneData = new STRUCT_ZONEDATA();
        m_SoundData = new Dictionary<int, float>();
    }

    public void AddMonsterAI(int mob, AIProc aiproc)
    {
        if (m_MonserAIList1.ContainsKey(mob))
        {
            m_MonserAIList1[mob] = aiproc;
        }
        else if (m_MonserAIList2.ContainsKey(mob))
        {
            m_MonserAIList2[mob] = aiproc;
        }
        else
        {
            if (m_MonserAIList1.Count < m_MonserAIList2.Count)
            {
                m_MonserAIList1.Add(mob, aiproc);
            }
            else
            {
                m_MonserAIList2.Add(mob, aiproc);
            }
        }
    }

    public void RemoveMonsterAI(int mob)
    {
        if (m_MonserAIList1.ContainsKey(mob))
        {
            m_MonserAIList1.Remove(mob);
        }
        if (m_MonserAIList2.ContainsKey(mob))
        {
            m_MonserAIList2.Remove(mob);
        }
        if (m_UserAIList.ContainsKey(mob))
        {
            m_UserAIList.Remove(mob);
        }
    }

    public void AddAIUser(int mob, AIUserProc aiuser)
    {
        if (!m_UserAIList.ContainsKey(mob))
        {
            m_UserAIList.Add(mob, aiuser);
        }
        else
        {
            m_UserAIList[mob] = aiuser;
        }
    }

    
	void Start()
	{
        if (Camera.main.transform.parent == null)
        {
            GameObject temp = new GameObject("cam");
            Camera.main.transform.parent = temp.transform;
        }
        m_TransMainCam = Camera.main.transform;
        m_TransCam = Camera.main.transform.parent;
        Camera.main.transform.localPosition = Vector3.zero;

        UpdateLight();

        AICreateEvent = false;
        AICreateEventTime = 0f;
        SetViewModeChange(1);
        m_GameOver = false;
        m_Timer1Sec = Time.fixedTime;
	}

    public void SetCameraEulerAngles(Vector3 angle, bool init)
    {
        if (angle.x > 180)
        {
            angle.x -= 360;
        }
        if (angle.x < -180)
        {
            angle.x += 360;
        }
        if (angle.y > 180)
        {
            angle.y -= 360;
        }
        if (angle.y < -180)
        {
            angle.y += 360;
        }
        m_TransCam.eulerAngles = m_TransCam.localEulerAngles = angle;
        if (init)
        {
            Vector3 temp = m_TransCam.eulerAngles;
            if (temp.z != 0)
            {
                temp.z = 0;
                m_TransCam.eulerAngles = temp;
            }
        }
    }

	//원거리 모드로 전환 함수
	public void SetLongAttackMode()
	{
        m_AttackWeaponType = 1;
        m_AttackDistance = FN.ARROW_SPEED;
        GD.m_MyPlayer.ShowWeapone(1);
        GD.m_MyPlayer.UpdateScore();
    }
	//근거리 모드로 전환 함수
	public void SetMeleeAttackMode()
	{
        STRUCT_EQUIPITEM item = GD.m_MyPlayer.GetAttackWeaponeData(0);
        m_AttackDistance = item.AtkRange;
        m_AttackWeaponType = 0;
        GD.m_MyPlayer.ShowWeapone(0);
        GD.m_MyPlayer.UpdateScore();
    }

    public void WeaponAttackTypeChange(bool longattack)
    {
        if (longattack)
        {
            m_AttackWeaponType = 1;
            m_AttackDistance = FN.ARROW_SPEED;
            GD.m_MyPlayer.ShowWeapone(1);
            NetMSGManager.MSG_SwapWeapon(0);
        }
        else
        {
            STRUCT_EQUIPITEM item = GD.m_MyPlayer.GetAttackWeaponeData(0);
            m_AttackDistance = item.AtkRange;
            m_AttackWeaponType = 0;
            GD.m_MyPlayer.ShowWeapone(0);
            NetMSGManager.MSG_SwapWeapon(0);
        }
        GD.m_MyPlayer.UpdateScore();
    }

    STRUCT_MONSTER m_CreateMonsterData;
    public void CreateMonsterHideView()
    {
        if (m_PickCreateMonsterObject != null)
        {
            FN.DestroyObject(m_PickCreateMonsterObject);
            m_PickCreateMonsterObject = null;
        }
    }

    public void CreateMonsterSetView(STRUCT_MONSTER monsterdata)
    {
        if (m_PickCreateMonsterObject != null)
        {
            FN.DestroyObject(m_PickCreateMonsterObject);
            m_PickCreateMonsterObject = null;
        }

        int cnt = GameManager.Inst().OwnerMobCnt(GD.m_MyMob);

        if (cnt >= 5)
        {
            return;
        }

        m_CreateMonsterData = monsterdata;

        string filepNew = string.Format("NPC/{0}", m_CreateMonsterData.ID); 
        GameObject objectSearch = ResourcesManager.Load(filepNew);
        float angleY = GD.m_MyPlayer.GetViewAngle();
        m_PickCreateMonsterObject = FN.CreateGameObject(m_PickCreateMonster, objectSearch, new Vector3(0, -0.5f, 0), new Vector3(0, angleY, 0));

        PickCreateMonsterMaterList();
        UpdatePickCreateMonsterPos(Vector3.zero);
    }

    private void PickCreateMonsterMaterList()
    {
        //유닛 생성 모드 투명 처리


        for (int i = 0; i < m_CreateMonsterRender.Count; i++)
        {
            m_CreateMonsterRender[i] = null;
        }
        m_CreateMonsterRender.Clear();

        for (int i = 0; i < m_CreateMonsterRenderShader.Count; i++)
        {
            m_CreateMonsterRenderShader[i] = null;
        }
        m_CreateMonsterRenderShader.Clear();

        SkinnedMeshRenderer[] meshs = m_PickCreateMonsterObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int meshCnt = 0; meshCnt < meshs.Length; meshCnt++)
        {
            Material[] mats = new Material[meshs[meshCnt].materials.Length];
            for (int enmt = 0; enmt < meshs[meshCnt].materials.Length; enmt++)
            {
                mats[enmt] = new Material(meshs[meshCnt].materials[enmt]);
                m_CreateMonsterRender.Add(mats[enmt]);
                m_CreateMonsterRenderShader.Add(mats[enmt].shader);

            }
            meshs[meshCnt].materials = mats;
        }

        MeshRenderer[] meshr = m_PickCreateMonsterObject.GetComponentsInChildren<MeshRenderer>();
        for (int meshCnt = 0; meshCnt < meshr.Length; meshCnt++)
        {
            Material[] mats = new Material[meshr[meshCnt].materials.Length];
            for (int enmt = 0; enmt < meshr[meshCnt].materials.Length; enmt++)
            {
                mats[enmt] = new Material(meshr[meshCnt].materials[enmt]);
                m_CreateMonsterRender.Add(mats[enmt]);
                m_CreateMonsterRenderShader.Add(mats[enmt].shader);

            }
            meshr[meshCnt].materials = mats;
        }

        for (int enmt = 0; enmt < m_CreateMonsterRender.Count; enmt++)
        {
            m_CreateMonsterRender[enmt].SetFloat("_HitValue", 0);
            m_CreateMonsterRender[enmt].SetColor("_Color", Color.white);
        }
    }
    public void UpdatePickCreateMonsterPos(Vector3 _pos)
    {
        if (m_PickCreateMonsterObject == null)
            return;

        m_PickCreateMonster.localPosition = _pos;

        if (UIManager.Inst().IsShortCutSlot())
        {
            m_PickCreateMonsterObject.SetActive(false);
            return;
        }


        m_PickCreateMonsterObject.SetActive(true);

        int _x = (int)_pos.x;
        int _y = (int)(_pos.y + m_CreateMonsterData.Move_Type);
        int _z = (int)_pos.z;

        int py = _y;
        int ph = _y + (int)m_CreateMonsterData.Height + 1;

        int cnt = GameManager.Inst().OwnerMobCnt(GD.m_MyMob);

        if (cnt >= 5)
        {
            m_PickCreateMonsterObject.SetActive(false);
            return;
        }

        if (m_CreateMonsterData.Size <= 1)
        {
            for (int y = py; y < ph; y++)
            {
                short idx = WorldGeneraterManager.Inst().CheckTileData(_x , y, _z);
                if (idx != 0)
                {
                    for (int i = 0; i < m_CreateMonsterRender.Count; i++)
                    {
                        m_CreateMonsterRender[i].SetFloat("_HitValue", 0.5f);
                        m_CreateMonsterRender[i].SetColor("_Color", Color.red);
                    }
                    return;
                }
            }
        }
        else
        {
            int size = (int)m_CreateMonsterData.Size;
            size = (size | 1);
            int _minx = _x - (size >> 1);
            int _maxx = _minx + size;

            int _minz = _z - (size >> 1);
            int _maxz = _minz + size;

            for (int zv = _minz, vz = _maxz; zv <= vz; zv++)
            {
                for (int xv = _minx, vx = _maxx; xv <= vx; xv++)
                {
                    for (int y = py; y < ph; y++)
                    {
                        short idx = WorldGeneraterManager.Inst().CheckTileData(xv, y, zv);
                        if (idx != 0)
                        {
                            for (int i = 0; i < m_CreateMonsterRender.Count; i++)
                            {
                                m_CreateMonsterRender[i].SetFloat("_HitValue", 0.5f);
                                m_CreateMonsterRender[i].SetColor("_Color", Color.red);
                            }
                            return;
                        }
                    }
                }
            }
        }

        for (int i = 0; i < m_CreateMonsterRender.Count; i++)
        {
            m_CreateMonsterRender[i].SetFloat("_HitValue", 0);
            m_CreateMonsterRender[i].SetColor("_Color", Color.white);
        }
    }
    public Vector3 GetCreateMonsterPos()
    {
        return m_PickCreateMonster.localPosition;
    }

    public void UpdatePickBlockPos(Vector3 _pos)
    {
        m_PickTest.localPosition = _pos;
    }
    public Vector3 GetPickBlockPos()
    {
        return m_PickTest.localPosition;
    }

    private void SetTarget(GameObject Target)
    {
        if (Target == null)
        {
            if (GD.m_TargetUser != null)
            {
                GD.m_TargetUser.OnMyTarget(false);
                GD.m_TargetUser = null;
            }
            UIManager.Inst().SetMeleeTarget(false);
            return;
        }

        if (GD.m_TargetUser == null)
        {
            GD.m_TargetUser = Target.GetComponent<Player>();
            GD.m_TargetUser.OnMyTarget(true);
        }
        else if (GD.m_TargetUser.gameObject != Target)
        {
            if (GD.m_TargetUser != null)
            {
                GD.m_TargetUser.OnMyTarget(false);
            }
            GD.m_TargetUser = Target.gameObject.GetComponent<Player>();
            GD.m_TargetUser.OnMyTarget(true);
        }

        if (GD.m_TargetUser != null)
        {
            if (GD.m_TargetUser.m_Team != GD.m_MyPlayer.m_Team)
            {
                UIManager.Inst().SetMeleeTarget(true);
                GD.m_TargetUser.OnMyTarget(true);
            }
            else
            {
                UIManager.Inst().SetMeleeTarget(false);
                GD.m_TargetUser.OnMyTarget(false);
            }
        }
    }

    public void UpdateTowerUnit()
    {
        //0 = A, 1 = B, 2 = Tower, //3 = Not
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (player != null)
            {
                player.UpdateTowerUnit();
            }
        }
    }

    float AICreateEventTime = 0;
    bool AICreateEvent = false;


    float m_Timer1Sec = 0f;
    void Timer1Sec()
    {
        if (GD.MyPlayer == null)
            return;

        WorldGeneraterManager.Inst().Timer1Sec();
        UIManager.Inst().Timer1Sec();

        //봇 생성
        if (AICreateEventTime != 0 && 
            AICreateEventTime < Time.time &&
            GD.m_ReportMob == GD.m_MyMob)
        {
            if (AICreateEvent == false)
            {
                AICreateEvent = true;

                int realUser = 0;
                int userMax = 0;
                for (int i = 0; i < GD.m_UserSession.Length; i++)
                {
                    if (GD.m_UserSession[i] == 0)
                    {
                        if (GD.m_UserSession[i] >= FN.MAX_USER)
                        {
                            userMax = 1;
                        }
                        continue;
                    }
                    realUser++;
                }
                realUser = Mathf.Max(realUser, GD.m_MatchingUser);
                if (userMax == 0)
                {
                    int defUser = 6;

                    uint mapuidx = GD.m_RoomUID % 100;

                    if (mapuidx < 20) {
                      defUser = 6;
                   }
                    else if (mapuidx < 60)
                    {
                        defUser = 8;
                    }
                    else
                    {
                        defUser = 10;
                    }
                   


                    if (realUser < defUser)
                    {
                        realUser = defUser - realUser;
                    }
                    else
                    {
                        realUser = realUser%2;
                    }
                    realUser -= GD.m_BotCount;

                    if (realUser > 0)
                    {
                        GD.m_BotCount += realUser;
                        STRUCT_USERGRADE userGrade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);
                        NetMSGManager.MSG_CreateBot((ushort)realUser, userGrade.Admission/2);
                    }
                }
                m_CreateBotCheck = 70 + Time.time;
            }
            else
            {
                if (m_CreateBotCheck < Time.time)
                {
                    int userMax = 0;
                    int teamA = 0;
                    int teamB = 0;

                    for (int i = 0; i < GD.m_UserSession.Length; i++)
                    {
                        if (GD.m_UserSession[i] == 0)
                        {
                            continue;
                        }
                        if (i % 2 == 0)
                        {
                            teamA++;
                        }
                        else
                        {
                            teamB++;
                        }
                    }

                    if (teamA != teamB && GD.m_WarRemainTime < 420)
                    {
                        int realUser = 0;
                        for (int i = 0; i < GD.m_UserSession.Length; i++)
                        {
                            if (GD.m_UserSession[i] >= FN.MAX_USER)
                            {
                                realUser++;
                            }
                        }

                        if (realUser < 10)
                        {
                            int differ = 0;
                            if (teamA < teamB)
                            {
                                differ = teamB - teamA;
                            }
                            else
                            {
                                differ = teamA - teamB;
                            }
                            STRUCT_USERGRADE userGrade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);

                            int r1 = realUser + differ;
                            if (r1 > 10)
                            {
                                differ = 10 - r1;
                            }
                            if (differ > 0)
                            {
                                NetMSGManager.MSG_CreateBot((ushort)differ, userGrade.Admission / 2);
                                GD.m_BotCount += differ;
                            }
                        }

                    }
                    else if (teamA < 3 || teamB < 3)
                    {
                        STRUCT_USERGRADE userGrade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);
                        if (teamA >= 3)
                        {
                            teamA = 0;
                        }
                        if (teamB >= 3)
                        {
                            teamB = 0;
                        }

                        int cnt = teamA + teamB;
                        int maxlen = 8 - GD.m_BotCount;
                        for (int i = 0; i < GD.m_UserSession.Length; i++)
                        {
                            if (GD.m_UserSession[i] >= FN.MAX_USER)
                            {
                                maxlen--;
                            }
                        }

                        if (maxlen <= cnt)
                        {
                            cnt = maxlen;
                        }

                        if (cnt > 0)
                        {
                            NetMSGManager.MSG_CreateBot((ushort)cnt, userGrade.Admission / 2);
                            GD.m_BotCount += cnt;
                        }
                    }

                    m_CreateBotCheck = 70 + Time.time;
                }
            }
        }
    }

    public float m_CreateBotCheck = 0f;

    public bool InBoxUnitTest(Player testplayer, Vector3 pos)
    {
        Vector3 playSize = testplayer.m_BoxCollderSize * 0.5f;
        Vector3 pos1 = pos + new Vector3(-playSize.x, 0, -playSize.z);
        Vector3 pos2 = pos + new Vector3(playSize.x, 0, -playSize.z);
        Vector3 pos3 = pos + new Vector3(-playSize.x, 0, playSize.z);
        Vector3 pos4 = pos + new Vector3(playSize.x, 0, playSize.z);

        float radius = testplayer.m_Radius + 0.1f;

        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            float pdist = Vector3.Distance(player.GetTransFormLocalPos(), pos) - player.m_Radius;
            if (pdist > 5)
            {
                continue;
            }

            if (pdist <= radius)
            {
                return true;
            }

            if ((player.CheckBoxCollder(pos) || player.FindCircleCollderUser(pos)))
            {
                return true;
            }
            if ((player.CheckBoxCollder(pos1) || player.FindCircleCollderUser(pos1)))
            {
                return true;
            }
            if ((player.CheckBoxCollder(pos2) || player.FindCircleCollderUser(pos2)))
            {
                return true;
            }
            if ((player.CheckBoxCollder(pos3) || player.FindCircleCollderUser(pos3)))
            {
                return true;
            }
            if ((player.CheckBoxCollder(pos4) || player.FindCircleCollderUser(pos4)))
            {
                return true;
            }


        }
        return false;
    }


    public bool InBoxUnit(Vector3 pos)
    {
        int pz = (int)pos.x;
        int py = (int)pos.y;
        int pxz = (int)pos.z;

        {
            if (WorldGeneraterManager.Inst().CheckTileData(pz, py, pxz) != 0)
            {
                return false;
            }
        }

        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            float dist = Vector3.Distance(player.GetTransFormLocalPos(), pos);
            if (dist > 5)
            {
                continue;
            }

            if (player.CheckBoxCollder(pos))
            {
                return true;
            }
        }
        return false;
    }


    public void UpdateLight()
    {
        if (m_lightSetTime == 0)
            return;
        if (lightstep == 0)
            return;
        if (GD.m_ZoneData.FogColor == null)
            return;

        float step = (Time.fixedTime - m_lightSetTime) * 0.05f;
        if (step > 1)
        {

            step = 1;
            m_lightSetTime = 0;
        }
        RenderSettings.fogColor = Color.Lerp(GD.m_ZoneData.FogColor[lightstep - 1], GD.m_ZoneData.FogColor[lightstep], step);
        RenderSettings.ambientGroundColor = Color.Lerp(GD.m_ZoneData.AmbientColor[lightstep - 1], GD.m_ZoneData.AmbientColor[lightstep], step);
        RenderSettings.ambientSkyColor = Color.Lerp(GD.m_ZoneData.UnitColor[lightstep - 1], GD.m_ZoneData.UnitColor[lightstep], step);
        m_Light.color = Color.Lerp(GD.m_ZoneData.LightColor[lightstep - 1], GD.m_ZoneData.LightColor[lightstep], step);
        m_ClearCamer.backgroundColor = RenderSettings.fogColor;

        if (lightstep == 2)
        {
            m_SkyRender.material.SetFloat("_Value", step);
        }
    }

    public void InitLight()
    {
        m_lightSetTime = 0;
        lightstep = 0;
        RenderSettings.fogColor = GD.m_ZoneData.FogColor[0];
        RenderSettings.ambientGroundColor = GD.m_ZoneData.AmbientColor[0];
        RenderSettings.ambientSkyColor = GD.m_ZoneData.UnitColor[0];
        m_Light.color = GD.m_ZoneData.LightColor[0];
        m_ClearCamer.backgroundColor = RenderSettings.fogColor;
        m_SkyRender.material.SetFloat("_Value", 0);

    }

    float m_lightSetTime = 0f;
    int lightstep = 0;

    void FixedUpdate()
    {
        FN.UpdateTime();
        if (m_Timer1Sec < Time.fixedTime)
        {
            Timer1Sec();
            m_Timer1Sec = Time.fixedTime + 1f;
        }
        int time = (int)((GD.m_WarTime - FN.ServerTick) / 1000);
        if (FN.WAR_STEP_2 > time && lightstep == 0)
        {
            lightstep = 1;
            m_lightSetTime = Time.fixedTime;
        }
        else if (FN.WAR_STEP_3 > time && lightstep == 1)
        {
            lightstep = 2;
            m_lightSetTime = Time.fixedTime;

            GD.EVENING_EVENT = true;
        }
        UpdateLight();

        if (GD.m_ReportMob == GD.m_MyMob)
        {
            if (GD.m_WarRemainTime > 0 && GD.m_WarRemainTime < FN.WAR_TIME)
            {
                AI_EVENT();
            }
        }
    }

    private float m_MoveUpCancelTime = 0f;
    private bool ChkeckMoveUpMode()
    {
        if (m_MoveUpCancelTime > Time.time)
        {
            return true;
        }
        //UP 모드 전환
        //코너 부분 예외 처리, 볼륨 타일 체크
        RaycastHit hit;
        Vector3 rayPos;
        if (!FN.RaycastForwardTileData(0.75f, m_TransCam, out hit, out rayPos))
        {
            m_JumpPressTime = 0;
            return true;
        }
        int pvx = 0;
        int pvy = 0;
        int pvz = 0;
        pvx = (int)(hit.point.x + rayPos.x * 0.1f + 0.5f);
        pvz = (int)(hit.point.z + rayPos.z * 0.1f + 0.5f);


        int anglex = (int)GD.MyPlayer.GetViewAngle();

        int mode = (int)(Camera.main.transform.eulerAngles.y);

        if (mode >= 45 && mode < 135)
        {
            mode = 1;
        }
        else if (mode >= 135 && mode < 225)
        {
            mode = 2;
        }
        else if (mode >= 225 && mode < 315)
        {
            mode = 3;
        }
        else
        {
            mode = 0;
        }

        if (mode == 0)
        {
            m_UpMoveMode = 0;
        }
        else if (mode == 1)
        {
            m_UpMoveMode = 1;
        }
        else if (mode == 2)
        {
            m_UpMoveMode = 2;
        }
        else if (mode == 3)
        {
            m_UpMoveMode = 3;
        }

        int px = 0;
        int py = 0;
        int pz = 0;

        px = pvx;
        pz = pvz;

        py = (int)(GD.m_MyPlayer.GetTransFormLocalPos().y + 0.5f);

        short tiledata1 = WorldGeneraterManager.Inst().CheckTileData(px, py, pz);
        short tiledata2 = WorldGeneraterManager.Inst().CheckTileData(px, py + 1, pz);
        short tiledata3 = WorldGeneraterManager.Inst().CheckTileData(px, py + 2, pz);

        if (tiledata1 == 0 ||
            tiledata2 == 0 ||
            tiledata3 == 0)
        {
            m_JumpPressTime = 0;
            return true;
        }
        anglex = anglex * 90;

        NetMSGManager.MSG_ActionCast(GD.m_MyMob, GameManager.ACTIONTYPE.eSetMoveUP, GD.m_MyPlayer.GetTransFormLocalPos(), m_TransCam.localEulerAngles.x, m_TransCam.localEulerAngles.y);
        GD.m_MyPlayer.ShowWeapone(2);

        if (m_PickTest.localPosition != Vector3.zero)
        {
            Vector3 angle = FN.GetViewMissileAngle360(m_PickTest.localPosition, GD.m_MyPlayer.GetTransFormLocalPos());

            angle.y += 45;

            if (angle.y < 0) angle.y += 360f;
            if (angle.y > 360) angle.y -= 360f;

            int vx = (int)angle.y;

            vx /= 90;
            vx *= 90;

            GD.m_MyPlayer.SetViewAngle(0, -vx);
        }

        UpdateCamMode();

        return false;
    }
    float m_CamerTimeHit = 0f;
    float m_CamerHitType = 0f;

    public void CamerHit(int type)
    {
        if (type == 1)
        {
            m_CamerTimeHit = Time.time + 0.3f;
            m_CamerHitType = 2f;
        }
        else
        {
            m_CamerTimeHit = Time.time + 0.4f;
            m_CamerHitType = 5f;
        }
    }

    private int m_UpMoveMode = 0;
    public int viewdir = 0;

	// Update is called once per frame
	void Update()
	{
        if (GD.m_MyPlayer == null)
            return;
        if (GD.m_WarRemainTime == 0)
            return;

        if (CNetworkManager.GetInstance().IsConnected() &&
            GD.m_WarRemainTime < FN.WAR_TIME && GD.m_WarRemainTime > 1)
        {
            if (NetMSGManager.MSGSEND_TIME < Time.time)
            {
                NetMSGManager.MSG_TestPing(Time.time);
                if (GD.m_ReportMob == GD.m_MyMob)
                {
                    NetMSGManager.MSGSEND_TIME = Time.time + 5;
                }
                else
                {
                    NetMSGManager.MSGSEND_TIME = Time.time + 15;
                }
            }
        }

        float m_GroundHeight = WorldGeneraterManager.Inst().GetGroundHeight(GD.m_MyPlayer.GetTransFormLocalPos());


        if (m_PickCreateMonsterObject != null)
        {
            bool shortcut = true;

            for (int i = 0; i < UIManager.Inst().m_ShortCut.Length; i++)
            {
                if (UIManager.Inst().m_ShortCut[i].gameObject == UICamera.mRayHitObject)
                {
                    shortcut = false;
                }
            }
            m_PickCreateMonsterObject.SetActive(shortcut);
        }

        if (GD.m_MyPlayer != null)
        {
            if (m_CamerTimeHit != 0)
            {
                float hitD = m_CamerTimeHit - Time.time;

                m_TransMainCam.localEulerAngles = new Vector3(UnityEngine.Random.RandomRange(-m_CamerHitType, m_CamerHitType), UnityEngine.Random.RandomRange(-m_CamerHitType, m_CamerHitType), 0);
                if (hitD < 0 )
                {
                    m_CamerTimeHit = 0;
                    m_TransMainCam.localEulerAngles = Vector3.zero;
                }
            }
            if (m_ViewLocak && GD.m_TargetUser != null)
            {
                Vector3 angle = FN.GetViewMissileAngle360(GD.m_TargetUser.GetTransFormBodyPos(), GD.MyPlayer.GetTransFormBodyPos());
                GD.MyPlayer.SetTargetView(GD.m_TargetUser.GetTransFormBodyPos());
                Inst().SetCameraEulerAngles(new Vector3(m_TransCam.eulerAngles.x, -angle.y, 0), false);

            }
            if (CamViewEvent.m_IsPress)
            {
                if (CamViewEvent.m_dir != Vector2.zero)
                {
                    float x = 0f;
                    float y = 0f;

                    x = CamViewEvent.m_dir.x;
                    y = CamViewEvent.m_dir.y;
                    if (m_ViewLocak && GD.m_TargetUser != null)
                    {
                        x = 0;
                    }

                    Vector3 angle = m_TransCam.localEulerAngles + new Vector3(-y, x, 0);
                    angle.z = 0;

                    if (angle.x < 180 && angle.x > FN.CAM_VIEW_ANGLE_MAXDOWN)
                    {
                        angle.x = FN.CAM_VIEW_ANGLE_MAXDOWN;
                    }
                    if (angle.x > 180 && angle.x < FN.CAM_VIEW_ANGLE_MAXUP)
                    {
                        angle.x = FN.CAM_VIEW_ANGLE_MAXUP;
                    }
                    if (!GD.m_MyPlayer.m_bStateMoveUP)
                    {
                        GD.m_MyPlayer.UpdateViewAngle(angle.x, angle.y);
                    }

                    m_TransCam.localEulerAngles = angle;
                    m_TransCam.eulerAngles = angle;
                }
            }
        }

		if (GD.m_MyPlayer.ActionLoock())
		{
			if(GD.m_MyPlayer.m_HP == 0)
			{
                if (GD.m_MyPlayer.m_AnimationCurrent != Player.ANIMATION.eDeath1 &&
                    GD.m_MyPlayer.m_AnimationCurrent != Player.ANIMATION.eDeath2)
                {
                    GD.m_MyPlayer.PlayAnimation(Player.ANIMATION.eDeath1, true);
                    UIManager.Inst().m_ReviveUI.SetReviveTime();
                    JoyStickEvent.m_Inst.EventCancel();
                    AttackEvent.m_Inst.EventCancel();
                }
			}
			return;
		}

        if (GD.m_WarWatingTime > FN.ServerTick )
        {
            return;
        }

        RaycastHit hitinfo;
        Vector3 hit_point;

        Vector2 _sparcingviewport = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        float unitForwardDist = 2f;
        float createblockDistance = m_AttackDistance;
        if (m_CamMode == 1)
        {
            unitForwardDist += FN.AddCamDist + 0.5f;
            createblockDistance += FN.AddCamDist + 0.5f;
        }
        Player MyTarget = null;
        if (m_AttackWeaponType == 0)
        {
            if (GD.OPTION_AUTOTARGET)
            {
                if (GD.AutoTargetUser != null)
                {
                    float dist = FN.UnitDistance(GD.MyPlayer, GD.AutoTargetUser);
                    if (dist > m_AttackDistance || GD.AutoTargetUser.m_HP <= 0)
                    {
                        GD.AutoTargetUser = null;
                    }
                }
                if (GD.AutoTargetUser != null)
                {
                    MyTarget = GD.AutoTargetUser;
                }
                else
                {
                    MyTarget = FindFrontTarget();
                }
            }
            else
            {
                MyTarget = FindFrontTarget();
            }
        }

        bool updateblockMode = false;
        Vector3 viewpos = m_TransCamPickTile.position;
        Vector3 viewDir = m_TransCamPickTile.TransformDirection(new Vector3(0, 0f, 2f));
        Vector3 viewDirEnd = viewpos + viewDir;
        Vector3 testViewPos = FN.ObstaclesBlockCehckPoint(viewpos, viewDirEnd);
        if ( testViewPos != Vector3.zero )
        {
            updateblockMode = true;
            viewDir.Normalize();
        }
        else
        {
            Vector3 anglemin = FN.GetAngle360ToDiraion(5f, 2f);
            viewDir = m_TransCamPickTile.TransformDirection(new Vector3(0, anglemin.z, anglemin.x));
            viewDirEnd = viewpos + viewDir;
            testViewPos = FN.ObstaclesBlockCehckPoint(viewpos, viewDirEnd);
            if (testViewPos != Vector3.zero)
            {
                updateblockMode = true;
                viewDir.Normalize();
            }

            if (! updateblockMode )
            {
                anglemin = FN.GetAngle360ToDiraion(-10f, 2f);
                viewDir = m_TransCamPickTile.TransformDirection(new Vector3(0, anglemin.z, anglemin.x));
                viewDirEnd = viewpos + viewDir;
                testViewPos = FN.ObstaclesBlockCehckPoint(viewpos, viewDirEnd);
                if (testViewPos != Vector3.zero)
                {
                    updateblockMode = true;
                    viewDir.Normalize();
                }
            }

        }

        if (updateblockMode)
        { 
            int px = (int)(testViewPos.x + viewDir.x * 0.1f + 0.5f);
            int py = (int)(testViewPos.y + viewDir.y * 0.1f + 0.5f);
            int pz = (int)(testViewPos.z + viewDir.z * 0.1f + 0.5f);

            if (WorldGeneraterManager.Inst().VoxelPredictOcclusionAt(px, py, pz) !=0 && WorldGeneraterManager.Inst().CheckTileData(px, py, pz) != 0)
            {
                Vector3 pos = new Vector3(px, py, pz);
                m_PickTest.localPosition = m_PickBoxPos = pos;
                if (!m_PickTest.gameObject.active)
                {
                    m_PickTest.gameObject.SetActive(true);
                }
            }
            else
            {
                px = (int)(testViewPos.x - viewDir.x * 0.1f + 0.5f);
                py = (int)(testViewPos.y - viewDir.y * 0.1f + 0.5f);
                pz = (int)(testViewPos.z - viewDir.z * 0.1f + 0.5f);

                if ( WorldGeneraterManager.Inst().VoxelPredictOcclusionAt(px, py, pz) != 0 &&WorldGeneraterManager.Inst().CheckTileData(px, py, pz) != 0)
                {
                    Vector3 pos = new Vector3(px, py, pz);
                    m_PickTest.localPosition = m_PickBoxPos = pos;
                    if (!m_PickTest.gameObject.active)
                    {
                        m_PickTest.gameObject.SetActive(true);
                    }
                }
                else
                {
                    m_PickTest.localPosition = m_PickBoxPos = Vector3.zero;
                    m_PickTest.gameObject.SetActive(false);
                }
            }
            SetTarget(null);
        }
        else if (MyTarget != null)
        {
            SetTarget(MyTarget.gameObject);
            m_PickTest.localPosition = m_PickBoxPos = Vector3.zero;
            m_PickTest.gameObject.SetActive(false);
        }
        else if (m_AttackWeaponType == 1 && m_AttackPressTime != 0 && (m_AttackPressTime < Time.time))
        {
            if (FN.RaycastForwardUser(m_AttackDistance, _sparcingviewport, GD.m_MyPlayer.gameObject, out hitinfo, out hit_point))
            {
                float isEnemyDist = Vector3.Distance(hitinfo.point, m_TransCam.localPosition);
                GameObject touchedObject = hitinfo.collider.gameObject;
                RaycastHit hitinfo2;
                Vector3 hit_point2;
                if (FN.RaycastForwardTileData(isEnemyDist, _sparcingviewport, out hitinfo2, out hit_point2))
                {
                    SetTarget(null);
                }
                else
                {
                    SetTarget(touchedObject);
                }
            }
            else
            {
                SetTarget(null);
            }


            m_PickTest.localPosition = m_PickBoxPos = Vector3.zero;
            m_PickTest.gameObject.SetActive(false);
        }
        else
        {
            m_PickTest.localPosition = m_PickBoxPos = Vector3.zero;
            m_PickTest.gameObject.SetActive(false);
            SetTarget(null);
            if (m_AttackWeaponType == 1)
            {
                if (FN.RaycastForwardUser(m_AttackDistance, _sparcingviewport, GD.m_MyPlayer.gameObject, out hitinfo, out hit_point))
                {
                    UIManager.Inst().SetMeleeTarget(true);
                }
                else
                {
                    UIManager.Inst().SetMeleeTarget(false);
                }
            }
        }


        if (AttackEvent.m_ATTCK && GD.m_AttackCoolTime < Time.time && GD.m_ImprintMode == 0)
        {
            if (GD.m_MyPlayer.m_bStateMoveUP)
            {
                Vector3 addPos = GD.m_MyPlayer.TransformDirection(Vector3.forward) * 0.1f;
                JumpEventUp(addPos, true);
                GD.m_AttackCoolTime = Time.time + 0.5f;

            }
            else if (m_AttackWeaponType == 0)
            {
                if (MyTarget != null)
                {
                    ushort critical = 0;
                    ushort damage = FN.GetDamage(GD.m_MyPlayer.m_ScoreCritical, GD.m_MyPlayer.m_ScoreAtk, MyTarget.m_ScoreDefense, ref critical);

                    NetMSGManager.MSG_Attack(GD.m_MyMob, 0, 0, MyTarget.m_Mob, damage, critical, GD.m_MyPlayer.GetTransFormLocalPos(), 0, Vector3.zero, GD.m_MyPlayer.GetAttackWeaponeIdx(0));
                    GD.m_AttackCoolTimeMax = 1 / GD.m_MyPlayer.m_AttackSpeed;
                    GD.m_AttackCoolTime = Time.time + GD.m_AttackCoolTimeMax;

                    if (GD.AutoTargetUser == null)
                    {
                        GD.AutoTargetUser = MyTarget;
                    }
                    //근거리 공격
                }
                else if (m_PickTest.localPosition != Vector3.zero)
                {
                    //블록 공격
                    short getmineral = 999;

                    int px = (int)m_PickTest.localPosition.x;
                    int py = (int)m_PickTest.localPosition.y;
                    int pz = (int)m_PickTest.localPosition.z;

                    short tiledata = WorldGeneraterManager.Inst().CheckTileData(px, py, pz);

                    if ( m_BloackAttackCon.ContainsKey(m_PickTest.localPosition) )
                    {
                        BlockAttackSfx block = m_BloackAttackCon[m_PickTest.localPosition];
                        getmineral = block.GetHP();
                        if (getmineral < 999 && py > 1)
                        {
                            getmineral--;
                        }
                    }
                    else
                    {
                        tiledata = WorldGeneraterManager.Inst().CheckTileData(px, py, pz);
                        getmineral = (short)DataManager.Inst().GetTileData(tiledata).nHP;
                        if (getmineral < 999 && py > 1)
                        {
                            getmineral--;
                        }
                    }

                    int mineralIdx = 0;
                    byte tiletype = 0;
                    if (getmineral == 0)
                    {
                        mineralIdx = WorldGeneraterManager.Inst().GetMineralIdx(m_PickTest.localPosition);
                        if (mineralIdx != -1)
                        {
                            UIManager.Inst().AddMateral(WorldGeneraterManager.Inst().CheckTileData(px, py, pz));
                            PlaySfxSound("GetCoin", m_PickTest.localPosition, 1f);
                            GameObject Search = ResourcesManager.Load("Sfx/goldmine");
                            if (Search != null)
                            {
                                GameObject result = FN.CreateGameObject(null, Search, m_PickTest.localPosition);
                                RemoveObjectTime remoteEven = result.GetComponent<RemoveObjectTime>();
                                if (remoteEven == null)
                                {
                                    remoteEven = result.AddComponent<RemoveObjectTime>();
                                }
                                remoteEven.Reset(3f);
                            }
                        }
                        if (tiledata == 105)
                        {
                            tiletype = 1;
                        }
                        else if (tiledata == 106)
                        {
                            tiletype = 3;
                        }
                        else if (tiledata == 107)
                        {
                            tiletype = 5;
                        }

                    }
                    else if (tiledata >= 100)
                    {
                        if (tiledata == 104)
                        {
                            PlaySfxSound("Mining_Fail", m_PickTest.localPosition, 1f);
                        }
                        else
                        {
                            if (tiledata == 105)
                            {
                                tiletype = 1;
                            }
                            else if (tiledata == 106)
                            {
                                tiletype = 3;
                            }
                            else if (tiledata == 107)
                            {
                                tiletype = 5;
                            }
                            PlaySfxSound("Mining", m_PickTest.localPosition, 1f);
                        }
                    }
                    NetMSGManager.MSG_BlockAttack(getmineral, mineralIdx, m_PickTest.localPosition, tiletype);
                    GD.m_AttackCoolTimeMax = 1 / GD.m_MyPlayer.m_AttackSpeed;
                    GD.m_AttackCoolTime = Time.time + GD.m_AttackCoolTimeMax;
                }
                else
                {
                    NetMSGManager.MSG_ActionCast(GD.m_MyMob, GameManager.ACTIONTYPE.eAnimationAttack, GD.m_MyPlayer.GetTransFormLocalPos(), m_TransCam.localEulerAngles.x, m_TransCam.localEulerAngles.y);
                    GD.m_MyPlayer.PlayAnimation(Player.ANIMATION.eAttack1);
                    GD.m_AttackCoolTimeMax = 1 / GD.m_MyPlayer.m_AttackSpeed;
                    GD.m_AttackCoolTime = Time.time + GD.m_AttackCoolTimeMax;
                }
            }
        }

        if (GD.m_MyPlayer != null)
        {
            if (JoyStickEvent.m_IsPress)
            {
                float sParcingX = 0f;
                float sParcingY = 0f;

                sParcingX = JoyStickEvent.m_dir.x;
                sParcingY = JoyStickEvent.m_dir.y;

                if (sParcingY > 0 && !GD.m_MyPlayer.m_bStateMoveUP )
                {
                    if (!ChkeckMoveUpMode())
                    {
                        return;
                    }
                }

                MyUnitMove(sParcingX, sParcingY);

            }
            else
            {
                //이동 중지
                if (GD.m_MyPlayer.IsMove())
                {
                    MyUnitMove(0, 0);
                }
            }

            if (GD.m_MyPlayer.IsMove())
            {
                if (m_MSGMoveTime < Time.time)
                {
                    int mydir = (int)GD.m_MyPlayer.GetTransFormLocalAngle().y;
                    if (mydir < 0)
                    {
                        mydir += 360;
                    }
                    mydir /= 2;
                    NetMSGManager.MSG_Move(GD.m_MyMob, this.m_MyUnitMoveDir, (byte)mydir, m_SendMovePos, GD.m_MyPlayer.GetTransFormLocalPos(),0);
                    m_MSGMoveTime = Time.time + 0.5f;
                    m_SendMovePos = GD.m_MyPlayer.GetTransFormLocalPos();
                }
            }

            //시야 패킷 전송
            if (m_UpdateViewAngleTime < Time.time &&
                m_TransCam.localEulerAngles != m_UpdateViewAngle &&
                !GD.m_MyPlayer.IsMove())
            {
                NetMSGManager.MSG_ActionCast(GD.m_MyMob, GameManager.ACTIONTYPE.eViewAngle, GD.m_MyPlayer.GetTransFormLocalPos(), m_TransCam.localEulerAngles.x, m_TransCam.localEulerAngles.y);
                m_UpdateViewAngle = m_TransCam.localEulerAngles;
                m_UpdateViewAngleTime = Time.time + 0.5f;
            }

        }

    }

    public void PlaySfxSoundPlayCheck(string sound, Vector3 pos, bool myunit)
    {
        if (!GD.OPTION_SOUND)
            return;

        if (pos != Vector3.zero && !FN.IsInCameraDist(pos))
        {
            return;
        }

        int soundid = sound.GetHashCode();

        if (!m_SoundData.ContainsKey(soundid))
        {
            m_SoundData.Add(soundid, Time.time + 0.1f);
        }
        else
        {
            float pdwWaitTime = m_SoundData[soundid];

            if (!myunit && pdwWaitTime > Time.time)
            {
                return;
            }

            m_SoundData[soundid] = Time.time + 0.1f;
        }

        sound = string.Format("Sound/{0}", sound);
        GameObject search = ResourcesManager.Load(sound);

        if (search != null)
        {
            GameObject result = FN.CreateGameObject(null, search, pos);
            RemoveObjectTime remoteEven = result.GetComponent<RemoveObjectTime>();
            if (remoteEven == null)
            {
                remoteEven = result.AddComponent<RemoveObjectTime>();
            }
            return;
        }
    }
    public void PlaySfxSound(string sound, Vector3 pos, float _playtime = 1f)
    {
        if (!GD.OPTION_SOUND)
            return;

        if (pos != Vector3.zero && !FN.IsInCameraDist(pos))
        {
            return;
        }

        sound = string.Format("Sound/{0}", sound);
        GameObject search = ResourcesManager.Load(sound);

        if (search != null)
        {
            GameObject result = FN.CreateGameObject(null, search, pos);
            RemoveObjectTime remoteEven = result.GetComponent<RemoveObjectTime>();
            if (remoteEven == null)
            {
                remoteEven = result.AddComponent<RemoveObjectTime>();
            }
            remoteEven.Reset(_playtime);
            return;
        }

      

    }
    
    public ArrowEvent CreateArrow(Player unit, ushort key, Vector3 pos, float anglex, float angley, ushort tarmob, Vector3 tarpos, int damage)
    {
        GameObject arrow = unit.GetBulletObject();
        string arrowSound = unit.GetBulletHitSound();
        if (arrow == null)
        {
            arrow = ResourcesManager.Load("sfx/ArrowDefault");
            if (arrow == null)
            {
                return null;
            }
        }
        GameObject arrowobj = FN.CreateGameObject(null, arrow, pos);
        if (arrowobj != null)
        {
            ArrowEvent arrEvent = arrowobj.GetComponent<ArrowEvent>();
            if (arrEvent == null)
            {
                arrEvent = arrowobj.AddComponent<ArrowEvent>();
            }
            Vector3 angle = new Vector3(anglex, angley, 0f);
            arrEvent.InitData(unit, key, pos, angle, tarmob, tarpos, damage, arrowSound);
            return arrEvent;
        }
        return null;
    }
    //공격 버튼 눌림
    public void AttackDown()
    {
        m_AttackPressTime = Time.time + GD.ATTACK_PRESS_TIME;
        if (GD.MyPlayer.m_RecallMode)
        {
            UIManager.Inst().Recall();
        }
        if (m_AttackWeaponType == 1)
        {
            GD.m_MyPlayer.AttackAim();
            NetMSGManager.MSG_ActionCast(GD.m_MyMob, GameManager.ACTIONTYPE.eAttackAim, GD.m_MyPlayer.GetTransFormLocalPos(), m_TransCam.localEulerAngles.x, m_TransCam.localEulerAngles.y);
            UIManager.Inst().SetUnitTarget(true);
        }
    }
    public Player FindFrontTarget()
    {
        float viewAngle = GD.m_MyPlayer.GetViewAngle();
        int dir = (int)FN.MainCameraTrans.eulerAngles.y;
        if (dir < 0)
        {
            dir += 360;
        }
        Player MyTarget = null;

        int maxangle = 50;

        float maxdistance = 1000f;

        Vector3 checkpos1 = GD.MyPlayer.GetTransFormBodyPos();

        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (!player.IsAttack(GD.MyPlayer))
            {
                continue;
            }
            float distance = FN.UnitDistance(GD.MyPlayer, player);

			if (distance > m_AttackDistance)
			{
				continue;
			}
            Vector3 playerpos = player.GetTransFormBodyPos();

            if (FN.ObstaclesBlockCehck(checkpos1, playerpos) )
            {
                continue;
            }
            Vector3 angle = -FN.GetViewMissileAngle360(player.GetTransFormLocalPos(), checkpos1);
			if (angle.y < 0)
			{
				angle.y += 360;
			}
			if (angle.y > 360)
			{
				angle.y = angle.y - 360;
			}
			int mindir = dir - (int)angle.y;
			if (mindir < -180)
			{
				mindir += 360;
			}
			else if (mindir > 180)
			{
				mindir -= 360;
			}
			if (mindir < 0)
			{
				mindir = -mindir;
			}

			if (mindir < maxangle && distance < maxdistance)
			{
				maxdistance = distance;
				MyTarget = player;
			}
        }
        return MyTarget;
    }

    public Player[] FindDistanceUser(Player unit, Vector3 pos, Player att_user, float distance)
    {
        Player[] found = new Player[8];
        int cnt = 0;

        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;

            if (!player.IsAttack(att_user))
            {
                continue;
            }

            Vector3 playerpos = player.GetTransFormLocalPos();

            float pdist;

            if (unit == null)
            {
                pdist = Vector3.Distance(playerpos, pos);
                pdist -= player.m_Radius;
            }
            else
            {
                pdist = FN.UnitDistance(unit, player);
            }

            if (pdist > distance)
            {
                continue;
            }

            if (FN.ObstaclesBlockCehck(playerpos, pos))
            {
                continue;
            }
            found[cnt] = player;
            cnt++;
            if (cnt == found.Length)
            {
                break;
            }
        }

        return found;
    }

    public Player FindCircleCollderUser(Vector3 pos, Player att_user)
    {
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (!player.IsAttack(att_user))
            {
                continue;
            }
            float dist = Vector3.Distance(player.GetTransFormLocalPos(), pos);
            if (dist > 10)
            {
                continue;
            }
            if (player.FindCircleCollderUser(pos))
            {
                return player;
            }
            if (player.CheckBoxCollder(pos))
            {
                return player;
            }


        }
        return null;
    }
    public Player FindBoxCollderUser(Vector3 pos, Player att_user)
    {
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (!player.IsAttack(att_user))
            {
                continue;
            }
            float dist = Vector3.Distance(player.GetTransFormLocalPos(), pos);
            if (dist > 10)
            {
                continue;
            }
            if (player.CheckBoxCollder(pos))
            {
                return player;
            }


        }
        return null;
    }

    public void LockTargetSet()
    {
        m_ViewLocak = false;
    }

    public void LockTargetCancel()
    {
        m_ViewLocak = false;
        m_ViewTarget = null;
    }

    private void ResetCamFieldOfView()
    {
        Camera.main.fieldOfView = 65;
        m_CamFieldOfViewTime = Time.time;
    }

    //공격 버튼 올라옴
    public void AttackUP()
    {
        if (m_AttackWeaponType == 1 && m_AttackPressTime != 0f && (m_AttackPressTime < Time.time))
        {
            //원거리 공격
            ResetCamFieldOfView();
            RaycastHit hitinfo;
            Vector3 hit_point;
            float anglex = m_TransCam.localEulerAngles.x;
            float angley = m_TransCam.localEulerAngles.y;
            Vector3 missileT = new Vector3(0, 0, 0);
            float missilespeed = FN.ARROW_SPEED;
            ArrowEvent createArrEvnet = null;

            Vector3 startpos = GD.m_MyPlayer.GetBulletStartPos();
            Vector3 testViewPos = FN.ObstaclesBlockCehckArrowPoint(Camera.main.transform.position, startpos);
            if (testViewPos != Vector3.zero)
            {
                GD.m_MyPlayer.PlayAnimation(Player.ANIMATION.eIdle1, true);
                NetMSGManager.MSG_ActionCast(GD.m_MyMob, GameManager.ACTIONTYPE.eAnimationIdle, GD.m_MyPlayer.GetTransFormLocalPos(), m_TransCam.localEulerAngles.x, m_TransCam.localEulerAngles.y);
                UIManager.Inst().SetUnitTarget(false);
                m_AttackPressTime = 0;
                return;
            }
            if (FN.RaycastForwardTileData(50, Camera.main.transform, out hitinfo, out hit_point))
            {
                missileT = hitinfo.point;

                Vector3 angle = FN.GetViewMissileAngle360(hitinfo.point, startpos);
                anglex = angle.x;
                angley = -angle.y;
            }
            else
            {
                Vector3 dir = Camera.main.transform.TransformDirection(Vector3.forward);
                if (m_CamMode == 1)
                {
                    missileT = startpos + (dir * (FN.ARROW_SPEED - 1f)) + new Vector3(0, 0.5f, 0);
                }
                else
                {
                    missileT = startpos + (dir * (FN.ARROW_SPEED - 1f)) + new Vector3(0, 0.15f, 0);
                }

                Vector3 angle = FN.GetViewMissileAngle360(missileT, startpos);
                anglex = angle.x;
                angley = -angle.y;
            }

            NetMSGManager.MSG_AttackCastUnit(GD.m_MyMob, m_StandoffAttackCount, startpos, anglex, angley);

            createArrEvnet = CreateArrow(GD.m_MyPlayer, m_StandoffAttackCount, startpos, anglex, angley, 0, Vector3.zero, 0);
            GD.m_MyPlayer.AddArrowEvnet(m_StandoffAttackCount, createArrEvnet);

            m_StandoffAttackCount++;
            if (m_StandoffAttackCount > 60000)
            {
                m_StandoffAttackCount = 1;
            }
            GD.m_MyPlayer.PlayAnimation(Player.ANIMATION.eAttack1);
        }
        else if (m_AttackWeaponType == 1)
        {
            GD.m_MyPlayer.PlayAnimation(Player.ANIMATION.eIdle1, true);
            NetMSGManager.MSG_ActionCast(GD.m_MyMob, GameManager.ACTIONTYPE.eAnimationIdle, GD.m_MyPlayer.GetTransFormLocalPos(), m_TransCam.localEulerAngles.x, m_TransCam.localEulerAngles.y);
        }

        UIManager.Inst().SetUnitTarget(false);
        m_AttackPressTime = 0;
    }
    

    byte m_MyUnitMoveDir = 0;            //내 유닛 이동 방향 체크


    public void MyUnitMove(float moveh, float movev)
    {
        if (!GD.MY_UNIT_MOVE)
        {
            return;
        }

        if (GD.MyPlayer.m_HP <= 0)
		{
			return;
		}
		if (moveh != 0 || movev != 0)
		{
			int angleY = (int)(Mathf.Atan2(movev, moveh) / Mathf.PI * 180f - 90f);
			if (angleY < 0)
			{
				angleY += 360;
			}
            angleY /= 2;

            Vector3 pos = GD.m_MyPlayer.GetTransFormLocalPos();
            Vector3 rot = GD.m_MyPlayer.GetTransFormLocalAngle();

            Vector3 moveDir = new Vector3(moveh, 0f, movev);
            if (GD.m_MyPlayer.m_bStateMoveUP)
            {
                Vector3 addPos = Vector3.zero;
                int px = 0;
                int py = 0;
                int pz = 0;

                if (m_UpMoveMode == 0)
                {
                    px = (int)(pos.x + 0.5f);
                    py = (int)(pos.y + 0.5f);
                    pz = (int)(pos.z + 1.5f);
                    addPos = new Vector3(0, 1.5f, 1f);
                }
                else if (m_UpMoveMode == 1)
                {
                    px = (int)(pos.x + 1.5f);
                    py = (int)(pos.y + 0.5f);
                    pz = (int)(pos.z + 0.5f);
                    addPos = new Vector3(1, 1.5f, 0);
                }
                else if (m_UpMoveMode == 2)
                {
                    px = (int)(pos.x + 0.5f);
                    py = (int)(pos.y + 0.5f);
                    pz = (int)(pos.z -0.5f);
                    addPos = new Vector3(0, 1.5f, -1f);
                }
                else if (m_UpMoveMode == 3)
                {
                    px = (int)(pos.x -0.5f);
                    py = (int)(pos.y + 0.5f);
                    pz = (int)(pos.z + 0.5f);
                    addPos = new Vector3(-1, 1.5f, 0);
                }
                else
                {
                    Debug.Log(string.Format("m_UpMoveMode {0}", m_UpMoveMode));
                    JumpEventUp(addPos, false);
                    return;
                }

                int px1 = (int)(GD.m_MyPlayer.GetTransFormLocalPos().x + addPos.x);
                int py1 = (int)(GD.m_MyPlayer.GetTransFormLocalPos().y + addPos.y);
                int pz1 = (int)(GD.m_MyPlayer.GetTransFormLocalPos().z + addPos.z);


                moveDir = new Vector3(moveh, movev, 0f);

                Vector3 checkPos = GD.m_MyPlayer.GetTransFormLocalPos() + GD.m_MyPlayer.TransformDirection(moveDir) + Vector3.down;

                if ( WorldGeneraterManager.Inst().GetTileValue(checkPos) != 0 && moveDir.y < 0)
                {
                    //UP모드 탈출
                    moveDir = new Vector3(moveh, 0f, movev);
                    addPos = GD.m_MyPlayer.TransformDirection(moveDir) * 0.1f;
                    JumpEventUp(addPos, true);
                    m_MoveUpCancelTime = Time.time + 0.2f;
                }
                else if (WorldGeneraterManager.Inst().CheckTileData(px, py + 1, pz) == 0 && WorldGeneraterManager.Inst().CheckTileData(px1, py1, pz1) == 0)
                {
                    Debug.Log(string.Format("m_UpMoveMode {0}", m_UpMoveMode));
                    JumpEventUp(addPos, false);
                    return;
                }
            }

            moveDir.Normalize();
            
            Vector3 camPos = m_TransCam.localEulerAngles;
            if (!GD.m_MyPlayer.m_bStateMoveUP)
            {
                GD.m_MyPlayer.SetTransFormLocalAngle(new Vector3(rot.x, camPos.y, rot.z));
            }
            rot = GD.m_MyPlayer.GetTransFormLocalAngle();

            int dir = (int)rot.y;
            if (dir < 0)
            {
                dir += 360;
            }
            dir /= 2;


            Vector3 movepos = GD.m_MyPlayer.TransformDirection(moveDir) * 3;

            movepos += GD.m_MyPlayer.GetTransFormLocalPos();


            if ( !WorldGeneraterManager.Inst().IsMoveGround(movepos) )
            {
                if (GD.m_MyPlayer.IsMove())
                {
                    m_MyUnitMoveDir = (byte)angleY;
                    GD.m_MyPlayer.MyUnitMove(Vector3.zero, m_MyUnitMoveDir);
                }
                if (m_CreateWallEffect < Time.time)
                {
                    GameObject Search = ResourcesManager.Load("Sfx/walleffect");
                    if (Search != null)
                    {
                        movepos = GD.m_MyPlayer.TransformDirection(moveDir) * 1;
                        movepos += GD.m_MyPlayer.GetTransFormLocalPos() + Vector3.up;
                        GameObject result = FN.CreateGameObject(null, Search, movepos);
                        RemoveObjectTime remoteEven = result.GetComponent<RemoveObjectTime>();
                        if (remoteEven == null)
                        {
                            remoteEven = result.AddComponent<RemoveObjectTime>();
                            remoteEven.Reset(1f);
                        }
                    }
                    m_CreateWallEffect = Time.time + 1f;
                }
                return;
            }
            else
            {                
                m_MyUnitMoveDir = (byte)angleY;
                GD.m_MyPlayer.MyUnitMove(moveDir, m_MyUnitMoveDir);

                if (GD.m_ZoneData.Mode == 2)
                {
                    if (GD.m_ImprintMode == 0)
                    {
                        bool towerIntrude = false;
                        Player towerTarget = null;

                        for (int i = 0; i < 3; i++)
                        {
                            if (GD.m_TowerPlayer[i] == null)
                                continue;

                            if (GD.m_TowerPlayer[i].m_ImprintMob != 0 && GD.m_TowerPlayer[i].m_ImprintMob != GD.m_MyMob)
                                continue;

                            if (GD.m_TowerPlayer[i].m_Team == GD.MyPlayer.m_Team)
                            {
                                continue;
                            }

                            if (FN.UnitDistance(GD.m_MyPlayer, GD.m_TowerPlayer[i]) < 2)
                            {
                                towerIntrude = true;
                                towerTarget = GD.m_TowerPlayer[i];
                            }
                        }
                        UIManager.Inst().SetImprint(towerIntrude, towerTarget);
                    }
                    else if (GD.m_ImprintMode == 2)
                    {
                        UIManager.Inst().CheckImprintPos();
                    }
                }
            }

        }
		else if (GD.m_MyPlayer.IsMove())
		{
            GD.m_MyPlayer.MyUnitMove(Vector3.zero, 0);
            m_MyUnitMoveDir = 0;

            int mydir = (int)GD.m_MyPlayer.GetTransFormLocalAngle().y;
            if (mydir < 0)
            {
                mydir += 360;
            }
            mydir /= 2;

            NetMSGManager.MSG_Move(GD.m_MyMob, this.m_MyUnitMoveDir, (byte)mydir, m_SendMovePos,GD.m_MyPlayer.GetTransFormLocalPos(), 0);
            m_SendMovePos = GD.m_MyPlayer.GetTransFormLocalPos();
        }
    }

    public void LasetTowerView(Vector3 _pos)
    {
         m_TowerViewPos = _pos;
    }

    public void AddTeamExp(int team, int exp)
    {
        exp = exp * FN.TOWER_TEAM_EXP / 100;

        if (exp == 0 || team == 2)
        {
            return;
        }

        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (!player.m_IsUser)
            {
                continue;
            }
            if (player.m_Team != team)
            {
                continue;
            }
            player.AddExp(exp);
        }
    }


    private void LateUpdate()
    {
        if (m_CamFieldOfViewTime != 0)
        {
            float addtime = (Time.time - m_CamFieldOfViewTime) * 20f;
            if (addtime > 1f)
            {
                addtime = 1f;
                m_CamFieldOfViewTime = 0;
            }
            float vv = Mathf.Lerp(m_CamFieldOfView, 65, addtime);
            Camera.main.fieldOfView = vv;
        }

        if (GD.m_RoomState == ROOM_STATE.ROOM_STATE_RESULT && m_TowerViewPos != Vector3.zero)
        {
            Vector3 pos = m_TowerViewPos;
            m_TransCam.localPosition = pos + new Vector3(5f, 6f, 0);
            m_TransCam.LookAt(m_TowerViewPos);

            m_SkyBox.localPosition = new Vector3(pos.x, m_SkyBoxHeight, pos.z);
        }
        else if (GD.m_MyPlayer != null)
        {
            Vector3 pos;
            if ((GD.m_ZoneData.Mode == 2 || GD.m_ZoneData.Mode == 1) && GD.m_WarTowerViewTime != 0)
            {
                //타워로 시점 변환
                if (GD.m_WarTowerViewStep == 1)
                {
                    pos = GD.m_TowerPlayer[1].GetTransFormLocalPos();
                }
                else if (GD.m_WarTowerViewStep == 2)
                {
                    Vector3 spos = GD.m_TowerPlayer[1].GetTransFormLocalPos();

                    Vector3 mypos = GD.m_MyPlayer.GetTransFormLocalPos();
                    Vector3 ptm3 = GD.m_TowerPlayer[0].GetTransFormLocalPos();
                    Vector3 ptm4 = GD.m_TowerPlayer[2].GetTransFormLocalPos();

                    float dist1 = Vector3.Distance(mypos, ptm3);
                    float dist2 = Vector3.Distance(mypos, ptm4);

                    float vv = (GD.m_WarTowerViewTime - Time.time) / 3f;
                    if (dist1 < dist2)
                    {
                        pos = Vector3.Lerp(ptm3, spos, vv);
                    }
                    else
                    {
                        pos = Vector3.Lerp(ptm4, spos, vv);
                    }

                }
                else if (GD.m_WarTowerViewStep == 3)
                {
                    Vector3 mypos = GD.m_MyPlayer.GetTransFormLocalPos();
                    Vector3 ptm3 = GD.m_TowerPlayer[0].GetTransFormLocalPos();
                    Vector3 ptm4 = GD.m_TowerPlayer[2].GetTransFormLocalPos();

                    float dist1 = Vector3.Distance(mypos, ptm3);
                    float dist2 = Vector3.Distance(mypos, ptm4);

                    float vv = (GD.m_WarTowerViewTime - Time.time) / 3f;
                    if (dist1 < dist2)
                    {
                        pos = Vector3.Lerp(mypos, ptm3, vv);
                    }
                    else
                    {
                        pos = Vector3.Lerp(mypos, ptm4, vv);
                    }

                }
                else
                {
                    pos = GD.m_MyPlayer.GetTransFormLocalPos();
                }

                if (GD.m_WarTowerViewStep >= 1 && GD.m_WarTowerViewStep <= 3)
                {
                    m_TransCam.localPosition = pos + new Vector3(5f, 6f, 0);
                    m_TransCam.LookAt(pos);
                    m_SkyBox.localPosition = new Vector3(pos.x, m_SkyBoxHeight, pos.z);
                    m_CamEulerAngles = m_TransCam.eulerAngles;
                }
                else if (GD.m_WarTowerViewStep == 4)
                {
                    float vv = (GD.m_WarTowerViewTime - Time.time) / 2f;
                    m_TransCam.localPosition = pos + Vector3.Lerp(FN.CAM_EYE_POS, new Vector3(5f, 6f, 0), vv);

                    Vector3 viewAngle;
                    if (GD.MyPlayer.m_Team == 0)
                    {
                        viewAngle = GD.m_ZoneData.TeamAAngle;
                        float addvv = viewAngle.x - m_CamEulerAngles.x;
                        if (addvv > 180)
                        {
                            viewAngle.x -= 360;
                        }
                        if (addvv < 180)
                        {
                            viewAngle.x += 360;
                        }
                        addvv = viewAngle.y - m_CamEulerAngles.y;
                        if (addvv > 180)
                        {
                            viewAngle.y -= 360;
                        }
                        if (addvv < 180)
                        {
                            viewAngle.y += 360;
                        }
                    }
                    else
                    {
                        viewAngle = GD.m_ZoneData.TeamBAngle;
                        float addvv = viewAngle.x - m_CamEulerAngles.x;
                        if (addvv > 180)
                        {
                            viewAngle.x -= 360;
                        }
                        if (addvv < 180)
                        {
                            viewAngle.x += 360;
                        }
                        addvv = viewAngle.y - m_CamEulerAngles.y;
                        if (addvv > 180)
                        {
                            viewAngle.y -= 360;
                        }
                        if (addvv < 180)
                        {
                            viewAngle.y += 360;
                        }
                    }
                    if (viewAngle.x > 180) viewAngle.x -= 360;
                    if (viewAngle.x < -180) viewAngle.x = 360;

                    if (viewAngle.y > 180) viewAngle.y -= 360;
                    if (viewAngle.y < -180) viewAngle.y = 360;

                    m_TransCam.eulerAngles = Vector3.Lerp(viewAngle, m_CamEulerAngles, vv);
                    m_SkyBox.localPosition = new Vector3(pos.x, m_SkyBoxHeight, pos.z);
                }
                else
                {
                    pos = GD.m_MyPlayer.GetTransFormLocalPos() + FN.CAM_EYE_POS;
                    m_TransCam.localPosition = pos;
                    m_SkyBox.localPosition = new Vector3(pos.x, m_SkyBoxHeight, pos.z);
                }
                
                if (GD.m_WarTowerViewTime < Time.time)
                {
                    if (GD.m_WarTowerViewStep == 1)
                    {
                        GD.m_WarTowerViewTime += 3f;
                    }
                    else if (GD.m_WarTowerViewStep == 2)
                    {
                        GD.m_WarTowerViewTime += 3f;
                    }
                    else if (GD.m_WarTowerViewStep == 3)
                    {
                        GD.m_WarTowerViewTime += 2f;
                    }
                    else if (GD.m_WarTowerViewStep == 4)
                    {
                        GD.m_WarTowerViewTime += 1f;
                    }
                    GD.m_WarTowerViewStep++;
                    if (GD.m_WarTowerViewStep == 5)
                    {
                        GD.m_WarTowerViewTime = 0;
                        UIManager.Inst().ShowMainUI(true);
                        Camera.main.transform.localPosition = FN.CAM_ADD_POS;
                        if (GD.MyPlayer.m_Team == 0)
                        {
                            SetCameraEulerAngles(GD.m_ZoneData.TeamAAngle, true);
                        }
                        else
                        {
                            SetCameraEulerAngles(GD.m_ZoneData.TeamBAngle, true);
                        }
                    }
                    else
                    {
                        Camera.main.transform.localPosition = FN.CAM_ADD_POS * 2;
                    }
                

                }
            }
            else if (GD.m_ZoneData.Mode == 3 && GD.m_WarTowerViewTime != 0)
            {
                if (GD.m_WarTowerViewStep == 1)
                {
                    if (GD.MyPlayer.m_Team == 0)
                    {
                        pos = GD.m_ZoneData.TeamAView1;
                        m_TransCam.LookAt(GD.m_ZoneData.TeamALock);
                    }
                    else
                    {
                        pos = GD.m_ZoneData.TeamBView1;
                        m_TransCam.LookAt(GD.m_ZoneData.TeamBLock);
                    }
                }
                else if (GD.m_WarTowerViewStep == 2)
                {
                    float vv = (GD.m_WarTowerViewTime - Time.time) / 3f;

                    if (GD.MyPlayer.m_Team == 0)
                    {
                        pos = Vector3.Lerp(GD.m_ZoneData.TeamAView2, GD.m_ZoneData.TeamAView1, vv);
                    }
                    else
                    {
                        pos = Vector3.Lerp(GD.m_ZoneData.TeamBView2, GD.m_ZoneData.TeamBView1, vv);
                    }
                }
                else if (GD.m_WarTowerViewStep == 3)
                {
                    Vector3 mypos = GD.m_MyPlayer.GetTransFormLocalPos();

                    float vv = (GD.m_WarTowerViewTime - Time.time) / 3f;

                    if (GD.MyPlayer.m_Team == 0)
                    {
                        pos = Vector3.Lerp(GD.m_ZoneData.TeamAView3, GD.m_ZoneData.TeamAView2, vv);
                    }
                    else
                    {
                        pos = Vector3.Lerp(GD.m_ZoneData.TeamBView3, GD.m_ZoneData.TeamBView2, vv);
                    }    
                }
                else
                {
                    Vector3 mypos = GD.m_MyPlayer.GetTransFormLocalPos();

                    float vv = (GD.m_WarTowerViewTime - Time.time) / 2f;

                    if (GD.MyPlayer.m_Team == 0)
                    {
                        pos = Vector3.Lerp(mypos, GD.m_ZoneData.TeamAView3, vv);
                    }
                    else
                    {
                        pos = Vector3.Lerp(mypos, GD.m_ZoneData.TeamBView3, vv);
                    }  
                }

                if (GD.m_WarTowerViewStep >= 1 && GD.m_WarTowerViewStep <= 3)
                {
                    m_TransCam.localPosition = pos + new Vector3(5f, 6f, 0);
                    m_SkyBox.localPosition = new Vector3(pos.x, m_SkyBoxHeight, pos.z);
                    m_CamEulerAngles = m_TransCam.eulerAngles;
                }
                else if (GD.m_WarTowerViewStep == 4)
                {
                    float vv = (GD.m_WarTowerViewTime - Time.time) / 2f;
                    m_TransCam.localPosition = pos + Vector3.Lerp(FN.CAM_EYE_POS, new Vector3(5f, 6f, 0), vv);

                    Vector3 viewAngle;

                    if (GD.MyPlayer.m_Team == 0)
                    {
                        viewAngle = GD.m_ZoneData.TeamAAngle;
                        float addvv = viewAngle.x - m_CamEulerAngles.x;
                        if (addvv > 180)
                        {
                            viewAngle.x -= 360;
                        }
                        if (addvv < -180)
                        {
                            viewAngle.x += 360;
                        }
                        addvv = viewAngle.y - m_CamEulerAngles.y;
                        if (addvv > 180)
                        {
                            viewAngle.y -= 360;
                        }
                        if (addvv < -180)
                        {
                            viewAngle.y += 360;
                        }
                    }
                    else
                    {
                        viewAngle = GD.m_ZoneData.TeamBAngle;

                        if (viewAngle.x < 0) viewAngle.x += 360;
                        if (viewAngle.y < 0) viewAngle.y += 360;

                        float addvv = viewAngle.x - m_CamEulerAngles.x;
                        if (addvv > 180)
                        {
                            viewAngle.x -= 360;
                        }
                        if (addvv < -180)
                        {
                            viewAngle.x += 360;
                        }
                        addvv = viewAngle.y - m_CamEulerAngles.y;
                        if (addvv > 180)
                        {
                            viewAngle.y -= 360;
                        }
                        if (addvv < -180)
                        {
                            viewAngle.y += 360;
                        }
                    }
                        

                    m_TransCam.eulerAngles = Vector3.Lerp(viewAngle, m_CamEulerAngles, vv);
                    m_SkyBox.localPosition = new Vector3(pos.x, m_SkyBoxHeight, pos.z);
                }
                else
                {
                    pos = GD.m_MyPlayer.GetTransFormLocalPos() + FN.CAM_EYE_POS;
                    m_TransCam.localPosition = pos;
                    m_SkyBox.localPosition = new Vector3(pos.x, m_SkyBoxHeight, pos.z);
                }
                if (GD.m_WarTowerViewTime < Time.time)
                {
                    if (GD.m_WarTowerViewStep == 1)
                    {
                        GD.m_WarTowerViewTime += 3f;
                    }
                    else if (GD.m_WarTowerViewStep == 2)
                    {
                        GD.m_WarTowerViewTime += 3f;
                    }
                    else if (GD.m_WarTowerViewStep == 3)
                    {
                        GD.m_WarTowerViewTime += 2f;
                    }
                    else if (GD.m_WarTowerViewStep == 4)
                    {
                        GD.m_WarTowerViewTime += 1f;
                    }
                    GD.m_WarTowerViewStep++;
                    if (GD.m_WarTowerViewStep == 5)
                    {
                        GD.m_WarTowerViewTime = 0;
                        UIManager.Inst().ShowMainUI(true);
                        Camera.main.transform.localPosition = FN.CAM_ADD_POS;
                        if (GD.MyPlayer.m_Team == 0)
                        {
                            SetCameraEulerAngles(GD.m_ZoneData.TeamAAngle, true);
                            GD.m_MyPlayer.UpdateViewAngle(GD.m_ZoneData.TeamAAngle.x, GD.m_ZoneData.TeamAAngle.y);
                        }
                        else
                        {
                            SetCameraEulerAngles(GD.m_ZoneData.TeamBAngle, true);
                            GD.m_MyPlayer.UpdateViewAngle(GD.m_ZoneData.TeamBAngle.x, GD.m_ZoneData.TeamBAngle.y);
                        }
                    }
                    else
                    {
                        Camera.main.transform.localPosition = FN.CAM_ADD_POS * 2;
                    }
                }
            }
            else
            {
                pos = GD.m_MyPlayer.GetTransFormLocalPos() + FN.CAM_EYE_POS;
                float dd = Vector3.Distance(m_TransCam.localPosition, pos);
                if (dd > 0.05f)
                {
                    float addtime = Time.deltaTime * 15f;
                    if (addtime > 1)
                        addtime = 1;
                    m_TransCam.localPosition = Vector3.Lerp(m_TransCam.localPosition, pos, addtime);
                }
                else
                {
                    m_TransCam.localPosition = pos;
                }
                m_SkyBox.localPosition = new Vector3(pos.x, m_SkyBoxHeight, pos.z);
            }
        }

        m_SkyBox.localEulerAngles += new Vector3(0, Time.deltaTime * 0.33f, 0);
    }
    
    public void SetCamPos(Vector3 _pos)
    {
        m_TransCam.localPosition = _pos;
    }
    public void JumpEvent()
    {
        if (GD.MyPlayer.m_RecallMode)
        {
            UIManager.Inst().Recall();
        }

        if (GD.m_MyPlayer.IsGround())
        {
            RaycastHit hitinfo;
            Vector3 hit_point;
            Vector3 pos = GD.m_MyPlayer.GetTransFormLocalPos();
            if (FN.RaycastForwardTileData(0.7f, m_TransCam, out hitinfo, out hit_point))
            {
                int px = 0;
                int py = 0;
                int pz = 0;

                px = (int)(hitinfo.point.x + hit_point.x * 0.1f + 0.5f);
                pz = (int)(hitinfo.point.z + hit_point.z * 0.1f + 0.5f);

                int tilex = 0;
                int tiley = 0;
                int tilez = 0;

                tilex = px;
                tilez = pz;
                tiley = (int)(pos.y + 0.5f);


                Vector3 viewPoint = -FN.GetAngle360ToDiraion(new Vector3((int)pos.x, (int)pos.y, (int)pos.z), new Vector3(tilex, tiley, tilez));
                viewPoint.y = viewPoint.y + 90+45;

                if (viewPoint.y < 0) viewPoint.y += 360f;
                if (viewPoint.y > 360) viewPoint.y -= 360f;

                int mode = (int)(m_TransMainCam.eulerAngles.y);

                if (mode >= 45 && mode < 135)
                {
                    mode = 1;
                }
                else if (mode >= 135 && mode < 225)
                {
                    mode = 2;
                }
                else if (mode >= 225 && mode < 315)
                {
                    mode = 3;
                }
                else
                {
                    mode = 0;
                }

                if (mode == 0)
                {
                    m_UpMoveMode = 0;
                }
                else if (mode == 1)
                {
                    m_UpMoveMode = 1;
                }
                else if (mode == 2)
                {
                    m_UpMoveMode = 2;
                }
                else if (mode == 3)
                {
                    m_UpMoveMode = 3;
                }


                short tiledata1 = WorldGeneraterManager.Inst().CheckTileData(tilex, tiley, tilez);
                short tiledata2 = WorldGeneraterManager.Inst().CheckTileData(tilex, tiley + 1, tilez);
                short tiledata3 = WorldGeneraterManager.Inst().CheckTileData(tilex, tiley + 2, tilez);

                if (tiledata1 == 0 ||
                    tiledata2 == 0 ||
                    tiledata3 == 0)
                {
                    int mydir = (int)GD.m_MyPlayer.GetViewAngle();
                    if (mydir < 0)
                    {
                        mydir += 360;
                    }
                    mydir /= 2;

                    NetMSGManager.MSG_Move(GD.m_MyMob, this.m_MyUnitMoveDir, (byte)mydir, pos, pos,1);
                    GD.m_MyPlayer.JumpEvent();
                    m_SendMovePos = pos;
                }
                else
                {
                    m_JumpPressTime = Time.time + FN.MOVE_UP_TIME;
                }
                return;
            }

            int mydir2 = (int)GD.m_MyPlayer.GetTransFormLocalAngle().y;
            if (mydir2 < 0)
            {
                mydir2 += 360;
            }
            mydir2 /= 2;

            NetMSGManager.MSG_Move(GD.m_MyMob, this.m_MyUnitMoveDir, (byte)mydir2, pos, pos,1);
            GD.m_MyPlayer.JumpEvent();
            m_SendMovePos = pos;
        }
    }

    public void JumpEventUp(Vector3 addPos, bool cancel)
    {
        if (GD.m_MyPlayer.m_bStateMoveUP)
        {
            Vector3 jumooPos = GD.m_MyPlayer.GetTransFormLocalPos() + addPos;
            if ( !cancel)
            {
                if (WorldGeneraterManager.Inst().GetTileValue(jumooPos) != 0)
                {
                    jumooPos = GD.m_MyPlayer.GetTransFormLocalPos();
                    addPos = Vector3.zero;
                }

                if (InBoxUnitTest(GD.m_MyPlayer, jumooPos))
                {
                    jumooPos = GD.m_MyPlayer.GetTransFormLocalPos();
                    addPos = Vector3.zero;
                }
            }
            GD.m_MyPlayer.ShowWeapone(3);
            NetMSGManager.MSG_ActionCast(GD.m_MyMob, GameManager.ACTIONTYPE.eSetMoveUPCancel, GD.m_MyPlayer.GetTransFormLocalPos() + addPos, m_TransCam.localEulerAngles.x, m_TransCam.localEulerAngles.y);
            GD.m_MyPlayer.SetTransFormLocalPos(jumooPos);
            UpdateCamMode();
        }
        else if (m_JumpPressTime != 0)
        {
            Vector3 pos = GD.m_MyPlayer.GetTransFormLocalPos();

            int mydir = (int)GD.m_MyPlayer.GetTransFormLocalAngle().y;
            if (mydir < 0)
            {
                mydir += 360;
            }
            mydir /= 2;

            NetMSGManager.MSG_Move(GD.m_MyMob, this.m_MyUnitMoveDir, (byte)mydir, pos, pos, 1);
            GD.m_MyPlayer.JumpEvent();
            m_SendMovePos = pos;
        }
        m_JumpPressTime = 0;
    }

    public void RemoveTarget(Player pPlayer)
    {
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            player.RemoveTarget(pPlayer);
            player.RemoveExpAggro(pPlayer.m_Mob);
        }
    }

	public void RemoveMob(int mob, bool delete = false)
	{
        RemoveMonsterAI(mob);

        if (!m_MobCon.ContainsKey(mob))
        {
            return;
        }
        Player player = m_MobCon[mob];

        RemoveTarget(player);
        if (GD.m_ZoneData.Mode == 2)
        {
            bool towerVer = false;
            Player towerTarget = null;
            for (int i = 0; i < 3; i++)
            {
                if (GD.m_TowerPlayer[i] == null)
                    continue;

                if (GD.m_TowerPlayer[i].m_ImprintMob == mob)
                {
                    GD.m_TowerPlayer[i].m_ImprintMob = 0;
                    if (GD.m_ReportMob == GD.m_MyMob)
                    {
                        NetMSGManager.MSG_Imprint(GD.m_MyMob, GD.m_TowerPlayer[i].m_Mob, 0);
                    }

                }
            }
            player.m_HP = 0;
        }
        player.RemoveMob(delete);
        m_MobCon.Remove(mob);
	}

    public Player FindMob(int mob)
    {
        if (!m_MobCon.ContainsKey(mob))
        {
            return null;
        }

        if (m_MobCon[mob] == null)
        {
            return null;
        }
        return m_MobCon[mob];
    }

    public void TowerHPRegen(int versus, int deathLevel)
    {
        if (versus == 2)
        {
            //중립 지역은 회복 불가
            return;
        }
        for (int i = 0; i < GD.m_TowerPlayer.Length; i++)
        {
            if (GD.m_TowerPlayer[i] == null)
            {
                continue;
            }
            if (GD.m_TowerPlayer[i].m_HP <= 0)
            {
                //죽은 타워 회복 불가능
                continue;
            }
            if (GD.m_TowerPlayer[i].m_HP == GD.m_TowerPlayer[i].m_MaxHP)
            {
                continue;
            }
            if (GD.m_TowerPlayer[i].m_Team == versus)
            {
                int maxHP = GD.m_TowerPlayer[i].m_MaxHP;
                int add = maxHP * (deathLevel + 1) / 200;
                int newHP = GD.m_TowerPlayer[i].m_HP;
                newHP += add;

                if (newHP > maxHP)
                {
                    newHP = maxHP;
                }
                GD.m_TowerPlayer[i].UpdateAddHP(add, newHP, maxHP);
            }
        }
    }

    public void RemoveMonster(int mob)
    {
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (player.m_HP <= 0)
                continue;
            if (player.m_OwnerMob != mob)
                continue;
            if (player.m_AIProc == null)
                continue;
            player.m_AIProc.RemoveSet();
        }   
    }

    public int OwnerMobCnt(int mob)
    {
        int cnt = 0;
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (player.m_HP <= 0)
                continue;
            if (player.m_OwnerMob == mob)
            {
                cnt++;
            }
        }
        return cnt;
    }

    public Player FindUserTarget(Player _Target)
    {
        Player MyTarget = null;
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;

            if (!player.m_IsUser )
            {
                continue;
            }

            if (player.m_HP <= 0)
            {
                continue;
            }

            if (!player.m_Live)
            {
                continue;
            }

            float distance = FN.UnitDistance(player, _Target);

            if (distance > 1f)
            {
                continue;
            }
            return player;
        }

       
        return MyTarget;
    }

    public Player FindAttackTarget(Player att_Unit, float maxDist, Player pOwner = null, float returnrange = 0)
	{
		Player MyTarget = null;
		float maxdistance = maxDist;
        float returnDist = returnrange;

        Vector3 checkpos1 = att_Unit.GetTransFormLocalHeadPos();
		foreach (KeyValuePair<int, Player> iter in m_MobCon)
		{
			Player player = iter.Value;

			if (!player.IsAttack(att_Unit))
			{
				continue;
			}

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }

                      

            float distance = FN.UnitDistance(att_Unit, player);

			if (distance < maxdistance)
			{
                Vector3 playerpos = player.GetTransFormBodyPos();
              
                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }
                maxdistance = distance;
				MyTarget = player;
			}

		}
		return MyTarget;
	}

    public Player FindAttackTargetSkipNeutrality(Player att_Unit, float maxDist, Player pOwner = null, float returnrange = 0)
    {
        Player MyTarget = null;
        float maxdistance = maxDist;
        float returnDist = returnrange;

        Vector3 checkpos1 = att_Unit.GetTransFormLocalHeadPos();
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (!player.m_IsUser)
            {
                continue;
            }

            if (!player.IsAttack(att_Unit))
            {
                continue;
            }

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }



            float distance = FN.UnitDistance(att_Unit, player);

            if (distance < maxdistance)
            {
                Vector3 playerpos = player.GetTransFormBodyPos();

                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }

                maxdistance = distance;
                MyTarget = player;
            }
        }

        if (MyTarget != null)
        {
            return MyTarget;
        }

        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (player.m_IsUser)
            {
                continue;
            }

            if (player.m_Team == 2)
            {
                continue;
            }

            if (!player.IsAttack(att_Unit))
            {
                continue;
            }

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }



            float distance = FN.UnitDistance(att_Unit, player);

            if (distance < maxdistance)
            {
                Vector3 playerpos = player.GetTransFormBodyPos();

                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }

                maxdistance = distance;
                MyTarget = player;
            }

        }
        return MyTarget;
    }

    public Player FindAttackTargetUser(Player att_Unit, float maxDist, Player pOwner = null, float returnrange = 0)
    {
        Player MyTarget = null;
        float maxdistance = maxDist;
        float returnDist = returnrange;

        Vector3 checkpos1 = att_Unit.GetTransFormLocalHeadPos();
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (!player.m_IsUser)
            {
                continue;
            }

            if (!player.IsAttack(att_Unit))
            {
                continue;
            }

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }



            float distance = FN.UnitDistance(att_Unit, player);

            if (distance < maxdistance)
            {
                Vector3 playerpos = player.GetTransFormBodyPos();

                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }

                maxdistance = distance;
                MyTarget = player;
            }
        }

        if (MyTarget != null)
        {
            return MyTarget;
        }

        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (player.m_IsUser)
            {
                continue;
            }

            if (!player.IsAttack(att_Unit))
            {
                continue;
            }

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }



            float distance = FN.UnitDistance(att_Unit, player);

            if (distance < maxdistance)
            {
                Vector3 playerpos = player.GetTransFormBodyPos();

                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }

                maxdistance = distance;
                MyTarget = player;
            }

        }
        return MyTarget;
    }

    public Player FindAttackTargetOnlyTower(Player att_Unit, float maxDist, Player pOwner = null)
    {
        Player MyTarget = null;
        float maxdistance = maxDist;
        float returnDist = maxDist;

        Vector3 checkpos1 = att_Unit.GetTransFormLocalHeadPos();

        for (int i = 0; i < GD.m_TowerPlayer.Length; i++)
        {
            Player player = GD.m_TowerPlayer[i];
            if (player == null)
            {
                continue;
            }
            if (!player.IsAttack(att_Unit))
            {
                continue;
            }

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }

            float distance = FN.UnitDistance(att_Unit, player);

            if (distance < maxdistance)
            {
                Vector3 playerpos = player.GetTransFormBodyPos();

                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }

                maxdistance = distance;
                MyTarget = player;
            }
        }

        if (MyTarget != null)
        {
            return MyTarget;
        }


        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (!player.IsAttack(att_Unit))
            {
                continue;
            }

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }

            float distance = FN.UnitDistance(att_Unit, player);

            if (distance < maxdistance)
            {
                Vector3 playerpos = player.GetTransFormBodyPos();

                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }

                maxdistance = distance;
                MyTarget = player;
            }
        }


        return MyTarget;
    }
    public Player FindAttackTargetTower(Player att_Unit, float maxDist, Player pOwner = null, float returnrange = 0)
    {
        Player MyTarget = null;
        float maxdistance = maxDist;
        float returnDist = returnrange;

        Vector3 checkpos1 = att_Unit.GetTransFormLocalHeadPos();

        for (int i = 0; i < GD.m_TowerPlayer.Length; i++)
        {
            Player player = GD.m_TowerPlayer[i];
            if (player == null)
            {
                continue;
            }
            if (!player.IsAttack(att_Unit))
            {
                continue;
            }

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }

            float distance = FN.UnitDistance(att_Unit, player);

            if (distance < maxdistance)
            {
                Vector3 playerpos = player.GetTransFormBodyPos();

                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }

                maxdistance = distance;
                MyTarget = player;
            }
        }

        if (MyTarget != null)
        {
            return MyTarget;
        }


        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (!player.IsAttack(att_Unit))
            {
                continue;
            }

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }

            float distance = FN.UnitDistance(att_Unit, player);

            if (distance < maxdistance)
            {
                Vector3 playerpos = player.GetTransFormBodyPos();
                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }

                maxdistance = distance;
                MyTarget = player;
            }
        }
        return MyTarget;
    }


    public Player FindAttackTargetAir(Player att_Unit, float maxDist, Player pOwner = null, float returnrange = 0)
	{
		Player MyTarget = null;
		float maxdistance = maxDist;
        float returnDist = returnrange;
        Vector3 checkpos1 = att_Unit.GetTransFormLocalHeadPos();
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
		{
			Player player = iter.Value;
			if (player.m_IsUser)
			{
				continue;
			}
			if (player.m_stMonsterData.Move_Type == 0)
			{
				continue;
			}
			if (!player.IsAttack(att_Unit))
			{
				continue;
			}

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }

			float distance = FN.UnitDistance(att_Unit, player);
			if (distance < maxdistance)
			{
                Vector3 playerpos = player.GetTransFormBodyPos();

                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }

				maxdistance = distance;
				MyTarget = player;
			}
		}
		return MyTarget;
	}

    public Player FindAttackTargetGround(Player att_Unit, float maxDist, Player pOwner = null, float returnrange = 0)
    {
        Player MyTarget = null;
        float maxdistance = maxDist;
        float returnDist = returnrange;

        Vector3 checkpos1 = att_Unit.GetTransFormLocalHeadPos();
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {
            Player player = iter.Value;
            if (!player.m_IsUser && player.m_stMonsterData.Move_Type != 0)
            {
                continue;
            }
            if (!player.IsAttack(att_Unit))
            {
                continue;
            }

            if (pOwner != null)
            {
                if (FN.UnitDistance(player, pOwner) >= returnDist)
                {
                    continue;
                }
            }

            float distance = FN.UnitDistance(att_Unit, player);
            if (distance < maxdistance)
            {
                Vector3 playerpos = player.GetTransFormBodyPos();

                if (FN.ObstaclesBlockCehck(checkpos1, playerpos))
                {
                    continue;
                }

                maxdistance = distance;
                MyTarget = player;
            }
        }
        return MyTarget;
    }

	public Player FindStraightTarget(float maxDist, ref Vector3 Hitpos)
	{
        int layerM = 0;

        if (GD.m_MyPlayer.gameObject.layer == LayerMask.NameToLayer("Versus1") || GD.m_MyPlayer.gameObject.layer == LayerMask.NameToLayer("Versus1Over"))
        {
            layerM = 1 << LayerMask.NameToLayer("Versus2") | 1 << LayerMask.NameToLayer("Versus3") | 1 << LayerMask.NameToLayer("Versus2Over");
        }
        else
        {
            layerM = 1 << LayerMask.NameToLayer("Versus1") | 1 << LayerMask.NameToLayer("Versus3") | 1 << LayerMask.NameToLayer("Versus1Over");
        }

        Vector3 fwd = m_TransCam.TransformDirection(Vector3.forward);
        List<RaycastHit> list = Physics.RaycastAll(m_TransCam.localPosition, fwd, maxDist, layerM).ToList();
        list = list.OrderBy(hit => hit.distance).ToList();

        if (list.Count > 0)
        {
            RaycastHit hit = list.First();
            Hitpos = hit.point;
	        return hit.collider.gameObject.GetComponent<Player>();
        }
        return null;
    }

    private void SendNextMovePos(float angle)
	{
        float movetime = 1f;
		angle = (m_TransCam.localPosition.y) / 180 * Mathf.PI;
		float movedist = GD.m_MyPlayer.m_MoveSpeed * movetime;
        Vector3 result = FN.GetAngle360ToDiraion(angle, movedist) + GD.m_MyPlayer.GetTransFormLocalPos();
	}

    private void UpdateReportUser()
    {
        ushort minnet = 30000;
		for (int i = 0; i < GD.m_UserSession.Length; i++)
		{
            if ( GD.m_UserSession[i] >= FN.MAX_USER )
            {
                continue;
            }
			if (GD.m_UserNetState[i] == 0)
			{
				continue;
			}
			if (GD.m_UserNetState[i] < minnet && GD.m_UserSession[i] != 0)
			{
				GD.m_ReportMob = GD.m_UserSession[i];
				minnet = GD.m_UserNetState[i];
			}
		}

		if (GD.m_ReportMob == 0)
		{
			for (int j = 0; j < GD.m_UserSession.Length; j++)
			{
                if (GD.m_UserSession[j] >= FN.MAX_USER)
                {
                    continue;
                }
				if (GD.m_UserSession[j] != 0)
				{
					GD.m_ReportMob = GD.m_UserSession[j];
					break;
				}
			}
		}
    }

    private void SendAIData(ushort mob)
    {
        MSG_CastBotInfo tempdata = default(MSG_CastBotInfo);
        tempdata = new MSG_CastBotInfo();
        FN.NewStruct(ref tempdata);

        int maxLen = m_UserAIList.Count;

        if (maxLen <= 10)
        {
            int cnt = 0;
            foreach (KeyValuePair<int, AIUserProc> iter in m_UserAIList)
            {
                iter.Value.GetUserInfo(ref tempdata.AIMob[cnt], ref tempdata.AIMode[cnt], ref tempdata.TowerMob[cnt], ref tempdata.MoveMob[cnt], ref tempdata.AttackMob[cnt], ref tempdata.ptstart[cnt], ref tempdata.ptend[cnt], ref tempdata.ptstep[cnt], ref tempdata.TarPosX[cnt], ref tempdata.TarPosY[cnt], ref tempdata.TarPosZ[cnt], ref tempdata.Hp[cnt]);
                cnt++;
                if (cnt == 10)
                {
                    break;
                }
            }
            tempdata.BotSession = GD.m_MyMob;
            tempdata.CastTarget = mob;
        }
        NetMSGManager.SendPacketMessage(MESSAGETYPE._MSG_CastBotInfo, tempdata);

        if (GD.m_ZoneData.Mode == 3)
        {
            //오브젝트 상태를 갱신해 준다.
            MSG_AIStateList20 MSG_AIStates = default(MSG_AIStateList20);
            MSG_AIStates = new MSG_AIStateList20();
            FN.NewStruct(ref MSG_AIStates);

            int cnt = 0;
            for (int i = 0; i < GD.m_TowerPlayer.Length; i++)
            {
                Player pPlayer = GD.m_TowerPlayer[i];
                if (pPlayer == null)
                {
                    continue;
                }
                STRUCT_AISTATE temp = new STRUCT_AISTATE();
                temp.Session = pPlayer.m_Mob;
                temp.Event = 32;
                if (pPlayer.m_AIProc.m_AttackTarget != null)
                {
                    temp.Param1 = (short)pPlayer.m_AIProc.m_AttackTarget.m_Mob;
                    temp.Param2 = (short)pPlayer.m_AIProc.m_TowerAttackCount;
                    MSG_AIStates.AiList[cnt++] = temp;
                }
            }

            if (cnt != 0)
            {
                NetMSGManager.MSG_AIStateList(MSG_AIStates, cnt);
            }
        }

    }

    #region Procedure
    private IEnumerator CreateArrowEvnet(float time, Player unit, ushort key, Vector3 pos, float anglex, float angley, ushort tarmob, Vector3 tarpos, int damage)
    {     
        yield return new WaitForSeconds(time);
        ArrowEvent arrEvent = unit.GetArrowEvent(key);

        if (arrEvent == null)
        {
            pos = unit.GetBulletStartPos() + new Vector3(0, unit.m_stMonsterData.Bulletpos, 0);

            if (!unit.m_IsUser)
            {
                Vector3 angle = FN.GetViewMissileAngle360(tarpos, pos);
                anglex = angle.x;
                angley = -angle.y;
            }
            else
            {
                tarpos = Vector3.zero;
            }

            arrEvent = CreateArrow(unit, key, pos, anglex, angley, tarmob, tarpos, damage);
            unit.AddArrowEvnet(key, arrEvent);
        }
        
        yield break;
    }
    private IEnumerator UpdateBrickEvent(MSG_UpdateBrick m)
    {
        Player pmob = FindMob(m.head.ID);
        float time = 0.25f;
        if (pmob != null)
        {
            pmob.PlayAnimation(Player.ANIMATION.eAttack1);
            time = 0.25f / pmob.m_AttackSpeed;
        }
        else if (FN.IsUser(m.head.ID))
        {
            NetMSGManager.MSG_ReqUserInfo();
        }
        yield return new WaitForSeconds(time);

        short type = WorldGeneraterManager.Inst().CheckTileData(m.PosX, m.PosY, m.PosZ);

        int stratum = 0;

        if (type < 100 || type == 104)
        {
            Texture search = WorldGeneraterManager.Inst().GetTileObjectTexture(stratum, type);
            if (search != null)
            {
                GameObject objectSearch = ResourcesManager.Load("BoxHitSfx");
                GameObject result = FN.CreateGameObject(m_TransGameManager, objectSearch, m.Pos);
                BlockHitSfx blockSfx = result.GetComponent<BlockHitSfx>();
                blockSfx.SetTileTexture(search);
                RemoveObjectTime remoteEven = result.GetComponent<RemoveObjectTime>();

                if (remoteEven == null)
                {
                    remoteEven = result.AddComponent<RemoveObjectTime>();
                    remoteEven.Reset(0.5f);
                }
            }
        }
        else
        {
            GameObject search = ResourcesManager.Load("Sfx/hitgold");
            if (search != null)
            {
                GameObject result = FN.CreateGameObject(null, search, m.Pos);
                RemoveObjectTime remoteEven = result.GetComponent<RemoveObjectTime>();
                if (remoteEven == null)
                {
                    remoteEven = result.AddComponent<RemoveObjectTime>();
                    remoteEven.Reset(0.5f);
                }
            }
        }

        STRUCT_TILEDATA tiledata = DataManager.Inst().GetTileData(type);
        if (type < 100)
        {
            PlaySfxSound(tiledata.sound, m.Pos);
        }
        Vector3 boxpos = m.Pos;

        int px = (int)boxpos.x;
        int py = (int)boxpos.y;
        int pz = (int)boxpos.z;

        if (m.Type < 999 && type != 0 && py > 1)
        {
            BlockAttackSfx bksfx;
            if (m_BloackAttackCon.ContainsKey(boxpos))
            {
                bksfx = m_BloackAttackCon[boxpos];
                bksfx.SetHP(m.Type);
                if (m.Type <= 0)
                {
                    WorldGeneraterManager.Inst().DeleteBlock(px, py, pz);
                    m_BloackAttackCon.Remove(boxpos);
                    FN.DestroyObject(bksfx.gameObject);
                    if (GD.m_ZoneData.Mode == 3 && pmob != null)
                    {
                        if (type > 100)
                        {
                            pmob.AddExp(FN.GOLD_TILE_EXP);
                        }
                    }
                }
            }
            else
            {
                if (m.Type == 0)
                {
                    WorldGeneraterManager.Inst().DeleteBlock(px, py, pz);

                    if (GD.m_ZoneData.Mode == 3 && pmob != null)
                    {
                        if (type > 100)
                        {
                            pmob.AddExp(FN.GOLD_TILE_EXP);
                        }
                    }
                }
                else
                {
                    GameObject objectSearch = ResourcesManager.Load("HitBlock");
                    GameObject result = FN.CreateGameObject(m_TransGameManager, objectSearch, boxpos);
                    bksfx = result.GetComponent<BlockAttackSfx>();
                    bksfx.InitHP(m.Type, (short)tiledata.nHP);
                    m_BloackAttackCon.Add(boxpos, bksfx);
                }
            }
        }
    }
    #endregion
    public void PacketProc(byte[] data, bool netMsg = false)
    {
        if (m_GameOver)
        {
            return;
        }
        
        short pSize = System.BitConverter.ToInt16(data, 0);
        short pNumber = System.BitConverter.ToInt16(data, 2);
        MESSAGETYPE pType = (MESSAGETYPE)System.BitConverter.ToInt16(data, 4);
        short pSendCount = System.BitConverter.ToInt16(data, 6);
        uint pdwTick = System.BitConverter.ToUInt32(data, 8);

        long offsetTick = FN.ServerTick - pdwTick;
        if (offsetTick > 500 || offsetTick < -500)
        {
            FN.ServerDefTick = pdwTick - FN.CurrentTick;
        }

        if (netMsg)
        {
            UIManager.Inst().ServerMsg();
        }


        switch (pType)
        {
            case MESSAGETYPE._MSG_UpdateHomeState:
                {
                    MSG_UpdateHomeState rdata = default(MSG_UpdateHomeState);
                    rdata = new MSG_UpdateHomeState();
                    if (!PacketToStruct<MSG_UpdateHomeState>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    for( int i=0;i<GD.m_UserSession.Length;i++)
                    {
                        if (GD.m_UserSession[i] == rdata.UserSession)
                        {
                            GD.m_UserNetState[i] = rdata.NetState;
                        }
                    }
                    UpdateReportUser();
                    break;
                }
                
            case MESSAGETYPE._MSG_TestPing:
                {
                    MSG_TestPing rdata = default(MSG_TestPing);
                    rdata = new MSG_TestPing();
                    if (!PacketToStruct<MSG_TestPing>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    m_editping = (Time.time - rdata.CheckTime);

                    int pai = (int)(m_editping * 1000);
                    if (pai > 30000) { pai = 30000; }
                    if (pai < 100) { pai = 100; }

                    NetMSGManager.MSG_UpdateHomeState((ushort)pai);

                    break;
                }
            case MESSAGETYPE._MSG_AIState:
                {
                    MSG_AIState rdata = default(MSG_AIState);
                    rdata = new MSG_AIState();
                    if (!PacketToStruct<MSG_AIState>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    Player pmob = FindMob(rdata.AiState.Session);
                    if (pmob != null)
                    {
                        pmob.Set_Ai_State(rdata.AiState);
                    }
                    break;
                }
            case MESSAGETYPE._MSG_AIStateList5:
                {
                    MSG_AIStateList5 rdata = default(MSG_AIStateList5);
                    rdata = new MSG_AIStateList5();
                    if (!PacketToStruct<MSG_AIStateList5>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    for (int i = 0; i < rdata.AiList.Length; i++)
                    {
                        Player pmob = FindMob(rdata.AiList[i].Session);
                        if (pmob != null)
                        {
                            pmob.Ai_State(rdata.AiList[i]);
                        }
                    }

                    break;
                }
            case MESSAGETYPE._MSG_AIStateList10:
                {
                    MSG_AIStateList10 rdata = default(MSG_AIStateList10);
                    rdata = new MSG_AIStateList10();
                    if (!PacketToStruct<MSG_AIStateList10>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    for (int i = 0; i < rdata.AiList.Length; i++)
                    {
                        Player pmob = FindMob(rdata.AiList[i].Session);
                        if (pmob != null)
                        {
                            pmob.Ai_State(rdata.AiList[i]);
                        }
                    }


                    break;
                }
            case MESSAGETYPE._MSG_AIStateList15:
                {
                    MSG_AIStateList15 rdata = default(MSG_AIStateList15);
                    rdata = new MSG_AIStateList15();
                    if (!PacketToStruct<MSG_AIStateList15>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    for (int i = 0; i < rdata.AiList.Length; i++)
                    {
                        Player pmob = FindMob(rdata.AiList[i].Session);
                        if (pmob != null)
                        {
                            pmob.Ai_State(rdata.AiList[i]);
                        }
                    }

                    break;
                }

            case MESSAGETYPE._MSG_AIStateList20:
                {
                    MSG_AIStateList20 rdata = default(MSG_AIStateList20);
                    rdata = new MSG_AIStateList20();
                    if (!PacketToStruct<MSG_AIStateList20>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    for (int i = 0; i < rdata.AiList.Length; i++)
                    {
                        Player pmob = FindMob(rdata.AiList[i].Session);
                        if (pmob != null)
                        {
                            pmob.Ai_State(rdata.AiList[i]);
                        }
                    }

                    break;
                }
            case MESSAGETYPE._MSG_AIStateUserList:
                {
                    MSG_AIStateUserList rdata = default(MSG_AIStateUserList);
                    rdata = new MSG_AIStateUserList();
                    if (!PacketToStruct<MSG_AIStateUserList>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    for (int i = 0; i < rdata.AiList.Length; i++)
                    {
                        Player pmob = FindMob(rdata.AiList[i].Session);
                        if (pmob != null)
                        {
                            pmob.Ai_State(rdata.AiList[i]);
                        }
                    }

                    break;
                }
            case MESSAGETYPE._MSG_ReJoinRoomFail:
                {
                    MSG_ReJoinRoom rdata = default(MSG_ReJoinRoom);
                    rdata = new MSG_ReJoinRoom();
                    if (!PacketToStruct<MSG_ReJoinRoom>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    UIManager.Inst().JoinRoomErrorData(rdata.Result);
                    break;
                }

            case MESSAGETYPE._MSG_Imprint:
                {
                    MSG_Imprint rdata = default(MSG_Imprint);
                    rdata = new MSG_Imprint();
                    if (!PacketToStruct<MSG_Imprint>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    Player tower = FindMob(rdata.TargetTower);
                    if (tower != null)
                    {
                        if (rdata.ImprintPoint == 0)
                        {
                            tower.m_ImprintMob = 0;
                            Player utarget = FindMob(rdata.MobIndex);
                            if (utarget != null)
                            {
                                utarget.SetImprintMode(false, 0);
                            }
                        }
                        else if (rdata.ImprintPoint == 1)
                        {
                            if (tower.m_ImprintMob != 0 && tower.m_ImprintMob != rdata.MobIndex && tower.m_ImprintMob != GD.m_MyMob)
                                break;
                            tower.m_ImprintMob = rdata.MobIndex;
                            Player utarget = FindMob(rdata.MobIndex);
                            if (utarget != null)
                            {
                                utarget.SetImprintMode(true, rdata.TargetTower);
                            }

                            if (tower.m_ImprintMob == GD.m_MyMob)
                            {
                                UIManager.Inst().StartImprint();
                            }

                            for (int i = 0; i < GD.m_TowerSession.Length; i++)
                            {
                                if (rdata.TargetTower == GD.m_TowerSession[i])
                                {
                                    UIManager.Inst().m_ChattMessage.UserMessageMessage("SYSTEM", string.Format(Localization.Get("Imprint_msg1"), i + 1), string.Empty);
                                }
                            }
                        }
                        else if (rdata.ImprintPoint == 8)
                        {
                            for (int i = 0; i < GD.m_TowerSession.Length; i++)
                            {
                                if (rdata.TargetTower == GD.m_TowerSession[i])
                                {
                                    if (tower.m_Team == GD.MyPlayer.m_Team)
                                    {
                                        UIManager.Inst().m_ChattMessage.UserMessageMessage("SYSTEM", string.Format(Localization.Get("Imprint_msg2"), i + 1), string.Empty);
                                    }
                                    else
                                    {
                                        UIManager.Inst().m_ChattMessage.UserMessageMessage("SYSTEM", string.Format(Localization.Get("Imprint_msg3"), i + 1), string.Empty);
                                    }
                                }
                            }
                            Player utarget = FindMob(rdata.MobIndex);
                            if (utarget != null)
                            {
                                utarget.SetImprintMode(false, 0);
                            }
                        }
                    }
                    break;
                }
            case MESSAGETYPE._MSG_UpdateUserInfo:
                {
#if UNITY_EDITOR
                    Debug.LogError("_MSG_UpdateUserInfo");
#endif
                    MSG_UpdateUserInfo rdata = default(MSG_UpdateUserInfo);
                    rdata = new MSG_UpdateUserInfo();
                    if (!PacketToStruct<MSG_UpdateUserInfo>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    Player userMob = FindMob(rdata.head.ID);

                    if (rdata.InfoType == 1)
                    {
                        if ((int)rdata.UserSlot < 0 ||
                            (int)rdata.UserSlot >= GD.m_UserSession.Length ||
                            (int)rdata.UserSlot >= GD.m_UserNetState.Length)
                        {
                            break;
                        }

                        if (userMob != null)
                        {                            
                            RemoveMob(rdata.head.ID, true);
                        }

                        if (GD.m_UserSession[rdata.UserSlot] != 0)
                        {
                            Player oldUser = FindMob(GD.m_UserSession[rdata.UserSlot]);
                            if (oldUser != null)
                            {
                                RemoveMob(GD.m_UserSession[rdata.UserSlot], true);
                                RemoveMonster(GD.m_UserSession[rdata.UserSlot]);
                            }
                        }
                        if (rdata.head.ID >= FN.MAX_USER)
                        {
                            GD.m_BotCount++;
                        }
                        GD.m_UserSession[rdata.UserSlot] = rdata.head.ID;
                        GD.m_UserNetState[rdata.UserSlot] = rdata.UserInfo.NetState;
                        userMob = CreateMob(rdata.head.ID, rdata.UserInfo, rdata.UserName.name, true);
                        
                        UIManager.Inst().RoomMob(rdata.UserSlot, userMob.m_strName);
                        if ( rdata.head.ID < FN.MAX_USER && GD.m_ReportMob == GD.m_MyMob)
                        {
                            SendAIData(rdata.head.ID);
                        }
                        UpdateReportUser();
                    }
                    else
                    {
                        if (userMob != null)
                        {
                            userMob.UpdateUserInfo(rdata.InfoType, rdata.UserInfo);
                        }
                    }
                    UIManager.Inst().SetAdmissionGold(rdata.TotalAdmission);

                    break;
                }
            case MESSAGETYPE._MSG_CastBotInfo:
                {
                    MSG_CastBotInfo rdata = default(MSG_CastBotInfo);
                    rdata = new MSG_CastBotInfo();
                    if (!PacketToStruct<MSG_CastBotInfo>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    for (int i = 0; i < rdata.AIMob.Length; i++)
                    {
                        if (rdata.AIMob[i] == 0)
                            continue;

                        Player lPlayer = FindMob(rdata.AIMob[i]);
                        if (lPlayer != null)
                        {
                            lPlayer.UpdateAIData(rdata.AIMode[i], rdata.TowerMob[i], rdata.MoveMob[i], rdata.AttackMob[i], rdata.ptstart[i], rdata.ptend[i], rdata.ptstep[i], rdata.TarPosX[i], rdata.TarPosY[i], rdata.TarPosZ[i]);
                        }
                    }
                    break;
                }
            case MESSAGETYPE._MSG_AttackList:
                {
                    MSG_AttackList rdata = default(MSG_AttackList);
                    rdata = new MSG_AttackList();
                    if (!PacketToStruct<MSG_AttackList>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

					Player Attackmob = FindMob(rdata.MobSession);
					for (int i = 0; i < rdata.Target.Length; i++)
					{
                        if (rdata.Target[i] == 0)
                            continue;

						Player Victimmob = FindMob(rdata.Target[i]);

						if (Victimmob == null)
						{
							continue;
						}

                        Vector3 attackAngle = Vector3.zero;
                        if (Attackmob != null)
                        {
                            Attackmob.ViewTarget(Victimmob);
                            attackAngle = Victimmob.GetTransFormLocalPos() - Attackmob.GetTransFormLocalPos();
                            attackAngle.Normalize();
                        }

                        if (netMsg && rdata.TargetHP[i] <= 0)
                        {
#if UNITY_EDITOR
                            ConsoleD.ConsoleOutDebug("s", string.Format("last Hit {0}", Victimmob.m_strName));
#endif
                            int damage = Mathf.Max(rdata.Dam[i], Victimmob.m_HP);
                            Victimmob.SetDamage(rdata.MobSession, damage, rdata.Cri[i], attackAngle);
                        }
                        else
                        {
                            Victimmob.SetDamage(rdata.MobSession, rdata.Dam[i], rdata.Cri[i], attackAngle);
                        }
					}
                    if ( Attackmob != null && !Attackmob.m_IsUser)
                    {
                        if ( Attackmob.m_stMonsterData.AttackType == ATTACK_TYPE.eSuicide)
                        {
                            RemoveMob(rdata.MobSession, false);
                        }
                    }

					break;
                }
            case MESSAGETYPE._MSG_AttackCastUnit:
                {
                    MSG_AttackCastUnit rdata = default(MSG_AttackCastUnit);
                    rdata = new MSG_AttackCastUnit();
                    if (!PacketToStruct<MSG_AttackCastUnit>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    if (GD.m_MyMob == rdata.MobSession)
                    {
                        break;
                    }
                    Player pmob = FindMob(rdata.MobSession);
                    if (pmob != null)
                    {
                        pmob.SetAngle(rdata.AngleY);
                        pmob.PlayAnimation(Player.ANIMATION.eAttack1);

                        if (FN.IsUser(rdata.MobSession))
                        {
                            ArrowEvent arrEvent = pmob.GetArrowEvent(rdata.UnitID);
                            if (arrEvent == null)
                            {
                                arrEvent = CreateArrow(pmob, rdata.UnitID, rdata.Pos, rdata.AngleX, rdata.AngleY, (ushort)rdata.TargetMob, Vector3.zero,0);
                                pmob.AddArrowEvnet(rdata.UnitID, arrEvent);
                            }
                        }
                        else
                        {
                            StartCoroutine(CreateArrowEvnet(pmob.GetBulletWait(), pmob, rdata.UnitID, 
                                                            rdata.Pos, rdata.AngleX, rdata.AngleY
                                                           , (ushort)rdata.TargetMob, rdata.TarPos, 0));
                            
                        }
                    }
                    break;
                }
            case MESSAGETYPE._MSG_ActionCast:
                {
                    MSG_ActionCast rdata = default(MSG_ActionCast);
                    rdata = new MSG_ActionCast();
                    if (!PacketToStruct<MSG_ActionCast>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    Player pmob = FindMob(rdata.MobSession);
                    if (pmob != null)
                    {

                        GameManager.ACTIONTYPE demage = (GameManager.ACTIONTYPE)rdata.ActionType;
                        if (demage >= ACTIONTYPE.eUserMessage1 && demage <= ACTIONTYPE.eUserMessageEnd )
                        {
                            if (pmob.m_Team == GD.MyPlayer.m_Team)
                            {
                                UIManager.Inst().AddUserMessage(pmob.m_strName, demage);
                            }
                        }
                        else if (demage == GameManager.ACTIONTYPE.eChangeWeapone)
                        {
                            pmob.ShowWeapone(0);
                            pmob.UpdateScore();
                        }
                        else if (demage == GameManager.ACTIONTYPE.eChangeSubWeapone)
                        {
                            pmob.ShowWeapone(1);
                            pmob.UpdateScore();
                        }
                        else if ( demage == GameManager.ACTIONTYPE.eAttackAim)
                        {
                            pmob.AttackAim();
                            pmob.UpdateUnitViewAngle(rdata.AngleX, rdata.AngleY);
                        }
                        else if (demage == GameManager.ACTIONTYPE.eAnimationIdle)
                        {
                            pmob.PlayAnimation(Player.ANIMATION.eIdle1);
                        }
                        else if (demage == GameManager.ACTIONTYPE.eViewAngle)
                        {
                            if (!pmob.IsMove())
                            {
                                float dist = Vector3.Distance(pmob.GetTransFormLocalPos(), rdata.Pos);
                                if ( dist > 0.5f)
                                {
                                    pmob.OnAITeleport(rdata.Pos);
                                }
                            }
                            if (!pmob.m_bStateMoveUP)
                            {
                                pmob.UpdateUnitViewAngle(rdata.AngleX, rdata.AngleY);
                            }
                            
                        }
                        else if (demage == GameManager.ACTIONTYPE.eAnimationAttack)
                        {
                            float dist = Vector3.Distance(pmob.GetTransFormLocalPos(), rdata.Pos);
                            if (dist > 2f)
                            {
                                pmob.OnAITeleport(rdata.Pos);
                            }
                            pmob.PlayAnimation(Player.ANIMATION.eAttack1);
                        }
                        else if (demage == GameManager.ACTIONTYPE.eSetMoveUP)
                        {
                            pmob.ShowWeapone(2);
                        }
                        else if (demage == GameManager.ACTIONTYPE.eSetMoveUPCancel)
                        {
                            pmob.ShowWeapone(3);
                            pmob.OnTeleport(rdata.Pos);
                        }
                        else if (demage >= GameManager.ACTIONTYPE.AttackTargetTower0_1 && demage <= GameManager.ACTIONTYPE.AttackTargetTower3_2)
                        {
                            int shortangle = (int)(rdata.AngleX + 0.5f);
                            pmob.AITargetTower(shortangle, (short)demage - 200, rdata.Pos);

                        }
                        else if (demage == GameManager.ACTIONTYPE.eRecallStart)
                        {
                            pmob.RecallMode(true);
                        }
                        else if (demage == GameManager.ACTIONTYPE.eRecallCancel)
                        {
                            pmob.RecallMode(false);
                        }
                        else if (demage == GameManager.ACTIONTYPE.eRecall)
                        {
                            pmob.RecallMode(false);
                            pmob.OnRecall(rdata.Pos);
                        }
                        else if (demage == GameManager.ACTIONTYPE.eTeleport)
                        {
                            pmob.OnTeleport(rdata.Pos);
                        }
                        else if (demage == GameManager.ACTIONTYPE.AIStateCheck)
                        {
                            if (GD.m_ReportMob != GD.m_MyMob)
                            {
                                break;
                            }
                            pmob.SendAIUserState();
                        }
                        else if (demage >= ACTIONTYPE.AIEvent && demage <= ACTIONTYPE.AIEventMax)
                        {
                            if (GD.m_ReportMob == GD.m_MyMob)
                            {
                                break;
                            }
                            pmob.UpdateAIData((int)demage - (int)GameManager.ACTIONTYPE.AIEvent, rdata.Pos, rdata.AngleX, rdata.AngleY);
                        }
                    }
                    else
                    {
                        if (FN.IsUser(rdata.head.ID))
                        {
                            NetMSGManager.MSG_ReqUserInfo();
                        }
                    }
                    break;
                }

			case MESSAGETYPE._MSG_Attack:
				{
					MSG_Attack rdata = default(MSG_Attack);
					rdata = new MSG_Attack();
					if (!PacketToStruct<MSG_Attack>.ToStruct(data, pSize, ref rdata))
					{
						return;
					}

					Player pmob = FindMob(rdata.MobSession);
					if (pmob != null)
					{
						if (rdata.UnitID != 0)
						{
							pmob.RemoveArrowEvnet(rdata.UnitID, rdata.TarPos);
						}
						else
						{
							pmob.PlayAnimation(Player.ANIMATION.eAttack1);
						}
					}

					Player victimmob = FindMob(rdata.Target);

                    if (victimmob != null)
                    {
                        Vector3 attackAngle = -victimmob.m_Trans.forward;

                        if (pmob != null)
                        {
                            pmob.ViewTarget(victimmob);
                            attackAngle = victimmob.GetTransFormLocalPos() - pmob.GetTransFormLocalPos();
                            attackAngle.Normalize();

                            if (pmob.m_Team != victimmob.m_Team)
                            {
                                bool shortDam = false;

                                if (rdata.AttackWeapon != 0)
                                {
                                    STRUCT_EQUIPITEM equipitem = DataManager.Inst().GetEquipItemData(rdata.AttackWeapon, 1);
                                    if (equipitem.ItemType != (int)EQUIP_ITEM_TYPE.WeaponRange && equipitem.ItemType != (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
                                    {
                                        shortDam = true;
                                    }
                                }
                                if (!pmob.m_IsUser && pmob.m_stMonsterData.AttackType == ATTACK_TYPE.eMelee)
                                {
                                    shortDam = true;
                                }

                                if (netMsg && rdata.TargetHP <= 0)
                                {
#if UNITY_EDITOR
                                    ConsoleD.ConsoleOutDebug("s", string.Format("last Hit {0}", victimmob.m_strName));
#endif
                                    int damage = Mathf.Max(rdata.Damage, victimmob.m_HP);
                                    victimmob.SetDamage(rdata.MobSession, damage, rdata.Cri, attackAngle);
                                }
                                else
                                {
                                    victimmob.SetDamage(rdata.MobSession, rdata.Damage, rdata.Cri, attackAngle, shortDam);
                                }
                                
                            }
                        }
                    }
					break;
                }

            case MESSAGETYPE._MSG_RoomDataResource:
                {
                    MSG_RoomDataResource rdata = default(MSG_RoomDataResource);
                    rdata = new MSG_RoomDataResource();
                    if (!PacketToStruct<MSG_RoomDataResource>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    WorldGeneraterManager.Inst().LoadMineral(rdata.GenGroup);

                    for (int i = 0; i < rdata.ResourceList.Length; i++)
                    {
                        STRUCT_RESOURCE MSG_Resoruce = rdata.ResourceList[i];
                        if (MSG_Resoruce.Type < 104)
                        {
                            continue;
                        }

                        MineralData pos = WorldGeneraterManager.Inst().GetMineralPos(i);

                        if (pos.x==0 &&pos.y==0 &&pos.z == 0) 
                        {
                            continue;
                        }

                        if (MSG_Resoruce.RegenTime == 0)
                        {
                            MSG_Resoruce.RegenTime = FN.WAR_TIME;
                        }

                        int regenTime = (int)MSG_Resoruce.RegenTime * 1000;
                        WorldGeneraterManager.Inst().SetRegenTileData(pos.x, pos.y, pos.z, MSG_Resoruce.Type + MSG_Resoruce.Count , regenTime);
                    }
                    break;
                }

            case MESSAGETYPE._MSG_RoomData:
                {
                    MSG_RoomData rdata = default(MSG_RoomData);
                    rdata = new MSG_RoomData();
                    if (!PacketToStruct<MSG_RoomData>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    GD.m_MapLevel = rdata.RoomLevel;

                    if (GD.m_MyMob == 0)
                    {
                        GD.m_MyMob = rdata.head.ID;
                        UIManager.Inst().MYInfo(string.Format("MOB_{0} R_{1} Level{2} ", GD.m_MyMob, rdata.RoomIdx, GD.m_MapLevel));
                        //세션값 보정
                        long currentTimeUnix = System.DateTime.Now.Ticks / 10000000;
                        long serverTime = currentTimeUnix + rdata.WarTime;
                        PlayerPrefs.SetString("wt", string.Format("{0}", serverTime));
                        PlayerPrefs.SetString("ri", string.Format("{0}", rdata.RoomUID));
                        GD.m_RoomUID = rdata.RoomUID;
                    }

                    GD.m_RoomState = ROOM_STATE.ROOM_STATE_GAME;

                    for (int i = 0; i < rdata.UserSession.Length; i++)
                    {
                        if (rdata.UserSession[i] == 0 && GD.m_UserSession[i] != 0)
                        {
                            Player oldUser = FindMob(GD.m_UserSession[i]);
                            if ( oldUser != null )
                            {
                                RemoveMob(GD.m_UserSession[i], true);
                                RemoveMonster(GD.m_UserSession[i]);                                
                            }
                        }
                        GD.m_UserNetState[i] = rdata.UserInfo[i].NetState;
                        GD.m_UserSession[i] = rdata.UserSession[i];
                    }

                    GD.m_WarTime = FN.ServerTick + rdata.WarTime * 1000;

                    if (GD.m_MyPlayer == null)
                    {
                        if ( rdata.WarTime >= FN.WAR_TIME )
                        {
                            GD.m_WarTowerViewTime = Time.time + (rdata.WarTime - (FN.WAR_TIME + 10));
                            GD.m_WarTowerViewStep = 1;
                        }
                        else
                        {
                            GD.SfxFontStopTime = Time.time + 2f;
                            if (GD.IntrudeCheck&&UIManager.Inst().m_IntrudeMessage != null)
                            {
                                UIManager.Inst().m_IntrudeMessage.SetActive(true);
                            }
                            if (FN.WAR_STEP_3 > rdata.WarTime)
                            {
                                GD.EVENING_EVENT = true;
                            }

                            if ( PlayerPrefs.GetInt("op_viewmode") == 1 )
                            {
                                SetViewModeChange(0);
                            }
                        }
                        GD.IntrudeCheck = false;
                    

                        GD.m_WarWatingTime = FN.ServerTick + (rdata.WarTime - FN.WAR_TIME) * 1000;
                        if (rdata.WarTime >= FN.WAR_TIME)
                        {
                            UIManager.Inst().ShowMainUI(false);
                        }

                        AICreateEvent = false;
                        AICreateEventTime = Time.time + 3f;

                        InitLight();
                        for (int i = 0; i < rdata.UserSession.Length; i++)
                        {
                            ushort netsession = rdata.UserSession[i];
                            if (netsession == 0)
                            {
                                continue;
                            }
                            if (GD.m_MyMob != netsession)
                            {
                                continue;
                            }
                            Player pUser = FindMob(netsession);
                            if (pUser != null)
                            {
                                continue;
                            }

                            if ( rdata.UserInfo[i].Pos == Vector3.zero )
                            {
                                UIManager.Inst().JoinRoomErrorData(3);
                                return;
                            }

                            pUser = CreateMob(netsession, rdata.UserInfo[i], rdata.UserName[i].name, false);

                            GD.m_MyPlayer = pUser;
                            GD.m_MyPlayer.SetMyPlayer();

                            if (rdata.UserInfo[i].BattleLevel <= 1)
                            {
                                UAdbrix.UserSession("level001_complete");
                            }

                            UIManager.Inst().SetMyUnitData(true, GD.m_MyPlayer.m_ScoreMaxMP, GD.m_MyPlayer.m_ScoreChargeMP);
                            UIManager.Inst().SetColor(rdata.UserInfo[i].Versus);
                            UIManager.Inst().RoomMob(i, pUser.m_strName);
                            UIManager.Inst().UpdateBattleExp();
                            m_AudioListener.parent = pUser.transform;
                            m_AudioListener.localPosition = Vector3.zero;
                        }
                    }

                    GD.m_BotCount = 0;

                    for (int i = 0; i < rdata.UserSession.Length; i++)
                    {
                        ushort netsession = rdata.UserSession[i];
                        if (netsession == 0)
                        {
                            continue;
                        }
                        if (GD.m_MyMob == netsession)
                        {
                            continue;
                        }
                        if (netsession >= FN.MAX_USER)
                        {
                            GD.m_BotCount++;
                        }
                        Player pUser = FindMob(netsession);
                        if (pUser != null)
                        {
                            continue;
                        }
                        pUser = CreateMob(netsession, rdata.UserInfo[i], rdata.UserName[i].name, false);
                        UIManager.Inst().RoomMob(i, pUser.m_strName);
                    }
                    UpdateReportUser();

                    UIManager.Inst().RoomData();
                    GD.m_TotalAdmission = rdata.TotalAdmission;
                    UIManager.Inst().SetAdmissionGold(rdata.TotalAdmission);
                    break;
                }
            case MESSAGETYPE._MSG_STD:
                {
                    MSG_STD rdata = default(MSG_STD);
                    rdata = new MSG_STD();
                    if (!PacketToStruct<MSG_STD>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    int BuildHPMax = (short)(rdata.Param);

                    break;
                }
            case MESSAGETYPE._MSG_UpdateMobKill:
                {
                    MSG_UpdateMobKill rdata = default(MSG_UpdateMobKill);
                    rdata = new MSG_UpdateMobKill();
                    if (!PacketToStruct<MSG_UpdateMobKill>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    Player pmob = FindMob(rdata.MobSession);
                    if (pmob != null && pmob.m_Live)
                    {
                        pmob.SetDamage(rdata.MobId, pmob.m_HP, 0, Vector3.zero, false, false);
                        //이펙트
                        if (pmob.gameObject.layer == FN.LAYER_UNIT_ITEM)
                        {
                            if (pmob.m_stMonsterData.Type == 4)
                            {
                                Player victimmob = FindMob(rdata.MobId);
                                if (victimmob != null)
                                {
                                    GameObject Search = ResourcesManager.Load("Sfx/hpmine");
                                    if (Search != null)
                                    {
                                        GameObject result = FN.CreateGameObject( null ,Search, victimmob.m_Trans.localPosition);

                                        RemoveObjectTime remoteEven = result.GetComponent<RemoveObjectTime>();
                                        if (remoteEven == null)
                                        {
                                            remoteEven = result.AddComponent<RemoveObjectTime>();
                                        }
                                        remoteEven.Reset(1f);
                                    }
                                    PlaySfxSound("heal", victimmob.m_Trans.localPosition);
                                }
                            }
                        }
                    }

                    break;
                }
            case MESSAGETYPE._MSG_Move:
                {
                    MSG_Move rdata = default(MSG_Move);
                    rdata = new MSG_Move();
                    if (!PacketToStruct<MSG_Move>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    if (rdata.MobSession == GD.m_MyMob)
                    {
                        break;
                    }

                    Player pmob = FindMob(rdata.MobSession);
                    if (pmob != null)
                    {
                        if (rdata.movetype == 1)
                        {
                            //UP이벤트
                            if (pmob.m_IsJump)
                            {
                                if (rdata.PrevPos != Vector3.zero)
                                {
                                    float GroundHeight = WorldGeneraterManager.Inst().GetGroundHeight(rdata.PrevPos);
                                    Vector3 ypos = rdata.PrevPos;
                                    ypos.y = GroundHeight;
                                    pmob.OnAITeleport(ypos);
                                    pmob.JumpEvent();
                                }
                                
                            }
                            else
                            {
                                pmob.JumpEvent();
                            }

                            if (rdata.PrevPos != rdata.DestPos)
                            {
                                pmob.MSG_Move(rdata.PrevPos, rdata.DestPos, rdata.Direction, rdata.ViewDirection);

                            }
                        }
                        else
                        {
                            pmob.MSG_Move(rdata.PrevPos, rdata.DestPos, rdata.Direction, rdata.ViewDirection);   
                        }
                    }
                    else
                    {
                        if ( rdata.MobSession < FN.MAX_USER )
                        {
                            NetMSGManager.MSG_ReqUserInfo();
                        }
                    }
                    break;
                }
            case MESSAGETYPE._MSG_UpdateBrick:
                {
                    MSG_UpdateBrick rdata = default(MSG_UpdateBrick);
                    rdata = new MSG_UpdateBrick();
                    if (!PacketToStruct<MSG_UpdateBrick>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    
                    StartCoroutine(UpdateBrickEvent(rdata));
                    break;
                }
            case MESSAGETYPE._MSG_DeleteMob:
                {
                    MSG_DeleteMob rdata = default(MSG_DeleteMob);
                    rdata = new MSG_DeleteMob();
                    if (!PacketToStruct<MSG_DeleteMob>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    Player pmob = FindMob(rdata.DeleteSession);
                    if (pmob != null)
                    {
                        RemoveMob(rdata.DeleteSession, false);
                    }
                    for (int i = 0; i < GD.m_UserSession.Length; i++)
                    {
                        if (GD.m_UserSession[i] == rdata.DeleteSession)
                        {
                            UIManager.Inst().RoomMob(i, string.Empty);
                            GD.m_UserSession[i] = 0;
                            break;
                        }
                    }
                    UpdateReportUser();
                    break;
                }
            case MESSAGETYPE._MSG_CreateMobList:
                {
                    MSG_CreateMobList rdata = default(MSG_CreateMobList);
                    rdata = new MSG_CreateMobList();
                    if (!PacketToStruct<MSG_CreateMobList>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    for (int i = 0; i < rdata.MOBList.Length; i++)
                    {
                        STRUCT_MOBINFO moblist = rdata.MOBList[i];
                        if (moblist.Session == 0)
                            continue;

                        Player pmob = FindMob(moblist.Session);

                        bool chagne = false;
                        if (pmob != null)
                        {

                            if (GD.RECONNECT_EVENT)
                            {
                                RemoveMob(moblist.Session, true);
                                chagne = false;
                            }
                            else
                            {
                                RemoveMob(moblist.Session, false);
                                chagne = true;
                            }
                        }
                        CreateMonster(moblist.Session, moblist.Owner, chagne, (ushort)moblist.MobID,
                            moblist.Level, moblist.OwnerLevel, moblist.Hp, moblist.pos, moblist.Versus, moblist.CreateTime);
                    }
                    GD.RECONNECT_EVENT = false;
                    break;
                }
            case MESSAGETYPE._MSG_SwapWeapon:
                {
                    MSG_SwapWeapon rdata = default(MSG_SwapWeapon);
                    rdata = new MSG_SwapWeapon();
                    if (!PacketToStruct<MSG_SwapWeapon>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    Player pmob = FindMob(rdata.head.ID);
                    if (pmob != null)
                    {
                        pmob.UpdateUserInfo(rdata.UserInfo);
                    }
                    break;
                }
            case MESSAGETYPE._MSG_WarResult:
                {
                    MSG_WarResult rdata = default(MSG_WarResult);
                    rdata = new MSG_WarResult();
                    if (!PacketToStruct<MSG_WarResult>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    try
                    {
                        UIManager.Inst().WarResult(rdata.WarTimeout == 1,
                                             rdata.WarResult,
                                             rdata.UserTrophy,
                                             rdata.UserScore);
                    }
                    catch (System.Exception)
                    {
                    }
                    break;
                    
                }
            case MESSAGETYPE._MSG_BrickList:
                {
                    MSG_BrickList rdata = default(MSG_BrickList);
                    rdata = new MSG_BrickList();
                    if (!PacketToStruct<MSG_BrickList>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    for ( int i=0;i<rdata.BrickList.Length;i++)
                    {
                        STRUCT_BRICK temp = rdata.BrickList[i];
                        Vector3 boxpos = new Vector3(temp.x, temp.y, temp.z);
                        if (m_BloackAttackCon.ContainsKey(boxpos))
                        {
                            BlockAttackSfx bksfx = m_BloackAttackCon[boxpos];
                            bksfx.SetHP(0);
                            WorldGeneraterManager.Inst().DeleteBlock(temp.x, temp.y, temp.z);
                            m_BloackAttackCon.Remove(boxpos);
                            FN.DestroyObject(bksfx.gameObject);
                        }
                        else
                        {
                            WorldGeneraterManager.Inst().DeleteBlock(temp.x, temp.y, temp.z);
                        }
                    }
                    break;
                }
            case MESSAGETYPE._MSG_UpdateUserMaterial:
                {
                    MSG_UpdateUserMaterial rdata = default(MSG_UpdateUserMaterial);
                    rdata = new MSG_UpdateUserMaterial();
                    if (!PacketToStruct<MSG_UpdateUserMaterial>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    UIManager.Inst().UpdateMateralMsg(rdata.HP, rdata.MP, rdata.Materials);
                    break;
                }
            case MESSAGETYPE._MSG_CreateMob:
                {
                    MSG_CreateMob rdata = default(MSG_CreateMob);
                    rdata = new MSG_CreateMob();
                    if (!PacketToStruct<MSG_CreateMob>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }

                    Player pmob = FindMob(rdata.head.ID);
                    bool chagne = false;
                    if (pmob != null)
                    {

                        RemoveMob(rdata.head.ID, true);
                        chagne = true;
                    }

                    CreateMonster(rdata.head.ID, rdata.Owner, chagne, rdata.MobId, rdata.Level, rdata.OwnerLevel, rdata.HP, rdata.Pos, rdata.Versus, rdata.CreateTime);

                    break;
                }
            case MESSAGETYPE._MSG_AccountClose:
                {
                    MSG_AccountClose rdata = default(MSG_AccountClose);
                    rdata = new MSG_AccountClose();
                    if (!PacketToStruct<MSG_AccountClose>.ToStruct(data, pSize, ref rdata))
                    {
                        return;
                    }
                    UIManager.Inst().CloseUser();
                    break;
                }
        }
    }




    void CreateMonster(ushort _mob, ushort _owner, bool chagne, ushort _monster, ushort _Level, ushort ownerlevel, int _hp, Vector3 _pos, int _Versus, uint createtime)
	{

        if (_hp <= 0)
            return;

        UnityEngine.Object objectSearch = ResourcesManager.Load("BasePlayer");
        GameObject player = FN.CreateGameObject(null, objectSearch, _pos, new Vector3(0, 0, 0));
        player.name = string.Format("MOB({0})", _mob);
        Player mob = player.GetComponent<Player>();
        mob.InitMonserInfo(_mob, _owner, chagne, _monster, _Level, ownerlevel, _hp, _pos, _Versus, createtime);
        m_MobCon[_mob] = mob;

        if (_monster == FN.TOWER_NO || _monster == FN.TUTORIAL_TOWER_NO)
        {
            bool find = false;
            for (int i = 0; i < GD.m_TowerSession.Length; i++)
            {
                if (GD.m_TowerSession[i] == _mob)
                {
                    GD.m_TowerPlayer[i] = mob;
                    UIManager.Inst().UpdateSpotVersus(i, _Versus, mob, _pos);
                    find = true;
                    break;
                }
            }


            if (!find)
            {
                //연결이 끊어졌다 온 타워
                for (int i = 0; i < GD.m_TowerSession.Length; i++)
                {
                    if (GD.m_TowerSession[i] == 0)
                    {
                        GD.m_TowerSession[i] = _mob;
                        GD.m_TowerPlayer[i] = mob;
                        UIManager.Inst().UpdateSpotVersus(i, _Versus, mob, _pos);
                        break;
                    }
                }
            }

            UpdateTowerUnit();
        }

        if (mob.m_stMonsterData.Type == 5)
        {
            AddMonsterAI(_mob, mob.m_AIProc);
        }
	}

    Player CreateMob(ushort mob, STRUCT_USERINFO info, byte[] name, bool joinmsg)
    {
        UnityEngine.Object objectSearch = ResourcesManager.Load("BasePlayer");
        GameObject play = FN.CreateGameObject(null, objectSearch, info.Pos, new Vector3(0, 0, 0));
        play.name = string.Format("MOB({0})", mob);
        Player player = play.GetComponent<Player>();
        player.InitUserInfo(mob, info.VisualInfo, info.Hp, info.BattleLevel, info.BattleExp, info.Pos, info.Versus, info.Equip, name, info.CreateTime, joinmsg);
        if (GD.m_MyMob == mob)
        {
            player.MyUnitHUD();
        }

        m_MobCon[mob] = player;
        return player;
    }

    public void UpdateCamMode()
    {
        if (GD.m_MyPlayer == null)
        {
            return;
        }
        if (m_CamMode == 1 || GD.m_MyPlayer.m_bStateMoveUP)
        {
            Camera.main.transform.localPosition = FN.CAM_ADD_POS;
        
        }
        else
        {
            Camera.main.transform.localPosition = Vector3.zero;
        
        }
        GD.m_MyPlayer.SetMyPlayer();
    }
    public void SetViewModeChange(int mode)
    {
        m_CamMode = mode;
        UpdateCamMode();
    }
    public void CamModeChange()
    {
        if (m_CamMode == 0)
        {
            m_CamMode = 1;
            UpdateCamMode();
        }
        else if (m_CamMode == 1)
        {
            m_CamMode = 0;
            UpdateCamMode();
        }
    }

    
    private bool m_GameOver = false;
    public void AllSetIdle()
    {
        m_GameOver = true;
        foreach (KeyValuePair<int, Player> iter in m_MobCon)
        {   
            Player player = iter.Value;
            player.GameOver();
        }
    }
    #region CallBack
	private void OnApplicationQuit()
	{
        Debug.Log("----------OnApplicationQuit");
        UIManager.Inst().CloseEvnet();
	}
    #endregion

    private int m_AIEventUserStep = 0;
    float m_AiEventUser_Time = 0;
    private int m_AIEventStep = 0;
    float m_AiEvent_Time = 0;

    void AI_EVENT_USER()
    {

        if (m_AiEventUser_Time > Time.fixedTime)
        {
            return;
        }

        m_AiEventUser_Time = Time.fixedTime + 0.25f;
        m_AIEventUserStep++;
        m_AIEventUserStep = m_AIEventUserStep % 2;

        int ai_cnt = 0;

        MSG_AIStateUserList MSG_AIStates = default(MSG_AIStateUserList);
        MSG_AIStates = new MSG_AIStateUserList();
        FN.NewStruct(ref MSG_AIStates);

        if (m_AIEventUserStep == 0)
        {
            int atta1 = 0;
            foreach (KeyValuePair<int, AIUserProc> iter in m_UserAIList)
            {
                if (iter.Value.m_Player.m_Team != 1)
                {
                    continue;
                }
                if (atta1 != 0)
                {
                    atta1--;
                    continue;
                }
                STRUCT_AISTATE temp = new STRUCT_AISTATE();

                if (iter.Value.GetAIState(ref temp))
                {
                    MSG_AIStates.AiList[ai_cnt++] = temp;
                }
                if (ai_cnt == MSG_AIStates.AiList.Length)
                {
                    break;
                }
                atta1 = 1;
            }

            atta1 = 0;
            foreach (KeyValuePair<int, AIUserProc> iter in m_UserAIList)
            {
                if (iter.Value.m_Player.m_Team == 1)
                {
                    continue;
                }
                if (atta1 != 0)
                {
                    atta1--;
                    continue;
                }

                STRUCT_AISTATE temp = new STRUCT_AISTATE();

                if (iter.Value.GetAIState(ref temp))
                {
                    MSG_AIStates.AiList[ai_cnt++] = temp;
                }
                if (ai_cnt == MSG_AIStates.AiList.Length)
                {
                    break;
                }
                atta1 = 1;
            }
        }
        else
        {
            int atta1 = 1;
            foreach (KeyValuePair<int, AIUserProc> iter in m_UserAIList)
            {
                if (iter.Value.m_Player.m_Team == 1)
                {
                    continue;
                }
                if (atta1 != 0)
                {
                    atta1--;
                    continue;
                }

                STRUCT_AISTATE temp = new STRUCT_AISTATE();

                if (iter.Value.GetAIState(ref temp))
                {
                    MSG_AIStates.AiList[ai_cnt++] = temp;
                }
                if (ai_cnt == MSG_AIStates.AiList.Length)
                {
                    break;
                }
                atta1 = 1;
            }

            atta1 = 1;
            foreach (KeyValuePair<int, AIUserProc> iter in m_UserAIList)
            {
                if (iter.Value.m_Player.m_Team != 1)
                {
                    continue;
                }
                if (atta1 != 0)
                {
                    atta1--;
                    continue;
                }

                STRUCT_AISTATE temp = new STRUCT_AISTATE();

                if (iter.Value.GetAIState(ref temp))
                {
                    MSG_AIStates.AiList[ai_cnt++] = temp;
                }
                if (ai_cnt == MSG_AIStates.AiList.Length)
                {
                    break;
                }
                atta1 = 1;
            }


        }

        if (ai_cnt > 0)
        {
            NetMSGManager.MSG_AIStateUserList(MSG_AIStates);
        }
    }

    private void AI_EVENT()
    {
        if (GD.m_WarWatingTime >FN.ServerTick)
        {
            return;
        }
       

        if (m_AiEvent_Time > Time.fixedTime)
        {
            AI_EVENT_USER();

            return;
        }

        //ai 이벤트 0.5초

        m_AiEvent_Time = Time.fixedTime + 0.5f;
        m_AIEventStep++;
        m_AIEventStep = m_AIEventStep % 2;

        int ai_cnt = 0;
        
        MSG_AIStateList20 MSG_AIStates = default(MSG_AIStateList20);
        MSG_AIStates = new MSG_AIStateList20();
        FN.NewStruct(ref MSG_AIStates);

        if (m_AIEventStep == 0)
        {
            int cnt1 = 0;
            foreach (KeyValuePair<int, AIUserProc> iter in m_UserAIList)
            {
                if (iter.Value.m_Player.m_Team != 1)
                {
                    continue;
                }
                if (cnt1 != 0)
                {
                    cnt1--;
                    continue;
                }
                STRUCT_AISTATE temp = new STRUCT_AISTATE();

                if (iter.Value.GetAIState(ref temp))
                {
                    MSG_AIStates.AiList[ai_cnt++] = temp;
                }
                if (ai_cnt == MSG_AIStates.AiList.Length)
                {
                    break;
                }
                cnt1 = 1;
            }

            cnt1 = 0;
            foreach (KeyValuePair<int, AIUserProc> iter in m_UserAIList)
            {
                if (iter.Value.m_Player.m_Team == 1)
                {
                    continue;
                }
                if (cnt1 != 0)
                {
                    cnt1--;
                    continue;
                }

                STRUCT_AISTATE temp = new STRUCT_AISTATE();

                if (iter.Value.GetAIState(ref temp))
                {
                    MSG_AIStates.AiList[ai_cnt++] = temp;
                }
                if (ai_cnt == MSG_AIStates.AiList.Length)
                {
                    break;
                }
                cnt1 = 1;
            }

            if (GD.m_ZoneData.Mode == 3)
            {
                //오브젝트 상태를 갱신해 준다.
                long tickcount = FN.ServerTick;
                for (int i = 0; i < GD.m_TowerPlayer.Length; i++)
                {
                    Player lPlayer = GD.m_TowerPlayer[i];
                    if (lPlayer == null)
                    {
                        continue;
                    }
                    if (lPlayer.m_HP != lPlayer.m_MaxHP && lPlayer.m_RegenTime <= tickcount && lPlayer.m_stMonsterData.CostMat != 0)
                    {
                        STRUCT_AISTATE temp = new STRUCT_AISTATE();
                        temp.Session = lPlayer.m_Mob;
                        temp.Event = 10;
                        temp.HP = (short)lPlayer.m_HP;
                        temp.Param1 = (short)lPlayer.m_stMonsterData.CostMat;
                        MSG_AIStates.AiList[ai_cnt++] = temp;
                        lPlayer.m_RegenTime = (tickcount + 1000);
                    }
                }
            }


            foreach (KeyValuePair<int, AIProc> iter in m_MonserAIList1)
            {
                STRUCT_AISTATE temp = new STRUCT_AISTATE();

                if (iter.Value.GetAIState(ref temp))
                {
                    MSG_AIStates.AiList[ai_cnt++] = temp;
                }
                if (MSG_AIStates.AiList.Length == ai_cnt)
                {
                    break;
                }
            }
        }
        else
        {
            int cnt1 = 1;
            foreach (KeyValuePair<int, AIUserProc> iter in m_UserAIList)
            {
                if (iter.Value.m_Player.m_Team == 1)
                {
                    continue;
                }
                if (cnt1 != 0)
                {
                    cnt1--;
                    continue;
                }

                STRUCT_AISTATE temp = new STRUCT_AISTATE();

                if (iter.Value.GetAIState(ref temp))
                {
                    MSG_AIStates.AiList[ai_cnt++] = temp;
                }
                if (ai_cnt == MSG_AIStates.AiList.Length)
                {
                    break;
                }
                cnt1 = 1;
            }

            cnt1 = 1;
            foreach (KeyValuePair<int, AIUserProc> iter in m_UserAIList)
            {
                if (iter.Value.m_Player.m_Team != 1)
                {
                    continue;
                }
                if (cnt1 != 0)
                {
                    cnt1--;
                    continue;
                }

                STRUCT_AISTATE temp = new STRUCT_AISTATE();

                if (iter.Value.GetAIState(ref temp))
                {
                    MSG_AIStates.AiList[ai_cnt++] = temp;
                }
                if (ai_cnt == MSG_AIStates.AiList.Length)
                {
                    break;
                }
                cnt1 = 1;
            }

            foreach (KeyValuePair<int, AIProc> iter in m_MonserAIList2)
            {
                STRUCT_AISTATE temp = new STRUCT_AISTATE();

                if (iter.Value.GetAIState(ref temp))
                {
                    MSG_AIStates.AiList[ai_cnt++] = temp;
                }
                if (MSG_AIStates.AiList.Length == ai_cnt)
                {
                    break;
                }
            }
        }

        NetMSGManager.MSG_AIStateList(MSG_AIStates, ai_cnt);
    }

    /// <summary>
    /// 모바일 App OnApplicationPause 호출
    /// </summary>
    /// <param name="paused">True, False</param>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (CNetworkManager.GetInstance().IsConnected())
        {
            if (pauseStatus == true)
            {
                NetMSGManager.MSG_UpdateHomeState(30000);
                Debug.Log("pause ------------- true");
                CNetworkManager.GetInstance().MsgUpdate();
            }
            else
            {
                Debug.Log("pause ------------- false");
                NetMSGManager.MSG_UpdateHomeState(20000);
            }
        }
    }


    public enum ACTIONTYPE : short
    {
        eAnimationIdle = 0,
        eAttackAim = 1,
        eViewAngle = 2,
        eAnimationAttack = 3,
        eSetMoveUP = 10,
        eSetMoveUPCancel = 11,
        eTeleport = 12,
        eRecallStart = 20,
        eRecallCancel = 21,
        eRecall = 22,
        eChangeWeapone = 100,
        eChangeSubWeapone = 101,
        // mined ore tile types, see UIManager.AddMateral
        eMUICoinDrop1 = 105,
        eMUICoinDrop2 = 106,
        eMUICoinDrop3 = 107,
        eMUICoinget1 = 108,
        eMUICoinget2 = 109,
        eMUICoinget3 = 110,
        AttackTargetTower0_1 = 200,
        AttackTargetTower0_2 = 201,
        AttackTargetTower1_1 = 202,
        AttackTargetTower1_2 = 203,
        AttackTargetTower2_1 = 204,
        AttackTargetTower2_2 = 205,
        AttackTargetTower3_1 = 206,
        AttackTargetTower3_2 = 207,
        AIEvent = 1000,
        AIEventMax = 2000,
        AIStateCheck = 3000,
        AIState = 3001,
        eUserMessage = 4000,
        eUserMessage1 = 4001,
        eUserMessage2 = 4002,
        eUserMessage3 = 4003,
        eUserMessage4 = 4004,
        eUserMessage5 = 4005,
        eUserMessage6 = 4006,
        eUserMessage7 = 4007,
        eUserMessage8 = 4008,
        eUserMessage9 = 4009,
        eUserMessage10 = 4010,
        eUserMessageIcon1 = 4011,
        eUserMessageIcon2 = 4012,
        eUserMessageIcon3 = 4013,
        eUserMessageIcon4 = 4014,
        eUserMessageIcon5 = 4015,
        eUserMessageIcon6 = 4016,
        eUserMessageIcon7 = 4017,
        eUserMessageIcon8 = 4018,
        eUserMessageIcon9 = 4019,
        eUserMessageIcon10 = 4020,
        eUserMessageEnd = 4030,
    }
}

/*
 * Declares the protocol's numeric message IDs, the loading-step and combat/AI enums, and the
 * message structs carried under those IDs. Each message struct uses sequential layout with 4-byte
 * packing and starts with a Session head, followed by its payload fields. Arrays are declared as
 * ByValArray with a SizeConst, so under interop marshalling they become inline fixed blocks. That
 * makes every message a constant size. Changing a field's order, type or array size changes the
 * byte layout of that message.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using UnityEngine;

/**************************************
     통합 프로토콜 번호 입니다.
     서버 소스 및 클라이언트 소스 공유 
***************************************/

public enum MESSAGETYPE
{
    // 공용으로 사용할 메세지
    _MSG_Log = 256,
    /// <summary>
    /// Members count up from 256, so _MSG_Ping is 257, _MSG_Error 258 and _MSG_AccountClose 269.
    /// Inserting a member here renumbers every later one in this group.
    /// </summary>
    _MSG_Ping,
    _MSG_Error,
    _MSG_STD,
    _MSG_Login,
    _MSG_LoginData,
    _MSG_Logout,
    _MSG_ReqRoomMatch,
    _MSG_ReqRoomState,
    _MSG_UpdateRoomState,
    _MSG_MatchRoomData,
    _MSG_RoomList,
    _MSG_UpdateChangeRoomState,
    _MSG_AccountClose,

    /// <summary>
    /// The explicit 2048 restarts numbering, so _MSG_RoomDataResource is 2049, _MSG_Move 2050 and
    /// _MSG_UpdateHomeState 2087. The gap after 269 keeps the two groups apart.
    /// </summary>
    _MSG_RoomData = 2048,
    _MSG_RoomDataResource,

    _MSG_Move,
    _MSG_Attack,
    _MSG_AttackList,
    _MSG_AttackCastUnit,
    _MSG_UpdateBrick,
    _MSG_UpdateUserInfo,
    _MSG_JoinRoom,
    _MSG_OutRoom,
    _MSG_ReqSummonMob,
    _MSG_CreateMob,
    _MSG_DeleteMob,
    _MSG_CreateMobList,
    _MSG_BrickList,
    _MSG_UpdateUserMaterial,
    _MSG_ReqRevive,
    _MSG_WarResult,
    _MSG_ActionCast,
    _MSG_SwapWeapon,
    _MSG_UpdateMobInfo,
    _MSG_UpdateMobKill,
    _MSG_UpdateMobKillTime,
    _MSG_UpdateWarState,
    _MSG_GetWarResult,
    _MSG_ReqUserInfo,
    _MSG_CreateBot,
    _MSG_CastBotInfo,
    _MSG_ReJoinRoom,
    _MSG_ReJoinRoomFail,
    _MSG_Imprint,
    _MSG_AIStateList5,
    _MSG_AIStateList10,
    _MSG_AIStateList15,
    _MSG_AIStateList20,
    _MSG_AIState,
    _MSG_TestPing,
    _MSG_BattleExp,
    _MSG_AIStateUserList,
    _MSG_UpdateHomeState,

    /// <summary>
    /// A third block starts at 4096, so _MSG_CloseServer is 4097.
    /// </summary>
    _MSG_UpdateRoomInfo = 4096,
    _MSG_CloseServer,
}

/// <summary>
/// Values run 0 to 7 in declaration order, from eNone to eGamePlay.
/// </summary>
public enum LodingStep
{
    eNone = 0,
    eStart,
    eMapData,
    eMapBuild,
    eConnectGameServer,
    eConnectOK,
    eJoinRoom,
    eGamePlay,
}


# region [구조체]
/// <summary>
/// Pack = 4 caps field alignment at 4 bytes, so the two bytes MapID and MapType sit directly after
/// the two ushorts without padding.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
[Serializable()]
public struct MSG_MatchRoomData
{
    /// <summary>
    /// Session comes first in every message struct in this file.
    /// </summary>
    public Session head;

    public ushort Channel;
    public ushort RoomIdx;
    public byte MapID;
    public byte MapType;

    /// <summary>
    /// Both arrays in this struct are fixed at 16 slots when marshalled.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public ushort[] UserSession;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public STRUCT_MATCH_USERINFO[] UserInfo;
}

[StructLayout(LayoutKind.Sequential, Pack = 4)]
[Serializable()]
public struct MSG_RoomData
{
    public Session head;

    public ushort RoomIdx;
    public byte MapID;
    public byte MapType;

    /// <summary>
    /// RoomIdx, MapID and MapType take 4 bytes together, so RoomUID and the ints after it stay on
    /// 4-byte boundaries.
    /// </summary>
    public uint RoomUID;
    public int WarTime;
    public int TotalAdmission;
    public int RoomLevel;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public ushort[] UserSession;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public STRUCT_USERINFO[] UserInfo;

    // 유저 이름
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public STRUCT_MOBNAME[] UserName;
}

[StructLayout(LayoutKind.Sequential, Pack = 4)]
[Serializable()]
public struct MSG_RoomDataResource
{
    public Session head;

    public ushort RoomIdx;
    public byte MapID;
    public byte MapType;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public Int16[] GenGroup;

    /// <summary>
    /// At 100 slots this is the largest fixed array here, so this message's marshalled size is
    /// dominated by 100 times the size of STRUCT_RESOURCE.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    public STRUCT_RESOURCE[] ResourceList;
}
#endregion

/// <summary>
/// Twelve 10-slot arrays follow two Int32 fields: five UInt16 arrays and seven Int16 arrays. The
/// payload after head is therefore 4 + 4 + 12 × 10 × 2 = 248 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
[Serializable()]
public struct MSG_CastBotInfo
{
    public Session head;

    public Int32 BotSession;
    public Int32 CastTarget;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public UInt16[] AIMob;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public UInt16[] AIMode;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public UInt16[] TowerMob;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public UInt16[] MoveMob;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public UInt16[] AttackMob;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public Int16[] ptstart;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public Int16[] ptend;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public Int16[] ptstep;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public Int16[] TarPosX;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public Int16[] TarPosY;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public Int16[] TarPosZ;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public Int16[] Hp;
}

/// <summary>
/// A plain integer triple with no layout or marshalling attributes, unlike the message structs.
/// </summary>
public struct IPoint3
{
    public int x;
    public int y;
    public int z;
}

/// <summary>
/// RoomIdx comes before Channel here, the reverse of MSG_MatchRoomData, so the two layouts are not
/// interchangeable.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
[Serializable()]
public struct MSG_UpdateRoomInfo
{
    public Session head;

    public ushort RoomIdx;
    public ushort Channel;
    public byte MapID;
    public byte MapType;

    /// <summary>
    /// RoomIdx, Channel, MapID, MapType and UserCount total 8 bytes, which keeps TotalAdmission
    /// 4-byte aligned.
    /// </summary>
    public ushort UserCount;
    public int TotalAdmission;
    public int RoomLevel;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public NET_INT64[] UserUID;
}

/// <summary>
/// Values run 0 to 4, from eNone to eGuided.
/// </summary>
public enum ATTACK_TYPE
{
    eNone = 0,
    eMelee,
    eRange,
    eSuicide,
    eGuided,
}

/// <summary>
/// Value 5 is skipped, so WeaponMelee is 6, WeaponRange 7, WeaponRange_Special 8 and MaxType 9. MaxType counts the gap
/// too, so it is not the number of named types.
/// </summary>
public enum EQUIP_ITEM_TYPE
{
    Head = 0,
    Helmet,
    Armor,
    Gloves,
    Shoes,
    WeaponMelee = 6,
    WeaponRange,
    WeaponRange_Special,
    MaxType,
}

#region [MSG_Attack]
/// <summary>
/// Each UnityEngine Vector3 marshals as three floats, or 12 bytes. The payload after head is six
/// UInt16s (12), then Pos (12), Direction (4), TarPos (12), AngleX, AngleY, AttackWeapon and
/// TargetHP (16), giving 56 bytes with no padding.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
[Serializable()]
public struct MSG_Attack
{
    public Session head;

    public UInt16 MobSession;
    public UInt16 UnitID;
    public UInt16 Target;
    public UInt16 DamRate;

    public UInt16 Damage;
    public UInt16 Cri;
    public Vector3 Pos;
    public float Direction;

    public Vector3 TarPos;
    public float AngleX;
    public float AngleY;
    public int AttackWeapon;

    public Int32 TargetHP;
}

/// <summary>
/// Five arrays of 8 slots each follow: four UInt16 arrays of 16 bytes and one Int32 array of 32
/// bytes. With the 20 bytes of scalar fields and Pos, the payload after head is 116 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
[Serializable()]
public struct MSG_AttackList
{
    public Session head;

    public UInt16 MobSession;
    public UInt16 UnitID;
    public Vector3 Pos;

    public int AttackWeapon;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public UInt16[] DamRate;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public UInt16[] Target;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public UInt16[] Dam;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public UInt16[] Cri;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public Int32[] TargetHP;
}
#endregion

// AI관련...
#region [AI 구조체 list]

public delegate void AIProcess();

public enum AI_MODE
{
    /// <summary>
    /// Members take consecutive values from 0, so eMovePos is 17, eTeleport 18, eMoveAttackTower 35
    /// and eIdle 36. Inserting a member shifts every later value, and the aliases below shift with
    /// their targets.
    /// </summary>
    eNone = 0,
    eStand,                 //대기상태
    eReturn,                //System유닛 기본위치 존재시 해당좌표로 복귀
    eFloowMove,             //탐지된 적들중 가장가까운적 추적이동
    eAttackPress,           //공격이 눌렸다.
    eAttack,               //타겟유닛을 타겟팅하여 공격함(tState변수에 Timer주의)
    eAttackWait,           //공격후 딜을들을대기
    eAttackMove,           //탐지된 적들중 가장가까운적 추적이동
    eAttackGuided,			//공격이 눌렸다.
    eAttackSuicide,			//자폭이 눌렸다
    eRegenHP,              //리젠HP동작

    eMoveing,               //AI MOVE중 상태
    eAttackAim,

    eMsgWait,              //기본명령없이 대기상태 nState는 Stop

    eStartinging,           //Casting중 상태
    eSetMoveTower,         //타워 이동셋팅 상태
    eTowerMoveing,         //타워이동 상태
    eMovePos,              //서버 송신위치로 이동

    // 포커스 유닛이 적 유닛(defend 타입 자신이 bot 이면 공격 대상)
    eTeleport,

    eAttackMelee,
    eAttackRange,
    eMoveUp,
    eMoveUpCancel,
    eMoveAttackWait,

    eFindTarget,
    eTargetCancel,
    eReSetAi,
    eSetMoveUP,
    eTowerDefend,
    eReqRevive,
    eGetItemMove,
    eTeleportHPSet,
    eTowerAttackTarget,
    eGetOutMyTarget,
    eAttackMeleeMove,
    eMoveAttackTower,
    // The bot states AIUserProc sends by these names are the ones its MSG_AI handles by the older ones.
    eIdle,
    /// <summary>
    /// Each alias shares its target's number, so eMove equals eMovePos (17). A switch cannot list
    /// an alias and its target as separate cases, and ToString on such a value may print either
    /// name.
    /// </summary>
    eMove = eMovePos,
    eMoveCancel = eTowerMoveing,
    eInitMove = eMoveUpCancel,
    eMoveTower = eSetMoveTower,
    eMeleeJump = eAttackMelee,
    eJumpMoveAttack = eAttackMeleeMove,

}

/// <summary>
/// Values run 0 to 6, from eNone to Attacked.
/// </summary>
public enum ATTACKFIEND_TYPE
{
    eNone = 0,
    Min,
    User,
    Tower,
    Air,
    Ground,
    Attacked,
}
#endregion

/*
 * Builds game request structs from parameters and values read from GD, then sends each one through
 * SendPacketMessage. SendPacketMessage wraps the struct in a PacketStruct and sends the bytes
 * through CNetworkManager when connected, or hands them to TutorialManager.PacketProc when not.
 * The file also defines wire structs that store positions as fixed-point or byte fields, plus
 * PacketToStruct and PacketStruct, which convert between structs and byte arrays through unmanaged
 * memory. An outgoing packet is a 12-byte header (length, marker, type, connection id, tick)
 * followed by the struct's bytes with its first 12 stripped.
 */
using UnityEngine;
using System.Collections;
using System;

public class NetMSGManager : MonoBehaviour
{
	public static float MSGSEND_TIME = 0;

	public static void MSG_Login(ushort Version)
	{
		MSG_Login ms = new MSG_Login();
		FN.NewStruct<MSG_Login>(ref ms);
		ms.AccountID = GD.AccountID;
		ms.Version = Version;
		FN.CopyStringByteData(ref ms.UserName.name, GD.AccountInfo.AccountNickName);
		SendPacketMessage<MSG_Login>(MESSAGETYPE._MSG_Login, ms);
	}

	public static void MSG_CreateMob(short mob, short state)
	{
		MSG_STD ms = new MSG_STD();
		ms.Param = mob;
		SendPacketMessage<MSG_STD>(MESSAGETYPE._MSG_STD, ms);
	}

	public static void MSG_ReqUserInfo()
	{
		SendPacketMessage<MSG_STD2>(MESSAGETYPE._MSG_ReqUserInfo, new MSG_STD2());
	}

	public static void MSG_Imprint(ushort mob, ushort tower, ushort state)
	{
		MSG_Imprint ms = new MSG_Imprint();
		ms.MobIndex = mob;
		ms.TargetTower = tower;
		ms.ImprintPoint = state;
		SendPacketMessage<MSG_Imprint>(MESSAGETYPE._MSG_Imprint, ms);
	}

	public static void MSG_ReqRoomState(ushort _roomstate)
	{
		MSG_ReqRoomState ms = new MSG_ReqRoomState();
		ms.RoomIdx = GD.m_RoomIdx;
		ms.MapID = GD.m_MapID;
		ms.MapType = GD.m_MapType;
		ms.Channel = GD.m_Channel;
		ms.RoomState = _roomstate;
		SendPacketMessage<MSG_ReqRoomState>(MESSAGETYPE._MSG_ReqRoomState, ms);
	}

	public static void MSG_CreateBot(ushort BotCount, int admission)
	{
		MSG_CreateBot ms = new MSG_CreateBot();
		ms.RoomIdx = GD.m_RoomIdx;
		ms.BotCount = BotCount;
		ms.Admission = admission;
		SendPacketMessage<MSG_CreateBot>(MESSAGETYPE._MSG_CreateBot, ms);
	}

	public static void MSG_ReqRoomMatch(byte type, byte Channel, byte mapStep, byte mapType, byte mapid, byte matchmapid, short AreneLevel, short AreneMinLevel, short AreneMaxLevel)
	{
		MSG_ReqRoomMatch ms = new MSG_ReqRoomMatch();
		ms.MatchType = type;
		ms.Channel = Channel;
		ms.MapID = mapid;
		ms.MatchMapID = matchmapid;
		ms.MatchStep = mapStep;
		ms.MapType = mapType;
		ms.AreneLevel = AreneLevel;
		ms.AreneMinLevel = AreneMinLevel;
		ms.AreneMaxnLevel = AreneMaxLevel;
		SendPacketMessage<MSG_ReqRoomMatch>(MESSAGETYPE._MSG_ReqRoomMatch, ms);
	}

	public static void MSG_ReqRevive(ushort mob, int admissiongold, Vector3 pos)
	{
		MSG_ReqRevive ms = new MSG_ReqRevive();
		ms.RoomIdx = GD.m_RoomIdx;
		ms.ReviveTarget = mob;
		ms.Admission = admissiongold;
		ms.Pos = pos;
		SendPacketMessage<MSG_ReqRevive>(MESSAGETYPE._MSG_ReqRevive, ms);
	}

	public static void MSG_AttackCastUnit(ushort mob, ushort UnitID, Vector3 pos, float anglex = 0f, float angley = 0f)
	{
		MSG_AttackCastUnit ms = new MSG_AttackCastUnit();
		ms.MobSession = mob;
		ms.UnitID = UnitID;
		ms.Pos = pos;
		ms.AngleX = anglex;
		ms.AngleY = angley;
		ms.TargetMob = 0;
		SendPacketMessage<MSG_AttackCastUnit>(MESSAGETYPE._MSG_AttackCastUnit, ms);
	}

	public static void MSG_ReJoinRoom(uint roomuid, int battlelevel, int battleexp, int material)
	{
		// Battle levels below 1 are clamped, so 0 or -3 is sent as 1.
		if (battlelevel <= 0)
			battlelevel = 1;

		// GD.m_MyMob is cleared before sending, so this request carries connection id 0 in its
		// header, because SendPacketMessage stamps GD.m_MyMob there.
		GD.m_MyMob = 0;

		MSG_ReJoinRoom ms = new MSG_ReJoinRoom();
		ms.RoomIdx = GD.m_RoomIdx;
		ms.UserUID = GD.AccountID;
		ms.RoomUID = roomuid;
		ms.UserTrophy = GD.AccountData.Trophy;
		ms.BattleLevel = battlelevel;
		ms.BattleExp = battleexp;
		ms.nMaterial = material;
		// The user info struct is copied into the message by reference from GD.m_UserInfoDB rather
		// than built here.
		FN.CopyStruct<STRUCT_USERINFO_DB>(ref ms.UserInfoDB, ref GD.m_UserInfoDB);
		SendPacketMessage<MSG_ReJoinRoom>(MESSAGETYPE._MSG_ReJoinRoom, ms);
	}

	public static void MSG_TestPing(float time)
	{
		MSG_TestPing ms = new MSG_TestPing();
		ms.CheckTime = time;
		SendPacketMessage<MSG_TestPing>(MESSAGETYPE._MSG_TestPing, ms);

		// Pumps the connection right away instead of waiting for the next LateUpdate, so the ping
		// is handed on as soon as possible.
		CNetworkManager.GetInstance().MsgUpdate();
	}

	public static void MSG_BattleExp(ushort mob, int addexp)
	{
		MSG_BattleExp ms = new MSG_BattleExp();
		ms.Session = mob;
		// addexp is narrowed to 16 bits, so only values within -32768..32767 arrive unchanged.
		ms.addexp = (short)addexp;
		SendPacketMessage<MSG_BattleExp>(MESSAGETYPE._MSG_BattleExp, ms);
	}

	public static void MSG_JoinRoom(short jointype, int admission)
	{
		// As in MSG_ReJoinRoom, clearing GD.m_MyMob first makes the join request go out with
		// connection id 0.
		GD.m_MyMob = 0;

		MSG_JoinRoom ms = new MSG_JoinRoom();
		ms.RoomIdx = GD.m_RoomIdx;
		ms.JoinType = jointype;
		ms.UserUID = GD.AccountID;
		ms.Admission = admission;
		ms.UserTrophy = GD.AccountData.Trophy;
		FN.CopyStruct<STRUCT_USERINFO_DB>(ref ms.UserInfoDB, ref GD.m_UserInfoDB);
		SendPacketMessage<MSG_JoinRoom>(MESSAGETYPE._MSG_JoinRoom, ms);
	}

	public static void MSG_ReqSummonMob(ushort Owner, ushort _monster, int _level, Vector3 _pos)
	{
		MSG_SummonMob ms = new MSG_SummonMob();
		ms.RoomIdx = GD.m_RoomIdx;
		ms.Owner = Owner;
		ms.MobId = _monster;
		ms.Pos = _pos;
		ms.Level = (char)_level;
		SendPacketMessage<MSG_SummonMob>(MESSAGETYPE._MSG_ReqSummonMob, ms);
	}

	public static void MSG_SwapWeapon(short _SwapType)
	{
		MSG_SwapWeapon ms = new MSG_SwapWeapon();
		ms.SwapType = _SwapType;
		// The message gets its own array of the same length, filled element by element, instead of
		// referring to GD's Equip array.
		ms.UserInfo.Equip = new STRUCT_CARD[GD.m_UserInfoDB.Equip.Length];
		for (int i = 0; i < GD.m_UserInfoDB.Equip.Length; ++i)
		{
			ms.UserInfo.Equip[i] = GD.m_UserInfoDB.Equip[i];
		}
		ms.UserInfo.BattleExp = GD.MyPlayer.m_BattleExp;
		ms.UserInfo.BattleLevel = (byte)GD.MyPlayer.m_BattleLevel;
		SendPacketMessage<MSG_SwapWeapon>(MESSAGETYPE._MSG_SwapWeapon, ms);
	}

	public static void MSG_Attack(ushort mob, ushort DamRate, ushort UnitID, ushort target, int dam, ushort cri, Vector3 pos, byte direction, Vector3 tarpos, int AttackWeapon, float anglex = 0f, float angley = 0f)
	{
		if (DamRate > 0 && DamRate <= 100)
		{
			// Reduces damage by DamRate percent using integer math. For example, dam 250 with
			// DamRate 30 gives 250 - 7500/100 = 175. A DamRate of 0 or above 100 leaves dam
			// unchanged before it is narrowed to ushort below.
			dam -= dam * DamRate / 100;
		}

		MSG_Attack ms = new MSG_Attack();
		ms.MobSession = mob;
		ms.DamRate = DamRate;
		ms.UnitID = UnitID;
		ms.Target = target;
		ms.Damage = (ushort)dam;
		ms.Pos = pos;
		ms.AngleX = anglex;
		ms.AngleY = angley;
		ms.TarPos = tarpos;
		ms.Direction = direction;
		ms.AttackWeapon = AttackWeapon;
		ms.Cri = cri;
		SendPacketMessage<MSG_Attack>(MESSAGETYPE._MSG_Attack, ms);

		// A second packet with the same contents is built with FN.ServerTick as its tick, whereas
		// the sent copy carries tick 0. Outside the tutorial, it is fed to GameManager.PacketProc
		// with false, so the local game receives the attack without waiting for the server.
		PacketStruct<MSG_Attack> ps = new PacketStruct<MSG_Attack>((short)MESSAGETYPE._MSG_Attack, GD.m_MyMob, (uint)FN.ServerTick, ms);
		if (!UIManager.Inst().m_bTutorial)
		{
			GameManager.Inst().PacketProc(ps.ToSend(), false);
		}
	}

	public static void MSG_AIStateUserList(MSG_AIStateUserList ms)
	{
		SendPacketMessage<MSG_AIStateUserList>(MESSAGETYPE._MSG_AIStateUserList, ms);
	}

	public static void MSG_AIStateList(MSG_AIStateList20 m, int cnt)
	{
		// Chooses a list struct by cnt: above 15 sends m unchanged as the 20 variant, 11 to 15
		// uses the 15 variant, 6 to 10 the 10 variant, and 5 or fewer the 5 variant. For example,
		// cnt 12 takes the 15 branch.
		if (cnt > 15)
		{
			SendPacketMessage<MSG_AIStateList20>(MESSAGETYPE._MSG_AIStateList20, m);
		}
		else if (cnt > 10)
		{
			MSG_AIStateList15 list15 = new MSG_AIStateList15();
			FN.NewStruct<MSG_AIStateList15>(ref list15);
			// Copies only as many leading entries as the smaller struct's AiList holds; later
			// entries of m are left out. The same pattern repeats in the branches below.
			for (int i = 0; i < list15.AiList.Length; ++i)
			{
				list15.AiList[i] = m.AiList[i];
			}
			SendPacketMessage<MSG_AIStateList15>(MESSAGETYPE._MSG_AIStateList15, list15);
		}
		else if (cnt > 5)
		{
			MSG_AIStateList10 list10 = new MSG_AIStateList10();
			FN.NewStruct<MSG_AIStateList10>(ref list10);
			for (int i = 0; i < list10.AiList.Length; ++i)
			{
				list10.AiList[i] = m.AiList[i];
			}
			SendPacketMessage<MSG_AIStateList10>(MESSAGETYPE._MSG_AIStateList10, list10);
		}
		else if (cnt <= 5)
		{
			MSG_AIStateList5 list5 = new MSG_AIStateList5();
			FN.NewStruct<MSG_AIStateList5>(ref list5);
			for (int i = 0; i < list5.AiList.Length; ++i)
			{
				list5.AiList[i] = m.AiList[i];
			}
			SendPacketMessage<MSG_AIStateList5>(MESSAGETYPE._MSG_AIStateList5, list5);
		}
	}

	public static void MSG_ActionCast(ushort mob, GameManager.ACTIONTYPE _ActionType, Vector3 _Pos, float _DirX, float _DirY)
	{
		MSG_ActionCast ms = new MSG_ActionCast();
		ms.MobSession = mob;
		ms.ActionType = (short)_ActionType;
		ms.AngleX = _DirX;
		ms.AngleY = _DirY;
		ms.Pos = _Pos;
		SendPacketMessage<MSG_ActionCast>(MESSAGETYPE._MSG_ActionCast, ms);
	}

	public static void MSG_Move(ushort mob, byte _Dir, byte _viewDir, Vector3 _prevPos, Vector3 _Pos, short _Movetype = 0)
	{
		MSG_Move ms = new MSG_Move();
		ms.MobSession = mob;
		ms.movetype = _Movetype;
		ms.Direction = _Dir;
		ms.ViewDirection = _viewDir;
		ms.PrevPos = _prevPos;
		ms.DestPos = _Pos;
		SendPacketMessage<MSG_Move>(MESSAGETYPE._MSG_Move, ms);
	}

	public static void MSG_OutRoom(short type)
	{
		MSG_OutRoom ms = new MSG_OutRoom();
		ms.OutType = type;
		ms.RoomIdx = GD.m_RoomIdx;
		ms.UserUID = GD.AccountID;
		SendPacketMessage<MSG_OutRoom>(MESSAGETYPE._MSG_OutRoom, ms);
	}

	public static void MSG_BlockAttack(short _hp, int _ResourceIDX, Vector3 _Pos, byte count)
	{
		MSG_UpdateBrick ms = new MSG_UpdateBrick();
		// The Type field of the brick message carries the _hp argument.
		ms.Type = _hp;
		ms.ResourceIDX = _ResourceIDX;
		ms.Pos = _Pos;
		ms.RoomIdx = GD.m_RoomIdx;
		ms.ResourceCount = count;
		SendPacketMessage<MSG_UpdateBrick>(MESSAGETYPE._MSG_UpdateBrick, ms);
	}

	public static void MSG_UpdateWarState(char state)
	{
		MSG_UpdateWarState ms = new MSG_UpdateWarState();
		ms.RoomIdx = GD.m_RoomIdx;
		ms.RoomState = state;
		SendPacketMessage<MSG_UpdateWarState>(MESSAGETYPE._MSG_UpdateWarState, ms);
	}

	public static void MSG_GetWarResult()
	{
		MSG_GetWarResult ms = new MSG_GetWarResult();
		ms.RoomIdx = GD.m_RoomIdx;
		SendPacketMessage<MSG_GetWarResult>(MESSAGETYPE._MSG_GetWarResult, ms);
	}

	public static void MSG_UpdateMobKill(ushort _mobId, int _mobSessino, uint createtime)
	{
		MSG_UpdateMobKill ms = new MSG_UpdateMobKill();
		ms.RoomIdx = GD.m_RoomIdx;
		ms.MobId = _mobId;
		ms.MobSession = _mobSessino;
		ms.CreateTime = createtime;
		SendPacketMessage<MSG_UpdateMobKill>(MESSAGETYPE._MSG_UpdateMobKill, ms);
	}

	public static void MSG_UpdateMobKillTime(ushort _mobId, int _mobSessino, uint createtime)
	{
		MSG_UpdateMobKill ms = new MSG_UpdateMobKill();
		ms.RoomIdx = GD.m_RoomIdx;
		ms.MobId = _mobId;
		ms.MobSession = _mobSessino;
		ms.CreateTime = createtime;
		SendPacketMessage<MSG_UpdateMobKill>(MESSAGETYPE._MSG_UpdateMobKillTime, ms);
	}

	public static void MSG_AttackList(ushort mob, ushort UnitID, Player[] target, int AttackWeapon, Vector3 pos, byte direction)
	{
		// The attacker's scores drive the damage calculation, so nothing is sent when the mob
		// cannot be found.
		Player attacker = GameManager.Inst().FindMob(mob);

		MSG_AttackList ms = new MSG_AttackList();
		FN.NewStruct<MSG_AttackList>(ref ms);
		ms.MobSession = mob;
		ms.UnitID = UnitID;
		ms.Pos = pos;
		ms.AttackWeapon = AttackWeapon;

		if (attacker != null)
		{
			// The loop runs to ms.Target.Length, so target must have at least that many entries.
			// Null entries leave their slots at the values set by FN.NewStruct.
			for (int i = 0; i < ms.Target.Length; ++i)
			{
				if (target[i] == null)
					continue;

				ms.Target[i] = target[i].m_Mob;
				// Cri[i] is passed by ref so the damage call can fill in the critical value for
				// that slot alongside Dam[i].
				ms.Dam[i] = FN.GetAIDamage(attacker.m_ScoreCritical, attacker.m_ScoreAtk, target[i].m_ScoreDefense, ref ms.Cri[i]);
			}
			SendPacketMessage<MSG_AttackList>(MESSAGETYPE._MSG_AttackList, ms);
		}
	}

	public static void MSG_UpdateMobInfo(ushort _mob, ushort _mobId, Vector3 _Pos, int _hp, int battlepoint)
	{
		MSG_UpdateMobInfo ms = new MSG_UpdateMobInfo();
		ms.MobId = _mobId;
		ms.Pos = _Pos;
		ms.RoomIdx = GD.m_RoomIdx;
		// HP is narrowed to a short here, although _hp arrives as an int.
		ms.HP = (short)_hp;
		ms.BattlePoint = battlepoint;
		ms.MobSession = _mob;
		SendPacketMessage<MSG_UpdateMobInfo>(MESSAGETYPE._MSG_UpdateMobInfo, ms);
	}

	public static void MSG_UpdateHomeState(ushort state)
	{
		MSG_UpdateHomeState ms = new MSG_UpdateHomeState();
		ms.RoomIdx = GD.m_RoomIdx;
		ms.UserSession = GD.m_MyMob;
		ms.NetState = state;
		SendPacketMessage<MSG_UpdateHomeState>(MESSAGETYPE._MSG_UpdateHomeState, ms);
	}

	public static void SendPacketMessage<T>(MESSAGETYPE type, T ms)
	{
		// The header tick is 0 here, unlike CNetworkManager.SendPacketMessage, which stamps game
		// time. When not connected and no TutorialManager exists, the packet goes nowhere.
		PacketStruct<T> ps = new PacketStruct<T>((short)type, GD.m_MyMob, 0, ms);

		if (CNetworkManager.GetInstance().IsConnected())
		{
			CNetworkManager.GetInstance().Send(ps.ToSend());
		}
		else
		{
			TutorialManager tutorial = TutorialManager.Inst();
			if (tutorial != null)
			{
				tutorial.PacketProc(ps.ToSend());
			}
		}
	}
}


public struct NET_INT64
{
	/// <summary>
	/// Makes data marshal inline as exactly 8 bytes, so the struct occupies a fixed 8-byte slot in
	/// message layouts.
	/// </summary>
	[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=8)]
	public byte[] data;
	
	public System.Int64 I64
	{
		get
		{
			// Assembles the value little-endian, with data[0] as the lowest byte. For example,
			// bytes 01 02 00 00 00 00 00 00 give 0x0201 = 513. data must be non-null and hold at
			// least 8 bytes.
			System.Int64 val = ((System.Int64)data[0]) | ((System.Int64)data[1]<<8) | ((System.Int64)data[2]<<16) | ((System.Int64)data[3]<<24)
				| ((System.Int64)data[4]<<32) | ((System.Int64)data[5]<<40) | ((System.Int64)data[6]<<48) | ((System.Int64)data[7]<<56);
			return val;
		}
		
		set
		{
			System.Int64 a = (value & 0x00000000000000ff);
			System.Int64 b = (value & 0x000000000000ff00) >> 8;
			System.Int64 c = (value & 0x0000000000ff0000) >> 16;
			System.Int64 d = (value & 0x00000000ff000000) >> 24;
			System.Int64 e = (value & 0x000000ff00000000) >> 32;
			System.Int64 f = (value & 0x0000ff0000000000) >> 40;
			System.Int64 g = (value & 0x00ff000000000000) >> 48;
			// The top byte is masked after the shift because shifting a negative Int64 right
			// copies the sign bit. For example, -1 stores 0xFF in all eight bytes.
			System.Int64 h = (value >> 56) & 0xff;
			
			data[0] = (byte)a;
			data[1] = (byte)b;
			data[2] = (byte)c;
			data[3] = (byte)d;
			data[4] = (byte)e;
			data[5] = (byte)f;
			data[6] = (byte)g;
			data[7] = (byte)h;
		}
	}
};

[System.Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
public struct STRUCT_AISTATE
{
	public UInt16 Session;
	public Int16 Event;

	public Int16 PosX;	//100배수..
	public Int16 PosY;	//100배수..
	public Int16 PosZ;	//100배수..

	public Int16 HP;
	public Int16 Param1;
	public Int16 Param2;
	
	/// <summary>
	/// The getter divides each short by 100. Since Int16 limits each axis to about -327.68..327.67,
	/// positions outside that range cannot be represented.
	/// </summary>
	public Vector3 Pos
	{ 
		get
		{
			return new Vector3(PosX*0.01f,PosY*0.01f,PosZ*0.01f);
		}
		set
		{
			// The cast truncates toward zero, so x = 1.239 is stored as 123 and reads back as
			// 1.23.
			PosX = (short)(value.x*100f);
			PosY = (short)(value.y*100f);
			PosZ = (short)(value.z*100f);
		}
	}


};


[System.Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
public struct MSG_AttackCastUnit
{
	public Session head;


	public UInt16 MobSession;

	public UInt16 UnitID;
	
	public Int16 PosX;	//100배수..
	public Int16 PosY;	//100배수..
	public Int16 PosZ;	//100배수..

	//타겟의 위치.. 폭탄이 목표로하는 인게임 목표
	public Int16 TarPosX;	//100배수..
	public Int16 TarPosY;	//100배수..
	public Int16 TarPosZ;	//100배수..

	//발사 방향
	public float AngleX;
	public float AngleY;	

	public Int32 TargetMob;

	#region Getter / Setter.....
	/// <summary>
	/// Uses the same hundredths encoding as STRUCT_AISTATE.Pos, with the same range and truncation.
	/// </summary>
	public Vector3 Pos
	{ 
		get
		{
			return new Vector3(PosX*0.01f,PosY*0.01f,PosZ*0.01f);
		}
		set
		{
			PosX = (short)(value.x*100f);
			PosY = (short)(value.y*100f);
			PosZ = (short)(value.z*100f);
		}
	}


	//타겟의 위치.. 폭탄이 목표로하는 인게임 목표
	public Vector3 TarPos
	{ 
		get
		{
			return new Vector3(TarPosX*0.01f,TarPosY*0.01f,TarPosZ*0.01f);
		}
		set
		{
			TarPosX = (short)(value.x*100f);
			TarPosY = (short)(value.y*100f);
			TarPosZ = (short)(value.z*100f);
		}
	}
	#endregion....Getter / Setter
};




[System.Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
public struct MSG_UpdateBrick
{

	public Session head;

	public UInt16 RoomIdx;

	public Int16 Type;
	public Int32 ResourceIDX;
	public byte PosX;	//0-255
	public byte PosY;	//0-255
	public byte PosZ;	//0-255
	public byte ResourceCount;

	public Vector3 Pos
	{ 
		get
		{
			// The byte fields are whole units, so the getter returns integers only.
			return new Vector3(PosX,PosY,PosZ);
		}
		set
		{
			// Any fraction is dropped, so 12.7 is stored and read back as 12.
			PosX = (byte)(value.x);
			PosY = (byte)(value.y);
			PosZ = (byte)(value.z);
		}
	}
	
}


public class PacketToStruct<T>
{
	
	/// <summary>
	/// Returns false and leaves st untouched when nSize differs from Marshal.SizeOf(T). Otherwise
	/// it copies stSize bytes from the start of data, so data must hold at least that many.
	/// </summary>
	public static bool ToStruct(byte[] data, int nSize, ref T st)
	{
		//사이즈가 다르면 변환 실패.
		
		int stSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
		
		if (nSize != stSize)
		{
			return false;
		}
		
		System.IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(stSize);
		
		System.Runtime.InteropServices.Marshal.Copy(data, 0, ptr, stSize);
		
		// Copying through an unmanaged buffer lets the marshaller rebuild arrays and nested
		// structs according to T's layout attributes.
		st = (T)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(T));
		
		
		System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
		
		return true;
	}
	
}
;


public class PacketStruct<T>
{
	public const short HEADER_VALUE= -23236;	// pakcet header header 2byte 0xA53C

	/// <summary>
	/// Holds body bytes only; ToSend prepends the 12-byte header to a copy of it.
	/// </summary>
	protected  System.Collections.ArrayList alBuffer;

	public short	nType;
	public UInt16		nConnID;
	/// <summary>
	/// Written as 4 bytes at offset 8 of the header.
	/// </summary>
	public UInt32	nTick;	// 이 송신자가 이 요청을 보낼 때 tick count;

	/// <summary>
	/// Keeps instances from being created without a buffer; every public construction path goes
	/// through the constructor below, which allocates alBuffer.
	/// </summary>
	private PacketStruct() {}

	public PacketStruct(short nType, UInt16 nConnID, UInt32 nTick, T MessageStruct)
	{
		this.alBuffer = new System.Collections.ArrayList(3);
		
		this.nType = nType;
		this.nConnID = nConnID;
		this.nTick = nTick;
		
		//헤더제외 시켜서 넣는다
		InsertStruct(MessageStruct,true);//헤더 넣는 부분 날림..
	}
	public void InsertStruct(T MessageStruct)
	{
		//기본적으로 헤더 제외 시켜서 넣는다
		InsertStruct(MessageStruct,true );//헤더 넣는 부분 날림..
	}
	
	
	public void InsertStruct(T obj, bool bHeaderRemove)
	{
		//구조체의 크기를 구함.
		
		int line = System.Runtime.InteropServices.Marshal.SizeOf(obj);
		
		
		//bHeaderRemove가 true일 경우 해더 제거하여 넣는다..
		if ( bHeaderRemove == true && line <= 12 )
			return;
		
		
		//크기만큼 배열을 잡고..
		byte[] arr = new byte[line];
		
		//배열에 포인터를 할당..
		System.IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal(line);
		
		//p에 data내용을 copy
		System.Runtime.InteropServices.Marshal.StructureToPtr(obj, p, false);
		
		//arr배열에 copy --> arr에 data가 들어감..
		System.Runtime.InteropServices.Marshal.Copy(p, arr, 0, line);
		
		//p메모리 공간 해제..
		System.Runtime.InteropServices.Marshal.FreeHGlobal(p);
		
		// With stripping on, body bytes start at the struct's thirteenth byte. The final packet
		// has the same length as the struct because ToSend adds a 12-byte header back.
		for(int i = 0; i < arr.Length; ++i)
		{
			
			if( bHeaderRemove == true && i < 12 )
				continue;
			
			InsertBYTE( (byte)arr[i] );
		}
	}
	
	
	public Int16 Length
	{
		// Counts the 12-byte header plus the body; for example, a 20-byte body gives 32. The
		// result must fit in an Int16.
		get { return ((Int16)(alBuffer.Count+12)); }
	}

	/// <summary>
	/// 바이트 1개를 버퍼에 Enqueue
	/// </summary>
	/// <param name="BYTE">버퍼에 삽입될 바이트</param>
	public void InsertBYTE(byte BYTE)
	{
		alBuffer.Add(BYTE);
	}
	
	/// <summary>
	/// BYTE리스트를 버퍼에 Enqueue
	/// </summary>
	/// <param name="BYTEList">버퍼에 삽입될 바이트 리스트</param>
	public void InsertBYTEArray(byte[] BYTEList)
	{
		foreach(byte b in BYTEList) InsertBYTE(b);
	}	
	
	/// <summary>
	/// Send전에 호출되어 전송할 버퍼에 헤더를 삽입
	/// </summary>
	/// <returns>헤더와 메세지가 완성된 전송할 버퍼</returns>
	public byte[] ToSend()
	{//변환된 스트턱 . 바이트 배열..
		// Works on a copy, so calling ToSend again on the same instance yields the same bytes
		// rather than stacking headers.
		System.Collections.ArrayList bArray = new System.Collections.ArrayList(alBuffer);
		
		Int16 length = Length;
		
		// Each field is inserted at the next offset: length at 0, marker at 2, type at 4,
		// connection id at 6 and tick at 8. BitConverter writes each in machine byte order.
		bArray.InsertRange (0,System.BitConverter.GetBytes(length));		// length:  2 bytes
		
		length=0;
		
		bArray.InsertRange(2, System.BitConverter.GetBytes(PacketStruct<T>.HEADER_VALUE));	// header:  2 bytes

		length = this.nType;
		
		bArray.InsertRange(4,System.BitConverter.GetBytes(length));			//type:    2 bytes			

		bArray.InsertRange(6, System.BitConverter.GetBytes(this.nConnID));			//connection ID: 2 bytes
		
		bArray.InsertRange(8, System.BitConverter.GetBytes(this.nTick));	// tick: 4 bytes
		//총 12byte
		
		byte[] data = new byte[bArray.Count];
		
		// Converts the untyped ArrayList of boxed bytes into the byte array that Send expects.
		bArray.CopyTo(0,data,0,bArray.Count);

		return data;
	}	
}

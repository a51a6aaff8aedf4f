using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_ReJoinRoom (2076), client to battle server, and _MSG_ReJoinRoomFail (2077) back with
/// Result set: 100 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_ReJoinRoom
{
	public Session head;

	public ushort RoomIdx;

	public NET_INT64 UserUID;

	public uint RoomUID;

	public int UserTrophy;

	public int BattleLevel;

	public int BattleExp;

	public int nMaterial;

	public int Result;

	public STRUCT_USERINFO_DB UserInfoDB;
}

using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_JoinRoom (2056), client to battle server: 84 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_JoinRoom
{
	public Session head;

	public ushort RoomIdx;

	public short JoinType;

	public NET_INT64 UserUID;

	public int Admission;

	public int UserTrophy;

	public STRUCT_USERINFO_DB UserInfoDB;
}

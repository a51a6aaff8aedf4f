using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// _MSG_CreateMob (2059), battle server to client: 52 bytes; head.ID is the new mob's session.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_CreateMob
{
	public Session head;

	public ushort RoomIdx;

	public short InfoType;

	public ushort MobId;

	public ushort Owner;

	public Vector3 Pos;

	public int HP;

	public int Versus;

	public ushort Level;

	public ushort OwnerLevel;

	public int LifeTime;

	public uint CreateTime;
}

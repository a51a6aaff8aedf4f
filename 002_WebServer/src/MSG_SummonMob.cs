using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// _MSG_ReqSummonMob (2058), client to battle server: 36 bytes. Level is a char, one byte on
/// the wire.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_SummonMob
{
	public Session head;

	public ushort RoomIdx;

	public ushort Owner;

	public ushort MobId;

	public Vector3 Pos;

	public char Level;
}

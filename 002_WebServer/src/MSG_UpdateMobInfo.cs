using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// _MSG_UpdateMobInfo (2068), client to battle server: 36 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_UpdateMobInfo
{
	public Session head;

	public ushort RoomIdx;

	public ushort MobSession;

	public ushort MobId;

	public short HP;

	public Vector3 Pos;

	public int BattlePoint;
}

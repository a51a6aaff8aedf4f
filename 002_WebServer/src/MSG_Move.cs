using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// _MSG_Move (2050), both ways: 44 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_Move
{
	public Session head;

	public ushort MobSession;

	public short movetype;

	public byte Direction;

	public byte ViewDirection;

	public Vector3 PrevPos;

	public Vector3 DestPos;
}

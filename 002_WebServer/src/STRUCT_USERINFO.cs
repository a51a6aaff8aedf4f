/*
 * Sequential, 4-byte-packed player state for binary messages; field order and types fix the
 * marshaled offsets, and Equip must marshal exactly seven cards.
 */
using System;
using System.Runtime.InteropServices;

using UnityEngine;

[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct STRUCT_USERINFO
{
	public Vector3 Pos;

	public short VisualInfo;

	public short Versus;

	public uint CreateTime;

	public short Hp;

	public short Mp;

	public int BattlePoint;

	public int BattleExp;

	public byte BattleLevel;

	public byte tmp;

	public ushort NetState;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
	public STRUCT_CARD[] Equip;
}

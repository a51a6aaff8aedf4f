using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// One monster of MSG_CreateMobList: 36 bytes. Session 0 marks an empty slot.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct STRUCT_MOBINFO
{
	public ushort Session;

	public ushort Owner;

	public ushort MobID;

	public ushort Level;

	public ushort OwnerLevel;

	public int Hp;

	public Vector3 pos;

	public int Versus;

	public uint CreateTime;
}

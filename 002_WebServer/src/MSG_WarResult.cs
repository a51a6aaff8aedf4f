/*
 * Fixed-layout, 4-byte-packed battle result message with a session header, room index, result and
 * timeout bytes, then 16 trophy values and 16 kill scores.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_WarResult
{
	public Session head;

	public ushort RoomIdx;

	public byte WarResult;

	public byte WarTimeout;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	public int[] UserTrophy;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	public STRUCT_KILLSCORE[] UserScore;
}

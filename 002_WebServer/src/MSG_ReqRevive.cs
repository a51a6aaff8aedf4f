using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// _MSG_ReqRevive (2064), client to battle server: 32 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_ReqRevive
{
	public Session head;

	public ushort RoomIdx;

	public ushort ReviveTarget;

	public int Admission;

	public Vector3 Pos;
}

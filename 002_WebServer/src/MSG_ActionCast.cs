using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// _MSG_ActionCast (2066), both ways: 36 bytes. ActionType is a GameManager.ACTIONTYPE.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_ActionCast
{
	public Session head;

	public ushort MobSession;

	public short ActionType;

	public float AngleX;

	public float AngleY;

	public Vector3 Pos;
}

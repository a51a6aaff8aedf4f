using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_UpdateWarState (2071), client to battle server: 16 bytes. RoomState is one byte.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_UpdateWarState
{
	public Session head;

	public ushort RoomIdx;

	public char RoomState;
}

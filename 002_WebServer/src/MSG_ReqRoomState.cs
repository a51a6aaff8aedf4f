using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_ReqRoomState (264), client to matching server: 20 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_ReqRoomState
{
	public Session head;

	public ushort RoomIdx;

	public byte MapID;

	public byte MapType;

	public ushort Channel;

	public ushort RoomState;
}

using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_UpdateRoomState (265), matching server to client: 20 bytes, the offsets of
/// MSG_ReqRoomState (the map type byte at 15 is not read).
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_UpdateRoomState
{
	public Session head;

	public ushort RoomIdx;

	public byte MapID;

	public ushort Channel;

	public ushort RoomState;
}

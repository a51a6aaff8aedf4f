using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_OutRoom (2057), client to battle server: 24 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_OutRoom
{
	public Session head;

	public short OutType;

	public ushort RoomIdx;

	public NET_INT64 UserUID;
}

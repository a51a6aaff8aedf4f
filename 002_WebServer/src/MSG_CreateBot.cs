using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_CreateBot (2074), client to battle server: 20 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_CreateBot
{
	public Session head;

	public ushort RoomIdx;

	public ushort BotCount;

	public int Admission;
}

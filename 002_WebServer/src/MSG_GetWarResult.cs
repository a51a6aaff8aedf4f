using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_GetWarResult (2072), client to battle server: 16 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_GetWarResult
{
	public Session head;

	public ushort RoomIdx;
}

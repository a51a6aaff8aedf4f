using System;
using System.Runtime.InteropServices;

/// <summary>
/// One mineral slot of MSG_RoomDataResource: 8 bytes. Type is the tile id, Count the ore steps
/// added to it, RegenTime the seconds left of war time at which it regrows.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct STRUCT_RESOURCE
{
	public short Type;

	public short Count;

	public int RegenTime;
}

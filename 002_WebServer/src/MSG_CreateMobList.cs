using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_CreateMobList (2061), battle server to client: 1164 bytes, always 32 slots.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_CreateMobList
{
	public Session head;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public STRUCT_MOBINFO[] MOBList;
}

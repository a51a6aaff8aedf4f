using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_BrickList (2062), battle server to client: 1548 bytes, always 512 cells; the cell
/// 0,0,0 marks an unused slot.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_BrickList
{
	public Session head;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
	public STRUCT_BRICK[] BrickList;
}

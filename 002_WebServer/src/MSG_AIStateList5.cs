/*
 * Fixed-layout packet: the common header followed by exactly five AI state entries.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_AIStateList5 (2079), both ways: 92 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_AIStateList5
{
	public Session head;

	/// <summary>
	/// SizeConst keeps all five slots on the wire: a 12-byte head plus 5 × 16 makes 92 bytes.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
	public STRUCT_AISTATE[] AiList;
}

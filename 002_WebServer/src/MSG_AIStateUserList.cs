using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_AIStateUserList (2086), both ways: 268 bytes, one slot per user (16).
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_AIStateUserList
{
	public Session head;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	public STRUCT_AISTATE[] AiList;
}

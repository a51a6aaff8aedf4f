using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_AIStateList10 (2080), both ways: 172 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_AIStateList10
{
	public Session head;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
	public STRUCT_AISTATE[] AiList;
}

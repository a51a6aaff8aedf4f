using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_AIStateList20 (2082), both ways: 332 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_AIStateList20
{
	public Session head;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
	public STRUCT_AISTATE[] AiList;
}

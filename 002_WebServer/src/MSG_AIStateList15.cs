using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_AIStateList15 (2081), both ways: 252 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_AIStateList15
{
	public Session head;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
	public STRUCT_AISTATE[] AiList;
}

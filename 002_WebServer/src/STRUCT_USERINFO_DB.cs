using System;
using System.Runtime.InteropServices;

/// <summary>
/// The user's name and equipment as sent when joining a room: 52 bytes. Equip has the 7 slots
/// of Player.EQUIP, like STRUCT_USERINFO.Equip.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct STRUCT_USERINFO_DB
{
	public STRUCT_MOBNAME UserName;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
	public STRUCT_CARD[] Equip;
}

using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_SwapWeapon (2067), both ways: 80 bytes; head.ID is the user who swapped.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_SwapWeapon
{
	public Session head;

	public short SwapType;

	public STRUCT_USERINFO UserInfo;
}

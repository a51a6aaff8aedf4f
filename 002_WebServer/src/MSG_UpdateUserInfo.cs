using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_UpdateUserInfo (2055), battle server to client: 108 bytes; head.ID is the user's
/// session, UserSlot its index in GD.m_UserSession.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_UpdateUserInfo
{
	public Session head;

	public short InfoType;

	public short UserSlot;

	public STRUCT_USERINFO UserInfo;

	public STRUCT_MOBNAME UserName;

	public int TotalAdmission;
}

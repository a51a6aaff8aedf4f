using System;
using System.Runtime.InteropServices;

/// <summary>
/// One user of MSG_MatchRoomData: 24 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct STRUCT_MATCH_USERINFO
{
	public STRUCT_MOBNAME UserName;
}

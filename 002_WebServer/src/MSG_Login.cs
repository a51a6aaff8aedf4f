using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_Login (260), client to matching server: 48 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_Login
{
	public Session head;

	public NET_INT64 AccountID;

	public ushort Version;

	public STRUCT_MOBNAME UserName;
}

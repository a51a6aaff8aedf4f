using System;
using System.Runtime.InteropServices;

/// <summary>
/// Header only (12 bytes): _MSG_ReqUserInfo (2073) carries no body.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_STD2
{
	public Session head;
}

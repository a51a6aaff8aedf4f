using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_DeleteMob (2060), battle server to client: 16 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_DeleteMob
{
	public Session head;

	public ushort DeleteSession;
}

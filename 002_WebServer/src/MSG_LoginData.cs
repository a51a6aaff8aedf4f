using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_LoginData (261), matching server to client: 16 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_LoginData
{
	public Session head;

	public ushort Session;
}

using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_BattleExp (2085), client to battle server: 16 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_BattleExp
{
	public Session head;

	public ushort Session;

	public short addexp;
}

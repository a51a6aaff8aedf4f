using System;
using System.Runtime.InteropServices;

/// <summary>
/// One destroyed block cell of MSG_BrickList: 3 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct STRUCT_BRICK
{
	public byte x;

	public byte y;

	public byte z;
}

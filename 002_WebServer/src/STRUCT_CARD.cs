using System;
using System.Runtime.InteropServices;

/// <summary>
/// One equipped card: 4 bytes (index, level, one pad byte).
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct STRUCT_CARD
{
	public short CardIndex;

	public byte CardLevel;
}

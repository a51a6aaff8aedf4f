using System;
using System.Runtime.InteropServices;

/// <summary>
/// One user's result line in MSG_WarResult: 12 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct STRUCT_KILLSCORE
{
	public int Kill;

	public int Death;

	public int Score;
}

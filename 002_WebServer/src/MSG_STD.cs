using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_STD (259) and _MSG_Error (258): 16 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_STD
{
	public Session head;

	public int Param;
}

using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_TestPing (2084), echoed by the server: 16 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_TestPing
{
	public Session head;

	public float CheckTime;
}

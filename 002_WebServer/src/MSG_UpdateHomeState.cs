/*
 * Fixed-layout packet: the header, then a room index, a user session and a state value.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_UpdateHomeState (2087), both ways: 20 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_UpdateHomeState
{
	public Session head;

	public ushort RoomIdx;

	public ushort UserSession;

	/// <summary>
	/// 12-byte head plus three ushorts is 18 bytes; Pack 4 pads it to 20.
	/// </summary>
	public ushort NetState;
}

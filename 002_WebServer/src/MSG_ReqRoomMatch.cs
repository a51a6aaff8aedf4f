using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_ReqRoomMatch (263), client to matching server: 24 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_ReqRoomMatch
{
	public Session head;

	public byte MatchType;

	public byte Channel;

	public byte MatchStep;

	public byte MapType;

	public byte MapID;

	public byte MatchMapID;

	public short AreneLevel;

	public short AreneMinLevel;

	public short AreneMaxnLevel;
}

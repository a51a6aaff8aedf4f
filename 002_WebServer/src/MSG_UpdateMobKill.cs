using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_UpdateMobKill (2069) both ways and _MSG_UpdateMobKillTime (2070): 24 bytes. MobId is
/// the killer's session (2069) or the monster id (2070), MobSession the victim.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_UpdateMobKill
{
	public Session head;

	public ushort RoomIdx;

	public ushort MobId;

	public int MobSession;

	public uint CreateTime;
}

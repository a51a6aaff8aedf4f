using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_UpdateUserMaterial (2063), battle server to client: 24 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_UpdateUserMaterial
{
	public Session head;

	public int HP;

	public int MP;

	public int Materials;
}

/*
 * Monster respawn entry: world position, a 64-bit tick and a short-typed monserID.
 */
using UnityEngine;

public struct STRUCT_REGENMONSER
{
	public Vector3 Pos;

	public long RegenTick;

	public short monserID;
}

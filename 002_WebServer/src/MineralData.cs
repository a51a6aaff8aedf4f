/*
 * Integer grid positions for minerals, one struct carrying a type and effect object, the other a
 * group.
 */
using UnityEngine;

public struct MineralData
{
	public int x;

	public int y;

	public int z;

	public int Type;

	public GameObject sfxObject;
}
public struct MineralDataPoint
{
	public int x;

	public int y;

	public int z;

	public int Group;
}

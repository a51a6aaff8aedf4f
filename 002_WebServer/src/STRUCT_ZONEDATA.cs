/*
 * Zone configuration: fog range and colour arrays, team start points and facing, item spawn
 * timing, and per-team lock and three view positions.
 */
using UnityEngine;

public struct STRUCT_ZONEDATA
{
	public int Map;

	public int Mode;

	public float FogMin;

	public float FogMax;

	public Color[] FogColor;

	public Color[] LightColor;

	public Color[] AmbientColor;

	public Color[] UnitColor;

	public Vector3[] ATemStart;

	public Vector3[] BTemStart;

	public Vector3 TeamAAngle;

	public Vector3 TeamBAngle;

	public string Icon;

	public string MapName;

	public int OpenGrade;

	public int ItemStartTime;

	public int ItemCoolTime;

	/// <summary>
	/// Item bounds come in three tiers; tier 1 has only a min and max, while tiers 2 and 3 also
	/// carry a step value.
	/// </summary>
	public int ItemMin1;

	public int ItemMax1;

	public int ItemStep2;

	public int ItemMin2;

	public int ItemMax2;

	public int ItemStep3;

	public int ItemMin3;

	public int ItemMax3;

	public Vector3 TeamALock;

	public Vector3 TeamAView1;

	public Vector3 TeamAView2;

	public Vector3 TeamAView3;

	public Vector3 TeamBLock;

	public Vector3 TeamBView1;

	public Vector3 TeamBView2;

	public Vector3 TeamBView3;
}

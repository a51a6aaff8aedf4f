using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_Imprint (2078), both ways: 20 bytes. ImprintPoint is an ImprintingType.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_Imprint
{
	public Session head;

	public ushort MobIndex;

	public ushort TargetTower;

	public ushort ImprintPoint;
}

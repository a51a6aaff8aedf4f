// STRUCT_ZONEDATA.Mode 값 (int 와 바로 비교한다)
public static class ZONEMODE
{
	public const int HOLY = 2;		// 타워 점령전 (GD.ZONE_MODE.eTOWER)
	public const int ARMY = 3;		// 본진 타워 2개
}

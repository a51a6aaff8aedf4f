/// <summary>
/// Attendance entry holding a type code and a count.
/// </summary>
public struct STRUCT_ATTENDANCE
{
	public int type;

	public int cnt;
}

/// <summary>
/// Internal aggro entry pairing a 64-bit update time with a point value.
/// </summary>
internal struct STRUCT_AIAGGRO
{
	public long updatetime;

	public int point;
}

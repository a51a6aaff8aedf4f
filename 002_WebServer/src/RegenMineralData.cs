/// <summary>
/// Mineral grid position and type, plus an integer regeneration time.
/// </summary>
public struct RegenMineralData
{
	public int x;

	public int y;

	public int z;

	public int Type;

	public int RegenTime;
}

/// <summary>
/// AI behaviour numbers plus rate, card and level arrays whose lengths this struct does not fix.
/// </summary>
public struct STRUCT_AIITEM
{
	public int Accuracy;

	public int Movecnt;

	public int Moverate;

	public float SummonTime;

	public float view;

	public int hitRate;

	public int atkLevel;

	public int moveLevel;

	public int[] rate;

	public int[] card;

	public int[] level;
}

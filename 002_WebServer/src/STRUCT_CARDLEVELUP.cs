/// <summary>
/// One card level-up row keyed by rank and level, with card and coin amounts.
/// </summary>
public struct STRUCT_CARDLEVELUP
{
	public int Rank;

	public int Level;

	public int Card;

	public int Coin;
}

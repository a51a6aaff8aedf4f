/// <summary>
/// Pairs a coin amount with a jewel amount.
/// </summary>
public struct STRUCT_COINPRICE
{
	public int coin;

	public int jewel;
}

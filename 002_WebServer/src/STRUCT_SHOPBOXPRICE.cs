/// <summary>
/// Three per-card values for a shop box, without the gold fields.
/// </summary>
public struct STRUCT_SHOPBOXPRICE
{
	public int card1;

	public int card2;

	public int card3;
}

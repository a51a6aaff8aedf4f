/// <summary>
/// Limited-offer entry: item id, box and box level, coin and jewel amounts, and title and message
/// text.
/// </summary>
public struct STRUCT_LIMITEDGOODS
{
	public string item_id;

	public int box;

	public int box_level;

	public int Coin;

	public int Jewel;

	public string title;

	public string msg;
}

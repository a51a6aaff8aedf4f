/// <summary>
/// The two card decks, AccountData.InventoryCard_1 and InventoryCard_2.
/// </summary>
public enum ACCOUNT_EQUIP_CARD
{
	SET1 = 0,
	SET2 = 1,
}

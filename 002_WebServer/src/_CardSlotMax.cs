/// <summary>
/// Card slots in one deck.
/// </summary>
public enum _CardSlotMax
{
	_CardSlot_MyMax = 6,
}

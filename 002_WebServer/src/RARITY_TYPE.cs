/// <summary>
/// Rarity tiers numbered 0 (None) through 9 (LR), in declared order.
/// </summary>
public enum RARITY_TYPE
{
	None,
	Normal,
	Rare,
	Epic,
	Legend,
	Mythic,
	SR,
	SSR,
	UR,
	LR
}

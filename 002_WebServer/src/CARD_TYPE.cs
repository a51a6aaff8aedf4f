/// <summary>
/// The card list sections of SceneCard.
/// </summary>
public enum CARD_TYPE
{
	SUMMON_CARD = 0,
	SKILL_CARD = 1,
}

/// <summary>
/// Achievement step record: identity, display text and icon, three integer conditions and a typed
/// reward.
/// </summary>
public struct STRUCT_ACHIEVEMENT
{
	public int ID;

	public int Step;

	public string Title;

	public string Desc;

	public string Icon;

	public int Condition1;

	public int Condition2;

	public int Condition3;

	public int RewardType;

	public int Reward;
}

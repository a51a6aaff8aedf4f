/// <summary>
/// Number of reward thresholds an achievement has.
/// </summary>
public enum Config
{
	ACHIEVEMENT_REWARD_MAX = 9,
}

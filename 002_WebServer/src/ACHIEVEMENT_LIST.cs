/// <summary>
/// Index into CAchievement.AchievementList; entry N reports as achievement_NN.
/// </summary>
public enum ACHIEVEMENT_LIST
{
	GROW_EQUIPMENTS = 8,
}

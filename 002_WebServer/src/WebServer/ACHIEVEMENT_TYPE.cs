namespace WebServer
{
    /// <summary>
    /// Index into CAchievement.AchievementList; entry N reports as achievement_NN.
    /// </summary>
    public enum ACHIEVEMENT_TYPE
    {
        GOODS_BUY = 10,
        OPEN_BOX = 11,
    }
}

using System;

namespace WebServer
{
    /// <summary>
    /// The account's achievement progress; entry N reports as achievement_NN.
    /// </summary>
    [Serializable]
    public class CAchievement
    {
        [Newtonsoft.Json.JsonProperty]
        public stAchievemnt[] AchievementList;
    }
}

using System;

namespace WebServer
{
    /// <summary>
    /// Progress of one achievement and how many of its rewards were taken.
    /// </summary>
    [Serializable]
    public struct stAchievemnt
    {
        [Newtonsoft.Json.JsonProperty]
        public int Count;
        [Newtonsoft.Json.JsonProperty]
        public int RewardStep;
    }
}

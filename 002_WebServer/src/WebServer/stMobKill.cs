using System;

namespace WebServer
{
    /// <summary>
    /// How many of one monster the account has killed.
    /// </summary>
    [Serializable]
    public class stMobKill
    {
        [Newtonsoft.Json.JsonProperty]
        public int nMobID;
        [Newtonsoft.Json.JsonProperty]
        public int nKillCount;

        public stMobKill(int mobId, int killCount)
        {
            nMobID = mobId;
            nKillCount = killCount;
        }
    }
}

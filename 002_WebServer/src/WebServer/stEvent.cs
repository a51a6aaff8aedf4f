using System;

namespace WebServer
{
    /// <summary>
    /// One event window (start and end in parts) with its box-time cut and its coin and trophy
    /// reward bonuses, in percent.
    /// </summary>
    [Serializable]
    public struct stEvent
    {
        [Newtonsoft.Json.JsonProperty]
        public int stYear;
        [Newtonsoft.Json.JsonProperty]
        public int stMonth;
        [Newtonsoft.Json.JsonProperty]
        public int stDay;
        [Newtonsoft.Json.JsonProperty]
        public int stHour;
        [Newtonsoft.Json.JsonProperty]
        public int stMinute;
        [Newtonsoft.Json.JsonProperty]
        public int edYear;
        [Newtonsoft.Json.JsonProperty]
        public int edMonth;
        [Newtonsoft.Json.JsonProperty]
        public int edDay;
        [Newtonsoft.Json.JsonProperty]
        public int edHour;
        [Newtonsoft.Json.JsonProperty]
        public int edMinute;
        [Newtonsoft.Json.JsonProperty]
        public int nBoxtime;
        [Newtonsoft.Json.JsonProperty]
        public int CoinReward;
        [Newtonsoft.Json.JsonProperty]
        public int TrophyReward;
    }
}

using System;

namespace WebServer
{
    /// <summary>
    /// One ranking row: place, nickname and trophies.
    /// </summary>
    [Serializable]
    public class CRank
    {
        [Newtonsoft.Json.JsonProperty]
        public int Rank;
        [Newtonsoft.Json.JsonProperty]
        public string AccountNickName;
        [Newtonsoft.Json.JsonProperty]
        public int Trophy;
    }
}

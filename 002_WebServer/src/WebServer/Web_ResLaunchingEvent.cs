using System;

namespace WebServer
{
    /// <summary>
    /// Balances and launch event progress after a claim.
    /// </summary>
    [Serializable]
    public class Web_ResLaunchingEvent
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ResLaunchingEvent
        [Newtonsoft.Json.JsonProperty]
        public int Coin;
        [Newtonsoft.Json.JsonProperty]
        public int Diamond;
        [Newtonsoft.Json.JsonProperty]
        public int Reward;
        [Newtonsoft.Json.JsonProperty]
        public int Win;
        [Newtonsoft.Json.JsonProperty]
        public int UseCoin;
    }
}

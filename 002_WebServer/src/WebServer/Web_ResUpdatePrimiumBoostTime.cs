using System;

namespace WebServer
{
    /// <summary>
    /// The premium boost period after a purchase.
    /// </summary>
    [Serializable]
    public class Web_ResUpdatePrimiumBoostTime
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ResUpdatePrimiumBoostTime
        [Newtonsoft.Json.JsonProperty]
        public DateTime PrimiumBoostExpireTime;
        [Newtonsoft.Json.JsonProperty]
        public DateTime PrimiumBoostBoxOpenTime;
    }
}

using System;

namespace WebServer
{
    /// <summary>
    /// Opens the premium boost box.
    /// </summary>
    [Serializable]
    public class Web_ReqPrimiumBoostBoxOpen
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ReqPrimiumBoostBoxOpen
        [Newtonsoft.Json.JsonProperty]
        public long AccountUID;
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
    }
}

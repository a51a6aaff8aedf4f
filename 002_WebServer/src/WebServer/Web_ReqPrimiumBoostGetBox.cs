using System;

namespace WebServer
{
    /// <summary>
    /// Asks for today's premium boost box.
    /// </summary>
    [Serializable]
    public class Web_ReqPrimiumBoostGetBox
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ReqPrimiumBoostGetBox
        [Newtonsoft.Json.JsonProperty]
        public long AccountUID;
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
    }
}

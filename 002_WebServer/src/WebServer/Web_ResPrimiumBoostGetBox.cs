using System;

namespace WebServer
{
    /// <summary>
    /// The premium boost box chosen for the account and when it can be opened.
    /// </summary>
    [Serializable]
    public class Web_ResPrimiumBoostGetBox
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ResPrimiumBoostGetBox
        [Newtonsoft.Json.JsonProperty]
        public int nSelectBox;
        [Newtonsoft.Json.JsonProperty]
        public DateTime PrimiumBoostBoxOpenTime;
    }
}

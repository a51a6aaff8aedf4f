using System;

namespace WebServer
{
    /// <summary>
    /// Admin billing log search. Findtype 0 finds by AccountUID, 1 by BillCode, 2 by the
    /// SendTime..ExpireTime date range.
    /// </summary>
    [Serializable]
    public class Web_ReqAdminBillingLog
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ReqAdminBillingLog
        [Newtonsoft.Json.JsonProperty]
        public int Findtype;
        [Newtonsoft.Json.JsonProperty]
        public long AccountUID;
        [Newtonsoft.Json.JsonProperty]
        public string BillCode;
        [Newtonsoft.Json.JsonProperty]
        public string SendTime;
        [Newtonsoft.Json.JsonProperty]
        public string ExpireTime;
    }
}

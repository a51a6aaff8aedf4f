using System;

namespace WebServer
{
    /// <summary>
    /// One purchase in the admin billing log.
    /// </summary>
    [Serializable]
    public class CUserBillLogAdmin
    {
        [Newtonsoft.Json.JsonProperty]
        public long idx;
        [Newtonsoft.Json.JsonProperty]
        public string UserID;
        [Newtonsoft.Json.JsonProperty]
        public string SKU;
        [Newtonsoft.Json.JsonProperty]
        public string OrderID;
    }
}

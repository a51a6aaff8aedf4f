using System;

namespace WebServer
{
    /// <summary>
    /// Asks the server to move the account to another server group.
    /// </summary>
    [Serializable]
    public class Web_ReqSetServer
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ReqSetServer
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int Server;
    }
}

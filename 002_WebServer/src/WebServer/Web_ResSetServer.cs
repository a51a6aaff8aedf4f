using System;

namespace WebServer
{
    /// <summary>
    /// The server group the account now belongs to.
    /// </summary>
    [Serializable]
    public class Web_ResSetServer
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ResSetServer
        [Newtonsoft.Json.JsonProperty]
        public int Server;
    }
}

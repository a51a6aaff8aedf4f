using System;

namespace WebServer
{
    /// <summary>
    /// A request that carries only its protocol number, e.g. _Web_ReqServerState.
    /// </summary>
    [Serializable]
    public class Web_REQ
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;
    }
}

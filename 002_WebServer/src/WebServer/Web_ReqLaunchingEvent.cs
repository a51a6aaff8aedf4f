using System;

namespace WebServer
{
    /// <summary>
    /// Claims the launch event reward of one goal slot.
    /// </summary>
    [Serializable]
    public class Web_ReqLaunchingEvent
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ReqLaunchingEvent
        [Newtonsoft.Json.JsonProperty]
        public long AccountUID;
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int slot;
    }
}

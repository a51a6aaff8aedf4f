using System;

namespace WebServer
{
    /// <summary>
    /// One lobby notice: its text, the window in which it is shown, and the seconds between
    /// repeats.
    /// </summary>
    [Serializable]
    public struct stNoticeMessage
    {
        [Newtonsoft.Json.JsonProperty]
        public string Message;
        [Newtonsoft.Json.JsonProperty]
        public DateTime StartTime;
        [Newtonsoft.Json.JsonProperty]
        public DateTime EndTime;
        [Newtonsoft.Json.JsonProperty]
        public int Delay;
    }
}

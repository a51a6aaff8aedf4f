using System;

namespace WebServer
{
    /// <summary>
    /// One mail with an attachment: goodstype 1 gold, 2 diamond, 3 box, 4 item; goods is the box
    /// or item index, goodscount the amount.
    /// </summary>
    [Serializable]
    public class CMailItem
    {
        [Newtonsoft.Json.JsonProperty]
        public long idx;
        [Newtonsoft.Json.JsonProperty]
        public int goodstype;
        [Newtonsoft.Json.JsonProperty]
        public int goods;
        [Newtonsoft.Json.JsonProperty]
        public int goodscount;
        [Newtonsoft.Json.JsonProperty]
        public string message;
        [Newtonsoft.Json.JsonProperty]
        public DateTime ItemexpireTime;
    }
}

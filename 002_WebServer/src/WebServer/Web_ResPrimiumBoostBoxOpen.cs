using System;
using System.Collections.Generic;

namespace WebServer
{
    /// <summary>
    /// The inventory and balances after the premium boost box was opened, with what it gave
    /// (nBox, nBoxGold).
    /// </summary>
    [Serializable]
    public class Web_ResPrimiumBoostBoxOpen
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ResPrimiumBoostBoxOpen
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<int, stItem> Inventory = new Dictionary<int, stItem>();
        [Newtonsoft.Json.JsonProperty]
        public int nCoin;
        [Newtonsoft.Json.JsonProperty]
        public int nDiamond;
        [Newtonsoft.Json.JsonProperty]
        public DateTime PrimiumBoostBoxOpenTime;
        [Newtonsoft.Json.JsonProperty]
        public int nBox;
        [Newtonsoft.Json.JsonProperty]
        public long nBoxGold;
    }
}

/*
 * Defines the JSON request and response bodies for a web mail item. The request names an account
 * and a mail item index. The response returns an inventory keyed by int, with diamond, coin, box
 * and gold box counts.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WebServer
{
    public class WEB_ReqWebMailItem
    {
        [JsonProperty]
        public int type;
        [JsonProperty]
        public long AccountUID;
        [JsonProperty]
        public long mailitemidx;
    }

    public class WEB_ResWebMailItem
    {
        [JsonProperty]
        public int type;

        /// <summary>
        /// The response key is AccountID while the request uses AccountUID, so the two JSON bodies
        /// differ on this name.
        /// </summary>
        [JsonProperty]
        public long AccountID;

        /// <summary>
        /// Stays null unless assigned, so it serializes as null.
        /// </summary>
        [JsonProperty]
        public Dictionary<int, stItem> Inventory;
        [JsonProperty]
        public int nDiamond;
        [JsonProperty]
        public int nCoin;
        [JsonProperty]
        public int nBox;
        [JsonProperty]
        public int nBoxGold;

        [JsonProperty]
        public long webitem;
    }
}

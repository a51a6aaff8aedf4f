/*
 * Defines the JSON response for limited goods. It returns an inventory, currency counts, and a map
 * from string keys to DateTime values.
 */
using System;
using System.Collections.Generic;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace WebServer
{
    public class Web_ResLimitedGoods
    {
        [JsonProperty]
        public int type;
        [JsonProperty]
        public long AccountID;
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
        /// <summary>
        /// Both dictionaries stay null unless assigned, so the JSON carries null for them.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, DateTime> LimitGoods;
    }
}

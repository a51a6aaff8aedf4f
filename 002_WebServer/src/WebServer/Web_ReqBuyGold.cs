/*
 * Defines the JSON bodies for a gold purchase request and its response. The response reports both
 * the gold total and the diamond total.
 */
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace WebServer
{
    public class Web_ReqBuyGold
    {
        [JsonProperty]
        public int type;
        [JsonProperty]
        public long AccountUID;
        [JsonProperty]
        public int AccountLogin;
        /// <summary>
        /// Every field is marked with JsonProperty, so each one is read and written under its exact
        /// field name.
        /// </summary>
        [JsonProperty]
        public int BuyGold;

    }

    public class Web_ResBuyGold
    {
        [JsonProperty]
        public int type;

        [JsonProperty]
        public long AccountUID;

        [JsonProperty]
        public int TotalGold;

        [JsonProperty]
        public int TotalDiamond;

    }
}

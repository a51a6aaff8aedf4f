/*
 * Defines the JSON request and response bodies for buying diamonds. The request carries the SKU,
 * token, amount, order ID and purchase time. The response returns only the account and its diamond
 * total.
 */
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace WebServer
{
    public class Web_ReqBuyDiamon
    {
        [JsonProperty]
        public int type;
        [JsonProperty]
        public long AccountUID;
        [JsonProperty]
        public int AccountLogin;
        /// <summary>
        /// SKU and Token are strings and are null when absent from the JSON.
        /// </summary>
        [JsonProperty]
        public string SKU;
        [JsonProperty]
        public string Token;
        [JsonProperty]
        public int BuyDiamond;
        [JsonProperty]
        public string orderId;                   //주문번호(buyGoogle)
        [JsonProperty]
        public long purchaseTime;                //주문시간(buyGoogle)
    }

    public class Web_ResBuyDiamon
    {
        [JsonProperty]
        public int type;

        [JsonProperty]
        public long AccountUID;

        [JsonProperty]
        public int TotalDiamond;

    }
}

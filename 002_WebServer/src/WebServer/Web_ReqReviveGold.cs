/*
 * Defines the JSON request and response bodies for spending gold on revive. The response returns
 * the gold total and one extra counter.
 */
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace WebServer
{
    public class Web_ReqReviveGold
    {
        [JsonProperty]
        public int type;
        [JsonProperty]
        public long AccountUID;
        [JsonProperty]
        public int AccountLogin;
        [JsonProperty]
        public int UseGold;

    }

    public class Web_ResReviveGold
    {
        [JsonProperty]
        public int type;

        [JsonProperty]
        public long AccountUID;

        [JsonProperty]
        public int TotalGold;

        /// <summary>
        /// Serialized under this exact field name, so renaming it changes the JSON key.
        /// </summary>
        [JsonProperty]
        public int LaunchingEvent_180400_UseCoin;      
    }
}

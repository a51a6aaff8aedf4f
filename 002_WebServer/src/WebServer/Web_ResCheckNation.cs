/*
 * Defines the JSON response carrying a nation string and a login time.
 */
using System;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using Newtonsoft.Json;


namespace WebServer
{
    public class Web_ResCheckNation
    {
        [JsonProperty]
        public int type;
        [JsonProperty]
        public string nation;
        [JsonProperty]
        public DateTime LoginTime;
    }
}

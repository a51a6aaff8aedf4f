/*
 * Defines the JSON request and response bodies for attendance. The request carries the account, a
 * login value and the day counts. The response returns attendance data and time, an inventory
 * keyed by int, and the diamond, coin, box and gold box counts.
 */
using System;
using System.Collections.Generic;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace WebServer
{
    public class Web_ReqAttendance
    {
        [JsonProperty]
        public int type;
        [JsonProperty]
        public long AccountUID;
        [JsonProperty]
        public int AccountLogin;
        [JsonProperty]
        public int day; //몇일인지
        [JsonProperty]
        public int serialday;  //연속시 몇일인지
    }

    public class Web_ResAttendance
    {
        [JsonProperty]
        public int type;
        [JsonProperty]
        public long AccountID;
        [JsonProperty]
        public int AttendanceData;
        /// <summary>
        /// Newtonsoft.Json writes DateTime as an ISO 8601 string by default.
        /// </summary>
        [JsonProperty]
        public DateTime AttendanceTime;
        /// <summary>
        /// Starts as an empty dictionary, so a response built without items serializes as {} rather
        /// than null.
        /// </summary>
        [JsonProperty]
        public Dictionary<int, stItem> Inventory = new Dictionary<int, stItem>();
        [JsonProperty]
        public int nDiamond;
        [JsonProperty]
        public int nCoin;
        [JsonProperty]
        public int nBox;
        [JsonProperty]
        public int nBoxGold;
    }
}

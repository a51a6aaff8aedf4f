using System;
using System.Collections.Generic;

namespace WebServer
{
    /// <summary>
    /// The billing log rows found.
    /// </summary>
    [Serializable]
    public class Web_ResAdminBillingLog
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;    //_Web_ResAdminBillingLog
        [Newtonsoft.Json.JsonProperty]
        public List<CUserBillLogAdmin> List = new List<CUserBillLogAdmin>();
    }
}

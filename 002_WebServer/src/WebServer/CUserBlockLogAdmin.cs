using System;

namespace WebServer
{
    /// <summary>
    /// One row of the admin block log (Web_ResAdminBlocklLog); no field of it is read.
    /// </summary>
    [Serializable]
    public class CUserBlockLogAdmin
    {
    }
}

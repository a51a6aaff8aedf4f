using System;

namespace WebServer
{
    /// <summary>
    /// One row of the admin mail log (Web_ResAdminMaillLog); no field of it is read.
    /// </summary>
    [Serializable]
    public class CMailItemAdmin
    {
    }
}

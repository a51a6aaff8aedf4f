using System;

namespace WebServer
{
    /// <summary>
    /// One owned card or piece of equipment (indexes below FN.MAX_ITEMCARD are equipment). In shop
    /// lists nCount is the number already bought.
    /// </summary>
    [Serializable]
    public class stItem
    {
        [Newtonsoft.Json.JsonProperty]
        public int nIndex;
        [Newtonsoft.Json.JsonProperty]
        public int nLevel;
        [Newtonsoft.Json.JsonProperty]
        public int nCount;

        public stItem()
        {
        }

        public stItem(int index, int level, int count)
        {
            nIndex = index;
            nLevel = level;
            nCount = count;
        }
    }
}

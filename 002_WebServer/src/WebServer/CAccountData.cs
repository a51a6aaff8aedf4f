using System;
using System.Collections.Generic;

namespace WebServer
{
    /// <summary>
    /// The whole account record, sent as a JSON string in Web_ResAccountData.AccountData. The
    /// reward box arrays hold the 4 war box slots (box type 0 = empty slot).
    /// </summary>
    [Serializable]
    public class CAccountData
    {
        [Newtonsoft.Json.JsonProperty]
        public int nLevel;
        [Newtonsoft.Json.JsonProperty]
        public int nBestLevel;
        [Newtonsoft.Json.JsonProperty]
        public DateTime BestLevelUpTime;
        [Newtonsoft.Json.JsonProperty]
        public int nCoin;
        [Newtonsoft.Json.JsonProperty]
        public int nDiamond;
        [Newtonsoft.Json.JsonProperty]
        public int Trophy;
        [Newtonsoft.Json.JsonProperty]
        public int MaxTrophy;
        [Newtonsoft.Json.JsonProperty]
        public int MaxWin;
        [Newtonsoft.Json.JsonProperty]
        public int MaxMVP;
        [Newtonsoft.Json.JsonProperty]
        public int MaxKillUser;
        [Newtonsoft.Json.JsonProperty]
        public int nServerGroup;
        [Newtonsoft.Json.JsonProperty]
        public int nBotMode;
        [Newtonsoft.Json.JsonProperty]
        public List<int> InventoryCard_1 = new List<int>();
        [Newtonsoft.Json.JsonProperty]
        public List<int> InventoryCard_2 = new List<int>();
        [Newtonsoft.Json.JsonProperty]
        public int nUseCardInventory;
        [Newtonsoft.Json.JsonProperty]
        public int nInventoryCardMaxSlot;
        [Newtonsoft.Json.JsonProperty]
        public List<int> InventoryEquip = new List<int>();
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<int, stItem> InventoryItem = new Dictionary<int, stItem>();
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<int, stMobKill> MobKillList = new Dictionary<int, stMobKill>();
        [Newtonsoft.Json.JsonProperty]
        public DateTime CardShopTime;
        [Newtonsoft.Json.JsonProperty]
        public List<stItem> CardShopList = new List<stItem>();
        [Newtonsoft.Json.JsonProperty]
        public int CardShopRefresh;
        [Newtonsoft.Json.JsonProperty]
        public DateTime FreeBoxTime;
        [Newtonsoft.Json.JsonProperty]
        public int MissionPoint;
        [Newtonsoft.Json.JsonProperty]
        public DateTime MissionBoxTime;
        [Newtonsoft.Json.JsonProperty]
        public int[] RewardBox = new int[4];
        [Newtonsoft.Json.JsonProperty]
        public int[] RewardBoxLevel = new int[4];
        [Newtonsoft.Json.JsonProperty]
        public DateTime[] RewardOpenBoxTime = new DateTime[4];
        [Newtonsoft.Json.JsonProperty]
        public int AttendanceContinuityData;
        [Newtonsoft.Json.JsonProperty]
        public DateTime AttendanceContinuityTime;
        [Newtonsoft.Json.JsonProperty]
        public DateTime ADTime;
        [Newtonsoft.Json.JsonProperty]
        public DateTime PrimiumBoostExpireTime;
        [Newtonsoft.Json.JsonProperty]
        public DateTime PrimiumBoostBoxOpenTime;
        [Newtonsoft.Json.JsonProperty]
        public int PrimiumBoostSelectBox;
        [Newtonsoft.Json.JsonProperty]
        public int LaunchingEvent_180100_Reward;
        [Newtonsoft.Json.JsonProperty]
        public int LaunchingEvent_180400_Reward;
        [Newtonsoft.Json.JsonProperty]
        public int LaunchingEvent_180400_Win;
        [Newtonsoft.Json.JsonProperty]
        public int LaunchingEvent_180400_UseCoin;
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, DateTime> LimitGoods = new Dictionary<string, DateTime>();
    }
}

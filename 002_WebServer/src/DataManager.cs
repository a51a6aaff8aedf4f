/*
 * Loads the CSV data tables into in-memory lookups and answers the game's queries for them. Inst()
 * builds a persistent object and calls LoadTables, which reads each table in turn with ReadTable
 * and turns its rows into structs, filing them by one int key or by two nested int keys. The
 * getters look rows up through FindRow, which returns the default value of the row type instead of
 * throwing when a key is absent. The tables stay as loaded; nothing here reloads or edits them
 * after Inst() succeeds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Holds the data tables AssetUpdate downloads into DataPath/tables, one CSV per table, read with
/// CSVReader. The first Inst() loads them all; a missing file or column throws there, which
/// LoginManager.MoveSceneLogin shows as the table error, and the next Inst() tries again.
/// </summary>
public class DataManager : MonoBehaviour
{
	private static DataManager m_Instance = null;

	/// <summary>
	/// Static, so code can read it before any Inst() call, and it then holds the default value;
	/// LoadTables fills it from the first BaseScore row.
	/// </summary>
	public static STRUCT_BASESCORE m_BaseScore;
	/// <summary>
	/// Starts as an empty dictionary and is swapped for the loaded one as a whole at the end of
	/// LoadTables, never filled in place.
	/// </summary>
	public static Dictionary<int, STRUCT_LIMITEDGOODS> g_LimitedGoods = new Dictionary<int, STRUCT_LIMITEDGOODS>();

	// [Group][Level]
	public Dictionary<int, Dictionary<int, STRUCT_EQUIPITEM>> EquipItemData = null;
	/// <summary>
	/// Keyed [Group][Level], the same layout as EquipItemData.
	/// </summary>
	public Dictionary<int, Dictionary<int, STRUCT_MONSTER>> MonsterCardData = null;
	// key: map id (MapID column)
	public Dictionary<int, STRUCT_ZONEDATA> ZoneData = null;

	Dictionary<int, STRUCT_USERGRADE> m_UserGrade;
	Dictionary<int, Dictionary<int, STRUCT_CARDLEVELUP>> m_CardLevelUp;
	Dictionary<int, Dictionary<int, STRUCT_ACHIEVEMENT>> m_Achievement;
	Dictionary<int, STRUCT_ATTENDANCE> m_Attendance;
	Dictionary<int, STRUCT_COINPRICE> m_CoinPrice;
	Dictionary<int, Dictionary<int, STRUCT_SHOPBOX>> m_ShopBox;
	Dictionary<int, STRUCT_SHOPBOXPRICE> m_ShopBoxPrice;
	Dictionary<int, STRUCT_SERVERLIST> m_ServerList;
	Dictionary<int, STRUCT_TILEDATA> m_TileData;
	Dictionary<int, Dictionary<int, STRUCT_AIITEM>> m_AIItem;
	/// <summary>
	/// The route key packs two point numbers into one int; GetAIRoute builds it the same way from
	/// its start and end arguments.
	/// </summary>
	Dictionary<int, Dictionary<int, List<Vector3>>> m_AIRoute;	// [Map][Start * 100 + End]
	Dictionary<int, List<Vector3>> m_AIMapPoint;
	Dictionary<int, List<Vector3>> m_DropPoint;
	Dictionary<int, int> m_LevelUpExp;
	Dictionary<int, int> m_ReviveGold;
	Dictionary<int, List<string>> m_AINickName;
	List<string> m_BadWord;

	public static DataManager Inst()
	{
		if (m_Instance == null)
		{
			GameObject go = new GameObject("DataManager");
			DataManager manager = go.AddComponent<DataManager>();
			// m_Instance is only assigned after LoadTables returns, so no caller can get a
			// half-loaded manager.
			try
			{
				manager.LoadTables();
			}
			catch
			{
				// Left unset so that the next call, after the data is repaired, loads again.
				Destroy(go);
				throw;
			}
			// Only a fully loaded manager survives scene changes; the failed one was destroyed
			// above.
			DontDestroyOnLoad(go);
			m_Instance = manager;
		}
		return m_Instance;
	}

	void LoadTables()
	{
		// A later row with the same Group and Level replaces the earlier one (AddRow uses the
		// indexer), and the same holds for every keyed table here.
		EquipItemData = new Dictionary<int, Dictionary<int, STRUCT_EQUIPITEM>>();
		foreach (Dictionary<string, object> p in ReadTable("EquipItem"))
		{
			STRUCT_EQUIPITEM d = new STRUCT_EQUIPITEM();
			d.Group = GetInt(p, "Group");
			d.Level = GetInt(p, "Level");
			d.ID = GetString(p, "ID");
			d.ItemType = GetInt(p, "ItemType");
			d.AnimationType = GetInt(p, "AnimationType");
			d.Attack = GetFloat(p, "Attack");
			d.AtkRange = GetFloat(p, "AtkRange");
			d.DmgRange = GetFloat(p, "DmgRange");
			d.Bullet = GetString(p, "Bullet");
			d.Effect_After = GetString(p, "Effect_After");
			d.Effect_Blow = GetString(p, "Effect_Blow");
			d.AddMaxHP = GetFloat(p, "AddMaxHP");
			d.AddChargeHP = GetFloat(p, "AddChargeHP");
			d.AddMaxMP = GetFloat(p, "AddMaxMP");
			d.AddChargeMP = GetFloat(p, "AddChargeMP");
			d.AddAtk = GetInt(p, "AddAtk");
			d.AddDefense = GetFloat(p, "AddDefense");
			d.AddSpeed = GetFloat(p, "AddSpeed");
			d.AddAgile = GetFloat(p, "AddAgile");
			d.AddCritical = GetFloat(p, "AddCritical");
			d.Rarity = GetInt(p, "Rarity");
			d.OpenGrade = GetInt(p, "OpenGrade");
			d.HideOffset = GetInt(p, "HideOffset");
			d.AimSound = GetString(p, "AimSound");
			d.AttackSound = GetString(p, "AttackSound");
			d.HitSound = GetString(p, "HitSound");
			AddRow(EquipItemData, d.Group, d.Level, d);
		}

		MonsterCardData = new Dictionary<int, Dictionary<int, STRUCT_MONSTER>>();
		foreach (Dictionary<string, object> p in ReadTable("Monster"))
		{
			STRUCT_MONSTER d = new STRUCT_MONSTER();
			d.Group = GetInt(p, "Group");
			d.Level = GetInt(p, "Level");
			d.Achievement = GetInt(p, "Achievement");
			d.ID = GetString(p, "ID");
			d.NameID = GetString(p, "NameID");
			d.CostMP = GetInt(p, "CostMP");
			d.CostMat = GetInt(p, "CostMat");
			d.Type = GetInt(p, "Type");
			// The int column is cast straight to the enum, so a number with no named member is
			// still stored.
			d.AttackType = (ATTACK_TYPE)GetInt(p, "AttackType");
			d.FindType = (ATTACKFIEND_TYPE)GetInt(p, "FindType");
			d.Sigth = GetFloat(p, "Sigth");
			d.Return_Range = GetFloat(p, "Return_Range");
			d.Atk_Range = GetFloat(p, "Atk_Range");
			d.Atk_Air = GetInt(p, "Atk_Air");
			d.Move_Ai = GetInt(p, "Move_Ai");
			d.Move_Type = GetFloat(p, "Move_Type");
			d.Move_Speed = GetFloat(p, "Move_Speed");
			d.HP = GetInt(p, "HP");
			d.Rarity = GetInt(p, "Rarity");
			d.OpenGrade = GetInt(p, "OpenGrade");
			d.LifeTime = GetInt(p, "LifeTime");
			d.Attack = GetInt(p, "Attack");
			d.Defense = GetInt(p, "Defense");
			d.Dmg_Range = GetFloat(p, "Dmg_Range");
			d.Atk_Cycle = GetInt(p, "Atk_Cycle");
			d.Bullet = GetString(p, "Bullet");
			d.Effect_Blow = GetString(p, "Effect_Blow");
			d.Summon_Sound = GetString(p, "Summon_Sound");
			d.Stature = GetFloat(p, "Stature");
			d.Bulletpos = GetFloat(p, "Bulletpos");
			d.Scale = GetFloat(p, "Scale");
			d.Size = GetFloat(p, "Size");
			d.Height = GetFloat(p, "Height");
			d.Kill_EXP = GetInt(p, "Kill_EXP");
			d.BulletWait = GetFloat(p, "BulletWait");
			d.Soundhit = GetString(p, "Soundhit");
			d.Summon_sfx = GetString(p, "Summon_sfx");
			d.soundDamage = GetString(p, "soundDamage");
			AddRow(MonsterCardData, d.Group, d.Level, d);
		}

		// Rows are keyed by the MapID column, while the Map column is only kept in d.Map;
		// GetZoneData looks up MapID.
		ZoneData = new Dictionary<int, STRUCT_ZONEDATA>();
		foreach (Dictionary<string, object> p in ReadTable("ZoneData"))
		{
			STRUCT_ZONEDATA d = new STRUCT_ZONEDATA();
			d.Map = GetInt(p, "Map");
			d.Mode = GetInt(p, "Mode");
			d.FogMin = GetFloat(p, "FogMin");
			d.FogMax = GetFloat(p, "FogMax");
			// Colour and start-point lists come from numbered columns (FogColor1, FogColor2, ...),
			// so their length follows the file.
			d.FogColor = GetColors(p, "FogColor");
			d.LightColor = GetColors(p, "LightColor");
			d.AmbientColor = GetColors(p, "AmbientColor");
			d.UnitColor = GetColors(p, "UnitColor");
			d.ATemStart = GetVectors(p, "ATemStart");
			d.BTemStart = GetVectors(p, "BTemStart");
			d.TeamAAngle = GetVector(p, "TeamAAngle");
			d.TeamBAngle = GetVector(p, "TeamBAngle");
			d.Icon = GetString(p, "Icon");
			d.MapName = GetString(p, "MapName");
			d.OpenGrade = GetInt(p, "OpenGrade");
			d.ItemStartTime = GetInt(p, "ItemStartTime");
			d.ItemCoolTime = GetInt(p, "ItemCoolTime");
			d.ItemMin1 = GetInt(p, "ItemMin1");
			d.ItemMax1 = GetInt(p, "ItemMax1");
			d.ItemStep2 = GetInt(p, "ItemStep2");
			d.ItemMin2 = GetInt(p, "ItemMin2");
			d.ItemMax2 = GetInt(p, "ItemMax2");
			d.ItemStep3 = GetInt(p, "ItemStep3");
			d.ItemMin3 = GetInt(p, "ItemMin3");
			d.ItemMax3 = GetInt(p, "ItemMax3");
			d.TeamALock = GetVector(p, "TeamALock");
			d.TeamAView1 = GetVector(p, "TeamAView1");
			d.TeamAView2 = GetVector(p, "TeamAView2");
			d.TeamAView3 = GetVector(p, "TeamAView3");
			d.TeamBLock = GetVector(p, "TeamBLock");
			d.TeamBView1 = GetVector(p, "TeamBView1");
			d.TeamBView2 = GetVector(p, "TeamBView2");
			d.TeamBView3 = GetVector(p, "TeamBView3");
			ZoneData[GetInt(p, "MapID")] = d;
		}

		m_TileData = new Dictionary<int, STRUCT_TILEDATA>();
		foreach (Dictionary<string, object> p in ReadTable("TileData"))
		{
			STRUCT_TILEDATA d = new STRUCT_TILEDATA();
			d.nType = GetInt(p, "nType");
			d.strName = GetString(p, "strName");
			d.ObjData = GetString(p, "ObjData");
			// One column per stratum, holding the texture names of the six faces separated by
			// spaces; a shorter list repeats its last name for the remaining faces.
			d.Texture = new string[3, 6];
			for (int s = 0; s < 3; s++)
			{
				// Example: "grass dirt" gives grass for face 0 and dirt for faces 1 to 5. An empty
				// or blank cell leaves names empty, names[-1] throws, and the whole load fails
				// through Inst().
				string[] names = GetString(p, "Texture" + s).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				for (int f = 0; f < 6; f++)
				{
					d.Texture[s, f] = names[Math.Min(f, names.Length - 1)];
				}
			}
			d.nSubObjNo = GetInt(p, "nSubObjNo");
			d.nHP = GetInt(p, "nHP");
			d.nChunk = GetInt(p, "nChunk");
			d.nCorner = GetInt(p, "nCorner");
			d.nMove = GetInt(p, "nMove");
			d.nEf_Code = GetInt(p, "nEf_Code");
			d.nEf_Value = GetInt(p, "nEf_Value");
			d.sound = GetString(p, "sound");
			// Keyed by the nType column, which is also kept in the row.
			m_TileData[d.nType] = d;
		}

		m_UserGrade = new Dictionary<int, STRUCT_USERGRADE>();
		foreach (Dictionary<string, object> p in ReadTable("UserGrade"))
		{
			STRUCT_USERGRADE d = new STRUCT_USERGRADE();
			d.ID = GetString(p, "ID");
			d.DemotePoint = GetInt(p, "DemotePoint");
			d.RaisePoint = GetInt(p, "RaisePoint");
			d.RewardPoint = GetInt(p, "RewardPoint");
			d.Admission = GetInt(p, "Admission");
			d.towerhp = GetFloat(p, "towerhp");
			d.ADCoin = GetInt(p, "ADCoin");
			// The Level column is the key and is not stored in the struct itself.
			m_UserGrade[GetInt(p, "Level")] = d;
		}

		m_CardLevelUp = new Dictionary<int, Dictionary<int, STRUCT_CARDLEVELUP>>();
		foreach (Dictionary<string, object> p in ReadTable("CardLevelUp"))
		{
			STRUCT_CARDLEVELUP d = new STRUCT_CARDLEVELUP();
			d.Rank = GetInt(p, "Rank");
			d.Level = GetInt(p, "Level");
			d.Card = GetInt(p, "Card");
			d.Coin = GetInt(p, "Coin");
			// Keyed [Rank][Level]; GetCardLevelUpData and CheckCardLevelDataContains pass the
			// card's rarity as the Rank key.
			AddRow(m_CardLevelUp, d.Rank, d.Level, d);
		}

		m_Achievement = new Dictionary<int, Dictionary<int, STRUCT_ACHIEVEMENT>>();
		foreach (Dictionary<string, object> p in ReadTable("Achievement"))
		{
			STRUCT_ACHIEVEMENT d = new STRUCT_ACHIEVEMENT();
			d.ID = GetInt(p, "ID");
			d.Step = GetInt(p, "Step");
			d.Title = GetString(p, "Title");
			d.Desc = GetString(p, "Desc");
			d.Icon = GetString(p, "Icon");
			d.Condition1 = GetInt(p, "Condition1");
			d.Condition2 = GetInt(p, "Condition2");
			d.Condition3 = GetInt(p, "Condition3");
			d.RewardType = GetInt(p, "RewardType");
			d.Reward = GetInt(p, "Reward");
			AddRow(m_Achievement, d.ID, d.Step, d);
		}

		m_Attendance = new Dictionary<int, STRUCT_ATTENDANCE>();
		foreach (Dictionary<string, object> p in ReadTable("Attendance"))
		{
			STRUCT_ATTENDANCE d = new STRUCT_ATTENDANCE();
			d.type = GetInt(p, "type");
			d.cnt = GetInt(p, "cnt");
			m_Attendance[GetInt(p, "Day")] = d;
		}

		m_CoinPrice = new Dictionary<int, STRUCT_COINPRICE>();
		foreach (Dictionary<string, object> p in ReadTable("CoinPrice"))
		{
			STRUCT_COINPRICE d = new STRUCT_COINPRICE();
			d.coin = GetInt(p, "coin");
			d.jewel = GetInt(p, "jewel");
			m_CoinPrice[GetInt(p, "Index")] = d;
		}

		// Keyed by the Index column.
		Dictionary<int, STRUCT_LIMITEDGOODS> limitedGoods = new Dictionary<int, STRUCT_LIMITEDGOODS>();
		foreach (Dictionary<string, object> p in ReadTable("LimitedGoods"))
		{
			STRUCT_LIMITEDGOODS d = new STRUCT_LIMITEDGOODS();
			d.item_id = GetString(p, "item_id");
			d.box = GetInt(p, "box");
			d.box_level = GetInt(p, "box_level");
			d.Coin = GetInt(p, "Coin");
			d.Jewel = GetInt(p, "Jewel");
			d.title = GetString(p, "title");
			d.msg = GetString(p, "msg");
			limitedGoods[GetInt(p, "Index")] = d;
		}

		m_ShopBox = new Dictionary<int, Dictionary<int, STRUCT_SHOPBOX>>();
		foreach (Dictionary<string, object> p in ReadTable("ShopBox"))
		{
			STRUCT_SHOPBOX d = new STRUCT_SHOPBOX();
			d.gold = GetInt(p, "gold");
			d.goldbonus = GetInt(p, "goldbonus");
			d.card1 = GetInt(p, "card1");
			d.card2 = GetInt(p, "card2");
			d.card3 = GetInt(p, "card3");
			// Keyed [Box][Level]; both columns are used only as keys.
			AddRow(m_ShopBox, GetInt(p, "Box"), GetInt(p, "Level"), d);
		}

		m_ShopBoxPrice = new Dictionary<int, STRUCT_SHOPBOXPRICE>();
		foreach (Dictionary<string, object> p in ReadTable("ShopBoxPrice"))
		{
			STRUCT_SHOPBOXPRICE d = new STRUCT_SHOPBOXPRICE();
			d.card1 = GetInt(p, "card1");
			d.card2 = GetInt(p, "card2");
			d.card3 = GetInt(p, "card3");
			m_ShopBoxPrice[GetInt(p, "Level")] = d;
		}

		m_ServerList = new Dictionary<int, STRUCT_SERVERLIST>();
		foreach (Dictionary<string, object> p in ReadTable("ServerList"))
		{
			STRUCT_SERVERLIST d = new STRUCT_SERVERLIST();
			d.dns = GetString(p, "dns");
			d.serverip = GetString(p, "serverip");
			m_ServerList[GetInt(p, "Channel")] = d;
		}

		m_AIItem = new Dictionary<int, Dictionary<int, STRUCT_AIITEM>>();
		foreach (Dictionary<string, object> p in ReadTable("AIItem"))
		{
			STRUCT_AIITEM d = new STRUCT_AIITEM();
			d.Accuracy = GetInt(p, "Accuracy");
			d.Movecnt = GetInt(p, "Movecnt");
			d.Moverate = GetInt(p, "Moverate");
			d.SummonTime = GetFloat(p, "SummonTime");
			d.view = GetFloat(p, "view");
			d.hitRate = GetInt(p, "hitRate");
			d.atkLevel = GetInt(p, "atkLevel");
			d.moveLevel = GetInt(p, "moveLevel");
			// Summon slots card1.., level1.., rate1.. (rate: cumulative, out of 1000).
			int slots = 0;
			while (p.ContainsKey("card" + (slots + 1)))
				slots++;
			d.card = new int[slots];
			d.level = new int[slots];
			d.rate = new int[slots];
			for (int i = 0; i < slots; i++)
			{
				d.card[i] = GetInt(p, "card" + (i + 1));
				d.level[i] = GetInt(p, "level" + (i + 1));
				d.rate[i] = GetInt(p, "rate" + (i + 1));
			}
			// Keyed [Level][Visual]; GetAICard takes them in that order.
			AddRow(m_AIItem, GetInt(p, "Level"), GetInt(p, "Visual"), d);
		}

		// Route points are listed in travel order.
		m_AIRoute = new Dictionary<int, Dictionary<int, List<Vector3>>>();
		foreach (Dictionary<string, object> p in ReadTable("AIRoute"))
		{
			int map = GetInt(p, "Map");
			// Example: Start 3, End 12 gives key 312.
			int route = GetInt(p, "Start") * 100 + GetInt(p, "End");
			if (!m_AIRoute.ContainsKey(map))
				m_AIRoute[map] = new Dictionary<int, List<Vector3>>();
			if (!m_AIRoute[map].ContainsKey(route))
				m_AIRoute[map][route] = new List<Vector3>();
			// Each row adds one point, so a route's points keep the order of their rows in the
			// file.
			m_AIRoute[map][route].Add(GetPoint(p));
		}

		// AIMapPoint is grouped by MapID and DropPoint by Map; each list keeps file order.
		m_AIMapPoint = ReadPointTable("AIMapPoint", "MapID");
		m_DropPoint = ReadPointTable("DropPoint", "Map");

		m_LevelUpExp = new Dictionary<int, int>();
		foreach (Dictionary<string, object> p in ReadTable("LevelUpExp"))
		{
			m_LevelUpExp[GetInt(p, "Level")] = GetInt(p, "Exp");
		}

		m_ReviveGold = new Dictionary<int, int>();
		foreach (Dictionary<string, object> p in ReadTable("ReviveGold"))
		{
			m_ReviveGold[GetInt(p, "Level")] = GetInt(p, "Gold");
		}

		m_AINickName = new Dictionary<int, List<string>>();
		foreach (Dictionary<string, object> p in ReadTable("AINickName"))
		{
			// Names are grouped by ServerGroup in file order; AINickName hands the list out as is.
			int group = GetInt(p, "ServerGroup");
			if (!m_AINickName.ContainsKey(group))
				m_AINickName[group] = new List<string>();
			m_AINickName[group].Add(GetString(p, "Name"));
		}

		m_BadWord = new List<string>();
		foreach (Dictionary<string, object> p in ReadTable("BadWord"))
		{
			// Stored lowercase so that CehckNickName compares against lowercase words.
			m_BadWord.Add(GetString(p, "Word").ToLower());
		}

		List<Dictionary<string, object>> baseScore = ReadTable("BaseScore");
		// Only the first row is used; an empty table fails the whole load like a missing file.
		if (baseScore.Count == 0)
			throw new FormatException("BaseScore has no row");
		Dictionary<string, object> b = baseScore[0];
		STRUCT_BASESCORE score = new STRUCT_BASESCORE();
		score.MAXHP = GetInt(b, "MAXHP");
		score.CHARGEHP = GetInt(b, "CHARGEHP");
		score.MAXMP = GetInt(b, "MAXMP");
		score.CHARGEMP = GetFloat(b, "CHARGEMP");
		score.ATTACK = GetInt(b, "ATTACK");
		score.DEFENCE = GetInt(b, "DEFENCE");
		score.SPEED = GetFloat(b, "SPEED");
		score.AGILE = GetFloat(b, "AGILE");
		score.CRITICAL = GetFloat(b, "CRITICAL");
		score.PICK = GetInt(b, "PICK");
		score.BASEGOLD = GetInt(b, "BASEGOLD");

		// The statics change only once every table has loaded.
		m_BaseScore = score;
		g_LimitedGoods = limitedGoods;
	}

	#region getters
	/// <summary>
	/// level defaults to 1; an unknown index or level gives the default row value instead of an
	/// exception.
	/// </summary>
	public STRUCT_EQUIPITEM GetEquipItemData(int index, int level = 1)
	{
		return FindRow(EquipItemData, index, level);
	}

	public STRUCT_MONSTER GetMonsterData(int index, int level = 1)
	{
		return FindRow(MonsterCardData, index, level);
	}

	/// <summary>
	/// The byte map is widened to int and looked up against the MapID keys.
	/// </summary>
	public STRUCT_ZONEDATA GetZoneData(byte map)
	{
		return FindRow(ZoneData, map);
	}

	public STRUCT_TILEDATA GetTileData(int type)
	{
		return FindRow(m_TileData, type);
	}

	public STRUCT_USERGRADE GetUserGradeData(int level)
	{
		return FindRow(m_UserGrade, level);
	}

	public STRUCT_CARDLEVELUP GetCardLevelUpData(int rarity, int level)
	{
		return FindRow(m_CardLevelUp, rarity, level);
	}

	// No row means the card is at its highest level.
	public bool CheckCardLevelDataContains(int rarity, int level)
	{
		// Both levels are checked so a missing rank returns false instead of throwing.
		return m_CardLevelUp.ContainsKey(rarity) && m_CardLevelUp[rarity].ContainsKey(level);
	}

	public STRUCT_ACHIEVEMENT GetAchievementData(int achievement, int step)
	{
		return FindRow(m_Achievement, achievement, step);
	}

	public bool IsAchievementData(int achievement, int step)
	{
		// True only when that exact step of the achievement exists, which lets callers test
		// whether a next step is there before asking for it.
		return m_Achievement.ContainsKey(achievement) && m_Achievement[achievement].ContainsKey(step);
	}

	public STRUCT_ATTENDANCE GetAttendance(int day)
	{
		return FindRow(m_Attendance, day);
	}

	public STRUCT_COINPRICE GetCoinPrice(int index)
	{
		return FindRow(m_CoinPrice, index);
	}

	public STRUCT_LIMITEDGOODS GetLimitedGoods(int index)
	{
		// Reads the static dictionary, which holds the rows of the last successful load.
		return FindRow(g_LimitedGoods, index);
	}

	public STRUCT_SHOPBOX GetShoxBoxData(int box, int level)
	{
		return FindRow(m_ShopBox, box, level);
	}

	public STRUCT_SHOPBOXPRICE GetShopBoxPrice(int level)
	{
		return FindRow(m_ShopBoxPrice, level);
	}

	public STRUCT_SERVERLIST GetServerList(int channel)
	{
		return FindRow(m_ServerList, channel);
	}

	public STRUCT_AIITEM GetAICard(int level, int visual)
	{
		return FindRow(m_AIItem, level, visual);
	}

	// null when the map has no such route.
	public List<Vector3> GetAIRoute(int map, int start, int end)
	{
		int route = start * 100 + end;
		if (!m_AIRoute.ContainsKey(map) || !m_AIRoute[map].ContainsKey(route))
			return null;
		// Returns the stored list itself, not a copy.
		return m_AIRoute[map][route];
	}

	public List<Vector3> GetAiMapPoint(byte map)
	{
		// The byte map is compared with the int MapID keys; an unknown map gives null, not an
		// empty list.
		return m_AIMapPoint.ContainsKey(map) ? m_AIMapPoint[map] : null;
	}

	public List<Vector3> GetDropPoint(int map)
	{
		return m_DropPoint.ContainsKey(map) ? m_DropPoint[map] : null;
	}

	// Experience a battle level starts at; 0 when there is no such level.
	public int GetLevelUpExp(int level)
	{
		return FindRow(m_LevelUpExp, level);
	}

	// The table gives the gold for each second of revive wait left, by account level.
	public int GetReviveGold(int time, int level)
	{
		// Example: 5 gold per second at that level and 30 seconds left cost 150; an unknown level
		// gives 0 whatever the time.
		return FindRow(m_ReviveGold, level) * time;
	}

	// Gold for count more copies of a daily offer of which bought copies are already sold: each
	// copy costs the rarity's base price plus its step price for every copy sold before it.
	public int CardPrice(int rarity, int bought, int count)
	{
		int price = 0;
		// Example: base 100, step 10, bought 2, count 3 adds i = 2, 3, 4, so 120 + 130 + 140 =
		// 390. count 0 costs 0.
		for (int i = bought; i < bought + count; i++)
		{
			// rarity indexes both FN price arrays directly, so it must lie within their bounds.
			price += FN.SHOP_MAX_CARD_RARITY_BASEPRICE[rarity] + FN.SHOP_MAX_CARD_RARITY_PRICE[rarity] * i;
		}
		return price;
	}

	public List<string> AINickName(int serverGroup)
	{
		// A group with no names gets a new empty list, so callers never see null.
		return m_AINickName.ContainsKey(serverGroup) ? m_AINickName[serverGroup] : new List<string>();
	}

	// Masks every banned word with '*'; callers compare the result with the name they passed.
	public string CehckNickName(string name)
	{
		string result = name;
		for (int i = 0; i < m_BadWord.Count; i++)
		{
			// An empty word is skipped because string.Replace throws on an empty search string.
			if (m_BadWord[i].Length == 0)
				continue;
			// Example: the word "bad" turns "xbadx" into "x***x". Replace matches case exactly,
			// and the words are lowercase, so only lowercase occurrences in name are masked.
			result = result.Replace(m_BadWord[i], new string('*', m_BadWord[i].Length));
		}
		return result;
	}
	#endregion

	#region table reading
	static List<Dictionary<string, object>> ReadTable(string name)
	{
		// Example: name EquipItem reads DataPath/tables/EquipItem.csv.
		string path = string.Format("{0}/tables/{1}.csv", FN.DataPath, name);
		List<Dictionary<string, object>> rows = CSVReader.Read(path);
		if (rows == null)
			throw new System.IO.FileNotFoundException("table not found", path);
		return rows;
	}

	static Dictionary<int, List<Vector3>> ReadPointTable(string name, string keyColumn)
	{
		Dictionary<int, List<Vector3>> table = new Dictionary<int, List<Vector3>>();
		foreach (Dictionary<string, object> p in ReadTable(name))
		{
			int key = GetInt(p, keyColumn);
			if (!table.ContainsKey(key))
				table[key] = new List<Vector3>();
			table[key].Add(GetPoint(p));
		}
		return table;
	}

	/// <summary>
	/// Creates the inner dictionary on the first row for a key; a repeated key pair keeps the last
	/// row.
	/// </summary>
	static void AddRow<T>(Dictionary<int, Dictionary<int, T>> table, int key, int subKey, T row)
	{
		if (!table.ContainsKey(key))
			table[key] = new Dictionary<int, T>();
		table[key][subKey] = row;
	}

	static T FindRow<T>(Dictionary<int, T> table, int key)
	{
		T row;
		// TryGetValue leaves row at its default when the key is absent, which is what the getters
		// hand back.
		table.TryGetValue(key, out row);
		return row;
	}

	static T FindRow<T>(Dictionary<int, Dictionary<int, T>> table, int key, int subKey)
	{
		// Checked first, because indexing a missing outer key would throw KeyNotFoundException.
		if (!table.ContainsKey(key))
			return default(T);
		return FindRow(table[key], subKey);
	}

	static int GetInt(Dictionary<string, object> p, string key)
	{
		// A missing column throws KeyNotFoundException from the indexer; a cell Convert cannot
		// read as a number throws as well, and either one fails the load.
		return Convert.ToInt32(p[key]);
	}

	static float GetFloat(Dictionary<string, object> p, string key)
	{
		return Convert.ToSingle(p[key]);
	}

	static string GetString(Dictionary<string, object> p, string key)
	{
		return p[key].ToString();
	}

	static Vector3 GetPoint(Dictionary<string, object> p)
	{
		// The rows of the point tables all give their position in x, y and z columns.
		return new Vector3(GetFloat(p, "x"), GetFloat(p, "y"), GetFloat(p, "z"));
	}

	// A vector cell holds "x y z".
	static Vector3 GetVector(Dictionary<string, object> p, string key)
	{
		string[] v = GetString(p, key).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// Exactly three parts are required; blank runs between them are dropped by
		// RemoveEmptyEntries.
		if (v.Length != 3)
			throw new FormatException(key + " is not \"x y z\"");
		// Invariant culture makes "1.5" read the same whatever the device locale is.
		return new Vector3(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture));
	}

	// Arrays are numbered columns: key1, key2, ...
	static Vector3[] GetVectors(Dictionary<string, object> p, string key)
	{
		List<Vector3> list = new List<Vector3>();
		// Counting starts at 1 and stops at the first missing index, so a gap ends the list and no
		// columns give an empty array.
		for (int i = 1; p.ContainsKey(key + i); i++)
		{
			list.Add(GetVector(p, key + i));
		}
		return list.ToArray();
	}

	// A colour cell holds "#RRGGBB".
	static Color[] GetColors(Dictionary<string, object> p, string key)
	{
		List<Color> list = new List<Color>();
		for (int i = 1; p.ContainsKey(key + i); i++)
		{
			Color color;
			// TryParseHtmlString decides which strings count as colours; a rejected cell fails the
			// whole load.
			if (!ColorUtility.TryParseHtmlString(GetString(p, key + i), out color))
				throw new FormatException(key + i + " is not a colour");
			list.Add(color);
		}
		return list.ToArray();
	}
	#endregion
}

// Stand-in for the game's matching/battle server (a plain stand-in, not a rebuilt game server):
// the values the battle server computes with, read from the tables the client loads
// (data/tables: ZoneData, Monster, UserGrade, LevelUpExp, BaseScore, EquipItem, AIItem,
// MaterialData_N) and from the map file headers (data/Asset/Map), with the client's formulas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Servers
{
	internal sealed class BattleData
	{
		readonly Dictionary<int, Dictionary<string, string>> m_Zones = new Dictionary<int, Dictionary<string, string>>();
		readonly Dictionary<long, Dictionary<string, string>> m_Monsters = new Dictionary<long, Dictionary<string, string>>();
		readonly Dictionary<long, Dictionary<string, string>> m_Equips = new Dictionary<long, Dictionary<string, string>>();
		readonly Dictionary<int, float> m_TowerHp = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_LevelExp = new Dictionary<int, int>();
		readonly Dictionary<int, int> m_MapWidth = new Dictionary<int, int>();
		readonly string m_MapFolder;
		readonly int m_BaseMaxHp;

		// The in-battle gold a unit starts with (UIManager.Awake).
		public readonly int BaseGold;

		// MaterialData_N file numbers that exist (GenGroup values), the AI profiles (VisualInfo
		// values), and the first melee and ranged weapon a bot carries.
		public readonly List<short> MaterialGroups = new List<short>();
		public readonly int Visuals;
		public readonly short BotMelee;
		public readonly short BotRange;

		public BattleData(string dataFolder)
		{
			Tables tables = new Tables(dataFolder);
			m_MapFolder = Path.Combine(dataFolder, "Asset", "Map");
			foreach (Dictionary<string, string> row in tables.Read("ZoneData"))
				m_Zones[Tables.Int(row, "MapID")] = row;
			foreach (Dictionary<string, string> row in tables.Read("Monster"))
				m_Monsters[Key(Tables.Int(row, "Group"), Tables.Int(row, "Level"))] = row;
			foreach (Dictionary<string, string> row in tables.Read("EquipItem"))
			{
				int group = Tables.Int(row, "Group");
				m_Equips[Key(group, Tables.Int(row, "Level"))] = row;
				int itemType = Tables.Int(row, "ItemType");
				if (itemType == (int)EQUIP_ITEM_TYPE.WeaponMelee && (BotMelee == 0 || group < BotMelee))
					BotMelee = (short)group;
				if (itemType == (int)EQUIP_ITEM_TYPE.WeaponRange && (BotRange == 0 || group < BotRange))
					BotRange = (short)group;
			}
			foreach (Dictionary<string, string> row in tables.Read("UserGrade"))
				m_TowerHp[Tables.Int(row, "Level")] = Float(row, "towerhp");
			foreach (Dictionary<string, string> row in tables.Read("LevelUpExp"))
				m_LevelExp[Tables.Int(row, "Level")] = Tables.Int(row, "Exp");
			m_BaseMaxHp = Tables.Int(tables.Read("BaseScore")[0], "MAXHP");
			BaseGold = Tables.Int(tables.Read("BaseScore")[0], "BASEGOLD");
			HashSet<int> visuals = new HashSet<int>();
			foreach (Dictionary<string, string> row in tables.Read("AIItem"))
				visuals.Add(Tables.Int(row, "Visual"));
			Visuals = Math.Max(1, visuals.Count);
			// WorldGeneraterManager.LoadMineralGroup reads MaterialData_1..10.
			for (short n = 1; n <= 10; n++)
			{
				if (File.Exists(Path.Combine(dataFolder, "tables", "MaterialData_" + n + ".csv")))
					MaterialGroups.Add(n);
			}
		}

		static long Key(int id, int level)
		{
			return ((long)id << 16) | (uint)level;
		}

		static float Float(Dictionary<string, string> row, string column)
		{
			string value = row.ContainsKey(column) ? row[column] : string.Empty;
			return value.Length == 0 ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
		}

		public bool HasZone(int mapId)
		{
			return m_Zones.ContainsKey(mapId);
		}

		public int Mode(int mapId)
		{
			return Tables.Int(m_Zones[mapId], "Mode");
		}

		// A team's spawn and revive points (ZoneData ATemStart1.. / BTemStart1..).
		public List<Vector3> Starts(int mapId, int team)
		{
			Dictionary<string, string> zone = m_Zones[mapId];
			string prefix = team == 0 ? "ATemStart" : "BTemStart";
			List<Vector3> points = new List<Vector3>();
			for (int i = 1; zone.ContainsKey(prefix + i); i++)
			{
				string[] v = zone[prefix + i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				points.Add(new Vector3(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture)));
			}
			return points;
		}

		// Mode 3: each team's base tower stands in the middle of its start points. Mode 2: three
		// capture towers on the line halfway between the bases, at a quarter, half and three
		// quarters of the map width. No client table places towers.
		public List<Vector3> Towers(int mapId)
		{
			List<Vector3> towers = new List<Vector3>();
			int mode = Mode(mapId);
			if (mode != 2 && mode != 3)
				return towers;
			Vector3 a = Middle(Starts(mapId, 0));
			Vector3 b = Middle(Starts(mapId, 1));
			if (mode == 3)
			{
				towers.Add(a);
				towers.Add(b);
				return towers;
			}
			int width = MapWidth(Tables.Int(m_Zones[mapId], "Map"));
			for (int i = 1; i <= 3; i++)
				towers.Add(new Vector3(width * i / 4, (a.y + b.y) / 2, (a.z + b.z) / 2));
			return towers;
		}

		static Vector3 Middle(List<Vector3> points)
		{
			Vector3 sum = Vector3.zero;
			foreach (Vector3 p in points)
				sum += p;
			return sum * (1f / Math.Max(1, points.Count));
		}

		// The first int of MapDataNN.map is its width (WorldGeneraterManager.LoadMap).
		int MapWidth(int map)
		{
			int width;
			if (!m_MapWidth.TryGetValue(map, out width))
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(m_MapFolder, string.Format("MapData{0:00}.map", map)))))
					width = reader.ReadInt32();
				m_MapWidth[map] = width;
			}
			return width;
		}

		public bool HasMonster(int id, int level)
		{
			return m_Monsters.ContainsKey(Key(id, level));
		}

		public int CostMat(int id, int level)
		{
			return Tables.Int(m_Monsters[Key(id, level)], "CostMat");
		}

		public int LifeTime(int id, int level)
		{
			return Tables.Int(m_Monsters[Key(id, level)], "LifeTime");
		}

		public float TowerHp(int roomLevel)
		{
			float rate;
			return m_TowerHp.TryGetValue(roomLevel, out rate) ? rate : 1f;
		}

		// A monster's full HP as Player.InitMonserInfo computes it: towers and OpenGrade-0 monsters
		// scale with the room level's towerhp, summons with their owner's level.
		public int MonsterHp(int id, int level, int ownerLevel, int roomLevel)
		{
			Dictionary<string, string> row = m_Monsters[Key(id, level)];
			int hp = Tables.Int(row, "HP");
			if (id == FN.TOWER_NO || id == FN.TUTORIAL_TOWER_NO || Tables.Int(row, "OpenGrade") == 0)
				return (int)(hp * TowerHp(roomLevel));
			if (ownerLevel > 0)
				return (int)(hp * (1.0f + (ownerLevel - 1) * 0.1f));
			return hp;
		}

		// A user's full HP as Player.UpdateScore computes it with the melee weapon in hand.
		public int UserMaxHp(STRUCT_CARD[] equip, int level)
		{
			float hp = m_BaseMaxHp;
			for (int i = 0; i < equip.Length; i++)
			{
				Dictionary<string, string> row;
				if (i == (int)Player.EQUIP.eSubWeapone || equip[i].CardIndex == 0)
					continue;
				if (m_Equips.TryGetValue(Key(equip[i].CardIndex, equip[i].CardLevel), out row))
					hp += Float(row, "AddMaxHP");
			}
			return (int)((int)hp * (1.0f + (Math.Max(1, level) - 1) * 0.1f));
		}

		// The highest battle level whose LevelUpExp threshold the experience has reached.
		public int Level(int exp)
		{
			int level = 1;
			foreach (KeyValuePair<int, int> row in m_LevelExp)
			{
				if (row.Key > level && row.Value <= exp)
					level = row.Key;
			}
			return level;
		}
	}
}

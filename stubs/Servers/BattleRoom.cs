// Stand-in for the game's matching/battle server (a plain stand-in, not a rebuilt game server):
// what the battle server keeps about one room: its 16 slots (users and bots, slot parity = team),
// its monsters and towers with their HP, mined ore and destroyed blocks, the war clock, and the
// packets built from that state (RoomData, CreateMob(List), RoomDataResource, BrickList,
// UpdateUserInfo, WarResult).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Servers
{
	internal sealed class BattleUnit
	{
		public ushort Session;
		public int Slot;
		public long Account;
		public bool Bot;
		public TcpPeer Peer;
		public STRUCT_USERINFO Info;
		public STRUCT_MOBNAME Name;
		public int MaxHp;
		public int Trophy;
		// In-battle gold: the base amount, plus ore mined, less summons' cost.
		public int Materials;
		public bool Dead;
		public uint InvincibleUntil;
		public STRUCT_KILLSCORE Score;

		public int Team
		{
			get { return Slot % 2; }
		}

		// In the room as the clients see it: a bot, or a user who is connected.
		public bool Present
		{
			get { return Bot || Peer != null; }
		}
	}

	internal sealed class BattleMob
	{
		public ushort Session;
		public ushort MobId;
		public ushort Owner;
		public ushort Level;
		public ushort OwnerLevel;
		public int Hp;
		public int MaxHp;
		public int Versus;
		public int LifeTime;
		public Vector3 Pos;
		public uint CreateTime;
		public bool Tower;
		public ushort ImprintMob;
	}

	internal sealed class BattleRoom
	{
		public const int Slots = 16;
		const int ResourceSlots = 100;
		const int MaxBricks = 4096;
		const int FirstMobSession = 3000;

		public ushort Idx;
		public uint Uid;
		public byte MapID;
		public byte MapType;
		public int Mode;
		public int Level;
		public int TotalAdmission;
		public uint EndTick;
		public bool Ended;
		// Mode 2: the team holding all three towers, and since when.
		public int HoldTeam = -1;
		public uint HoldSince;

		public readonly long[] Members = new long[Slots];
		public readonly BattleUnit[] Units = new BattleUnit[Slots];
		public readonly Dictionary<ushort, BattleMob> Mobs = new Dictionary<ushort, BattleMob>();
		public readonly List<BattleMob> Towers = new List<BattleMob>();
		public short[] GenGroup = new short[10];
		// Ore mineral index -> war time left (ms) when it was mined.
		readonly Dictionary<int, int> m_Mined = new Dictionary<int, int>();
		readonly List<STRUCT_BRICK> m_Bricks = new List<STRUCT_BRICK>();
		readonly HashSet<int> m_BrickCells = new HashSet<int>();
		ushort m_LastMob = FirstMobSession - 1;

		public int RemainingMs
		{
			get { return (int)(EndTick - TcpStandIn.Tick); }
		}

		public BattleUnit Unit(int session)
		{
			foreach (BattleUnit unit in Units)
			{
				if (unit != null && unit.Session == session)
					return unit;
			}
			return null;
		}

		public BattleMob Mob(int session)
		{
			BattleMob mob;
			return session >= 0 && session <= ushort.MaxValue && Mobs.TryGetValue((ushort)session, out mob) ? mob : null;
		}

		// Monster sessions run from 3000 to 32767 (the AI carries them as Int16), skipping live ones.
		public ushort NewMobSession()
		{
			for (int i = FirstMobSession; i <= short.MaxValue; i++)
			{
				m_LastMob = (ushort)(m_LastMob >= short.MaxValue ? FirstMobSession : m_LastMob + 1);
				if (!Mobs.ContainsKey(m_LastMob))
					return m_LastMob;
			}
			return 0;
		}

		public void Mined(int index)
		{
			if (index >= 0 && index < ResourceSlots)
				m_Mined[index] = RemainingMs;
		}

		public void Destroyed(byte x, byte y, byte z)
		{
			int cell = (x << 16) | (y << 8) | z;
			if (m_Bricks.Count >= MaxBricks || !m_BrickCells.Add(cell))
				return;
			STRUCT_BRICK brick = new STRUCT_BRICK();
			brick.x = x;
			brick.y = y;
			brick.z = z;
			m_Bricks.Add(brick);
		}

		public MSG_RoomData RoomData()
		{
			MSG_RoomData msg = TcpStandIn.New<MSG_RoomData>();
			msg.RoomIdx = Idx;
			msg.MapID = MapID;
			msg.MapType = MapType;
			msg.RoomUID = Uid;
			msg.WarTime = Math.Max(0, (RemainingMs + 999) / 1000);
			msg.TotalAdmission = TotalAdmission;
			msg.RoomLevel = Level;
			for (int i = 0; i < Slots; i++)
			{
				BattleUnit unit = Units[i];
				if (unit == null || !unit.Present)
					continue;
				msg.UserSession[i] = unit.Session;
				msg.UserInfo[i] = unit.Info;
				msg.UserName[i] = unit.Name;
			}
			return msg;
		}

		// InfoType 1 = the unit joined this slot; 2 = its level changed; 3 = it revived.
		public MSG_UpdateUserInfo UserInfo(BattleUnit unit, short infoType)
		{
			MSG_UpdateUserInfo msg = new MSG_UpdateUserInfo();
			msg.InfoType = infoType;
			msg.UserSlot = (short)unit.Slot;
			msg.UserInfo = unit.Info;
			msg.UserName = unit.Name;
			msg.TotalAdmission = TotalAdmission;
			return msg;
		}

		public MSG_CreateMob CreateMob(BattleMob mob)
		{
			MSG_CreateMob msg = new MSG_CreateMob();
			msg.RoomIdx = Idx;
			msg.InfoType = 1;
			msg.MobId = mob.MobId;
			msg.Owner = mob.Owner;
			msg.Pos = mob.Pos;
			msg.HP = mob.Hp;
			msg.Versus = mob.Versus;
			msg.Level = mob.Level;
			msg.OwnerLevel = mob.OwnerLevel;
			msg.LifeTime = mob.LifeTime;
			msg.CreateTime = mob.CreateTime;
			return msg;
		}

		// Towers first, in tower order, since the client fills its tower slots in arrival order.
		public List<MSG_CreateMobList> MobLists()
		{
			List<BattleMob> mobs = new List<BattleMob>(Towers);
			foreach (BattleMob mob in Mobs.Values)
			{
				if (!mob.Tower)
					mobs.Add(mob);
			}
			List<MSG_CreateMobList> lists = new List<MSG_CreateMobList>();
			MSG_CreateMobList list = default(MSG_CreateMobList);
			for (int i = 0; i < mobs.Count; i++)
			{
				int slot = i % 32;
				if (slot == 0)
				{
					list = TcpStandIn.New<MSG_CreateMobList>();
					lists.Add(list);
				}
				BattleMob mob = mobs[i];
				list.MOBList[slot].Session = mob.Session;
				list.MOBList[slot].Owner = mob.Owner;
				list.MOBList[slot].MobID = mob.MobId;
				list.MOBList[slot].Level = mob.Level;
				list.MOBList[slot].OwnerLevel = mob.OwnerLevel;
				list.MOBList[slot].Hp = mob.Hp;
				list.MOBList[slot].pos = mob.Pos;
				list.MOBList[slot].Versus = mob.Versus;
				list.MOBList[slot].CreateTime = mob.CreateTime;
			}
			return lists;
		}

		// Mined ore as depleted (104) plus the regrowth steps it has made since, one per
		// FN.MINERAL_REGEN_TIME, with the war time left (s) from which the client counts on.
		public MSG_RoomDataResource Resources()
		{
			MSG_RoomDataResource msg = TcpStandIn.New<MSG_RoomDataResource>();
			msg.RoomIdx = Idx;
			msg.MapID = MapID;
			msg.MapType = MapType;
			Array.Copy(GenGroup, msg.GenGroup, GenGroup.Length);
			int now = RemainingMs;
			foreach (KeyValuePair<int, int> mined in m_Mined)
			{
				int steps = Math.Min(3, Math.Max(0, mined.Value - now) / FN.MINERAL_REGEN_TIME);
				msg.ResourceList[mined.Key].Type = 104;
				msg.ResourceList[mined.Key].Count = (short)steps;
				msg.ResourceList[mined.Key].RegenTime = Math.Max(1, (mined.Value - steps * FN.MINERAL_REGEN_TIME) / 1000);
			}
			return msg;
		}

		public List<MSG_BrickList> BrickLists()
		{
			List<MSG_BrickList> lists = new List<MSG_BrickList>();
			MSG_BrickList list = default(MSG_BrickList);
			for (int i = 0; i < m_Bricks.Count; i++)
			{
				int slot = i % 512;
				if (slot == 0)
				{
					list = TcpStandIn.New<MSG_BrickList>();
					lists.Add(list);
				}
				list.BrickList[slot] = m_Bricks[i];
			}
			return lists;
		}

		public MSG_WarResult WarResult(int winner, bool timeout)
		{
			MSG_WarResult msg = TcpStandIn.New<MSG_WarResult>();
			msg.RoomIdx = Idx;
			msg.WarResult = (byte)winner;
			msg.WarTimeout = (byte)(timeout ? 1 : 0);
			for (int i = 0; i < Slots; i++)
			{
				if (Units[i] == null)
					continue;
				msg.UserTrophy[i] = Units[i].Trophy;
				msg.UserScore[i] = Units[i].Score;
			}
			return msg;
		}

		// The winner at time-out: Mode 3 the base tower with more HP left (as a share), Mode 2 the
		// team holding more towers; 2 is a draw.
		public int TimeoutWinner()
		{
			float[] score = new float[2];
			foreach (BattleMob tower in Towers)
			{
				if (tower.Versus != 0 && tower.Versus != 1)
					continue;
				score[tower.Versus] += Mode == 3 ? (float)tower.Hp / Math.Max(1, tower.MaxHp) : 1f;
			}
			if (score[0] == score[1])
				return 2;
			return score[0] > score[1] ? 0 : 1;
		}
	}
}

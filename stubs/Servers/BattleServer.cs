// Stand-in for the game's matching/battle server (a plain stand-in, not a rebuilt game server):
// the battle server (the client's BS). The matching server opens a
// room here (OpenRoom) when it starts; clients join or rejoin it by account (session per user,
// slot from the match, team = slot parity), get the room, its towers and monsters, mined ore and
// destroyed blocks (rejoining, also the in-battle gold they had: ore mined less summons), and then their messages are relayed as each message needs, with the HP this
// server keeps, summons and bots get new sessions, kills are counted once, experience raises the
// battle level, imprints take towers, and the war ends with _MSG_WarResult at time-out, when a
// base tower falls (Mode 3) or after one team held all three towers 30 s (Mode 2).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Servers
{
	public sealed class BattleServer : TcpStandIn
	{
		const int FirstBotSession = 2000;	// FN.MAX_USER
		const int LastBotSession = 2999;
		const int MaxUserSession = 1999;
		const uint HoldToWinMs = 30000;
		const uint InvincibleMs = 6000;

		// The war's length and the waiting time before it (RoomData.WarTime counts both).
		public int WarSeconds = FN.WAR_TIME;
		public int WaitSeconds = 30;

		readonly BattleData m_Data;
		readonly Dictionary<ushort, BattleRoom> m_Rooms = new Dictionary<ushort, BattleRoom>();
		readonly HashSet<ushort> m_Sessions = new HashSet<ushort>();
		readonly System.Random m_Random = new System.Random();
		ushort m_LastUser;
		ushort m_LastBot = FirstBotSession - 1;

		public BattleServer(string dataFolder) : base("Battle")
		{
			m_Data = new BattleData(dataFolder);
		}

		// Called by the matching server when a room starts; false if its map cannot be played.
		public bool OpenRoom(MSG_UpdateRoomInfo info)
		{
			lock (m_Lock)
			{
				if (!m_Data.HasZone(info.MapID))
					return false;
				BattleRoom old;
				if (m_Rooms.TryGetValue(info.RoomIdx, out old))
					CloseRoom(old);

				BattleRoom room = new BattleRoom();
				room.Idx = info.RoomIdx;
				room.MapID = info.MapID;
				room.MapType = info.MapType;
				room.Mode = m_Data.Mode(info.MapID);
				room.Level = Math.Max(1, info.RoomLevel);
				room.EndTick = Tick + (uint)((WaitSeconds + WarSeconds) * 1000);
				do
				{
					room.Uid = (uint)m_Random.Next(1, int.MaxValue);
				}
				while (FindRoom(room.Uid) != null);
				for (int i = 0; i < BattleRoom.Slots; i++)
					room.Members[i] = info.UserUID[i].I64;
				for (int i = 0; i < room.GenGroup.Length && m_Data.MaterialGroups.Count > 0; i++)
					room.GenGroup[i] = m_Data.MaterialGroups[m_Random.Next(m_Data.MaterialGroups.Count)];

				// Mode 2: the first tower starts with team A, the middle one neutral, the last with team B.
				List<Vector3> places = m_Data.Towers(info.MapID);
				for (int i = 0; i < places.Count; i++)
				{
					BattleMob tower = new BattleMob();
					tower.Session = room.NewMobSession();
					tower.MobId = FN.TOWER_NO;
					tower.Level = 1;
					tower.Tower = true;
					tower.Pos = places[i];
					tower.Versus = room.Mode == 3 ? i : (i == 0 ? 0 : (i == 1 ? 2 : 1));
					tower.MaxHp = tower.Hp = m_Data.MonsterHp(tower.MobId, 1, 0, room.Level);
					tower.CreateTime = Tick;
					room.Mobs[tower.Session] = tower;
					room.Towers.Add(tower);
				}
				m_Rooms[room.Idx] = room;
				return true;
			}
		}

		// Cuts an account's connection, as a failing network does (the tests cut a line with it).
		internal void Drop(long account)
		{
			TcpPeer peer = null;
			lock (m_Lock)
			{
				foreach (BattleRoom room in m_Rooms.Values)
				{
					foreach (BattleUnit unit in room.Units)
					{
						if (unit != null && unit.Account == account && unit.Peer != null)
							peer = unit.Peer;
					}
				}
			}
			if (peer != null)
				peer.Close();
		}

		// The rooms (the tests look at the server's state).
		internal List<BattleRoom> Rooms()
		{
			lock (m_Lock)
				return new List<BattleRoom>(m_Rooms.Values);
		}

		BattleRoom FindRoom(uint uid)
		{
			foreach (BattleRoom room in m_Rooms.Values)
			{
				if (room.Uid == uid)
					return room;
			}
			return null;
		}

		protected override void OnPacket(TcpPeer peer, MESSAGETYPE type, byte[] data)
		{
			BattleUnit unit = peer.State as BattleUnit;
			if (type == MESSAGETYPE._MSG_TestPing)
			{
				peer.Send(Relay(data, unit != null ? unit.Session : (ushort)0));
				return;
			}
			if (unit == null)
			{
				if (type == MESSAGETYPE._MSG_JoinRoom)
					Join(peer, data);
				else if (type == MESSAGETYPE._MSG_ReJoinRoom)
					Rejoin(peer, data);
				return;
			}
			BattleRoom room = RoomOf(unit);
			if (room == null)
				return;

			switch (type)
			{
				case MESSAGETYPE._MSG_Move:
					{
						MSG_Move msg = new MSG_Move();
						if (Read(data, ref msg))
						{
							SetPos(room, msg.MobSession, msg.DestPos);
							EchoRule(room, unit, msg.MobSession, data);
						}
						break;
					}
				case MESSAGETYPE._MSG_ActionCast:
					{
						MSG_ActionCast msg = new MSG_ActionCast();
						if (Read(data, ref msg))
						{
							GameManager.ACTIONTYPE action = (GameManager.ACTIONTYPE)msg.ActionType;
							if (action == GameManager.ACTIONTYPE.eRecall || action == GameManager.ACTIONTYPE.eTeleport || action == GameManager.ACTIONTYPE.eViewAngle)
								SetPos(room, msg.MobSession, msg.Pos);
							EchoRule(room, unit, msg.MobSession, data);
						}
						break;
					}
				case MESSAGETYPE._MSG_AttackCastUnit:
					{
						MSG_AttackCastUnit msg = new MSG_AttackCastUnit();
						if (Read(data, ref msg))
							EchoRule(room, unit, msg.MobSession, data);
						break;
					}
				case MESSAGETYPE._MSG_Attack:
					Attack(room, unit, data);
					break;
				case MESSAGETYPE._MSG_AttackList:
					AttackList(room, unit, data);
					break;
				case MESSAGETYPE._MSG_UpdateBrick:
					Brick(room, unit, data);
					break;
				case MESSAGETYPE._MSG_SwapWeapon:
					{
						MSG_SwapWeapon msg = new MSG_SwapWeapon();
						if (Read(data, ref msg) && msg.UserInfo.Equip != null)
						{
							unit.Info.Equip = msg.UserInfo.Equip;
							SendOthers(room, unit, Relay(data, unit.Session));
						}
						break;
					}
				case MESSAGETYPE._MSG_Imprint:
					Imprint(room, unit, data);
					break;
				case MESSAGETYPE._MSG_AIStateList5:
					{
						MSG_AIStateList5 msg = new MSG_AIStateList5();
						if (Read(data, ref msg))
							AiStates(room, unit, msg.AiList, data);
						break;
					}
				case MESSAGETYPE._MSG_AIStateList10:
					{
						MSG_AIStateList10 msg = new MSG_AIStateList10();
						if (Read(data, ref msg))
							AiStates(room, unit, msg.AiList, data);
						break;
					}
				case MESSAGETYPE._MSG_AIStateList15:
					{
						MSG_AIStateList15 msg = new MSG_AIStateList15();
						if (Read(data, ref msg))
							AiStates(room, unit, msg.AiList, data);
						break;
					}
				case MESSAGETYPE._MSG_AIStateList20:
					{
						MSG_AIStateList20 msg = new MSG_AIStateList20();
						if (Read(data, ref msg))
							AiStates(room, unit, msg.AiList, data);
						break;
					}
				case MESSAGETYPE._MSG_AIStateUserList:
					{
						MSG_AIStateUserList msg = new MSG_AIStateUserList();
						if (Read(data, ref msg))
							AiStates(room, unit, msg.AiList, data);
						break;
					}
				case MESSAGETYPE._MSG_AIState:
					{
						MSG_AIState msg = new MSG_AIState();
						if (Read(data, ref msg))
							AiStates(room, unit, new STRUCT_AISTATE[] { msg.AiState }, data);
						break;
					}
				case MESSAGETYPE._MSG_CastBotInfo:
					{
						MSG_CastBotInfo msg = new MSG_CastBotInfo();
						BattleUnit target;
						if (Read(data, ref msg) && (target = room.Unit(msg.CastTarget)) != null)
							SendTo(target, Relay(data, unit.Session));
						break;
					}
				case MESSAGETYPE._MSG_ReqSummonMob:
					Summon(room, data);
					break;
				case MESSAGETYPE._MSG_CreateBot:
					CreateBots(room, data);
					break;
				case MESSAGETYPE._MSG_ReqRevive:
					Revive(room, data);
					break;
				case MESSAGETYPE._MSG_UpdateMobKill:
					Kill(room, data);
					break;
				case MESSAGETYPE._MSG_UpdateMobKillTime:
					{
						MSG_UpdateMobKill msg = new MSG_UpdateMobKill();
						BattleMob mob;
						if (Read(data, ref msg) && (mob = room.Mob(msg.MobSession)) != null && !mob.Tower && mob.CreateTime == msg.CreateTime)
							room.Mobs.Remove(mob.Session);
						break;
					}
				case MESSAGETYPE._MSG_UpdateMobInfo:
					MobInfo(room, data);
					break;
				case MESSAGETYPE._MSG_BattleExp:
					Exp(room, data);
					break;
				case MESSAGETYPE._MSG_UpdateHomeState:
					{
						MSG_UpdateHomeState msg = new MSG_UpdateHomeState();
						if (Read(data, ref msg))
						{
							BattleUnit user = room.Unit(msg.UserSession);
							if (user != null)
								user.Info.NetState = msg.NetState;
							SendAll(room, Relay(data, unit.Session));
						}
						break;
					}
				case MESSAGETYPE._MSG_ReqUserInfo:
					SendTo(unit, Pack(MESSAGETYPE._MSG_RoomData, unit.Session, room.RoomData()));
					break;
				case MESSAGETYPE._MSG_OutRoom:
					Leave(room, unit, true);
					peer.State = null;
					break;
			}
		}

		BattleRoom RoomOf(BattleUnit unit)
		{
			foreach (BattleRoom room in m_Rooms.Values)
			{
				if (room.Units[unit.Slot] == unit)
					return room;
			}
			return null;
		}

		#region sending
		static void SendTo(BattleUnit unit, byte[] packet)
		{
			if (unit.Peer != null)
				unit.Peer.Send(packet);
		}

		static void SendOthers(BattleRoom room, BattleUnit sender, byte[] packet)
		{
			foreach (BattleUnit unit in room.Units)
			{
				if (unit != null && unit != sender)
					SendTo(unit, packet);
			}
		}

		static void SendAll(BattleRoom room, byte[] packet)
		{
			SendOthers(room, null, packet);
		}

		// To the others, and back to the sender when it is about a bot or monster the sender drives.
		static void EchoRule(BattleRoom room, BattleUnit sender, int mobSession, byte[] data)
		{
			byte[] packet = Relay(data, sender.Session);
			SendOthers(room, sender, packet);
			if (mobSession != sender.Session)
				SendTo(sender, packet);
		}
		#endregion

		#region joining and leaving
		void Join(TcpPeer peer, byte[] data)
		{
			MSG_JoinRoom msg = new MSG_JoinRoom();
			if (!Read(data, ref msg))
				return;
			BattleRoom room;
			if (!m_Rooms.TryGetValue(msg.RoomIdx, out room) || room.Ended)
			{
				Fail(peer, 1);
				return;
			}
			BattleUnit unit = Enter(peer, room, msg.UserUID.I64, msg.UserInfoDB, 1, 0);
			if (unit == null)
				return;
			unit.Trophy = msg.UserTrophy;
			room.TotalAdmission += msg.Admission;
			Welcome(room, unit);
		}

		void Rejoin(TcpPeer peer, byte[] data)
		{
			MSG_ReJoinRoom msg = new MSG_ReJoinRoom();
			if (!Read(data, ref msg))
				return;
			BattleRoom room = FindRoom(msg.RoomUID);
			if (room == null || room.Ended || room.Idx != msg.RoomIdx)
			{
				Fail(peer, 2);
				return;
			}
			BattleUnit unit = Enter(peer, room, msg.UserUID.I64, msg.UserInfoDB, msg.BattleLevel, msg.BattleExp);
			if (unit == null)
				return;
			unit.Trophy = msg.UserTrophy;
			Welcome(room, unit);
			// The client starts a battle scene with the base gold: it gets back what it had here
			// (it reads only Materials).
			MSG_UpdateUserMaterial materials = new MSG_UpdateUserMaterial();
			materials.HP = unit.Info.Hp;
			materials.Materials = unit.Materials;
			SendTo(unit, Pack(MESSAGETYPE._MSG_UpdateUserMaterial, unit.Session, materials));
		}

		static void Fail(TcpPeer peer, int result)
		{
			MSG_ReJoinRoom msg = New<MSG_ReJoinRoom>();
			msg.Result = result;
			peer.Send(Pack(MESSAGETYPE._MSG_ReJoinRoomFail, 0, msg));
		}

		// The account's slot from the match, with the unit it had if it was here before (a second
		// connection of the account closes the first).
		BattleUnit Enter(TcpPeer peer, BattleRoom room, long account, STRUCT_USERINFO_DB db, int level, int exp)
		{
			int slot = Array.IndexOf(room.Members, account);
			if (account == 0 || slot < 0)
			{
				Fail(peer, 2);
				return null;
			}
			BattleUnit unit = room.Units[slot];
			if (unit == null)
			{
				ushort session = NewSession(ref m_LastUser, 1, MaxUserSession);
				if (session == 0)
				{
					Fail(peer, 2);
					return null;
				}
				unit = NewUnit(room, slot, session, db.Equip, level, exp);
				unit.Account = account;
				unit.Name = db.UserName;
				room.Units[slot] = unit;
			}
			else if (unit.Peer != null)
			{
				unit.Peer.Send(Pack(MESSAGETYPE._MSG_AccountClose, unit.Session, new MSG_AccountClose()));
				unit.Peer.State = null;
				SendOthers(room, unit, DeleteMob(unit.Session));
			}
			unit.Peer = peer;
			peer.State = unit;
			return unit;
		}

		BattleUnit NewUnit(BattleRoom room, int slot, ushort session, STRUCT_CARD[] equip, int level, int exp)
		{
			BattleUnit unit = new BattleUnit();
			unit.Session = session;
			unit.Slot = slot;
			unit.Info = New<STRUCT_USERINFO>();
			if (equip != null)
				unit.Info.Equip = equip;
			unit.Name = New<STRUCT_MOBNAME>();
			List<Vector3> starts = m_Data.Starts(room.MapID, unit.Team);
			unit.Info.Pos = starts.Count > 0 ? starts[m_Random.Next(starts.Count)] : new Vector3(1f, 1f, 1f);
			unit.Info.Versus = (short)unit.Team;
			unit.Info.CreateTime = Tick;
			unit.Info.BattleLevel = (byte)Math.Max(1, Math.Max(level, m_Data.Level(exp)));
			unit.Info.BattleExp = exp;
			unit.MaxHp = m_Data.UserMaxHp(unit.Info.Equip, unit.Info.BattleLevel);
			unit.Info.Hp = (short)unit.MaxHp;
			unit.Materials = m_Data.BaseGold;
			return unit;
		}

		// The joiner gets the room (its new session in the header), then towers and monsters,
		// ore and blocks; the others get the joiner.
		void Welcome(BattleRoom room, BattleUnit unit)
		{
			SendTo(unit, Pack(MESSAGETYPE._MSG_RoomData, unit.Session, room.RoomData()));
			foreach (MSG_CreateMobList list in room.MobLists())
				SendTo(unit, Pack(MESSAGETYPE._MSG_CreateMobList, 0, list));
			SendTo(unit, Pack(MESSAGETYPE._MSG_RoomDataResource, 0, room.Resources()));
			foreach (MSG_BrickList list in room.BrickLists())
				SendTo(unit, Pack(MESSAGETYPE._MSG_BrickList, 0, list));
			SendOthers(room, unit, Pack(MESSAGETYPE._MSG_UpdateUserInfo, unit.Session, room.UserInfo(unit, 1)));
		}

		// Gone for good (OutRoom) frees the slot; a dropped connection keeps it for a rejoin.
		void Leave(BattleRoom room, BattleUnit unit, bool forGood)
		{
			unit.Peer = null;
			SendOthers(room, unit, DeleteMob(unit.Session));
			foreach (BattleMob mob in new List<BattleMob>(room.Mobs.Values))
			{
				if (mob.Tower && mob.ImprintMob == unit.Session)
					mob.ImprintMob = 0;
				if (!mob.Tower && mob.Owner == unit.Session)
				{
					room.Mobs.Remove(mob.Session);
					SendOthers(room, unit, DeleteMob(mob.Session));
				}
			}
			if (forGood)
			{
				room.Units[unit.Slot] = null;
				room.Members[unit.Slot] = 0;
				m_Sessions.Remove(unit.Session);
			}
		}

		static byte[] DeleteMob(ushort session)
		{
			MSG_DeleteMob msg = new MSG_DeleteMob();
			msg.DeleteSession = session;
			return Pack(MESSAGETYPE._MSG_DeleteMob, session, msg);
		}

		ushort NewSession(ref ushort last, int first, int end)
		{
			for (int i = first; i <= end; i++)
			{
				last = (ushort)(last >= end || last < first ? first : last + 1);
				if (m_Sessions.Add(last))
					return last;
			}
			return 0;
		}

		void CloseRoom(BattleRoom room)
		{
			foreach (BattleUnit unit in room.Units)
			{
				if (unit == null)
					continue;
				m_Sessions.Remove(unit.Session);
				if (unit.Peer != null)
					unit.Peer.State = null;
			}
			m_Rooms.Remove(room.Idx);
		}

		protected override void OnClosed(TcpPeer peer)
		{
			BattleUnit unit = peer.State as BattleUnit;
			if (unit == null || unit.Peer != peer)
				return;
			BattleRoom room = RoomOf(unit);
			if (room != null)
				Leave(room, unit, false);
		}
		#endregion

		#region play
		void SetPos(BattleRoom room, int session, Vector3 pos)
		{
			BattleUnit unit = room.Unit(session);
			if (unit != null)
			{
				unit.Info.Pos = pos;
				return;
			}
			BattleMob mob = room.Mob(session);
			if (mob != null && !mob.Tower)
				mob.Pos = pos;
		}

		static int TeamOf(BattleRoom room, int session)
		{
			BattleUnit unit = room.Unit(session);
			if (unit != null)
				return unit.Team;
			BattleMob mob = room.Mob(session);
			return mob != null ? mob.Versus : -1;
		}

		// The victim's HP after the hit, as every receiver must apply it (<= 0 kills it). Team
		// mates and invincible units take no damage; an unknown victim is reported alive.
		static int Hit(BattleRoom room, int attacker, int target, int damage)
		{
			bool enemy = TeamOf(room, attacker) != TeamOf(room, target);
			BattleUnit unit = room.Unit(target);
			if (unit != null)
			{
				if (enemy && !unit.Dead && unit.InvincibleUntil <= Tick)
					unit.Info.Hp = (short)Math.Max(0, unit.Info.Hp - damage);
				return unit.Info.Hp;
			}
			BattleMob mob = room.Mob(target);
			if (mob != null)
			{
				if (enemy)
					mob.Hp = Math.Max(0, mob.Hp - damage);
				return mob.Hp;
			}
			return 1;
		}

		// The attacker applied it already, so only the others get it.
		static void Attack(BattleRoom room, BattleUnit sender, byte[] data)
		{
			MSG_Attack msg = new MSG_Attack();
			if (!Read(data, ref msg))
				return;
			msg.TargetHP = Hit(room, msg.MobSession, msg.Target, msg.Damage);
			SendOthers(room, sender, Pack(MESSAGETYPE._MSG_Attack, sender.Session, msg));
		}

		static void AttackList(BattleRoom room, BattleUnit sender, byte[] data)
		{
			MSG_AttackList msg = new MSG_AttackList();
			if (!Read(data, ref msg))
				return;
			for (int i = 0; i < msg.Target.Length; i++)
			{
				if (msg.Target[i] != 0)
					msg.TargetHP[i] = Hit(room, msg.MobSession, msg.Target[i], msg.Dam[i]);
			}
			SendAll(room, Pack(MESSAGETYPE._MSG_AttackList, sender.Session, msg));
		}

		// Everyone, the digger included, breaks the block on receipt.
		static void Brick(BattleRoom room, BattleUnit sender, byte[] data)
		{
			MSG_UpdateBrick msg = new MSG_UpdateBrick();
			if (!Read(data, ref msg))
				return;
			if (msg.Type <= 0)
			{
				if (msg.ResourceCount > 0)
				{
					room.Mined(msg.ResourceIDX);
					sender.Materials += msg.ResourceCount;
				}
				else if (msg.PosY > 1)
					room.Destroyed(msg.PosX, msg.PosY, msg.PosZ);
			}
			SendAll(room, Relay(data, sender.Session));
		}

		// The first imprinter of a tower holds it; completing (8) gives the tower to its team.
		void Imprint(BattleRoom room, BattleUnit sender, byte[] data)
		{
			MSG_Imprint msg = new MSG_Imprint();
			if (!Read(data, ref msg))
				return;
			BattleMob tower = room.Mob(msg.TargetTower);
			BattleUnit imprinter = room.Unit(msg.MobIndex);
			if (tower == null || !tower.Tower || imprinter == null)
				return;
			if (tower.ImprintMob != 0 && tower.ImprintMob != msg.MobIndex)
				return;
			tower.ImprintMob = msg.ImprintPoint == (ushort)ImprintingType.START ? msg.MobIndex : (ushort)0;
			// The tower changes hands before the end is passed on: the clients word the capture by
			// the tower's team as they then see it.
			if (msg.ImprintPoint == (ushort)ImprintingType.END && tower.Versus != imprinter.Team)
				TakeTower(room, tower, imprinter.Team);
			SendAll(room, Relay(data, sender.Session));
		}

		void TakeTower(BattleRoom room, BattleMob tower, int team)
		{
			tower.Versus = team;
			tower.Hp = tower.MaxHp;
			tower.ImprintMob = 0;
			tower.CreateTime = Tick;
			SendAll(room, Pack(MESSAGETYPE._MSG_CreateMob, tower.Session, room.CreateMob(tower)));
			if (room.Mode != 2)
				return;
			int holder = room.Towers.Count == 3 ? room.Towers[0].Versus : -1;
			foreach (BattleMob each in room.Towers)
			{
				if (each.Versus != holder || holder > 1)
					holder = -1;
			}
			if (holder != room.HoldTeam)
			{
				room.HoldTeam = holder;
				room.HoldSince = Tick;
			}
		}

		// Regen (10) and teleport with full HP (31) change a monster's HP on every client.
		static void AiStates(BattleRoom room, BattleUnit sender, STRUCT_AISTATE[] list, byte[] data)
		{
			foreach (STRUCT_AISTATE state in list)
			{
				BattleMob mob = room.Mob(state.Session);
				if (mob == null || mob.Hp <= 0)
					continue;
				if (state.Event == (short)AI_MODE.eRegenHP)
					mob.Hp = Math.Min(mob.MaxHp, mob.Hp + state.Param1);
				else if (state.Event == (short)AI_MODE.eTeleportHPSet)
					mob.Hp = mob.MaxHp;
			}
			SendAll(room, Relay(data, sender.Session));
		}

		// Item drops (owner 0) are neutral; summons fight for their owner's team.
		void Summon(BattleRoom room, byte[] data)
		{
			MSG_SummonMob msg = new MSG_SummonMob();
			if (!Read(data, ref msg))
				return;
			int level = Math.Max(1, (int)msg.Level);
			BattleUnit owner = room.Unit(msg.Owner);
			if (!m_Data.HasMonster(msg.MobId, level) || (msg.Owner != 0 && owner == null))
				return;
			ushort session = room.NewMobSession();
			if (session == 0)
				return;
			BattleMob mob = new BattleMob();
			mob.Session = session;
			mob.MobId = msg.MobId;
			mob.Owner = msg.Owner;
			mob.Level = (ushort)level;
			mob.OwnerLevel = owner != null ? owner.Info.BattleLevel : (ushort)0;
			mob.Versus = owner != null ? owner.Team : 2;
			mob.MaxHp = mob.Hp = m_Data.MonsterHp(mob.MobId, level, mob.OwnerLevel, room.Level);
			mob.LifeTime = m_Data.LifeTime(mob.MobId, level);
			mob.Pos = msg.Pos;
			mob.CreateTime = Tick;
			room.Mobs[session] = mob;
			if (owner != null)
				owner.Materials -= m_Data.CostMat(mob.MobId, level);
			SendAll(room, Pack(MESSAGETYPE._MSG_CreateMob, session, room.CreateMob(mob)));
		}

		// Bots join the smaller team, in slots no matched account holds, each with an AI profile and
		// a melee and a ranged weapon; their fee adds to the prize pool.
		void CreateBots(BattleRoom room, byte[] data)
		{
			MSG_CreateBot msg = new MSG_CreateBot();
			if (!Read(data, ref msg))
				return;
			for (int n = 0; n < msg.BotCount; n++)
			{
				int slot = BotSlot(room);
				if (slot < 0)
					return;
				ushort session = NewSession(ref m_LastBot, FirstBotSession, LastBotSession);
				if (session == 0)
					return;
				STRUCT_CARD[] equip = new STRUCT_CARD[(int)Player.EQUIP.eMax];
				equip[(int)Player.EQUIP.eWeapone].CardIndex = m_Data.BotMelee;
				equip[(int)Player.EQUIP.eWeapone].CardLevel = 1;
				equip[(int)Player.EQUIP.eSubWeapone].CardIndex = m_Data.BotRange;
				equip[(int)Player.EQUIP.eSubWeapone].CardLevel = 1;
				BattleUnit bot = NewUnit(room, slot, session, equip, 1, 0);
				bot.Bot = true;
				bot.Info.VisualInfo = (short)m_Random.Next(m_Data.Visuals);
				room.Units[slot] = bot;
				room.TotalAdmission += msg.Admission;
				SendAll(room, Pack(MESSAGETYPE._MSG_UpdateUserInfo, session, room.UserInfo(bot, 1)));
			}
		}

		static int BotSlot(BattleRoom room)
		{
			int[] count = new int[2];
			for (int i = 0; i < BattleRoom.Slots; i++)
			{
				if (room.Units[i] != null || room.Members[i] != 0)
					count[i % 2]++;
			}
			int team = count[1] < count[0] ? 1 : 0;
			for (int pass = 0; pass < 2; pass++, team = 1 - team)
			{
				for (int i = team; i < BattleRoom.Slots; i += 2)
				{
					if (room.Units[i] == null && room.Members[i] == 0)
						return i;
				}
			}
			return -1;
		}

		// Full HP at the asked point, a few seconds of invincibility, told to everyone (InfoType 3).
		void Revive(BattleRoom room, byte[] data)
		{
			MSG_ReqRevive msg = new MSG_ReqRevive();
			BattleUnit unit;
			if (!Read(data, ref msg) || (unit = room.Unit(msg.ReviveTarget)) == null)
				return;
			unit.Dead = false;
			unit.Info.Hp = (short)unit.MaxHp;
			unit.Info.Pos = msg.Pos;
			unit.InvincibleUntil = Tick + InvincibleMs;
			SendAll(room, Pack(MESSAGETYPE._MSG_UpdateUserInfo, unit.Session, room.UserInfo(unit, 3)));
		}

		// Every client that sees a death reports it: only the first report counts and is passed on.
		void Kill(BattleRoom room, byte[] data)
		{
			MSG_UpdateMobKill msg = new MSG_UpdateMobKill();
			if (!Read(data, ref msg))
				return;
			BattleUnit victim = room.Unit(msg.MobSession);
			BattleMob mob = room.Mob(msg.MobSession);
			if (victim != null)
			{
				if (victim.Dead)
					return;
				victim.Dead = true;
				victim.Info.Hp = 0;
				victim.Score.Death++;
				BattleUnit killer = room.Unit(msg.MobId);
				if (killer != null && killer.Team != victim.Team)
					killer.Score.Kill++;
			}
			else if (mob == null || mob.CreateTime != msg.CreateTime)
			{
				return;
			}
			SendAll(room, Pack(MESSAGETYPE._MSG_UpdateMobKill, msg.MobId, msg));
			if (mob == null)
				return;
			if (!mob.Tower)
				room.Mobs.Remove(mob.Session);
			else if (room.Mode == 3)
				EndWar(room, mob.Versus == 0 || mob.Versus == 1 ? 1 - mob.Versus : TeamOf(room, msg.MobId), false);
			else
				TakeTower(room, mob, 2);
		}

		static void MobInfo(BattleRoom room, byte[] data)
		{
			MSG_UpdateMobInfo msg = new MSG_UpdateMobInfo();
			if (!Read(data, ref msg))
				return;
			BattleUnit unit = room.Unit(msg.MobSession);
			if (unit != null)
			{
				if (!unit.Dead)
					unit.Info.Hp = (short)Math.Min(unit.MaxHp, Math.Max(0, (int)msg.HP));
				unit.Info.Pos = msg.Pos;
				unit.Info.BattlePoint = msg.BattlePoint;
				unit.Score.Score = msg.BattlePoint;
				return;
			}
			BattleMob mob = room.Mob(msg.MobSession);
			if (mob != null && mob.Hp > 0)
			{
				mob.Hp = Math.Min(mob.MaxHp, Math.Max(0, (int)msg.HP));
				if (!mob.Tower)
					mob.Pos = msg.Pos;
			}
		}

		// addexp carries the unit's total experience; a new battle level raises its HP by the gain
		// and is told to everyone (InfoType 2).
		void Exp(BattleRoom room, byte[] data)
		{
			MSG_BattleExp msg = new MSG_BattleExp();
			BattleUnit unit;
			if (!Read(data, ref msg) || (unit = room.Unit(msg.Session)) == null || msg.addexp <= unit.Info.BattleExp)
				return;
			unit.Info.BattleExp = msg.addexp;
			int level = m_Data.Level(msg.addexp);
			if (level <= unit.Info.BattleLevel)
				return;
			int oldMax = unit.MaxHp;
			unit.Info.BattleLevel = (byte)level;
			unit.MaxHp = m_Data.UserMaxHp(unit.Info.Equip, level);
			if (!unit.Dead)
				unit.Info.Hp = (short)Math.Min(unit.MaxHp, unit.Info.Hp + unit.MaxHp - oldMax);
			SendAll(room, Pack(MESSAGETYPE._MSG_UpdateUserInfo, unit.Session, room.UserInfo(unit, 2)));
		}
		#endregion

		#region war clock
		void EndWar(BattleRoom room, int winner, bool timeout)
		{
			if (room.Ended)
				return;
			room.Ended = true;
			SendAll(room, Pack(MESSAGETYPE._MSG_WarResult, 0, room.WarResult(winner < 0 ? 2 : winner, timeout)));
		}

		protected override void OnTimer()
		{
			foreach (BattleRoom room in new List<BattleRoom>(m_Rooms.Values))
			{
				if (!room.Ended && room.RemainingMs <= 0)
					EndWar(room, room.TimeoutWinner(), true);
				else if (!room.Ended && room.HoldTeam >= 0 && Tick - room.HoldSince >= HoldToWinMs)
					EndWar(room, room.HoldTeam, false);
				bool connected = false;
				foreach (BattleUnit unit in room.Units)
					connected |= unit != null && unit.Peer != null;
				if (room.Ended && !connected)
					CloseRoom(room);
			}
		}

		protected override void Reset()
		{
			m_Rooms.Clear();
			m_Sessions.Clear();
		}
		#endregion
	}
}

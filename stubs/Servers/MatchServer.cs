// Stand-in for the game's matching/battle server (a plain stand-in, not a rebuilt game server):
// the matching server (the client's GS). It logs clients in with a new
// session, refuses a client older than clientdata.csv's store_version (as the asset update does),
// puts them into rooms by map, map type and level window (even slots team A, odd team B), tells
// every member whenever the room changes, and starts the room on the battle server when a member
// asks (its start timer ran out, or 12 or more are in) or when it is full. A room the battle
// server cannot open breaks (_MSG_UpdateChangeRoomState); a second login of an account closes the
// first (_MSG_AccountClose).
using System;
using System.Collections.Generic;
using System.IO;

namespace Servers
{
	public sealed class MatchServer : TcpStandIn
	{
		const int RoomSize = 16;
		const int MaxUserSession = 1999;

		// The state of a connection whose account logged in elsewhere: it is ignored from then on.
		static readonly object Replaced = new object();

		sealed class Member
		{
			public ushort Session;
			public long Account;
			public STRUCT_MOBNAME Name;
			public TcpPeer Peer;
			public MatchRoom Room;
		}

		sealed class MatchRoom
		{
			public ushort Idx;
			public byte MapID;
			public byte MapType;
			public short Level;
			public bool Started;
			public readonly Member[] Slots = new Member[RoomSize];
		}

		// The most users logged in at once; one more is dropped during login (the client's "server full").
		public int MaxUsers = MaxUserSession;

		readonly BattleServer m_Battle;
		readonly int m_StoreVersion;
		readonly Dictionary<ushort, Member> m_Members = new Dictionary<ushort, Member>();
		readonly Dictionary<ushort, MatchRoom> m_Rooms = new Dictionary<ushort, MatchRoom>();
		ushort m_LastSession;
		ushort m_LastRoom;

		public MatchServer(string dataFolder, BattleServer battle) : base("Match")
		{
			m_Battle = battle;
			m_StoreVersion = ReadStoreVersion(Path.Combine(dataFolder, "clientdata.csv"));
		}

		static int ReadStoreVersion(string file)
		{
			foreach (string line in File.ReadAllLines(file))
			{
				string[] values = line.TrimStart('\uFEFF').Split(',');
				// Not a number: no version to hold the client to (the client's own check stops it).
				if (values.Length >= 2 && values[0] == "store_version")
					return int.TryParse(values[1], out int version) ? version : 0;
			}
			throw new InvalidDataException("no store_version in " + file);
		}

		protected override void OnPacket(TcpPeer peer, MESSAGETYPE type, byte[] data)
		{
			Member member = peer.State as Member;
			switch (type)
			{
				case MESSAGETYPE._MSG_Login:
					Login(peer, data);
					break;
				case MESSAGETYPE._MSG_ReqRoomMatch:
					if (member != null)
						Match(member, data);
					break;
				case MESSAGETYPE._MSG_ReqRoomState:
					if (member != null)
						RoomState(member, data);
					break;
				case MESSAGETYPE._MSG_TestPing:
					peer.Send(Relay(data, member != null ? member.Session : (ushort)0));
					break;
			}
		}

		void Login(TcpPeer peer, byte[] data)
		{
			MSG_Login msg = new MSG_Login();
			if (peer.State != null || !Read(data, ref msg))
				return;
			if (msg.Version < m_StoreVersion)
			{
				MSG_STD error = new MSG_STD();
				error.Param = 1;
				peer.Send(Pack(MESSAGETYPE._MSG_Error, 0, error));
				return;
			}

			long account = msg.AccountID.I64;
			foreach (Member old in new List<Member>(m_Members.Values))
			{
				if (old.Account != account)
					continue;
				old.Peer.Send(Pack(MESSAGETYPE._MSG_AccountClose, old.Session, new MSG_AccountClose()));
				old.Peer.State = Replaced;
				m_Members.Remove(old.Session);
				Leave(old);
			}

			ushort session = m_Members.Count < MaxUsers ? NewSession() : (ushort)0;
			if (session == 0)
			{
				peer.Close();	// the client reads a drop during login as "server full"
				return;
			}
			Member member = new Member();
			member.Session = session;
			member.Account = account;
			member.Name = msg.UserName;
			member.Peer = peer;
			m_Members[session] = member;
			peer.State = member;

			MSG_LoginData answer = new MSG_LoginData();
			answer.Session = session;
			peer.Send(Pack(MESSAGETYPE._MSG_LoginData, session, answer));
		}

		ushort NewSession()
		{
			for (int i = 0; i < MaxUserSession; i++)
			{
				m_LastSession = (ushort)(m_LastSession % MaxUserSession + 1);
				if (!m_Members.ContainsKey(m_LastSession))
					return m_LastSession;
			}
			return 0;
		}

		void Match(Member member, byte[] data)
		{
			MSG_ReqRoomMatch msg = new MSG_ReqRoomMatch();
			if (!Read(data, ref msg))
				return;
			// A retry of a member already placed gets its room again.
			if (member.Room != null)
			{
				if (!member.Room.Started)
					SendRoom(member.Room);
				return;
			}

			MatchRoom room = null;
			foreach (MatchRoom open in m_Rooms.Values)
			{
				if (!open.Started && open.MapID == msg.MapID && open.MapType == msg.MapType &&
					open.Level >= msg.AreneMinLevel && open.Level <= msg.AreneMaxnLevel && FreeSlot(open) >= 0)
				{
					room = open;
					break;
				}
			}
			if (room == null)
			{
				ushort idx = NewRoomIdx();
				if (idx == 0)
					return;
				room = new MatchRoom();
				room.Idx = idx;
				room.MapID = msg.MapID;
				room.MapType = msg.MapType;
				room.Level = msg.AreneLevel;
				m_Rooms[idx] = room;
			}
			room.Slots[FreeSlot(room)] = member;
			member.Room = room;
			SendRoom(room);
			if (FreeSlot(room) < 0)
				SetState(room, 2);	// a full room starts at once
		}

		ushort NewRoomIdx()
		{
			for (int i = 0; i < ushort.MaxValue; i++)
			{
				m_LastRoom = (ushort)(m_LastRoom % ushort.MaxValue + 1);
				if (!m_Rooms.ContainsKey(m_LastRoom))
					return m_LastRoom;
			}
			return 0;
		}

		// The first free slot of the smaller team (team A on a tie), or -1 when the room is full.
		static int FreeSlot(MatchRoom room)
		{
			int[] count = new int[2];
			for (int i = 0; i < RoomSize; i++)
			{
				if (room.Slots[i] != null)
					count[i % 2]++;
			}
			int team = count[1] < count[0] ? 1 : 0;
			for (int pass = 0; pass < 2; pass++, team = 1 - team)
			{
				for (int i = team; i < RoomSize; i += 2)
				{
					if (room.Slots[i] == null)
						return i;
				}
			}
			return -1;
		}

		void SendRoom(MatchRoom room)
		{
			MSG_MatchRoomData msg = New<MSG_MatchRoomData>();
			msg.Channel = 0;
			msg.RoomIdx = room.Idx;
			msg.MapID = room.MapID;
			msg.MapType = room.MapType;
			for (int i = 0; i < RoomSize; i++)
			{
				if (room.Slots[i] == null)
					continue;
				msg.UserSession[i] = room.Slots[i].Session;
				msg.UserInfo[i].UserName = room.Slots[i].Name;
			}
			foreach (Member member in room.Slots)
			{
				if (member != null)
					member.Peer.Send(Pack(MESSAGETYPE._MSG_MatchRoomData, member.Session, msg));
			}
		}

		void RoomState(Member member, byte[] data)
		{
			MSG_ReqRoomState msg = new MSG_ReqRoomState();
			if (!Read(data, ref msg))
				return;
			MatchRoom room = member.Room;
			if (room == null || room.Idx != msg.RoomIdx)
			{
				member.Peer.Send(Pack(MESSAGETYPE._MSG_UpdateChangeRoomState, member.Session, State(msg.RoomIdx, msg.MapID, msg.RoomState)));
				return;
			}

			if (room.Started)
				member.Peer.Send(Pack(MESSAGETYPE._MSG_UpdateRoomState, member.Session, State(room.Idx, room.MapID, msg.RoomState)));
			else
				SetState(room, msg.RoomState);
		}

		// State 2 starts the room: the battle server opens it, or it breaks.
		void SetState(MatchRoom room, ushort roomState)
		{
			if (roomState == 2)
			{
				room.Started = true;
				if (m_Battle == null || !m_Battle.OpenRoom(RoomInfo(room)))
				{
					Break(room);
					return;
				}
			}
			MSG_UpdateRoomState answer = State(room.Idx, room.MapID, roomState);
			foreach (Member each in room.Slots)
			{
				if (each != null)
					each.Peer.Send(Pack(MESSAGETYPE._MSG_UpdateRoomState, each.Session, answer));
			}
		}

		static MSG_UpdateRoomState State(ushort roomIdx, byte mapId, ushort roomState)
		{
			MSG_UpdateRoomState msg = new MSG_UpdateRoomState();
			msg.RoomIdx = roomIdx;
			msg.MapID = mapId;
			msg.Channel = 0;
			msg.RoomState = roomState;
			return msg;
		}

		// What the battle server needs to host the room: slot i belongs to account UserUID[i].
		static MSG_UpdateRoomInfo RoomInfo(MatchRoom room)
		{
			MSG_UpdateRoomInfo info = New<MSG_UpdateRoomInfo>();
			info.RoomIdx = room.Idx;
			info.Channel = 0;
			info.MapID = room.MapID;
			info.MapType = room.MapType;
			info.RoomLevel = room.Level;
			for (int i = 0; i < RoomSize; i++)
			{
				if (room.Slots[i] == null)
					continue;
				info.UserUID[i].I64 = room.Slots[i].Account;
				info.UserCount++;
			}
			return info;
		}

		// The room cannot be played: every member goes back to the lobby.
		void Break(MatchRoom room)
		{
			MSG_UpdateRoomState msg = State(room.Idx, room.MapID, 0);
			foreach (Member member in room.Slots)
			{
				if (member == null)
					continue;
				member.Peer.Send(Pack(MESSAGETYPE._MSG_UpdateChangeRoomState, member.Session, msg));
				member.Room = null;
			}
			m_Rooms.Remove(room.Idx);
		}

		void Leave(Member member)
		{
			MatchRoom room = member.Room;
			member.Room = null;
			if (room == null)
				return;
			int left = 0;
			for (int i = 0; i < RoomSize; i++)
			{
				if (room.Slots[i] == member)
					room.Slots[i] = null;
				else if (room.Slots[i] != null)
					left++;
			}
			if (left == 0)
				m_Rooms.Remove(room.Idx);
			else if (!room.Started)
				SendRoom(room);
		}

		protected override void OnClosed(TcpPeer peer)
		{
			Member member = peer.State as Member;
			if (member == null)
				return;
			m_Members.Remove(member.Session);
			Leave(member);
		}

		// The session of each logged-in account (the tests look at the server's state).
		internal Dictionary<long, ushort> Sessions()
		{
			lock (m_Lock)
			{
				Dictionary<long, ushort> sessions = new Dictionary<long, ushort>();
				foreach (Member member in m_Members.Values)
					sessions[member.Account] = member.Session;
				return sessions;
			}
		}

		protected override void OnTimer()
		{
		}

		protected override void Reset()
		{
			m_Members.Clear();
			m_Rooms.Clear();
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CNetworkTCPDLL;
using Xunit;

// A second player (BattleTests' peer, CombatTests' rival, MatchingTests' second player): a bare
// client of the matching and battle servers on the project's Worker, speaking with the game's MSG_
// structs as the client library frames them.
sealed class BattlePeer : IDisposable
{
	public const long Account = 880000001;
	readonly string m_Name;
	readonly MessageQueue<byte[]> m_Send = new MessageQueue<byte[]>(), m_Recv = new MessageQueue<byte[]>();
	readonly List<byte[]> m_Got = new List<byte[]>();
	Worker m_Worker;
	public ushort Session;
	public ushort RoomIdx;
	public MSG_RoomData Room;

	public BattlePeer(string name)
	{
		m_Name = name;
	}

	void Connect(int port)
	{
		if (m_Worker != null)
			m_Worker.Shutdown();
		m_Got.Clear();
		Session = 0;
		m_Worker = new Worker("127.0.0.1", port, m_Send, m_Recv, code => { }, log => { });
		RealTime(() => m_Worker.isRunning);
	}

	// Logs into the matching server; the answer comes while the game runs, or without one stands still.
	public void Login(int port, GameRun game = null, long account = Account)
	{
		Connect(port);
		MSG_Login login = new MSG_Login();
		FN.NewStruct(ref login);
		login.AccountID.I64 = account;
		login.Version = (ushort)GD.STORE_VERSION;
		FN.CopyStringByteData(ref login.UserName.name, m_Name);
		Send(MESSAGETYPE._MSG_Login, login);
		Session = Wait<MSG_LoginData>(game, MESSAGETYPE._MSG_LoginData).Session;
	}

	// Asks for a room of the map as SceneMatching's first request does for a level-1 player in bot
	// mode (map type 1).
	public MSG_MatchRoomData Match(byte map, GameRun game = null)
	{
		MSG_ReqRoomMatch match = new MSG_ReqRoomMatch();
		match.MapID = map;
		match.MapType = 1;
		match.AreneLevel = match.AreneMinLevel = match.AreneMaxnLevel = 1;
		Send(MESSAGETYPE._MSG_ReqRoomMatch, match);
		MSG_MatchRoomData room = Wait<MSG_MatchRoomData>(game, MESSAGETYPE._MSG_MatchRoomData);
		RoomIdx = room.RoomIdx;
		return room;
	}

	// Once I am in its room, the peer starts it.
	public void StartRoom(GameRun game)
	{
		MSG_MatchRoomData room = Wait<MSG_MatchRoomData>(game, MESSAGETYPE._MSG_MatchRoomData, m => m.UserSession.Count(s => s != 0) == 2);
		MSG_ReqRoomState start = new MSG_ReqRoomState();
		start.RoomIdx = room.RoomIdx;
		start.MapID = room.MapID;
		start.MapType = room.MapType;
		start.RoomState = 2;
		Send(MESSAGETYPE._MSG_ReqRoomState, start);
		Wait<MSG_UpdateRoomState>(game, MESSAGETYPE._MSG_UpdateRoomState);
	}

	// Joins the battle room with a sword and a bow; the room comes back with its session (the game
	// runs meanwhile, or stands still).
	public void Join(GameRun game, bool run = true, long account = Account)
	{
		Connect(game.BattlePort);
		MSG_JoinRoom join = new MSG_JoinRoom();
		FN.NewStruct(ref join);
		join.RoomIdx = RoomIdx;
		join.UserUID.I64 = account;
		FN.CopyStringByteData(ref join.UserInfoDB.UserName.name, m_Name);
		join.UserInfoDB.Equip[(int)Player.EQUIP.eWeapone].CardIndex = 10101;
		join.UserInfoDB.Equip[(int)Player.EQUIP.eSubWeapone].CardIndex = 10401;
		join.UserInfoDB.Equip[(int)Player.EQUIP.eWeapone].CardLevel = join.UserInfoDB.Equip[(int)Player.EQUIP.eSubWeapone].CardLevel = 1;
		Send(MESSAGETYPE._MSG_JoinRoom, join);
		Room = Wait<MSG_RoomData>(run ? game : null, MESSAGETYPE._MSG_RoomData);
		Session = Room.head.ID;
	}

	// Breaks a block, as a digger's client reports it; ore also names its mineral and amount.
	public void Dig(byte x, byte y, byte z, int mineral = 0, byte ore = 0)
	{
		MSG_UpdateBrick brick = new MSG_UpdateBrick();
		brick.RoomIdx = RoomIdx;
		brick.Type = 0;
		brick.ResourceIDX = mineral;
		brick.PosX = x;
		brick.PosY = y;
		brick.PosZ = z;
		brick.ResourceCount = ore;
		Send(MESSAGETYPE._MSG_UpdateBrick, brick);
		Wait<MSG_UpdateBrick>(MESSAGETYPE._MSG_UpdateBrick, m => m.PosX == x && m.PosY == y && m.PosZ == z);
	}

	// Reports a unit killed by this peer (every client that sees a death reports it).
	public void KillMob(ushort session, uint createTime)
	{
		MSG_UpdateMobKill kill = new MSG_UpdateMobKill();
		kill.RoomIdx = RoomIdx;
		kill.MobId = Session;
		kill.MobSession = session;
		kill.CreateTime = createTime;
		Send(MESSAGETYPE._MSG_UpdateMobKill, kill);
	}

	public void Send<T>(MESSAGETYPE type, T msg)
	{
		m_Send.enqueue(new PacketStruct<T>((short)type, Session, 0, msg).ToSend());
		m_Worker.Update();
	}

	// Every message of that type received so far.
	public List<T> All<T>(MESSAGETYPE type) where T : new()
	{
		for (byte[] data = m_Recv.dequeue(); data != null; data = m_Recv.dequeue())
			m_Got.Add(data);
		List<T> list = new List<T>();
		foreach (byte[] data in m_Got)
		{
			T msg = new T();
			if (BitConverter.ToInt16(data, 4) == (short)type && PacketToStruct<T>.ToStruct(data, data.Length, ref msg))
				list.Add(msg);
		}
		return list;
	}

	// The last such message once one has come, running the game meanwhile (without one, while the
	// game stands still).
	public T Wait<T>(GameRun game, MESSAGETYPE type, Func<T, bool> match = null) where T : new()
	{
		List<T> found = null;
		Func<bool> come = () => (found = All<T>(type).Where(m => match == null || match(m)).ToList()).Count > 0;
		if (game != null)
			game.Until(come, 60f);
		else
			RealTime(come);
		return found.Last();
	}

	public T Wait<T>(MESSAGETYPE type, Func<T, bool> match = null) where T : new()
	{
		return Wait<T>(null, type, match);
	}

	static void RealTime(Func<bool> condition)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!condition())
		{
			Assert.True(DateTime.Now < end, "no answer from the server");
			Thread.Sleep(5);
		}
	}

	public void Dispose()
	{
		if (m_Worker != null)
			m_Worker.Shutdown();
	}
}

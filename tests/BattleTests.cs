using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CNetworkTCPDLL;
using Servers;
using UnityEngine;
using Xunit;

// The battle (JOBS-battle-tcp.md J7-J12, J16, J26-J31): from the lobby's matching into the
// GamePlayScene, against the stand-in matching and battle servers; a second player is a bare client
// of those servers (Peer below).
public class BattleTests
{
	// A new guest account in the lobby: the first start joins and goes to the tutorial, whose end
	// marks the tutorials done (as TutorialManager does); the next start logs in and enters the lobby.
	static GameRun InLobby()
	{
		GameRun game = new GameRun();
		game.Until(() => GameRun.Find<LoginManager>() != null && GameRun.Find<LoginManager>().m_NewAccount.active);
		game.Do("call LoginManager OnJoin");
		game.Until(() => game.SceneIs("TutorialScene"));
		for (int i = 1; i <= 10; i++)
			PlayerPrefs.SetInt("tutorial_" + i, 1);
		PlayerPrefs.Save();
		Account account = Me();
		account.Data.AttendanceContinuityData = 1;
		account.Data.AttendanceContinuityTime = StandInServers.Now();
		game.Start();
		game.Until(() => game.SceneIs("LobbyScene"));
		game.Run(1f);
		return game;
	}

	static Account Me()
	{
		return StandInServers.State.Accounts.All.Values.Single();
	}

	// Matching as the user does it (the battle button, then the mode-3 button) from the lobby into
	// the battle: the war lasts `war` seconds after `wait` seconds of waiting. With a peer, the peer
	// is in the matching room first and starts it; `beforeMe` runs once the battle scene is loaded,
	// before my client joins (which takes it a second of frames); unless told otherwise the peer then
	// joins after me.
	static GameRun InBattle(Peer peer = null, int war = 420, int wait = -1, Action<GameRun> beforeMe = null, bool peerJoins = true)
	{
		GameRun game = InLobby();
		ToBattle(game, peer, war, wait, beforeMe);
		Entered(game);
		if (peer != null && peerJoins)
		{
			peer.Join(game);
			game.Until(() => GameManager.Inst().FindMob(peer.Session) != null);
		}
		return game;
	}

	static void ToBattle(GameRun game, Peer peer, int war = 420, int wait = -1, Action<GameRun> beforeMe = null)
	{
		TcpServers.Battle.WarSeconds = war;
		TcpServers.Battle.WaitSeconds = wait;
		if (peer != null)
			peer.Match(game);
		game.Do("call SceneLobby OnStartBattle");
		game.Do("call SceneMatching OpenMode1");
		if (peer != null)
			peer.StartRoom(game);
		game.Until(() => game.SceneIs("GamePlayScene"), 60f);
		if (beforeMe != null)
			beforeMe(game);
	}

	// The loading page gives way to the game.
	static void Entered(GameRun game)
	{
		game.Until(() => GD.m_MyPlayer != null && !Shown("m_LodingScene"), 60f);
		game.Run(0.5f);
	}

	static bool Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null && go.active;
	}

	static UIManager UI
	{
		get { return UIManager.Inst(); }
	}

	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	// What a unit shows: the objects under it (its model among them).
	static List<string> Models(Player unit)
	{
		List<string> names = new List<string>();
		for (int i = 0; i < unit.transform.childCount; i++)
			names.Add(unit.transform.GetChild(i).name);
		return names;
	}

	// The move button held until my unit gets where `there` says.
	static void Walk(GameRun game, string button, Func<Vector3, bool> there)
	{
		game.Do("call UIManager UnitMove " + button);
		game.Until(() => there(GD.m_MyPlayer.GetTransFormLocalPos()));
		game.Do("call UIManager UnitMoveStop " + button);
		game.Run(0.3f);
	}

	// From team A's start, to the ore at (26, 7, 26), which the view then picks; the attack button
	// is held until it breaks.
	static void MineOre(GameRun game)
	{
		Walk(game, "LEFT", p => p.x <= 26.05f);
		Walk(game, "UP", p => p.z >= 24.4f);
		game.Do("call AttackEvent OnPress true");
		game.Until(() => Label("UserStateMaterialLabel") == "11");
		game.Do("call AttackEvent OnPress false");
		game.Run(0.5f);
	}

	static BattleUnit Unit(long account)
	{
		return TcpServers.Battle.Rooms().Single().Units.Single(u => u != null && u.Account == account);
	}

	[Fact]
	public void J07_TheMapIsLoadedAndBuiltAndNamed()
	{
		using (GameRun game = InBattle())
		{
			Assert.Equal("Green Valley", UI.m_MapNameLabel.text);
			WorldGeneraterManager world = WorldGeneraterManager.Inst();
			Assert.Equal(64, world.MAP_WIDTH);
			Assert.Equal(1, world.CheckTileData(32, 6, 20));
			Assert.False(world.IsMoveGround(new Vector3(0f, 7f, 20f)));
			Assert.True(world.IsMoveGround(new Vector3(32f, 7f, 20f)));
			Assert.Equal(105, world.CheckTileData(26, 7, 26));
			Assert.Contains("TileData_Tex[grass_top]", game.Show());
			Assert.Equal(6.5f, world.GetGroundHeight(new Vector3(30f, 7f, 8f)));
		}
	}

	// J8: my client joins the room the match started: its session and slot (team B: the peer came
	// first), the players on the loading page (my team first), the peer's unit, the entry fee
	// charged on the web server.
	[Fact]
	public void J08_JoiningTheRoomBuildsThePlayersAndChargesTheFee()
	{
		using (Peer peer = new Peer())
		using (GameRun game = InLobby())
		{
			int coins = Me().Data.nCoin;
			ToBattle(game, peer);
			Entered(game);
			peer.Join(game);
			game.Until(() => GameManager.Inst().FindMob(peer.Session) != null);

			BattleUnit mine = Unit(Me().AccountUID);
			Assert.Equal(mine.Session, GD.m_MyMob);
			Assert.Equal(1, mine.Slot);
			Assert.Equal(1, GD.m_MyPlayer.m_Team);
			Assert.Equal(Me().NickName, UI.m_UserLabel[0].text);
			Assert.Equal("Peer", UI.m_UserLabel[1].text);
			Assert.Equal(0, GameManager.Inst().FindMob(peer.Session).m_Team);
			Assert.Equal(coins - 10, Me().Data.nCoin);
			Assert.Equal(coins - 10, GD.AccountData.nCoin);
			Assert.Equal(TcpServers.Battle.Rooms().Single().Uid.ToString(), PlayerPrefs.GetString("ri"));
		}
	}

	// J8, the battle is over before I get in (the peer took down a base tower): the join is turned
	// away with "room closed" and the entry fee is given back.
	[Fact]
	public void J08_ARoomWhoseBattleEndedTurnsTheJoinAwayAndRefundsTheFee()
	{
		using (Peer peer = new Peer())
		using (GameRun game = InLobby())
		{
			int coins = Me().Data.nCoin;
			ToBattle(game, peer, beforeMe: g =>
			{
				peer.Join(g, false);
				STRUCT_MOBINFO tower = peer.Wait<MSG_CreateMobList>(MESSAGETYPE._MSG_CreateMobList).MOBList[1];
				peer.KillMob(tower.Session, tower.CreateTime);
				peer.Wait<MSG_WarResult>(MESSAGETYPE._MSG_WarResult);
			});
			game.Until(() => Shown("m_ErrorGameRoom"));
			Assert.Equal("The battle room was closed.", UI.m_ErrorGameRoomLabel.text);
			game.Until(() => Me().Data.nCoin == coins);
			Assert.Null(GD.m_MyPlayer);
		}
	}

	// J9: blocks the peer broke and ore it mined before I joined reach me with the room (2062,
	// 2049); a block it breaks later goes at once (2054). Blocks at the bottom (y 1) never break.
	[Fact]
	public void J09_BrokenBlocksAndMinedOreReachMeWithTheRoomAndLater()
	{
		using (Peer peer = new Peer())
		using (GameRun game = InBattle(peer, beforeMe: g =>
		{
			peer.Join(g, false);
			peer.Dig(32, 6, 20);
			peer.Dig(26, 7, 26, mineral: 0, ore: 1);
			peer.Dig(32, 1, 21);
		}, peerJoins: false))
		{
			WorldGeneraterManager world = WorldGeneraterManager.Inst();
			Assert.Equal(0, world.CheckTileData(32, 6, 20));
			Assert.Equal(104, world.CheckTileData(26, 7, 26));
			Assert.Equal(105, world.CheckTileData(38, 7, 38));
			Assert.NotEqual(0, world.CheckTileData(32, 1, 21));
			Assert.NotEqual(0, world.CheckTileData(33, 6, 20));

			peer.Dig(33, 6, 20);
			game.Until(() => world.CheckTileData(33, 6, 20) == 0);
		}
	}

	// J10: the two base towers appear (mine blue, theirs red), a monster the peer summons appears,
	// and when the peer leaves, its unit and its monster go.
	[Fact]
	public void J10_TowersAndMonstersAppearAndALeaverIsRemovedWithItsMonsters()
	{
		using (Peer peer = new Peer())
		using (GameRun game = InBattle(peer))
		{
			Assert.Equal(2, GD.m_TowerSession.Count(s => s != 0));
			Player mine = GD.m_TowerPlayer.Single(t => t.m_Team == GD.m_MyPlayer.m_Team);
			Player theirs = GD.m_TowerPlayer.Single(t => t.m_Team != GD.m_MyPlayer.m_Team);
			Assert.Contains("tower_blue(Clone)", Models(mine));
			Assert.Contains("tower_red(Clone)", Models(theirs));
			Assert.Equal("Main Tower", mine.m_HUD.m_Name.text);

			MSG_SummonMob summon = new MSG_SummonMob();
			summon.RoomIdx = GD.m_RoomIdx;
			summon.Owner = peer.Session;
			summon.MobId = 20031;
			summon.Level = (char)1;
			summon.Pos = new Vector3(32f, 7f, 50f);
			peer.Send(MESSAGETYPE._MSG_ReqSummonMob, summon);
			ushort goblin = peer.Wait<MSG_CreateMob>(game, MESSAGETYPE._MSG_CreateMob, m => m.MobId == 20031).head.ID;
			game.Until(() => GameManager.Inst().FindMob(goblin) != null);
			Player monster = GameManager.Inst().FindMob(goblin);
			Assert.Equal(0, monster.m_Team);
			Assert.Contains("goblin(Clone)", Models(monster));

			MSG_OutRoom leave = new MSG_OutRoom();
			FN.NewStruct(ref leave);
			leave.OutType = 1;
			leave.RoomIdx = GD.m_RoomIdx;
			leave.UserUID.I64 = Peer.Account;
			peer.Send(MESSAGETYPE._MSG_OutRoom, leave);
			game.Until(() => GameManager.Inst().FindMob(peer.Session) == null && GameManager.Inst().FindMob(goblin) == null);
			Assert.DoesNotContain(peer.Session, GD.m_UserSession);
		}
	}

	// J11: a player joining during the war is announced and listed; its level-up reaches me
	// (2055 type 2). The server never sends a player its own arrival (that would rebuild its unit).
	[Fact]
	public void J11_APlayerWhoJoinsIsAnnouncedAndItsLevelUpShows()
	{
		using (Peer peer = new Peer())
		using (GameRun game = InBattle(peer, war: 300))
		{
			Assert.Contains("Peer joined the battle.", UI.m_ChattMessage.m_TextList.textLabel.text);
			Player other = GameManager.Inst().FindMob(peer.Session);
			Assert.Equal("1", other.m_HUD.m_Level.text);

			MSG_BattleExp exp = new MSG_BattleExp();
			exp.Session = peer.Session;
			exp.addexp = 100;
			peer.Send(MESSAGETYPE._MSG_BattleExp, exp);
			game.Until(() => other.m_HUD.m_Level.text == "2");
			Assert.Equal(2, other.m_BattleLevel);
			Assert.DoesNotContain(peer.All<MSG_UpdateUserInfo>(MESSAGETYPE._MSG_UpdateUserInfo), m => m.InfoType == 1 && m.head.ID == peer.Session);
		}
	}

	// J12: the move button walks my unit along the view; the server and the peer get its moves; it
	// stops short of the wall round the map.
	[Fact]
	public void J12_TheMoveButtonWalksMyUnitAndItStopsAtTheWall()
	{
		using (Peer peer = new Peer())
		using (GameRun game = InBattle(peer))
		{
			Vector3 start = GD.m_MyPlayer.GetTransFormLocalPos();
			game.Do("call UIManager UnitMove UP");
			game.Run(1f);
			game.Do("call UIManager UnitMoveStop UP");
			game.Run(0.5f);
			Vector3 moved = GD.m_MyPlayer.GetTransFormLocalPos();
			Vector3 forward = FN.MainCameraTrans.forward;
			float ahead = ((moved.x - start.x) * forward.x + (moved.z - start.z) * forward.z) / Mathf.Sqrt(forward.x * forward.x + forward.z * forward.z);
			Assert.InRange(ahead, 1f, 4f);
			Assert.InRange(Math.Abs(moved.x - start.x), 0f, 0.1f);
			peer.Wait<MSG_Move>(game, MESSAGETYPE._MSG_Move, m => m.MobSession == GD.m_MyMob && Vector3.Distance(m.DestPos, moved) < 0.5f);
			Assert.True(Vector3.Distance(Unit(Me().AccountUID).Info.Pos, moved) < 0.5f);

			game.Do("call UIManager UnitMove DOWN");
			game.Run(8f);
			game.Do("call UIManager UnitMoveStop DOWN");
			float z = GD.m_MyPlayer.GetTransFormLocalPos().z;
			Assert.InRange(Math.Min(z, 63f - z), 3.5f, 5f);
		}
	}

	// J16: I walk up to the ore on my side of the map and dig it (the attack button while the view
	// picks the block): it breaks to depleted ore and its gold goes to my materials, here and on the
	// server. Digging the depleted ore gives nothing.
	[Fact]
	public void J16_DiggingOreBreaksItAndAddsItsGoldToMyMaterials()
	{
		using (GameRun game = InBattle())
		{
			Assert.Equal("10", Label("UserStateMaterialLabel"));
			MineOre(game);
			Assert.Equal(104, WorldGeneraterManager.Inst().CheckTileData(26, 7, 26));
			Assert.Equal(11, Unit(Me().AccountUID).Materials);

			game.Do("call AttackEvent OnPress true");
			game.Run(6f);
			game.Do("call AttackEvent OnPress false");
			Assert.Equal("11", Label("UserStateMaterialLabel"));
		}
	}

	// J26: a war that starts after a wait: the start message, the five-second countdown with the
	// player list, then the clock runs from 07:00 with the game page shown.
	[Fact]
	public void J26_TheWarClockCountsDownToTheStartAndThenRuns()
	{
		using (GameRun game = InBattle(wait: 8))
		{
			game.Until(() => UI.m_GameStartMessage.text == "The battle starts in 3" && Shown("m_UserOping"));
			Assert.True(Shown("m_GameStartObject"));
			game.Until(() => UI.m_GamePlayTimeLabel.text == "06:59");
			Assert.True(Shown("m_GameScene"));
			Assert.False(Shown("m_GameStartObject"));
			Assert.False(Shown("m_UserOping"));
		}
	}

	// J27: at time-out with no base tower down, the war is a draw: the time-out banner, the gold
	// and trophies the client worked out, saved on the web server (106 -> 107) before the board
	// shows; its table lists both teams.
	[Fact]
	public void J27_AtTimeOutTheDrawIsSavedAndTheBoardShowsTheTeams()
	{
		using (GameRun game = InLobby())
		{
			int coins = Me().Data.nCoin;
			ToBattle(game, null, war: 3);
			Entered(game);
			game.Until(() => Shown("m_WarResult"), 60f);
			game.Until(() => Shown("m_WarTimeOutResult"));
			Assert.True(Shown("m_WarTimeOutDraw"));
			Assert.False(Shown("m_GameScene"));
			Assert.Equal("+" + GD.m_MyWarGold, Label("m_Gold"));
			Assert.Equal(coins - 10 + GD.m_MyWarGold, Me().Data.nCoin);
			Assert.Equal(GD.AccountData.Trophy, Me().Data.Trophy);
			Assert.DoesNotContain(Me().Data.RewardBox, box => box != 0);

			game.Do("call UIWarResult ShowWareBoard");
			Assert.True(Shown("m_WarBoard"));
			Assert.Equal(Me().NickName, Label("m_WarTeamAName_0"));
			Assert.NotEqual("", Label("m_WarTeamBName_0"));
		}
	}

	// J27, a won war: the peer's base tower falls (its own client reports it): I win, and the web
	// server puts a war box in a free reward slot, which the board shows.
	[Fact]
	public void J27_AWonWarGivesAWarBox()
	{
		using (Peer peer = new Peer())
		using (GameRun game = InBattle(peer))
		{
			Player tower = GD.m_TowerPlayer.Single(t => t.m_Team == GameManager.Inst().FindMob(peer.Session).m_Team);
			peer.KillMob(tower.m_Mob, tower.m_CreateTime);
			game.Until(() => Shown("m_WarResult"), 60f);
			Assert.True(Shown("m_WarConquestOutWin"));
			int slot = Array.FindIndex(Me().Data.RewardBox, box => box != 0);
			Assert.Equal(Me().Data.RewardBox[slot], GD.AccountData.RewardBox[slot]);
			Assert.Equal(Me().Data.nLevel, Me().Data.RewardBoxLevel[slot]);
			Transform box = UI.m_WarResult.m_Box;
			Assert.Equal(1, box.childCount);
			Assert.Equal(FN.BOX_Obj_NAME[Me().Data.RewardBox[slot]].Substring(3) + "(Clone)", box.GetChild(0).name);
		}
	}

	// J28: leaving the battle: the others lose my unit, the server frees my slot, and the lobby
	// does not offer to rejoin.
	[Fact]
	public void J28_LeavingTheRoomGoesBackToTheLobby()
	{
		using (Peer peer = new Peer())
		using (GameRun game = InBattle(peer))
		{
			ushort me = GD.m_MyMob;
			game.Do("call UIManager OutRoom");
			game.Until(() => game.SceneIs("LobbyScene"));
			peer.Wait<MSG_DeleteMob>(game, MESSAGETYPE._MSG_DeleteMob, m => m.DeleteSession == me);
			Assert.DoesNotContain(TcpServers.Battle.Rooms().Single().Units, u => u != null && u.Account == Me().AccountUID);
			game.Run(1f);
			Assert.False(Shown("m_ReJoin"));
		}
	}

	// J29: the connection drops: the client reconnects on its own and rejoins with the same session
	// and slot; the others see it back.
	[Fact]
	public void J29_ADroppedConnectionIsRejoined()
	{
		using (Peer peer = new Peer())
		using (GameRun game = InBattle(peer))
		{
			ushort me = GD.m_MyMob;
			TcpServers.Battle.Drop(Me().AccountUID);
			peer.Wait<MSG_DeleteMob>(game, MESSAGETYPE._MSG_DeleteMob, m => m.DeleteSession == me);
			peer.Wait<MSG_UpdateUserInfo>(game, MESSAGETYPE._MSG_UpdateUserInfo, m => m.InfoType == 1 && m.head.ID == me);
			game.Until(() => GD.m_MyPlayer != null && !Shown("m_ServerStateObject"));
			Assert.Equal(me, GD.m_MyMob);
			Assert.Equal(me, GD.m_MyPlayer.m_Mob);
			Assert.Equal(me, Unit(Me().AccountUID).Session);
			Assert.NotNull(Unit(Me().AccountUID).Peer);
			Assert.NotNull(GameManager.Inst().FindMob(peer.Session));
		}
	}

	// J30: my in-battle gold comes back when I rejoin after the app was closed (the battle scene
	// starts with the base gold; the server sends what I had: 2063).
	[Fact]
	public void J30_RejoiningRestoresMyMaterials()
	{
		using (GameRun game = InBattle())
		{
			MineOre(game);
			game.Start();
			game.Until(() => game.SceneIs("LobbyScene") && Shown("m_ReJoin"));
			game.Do("call LobbyManager ReConnectGame");
			game.Until(() => game.SceneIs("GamePlayScene"));
			Entered(game);
			game.Until(() => Label("UserStateMaterialLabel") == "11");
		}
	}

	// J31: my account logs into this battle from elsewhere: the server closes my connection with
	// _MSG_AccountClose and I am shown the "closed" popup; no rejoin is kept.
	[Fact]
	public void J31_LoggingInElsewhereClosesTheBattle()
	{
		using (Peer other = new Peer())
		using (GameRun game = InBattle())
		{
			other.RoomIdx = GD.m_RoomIdx;
			other.Join(game, account: Me().AccountUID);
			game.Until(() => Shown("m_PopupCloseUser"));
			Assert.False(Shown("m_GameScene"));
			Assert.Equal("", PlayerPrefs.GetString("ri"));
			Assert.Equal("", PlayerPrefs.GetString("bs"));
		}
	}

	// J31, the web side: a new login elsewhere makes the war reward come back with error 7, which
	// closes the battle the same way.
	[Fact]
	public void J31_ALoginElsewhereSeenAtTheRewardClosesTheBattle()
	{
		using (GameRun game = InBattle(war: 3))
		{
			StandInServers.State.Accounts.NewSession(Me());
			game.Until(() => Shown("m_PopupCloseUser"), 60f);
			Assert.False(Shown("m_WarResult"));
		}
	}
}

// A second player: a bare client of the matching and battle servers on the project's Worker,
// speaking with the game's MSG_ structs as the client library frames them.
sealed class Peer : IDisposable
{
	public const long Account = 880000001;
	readonly MessageQueue<byte[]> m_Send = new MessageQueue<byte[]>(), m_Recv = new MessageQueue<byte[]>();
	readonly List<byte[]> m_Got = new List<byte[]>();
	Worker m_Worker;
	public ushort Session;
	public ushort RoomIdx;

	void Connect(int port)
	{
		if (m_Worker != null)
			m_Worker.Shutdown();
		m_Got.Clear();
		Session = 0;
		m_Worker = new Worker("127.0.0.1", port, m_Send, m_Recv, code => { }, log => { });
		RealTime(() => m_Worker.isRunning);
	}

	// Logs into the matching server and asks for a mode-3 room of a level-1 player in bot mode.
	public void Match(GameRun game)
	{
		Connect(game.MatchPort);
		MSG_Login login = new MSG_Login();
		FN.NewStruct(ref login);
		login.AccountID.I64 = Account;
		login.Version = (ushort)GD.STORE_VERSION;
		FN.CopyStringByteData(ref login.UserName.name, "Peer");
		Send(MESSAGETYPE._MSG_Login, login);
		Session = Wait<MSG_LoginData>(game, MESSAGETYPE._MSG_LoginData).Session;
		MSG_ReqRoomMatch match = new MSG_ReqRoomMatch();
		match.MapID = 1;
		match.MapType = 1;
		match.AreneLevel = match.AreneMinLevel = match.AreneMaxnLevel = 1;
		Send(MESSAGETYPE._MSG_ReqRoomMatch, match);
		RoomIdx = Wait<MSG_MatchRoomData>(game, MESSAGETYPE._MSG_MatchRoomData).RoomIdx;
	}

	// Once I am in its room, the peer starts it.
	public void StartRoom(GameRun game)
	{
		Wait<MSG_MatchRoomData>(game, MESSAGETYPE._MSG_MatchRoomData, m => m.UserSession.Count(s => s != 0) == 2);
		MSG_ReqRoomState start = new MSG_ReqRoomState();
		start.RoomIdx = RoomIdx;
		start.MapID = 1;
		start.MapType = 1;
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
		FN.CopyStringByteData(ref join.UserInfoDB.UserName.name, "Peer");
		join.UserInfoDB.Equip[(int)Player.EQUIP.eWeapone].CardIndex = 10101;
		join.UserInfoDB.Equip[(int)Player.EQUIP.eSubWeapone].CardIndex = 10401;
		join.UserInfoDB.Equip[(int)Player.EQUIP.eWeapone].CardLevel = join.UserInfoDB.Equip[(int)Player.EQUIP.eSubWeapone].CardLevel = 1;
		Send(MESSAGETYPE._MSG_JoinRoom, join);
		Session = (run ? Wait<MSG_RoomData>(game, MESSAGETYPE._MSG_RoomData) : Wait<MSG_RoomData>(MESSAGETYPE._MSG_RoomData)).head.ID;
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

	// The last such message once one has come, running the game meanwhile.
	public T Wait<T>(GameRun game, MESSAGETYPE type, Func<T, bool> match = null) where T : new()
	{
		List<T> found = null;
		game.Until(() => (found = All<T>(type).Where(m => match == null || match(m)).ToList()).Count > 0, 60f);
		return found.Last();
	}

	// The same while the game stands still.
	public T Wait<T>(MESSAGETYPE type, Func<T, bool> match = null) where T : new()
	{
		List<T> found = null;
		RealTime(() => (found = All<T>(type).Where(m => match == null || match(m)).ToList()).Count > 0);
		return found.Last();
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

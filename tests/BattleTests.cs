using System;
using System.Collections.Generic;
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

// The battle: from the lobby's matching into the
// GamePlayScene, against the stand-in matching and battle servers; a second player is a bare client
// of those servers (BattlePeer).
public class BattleTests
{
	static Account Me()
	{
		return StandInServers.State.Accounts.All.Values.Single();
	}

	// Matching as the user does it (the battle button, then the mode-3 button) from the lobby into
	// the battle: the war lasts `war` seconds after `wait` seconds of waiting. With a peer, the peer
	// is in the matching room first and starts it; `beforeMe` runs once the battle scene is loaded,
	// before my client joins (which takes it a second of frames); unless told otherwise the peer then
	// joins after me.
	static GameRun InBattle(BattlePeer peer = null, int war = 420, int wait = -1, Action<GameRun> beforeMe = null, bool peerJoins = true)
	{
		GameRun game = LobbyTests.InLobbyForBattle();
		ToBattle(game, peer, war, wait, beforeMe);
		Entered(game);
		if (peer != null && peerJoins)
		{
			peer.Join(game);
			game.Until(() => GameManager.Inst().FindMob(peer.Session) != null);
		}
		return game;
	}

	static void ToBattle(GameRun game, BattlePeer peer, int war = 420, int wait = -1, Action<GameRun> beforeMe = null)
	{
		TcpServers.Battle.WarSeconds = war;
		TcpServers.Battle.WaitSeconds = wait;
		if (peer != null)
		{
			peer.Login(game.MatchPort, game);
			peer.Match(1, game);
		}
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
	public void TheMapIsLoadedAndBuiltAndNamed()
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

	// My client joins the room the match started: its session and slot (team B: the peer came
	// first), the players on the loading page (my team first), the peer's unit, the entry fee
	// charged on the web server.
	[Fact]
	public void JoiningTheRoomBuildsThePlayersAndChargesTheFee()
	{
		using (BattlePeer peer = new BattlePeer("Peer"))
		using (GameRun game = LobbyTests.InLobbyForBattle())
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

	// The battle is over before I get in (the peer took down a base tower): the join is turned
	// away with "room closed" and the entry fee is given back.
	[Fact]
	public void ARoomWhoseBattleEndedTurnsTheJoinAwayAndRefundsTheFee()
	{
		using (BattlePeer peer = new BattlePeer("Peer"))
		using (GameRun game = LobbyTests.InLobbyForBattle())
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

	// Blocks the peer broke and ore it mined before I joined reach me with the room (2062,
	// 2049); a block it breaks later goes at once (2054). Blocks at the bottom (y 1) never break.
	[Fact]
	public void BrokenBlocksAndMinedOreReachMeWithTheRoomAndLater()
	{
		using (BattlePeer peer = new BattlePeer("Peer"))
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

	// The two base towers appear (mine blue, theirs red), a monster the peer summons appears,
	// and when the peer leaves, its unit and its monster go.
	[Fact]
	public void TowersAndMonstersAppearAndALeaverIsRemovedWithItsMonsters()
	{
		using (BattlePeer peer = new BattlePeer("Peer"))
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
			leave.UserUID.I64 = BattlePeer.Account;
			peer.Send(MESSAGETYPE._MSG_OutRoom, leave);
			game.Until(() => GameManager.Inst().FindMob(peer.Session) == null && GameManager.Inst().FindMob(goblin) == null);
			Assert.DoesNotContain(peer.Session, GD.m_UserSession);
		}
	}

	// A player joining during the war is announced and listed; its level-up reaches me
	// (2055 type 2). The server never sends a player its own arrival (that would rebuild its unit).
	[Fact]
	public void APlayerWhoJoinsIsAnnouncedAndItsLevelUpShows()
	{
		using (BattlePeer peer = new BattlePeer("Peer"))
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

	// The move button walks my unit along the view; the server and the peer get its moves; it
	// stops short of the wall round the map.
	[Fact]
	public void TheMoveButtonWalksMyUnitAndItStopsAtTheWall()
	{
		using (BattlePeer peer = new BattlePeer("Peer"))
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

	// I walk up to the ore on my side of the map and dig it (the attack button while the view
	// picks the block): it breaks to depleted ore and its gold goes to my materials, here and on the
	// server. Digging the depleted ore gives nothing.
	[Fact]
	public void DiggingOreBreaksItAndAddsItsGoldToMyMaterials()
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

	// A war that starts after a wait: the start message, the five-second countdown with the
	// player list, then the clock runs from 07:00 with the game page shown.
	[Fact]
	public void TheWarClockCountsDownToTheStartAndThenRuns()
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

	// At time-out with no base tower down, the war is a draw: the time-out banner, the gold
	// and trophies the client worked out, saved on the web server (106 -> 107) before the board
	// shows; its table lists both teams.
	[Fact]
	public void AtTimeOutTheDrawIsSavedAndTheBoardShowsTheTeams()
	{
		using (GameRun game = LobbyTests.InLobbyForBattle())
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

	// A won war: the peer's base tower falls (its own client reports it): I win, and the web
	// server puts a war box in a free reward slot, which the board shows.
	[Fact]
	public void AWonWarGivesAWarBox()
	{
		using (BattlePeer peer = new BattlePeer("Peer"))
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

	// Leaving the battle: the others lose my unit, the server frees my slot, and the lobby
	// does not offer to rejoin.
	[Fact]
	public void LeavingTheRoomGoesBackToTheLobby()
	{
		using (BattlePeer peer = new BattlePeer("Peer"))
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

	// The connection drops: the client reconnects on its own and rejoins with the same session
	// and slot; the others see it back.
	[Fact]
	public void ADroppedConnectionIsRejoined()
	{
		using (BattlePeer peer = new BattlePeer("Peer"))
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

	// My in-battle gold comes back when I rejoin after the app was closed (the battle scene
	// starts with the base gold; the server sends what I had: 2063).
	[Fact]
	public void RejoiningRestoresMyMaterials()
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

	// My account logs into this battle from elsewhere: the server closes my connection with
	// _MSG_AccountClose and I am shown the "closed" popup; no rejoin is kept.
	[Fact]
	public void LoggingInElsewhereClosesTheBattle()
	{
		using (BattlePeer other = new BattlePeer("Peer"))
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

	// The web side: a new login elsewhere makes the war reward come back with error 7, which
	// closes the battle the same way.
	[Fact]
	public void ALoginElsewhereSeenAtTheRewardClosesTheBattle()
	{
		using (GameRun game = InBattle(war: 3))
		{
			StandInServers.State.Accounts.NewSession(Me());
			game.Until(() => Shown("m_PopupCloseUser"), 60f);
			Assert.False(Shown("m_WarResult"));
		}
	}
}

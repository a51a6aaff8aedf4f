using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Servers;
using UnityEngine;
using Xunit;

// Matching into a room: from the lobby, against the
// stand-in matching server; a second player is a bare client of that server (BattlePeer).
public class MatchingTests
{
	// The battle button, then the mode-3 button: the matching screen connects and logs in.
	static void StartMatching(GameRun game)
	{
		game.Do("call SceneLobby OnStartBattle");
		game.Do("call SceneMatching OpenMode1");
	}

	static GameRun InRoom()
	{
		GameRun game = LobbyTests.InLobbyForBattle();
		StartMatching(game);
		game.Until(() => GD.m_RoomIdx != 0);
		return game;
	}

	static SceneMatching Matching
	{
		get { return GameRun.Find<LobbyManager>().m_MachingScene; }
	}

	static bool Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null && go.active;
	}

	static Dictionary<long, ushort> Sessions()
	{
		return TcpServers.Match.Sessions();
	}

	// The mode button picks the open mode-3 zone (map 1; map 7 is locked) and connects.
	[Fact]
	public void ModeButtonPicksAnOpenZoneAndConnects()
	{
		using (GameRun game = LobbyTests.InLobbyForBattle())
		{
			StartMatching(game);
			Assert.Equal(1, GD.m_MapID);
			Assert.False(Matching.m_ButtonMode1.isEnabled);
			Assert.Equal("BattleRoomConnect", Matching.connectStateMessage.key);
			game.Until(() => Sessions().ContainsKey(GD.AccountID.I64));
		}
	}

	// Too few coins for the level's entry fee (10), or the maintenance time has come (AssetUpdate
	// reads it from clientdata.csv): nothing connects.
	[Theory]
	[InlineData("coins")]
	[InlineData("maintenance")]
	public void ModeButtonRefuses(string why)
	{
		using (GameRun game = LobbyTests.InLobbyForBattle(a => a.Data.nCoin = why == "coins" ? 9 : a.Data.nCoin))
		{
			if (why == "maintenance")
				GD.SERVER_CHECK_TIME = FN.WebServerTime().AddMinutes(-1);
			StartMatching(game);
			game.Run(2f);
			Assert.Equal(why == "maintenance", Shown("m_VerstionPopup"));
			Assert.Equal(why == "coins", Shown("m_FreeCoin"));	// an ad is ready: free coins are offered
			Assert.True(Matching.m_ButtonMode1.isEnabled);
			Assert.False(CNetworkManager.GetInstance().IsConnected());
			Assert.Empty(Sessions());
		}
	}

	// The client logs in with its account and takes the session the server gives.
	[Fact]
	public void LogsInWithTheSessionTheServerGives()
	{
		using (GameRun game = LobbyTests.InLobbyForBattle())
		{
			StartMatching(game);
			game.Until(() => GD.m_MyMob != 0);
			Assert.Equal(GD.m_MyMob, Sessions()[GD.AccountID.I64]);
			Assert.True(Shown("m_MatchingCancel"));
		}
	}

	// Alone the player waits in a new room; a second player of the same map and level joins it,
	// on the other team, and both see both.
	[Fact]
	public void MatchesIntoARoomAloneThenWithASecondPlayer()
	{
		using (GameRun game = InRoom())
		{
			Assert.True(Shown("battleRoom"));
			Assert.Equal(1, GD.m_MatchingUser);
			Assert.Equal(GD.m_MyMob, GD.m_UserSession[0]);
			game.Run(1f);
			Assert.Matches(@"^Looking for players\.\.\. \d+s \(room " + GD.m_RoomIdx + @"\)$", Matching.debugMessage.text);

			using (BattlePeer second = new BattlePeer("Second"))
			{
				second.Login(game.MatchPort);
				MSG_MatchRoomData room = second.Match(GD.m_MapID);
				Assert.Equal(GD.m_RoomIdx, room.RoomIdx);
				Assert.Equal(new ushort[] { GD.m_MyMob, second.Session }, room.UserSession.Take(2));
				Assert.Equal(GD.AccountInfo.AccountNickName, Name(room.UserInfo[0].UserName));

				game.Until(() => GD.m_MatchingUser == 2);
				Assert.Equal(second.Session, GD.m_UserSession[1]);
				Assert.Equal("Second", Name(GD.m_UserInfo[1].UserName));
			}
		}
	}

	// The room's start timer runs out; the server starts the room, the client leaves the
	// matching server and loads the game scene.
	[Fact]
	public void TheRoomStartsAndTheGameSceneLoads()
	{
		using (GameRun game = InRoom())
		{
			byte map = GD.m_MapID;
			game.Until(() => game.SceneIs("GamePlayScene"), 25f);
			Assert.Equal(map, GD.m_MapID);
			game.Until(() => Sessions().Count == 0);
		}
	}

	// The cancel button, or a room the battle server cannot open (a map it does not have), takes
	// the player back to the lobby and off the matching server.
	[Theory]
	[InlineData("cancel")]
	[InlineData("room error")]
	public void CancelOrARoomErrorGoesBackToTheLobby(string how)
	{
		using (GameRun game = LobbyTests.InLobbyForBattle())
		{
			game.Do("call SceneLobby OnStartBattle");
			game.Do(how == "cancel" ? "call SceneMatching OpenMode1" : "call SceneMatching GameStart 99");
			game.Until(() => GD.m_RoomIdx != 0);
			if (how == "cancel")
				game.Do("call SceneMatching MatchingCancel");
			game.Until(() => Shown("m_RootScene"), 25f);
			Assert.False(Shown("m_MachingScene"));
			game.Until(() => Sessions().Count == 0);
		}
	}

	// An older client than the servers' store version, a full server and a second login of the
	// same account each show their popup.
	[Theory]
	[InlineData("version", "m_VerstionPopup")]
	[InlineData("full", "m_PopUpServerFull")]
	[InlineData("same account", "m_PopupCloseUser")]
	public void ErrorsShowTheirPopup(string error, string popup)
	{
		using (GameRun game = LobbyTests.InLobbyForBattle())
		using (BattlePeer other = new BattlePeer("Other"))
		{
			if (error == "version")
				TcpServers.Start(DataWithStoreVersion(game, GD.STORE_VERSION + 1), game.MatchPort, game.BattlePort);
			if (error == "full")
			{
				TcpServers.Match.MaxUsers = 1;
				other.Login(game.MatchPort);
			}
			StartMatching(game);
			if (error == "same account")
			{
				game.Until(() => GD.m_MyMob != 0);
				using (BattlePeer again = new BattlePeer("Again"))
					again.Login(game.MatchPort, account: GD.AccountID.I64);
			}
			game.Until(() => Shown(popup));
			Assert.Equal(0, GD.m_RoomIdx);
			game.Until(() => !CNetworkManager.GetInstance().IsConnected());
		}
	}

	// The server list hides the player's own group; picking another group saves it on
	// the server, and the list then hides that one.
	[Fact]
	public void ChangingTheServerGroupSavesIt()
	{
		using (GameRun game = LobbyTests.InLobbyForBattle())
		{
			game.Do("call SceneLobby OnStartBattle");
			game.Do("call SceneMatching ShowChagneServerList");
			Assert.Equal(new[] { false, true, true }, ServerList());

			game.Do("call SceneMatching SelectServer2");
			game.Until(() => GD.AccountData.nServerGroup == 1);
			Assert.Equal(1, StandInServers.State.Accounts.All.Values.Single().Data.nServerGroup);
			Assert.False(Shown("m_ChagneServerList"));
			game.Do("call SceneMatching ShowChagneServerList");
			Assert.Equal(new[] { true, false, true }, ServerList());
		}
	}

	static bool[] ServerList()
	{
		return Matching.m_ChagneServerListTrans.Select(t => t.gameObject.active).ToArray();
	}

	// A copy of the data folder whose clientdata.csv names a newer store version.
	static string DataWithStoreVersion(GameRun game, int version)
	{
		string copy = Path.Combine(game.Data, "served");
		foreach (string file in Directory.EnumerateFiles(GameRun.DataFolder, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(copy, Path.GetRelativePath(GameRun.DataFolder, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		string clientData = Path.Combine(copy, "clientdata.csv");
		File.WriteAllLines(clientData, File.ReadAllLines(clientData).Select(l => l.StartsWith("store_version,") ? "store_version," + version : l));
		return copy;
	}

	static string Name(STRUCT_MOBNAME name)
	{
		return Encoding.UTF8.GetString(name.name).TrimEnd('\0');
	}
}

using System;
using Servers;
using UnityEngine;
using WebServer;
using Xunit;

// The first-play tutorial and the lobby's tutorial hints,
// from the program's start: a new account goes to TutorialScene, where TutorialManager plays
// the battle server's part; the player's taps are the host's commands.
public class TutorialTests
{
	// A new guest account, in the tutorial with its first message shown.
	static GameRun InTutorial()
	{
		GameRun game = new GameRun();
		game.Until(() => GameRun.Find<LoginManager>() != null && GameRun.Find<LoginManager>().m_NewAccount.active);
		game.Do("call LoginManager OnJoin");
		game.Until(() => game.SceneIs("TutorialScene"));
		game.Until(() => Tutorial.m_MsgBox.active);
		return game;
	}

	static TutorialManager Tutorial
	{
		get { return GameRun.Find<TutorialManager>(); }
	}

	static string Message()
	{
		return Tutorial.m_MsgBox.active ? Tutorial.m_MsgBoxMessage.GetComponent<UILabel>().text : null;
	}

	// Taps on the message box (only a shown box can be tapped).
	static void Tap(GameRun game, int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			Assert.True(Tutorial.m_MsgBox.active, "no message to tap:\n" + game.Show());
			game.Do("call TutorialManager MessageBoxEvent");
			game.Run(0.3f);
		}
	}

	// Holds the move stick dragged by (x, y) until the condition holds, then lets go.
	static void Walk(GameRun game, string drag, Func<bool> until)
	{
		game.Do("call JoyStickEvent OnPress true");
		game.Do("call JoyStickEvent OnDrag " + drag);
		game.Until(until, 20f);
		game.Do("call JoyStickEvent OnPress false");
		game.Run(0.3f);
	}

	// Through the first messages to the marker, where the monster appears: the player starts on
	// the ledge facing away from the enemy, so the marker is behind and to the left.
	static void ToTheMonster(GameRun game)
	{
		Tap(game, 5);
		Walk(game, "-70,-70", () => Message() != null);
	}

	// Down from the ledge towards the monster, then turning round and aiming at it.
	static void FacingTheMonster(GameRun game)
	{
		ToTheMonster(game);
		Tap(game);
		Walk(game, "0,-100", () => Message() != null);
		Tap(game, 3);
		Look(game, "1250,110");
	}

	// A drag on the screen turns the camera (the way my unit faces and aims).
	static void Look(GameRun game, string drag)
	{
		game.Do("call CamViewEvent OnPress true");
		game.Do("call CamViewEvent OnDrag " + drag);
		game.Run(0.1f);
		game.Do("call CamViewEvent OnPress false");
	}

	// Past the monster (two arrows) and on to the enemy tower, where the mineral lesson starts.
	static void NearTheTower(GameRun game)
	{
		FacingTheMonster(game);
		Shoot(game);
		Shoot(game);
		Tap(game);
		Walk(game, "0,100", () => Message() != null);
	}

	static void Shoot(GameRun game)
	{
		game.Do("call AttackEvent OnPress true");
		game.Run(0.6f);
		game.Do("call AttackEvent OnPress false");
		game.Run(1.5f);
	}

	// A new account plays the tutorial first; it builds the room itself (my unit and the
	// enemy tower) and shows its messages one tap at a time, then the move stick.
	[Fact]
	public void NewAccountStartsTheTutorialWithItsRoomAndMessages()
	{
		using (GameRun game = InTutorial())
		{
			Assert.Equal("Welcome! Let's learn the basics of battle.", Message());
			Assert.Equal(1, GD.MyPlayer.m_Mob);
			Player tower = GameManager.Inst().FindMob((ushort)(FN.MAX_USER + 1));
			Assert.Equal(20003, tower.m_MonsterID);
			Assert.NotEqual(GD.MyPlayer.m_Team, tower.m_Team);
			Assert.False(Tutorial.m_MoveUI.active);

			Tap(game, 2);
			Assert.Contains("m_MsgBoxMessage \"Use the stick on the left to move. Walk to the marker.\"", game.Show());
			Assert.True(Tutorial.m_MoveUI.active);
			Assert.Equal(0, PlayerPrefs.GetInt("tutorial_1"));
		}
	}

	// Moving: reaching the marker brings the monster and stops the player; walking off the
	// ledge before that puts the player back and repeats the way.
	[Fact]
	public void ReachingTheMarkerBringsTheMonster()
	{
		using (GameRun game = InTutorial())
		{
			ToTheMonster(game);
			Assert.Equal("An enemy monster has appeared!", Message());
			Player monster = GameManager.Inst().FindMob((ushort)(FN.MAX_USER + 2));
			Assert.Equal(20031, monster.m_MonsterID);
			Assert.False(GD.MY_UNIT_MOVE);
		}
	}

	[Fact]
	public void WalkingOffTheWayBeforeTheMarkerTurnsThePlayerBack()
	{
		using (GameRun game = InTutorial())
		{
			Tap(game, 5);
			Walk(game, "0,-100", () => Message() != null);
			Assert.Equal("Go to the marker.", Message());
			Assert.Equal(11f, GD.MyPlayer.GetTransFormLocalPos().z, 1);
			Assert.Null(GameManager.Inst().FindMob((ushort)(FN.MAX_USER + 2)));
		}
	}

	// Attacking: the tutorial answers my arrows itself, the first hit taking half the monster's
	// HP and the second the rest; two misses show the aiming hint instead.
	[Theory]
	[InlineData(true, "Well done! You defeated the monster.")]
	[InlineData(false, "You missed. Aim at the monster and attack again.")]
	public void TwoHitsKillTheMonsterAndMissesShowTheAimingHint(bool aimed, string message)
	{
		using (GameRun game = InTutorial())
		{
			FacingTheMonster(game);
			if (!aimed)
				Look(game, "300,0");
			Player monster = GameManager.Inst().FindMob((ushort)(FN.MAX_USER + 2));
			Shoot(game);
			Assert.Equal(aimed ? monster.m_MaxHP / 2 : monster.m_MaxHP, monster.m_HP);
			Shoot(game);
			Assert.Equal(aimed ? 0 : monster.m_MaxHP, monster.m_HP);
			Assert.Equal(message, Message());
		}
	}

	// The weapon swap: near the tower the tutorial shows the weapon switch; switching brings the
	// mineral to break with the melee weapon.
	[Fact]
	public void SwitchingWeaponsNearTheTowerBringsTheMineral()
	{
		using (GameRun game = InTutorial())
		{
			NearTheTower(game);
			Assert.Equal("Minerals give you the MP you need to summon monsters.", Message());
			Assert.True(Tutorial.m_WeaponChangeUI.active);

			Tap(game, 2);
			Assert.Equal(0, WorldGeneraterManager.Inst().CheckTileData(32, 7, 31));
			game.Do("call UIManager WeaponAttackTypeChange");
			game.Run(0.3f);
			Assert.Equal("Use your melee weapon to break the mineral.", Message());
			Assert.NotEqual(0, WorldGeneraterManager.Inst().CheckTileData(32, 7, 31));
		}
	}

	// At the tower, on to the mining lesson with the melee weapon in hand.
	static void AtTheMineral(GameRun game)
	{
		NearTheTower(game);
		Tap(game, 2);
		game.Do("call UIManager WeaponAttackTypeChange");
		game.Run(0.3f);
		Tap(game, 2);
	}

	// Mining: the camera is turned to the mineral, and breaking it brings the summon lesson;
	// swings at nothing (turned away, looking up) are counted, the third bringing the hint back.
	[Theory]
	[InlineData(true, "Tap a monster card to summon it.")]
	[InlineData(false, "Nothing was mined. Face the mineral and attack it up close.")]
	public void BreakingTheMineralLeadsOnAndSwingsAtNothingShowTheHint(bool facing, string message)
	{
		using (GameRun game = InTutorial())
		{
			AtTheMineral(game);
			if (!facing)
				Look(game, "640,500");
			for (int i = 0; i < 3; i++)
			{
				Assert.Null(Message());
				game.Do("call AttackEvent OnPress true");
				game.Run(0.6f);
				game.Do("call AttackEvent OnPress false");
				game.Run(0.6f);
			}
			Assert.Equal(message, Message());
			Assert.Equal(facing ? 0 : 102, WorldGeneraterManager.Inst().CheckTileData(32, 7, 31));
		}
	}

	// The end: the starter card dragged onto the field summons the goblin; with it the player
	// brings the tower down, and the tutorial ends in the lobby, done for good.
	[Fact]
	public void SummoningAndBringingTheTowerDownEndsTheTutorial()
	{
		using (GameRun game = InTutorial())
		{
			AtTheMineral(game);
			while (Message() == null)
				Shoot(game);
			Tap(game, 2);
			game.Do("call UIManager ShortcutSelect 0");
			game.Do("call UICardShortcut OnDrag 0,100");
			game.Do("call UIManager ShortcutUse 0");
			game.Until(() => Message() != null);
			Assert.Equal(20031, GameManager.Inst().FindMob((ushort)(FN.MAX_USER + 3)).m_MonsterID);

			Tap(game);
			Player tower = GameManager.Inst().FindMob((ushort)(FN.MAX_USER + 1));
			Walk(game, "-40,100", () => Vector3.Distance(GD.MyPlayer.transform.position, tower.transform.position) < 2.5f);
			for (int i = 0; i < 60 && Message() == null; i++)
				Shoot(game);
			Assert.Equal(0, tower.m_HP);
			Tap(game);
			game.Until(() => game.SceneIs("LobbyScene"));
			Assert.Equal(1, PlayerPrefs.GetInt("tutorial_1"));
		}
	}

	// A player who has played the first tutorial, in the lobby; the server's account is set up
	// first as earlier play would have left it.
	static GameRun InLobby(Action<Account> arrange)
	{
		GameRun game = new GameRun();
		game.Until(() => GameRun.Find<LoginManager>() != null && GameRun.Find<LoginManager>().m_NewAccount.active);
		game.Do("call LoginManager OnJoin");
		game.Until(() => game.SceneIs("TutorialScene"));
		PlayerPrefs.SetInt("tutorial_1", 1);
		PlayerPrefs.Save();
		foreach (Account a in StandInServers.State.Accounts.All.Values)
			arrange(a);
		game.Start();
		game.Until(() => game.SceneIs("LobbyScene"));
		game.Run(1f);
		return game;
	}

	static readonly string[] Hints = { "m_BoxOpenTutorial", "m_EquipmentTutorial", "m_CardAlarmTutorial", "m_NickNameTutorial" };

	static bool Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null && go.active;
	}

	// The lobby shows one tutorial hint at a time, the first that applies: a won box to open,
	// then equipment or a card that can be levelled up, then the nickname from the second grade on.
	[Theory]
	[InlineData("box", "m_BoxOpenTutorial")]
	[InlineData("equipment", "m_EquipmentTutorial")]
	[InlineData("card", "m_CardAlarmTutorial")]
	[InlineData("grade", "m_NickNameTutorial")]
	[InlineData("none", null)]
	public void TheLobbyShowsTheFirstTutorialHintThatApplies(string state, string hint)
	{
		using (GameRun game = InLobby(a =>
		{
			a.Data.RewardBox[0] = state == "box" ? 1 : 0;
			a.Data.InventoryItem[10101].nCount = state == "box" || state == "equipment" ? 3 : 0;
			if (state == "card")
				a.Data.InventoryItem[20031] = new stItem(20031, 1, 2);
			if (state == "grade")
				a.Data.nLevel = 2;
		}))
		{
			foreach (string name in Hints)
				Assert.Equal(name == hint, Shown(name));
			Assert.Equal(state == "box" ? 0 : 1, PlayerPrefs.GetInt("tutorial_5"));
		}
	}

	// The equipment hint points at the piece to level up; levelling it up ends that
	// tutorial for good.
	[Fact]
	public void LevellingUpEquipmentEndsTheEquipmentTutorial()
	{
		using (GameRun game = InLobby(a => a.Data.InventoryItem[10101].nCount = 3))
		{
			game.Do("call LobbyManager GoEquipment");
			game.Run(0.2f);
			SceneEquipment equipment = GameRun.Find<SceneEquipment>();
			Assert.True(equipment.m_TutorialLevelUp.active);

			game.Do("call LobbyManager UpgradeEquipment 10101");
			game.Run(0.2f);
			game.Do("call PopupSelectItem OnUpgradeSelectItem");
			game.Run(1f);
			Assert.False(equipment.m_TutorialLevelUp.active);
			Assert.Equal(1, PlayerPrefs.GetInt("tutorial_2"));
		}
	}

	// A card outside the deck brings the card tutorial on the card page; putting a card in
	// the deck ends it.
	[Fact]
	public void PuttingACardInTheDeckEndsTheCardTutorial()
	{
		using (GameRun game = InLobby(a => a.Data.InventoryCard_1.Clear()))
		{
			game.Do("call LobbyManager GoCard");
			game.Run(0.2f);
			SceneCard card = GameRun.Find<SceneCard>();
			Assert.True(card.m_TutorialSetMSG.active);

			foreach (string line in new[] { "call LobbyManager UpgradeCard 20031", "call PopupSelectCard OnEquipItem", "call UICardItem@uiSelectCardSlot_0 OnClickUI" })
			{
				game.Do(line);
				game.Run(0.2f);
			}
			Assert.False(card.m_TutorialSetMSG.active);
			Assert.Equal(1, PlayerPrefs.GetInt("tutorial_3"));
		}
	}
}

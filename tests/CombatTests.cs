using System;
using System.Collections.Generic;
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

public class CombatTests
{
	// The player starts a Mode 2 match (three towers to capture, none near the bases, so none
	// shoots into the fights here) or a Mode 3 one (a tower at each base) from the lobby; the
	// rival is already waiting in that room and starts it, then both join the battle (at once, no
	// waiting time). The rival tells its ping: at 100 ms (the least a client reports) it holds
	// the first slot's claim to run the AI, so no bots join.
	static GameRun InBattle(BattlePeer rival, Action<Account> setup = null, ushort rivalPing = 100, int mode = 2)
	{
		GameRun game = LobbyTests.InLobbyForBattle(setup);
		TcpServers.Battle.WaitSeconds = -1;
		rival.Login(game.MatchPort, game);
		rival.Match((byte)(mode == 2 ? 2 : 1), game);

		game.Do("call SceneLobby OnStartBattle");
		game.Run(1f);
		game.Do(mode == 2 ? "call SceneMatching OpenMode2" : "call SceneMatching OpenMode1");
		rival.StartRoom(game);
		rival.Join(game);
		MSG_UpdateHomeState ping = new MSG_UpdateHomeState();
		ping.RoomIdx = rival.RoomIdx;
		ping.UserSession = rival.Session;
		ping.NetState = rivalPing;
		rival.Send(MESSAGETYPE._MSG_UpdateHomeState, ping);
		game.Until(() => GD.m_MyPlayer != null && GameManager.Inst().FindMob(rival.Session) != null, 60f);
		// The rival's unit regains no HP: a hit this client applies at once is still there when the rival has it.
		GameManager.Inst().FindMob(rival.Session).m_ScoreChargeHP = 0;
		game.Run(1f);
		return game;
	}

	static Player Me
	{
		get { return GD.m_MyPlayer; }
	}

	// The rival's client puts its unit at a point (as its unstick teleport does).
	static void Teleport(GameRun game, BattlePeer rival, Vector3 pos)
	{
		MSG_ActionCast msg = new MSG_ActionCast();
		msg.MobSession = rival.Session;
		msg.ActionType = (short)GameManager.ACTIONTYPE.eTeleport;
		msg.Pos = pos;
		rival.Send(MESSAGETYPE._MSG_ActionCast, msg);
		game.Until(() => Vector3.Distance(GameManager.Inst().FindMob(rival.Session).GetTransFormLocalPos(), pos) < 0.01f);
		game.Run(1.5f);
	}

	// A point `distance` ahead of my unit, where the camera looks.
	static Vector3 Ahead(float distance)
	{
		Vector3 forward = FN.MainCameraTrans.forward;
		forward.y = 0f;
		return Me.GetTransFormLocalPos() + forward.normalized * distance;
	}

	// The player drags the view up or down until the bow points at the unit's body.
	static void AimAt(GameRun game, Player target)
	{
		Vector3 from = Me.GetBulletStartPos(), to = target.GetTransFormBodyPos();
		float want = Mathf.Atan2(from.y - to.y, Vector2.Distance(new Vector2(from.x, from.z), new Vector2(to.x, to.z))) * 180f / Mathf.PI;
		float pitch = Camera.main.transform.eulerAngles.x;
		float degrees = (pitch > 180f ? pitch - 360f : pitch) - want;
		game.Do("call CamViewEvent OnPress true");
		game.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "call CamViewEvent OnDrag 0,{0}", degrees * Screen.width / FN.CAM_VIEWSPEED));
		game.Run(0.1f);
		game.Do("call CamViewEvent OnPress false");
	}

	static void Attack(GameRun game, float hold = 0.1f)
	{
		game.Do("call AttackEvent OnPress true");
		game.Run(hold);
		game.Do("call AttackEvent OnPress false");
		game.Run(0.5f);
	}

	[Fact]
	public void MeleeHitsTheEnemyInFrontAndSwingsAtNothingOtherwise()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival))
		{
			// The attack the equipment screen shows: base 20, the sword's 25 and the gloves' 2.
			Assert.Equal(47, Me.m_ScoreAtk);
			Teleport(game, rival, Ahead(1.5f));
			Attack(game);
			MSG_Attack hit = rival.Wait<MSG_Attack>(game, MESSAGETYPE._MSG_Attack);
			Assert.Equal(GD.m_MyMob, hit.MobSession);
			Assert.Equal(rival.Session, hit.Target);
			Assert.True(hit.Damage > 0);
			Player target = GameManager.Inst().FindMob(rival.Session);
			Assert.Equal(target.m_MaxHP - hit.Damage, hit.TargetHP);
			game.Until(() => target.m_HP == hit.TargetHP);
			// The damage shows as a number over the hit unit.
			Assert.Contains("m_Label \"" + hit.Damage + "\"", game.Show());

			Teleport(game, rival, Ahead(-6f));
			Attack(game);
			MSG_ActionCast swing = rival.Wait<MSG_ActionCast>(game, MESSAGETYPE._MSG_ActionCast, m => m.ActionType == (short)GameManager.ACTIONTYPE.eAnimationAttack);
			Assert.Equal(GD.m_MyMob, swing.MobSession);
			Assert.Single(rival.All<MSG_Attack>(MESSAGETYPE._MSG_Attack));
		}
	}

	[Fact]
	public void AnArrowLetGoAfterAimingHitsTheEnemyAndAnEarlyReleaseShootsNone()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival))
		{
			game.Do("call UIManager WeaponAttackTypeChange");
			Teleport(game, rival, Ahead(6f));
			AimAt(game, GameManager.Inst().FindMob(rival.Session));
			Attack(game, 0.2f);
			rival.Wait<MSG_ActionCast>(game, MESSAGETYPE._MSG_ActionCast, m => m.ActionType == (short)GameManager.ACTIONTYPE.eAnimationIdle);
			Assert.Empty(rival.All<MSG_AttackCastUnit>(MESSAGETYPE._MSG_AttackCastUnit));

			Attack(game, 0.7f);
			MSG_AttackCastUnit shot = rival.Wait<MSG_AttackCastUnit>(game, MESSAGETYPE._MSG_AttackCastUnit);
			Assert.Equal(GD.m_MyMob, shot.MobSession);
			MSG_Attack hit = rival.Wait<MSG_Attack>(game, MESSAGETYPE._MSG_Attack);
			Assert.Equal(shot.UnitID, hit.UnitID);
			Assert.Equal(rival.Session, hit.Target);
			Player target = GameManager.Inst().FindMob(rival.Session);
			Assert.Equal(target.m_MaxHP - hit.Damage, hit.TargetHP);
			game.Until(() => target.m_HP == hit.TargetHP);
			Assert.Null(Me.GetArrowEvent(shot.UnitID));
		}
	}

	// The object of that name under a unit as the screen shows it (active), or null.
	static Transform Shown(Player unit, string name)
	{
		return Shown(unit.transform, name);
	}

	static Transform Shown(Transform t, string name)
	{
		if (!t.gameObject.active)
			return null;
		if (t.name == name)
			return t;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform found = Shown(t.GetChild(i), name);
			if (found != null)
				return found;
		}
		return null;
	}

	[Fact]
	public void SwappingWeaponsShowsTheOtherWeaponHereAndToTheOthers()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival))
		{
			UISprite button = GameRun.Find<UIManager>().m_WeaponAttackTypeSprite;
			game.Do("call UIManager WeaponAttackTypeChange");
			game.Run(0.2f);
			Assert.Equal("joystick_weapon1", button.spriteName);
			Assert.NotNull(Shown(Me, "bow_01(Clone)"));
			Assert.Null(Shown(Me, "sword_01(Clone)"));
			MSG_SwapWeapon told = rival.Wait<MSG_SwapWeapon>(game, MESSAGETYPE._MSG_SwapWeapon);
			Assert.Equal(GD.m_MyMob, told.head.ID);
			Assert.Equal(10401, told.UserInfo.Equip[(int)Player.EQUIP.eSubWeapone].CardIndex);

			game.Do("call UIManager WeaponAttackTypeChange");
			game.Run(0.2f);
			Assert.Equal("joystick_weapon2", button.spriteName);
			Assert.NotNull(Shown(Me, "sword_01(Clone)"));
			Assert.Null(Shown(Me, "bow_01(Clone)"));
			Assert.Equal(2, rival.All<MSG_SwapWeapon>(MESSAGETYPE._MSG_SwapWeapon).Count);

			// The rival takes out its bow: on this screen its sword goes onto its back.
			Player other = GameManager.Inst().FindMob(rival.Session);
			Assert.Equal("Bip001 R Hand", Shown(other, "sword_01(Clone)").parent.name);
			MSG_SwapWeapon swap = new MSG_SwapWeapon();
			FN.NewStruct(ref swap);
			swap.SwapType = 1;
			swap.UserInfo.Equip[(int)Player.EQUIP.eWeapone].CardIndex = 10401;
			swap.UserInfo.Equip[(int)Player.EQUIP.eSubWeapone].CardIndex = 10101;
			swap.UserInfo.Equip[(int)Player.EQUIP.eWeapone].CardLevel = swap.UserInfo.Equip[(int)Player.EQUIP.eSubWeapone].CardLevel = 1;
			swap.UserInfo.BattleLevel = 1;
			rival.Send(MESSAGETYPE._MSG_SwapWeapon, swap);
			game.Until(() => Shown(other, "sword_01(Clone)").parent.name == "Dummy_weaponequip");
		}
	}

	static UILabel Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>();
	}

	[Fact]
	public void AKillIsReportedOnceAndGivesExperienceALevelAndTheDeadTheRevivePage()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival))
		{
			Player other = GameManager.Inst().FindMob(rival.Session);
			// The rival has fought elsewhere: level 5 (told by the server), and 1 HP left.
			MSG_BattleExp exp = new MSG_BattleExp();
			exp.Session = rival.Session;
			exp.addexp = 1000;
			rival.Send(MESSAGETYPE._MSG_BattleExp, exp);
			game.Until(() => other.m_BattleLevel == 5);
			Teleport(game, rival, Ahead(1.5f));
			MSG_UpdateMobInfo info = new MSG_UpdateMobInfo();
			info.RoomIdx = rival.Room.RoomIdx;
			info.MobSession = rival.Session;
			info.HP = 1;
			info.Pos = other.GetTransFormLocalPos();
			rival.Send(MESSAGETYPE._MSG_UpdateMobInfo, info);
			game.Run(0.5f);

			// My blow is its last: its client reports its death, mine does too; the server passes on one.
			Attack(game);
			MSG_Attack blow = rival.Wait<MSG_Attack>(game, MESSAGETYPE._MSG_Attack);
			Assert.True(blow.TargetHP <= 0);
			int slot = Array.IndexOf(rival.Room.UserSession, rival.Session);
			MSG_UpdateMobKill death = new MSG_UpdateMobKill();
			death.RoomIdx = rival.Room.RoomIdx;
			death.MobId = GD.m_MyMob;
			death.MobSession = rival.Session;
			death.CreateTime = rival.Room.UserInfo[slot].CreateTime;
			rival.Send(MESSAGETYPE._MSG_UpdateMobKill, death);
			game.Until(() => other.m_HP == 0 && Label("m_BattleLabel").text == "Lv.2");
			Assert.Equal(115, Me.m_BattleExp);
			Assert.Contains(Me.m_strName + "[-] > [ff0000]Rival", Label("textLabel").text);
			game.Run(1f);
			Assert.Single(rival.All<MSG_UpdateMobKill>(MESSAGETYPE._MSG_UpdateMobKill));

			// The rival, back on its feet, strikes me down.
			MSG_ReqRevive revive = new MSG_ReqRevive();
			revive.RoomIdx = rival.Room.RoomIdx;
			revive.ReviveTarget = rival.Session;
			revive.Pos = Ahead(1.5f);
			rival.Send(MESSAGETYPE._MSG_ReqRevive, revive);
			game.Until(() => other.m_HP > 0);
			Assert.True(other.m_HUD.gameObject.active);
			StrikeMeDown(game, rival, other.GetTransFormLocalPos());
			Assert.Contains("Rival[-] > [3fb9ff]" + Me.m_strName, Label("textLabel").text);
			rival.Wait<MSG_UpdateMobKill>(game, MESSAGETYPE._MSG_UpdateMobKill, m => m.MobSession == GD.m_MyMob && m.MobId == rival.Session);
		}
	}

	// The rival's sword strikes my unit (from where it stands, if given).
	static void Strike(BattlePeer rival, ushort damage, Vector3 from = default(Vector3))
	{
		MSG_Attack strike = new MSG_Attack();
		strike.MobSession = rival.Session;
		strike.Target = GD.m_MyMob;
		strike.Damage = damage;
		strike.AttackWeapon = 10101;
		strike.Pos = from;
		rival.Send(MESSAGETYPE._MSG_Attack, strike);
	}

	// The rival's blow that no unit survives.
	static void StrikeMeDown(GameRun game, BattlePeer rival, Vector3 from = default(Vector3))
	{
		Strike(rival, 60000, from);
		game.Until(() => Me.m_HP == 0 && GameObject.Find("m_ReviveUI") != null);
	}

	[Fact]
	public void TheDeadReviveForGoldTheyHaveOrFreeWhenTheCountdownEnds()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival, a => a.Data.nCoin = 15))
		{
			Account account = StandInServers.State.Accounts.All.Values.Single();
			UIRevive page = GameRun.Find<UIManager>().m_ReviveUI;
			StrikeMeDown(game, rival);
			int coins = account.Data.nCoin;

			// The price shown is more than the 5 coins left after the entry fee: the tap does nothing.
			game.Until(() => page.restart_gold.active && page.m_RestartGold.text != "");
			Assert.Equal(Color.red, page.m_RestartGold.color);
			game.Do("call UIRevive SendReviveGold");
			game.Run(1f);
			Assert.Equal(0, Me.m_HP);
			Assert.True(page.gameObject.active);

			game.Until(() => page.m_RestartGold.text == "3");
			game.Do("call UIRevive SendReviveGold");
			game.Until(() => Me.m_HP == Me.m_MaxHP && !page.gameObject.active);
			game.Until(() => account.Data.nCoin == coins - 3 && GD.AccountData.nCoin == account.Data.nCoin);
			Vector3[] starts = GD.m_ZoneData.BTemStart;
			Assert.Contains(starts, p => Vector3.Distance(p, Me.GetTransFormLocalPos()) < 1f);

			// Dead again: the free restart after the longer countdown.
			game.Run(7f);
			Assert.Equal(coins - 3, GD.AccountData.nCoin);
			StrikeMeDown(game, rival);
			Assert.False(Me.m_HUD.gameObject.active);
			game.Until(() => page.ReStartButton.active, 20f);
			game.Do("call UIRevive SendRevive");
			game.Until(() => Me.m_HP == Me.m_MaxHP && !page.gameObject.active);
			Assert.True(Me.m_HUD.gameObject.active);
			Assert.Equal(coins - 3, account.Data.nCoin);
		}
	}

	static void Cards(Account a, params int[] cards)
	{
		a.Data.InventoryCard_1.Clear();
		foreach (int card in cards)
		{
			a.Data.InventoryItem[card] = new WebServer.stItem(card, 1, 1);
			a.Data.InventoryCard_1.Add(card);
		}
	}

	// Tap the card, drag it onto the field where the player looks, let go.
	static void Summon(GameRun game, int slot)
	{
		game.Do("call UIManager ShortcutSelect " + slot);
		game.Do("call UICardShortcut OnDrag 0,100");
		game.Do("call UIManager ShortcutUse " + slot);
		game.Run(0.5f);
	}

	static float MP
	{
		get { return float.Parse(Label("UserStateMpLabel").text); }
	}

	[Fact]
	public void ACardDraggedOntoTheFieldSummonsItsMonsterGivenMPAndMaterialsUpToFive()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival, a => Cards(a, 20031, 20034), mode: 3))
		{
			Func<List<MSG_CreateMob>> summoned = () => rival.All<MSG_CreateMob>(MESSAGETYPE._MSG_CreateMob);
			// No MP yet.
			Summon(game, 0);
			Assert.Empty(summoned());

			// Let go without dragging the card onto the field: no place to put it.
			game.Until(() => MP >= 4f);
			game.Do("call UIManager ShortcutSelect 0");
			game.Do("call UIManager ShortcutUse 0");
			game.Run(0.5f);
			Assert.Empty(summoned());
			// The bomber costs 15 materials; the player has 10.
			Summon(game, 1);
			Assert.Empty(summoned());
			Assert.Equal("10", Label("UserStateMaterialLabel").text);

			// The MP is paid as the card is used, before the server's answer (MP comes back meanwhile).
			Summon(game, 0);
			Assert.True(MP < 3f);
			MSG_CreateMob goblin = rival.Wait<MSG_CreateMob>(game, MESSAGETYPE._MSG_CreateMob);
			Assert.Equal(20031, goblin.MobId);
			Assert.Equal(GD.m_MyMob, goblin.Owner);
			game.Until(() => GameManager.Inst().FindMob(goblin.head.ID) != null && Label("m_SummonCountLabel").text == "1/5");

			// Four more (each after the card's 3 s cooldown); a sixth is refused.
			for (int n = 2; n <= 6; n++)
			{
				game.Run(3f);
				game.Until(() => MP >= 2f);
				Summon(game, 0);
				if (n <= 5)
					game.Until(() => summoned().Count == n);
			}
			game.Until(() => Label("m_SummonCountLabel").text == "5/5");
			game.Run(0.5f);
			Assert.Equal(5, summoned().Count);
		}
	}

	static bool Cast(BattlePeer rival, GameManager.ACTIONTYPE action)
	{
		return rival.All<MSG_ActionCast>(MESSAGETYPE._MSG_ActionCast).Any(m => m.ActionType == (short)action && m.MobSession == GD.m_MyMob);
	}

	[Fact]
	public void RecallTakesThePlayerHomeUnlessAHitBreaksItAndThenCoolsDown()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival))
		{
			UIManager ui = GameRun.Find<UIManager>();
			Vector3 start = Me.GetTransFormLocalPos();
			game.Do("call UIManager UnitMove UP");
			game.Run(2f);
			game.Do("call UIManager UnitMoveStop UP");
			game.Run(0.5f);
			Assert.True(Vector3.Distance(start, Me.GetTransFormLocalPos()) > 2f);

			// A hit during the two seconds breaks the recall.
			game.Do("call UIManager Recall");
			Assert.True(ui.m_RecallBar.gameObject.active);
			Strike(rival, 10);
			// No frame runs while the hit travels, so it lands within the recall's game time.
			System.Threading.Thread.Sleep(500);
			game.Until(() => Cast(rival, GameManager.ACTIONTYPE.eRecallCancel));
			Assert.True(Cast(rival, GameManager.ACTIONTYPE.eRecallStart));
			Vector3 away = Me.GetTransFormLocalPos();
			game.Run(3f);
			Assert.False(ui.m_RecallBar.gameObject.active);
			Assert.True(Vector3.Distance(away, Me.GetTransFormLocalPos()) < 0.5f);

			game.Do("call UIManager Recall");
			game.Until(() => Cast(rival, GameManager.ACTIONTYPE.eRecall));
			MSG_ActionCast home = rival.All<MSG_ActionCast>(MESSAGETYPE._MSG_ActionCast).Last(m => m.ActionType == (short)GameManager.ACTIONTYPE.eRecall);
			Assert.Contains(GD.m_ZoneData.BTemStart, p => p == home.Pos);
			Assert.True(Vector3.Distance(home.Pos, Me.GetTransFormLocalPos()) < 1f);
			Assert.True(ui.m_RecallCoolLabel.gameObject.active);

			// Cooling down: the button does nothing.
			game.Do("call UIManager Recall");
			game.Run(0.5f);
			Assert.Equal(2, rival.All<MSG_ActionCast>(MESSAGETYPE._MSG_ActionCast).Count(m => m.ActionType == (short)GameManager.ACTIONTYPE.eRecallStart));
		}
	}

	[Fact]
	public void AQuickMessageGoesToTheRoomAndOnlyTeamMatesMessagesAreShown()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival))
		{
			UIManager ui = GameRun.Find<UIManager>();
			game.Do("call UIManager OpenUserMessage");
			Assert.True(ui.m_UserMessage.active);
			game.Do("call UIManager UserMessage 0");
			Assert.False(ui.m_UserMessage.active);
			Assert.Contains(Me.m_strName + " : Attack!", Label("textLabel").text);
			game.Until(() => Cast(rival, GameManager.ACTIONTYPE.eUserMessage1));

			// The rival plays for the other team: its "Defend!" stays off this screen.
			MSG_ActionCast message = new MSG_ActionCast();
			message.MobSession = rival.Session;
			message.ActionType = (short)GameManager.ACTIONTYPE.eUserMessage2;
			rival.Send(MESSAGETYPE._MSG_ActionCast, message);
			game.Run(1f);
			Assert.DoesNotContain("Defend!", Label("textLabel").text);
		}
	}

	static void Imprint(BattlePeer rival, ushort tower, ushort point)
	{
		MSG_Imprint msg = new MSG_Imprint();
		msg.MobIndex = rival.Session;
		msg.TargetTower = tower;
		msg.ImprintPoint = point;
		rival.Send(MESSAGETYPE._MSG_Imprint, msg);
	}

	[Fact]
	public void StandingByATowerNoOneHoldsTheUserCapturesItForTheTeamInEightSeconds()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival))
		{
			UIManager ui = GameRun.Find<UIManager>();
			Player tower = GD.m_TowerPlayer[1];
			Assert.Equal(2, tower.m_Team);
			// The rival team's tower stays quiet: from some start points the capture is within its range.
			GD.m_TowerPlayer.Single(t => t != null && t.m_Team != 2 && t.m_Team != Me.m_Team).m_AIProc.enabled = false;

			// The rival got there first.
			Teleport(game, rival, tower.GetTransFormLocalPos() + new Vector3(-2f, 0f, 0f));
			Imprint(rival, tower.m_Mob, 1);
			game.Until(() => Label("textLabel").text.Contains("Tower 2 is being captured!"));
			game.Do("call UIManager UnitMove UP");
			game.Until(() => FN.UnitDistance(Me, tower) < 1.5f, 60f);
			game.Do("call UIManager UnitMoveStop UP");
			Assert.False(ui.m_ImprintBtn.active);

			// It gives up; a step offers the capture.
			Imprint(rival, tower.m_Mob, 0);
			game.Until(() => tower.m_ImprintMob == 0);
			game.Do("call UIManager UnitMove DOWN");
			game.Until(() => ui.m_ImprintBtn.active);
			game.Do("call UIManager UnitMoveStop DOWN");
			game.Do("call UIManager ImprintEvent");
			game.Until(() => ui.m_ImprintBar.gameObject.active);
			game.Until(() => Label("textLabel").text.Contains("Your team captured tower 2."), 120f);
			Assert.Equal(Me.m_Team, GD.m_TowerPlayer[1].m_Team);
			MSG_CreateMob taken = rival.Wait<MSG_CreateMob>(game, MESSAGETYPE._MSG_CreateMob, m => m.head.ID == tower.m_Mob);
			Assert.Equal(Me.m_Team, taken.Versus);
			Assert.False(ui.m_ImprintBar.gameObject.active);
		}
	}

	// The AI states in the lists my client has sent (the server passes them to everyone).
	static List<STRUCT_AISTATE> MyAiStates(BattlePeer rival)
	{
		Func<ushort, bool> mine = id => id == GD.m_MyMob;
		return rival.All<MSG_AIStateList5>(MESSAGETYPE._MSG_AIStateList5).Where(m => mine(m.head.ID)).SelectMany(m => m.AiList)
			.Concat(rival.All<MSG_AIStateList10>(MESSAGETYPE._MSG_AIStateList10).Where(m => mine(m.head.ID)).SelectMany(m => m.AiList))
			.Concat(rival.All<MSG_AIStateList15>(MESSAGETYPE._MSG_AIStateList15).Where(m => mine(m.head.ID)).SelectMany(m => m.AiList))
			.Concat(rival.All<MSG_AIStateList20>(MESSAGETYPE._MSG_AIStateList20).Where(m => mine(m.head.ID)).SelectMany(m => m.AiList))
			.Concat(rival.All<MSG_AIStateUserList>(MESSAGETYPE._MSG_AIStateUserList).Where(m => mine(m.head.ID)).SelectMany(m => m.AiList)).ToList();
	}

	static int MyAiLists(BattlePeer rival)
	{
		return rival.All<MSG_AIStateList5>(MESSAGETYPE._MSG_AIStateList5).Count(m => m.head.ID == GD.m_MyMob)
			+ rival.All<MSG_AIStateList10>(MESSAGETYPE._MSG_AIStateList10).Count(m => m.head.ID == GD.m_MyMob)
			+ rival.All<MSG_AIStateList15>(MESSAGETYPE._MSG_AIStateList15).Count(m => m.head.ID == GD.m_MyMob)
			+ rival.All<MSG_AIStateList20>(MESSAGETYPE._MSG_AIStateList20).Count(m => m.head.ID == GD.m_MyMob);
	}

	[Fact]
	public void TheHumanWithTheShortestPingRunsTheAIAndAPausedAppGivesItUp()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival, rivalPing: 400))
		{
			// My ping is answered at once: reported at the 100 ms floor, it beats the rival's 400.
			MSG_UpdateHomeState mine = rival.Wait<MSG_UpdateHomeState>(game, MESSAGETYPE._MSG_UpdateHomeState, m => m.UserSession == GD.m_MyMob);
			Assert.Equal(100, mine.NetState);
			game.Until(() => GD.m_ReportMob == GD.m_MyMob && MyAiLists(rival) > 2);

			// In the background the app reports 30 s: the rival takes over, my lists stop.
			game.Do("pause");
			game.Until(() => GD.m_ReportMob == rival.Session);
			game.Run(1f);
			int sent = MyAiLists(rival);
			game.Run(2f);
			Assert.Equal(sent, MyAiLists(rival));
			game.Do("resume");
			rival.Wait<MSG_UpdateHomeState>(game, MESSAGETYPE._MSG_UpdateHomeState, m => m.UserSession == GD.m_MyMob && m.NetState == 20000);
			game.Run(0.5f);
			Assert.Equal(rival.Session, GD.m_ReportMob);
		}
	}

	[Fact]
	public void TheAIHostFillsTheRoomWithBotsAndDrivesThem()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival, rivalPing: 400))
		{
			uint pick = GD.m_RoomUID % 100;
			int bots = (pick < 20 ? 6 : pick < 60 ? 8 : 10) - 2;
			Func<List<MSG_UpdateUserInfo>> joined = () => rival.All<MSG_UpdateUserInfo>(MESSAGETYPE._MSG_UpdateUserInfo).Where(m => m.InfoType == 1 && m.head.ID >= FN.MAX_USER).ToList();
			game.Until(() => joined().Count == bots);
			MSG_UpdateUserInfo last = joined().Last();
			Assert.Equal(10 + 5 * bots, last.TotalAdmission);
			game.Until(() => Label("m_AdmissionGold").text == last.TotalAdmission.ToString());
			List<Player> driven = joined().Select(m => GameManager.Inst().FindMob(m.head.ID)).ToList();
			Assert.All(driven, bot => Assert.NotNull(bot.GetComponent<AIUserProc>()));
			List<string> names = driven.Select(bot => bot.m_strName).ToList();
			Assert.All(names, name => Assert.Contains(name, game.Show()));

			// Their states go out to the room, and they move.
			Vector3[] at = driven.Select(bot => bot.GetTransFormLocalPos()).ToArray();
			game.Until(() => MyAiStates(rival).Any(a => a.Session >= FN.MAX_USER));
			game.Until(() => driven.Where((bot, n) => Vector3.Distance(at[n], bot.GetTransFormLocalPos()) > 2f).Any());

			// Between the half-second lists, the bots' own list goes out at most every quarter second.
			Func<int> userLists = () => rival.All<MSG_AIStateUserList>(MESSAGETYPE._MSG_AIStateUserList).Count(m => m.head.ID == GD.m_MyMob);
			// A bot handed over on its way with no tower to go to tells so at each list that holds it.
			driven[0].GetComponent<AIUserProc>().UpdateAIData((ushort)AI_MODE.eTowerMoveing, 0, 0, 0, 0, 0, 0);
			int sent = userLists();
			game.Run(2f);
			Assert.InRange(userLists() - sent, 0, 12);

			// A bot that the player hits while it attacks a tower steps aside, one step away.
			Player bot = driven[1];
			AIUserProc ai = bot.GetComponent<AIUserProc>();
			ai.UpdateAIData((int)AI_MODE.eAttack, 0f, GD.m_TowerPlayer[1].m_Mob);
			ai.SetDamage(Me, 1, Vector3.zero);

			STRUCT_AISTATE state = new STRUCT_AISTATE();
			Assert.True(ai.GetAIState(ref state));
			Assert.Equal((short)AI_MODE.eGetOutMyTarget, state.Event);
			Vector3 from = bot.GetTransFormBodyPos();
			Assert.InRange(Vector2.Distance(new Vector2(from.x, from.z), new Vector2(state.Pos.x, state.Pos.z)), bot.m_MoveSpeed - 0.1f, bot.m_MoveSpeed + 0.1f);
		}
	}

	[Fact]
	public void AnotherClientsAIStatesMoveItsBotsOnThisScreen()
	{
		using (BattlePeer rival = new BattlePeer("Rival"))
		using (GameRun game = InBattle(rival))
		{
			Assert.Equal(rival.Session, GD.m_ReportMob);
			MSG_CreateBot create = new MSG_CreateBot();
			create.RoomIdx = rival.Room.RoomIdx;
			create.BotCount = 1;
			create.Admission = 5;
			rival.Send(MESSAGETYPE._MSG_CreateBot, create);
			ushort session = rival.Wait<MSG_UpdateUserInfo>(game, MESSAGETYPE._MSG_UpdateUserInfo, m => m.head.ID >= FN.MAX_USER).head.ID;
			game.Until(() => GameManager.Inst().FindMob(session) != null);
			Player bot = GameManager.Inst().FindMob(session);
			Vector3 start = bot.GetTransFormLocalPos();
			game.Run(2f);
			Assert.True(Vector3.Distance(start, bot.GetTransFormLocalPos()) < 1f);

			MSG_AIStateUserList states = new MSG_AIStateUserList();
			FN.NewStruct(ref states);
			states.AiList[0].Session = session;
			states.AiList[0].Event = (short)AI_MODE.eTeleport;
			states.AiList[0].Pos = Ahead(3f);
			states.AiList[0].HP = (short)bot.m_HP;
			rival.Send(MESSAGETYPE._MSG_AIStateUserList, states);
			game.Until(() => Vector3.Distance(states.AiList[0].Pos, bot.GetTransFormLocalPos()) < 0.7f);
		}
	}
}

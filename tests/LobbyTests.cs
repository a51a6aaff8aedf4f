/*
 * Builds every lobby state the same way: a guest joins on a fresh start, the tutorial marks go
 * into PlayerPrefs, setup changes the one server account, and a restart logs in and enters the
 * lobby. The tests then call lobby, shop and popup methods by name through game.Do. They read the
 * screen dump from game.Show, the client's copy in GD, and the server's record through Player().
 * The repeated 1000 coins and 100 diamonds are the new account's starting amounts, as the balance
 * checks after each grant show. Answered and Shown are the shared waits and probes.
 */
using System;
using System.Linq;
using Servers;
using UnityEngine;
using WebServer;
using Xunit;

// The lobby's jobs: entering, daily rewards, boxes and the shop, from the
// program's start, against the stand-in web server.
public class LobbyTests
{
	// A new guest account in the lobby. The first start joins and goes to the tutorial, whose end
	// marks tutorial_1 (or the first `tutorials`) done; `setup` then changes the account on the
	// server as earlier play would have, and the next start logs in and enters the lobby.
	internal static GameRun InLobby(Action<Account> setup = null, int tutorials = 1)
	{
		GameRun game = new GameRun();
		game.Until(() => GameRun.Find<LoginManager>() != null && GameRun.Find<LoginManager>().m_NewAccount.active);
		// OnJoin creates the guest account, and a new account is sent to the tutorial scene before
		// the lobby.
		game.Do("call LoginManager OnJoin");
		game.Until(() => game.SceneIs("TutorialScene"));
		for (int i = 1; i <= tutorials; i++)
			PlayerPrefs.SetInt("tutorial_" + i, 1);
		if (setup != null)
			setup(Player());
		// Save writes the marks and any prefs that setup set to the data folder's file, so that
		// the restart that follows can find them there.
		PlayerPrefs.Save();
		game.Start();
		game.Until(() => game.SceneIs("LobbyScene"));
		// One more second of frames lets the lobby's start-up requests be answered before a test
		// looks at the screen.
		game.Run(1f);
		return game;
	}

	static Account Player()
	{
		return StandInServers.State.Accounts.All.Values.Single();
	}

	// Today's attendance is done, so the lobby asks for nothing at the start.
	static void Attended(Account a)
	{
		// A continuity of 1, stamped now, counts today's attendance as taken. The attendance test
		// leaves this out and gets the popup.
		a.Data.AttendanceContinuityData = 1;
		a.Data.AttendanceContinuityTime = StandInServers.Now();
	}

	// The battle's tests start so: every tutorial done, today's attendance taken, then `setup`.
	internal static GameRun InLobbyForBattle(Action<Account> setup = null)
	{
		return InLobby(a => { Attended(a); if (setup != null) setup(a); }, 10);
	}

	static bool Shown(string name)
	{
		// GameObject.Find matches by name, and the activity check is still needed because a found
		// object may be hidden.
		GameObject go = GameObject.Find(name);
		return go != null && go.active;
	}

	static void Answered(GameRun game)
	{
		// The first 0.2 s gives the request from the last call frames to start, so the wait on
		// uiLoading does not end before loading has even begun. The last 0.2 s lets the answer
		// reach the screen.
		game.Run(0.2f);
		game.Until(() => !Shown("uiLoading"));
		game.Run(0.2f);
	}

	[Fact]
	public void EnteringShowsTheGradeAndBoxesAStaleSessionTheClosedPopupAndMaintenanceTheNotice()
	{
		using (GameRun game = InLobby(Attended))
		{
			string screen = game.Show();
			// With no purchases or missions yet, the free coin label shows 100 and the mission
			// label 0/20.
			Assert.Contains("m_FreeCoinTimeLabel \"100\"", screen);
			Assert.Contains("m_MisssionLabel \"0/20\"", screen);
			Assert.Equal("grade_01", GameRun.Find<SceneLobby>().rankName.key);
			// Counts dump lines that are exactly m_Empty: four of the account's box slots hold
			// nothing.
			Assert.Equal(4, screen.Split('\n').Count(l => l.Trim() == "m_Empty"));
			Assert.False(Shown("m_SceneLoad"));

			// The account logs in on another device: the next request answers error 7.
			StandInServers.State.Accounts.NewSession(Player());
			game.Do("call LobbyManager OnOpenFreeBox");
			Answered(game);
			// The answer with error 7 opens the closed-user popup instead of granting the free
			// box.
			Assert.True(Shown("m_PopupCloseUser"));
			Assert.False(Shown("m_RewardScene"));

			// The servers come back in maintenance: the web port is closed, the notice is read from the files.
			StandInServers.Start(GameRun.DataFolder, game.HttpPort, game.FilePort, game.MatchPort, game.BattlePort, maintenance: true);
			// Any request serves here; with the web port closed, the lobby falls back to the
			// notice read from the files.
			game.Do("call SceneLobby OnProfile");
			game.Until(() => Shown("m_NoticeUI"));
			Assert.Contains("NoticeMsg \"The server is under maintenance. Please try again later.\"", game.Show());
		}
	}

	[Fact]
	public void TabsSwitchPagesAndCloseAHint()
	{
		using (GameRun game = InLobby(Attended))
		{
			// With no mission points, the crown box only shows its hint. Switching to the
			// equipment page must hide it again.
			game.Do("call LobbyManager OnOpenCrownBox");
			Assert.True(Shown("m_CrownOpennTutorial"));

			game.Do("call LobbyManager GoEquipment");
			Assert.True(Shown("m_RobyPage_1"));
			Assert.False(Shown("m_RobyPage_0"));
			Assert.False(Shown("m_CrownOpennTutorial"));

			game.Do("call LobbyManager GoLoby");
			Assert.True(Shown("SceneLobby"));
			Assert.False(Shown("m_RobyPage_1"));
		}
	}

	[Fact]
	public void AnInterruptedBattleIsOfferedUntilItsWaitEnds()
	{
		// DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds. "wt" set to
		// now + 60 is a wait that ends in a minute, and now − 1 is one that has just ended.
		long now = DateTime.Now.Ticks / 10000000L;
		using (GameRun game = InLobby(a => { Attended(a); PlayerPrefs.SetString("bs", "127.0.0.1"); PlayerPrefs.SetString("wt", (now + 60).ToString()); }))
		{
			Assert.True(Shown("m_ReJoin"));
			game.Do("call LobbyManager CloseReConnect");
			Assert.False(Shown("m_ReJoin"));
			// Closing the rejoin offer clears the stored battle server "bs", so it is not offered
			// again.
			Assert.Equal(string.Empty, PlayerPrefs.GetString("bs"));
		}
		using (GameRun game = InLobby(a => { Attended(a); PlayerPrefs.SetString("bs", "127.0.0.1"); PlayerPrefs.SetString("wt", (now - 1).ToString()); }))
		{
			// A wait already over is not offered, and "bs" is cleared all the same.
			Assert.False(Shown("m_ReJoin"));
			Assert.Equal(string.Empty, PlayerPrefs.GetString("bs"));
		}
	}

	[Fact]
	public void DraggingTheCharacterTurnsIt()
	{
		using (GameRun game = InLobby(Attended))
		{
			Transform model = GameRun.Find<LobbyModelView>().transform;
			// Do returns an empty string when the call went through. A drag of 40 along x leaves a
			// y angle of 340, that is −40 read back in the 0–360 range, compared to three
			// decimals.
			Assert.Equal(string.Empty, game.Do("call LobbyModelView OnDrag 40,0"));
			Assert.Equal(340f, model.localEulerAngles.y, 3);
		}
	}

	[Fact]
	public void AServerNoticeScrollsByAndAnEndedOneDoesNot()
	{
		using (GameRun game = InLobby(a =>
		{
			Attended(a);
			DateTime now = StandInServers.Now();
			// Notice 0 runs from half an hour ago to an hour ahead; notice 1 ended two hours ago,
			// so only the first may scroll.
			StandInServers.State.Notices[0] = new stNoticeMessage { Message = "Maintenance at noon", StartTime = now.AddMinutes(-30), EndTime = now.AddHours(1), Delay = 600 };
			StandInServers.State.Notices[1] = new stNoticeMessage { Message = "Old news", StartTime = now.AddHours(-3), EndTime = now.AddHours(-2), Delay = 600 };
		}))
		{
			game.Until(() => Shown("m_SystemNoticeObj"));
			Assert.Contains("m_Label \"Maintenance at noon\"", game.Show());
			// The running notice hides itself after its pass, and a further 3 s shows the ended
			// one does not take its place.
			game.Until(() => !Shown("m_SystemNoticeObj"));
			game.Run(3f);
			Assert.False(Shown("m_SystemNoticeObj"));
		}
	}

	[Fact]
	public void ARunningEventShowsItsBadgesAndAFinishedOneNone()
	{
		using (GameRun game = InLobby(a =>
		{
			Attended(a);
			DateTime start = StandInServers.Now().AddHours(-1), end = StandInServers.Now().AddHours(1), old = start.AddDays(-2);
			// Event 0 runs from an hour ago to an hour ahead, with box time 25 and coin reward 10.
			// Event 1 lies two days back with only a trophy reward, so the coin badge shows and
			// the trophy badge does not.
			StandInServers.State.Events[0] = new stEvent { stYear = start.Year, stMonth = start.Month, stDay = start.Day, stHour = start.Hour,
				edYear = end.Year, edMonth = end.Month, edDay = end.Day, edHour = end.Hour, edMinute = end.Minute, nBoxtime = 25, CoinReward = 10 };
			StandInServers.State.Events[1] = new stEvent { stYear = old.Year, stMonth = old.Month, stDay = old.Day,
				edYear = old.Year, edMonth = old.Month, edDay = old.Day, edHour = 1, TrophyReward = 50 };
		}))
		{
			game.Until(() => Shown("m_EventBoxOpenButton"));
			Assert.True(Shown("m_EventRewardButton"));
			Assert.True(Shown("m_EventCoin_0"));
			Assert.False(Shown("m_EventTrophy_0"));
			game.Do("call LobbyManager ShowBoxopenEventPopup");
			// The box-open popup's label carries event 0's box time, 25, as a percent.
			Assert.Contains("m_EventBoxOpenObjectLabel \"상자 시간 감소 25%\"", game.Show());
		}
	}

	[Fact]
	public void TheReviewPromptAfterABattleAndNotAgainForAWeek()
	{
		// Level 2 and a count of 2 on achievement 6 are the account state under which this test
		// expects the prompt.
		using (GameRun game = InLobby(a => { Attended(a); a.Data.nLevel = 2; a.Achievement.AchievementList[6].Count = 2; }))
		{
			// A finished battle leaves the lobby character's result animation; the lobby reloads.
			GD.LobbyUnitAnimation = "roVictory";
			// LoadLevel reloads only the lobby scene, without a new login, as the return from a
			// battle would.
			Application.LoadLevel("LobbyScene");
			game.Run(1f);
			Assert.True(Shown("m_PopupReview"));
			game.Do("call LobbyManager CloseReviw");
			Assert.False(Shown("m_PopupReview"));

			Application.LoadLevel("LobbyScene");
			game.Run(1f);
			Assert.False(Shown("m_PopupReview"));
			// The next check time is stored as a ticks string, and it must lie more than six days
			// after now.
			Assert.True(new DateTime(long.Parse(PlayerPrefs.GetString("review_check_Time"))) > StandInServers.Now().AddDays(6));
		}
	}

	[Fact]
	public void AGradeUpShowsItsPopupOnce()
	{
		using (GameRun game = InLobby(Attended))
		{
			Assert.False(Shown("m_PopupGradeUP"));
			// A pending rank of 2 makes the reloaded lobby show that grade's name, Rookie II,
			// once; closing it must not bring it back.
			GD.m_LevelUPRank = 2;
			Application.LoadLevel("LobbyScene");
			game.Run(1f);
			Assert.Contains("m_PopupGradeUPLabel \"You reached Rookie II!\"", game.Show());
			game.Do("call LobbyManager PopupGradeUPClose");
			Assert.False(Shown("m_PopupGradeUP"));
		}
	}

	[Fact]
	public void AttendanceStampsTheDayOnceADay()
	{
		using (GameRun game = InLobby())
		{
			// Without the Attended setup, the lobby asks for attendance. Day 0 gets its stamp, 100
			// coins are credited on the server, and today is recorded.
			game.Until(() => Shown("m_PopupAttendance"));
			Assert.True(Shown("m_AttendanceItem_0/StampOK"));
			Assert.False(Shown("m_AttendanceItem_1/StampOK"));
			Assert.Equal(1000 + 100, Player().Data.nCoin);
			Assert.Equal(StandInServers.Now().Date, Player().Data.AttendanceContinuityTime.Date);

			// The same day again: nothing is asked for, nothing granted.
			game.Start();
			// A restart on the same day leaves the continuity at 1 and the coins at 1100, so no
			// second grant was made.
			game.Until(() => game.SceneIs("LobbyScene"));
			game.Run(2f);
			Assert.False(Shown("m_PopupAttendance"));
			Assert.Equal(1, Player().Data.AttendanceContinuityData);
			Assert.Equal(1000 + 100, Player().Data.nCoin);
		}
	}

	[Fact]
	public void ThePremiumBoostBoxOnceADay()
	{
		// A boost that still has ten days to run is what makes the daily premium box appear.
		using (GameRun game = InLobby(a => { Attended(a); a.Data.PrimiumBoostExpireTime = StandInServers.Now().AddDays(10); }))
		{
			game.Until(() => Shown("m_PopupPrimiumBox"));
			// The server picks a box when it offers one, so a nonzero selection shows the offer
			// came from it.
			int box = Player().Data.PrimiumBoostSelectBox;
			Assert.NotEqual(0, box);
			game.Do("call LobbyManager Web_PrimiumBoostBoxOpen");
			game.Until(() => Shown("m_RewardScene"));
			// Opening the box clears the selection and grants coins.
			Assert.Equal(0, Player().Data.PrimiumBoostSelectBox);
			Assert.True(Player().Data.nCoin > 1000);

			// Asked again the same day, the server refuses; the next start asks for nothing.
			game.Do("call LobbyManager Web_PrimiumBoostGetBox");
			Answered(game);
			Assert.False(Shown("m_PopupPrimiumBox"));
			Assert.Equal(0, Player().Data.PrimiumBoostSelectBox);
		}
	}

	[Fact]
	public void TheServersNoticeAndMailComeAndTheMailIsTakenOnceAndAnExpiredOneNever()
	{
		using (GameRun game = InLobby(a =>
		{
			Attended(a);
			// From the checks below, the mail argument gives a gift of 500 gold and no diamonds,
			// and the notice text scrolls as a system notice.
			StandInServers.Operators(new[] { "--notice", "Double gold all weekend", "--mail", "1,0,500" });
			// This mail expired a minute ago. Diamonds staying at 100 after taking the mail shows
			// that it is never granted.
			a.Mail.Add(new CMailItem { idx = 8, goodstype = 2, goodscount = 50, message = "1001", ItemexpireTime = StandInServers.Now().AddMinutes(-1) });
		}))
		{
			game.Until(() => Shown("m_SystemNoticeObj"));
			string screen = game.Show();
			Assert.Contains("m_Label \"Double gold all weekend\"", screen);
			Assert.Contains("m_PopupMailTitle \"A gift for you\"", screen);
			Assert.Contains("m_PopupMailGoldLabel \"500\"", screen);
			Assert.False(Shown("m_PopupMailDiamond"));
			game.Do("call LobbyManager GetWebItem");
			Answered(game);
			Assert.False(Shown("m_PopupMail"));
			// Only the operator's mail was taken: 500 gold and no change to diamonds.
			Assert.Equal(1000 + 500, Player().Data.nCoin);
			Assert.Equal(100, Player().Data.nDiamond);

			// After a restart the taken mail is not offered again.
			game.Start();
			game.Until(() => game.SceneIs("LobbyScene"));
			game.Run(2f);
			Assert.False(Shown("m_PopupMail"));
		}
	}

	[Fact]
	public void TheLaunchEventIsOverSoItsPopupClosesAndClaimsAreRefused()
	{
		using (GameRun game = InLobby(a => { a.Data.nBestLevel = 4; }))
		{
			// The attendance popup comes first; closing it opens the launch event, and the check
			// time is stored as soon as it shows.
			game.Until(() => Shown("m_PopupAttendance"));
			game.Run(1.5f);
			game.Do("call PopupAttendance PopupClose");
			Assert.True(Shown("m_LaunchingEvent"));
			Assert.NotEqual(string.Empty, PlayerPrefs.GetString("LaunchingEventCheck_tiem"));

			// Goal 5 (grade 4 reached) is met, but the event ended on 2018-06-01.
			game.Do("call PopUpLaunchingEvent GetSlotItem5");
			// The refused claim closes the popup and hides its button, and the reward field on the
			// server stays 0.
			Answered(game);
			Assert.False(Shown("m_LaunchingEvent"));
			Assert.False(Shown("m_LaunchingEventBtn"));
			Assert.Equal(0, Player().Data.LaunchingEvent_180400_Reward);
		}
	}

	[Fact]
	public void AWatchedAdGivesTheGradesFreeCoinsThenNotBeforeTheCooldown()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call SceneLobby OnFreeCoin");
			// The popup offers the grade's free coin amount, 100.
			Assert.Contains("m_CoinLabel \"100\"", game.Show());
			game.Do("call PopupFreeCoin OnShowAd");
			game.Until(() => Shown("m_PopupFreeReward"));
			Assert.Equal(1000 + 100, Player().Data.nCoin);

			game.Do("call PopupFreeCoinReward OnClosePopup");
			// Once the reward is taken, the popup does not open again before the cooldown. Calling
			// OnShowAd anyway is refused by the server, and the coins stay at 1100.
			game.Do("call SceneLobby OnFreeCoin");
			Assert.False(Shown("popupFreeCoin"));
			game.Do("call PopupFreeCoin OnShowAd");
			Answered(game);
			Assert.False(Shown("m_PopupFreeReward"));
			Assert.Equal(1000 + 100, Player().Data.nCoin);
		}
	}

	[Fact]
	public void TheFreeBoxOpensThenWaitsFourHours()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call LobbyManager OnOpenFreeBox");
			game.Until(() => Shown("m_RewardScene"));
			// The free box grants coins and items, and stamps FreeBoxTime with the server's
			// current time.
			Assert.True(Player().Data.nCoin > 1000);
			Assert.True(Player().Data.InventoryItem.Values.Sum(i => i.nCount) >= 2);
			Assert.True(StandInServers.Now() - Player().Data.FreeBoxTime < TimeSpan.FromMinutes(1));

			int coin = Player().Data.nCoin;
			Application.LoadLevel("LobbyScene");
			game.Run(1f);
			// Four hours less the second or so since opening, with the minutes rounded down:
			// 3:59:59 shows as "3h 59m".
			Assert.Contains("m_RewardTodayTimeRemain \"3h 59m\"", game.Show());
			game.Do("call LobbyManager OnOpenFreeBox");
			Answered(game);
			// A second open within the wait only brings up the hint and grants nothing.
			Assert.True(Shown("m_FreeOpenTutorial"));
			Assert.Equal(coin, Player().Data.nCoin);
		}
	}

	[Fact]
	public void TheCrownBoxNeedsTwentyMissionPoints()
	{
		using (GameRun game = InLobby(a => { Attended(a); a.Data.MissionPoint = 20; }))
		{
			Assert.Contains("m_MisssionLabel \"20/20\"", game.Show());
			game.Do("call LobbyManager OnOpenCrownBox");
			Answered(game);
			// Opening the crown box uses up all 20 points, so the label falls back to 0/20 and a
			// second try only shows the hint.
			Assert.Equal(0, Player().Data.MissionPoint);
			Assert.True(Player().Data.nCoin > 1000);
			Assert.True(Shown("m_RewardScene"));
			Assert.Equal("0/20", SceneLobby.Inst().m_MisssionLabel.text);

			game.Do("call LobbyManager OnOpenCrownBox");
			Assert.True(Shown("m_CrownOpennTutorial"));
		}
	}

	// A war box won in a battle, in slot 0.
	static Action<Account> WarBox(int box, int diamonds, TimeSpan startedAgo)
	{
		return a =>
		{
			Attended(a);
			a.Data.RewardBox[0] = box;
			a.Data.RewardBoxLevel[0] = 1;
			a.Data.nDiamond = diamonds;
			// A zero startedAgo leaves RewardOpenBoxTime at its default, meaning unlocking has not
			// started. A later time sets the start that far back.
			if (startedAgo > TimeSpan.Zero)
				a.Data.RewardOpenBoxTime[0] = StandInServers.Now() - startedAgo;
		};
	}

	[Fact]
	public void AWarBoxSlotShowsItsBoxTimeAndPrice()
	{
		using (GameRun game = InLobby(WarBox(4, 10, TimeSpan.Zero)))
		{
			game.Do("call UIRewardBox OnClickBox");
			string screen = game.Show();
			Assert.True(Shown("m_BoxPopup"));
			// Box 4 at level 1: 4 hours, 25 diamonds to open now, 80 to 120 gold and 10 cards. The
			// price is red because the account holds only 10 diamonds.
			Assert.Contains("m_BoxPoOpen_time \"4h 0m\"", screen);
			Assert.Contains("m_BoxPoOpen_price \"25\"", screen);
			Assert.Contains("m_BoxPoGold \"80~120\"", screen);
			Assert.Contains("m_BoxPoCardtotal \"10\"", screen);
			Assert.Equal(Color.red, GameRun.Find<SceneLobby>().m_BoxPoOpen_price.color);
			game.Do("call SceneLobby PopupboxClose");
			Assert.False(Shown("m_BoxPopup"));
		}
	}

	[Fact]
	public void AWarBoxUnlocksOneAtATimeAndIsCollectedWhenReady()
	{
		using (GameRun game = InLobby(WarBox(3, 100, TimeSpan.Zero)))
		{
			game.Do("call UIRewardBox OnClickBox");
			game.Do("call SceneLobby PopupBoxOpenStart");
			Answered(game);
			// Starting the unlock stamps the slot's open time on the server. Box 3 takes two
			// hours, so the label reads just under two hours or exactly two.
			Assert.NotEqual(0, Player().Data.RewardOpenBoxTime[0].Ticks);
			Assert.Matches("m_TimeLabel \"(1h 59m|2h 0m)\"", game.Show());

			// Not ready yet: collecting it is refused.
			game.Do("call UIRewardBox OnClickBox");
			// Not ready yet: the box stays in its slot and no reward scene opens.
			game.Do("call SceneLobby PopupBoxOpenStart");
			Answered(game);
			Assert.Equal(3, Player().Data.RewardBox[0]);
			Assert.False(Shown("m_RewardScene"));
		}
		using (GameRun game = InLobby(WarBox(3, 100, TimeSpan.FromHours(3))))
		{
			// A start three hours back is past box 3's two hours, so the slot shows ready and one
			// click collects it. At least 40 gold is the lowest amount the test accepts.
			Assert.True(Shown("m_RewardBox_0/m_Box/m_Ready"));
			game.Do("call UIRewardBox OnClickBox");
			game.Until(() => Shown("m_RewardScene"));
			Assert.Equal(0, Player().Data.RewardBox[0]);
			Assert.True(Player().Data.nCoin >= 1000 + 40);
		}
	}

	[Fact]
	public void AWarBoxOpensNowForDiamondsIfThePlayerHasThem()
	{
		using (GameRun game = InLobby(WarBox(3, 10, TimeSpan.Zero)))
		{
			game.Do("call UIRewardBox OnClickBox");
			game.Do("call SceneLobby PopupBoxOpenDiamond");
			Answered(game);
			// Ten diamonds are not enough. The popup stays open and the box stays in its slot.
			Assert.True(Shown("m_BoxPopup"));
			Assert.Equal(3, Player().Data.RewardBox[0]);
		}
		using (GameRun game = InLobby(WarBox(3, 100, TimeSpan.Zero)))
		{
			game.Do("call UIRewardBox OnClickBox");
			game.Do("call SceneLobby PopupBoxOpenDiamond");
			game.Until(() => Shown("m_RewardScene"));
			// An unstarted box 3 costs 13 diamonds to open at once.
			Assert.Equal(100 - 13, Player().Data.nDiamond);
			Assert.Equal(0, Player().Data.RewardBox[0]);
		}
	}

	[Fact]
	public void AWatchedAdOpensAWarBoxNow()
	{
		using (GameRun game = InLobby(WarBox(3, 100, TimeSpan.Zero)))
		{
			game.Do("call UIRewardBox OnClickBox");
			Assert.True(Shown("m_AdsViewBtn"));
			game.Do("call SceneLobby PopupBoxOpenAds");
			game.Until(() => Shown("m_RewardScene"));
			Assert.False(Shown("m_BoxPopup"));
			Assert.Equal(0, Player().Data.RewardBox[0]);
			// The ad opens the box at once without touching diamonds.
			Assert.Equal(100, Player().Data.nDiamond);
		}
	}

	[Fact]
	public void TheLegacyOpenButtonStartsTheSlotsBoxAndAnEmptySlotNothing()
	{
		using (GameRun game = InLobby(WarBox(3, 100, TimeSpan.Zero)))
		{
			// The number in the method's name is one-based: Box2 is slot 1, which is empty and
			// gets no open time; Box1 starts slot 0 on both the server and the client.
			game.Do("call LobbyManager OnOpenOpenBox2");
			Answered(game);
			Assert.Equal(0, Player().Data.RewardOpenBoxTime[1].Ticks);
			game.Do("call LobbyManager OnOpenOpenBox1");
			Answered(game);
			Assert.NotEqual(0, Player().Data.RewardOpenBoxTime[0].Ticks);
			Assert.NotEqual(0, GD.AccountData.RewardOpenBoxTime[0].Ticks);
		}
	}

	[Fact]
	public void TheRewardSceneRevealsGoldThenEachCardThenCloses()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call LobbyManager OnOpenFreeBox");
			game.Until(() => Shown("m_RewardScene"));
			// The gold granted is what the coins rose above the starting 1000.
			int gold = Player().Data.nCoin - 1000;
			game.Do("call RewardScene GetNextItem");
			game.Run(1f);
			Assert.Contains("m_Gold \"+" + gold + "\"", game.Show());
			// At most ten further steps, stopping once the reward scene closes. The first step
			// after the gold must reveal an equipment or card item.
			for (int i = 0; i < 10 && Shown("m_RewardScene"); i++)
			{
				game.Do("call RewardScene GetNextItem");
				game.Run(1f);
				if (i == 0)
					Assert.True(Shown("ui_equip_box_item(Clone)") || Shown("ui_card_box_item(Clone)"));
			}
			Assert.False(Shown("m_RewardScene"));
			Assert.True(Shown("m_RootScene"));
		}
	}

	[Fact]
	public void TheShopOpensWithTheDaysOffersAndItsTabs()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call LobbyManager GoShop");
			game.Until(() => Shown("m_Shop"));
			Assert.Equal(4, Player().Data.CardShopList.Count);
			// Four offers, split by FN.MAX_ITEMCARD into two pieces of equipment and two cards.
			Assert.Equal(2, Player().Data.CardShopList.Count(i => i.nIndex < FN.MAX_ITEMCARD));
			string screen = game.Show();
			Assert.True(Shown("m_MenuPage_1"));
			Assert.Contains("m_EquipItemPrice_0 \"20\"", screen);
			Assert.Contains("m_carditemPrice_0 \"20\"", screen);

			game.Do("call SceneShop OnBox");
			Assert.True(Shown("m_MenuPage_2"));
			Assert.Contains("m_BoxPrice_2 \"250\"", game.Show());

			// The list is kept for the day: opening the shop again asks for nothing new.
			var offers = Player().Data.CardShopList;
			// Assert.Same checks reference identity, so the server kept the same list object
			// rather than building a new one.
			game.Do("call LobbyManager GoLoby");
			game.Do("call LobbyManager GoShop");
			Answered(game);
			Assert.Same(offers, Player().Data.CardShopList);
			Assert.True(Shown("m_MenuPage_1"));
		}
	}

	[Fact]
	public void ARefreshOfTheOffersCostsDiamonds()
	{
		using (GameRun game = InLobby(a => { Attended(a); a.Data.nDiamond = 20; }))
		{
			game.Do("call LobbyManager GoShop");
			game.Until(() => Shown("m_Shop"));
			game.Do("call SceneShop PopupCardRefresh");
			// 20 diamonds are below the refresh price of 30, so the popup does not open.
			Assert.False(Shown("m_PopupCardRefresh"));

			// Set on both sides so that the client's and the server's balances agree before the
			// next try.
			Player().Data.nDiamond = 100;
			GD.AccountData.nDiamond = 100;
			var before = Player().Data.CardShopList;
			game.Do("call SceneShop PopupCardRefresh");
			Assert.Contains("m_PopupCardRefreshDiamondLabel \"30\"", game.Show());
			game.Do("call SceneShop ShopRefreshDiamond");
			Answered(game);
			// 100 − 30 leaves 70; the refresh count becomes 1, the list is a new object, and the
			// next refresh costs 50.
			Assert.Equal(70, Player().Data.nDiamond);
			Assert.Equal(1, Player().Data.CardShopRefresh);
			Assert.NotSame(before, Player().Data.CardShopList);
			Assert.Contains("m_CardRefreshDiamondLabel \"50\"", game.Show());
		}
	}

	// The equipment offer in the shop's first slot: the rarer of the two goes second.
	static int FirstOffer()
	{
		// The two equipment offers, in list order. The one with the lower Rarity value is
		// returned: with rarities 3 and 1, the second.
		int[] offers = Player().Data.CardShopList.Where(i => i.nIndex < FN.MAX_ITEMCARD).Select(i => i.nIndex).ToArray();
		return DataManager.Inst().GetEquipItemData(offers[0]).Rarity < DataManager.Inst().GetEquipItemData(offers[1]).Rarity ? offers[0] : offers[1];
	}

	[Fact]
	public void BuyingOneCopyOfAnOfferCostsGold()
	{
		using (GameRun game = InLobby(a => { Attended(a); a.Data.nCoin = 10; }))
		{
			game.Do("call LobbyManager GoShop");
			game.Until(() => Shown("m_Shop"));
			game.Do("call ShopCardItem BuyItem");
			Assert.True(Shown("m_PopupBuy"));
			game.Do("call SceneShop PopbuyItem");
			Answered(game);
			// With 10 coins against a price of 20 the purchase fails: the coins stay the same and
			// no offer counts a copy.
			Assert.Equal(10, Player().Data.nCoin);
			Assert.All(Player().Data.CardShopList, o => Assert.Equal(0, o.nCount));
		}
	}

	[Fact]
	public void BuyingOneCopyAddsItAndRaisesTheNextPrice()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call LobbyManager GoShop");
			game.Until(() => Shown("m_Shop"));
			int index = FirstOffer();
			int owned = GD.FindInvenItem(index).nCount;
			game.Do("call ShopCardItem BuyItem");
			// The first copy costs 20. After the purchase, the next price shown is 25.
			Assert.Contains("m_PopupOnePrice \"20\"", game.Show());
			game.Do("call SceneShop PopbuyItem");
			Answered(game);
			Assert.Equal(1000 - 20, Player().Data.nCoin);
			Assert.Equal(owned + 1, Player().Data.InventoryItem[index].nCount);
			Assert.Equal(1, Player().Data.CardShopList.Single(o => o.nIndex == index).nCount);
			Assert.Contains("m_PopupOnePrice \"25\"", game.Show());
		}
	}

	[Fact]
	public void BuyingAllCopiesSellsTheOfferOut()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call LobbyManager GoShop");
			game.Until(() => Shown("m_Shop"));
			int index = FirstOffer();
			game.Do("call ShopCardItem BuyItem");
			// Ten copies priced 20, 25 and so on up to 65 sum to 10·20 + 5·(0+1+…+9) = 200 + 225 =
			// 425.
			Assert.Contains("m_PopupAllPrice \"425\"", game.Show());
			game.Do("call SceneShop PopbuyAllItem");
			Answered(game);
			Assert.Equal(1000 - 425, Player().Data.nCoin);
			Assert.Equal(10, Player().Data.CardShopList.Single(o => o.nIndex == index).nCount);
			Assert.Contains("m_EquipItemPrice_0 \"Sold out\"", game.Show());

			// Sold out: the popup no longer opens.
			game.Do("call ShopCardItem BuyItem");
			// A sold-out offer no longer opens the buy popup.
			Assert.False(Shown("m_PopupBuy"));

			// Each copy bought counts for the achievement "Buy 5 items in the shop.".
			game.Do("call LobbyManager GoLoby");
			// All ten copies count toward the achievement, so its progress reads 10 against a goal
			// of 5.
			game.Do("call SceneLobby OnAchievement");
			Answered(game);
			Assert.Contains("value \"10/5\"", game.Show());
		}
	}

	[Fact]
	public void ABoxBoughtWithDiamondsIsRevealed()
	{
		using (GameRun game = InLobby(a => { Attended(a); a.Data.nDiamond = 30; }))
		{
			game.Do("call LobbyManager GoShop");
			game.Until(() => Shown("m_Shop"));
			game.Do("call SceneShop OnBox");
			game.Do("call SceneShop PopbuyBox1");
			// With 30 diamonds the box's popup does not open.
			Assert.False(Shown("m_Shop/m_PopupBox"));

			Player().Data.nDiamond = 100;
			GD.AccountData.nDiamond = 100;
			game.Do("call SceneShop PopbuyBox1");
			Assert.Contains("m_PopupboxGoldCnt \"80~120\"", game.Show());
			game.Do("call SceneShop PopbuyBox");
			game.Until(() => Shown("m_RewardScene"));
			// The box costs 40, so 100 falls to 60, and its 80 to 120 gold gives at least 1080
			// coins.
			Assert.Equal(60, Player().Data.nDiamond);
			Assert.True(Player().Data.nCoin >= 1000 + 80);
		}
	}

	[Fact]
	public void GoldIsBoughtWithDiamondsAtTheTablesPrice()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call LobbyManager OnBuyCoin");
			game.Until(() => Shown("m_MenuPage_4"));
			game.Do("call SceneShop PopbuyGold6");
			// With the 100 diamonds held, the sixth pack's popup does not open.
			Assert.False(Shown("m_PopupCoin"));

			game.Do("call SceneShop PopbuyGold2");
			string screen = game.Show();
			Assert.Contains("m_PopupCoinCount \"5,500\"", screen);
			Assert.Contains("m_PopupPrice \"50\"", screen);
			game.Do("call SceneShop PopupCoinBil");
			Answered(game);
			// The second pack gives 5,500 gold for 50 diamonds, and both the server and the
			// client's copy are updated.
			Assert.Equal(1000 + 5500, Player().Data.nCoin);
			Assert.Equal(100 - 50, Player().Data.nDiamond);
			Assert.Equal(1000 + 5500, GD.AccountData.nCoin);
		}
	}

	[Fact]
	public void DiamondsFromTheStoreAreCreditedOnlyWhenPaid()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call LobbyManager OnBuyCrystal");
			game.Until(() => Shown("m_MenuPage_3"));
			game.Do("call SceneShop PopbuyCrystal3");
			Assert.Contains("m_PopupCrystalCount \"550\"", game.Show());
			// No paid purchase was set up, so 550 diamonds are shown but never credited on either
			// side.
			game.Do("call SceneShop PopbuyCrystalBil");
			Answered(game);
			Assert.Equal(100, Player().Data.nDiamond);
			Assert.Equal(100, GD.AccountData.nDiamond);
		}
	}

	[Fact]
	public void APaidPremiumBoostRunsFifteenDaysAndOffersItsBox()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call LobbyManager GoShopPremium");
			game.Until(() => Shown("m_MenuPage_0"));
			game.Do("call SceneShop PremiumBoost_15day");
			Answered(game);
			// The unpaid first attempt leaves the boost expired.
			Assert.True(Player().Data.PrimiumBoostExpireTime < StandInServers.Now());

			// Marks the next purchase of this product as paid, so the second attempt goes through.
			AndroidInAppPurchaseManager.TestSetNextPurchasePaid("premium_15");
			game.Do("call SceneShop PremiumBoost_15day");
			game.Until(() => Shown("m_PopupPrimiumBox"));
			game.Run(1.1f);
			// Fifteen days from the purchase less the frames since, so the label starts with "14d
			// 23h".
			Assert.InRange((Player().Data.PrimiumBoostExpireTime - StandInServers.Now()).TotalDays, 14.9, 15);
			Assert.Contains("m_PremiumBoostTimeLabel \"14d 23h", game.Show());
		}
	}

	[Fact]
	public void TheLimitedOfferIsShownWithTheShopAndBoughtOnce()
	{
		using (GameRun game = InLobby(Attended))
		{
			Assert.True(Shown("m_LimitBtn"));
			game.Do("call LobbyManager GoShop");
			game.Until(() => Shown("m_PopupLimit"));
			string screen = game.Show();
			Assert.Contains("m_LinitCoinLabel \"5,000\"", screen);
			Assert.Contains("m_LinitJewelLabel \"100\"", screen);
			game.Do("call LobbyManager PopupByLinitGoods");
			Answered(game);
			// The first purchase is unpaid and leaves diamonds unchanged.
			Assert.Equal(100, Player().Data.nDiamond);

			AndroidInAppPurchaseManager.TestSetNextPurchasePaid("limited_101");
			game.Do("call LobbyManager OnLimited");
			game.Do("call LobbyManager PopupByLinitGoods");
			game.Until(() => Shown("m_RewardScene"));
			// The paid purchase adds 100 diamonds and at least 5000 coins, and records the product
			// in LimitGoods. After 1.5 s the lobby button is hidden.
			Assert.Equal(100 + 100, Player().Data.nDiamond);
			Assert.True(Player().Data.nCoin >= 1000 + 5000);
			Assert.True(Player().Data.LimitGoods.ContainsKey("limited_101"));
			game.Run(1.5f);
			Assert.False(Shown("m_LimitBtn"));
		}
	}

	[Fact]
	public void TheShopsTestButtonsChangeOnlyTheScreensFigures()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call LobbyManager OnBuyCoin");
			game.Until(() => Shown("m_MenuPage_4"));
			game.Do("call SceneShop OnAddCoin");
			game.Do("call SceneShop OnAddCrystal");
			// Each test button adds 1000 to the client's GD only; the server still holds the
			// starting 1000 coins and 100 diamonds.
			Assert.Equal(2000, GD.AccountData.nCoin);
			Assert.Equal(1100, GD.AccountData.nDiamond);
			Assert.Equal(1000, Player().Data.nCoin);
			Assert.Equal(100, Player().Data.nDiamond);
		}
	}

	[Fact]
	public void Exit_TheBackKeyClosesAPopupThenAsksToQuitAndQuittingEndsTheApp()
	{
		using (GameRun game = InLobby(Attended))
		{
			game.Do("call SceneLobby OnRanking");
			Answered(game);
			Assert.True(Shown("popupRanking"));
			// The first Escape closes the open ranking popup without asking to quit. Only a second
			// Escape, with no popup left, brings up the exit dialog.
			game.Do("key Escape");
			game.Run(0.6f);
			Assert.False(Shown("popupRanking"));
			Assert.False(Shown("m_GameExit"));
			game.Do("key Escape");
			game.Run(0.1f);
			Assert.True(Shown("m_GameExit"));

			game.Do("call LobbyManager GameClose");
			game.Run(0.1f);
			// GameClose ends with the engine's quit request set.
			Assert.True(Engine.quitRequested);
		}
	}
}

/*
 * Drives the game from a fresh start through GameRun into the admin scene or the lobby's admin
 * panel, against StandInServers, whose shared State the tests seed before a step and read after
 * it. The helpers build on one another: Started waits for the sign-up panel, InAdmin calls GoAdmin
 * from it, and InAdminWithEvents puts one event on the server and loads it into the page. Each
 * test then invokes named methods through game.Do. It checks the widgets' texts or the server's
 * records. Settle is used where a test must show that nothing changed, since a wait for a change
 * would never end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using Servers;
using UnityEngine;
using WebServer;
using Xunit;

// The admin tools: the AdminScene entered from the login
// scene, and the admin panel in the lobby.
public class AdminTests
{
	// A new device at the end of the start: the data is up to date and the sign-up panel shows.
	static GameRun Started()
	{
		GameRun game = new GameRun();
		// Find may return null until the login scene exists, so the null check comes first; the
		// active sign-up panel marks that start-up has finished.
		game.Until(() => GameRun.Find<LoginManager>() != null && GameRun.Find<LoginManager>().m_NewAccount.active);
		return game;
	}

	static GameRun InAdmin()
	{
		GameRun game = Started();
		// game.Do with "call" invokes the named method on the named component. The scene switch
		// that follows is asynchronous, so the wait is needed before any admin widget can be
		// found.
		game.Do("call LoginManager GoAdmin");
		game.Until(() => game.SceneIs("AdminScene"));
		return game;
	}

	static GameRun InAdminWithEvents()
	{
		GameRun game = InAdmin();
		// Only slot 3 is filled and the others keep their zero defaults. The tests read both: slot
		// 3 for a full summary and slot 9 for an empty one. Minutes are left unset, so they come
		// out as 0 in the labels.
		StandInServers.State.Events[3] = new stEvent { stYear = 2026, stMonth = 12, stDay = 24, stHour = 18, edYear = 2026, edMonth = 12, edDay = 25, edHour = 6, nBoxtime = 30, CoinReward = 20, TrophyReward = 10 };
		game.Do("call UIAdminEvent GetEvent");
		// The slot's label is empty until GetEvent's answer has been applied, so a non-empty text
		// marks the load as done.
		game.Until(() => GameRun.Find<UIAdminEvent>().m_EventLabel[3].text != "");
		return game;
	}

	// A new account in the lobby; seed changes its server data before it logs in there.
	static GameRun InLobby(Action<CAccountData> seed)
	{
		// LobbyTests.InLobby hands over the whole server Account; the lambda passes on only its
		// Data, so seed works on CAccountData alone.
		GameRun game = LobbyTests.InLobby(a => seed(a.Data));
		game.Run(1f);
		game.Do("call LobbyManager OnAdmin");
		return game;
	}

	// Frames for a second of real time, so that an answer to anything sent has come.
	static void Settle(GameRun game)
	{
		for (Stopwatch clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 1000; )
			game.Run(0.1f);
	}

	static Account Account()
	{
		// Single throws unless exactly one account exists. The row-widget test creates a second
		// account and so never calls this.
		return StandInServers.State.Accounts.All.Values.Single();
	}

	// One card and one extra piece of equipment, so that the panel's resets have something to take.
	static void CardAndAxe(CAccountData d)
	{
		// The panel-action checks show what each reset takes. Admin_SetDefaultCard must leave no
		// key at or above FN.MAX_ITEMCARD, must zero InventoryCard_1, and must keep 10102.
		// Admin_SetDefaultItem must leave exactly six keys below it, so 20031 counts as a card and
		// 10102 as spare equipment.
		d.InventoryItem[20031] = new stItem(20031, 1, 1);
		d.InventoryCard_1.Add(20031);
		d.InventoryItem[10102] = new stItem(10102, 1, 0);
	}

	[Fact]
	public void LoadShowsTheServersTenEvents()
	{
		using (GameRun game = InAdminWithEvents())
		{
			UIAdminEvent page = GameRun.Find<UIAdminEvent>();
			// The loaded summary is built from box time, coin reward and trophy reward (30 gives
			// B_30, 20 gives R_20, 10 gives T_10), then the start as month-day hour:minute, a
			// tilde, and the end in the same form. The year is not shown, and the unset minutes
			// give ":0".
			Assert.Equal("B_30 R_20 T_10/12-24 18:0~12-25 6:0", page.m_EventLabel[3].text);
			// Slot 9 was never seeded, so every field of its summary is zero; that this index
			// exists shows the page holds ten slots.
			Assert.Equal("B_0 R_0 T_0/0-0 0:0~0-0 0:0", page.m_EventLabel[9].text);
		}
	}

	[Fact]
	public void SelectingASlotFillsTheForm()
	{
		using (GameRun game = InAdminWithEvents())
		{
			// The method's number is one-based: SelectEvemt4 picks index 3, which is why sprite 3
			// turns white and sprite 0 gray.
			game.Do("call UIAdminEvent SelectEvemt4");
			UIAdminEvent page = GameRun.Find<UIAdminEvent>();
			// The form shows the start's year, month, day and hour but only the end's hour, then
			// box time, coin reward and trophy reward, each read from its input's label.
			Assert.Equal(new[] { "2026", "12", "24", "18", "6", "30", "20", "10" },
				new[] { page.m_InputStYear, page.m_InputStMonth, page.m_InputStDay, page.m_InputStHour, page.m_InputEdHour, page.m_InputBoxTime, page.m_InputReward, page.m_InputTrophyReward }.Select(i => i.label.text));
			Assert.Equal(Color.white, page.m_SelctPageSprite[3].color);
			Assert.Equal(Color.gray, page.m_SelctPageSprite[0].color);
		}
	}

	[Fact]
	public void EditingASlotRewritesItsSummaryAndSendsNothing()
	{
		using (GameRun game = InAdminWithEvents())
		{
			game.Do("call UIAdminEvent SelectEvemt2");
			game.Do("input UIAdminEvent m_InputBoxTime 50");
			game.Do("input UIAdminEvent m_InputStDay 31");
			game.Do("call UIAdminEvent UpdateEvent");
			Settle(game);
			// After UpdateEvent the summary takes another form: the edited box time 50, the
			// untouched rewards 0, then year-month-day hour:minute of the start. Slot 1 held
			// zeros, so the day 31 typed in gives 0-0-31, and there is no end part.
			Assert.Equal("B_50 R_0 T_0 / 0-0-31 0:0", GameRun.Find<UIAdminEvent>().m_EventLabel[1].text);
			// UpdateEvent edits only the page's copy. After a settled second the server's slot 1
			// still has box time 0, so nothing was sent.
			Assert.Equal(0, StandInServers.State.Events[1].nBoxtime);
		}
	}

	[Fact]
	public void UploadKeepsTheTenEventsOnTheServer()
	{
		using (GameRun game = InAdminWithEvents())
		{
			game.Do("call UIAdminEvent SelectEvemt2");
			game.Do("input UIAdminEvent m_InputBoxTime 50");
			game.Do("call UIAdminEvent UpdateEvent");
			game.Do("call UIAdminEvent WebSendEvent");
			// The OK popup is what marks the server's answer to the upload.
			game.Until(() => GameRun.Find<UIAdminEvent>().m_PopupOK.active);
			// Both the edited slot and an untouched slot are checked. Slot 3 keeps the 30 it was
			// loaded with, so the upload sends all ten loaded slots rather than only the edited
			// one or blanks.
			Assert.Equal(50, StandInServers.State.Events[1].nBoxtime);
			Assert.Equal(30, StandInServers.State.Events[3].nBoxtime);
			game.Do("call UIAdminEvent ClosePopUP");
			Assert.False(GameRun.Find<UIAdminEvent>().m_PopupOK.active);
		}
	}

	[Fact]
	public void UploadBeforeLoadSendsNothing()
	{
		using (GameRun game = InAdmin())
		{
			// The server's slot is changed behind the page. If an upload of the still-empty page
			// were sent, it would reset it to 0; the value staying 30 and no popup appearing show
			// that nothing is sent before a load.
			StandInServers.State.Events[0].nBoxtime = 30;
			game.Do("call UIAdminEvent WebSendEvent");
			Settle(game);
			Assert.False(GameRun.Find<UIAdminEvent>().m_PopupOK.active);
			Assert.Equal(30, StandInServers.State.Events[0].nBoxtime);
		}
	}

	// Two accounts' purchases today and one three days ago.
	static GameRun InBilling()
	{
		GameRun game = InAdmin();
		PurchaseLog log = StandInServers.State.Purchases;
		// From the searches below, the first argument is the account searched by FindUser and the
		// third the code searched by FindCode. Account 8 has two purchases, so a search for 7
		// gives one row.
		log.Record(7, "cash_100", "GPA.0001");
		log.Record(8, "cash_260", "GPA.0002");
		log.Record(8, "premium_15", "GPA.0003");
		// Moving the third purchase three days before the first keeps it out of a search whose
		// start and end are both today.
		log.FindAll(p => p.OrderId == "GPA.0003")[0].Time = log.FindAll(p => p.OrderId == "GPA.0001")[0].Time.AddDays(-3);
		return game;
	}

	static string[] BillingRows()
	{
		Transform root = GameRun.Find<UIAdminBillingData>().m_ItemLogRoot;
		// Only active children of the log root count as rows. The order of the children is kept,
		// so the test compares an ordered list.
		return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).gameObject).Where(g => g.active)
			.Select(g => g.GetComponent<UIAdminBillingDataLog>().m_SKU.text).ToArray();
	}

	[Theory]
	[InlineData("AdminBillFindUser", "m_InputFindUser 7", "cash_100")]
	[InlineData("AdminBillFindCode", "m_InputFindCode GPA.0002", "cash_260")]
	[InlineData("AdminBillFind", "m_InputListStDate {today}|m_InputListEdDate {today}", "cash_100 cash_260")]
	public void BillingLogFindsThePurchases(string search, string inputs, string skus)
	{
		using (GameRun game = InBilling())
		{
			// Today is taken from a recorded purchase, not from the clock, and formatted
			// year-month-day to match what the date inputs take.
			string today = StandInServers.State.Purchases.FindAll(p => p.OrderId == "GPA.0001")[0].Time.ToString("yyyy-MM-dd");
			// One case may fill several inputs, split on '|', each with {today} replaced before it
			// is typed.
			foreach (string input in inputs.Split('|'))
				game.Do("input UIAdminBillingData " + input.Replace("{today}", today));
			game.Do("call UIAdminBillingData " + search);
			// Waits for the first row and then compares the whole list. For the date case both of
			// today's purchases appear and the one three days back does not.
			game.Until(() => BillingRows().Length > 0);
			Assert.Equal(skus.Split(' '), BillingRows());
		}
	}

	[Fact]
	public void NonNumericUserIdSendsNothing()
	{
		using (GameRun game = InBilling())
		{
			game.Do("input UIAdminBillingData m_InputFindUser 7");
			game.Do("call UIAdminBillingData AdminBillFindUser");
			game.Until(() => BillingRows().Length > 0);
			// A valid search has already filled the list with cash_100. After a settled second
			// with the non-numeric id, the list is unchanged, so no new search replaced it and it
			// was not cleared.
			game.Do("input UIAdminBillingData m_InputFindUser U7");
			game.Do("call UIAdminBillingData AdminBillFindUser");
			Settle(game);
			Assert.Equal(new[] { "cash_100" }, BillingRows());
		}
	}

	[Fact]
	public void RowWidgetsShowAUsersCardEquipmentAndAchievement()
	{
		using (GameRun game = InAdmin())
		{
			// A second account made straight on the server, not through the game; from here on the
			// Account helper would throw.
			Account user = StandInServers.State.Accounts.Create("another-device", "", StandInServers.State.Tables);
			CardAndAxe(user.Data);
			user.Achievement.AchievementList[1] = new stAchievemnt { Count = 12, RewardStep = 1 };

			// The widgets are fed directly with server data. 10101 was not added by CardAndAxe, so
			// the indexer shows that Create gives a new account that item.
			GameRun.Find<UIAdminCardItem>().SetItemInfo(user.Data.InventoryItem[20031]);
			GameRun.Find<UIAdminEquipItem>().SetItemInfo(user.Data.InventoryItem[10101]);
			GameRun.Find<UIAdminAchievement>().InitData(1, user.Achievement.AchievementList[1].RewardStep, user.Achievement.AchievementList[1].Count);
			string screen = game.Show();
			// Show returns a text dump of the screen, with a widget's name followed by its quoted
			// text. The expected names come from Localization, so the check follows the language
			// tables.
			Assert.Contains("uiname \"" + Localization.Get("goblin") + "\"", screen);
			Assert.Contains("uiname \"" + Localization.Get("sword_01") + "\"", screen);
			Assert.Equal("1/2", GameRun.Find<UIAdminCardItem>().labelExp.text);
			Assert.Equal("0/2", GameRun.Find<UIAdminEquipItem>().labelExp.text);
			UIAdminAchievement row = GameRun.Find<UIAdminAchievement>();
			// InitData's number, reward step and count come out as the row's three texts in that
			// order.
			Assert.Equal(new[] { "1", "1", "12" }, new[] { row.m_NO.text, row.m_Level.text, row.m_Count.text });
		}
	}

	/// <summary>
	/// Counts the groups that have an entry under key 1 with a nonzero open grade. For groups {5:
	/// {1: grade 2}, 6: {1: grade 0}, 7: {2: grade 3}}, only group 5 counts, so the answer is 1.
	/// The GetAll checks expect that many owned keys on their side of FN.MAX_ITEMCARD.
	/// </summary>
	static int OpenGroups<T>(Dictionary<int, Dictionary<int, T>> table, Func<T, int> openGrade)
	{
		return table.Count(g => g.Value.ContainsKey(1) && openGrade(g.Value[1]) != 0);
	}

	/// <summary>
	/// Each case pairs a lobby call with a check over the account data from before and after it.
	/// "ChangeLevel 5" passes 5 as the call's argument, and grade 5 then fixes the expected trophy
	/// count through its DemotePoint.
	/// </summary>
	public static TheoryData<string, Func<CAccountData, CAccountData, bool>> PanelActions = new TheoryData<string, Func<CAccountData, CAccountData, bool>>
	{
		{ "Admin_GetAllItem", (b, a) => a.InventoryItem.Keys.Count(k => k < FN.MAX_ITEMCARD) == OpenGroups(DataManager.Inst().EquipItemData, r => r.OpenGrade) },
		{ "Admin_SetDefaultItem", (b, a) => a.InventoryItem.Keys.Where(k => k < FN.MAX_ITEMCARD).OrderBy(k => k).SequenceEqual(new[] { 10101, 10401, 10601, 10701, 10801, 10901 }) && a.InventoryEquip.Count == 6 },
		{ "Admin_GetAllCard", (b, a) => a.InventoryItem.Keys.Count(k => k >= FN.MAX_ITEMCARD) == OpenGroups(DataManager.Inst().MonsterCardData, r => r.OpenGrade) },
		{ "Admin_SetDefaultCard", (b, a) => !a.InventoryItem.Keys.Any(k => k >= FN.MAX_ITEMCARD) && a.InventoryCard_1.All(c => c == 0) && a.InventoryItem.ContainsKey(10102) },
		{ "Admin_AddDiamond", (b, a) => a.nDiamond == b.nDiamond + 1000 },
		{ "Admin_AddPrimiumBoost", (b, a) => a.PrimiumBoostExpireTime > StandInServers.Now().AddDays(14) },
		{ "ChangeLevel 5", (b, a) => a.nLevel == 5 && a.Trophy == DataManager.Inst().GetUserGradeData(5).DemotePoint && a.nBotMode == 0 },
	};

	[Theory]
	[MemberData(nameof(PanelActions))]
	public void AdminPanelChangeIsKeptByTheServer(string action, Func<CAccountData, CAccountData, bool> changed)
	{
		using (GameRun game = InLobby(CardAndAxe))
		{
			// A JSON round trip makes a deep copy, so later changes to the server's live record
			// cannot alter the before state.
			CAccountData before = JsonConvert.DeserializeObject<CAccountData>(JsonConvert.SerializeObject(Account().Data));
			// Guards each case: a check that already holds would let the test pass without the
			// action doing anything.
			Assert.False(changed(before, before));
			game.Do("call LobbyManager " + action);
			// Account().Data is the server's record, so the wait ends only once the change has
			// been stored there, not just shown.
			game.Until(() => changed(before, Account().Data));
		}
	}

	[Fact]
	public void LevelOutsideTheGradesIsNotSent()
	{
		using (GameRun game = InLobby(CardAndAxe))
		{
			// Only grades 1 to 5 appear among the passing cases. After a settled second at level
			// 12, both the server and the client's GD still hold level 1, so the value was neither
			// sent nor applied locally.
			game.Do("call LobbyManager ChangeLevel 12");
			Settle(game);
			Assert.Equal(1, Account().Data.nLevel);
			Assert.Equal(1, GD.AccountData.nLevel);
		}
	}

	[Fact]
	public void RestartLogsInAgainWithTheKeptChanges()
	{
		using (GameRun game = InLobby(CardAndAxe))
		{
			int diamonds = GD.AccountData.nDiamond;
			game.Do("call LobbyManager Admin_AddDiamond");
			game.Until(() => Account().Data.nDiamond == diamonds + 1000);
			// The restart goes back through UpdateScene and a new login. The diamonds read
			// afterwards come from the server, so they show the earlier change was kept there.
			game.Do("call LobbyManager LobyRestart");
			game.Until(() => game.SceneIs("UpdateScene"));
			game.Until(() => game.SceneIs("LobbyScene"));
			Assert.Equal(diamonds + 1000, GD.AccountData.nDiamond);
		}
	}
}

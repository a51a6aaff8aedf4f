using System;
using System.IO;
using Servers;
using UnityEngine;
using WebServer;
using Xunit;

// The lobby's jobs: equipment, cards and decks, achievements, profile,
// nickname, ranking, options, the leaderboard, friend battle and server choice, from the program's
// start.
public class LobbyItemTests
{
	// A new guest account that has played the first tutorial, in the lobby: the first start joins
	// and goes to the tutorial, whose end marks tutorial_1 done; the server's account is then set
	// up as the test needs (what earlier play would have left) and the next start logs in.
	static GameRun InLobby(Action<Account> arrange = null)
	{
		GameRun game = new GameRun();
		game.Run(5f);
		game.Do("call LoginManager OnJoin");
		game.Until(() => game.SceneIs("TutorialScene"));
		PlayerPrefs.SetInt("tutorial_1", 1);
		PlayerPrefs.Save();
		// Checked in today already: no attendance reward on entering.
		Me().Data.AttendanceContinuityData = 1;
		Me().Data.AttendanceContinuityTime = StandInServers.Now();
		if (arrange != null)
			arrange(Me());
		game.Start();
		game.Until(() => game.SceneIs("LobbyScene"));
		game.Run(1f);
		return game;
	}

	// The account this device joined with.
	static Account Me()
	{
		foreach (Account a in StandInServers.State.Accounts.All.Values)
			if (a.AccountMID == PlayerPrefs.GetString("uacc"))
				return a;
		return null;
	}

	static Account Other(string name, int trophy, int level)
	{
		Account a = StandInServers.State.Accounts.Create(Guid.NewGuid().ToString("N"), name, StandInServers.State.Tables);
		a.Data.Trophy = trophy;
		a.Data.nLevel = level;
		return a;
	}

	static void Give(Account a, int index, int count)
	{
		a.Data.InventoryItem[index] = new stItem(index, 1, count);
	}

	// Opens a page, lets its screen start, then runs the commands.
	static void Do(GameRun game, params string[] lines)
	{
		foreach (string line in lines)
		{
			game.Do(line);
			game.Run(0.2f);
		}
	}

	// Links Google from the open options popup: the server's account data comes back and the lobby
	// starts again with it.
	static void Linked(GameRun game)
	{
		LobbyManager before = GameRun.Find<LobbyManager>();
		Do(game, "call PopupOption OnGoogleLink");
		game.Until(() => GameRun.Find<LobbyManager>() != null && GameRun.Find<LobbyManager>() != before);
		game.Run(1f);
		Assert.NotNull(Me().GoogleId);
	}

	// The lobby's last request has its answer (the loading mark is down again).
	static void Answered(GameRun game)
	{
		game.Until(() => !GameRun.Find<LobbyManager>().uiLoading.active);
	}

	// Shown: active, and so are all its parents.
	static bool Active(GameObject go)
	{
		return go.active;
	}

	[Fact]
	public void EquipmentListShowsOwnedAndLockedItemsAndTheStatsOfTheWornWeapon()
	{
		using (GameRun game = InLobby())
		{
			Do(game, "call LobbyManager GoEquipment");
			string screen = game.Show();
			Assert.Contains("uiname \"Short Sword\"", screen);
			Assert.Contains("lockLevel \"Unlocks at Rookie II\"", screen);
			SceneEquipment equipment = GameRun.Find<SceneEquipment>();
			Assert.Equal("47", equipment.statValue[(int)Player.PROP.eDamage].text);

			Do(game, "call SceneEquipment OnWeaponChange");
			Assert.Equal("41", equipment.statValue[(int)Player.PROP.eDamage].text);
		}
	}

	[Fact]
	public void AnItemShowsItsDetailsOrAComparisonAndALockedItemItsUnlockGrade()
	{
		using (GameRun game = InLobby(a => Give(a, 10102, 0)))
		{
			Do(game, "call LobbyManager GoEquipment", "call LobbyManager UpgradeEquipment 10101");
			PopupSelectItem details = GameRun.Find<PopupSelectItem>();
			Assert.Equal("Short Sword", details.selectItemName.GetComponent<UILabel>().text);
			Assert.Equal("25", details.statSelectItem[0].labelStat.text);

			Do(game, "call PopupSelectItem OnClosePopup", "call LobbyManager UpgradeEquipment 10102");
			PopupCompareItem compare = GameRun.Find<PopupCompareItem>();
			Assert.Equal("36[00ff00]+11[-]", compare.statCompare[0].labelStat.text);

			Do(game, "call PopupCompareItem OnClosePopup", "call LobbyManager UpgradeEquipment 10402");
			SceneEquipment equipment = GameRun.Find<SceneEquipment>();
			Assert.True(Active(equipment.lockMessage));
			Assert.Equal("Unlocks at Rookie II.", equipment.lockMessageLevel.text);
			Assert.Null(GameRun.Find<PopupCompareItem>());
		}
	}

	[Fact]
	public void AnOwnedItemIsWornAndSavedWhenThePageIsLeftButAnItemNotOwnedIsNot()
	{
		using (GameRun game = InLobby(a => { Give(a, 10102, 0); a.Data.nLevel = 2; }))
		{
			Do(game, "call LobbyManager GoEquipment", "call LobbyManager UpgradeEquipment 10102", "call PopupCompareItem OnEquipItem");
			Assert.Equal("58", GameRun.Find<SceneEquipment>().statValue[(int)Player.PROP.eDamage].text);

			Do(game, "call LobbyManager UpgradeEquipment 10402", "call PopupCompareItem OnEquipItem", "call LobbyManager GoLoby");
			game.Until(() => Me().Data.InventoryEquip.Contains(10102));
			Assert.DoesNotContain(10101, Me().Data.InventoryEquip);
			Assert.Contains(10401, Me().Data.InventoryEquip);
			Assert.DoesNotContain(10402, Me().Data.InventoryEquip);
		}
	}

	[Fact]
	public void EquipmentLevelsUpForCopiesAndGold()
	{
		using (GameRun game = InLobby(a => a.Data.InventoryItem[10101].nCount = 3))
		{
			Do(game, "call LobbyManager GoEquipment", "call LobbyManager UpgradeEquipment 10101");
			Assert.Equal("20", GameRun.Find<PopupSelectItem>().upgradeCostSelect.text);

			Do(game, "call PopupSelectItem OnUpgradeSelectItem");
			game.Until(() => GameRun.Find<UpgradeScene>() != null);
			UpgradeScene upgrade = GameRun.Find<UpgradeScene>();
			Assert.Equal("1", upgrade.labelLevelBefore.text);
			Assert.Equal("2", upgrade.labelLevelAfter.text);
			stItem sword = Me().Data.InventoryItem[10101];
			Assert.Equal(2, sword.nLevel);
			Assert.Equal(1, sword.nCount);
			Assert.Equal(980, Me().Data.nCoin);
			Assert.Equal(980, GD.AccountData.nCoin);
		}
	}

	// An equipment piece or a card levelled up with too few copies, or too little gold (the
	// free-gold offer needs an ad, and none is ready): nothing changes.
	[Theory]
	[InlineData(10101, 1, 1000)]
	[InlineData(10101, 3, 10)]
	[InlineData(20031, 1, 1000)]
	[InlineData(20031, 2, 10)]
	public void LevelUpNeedsEnoughCopiesAndGold(int index, int copies, int coins)
	{
		using (GameRun game = InLobby(a => { Give(a, index, copies); a.Data.nCoin = coins; }))
		{
			if (index < FN.MAX_ITEMCARD)
				Do(game, "call LobbyManager GoEquipment", "call LobbyManager UpgradeEquipment " + index, "call PopupSelectItem OnUpgradeSelectItem");
			else
				Do(game, "call LobbyManager GoCard", "call LobbyManager UpgradeCard " + index, "call PopupSelectCard OnUpgradeItem");
			game.Run(1f);
			Assert.Null(GameRun.Find<UpgradeScene>());
			Assert.Equal(1, Me().Data.InventoryItem[index].nLevel);
			Assert.Equal(coins, Me().Data.nCoin);
			Assert.Equal(coins, GD.AccountData.nCoin);
		}
	}

	[Fact]
	public void CardListShowsTheCardsAndTheOpenDeckSlots()
	{
		using (GameRun game = InLobby(a => { Give(a, 20031, 1); a.Data.InventoryCard_1.Clear(); }))
		{
			Do(game, "call LobbyManager GoCard");
			string screen = game.Show();
			Assert.Contains("uiname \"Goblin\"", screen);
			Assert.Contains("labelExp \"1/2\"", screen);
			Assert.Contains("lockLevel \"Unlocks at Veteran I\"", screen);
			SceneCard card = GameRun.Find<SceneCard>();
			Assert.True(Active(card.uiEquipCardSlot1[3].gameObject));
			Assert.False(Active(card.uiEquipCardSlot1[4].gameObject));
		}
	}

	[Fact]
	public void ACardShowsItsDetailsAndOnlyAnOwnedCardCanGoInTheDeck()
	{
		using (GameRun game = InLobby(a => { Give(a, 20031, 0); a.Data.InventoryCard_1.Clear(); }))
		{
			Do(game, "call LobbyManager GoCard", "call LobbyManager UpgradeCard 20031");
			PopupSelectCard details = GameRun.Find<PopupSelectCard>();
			Assert.Equal("200", details.statValue[0].text);
			Assert.True(Active(details.btnEquip.gameObject));
			Assert.True(Active(details.m_changeBtn));

			Do(game, "call PopupSelectCard OnClosePopup", "call LobbyManager UpgradeCard 20032");
			Assert.False(Active(details.btnEquip.gameObject));
			Assert.False(Active(details.m_changeBtn));

			Do(game, "call PopupSelectCard OnClosePopup", "call LobbyManager UpgradeCard 20033");
			SceneCard card = GameRun.Find<SceneCard>();
			Assert.Equal("Unlocks at Rookie II.", card.lockMessageLevel.text);
			Assert.False(Active(details.gameObject));
		}
	}

	// A card picked for a slot it is already in elsewhere swaps places, never twice in a deck.
	[Fact]
	public void CardsArePutInTheDeckSwappedAndRemovedAndTheDeckSavedOnLeaving()
	{
		using (GameRun game = InLobby(a => { Give(a, 20031, 0); Give(a, 20032, 0); }))
		{
			Do(game, "call LobbyManager GoCard",
				"call LobbyManager UpgradeCard 20031", "call PopupSelectCard OnEquipItem", "call UICardItem@uiSelectCardSlot_0 OnClickUI",
				"call LobbyManager UpgradeCard 20032", "call PopupSelectCard OnEquipItem", "call UICardItem@uiSelectCardSlot_1 OnClickUI");
			Assert.Equal(new[] { 20031, 20032, 0, 0, 0, 0 }, GD.AccountData.InventoryCard_1);

			Do(game, "call LobbyManager UpgradeCard 20031", "call PopupSelectCard OnEquipItem", "call UICardItem@uiSelectCardSlot_1 OnClickUI");
			Assert.Equal(new[] { 20032, 20031, 0, 0, 0, 0 }, GD.AccountData.InventoryCard_1);

			Do(game, "call LobbyManager UpgradeCard 20032");
			Assert.True(Active(GameRun.Find<PopupSelectCard>().m_RemoveBtn));
			Do(game, "call PopupSelectCard OnRemoveItem", "call LobbyManager GoLoby");
			game.Until(() => Me().Data.InventoryCard_1[0] != 20031);
			Assert.Equal(new[] { 0, 20031, 0, 0, 0, 0 }, Me().Data.InventoryCard_1);
		}
	}

	// The set 2 tab turns on and set 1 off (the scene's tab group, whose number is scene data,
	// is tapped as its two tabs), then NGUI tells the screen.
	[Fact]
	public void TheSecondDeckIsChosenAndSavedOnLeaving()
	{
		using (GameRun game = InLobby())
		{
			Do(game, "call LobbyManager GoCard", "call UIToggle@btnSet2 OnClick", "call UIToggle@btnSet1 OnClick", "call SceneCard OnTogglePage");
			Assert.Equal(1, GD.CurrentCardSlot);
			Do(game, "call LobbyManager GoLoby");
			game.Until(() => Me().Data.nUseCardInventory == 1);
		}
	}

	// 100 diamonds open the fifth slot; the sixth costs 300, more than is left.
	[Fact]
	public void ACardSlotIsOpenedWithDiamondsOnlyWhenThePlayerHasEnough()
	{
		using (GameRun game = InLobby())
		{
			Do(game, "call LobbyManager GoCard", "call SceneCard OnSelectEmptySlot");
			SceneCard card = GameRun.Find<SceneCard>();
			Assert.Equal("100", card.slotOpenCost.text);

			Do(game, "call SceneCard OnOpenEmptySlot");
			Answered(game);
			Assert.True(Active(card.uiEquipCardSlot1[4].gameObject));
			Assert.Equal(1, Me().Data.nInventoryCardMaxSlot);
			Assert.Equal(0, Me().Data.nDiamond);

			Do(game, "call SceneCard OnSelectEmptySlot");
			Assert.Equal("300", card.slotOpenCost.text);
			Assert.False(card.btnSlotOpen.isEnabled);
			Do(game, "call SceneCard OnOpenEmptySlot");
			Assert.False(Active(card.uiEquipCardSlot1[5].gameObject));
			Assert.Equal(1, Me().Data.nInventoryCardMaxSlot);
		}
	}

	[Fact]
	public void TheProfileShowsThePlayerAndTheAchievementsTheirProgress()
	{
		using (GameRun game = InLobby(a => { a.Data.Trophy = 42; a.Achievement.AchievementList[2].Count = 3; }))
		{
			Do(game, "call SceneLobby OnProfile");
			game.Until(() => GameRun.Find<PopupProfile>() != null);
			PopupProfile profile = GameRun.Find<PopupProfile>();
			Assert.True(Active(profile.m_ProfilePage));
			Assert.Equal(Me().NickName, profile.m_NickName.text);
			Assert.Equal("42", profile.m_Trophy.text);

			Do(game, "call SceneLobby OnClosePopup", "call SceneLobby OnAchievement");
			Assert.True(Active(profile.m_AchievementPage));
			Assert.Contains("value \"3/5\"", game.Show());
		}
	}

	// A step is claimed once reached; the next one, not reached yet, is not.
	[Fact]
	public void AReachedAchievementStepIsClaimedOnce()
	{
		using (GameRun game = InLobby(a => a.Achievement.AchievementList[1].Count = 5))
		{
			Do(game, "call SceneLobby OnAchievement");
			game.Until(() => GameRun.Find<UIAccomplishItem>() != null);
			UIAccomplishItem row = GameRun.Find<UIAccomplishItem>();
			Assert.Equal("5/5", row.value.text);
			Assert.True(Active(row.m_ButtonClear));

			Do(game, "call UIAccomplishItem GetReward");
			Answered(game);
			Assert.Equal("5/20", row.value.text);
			Assert.Equal(1500, Me().Data.nCoin);
			Assert.Equal(1500, GD.AccountData.nCoin);

			Do(game, "call UIAccomplishItem GetReward");
			Assert.Equal(1500, Me().Data.nCoin);
			Assert.Equal(1, Me().Achievement.AchievementList[1].RewardStep);
		}
	}

	[Fact]
	public void TheNicknameIsChanged()
	{
		using (GameRun game = InLobby())
		{
			Do(game, "call SceneLobby OnProfile");
			Answered(game);
			Do(game, "call PopupProfile OnChangeNickName", "input LobbyManager m_InputNickName Hero7", "call LobbyManager ChangeNickName");
			Answered(game);
			Assert.False(Active(GameRun.Find<LobbyManager>().m_ChangeNick));
			Assert.Equal("Hero7", GameRun.Find<PopupProfile>().m_NickName.text);
			Assert.Equal("Hero7", Me().NickName);
			Assert.Equal("Hero7", GD.AccountInfo.AccountNickName);
			Assert.Equal(1, PlayerPrefs.GetInt("changeNickName"));
		}
	}

	// A banned word (the error mark shows), a character that is not a letter or digit, 20
	// letters, and a name another player has: the name stays.
	[Theory]
	[InlineData("Admin7")]
	[InlineData("Hero 7")]
	[InlineData("Abcdefghijklmnopqrst")]
	[InlineData("Taken")]
	public void ABadNicknameIsRefused(string name)
	{
		using (GameRun game = InLobby(a => Other("Taken", 0, 1)))
		{
			string before = Me().NickName;
			Do(game, "call SceneLobby OnProfile");
			Answered(game);
			Do(game, "call PopupProfile OnChangeNickName", "input LobbyManager m_InputNickName " + name, "call LobbyManager ChangeNickName");
			Answered(game);
			LobbyManager lobby = GameRun.Find<LobbyManager>();
			Assert.True(Active(lobby.m_ChangeNick));
			Assert.Equal(name == "Admin7", Active(lobby.m_NickNameErrObject));
			Assert.Equal(before, Me().NickName);
			Assert.Equal(before, GD.AccountInfo.AccountNickName);
		}
	}

	// The ranking of the player's grade (a player of another grade is not in it), the grade
	// ladder and the player's grade.
	[Fact]
	public void TheRankingListsThePlayersOfTheGradeAndTheGradeLadder()
	{
		using (GameRun game = InLobby(a => { Other("Alpha", 50, 1); Other("Beta", 70, 2); }))
		{
			Do(game, "call SceneLobby OnRanking");
			game.Until(() => GameRun.Find<PopupRanking>().m_RankRoot.childCount > 0);
			PopupRanking ranking = GameRun.Find<PopupRanking>();
			Assert.Equal(2, ranking.m_RankRoot.childCount);
			UIUserRankItem first = ranking.m_RankRoot.GetChild(0).GetComponent<UIUserRankItem>();
			Assert.Equal(new[] { "1", "Alpha", "50" }, new[] { first.m_rank.text, first.m_name.text, first.m_trophy.text });
			Assert.DoesNotContain("Beta", game.Show());
			Assert.Equal("2", ranking.m_MyRank.m_rank.text);

			Do(game, "call PopupRanking OnGradeView");
			Assert.Contains("m_name \"Rookie II\"", game.Show());
			Assert.Equal("10", ranking.m_RewardAdmission.text);

			Do(game, "call SceneLobby OnClosePopup", "call SceneLobby OnRank");
			Assert.Equal("100", GameRun.Find<PopupRank>().m_NextPoint.text);
		}
	}

	[Fact]
	public void TheTrophyTooltipAndHintOpenAndClose()
	{
		using (GameRun game = InLobby())
		{
			SceneLobby lobby = GameRun.Find<SceneLobby>();
			LobbyManager manager = GameRun.Find<LobbyManager>();
			Do(game, "call SceneLobby OnTooltipTrophy", "call LobbyManager ShowTrophyTutorial");
			Assert.True(Active(lobby.tooltipTrophy));
			Assert.True(Active(manager.m_TrophyTutorial));
			Do(game, "call SceneLobby OffTooltipTrophy", "call LobbyManager HideTrophyTutorial");
			Assert.False(Active(lobby.tooltipTrophy));
			Assert.False(Active(manager.m_TrophyTutorial));
		}
	}

	// Ten goblins killed give a goblin card; the two left over are not enough for another.
	[Fact]
	public void KillingEnoughOfAMonsterGivesItsCardOnce()
	{
		using (GameRun game = InLobby(a => a.Data.MobKillList[13] = new stMobKill(13, 12)))
		{
			Do(game, "call LobbyManager Web_ReqMonsterKillReward 13");
			Answered(game);
			Assert.Equal(1, GD.FindInvenItem(20031).nCount);
			Assert.Equal(2, GD.AccountData.MobKillList[13].nKillCount);

			Do(game, "call LobbyManager Web_ReqMonsterKillReward 13");
			Answered(game);
			Assert.Equal(1, GD.FindInvenItem(20031).nCount);
			Assert.Equal(1, Me().Data.InventoryItem[20031].nCount);
		}
	}

	// Sound and music, a language (an unknown one is ignored; Korean labels, after a restart too),
	// and linking Google.
	[Fact]
	public void OptionsTurnSoundOffSetTheLanguageAndLinkGoogle()
	{
		using (GameRun game = InLobby())
		{
			Do(game, "call LobbyManager OnOption", "call PopupOption OnSoundSfx", "call PopupOption OnSoundBgm", "call PopupOption SetLanguage 1",
				"call PopupOption SetLanguage 9");
			PopupOption option = GameRun.Find<PopupOption>();
			Assert.True(Active(option.m_SoundOff));
			Assert.False(GD.OPTION_SOUND);
			Assert.Equal(1, PlayerPrefs.GetInt("op_soundbg"));
			Assert.Contains("rankName \"루키 I\"", game.Show());

			Linked(game);
			Do(game, "call LobbyManager OnOption");
			Assert.True(Active(GameRun.Find<PopupOption>().m_GoogleLinked));

			game.Start();
			game.Until(() => game.SceneIs("LobbyScene"));
			game.Run(1f);
			Assert.Contains("m_RewardTodayTimeRemain \"지금 열기\"", game.Show());
		}
	}

	// The Google id belongs to another account: the player is shown it and asked which to keep.
	[Fact]
	public void LinkingAGoogleIdOfAnotherAccountAsksWhichToKeep()
	{
		using (GameRun game = InLobby())
		{
			Do(game, "call LobbyManager OnOption");
			Linked(game);
			Account other = Other("Keeper", 77, 1);
			other.GoogleId = Me().GoogleId;
			Me().GoogleId = null;

			Do(game, "call LobbyManager OnOption", "call PopupOption OnGoogleLink");
			Answered(game);
			PopupOption option = GameRun.Find<PopupOption>();
			Assert.True(Active(option.m_PopupJoinSelect));
			Assert.Equal("Keeper", option.m_PopupName.text);
			Assert.Equal("77", option.m_PopupTrophy.text);
			Assert.Null(Me().GoogleId);
		}
	}

	// The Google Play leaderboard: not signed in yet, the player is signed in first.
	[Fact]
	public void TheLeaderboardSignsInAndShows()
	{
		using (GameRun game = InLobby())
		{
			TextWriter console = Console.Out;
			StringWriter screen = new StringWriter();
			Console.SetOut(screen);
			try
			{
				Do(game, "call GPSManager OnShowLeaderBoard");
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
			Assert.Contains("[GooglePlay] leaderboard", screen.ToString());
		}
	}

	[Fact]
	public void TheFriendBattlePopupOpensAndCloses()
	{
		using (GameRun game = InLobby())
		{
			LobbyManager manager = GameRun.Find<LobbyManager>();
			Do(game, "call LobbyManager GoFrend");
			Assert.True(Active(manager.m_popupBattle));
			Do(game, "call LobbyManager OnPopupBattleClose");
			Assert.False(Active(manager.m_popupBattle));
		}
	}

	// The list names the other servers and leaves out the one the player is on.
	[Fact]
	public void AnotherServerIsChosenFromTheListOfTheOthers()
	{
		using (GameRun game = InLobby())
		{
			Do(game, "call SceneLobby OnStartBattle", "call SceneMatching ShowChagneServerList");
			SceneMatching matching = GameRun.Find<SceneMatching>();
			Assert.False(Active(matching.m_ChagneServerListTrans[0].gameObject));
			Assert.True(Active(matching.m_ChagneServerListTrans[1].gameObject));

			Do(game, "call SceneMatching SelectServer2");
			Answered(game);
			Assert.False(Active(matching.m_ChagneServerList));
			Assert.Equal(1, Me().Data.nServerGroup);
			Assert.Equal(1, GD.AccountData.nServerGroup);

			Do(game, "call SceneMatching ShowChagneServerList");
			Assert.True(Active(matching.m_ChagneServerListTrans[0].gameObject));
			Assert.False(Active(matching.m_ChagneServerListTrans[1].gameObject));
			Assert.Contains("m_ChagneServerListLabel_0 \"Server 1\"", game.Show());

			// The next start shows the chosen server.
			game.Start();
			game.Until(() => game.SceneIs("LobbyScene"));
			game.Run(1f);
			Do(game, "call SceneLobby OnStartBattle");
			Assert.Contains("m_MyServerLabel \"Server 2\"", game.Show());
		}
	}
}

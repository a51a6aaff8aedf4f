using System;
using System.IO;
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

// Start-up and login, from the program's start.
public class LoginTests
{
	// The first start downloads every listed file and reaches the sign-up panel ("us": no terms).
	[Fact]
	public void FirstStartDownloadsTheDataAndShowsTheSignUpPanel()
	{
		using (GameRun game = Begin())
		{
			UntilSignUp(game);
			string[] assets = Assets();
			Assert.Equal(assets.Length + "/" + assets.Length, Login.m_UpdateStateLabel.text);
			Assert.All(assets, a => Assert.Equal(File.ReadAllBytes(Path.Combine(GameRun.DataFolder, a)), File.ReadAllBytes(Path.Combine(game.Data, a))));
			Assert.False(Login.m_PopUpAgreement.active);
			Assert.Equal(1f, Login.m_LodingSlider.value);
		}
	}

	// A file the server lacks stops the update with the retry popup; the retry resumes.
	[Fact]
	public void RetryAfterAFailedUpdateResumesWhereItStopped()
	{
		using (GameRun game = Begin())
		{
			string last = Assets().Last();
			string served = Serve(game, folder => File.Delete(Path.Combine(folder, last)));
			game.Until(() => GameRun.Find<AssetUpdate>() != null && GameRun.Find<AssetUpdate>().m_ReEventPopup.active);
			Assert.Contains("m_ReEventPopupMsg \"The update failed. Please try again.\"", game.Show());

			File.Copy(Path.Combine(GameRun.DataFolder, last), Path.Combine(served, last));
			game.Do("call AssetUpdate RejoinEvent");
			UntilSignUp(game);
			Assert.Equal("1/1", Login.m_UpdateStateLabel.text);
		}
	}

	// A data file lost on the device shows the table error; its button downloads everything again.
	[Fact]
	public void TableErrorDownloadsEverythingAgain()
	{
		using (GameRun game = Begin())
		{
			UntilSignUp(game);
			File.Delete(Path.Combine(game.Data, "tables", "Localization.csv"));
			Restart(game);
			game.Until(() => Login != null && Login.m_TableError.active);

			game.Do("call LoginManager RePath");
			UntilSignUp(game);
			Assert.Equal(Assets().Length + "/" + Assets().Length, Login.m_UpdateStateLabel.text);
			Assert.True(File.Exists(Path.Combine(game.Data, "tables", "Localization.csv")));
		}
	}

	// A store version above the app's shows the store-update screen; its button opens the store.
	[Fact]
	public void NewerStoreVersionShowsTheStoreUpdate()
	{
		using (GameRun game = Begin())
		{
			Serve(game, folder => ChangeClientData(folder, "store_version,1", "store_version," + (GD.STORE_VERSION + 1)));
			game.Until(() => Login != null && Login.m_UpdateStroe.active);
			string printed = Printed(() => game.Do("call LoginManager MarketUpdate"));
			Assert.Contains("Application.OpenURL: " + GD.STORE_URL, printed);
			game.Run(2f);
			Assert.False(Login.m_LoginPage.active);
			Assert.False(Login.m_UpdatePage.active);
		}
	}

	// A store version that isn't a number stops the start with the client's error 1000.
	[Fact]
	public void StoreVersionNotANumberShowsError1000()
	{
		using (GameRun game = Begin())
		{
			Serve(game, folder => ChangeClientData(folder, "store_version,1", "store_version,v2"));
			game.Until(() => Login != null && Login.m_NetworkError.active);
			Assert.Contains("m_NetworkErrorLabel \"Error Code 1000\"", game.Show());
		}
	}

	// A maintenance time already past shows the server's notice; its button closes the game.
	[Fact]
	public void PastMaintenanceTimeShowsTheNoticeAndCloses()
	{
		using (GameRun game = Begin())
		{
			Serve(game, folder => ChangeClientData(folder, "checktime,49-12-31 23:59", "checktime,20-01-01 00:00"));
			game.Until(() => Login != null && Login.m_NoticeUI.active);
			string shown = game.Show();
			Assert.Contains("NoticeTitle \"Notice\"", shown);
			Assert.Contains("NoticeMsg \"The server is under maintenance. Please try again later.\"", shown);
			Assert.False(Login.m_LoginPage.active);

			game.Do("call LoginManager GameClose");
			Assert.True(Engine.quitRequested);
		}
	}

	// Nation "kr" shows the terms popup with both texts; it closes once both are ticked.
	[Fact]
	public void KoreaShowsTheTermsUntilBothAreTicked()
	{
		using (GameRun game = Begin())
		{
			StandInServers.Nation = "kr";
			try
			{
				UntilSignUp(game);
				game.Until(() => Login.m_AgreementInfo.textLabel.text.Length > 0);
				Assert.True(Login.m_PopUpAgreement.active);
				Assert.StartsWith("Terms of Service\n", Login.m_AgreementInfo.textLabel.text);
				Assert.StartsWith("Personal Information\n", Login.m_Agreementindividual.textLabel.text);

				game.Do("call LoginManager GameInfoCheck");
				Assert.True(Login.m_PopUpAgreement.active);
				game.Do("call LoginManager GameIndividualCheck");
				Assert.False(Login.m_PopUpAgreement.active);
			}
			finally
			{
				StandInServers.Nation = "us";
			}
		}
	}

	// The mistake the terms popup checks: a second tap on a checkmark unticks it, so the popup stays.
	[Fact]
	public void TappingATermsCheckmarkTwiceUnticksIt()
	{
		using (GameRun game = Begin())
		{
			StandInServers.Nation = "kr";
			try
			{
				UntilSignUp(game);
				game.Do("call LoginManager GameInfoCheck");
				game.Do("call LoginManager GameInfoCheck");
				game.Do("call LoginManager GameIndividualCheck");
				Assert.True(Login.m_PopUpAgreement.active);
				Assert.False(Login.m_PopUpAgreementGameInfoCheck.active);

				game.Do("call LoginManager GameInfoCheck");
				Assert.False(Login.m_PopUpAgreement.active);
			}
			finally
			{
				StandInServers.Nation = "us";
			}
		}
	}

	// A guest account goes to the tutorial; the next start signs in with it to the lobby.
	[Fact]
	public void GuestAccountGoesToTheTutorialAndTheNextStartToTheLobby()
	{
		using (GameRun game = Begin())
		{
			UntilSignUp(game);
			game.Do("call LoginManager OnJoin");
			game.Until(() => game.SceneIs("TutorialScene"));
			Account account = OnlyAccount();
			Assert.Equal(account.AccountMID, PlayerPrefs.GetString("uacc"));
			int session = account.AccountLogin;

			Restart(game);
			game.Until(() => game.SceneIs("LobbyScene"));
			Assert.Same(account, OnlyAccount());
			Assert.NotEqual(session, account.AccountLogin);
		}
	}

	// The Google / Facebook button makes and links an account; the next start signs in with it.
	[Theory]
	[InlineData("GoogleLogin", "ggs")]
	[InlineData("FaceBookLogin", "fls")]
	public void SocialSignInLinksAnAccountAndSignsInOnTheNextStart(string button, string flag)
	{
		using (GameRun game = Begin())
		{
			UntilSignUp(game);
			game.Do("call LoginManager " + button);
			game.Until(() => game.SceneIs("TutorialScene"));
			Account account = OnlyAccount();
			Assert.NotNull(flag == "ggs" ? account.GoogleId : account.FacebookId);
			Assert.Equal(1, PlayerPrefs.GetInt(flag));

			// Signed in without the login page (the device account's way shows it).
			Restart(game);
			bool loginPage = false;
			game.Until(() =>
			{
				loginPage |= Login != null && Login.m_LoginPage.active;
				return game.SceneIs("LobbyScene");
			});
			Assert.False(loginPage);
			Assert.Same(account, OnlyAccount());
			Assert.Equal(account.AccountMID, PlayerPrefs.GetString("uacc"));
		}
	}

	// The Google account belongs to another device's account than this device's: the player chooses.
	[Theory]
	[InlineData("LoadAccount", true)]
	[InlineData("JoinAccount", false)]
	public void SignInWithAnotherAccountsGoogleIdOffersTheChoice(string button, bool loads)
	{
		using (GameRun game = Begin())
		{
			// Google on device A; a guest account on device B.
			UntilSignUp(game);
			game.Do("call LoginManager GoogleLogin");
			game.Until(() => game.SceneIs("TutorialScene"));
			OtherDevice(game);
			UntilSignUp(game);
			game.Do("call LoginManager OnJoin");
			game.Until(() => game.SceneIs("TutorialScene"));
			Account google = StandInServers.State.Accounts.All[1], device = StandInServers.State.Accounts.All[2];

			// Linking Google in the lobby's options asks; the player closes the game instead.
			Restart(game);
			game.Until(() => game.SceneIs("LobbyScene"));
			game.Do("call LobbyManager OnOption");
			game.Do("call PopupOption OnGoogleLink");
			game.Until(() => GameRun.Find<PopupOption>().m_PopupJoinSelect.active);
			game.Do("quit");

			Start(game);
			game.Until(() => Login != null && Login.m_PopupJoinSelect.active);
			Assert.Equal(google.NickName, Login.m_PopupName.text);
			game.Do("call LoginManager " + button);
			game.Until(() => game.SceneIs("LobbyScene"));
			Account chosen = loads ? google : device;
			Assert.Equal(chosen.AccountMID, PlayerPrefs.GetString("uacc"));
			Assert.NotNull(chosen.GoogleId);
			Assert.Null((loads ? device : google).GoogleId);
		}
	}

	// A server that lost the device's account answers an error, whose message shows.
	[Fact]
	public void ServerErrorShowsItsMessage()
	{
		using (GameRun game = Begin())
		{
			UntilSignUp(game);
			game.Do("call LoginManager OnJoin");
			game.Until(() => game.SceneIs("TutorialScene"));
			StandInServers.Start(GameRun.DataFolder, game.HttpPort, game.FilePort, game.MatchPort, game.BattlePort);

			Restart(game);
			game.Until(() => Login != null && Login.m_NetworkError.active);
			Assert.Contains("m_NetworkErrorLabel \"No account was found for this device.\"", game.Show());
			Assert.Equal("Sign-in failed.", Login.m_StateMessage.text);
		}
	}

	// Logging out of Google / Facebook on the login screen: the device account signs in.
	[Theory]
	[InlineData("GoogleLogin", "GoogleLogOut", "ggs")]
	[InlineData("FaceBookLogin", "FaceBookLogOut", "fls")]
	public void LogOutSignsInWithTheDeviceAccount(string button, string logOut, string flag)
	{
		using (GameRun game = Begin())
		{
			UntilSignUp(game);
			game.Do("call LoginManager " + button);
			game.Until(() => game.SceneIs("TutorialScene"));

			Restart(game);
			game.Run(0.2f);
			game.Do("call LoginManager " + logOut);
			game.Until(() => game.SceneIs("LobbyScene"));
			Assert.Equal(0, PlayerPrefs.GetInt(flag));
			Assert.False(flag == "ggs" ? GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED : SPFacebook.Instance.IsLoggedIn);
		}
	}

	// Going to the background with the free box opening schedules its reminder; coming back clears it.
	[Fact]
	public void PauseSchedulesTheBoxReminder()
	{
		using (GameRun game = Begin())
		{
			UntilSignUp(game);
			game.Do("call LoginManager OnJoin");
			game.Until(() => game.SceneIs("TutorialScene"));
			Restart(game);
			game.Until(() => game.SceneIs("LobbyScene"));
			game.Do("call LobbyManager OnOpenFreeBox");

			game.Do("pause");
			AndroidNotificationBuilder reminder = Assert.Single(AndroidNotificationManager.Instance.Scheduled);
			Assert.Equal("Box ready", reminder.Title);
			Assert.Equal("Your Free Box is ready to open.", reminder.Message);
			Assert.InRange(reminder.Time, 4 * 3600 - 60, 4 * 3600);

			game.Do("resume");
			Assert.Empty(AndroidNotificationManager.Instance.Scheduled);
		}
	}

	static LoginManager Login
	{
		get { return GameRun.Find<LoginManager>(); }
	}

	// The first start on a new device.
	static GameRun Begin()
	{
		GameRun game = new GameRun();
		Start(game);
		return game;
	}

	// The player closes the game and starts it again.
	static void Restart(GameRun game)
	{
		game.Do("quit");
		Start(game);
	}

	static void Start(GameRun game)
	{
		game.Start();
	}

	// Another device on the same servers: a data folder of its own.
	static void OtherDevice(GameRun game)
	{
		game.Do("quit");
		Directory.Delete(game.Data, true);
		Start(game);
	}

	// Past the update and the nation check on a new device: the sign-up panel.
	static void UntilSignUp(GameRun game)
	{
		game.Until(() => Login != null && Login.m_NewAccount.active);
	}

	// The files the asset list names, in its order (its index column rises).
	static string[] Assets()
	{
		return File.ReadAllLines(Path.Combine(GameRun.DataFolder, "AssetList.csv")).Skip(1).Where(l => l.Length > 0)
			.Select(l => l.Split(',')).Select(r => Path.Combine(r[1], r[2])).ToArray();
	}

	static Account OnlyAccount()
	{
		return Assert.Single(StandInServers.State.Accounts.All).Value;
	}

	// The servers again, on a copy of the data folder that the test changes; answers the copy.
	static string Serve(GameRun game, Action<string> change)
	{
		string copy = Path.Combine(game.Data, "served");
		foreach (string file in Directory.EnumerateFiles(GameRun.DataFolder, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(copy, Path.GetRelativePath(GameRun.DataFolder, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		change(copy);
		StandInServers.Start(copy, game.HttpPort, game.FilePort, game.MatchPort, game.BattlePort);
		return copy;
	}

	static void ChangeClientData(string folder, string row, string changed)
	{
		string file = Path.Combine(folder, "clientdata.csv");
		string text = File.ReadAllText(file);
		Assert.Contains(row, text);
		File.WriteAllText(file, text.Replace(row, changed), new System.Text.UTF8Encoding(true));
	}

	// What the program prints while the action runs.
	static string Printed(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}
}

using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

// Start-up and login (JOBS-start-login-admin.md A and B), from the program's start.
public class LoginTests
{
	[Fact]
	public void NewGuestAccountGoesToTheTutorialAndTheNextStartLogsIn()
	{
		using (GameRun game = new GameRun())
		{
			game.Run(5f);
			game.Do("call LoginManager OnJoin");
			game.Until(() => game.SceneIs("TutorialScene"));
			Assert.Single(StandInServers.State.Accounts.All);

			game.Start();
			game.Until(() => game.SceneIs("LobbyScene"));
			Assert.Single(StandInServers.State.Accounts.All);
		}
	}
}

// Stand-in for Stan's Assets Android Native plug-in: Google Play Games sign-in, player, token and leaderboards.
// connect() signs in the local player (an id made on this machine) on the next frame, as the plug-in answers
// after the call returns; leaderboards are kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public enum GPConnectionState
{
	STATE_CONNECTED = 3,
}

public enum GPBoardTimeSpan
{
	ALL_TIME = 2,
}

public enum GPCollectionType
{
	PUBLIC = 2,
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
	// Values besides the listed STATE_CONNECTED, as the plug-in numbers them.
	const GPConnectionState DISCONNECTED = (GPConnectionState)1;

	static GPConnectionState mState = DISCONNECTED;
	bool mConnecting;

	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
	public static event Action ActionPlayerConnected = delegate { };
	public static event Action ActionPlayerDisconnected = delegate { };

	public static GPConnectionState state
	{
		get { return mState; }
	}

	public void connect()
	{
		connect(null);
	}

	public void connect(string accountName)
	{
		if (mState == GPConnectionState.STATE_CONNECTED || mConnecting) return;
		mConnecting = true;
		StartCoroutine(SignIn(accountName));
	}

	IEnumerator SignIn(string accountName)
	{
		yield return null;
		mConnecting = false;
		GooglePlayManager.Instance.SignIn(accountName);
		mState = GPConnectionState.STATE_CONNECTED;
		Debug.Log("[GooglePlay] connected as " + GooglePlayManager.Instance.player.playerId);
		ActionPlayerConnected();
		ActionConnectionResultReceived(new GooglePlayConnectionResult(0));
	}

	public void disconnect()
	{
		if (mState != GPConnectionState.STATE_CONNECTED) return;
		mState = DISCONNECTED;
		Debug.Log("[GooglePlay] disconnected");
		ActionPlayerDisconnected();
	}
}

public class GooglePlayConnectionResult
{
	internal GooglePlayConnectionResult(int code) { this.code = code; }

	public int code;

	public bool IsSuccess
	{
		get { return code == 0; }
	}
}

public class GooglePlayResult : Result
{
	internal GooglePlayResult(bool succeeded) : base(succeeded) { }
}

public class GP_LeaderboardResult : GooglePlayResult
{
	internal GP_LeaderboardResult(bool succeeded) : base(succeeded) { }
}

public class GooglePlayGiftRequestResult
{
	public int code;
}

public class GPGameRequest
{
	public string playload;
}

public class GPAchievement
{
}

public class GooglePlayerTemplate
{
	internal GooglePlayerTemplate(string id) { playerId = id; }

	public string playerId { get; }

	// The local player has no avatar pictures.
	public Texture2D icon
	{
		get { return null; }
	}

	public Texture2D image
	{
		get { return null; }
	}
}

public class GPScore
{
	internal GPScore(string playerId, long score) { PlayerId = playerId; LongScore = score; }

	public string PlayerId { get; }
	public long LongScore { get; internal set; }
	public int Rank { get; internal set; }
}

public class GPLeaderBoard
{
	readonly List<GPScore> mScores = new List<GPScore>();

	// Keeps each player's best score and ranks from the highest.
	internal void Submit(string playerId, long score)
	{
		GPScore s = mScores.Find(x => x.PlayerId == playerId);
		if (s == null) mScores.Add(new GPScore(playerId, score));
		else if (score > s.LongScore) s.LongScore = score;
		mScores.Sort((a, b) => b.LongScore.CompareTo(a.LongScore));
		for (int i = 0; i < mScores.Count; i++) mScores[i].Rank = i + 1;
	}

	public List<GPScore> GetScoresList(GPBoardTimeSpan timeSpan, GPCollectionType collection)
	{
		return new List<GPScore>(mScores);
	}
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
	public static event Action<GooglePlayResult> ActionAchievementUpdated = delegate { };
	public static event Action<GooglePlayResult> ActionAchievementsLoaded = delegate { };
	public static event Action<List<string>> ActionAvailableDeviceAccountsLoaded = delegate { };
	public static event Action<List<GPGameRequest>> ActionGameRequestsAccepted = delegate { };
	public static event Action<GooglePlayResult> ActionLeaderboardsLoaded = delegate { };
	public static event Action<string> ActionOAuthTokenLoaded = delegate { };
	public static event Action<List<GPGameRequest>> ActionPendingGameRequestsDetected = delegate { };
	public static event Action<GP_LeaderboardResult> ActionScoreSubmited = delegate { };
	public static event Action<GooglePlayResult> ActionScoresListLoaded = delegate { };
	public static event Action<GooglePlayGiftRequestResult> ActionSendGiftResultReceived = delegate { };

	static readonly Dictionary<string, GPLeaderBoard> mBoards = new Dictionary<string, GPLeaderBoard>();
	GooglePlayerTemplate mPlayer;
	string mAccount;

	public GooglePlayerTemplate player
	{
		get { return mPlayer; }
	}

	public string currentAccount
	{
		get { return mAccount; }
	}

	// The one account on this machine.
	public List<string> deviceGoogleAccountList
	{
		get { return new List<string> { "player" + LocalIdentity.Digits("google-account", 8) + "@localhost" }; }
	}

	internal void SignIn(string accountName)
	{
		mAccount = string.IsNullOrEmpty(accountName) ? deviceGoogleAccountList[0] : accountName;
		mPlayer = new GooglePlayerTemplate("g" + LocalIdentity.Digits("google:" + mAccount, 20));
	}

	// A fresh OAuth token for the signed-in player.
	public void LoadToken(string accountName, string scopes)
	{
		if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
		{
			Debug.Log("[GooglePlay] LoadToken: not connected");
			return;
		}
		ActionOAuthTokenLoaded(LocalIdentity.NewToken());
	}

	public GPAchievement GetAchievement(string achievementId)
	{
		// No achievements are defined on this machine.
		return null;
	}

	public GPLeaderBoard GetLeaderBoard(string leaderboardId)
	{
		GPLeaderBoard board;
		return mBoards.TryGetValue(leaderboardId, out board) ? board : null;
	}

	public void LoadLeaderBoards()
	{
		Debug.Log("[GooglePlay] leaderboards loaded: " + mBoards.Count);
		ActionLeaderboardsLoaded(new GooglePlayResult(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED));
	}

	public void ShowLeaderBoardById(string leaderboardId)
	{
		// The leaderboard is the platform's own screen, shown whatever the game's log setting.
		GPLeaderBoard board = GetLeaderBoard(leaderboardId);
		System.Console.WriteLine("[GooglePlay] leaderboard " + leaderboardId + (board == null ? ": no scores" : ":"));
		if (board != null)
			foreach (GPScore s in board.GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.PUBLIC))
				System.Console.WriteLine("[GooglePlay]   " + s.Rank + ". " + s.PlayerId + " " + s.LongScore);
	}

	public void ShowRequestsAccepDialog()
	{
		Debug.Log("[GooglePlay] game requests: none pending");
	}

	public void SubmitScore(string leaderboardName, long score)
	{
		SubmitScoreById(leaderboardName, score);
	}

	public void SubmitScoreById(string leaderboardId, long score)
	{
		bool ok = GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
		if (ok)
		{
			GPLeaderBoard board;
			if (!mBoards.TryGetValue(leaderboardId, out board)) mBoards[leaderboardId] = board = new GPLeaderBoard();
			board.Submit(mPlayer.playerId, score);
		}
		Debug.Log("[GooglePlay] score " + score + " to " + leaderboardId + (ok ? "" : ": not connected"));
		ActionScoreSubmited(new GP_LeaderboardResult(ok));
	}
}

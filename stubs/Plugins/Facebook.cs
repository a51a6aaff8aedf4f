// Stand-in for the Facebook SDK for Unity (Facebook.Unity) and Stan's Assets SPFacebook: log-in signs in a local
// user at once (user id made on this machine, fresh access token); log-out clears it.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

namespace Facebook.Unity
{
	public interface IResult
	{
	}

	public interface ILoginResult : IResult
	{
	}

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public sealed class FB
	{
		FB() { }

		public static bool IsInitialized
		{
			get { return LocalFacebookSession.Initialized; }
		}

		public static bool IsLoggedIn
		{
			get { return LocalFacebookSession.UserId != null; }
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (!LocalFacebookSession.LogIn(permissions)) return;
			if (callback != null) callback(new LocalLoginResult());
		}

		public static void LogOut()
		{
			LocalFacebookSession.LogOut();
		}

		sealed class LocalLoginResult : ILoginResult
		{
		}
	}

	internal static class LocalFacebookSession
	{
		internal static bool Initialized;
		internal static string UserId;
		internal static string AccessToken;

		internal static bool LogIn(IEnumerable<string> permissions)
		{
			if (!Initialized)
			{
				Debug.LogWarning("[Facebook] log-in before Init");
				return false;
			}
			if (UserId == null)
			{
				UserId = LocalIdentity.Digits("facebook", 16);
				AccessToken = LocalIdentity.NewToken();
			}
			Debug.Log("[Facebook] logged in as " + UserId + (permissions == null ? "" : " (" + string.Join(", ", permissions) + ")"));
			return true;
		}

		internal static void LogOut()
		{
			UserId = null;
			AccessToken = null;
			Debug.Log("[Facebook] logged out");
		}
	}
}

public class FB_Result : Result
{
	internal FB_Result(string error) : base(error == null) { Error = error; }

	public string Error { get; }
}

public class FB_LoginResult : FB_Result
{
	internal FB_LoginResult(string userId, string accessToken, string error) : base(error)
	{
		UserId = userId;
		AccessToken = accessToken;
	}

	public string AccessToken { get; }
	public string UserId { get; }
}

public class FB_PostResult : FB_Result
{
	internal FB_PostResult(string postId, string error) : base(error) { PostId = postId; }

	public string PostId { get; }
}

public class FB_Score
{
}

public class SPFacebook : Singleton<SPFacebook>
{
	public static event Action<FB_Result> OnAuthCompleteAction = delegate { };
	public static event Action<bool> OnFocusChangedAction = delegate { };
	public static event Action OnInitCompleteAction = delegate { };
	public static event Action<FB_PostResult> OnPostingCompleteAction = delegate { };
	public static event Action<FB_Result> OnUserDataRequestCompleteAction = delegate { };

	public bool IsLoggedIn
	{
		get { return Facebook.Unity.FB.IsLoggedIn; }
	}

	public void Init()
	{
		Facebook.Unity.LocalFacebookSession.Initialized = true;
		Debug.Log("[Facebook] initialised");
		OnInitCompleteAction();
	}

	public void Login()
	{
		if (!Facebook.Unity.LocalFacebookSession.LogIn(null))
		{
			OnAuthCompleteAction(new FB_LoginResult(null, null, "Facebook is not initialised"));
			return;
		}
		OnAuthCompleteAction(new FB_LoginResult(Facebook.Unity.LocalFacebookSession.UserId, Facebook.Unity.LocalFacebookSession.AccessToken, null));
	}

	public void Logout()
	{
		Facebook.Unity.LocalFacebookSession.LogOut();
	}

	public void LoadUserData()
	{
		OnUserDataRequestCompleteAction(new FB_Result(IsLoggedIn ? null : "Not logged in"));
	}

	public void LoadPlayerScores()
	{
		// The local user has no friends' scores to load.
		Debug.Log("[Facebook] player scores: none");
	}
}

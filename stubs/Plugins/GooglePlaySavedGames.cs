// Stand-in for Stan's Assets Android Native plug-in: Google Play saved games, kept in memory on this machine.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class GP_SnapshotMeta
{
	public string Title;
	public long LastModifiedTimestamp;
}

public class GP_Snapshot
{
	internal GP_Snapshot(string title, string data)
	{
		meta = new GP_SnapshotMeta();
		meta.Title = title;
		meta.LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		stringData = data;
	}

	public GP_SnapshotMeta meta;

	public string stringData { get; }
}

public class GP_SnapshotConflict
{
	internal GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflicting)
	{
		Snapshot = snapshot;
		ConflictingSnapshot = conflicting;
	}

	public GP_Snapshot Snapshot { get; }
	public GP_Snapshot ConflictingSnapshot { get; }

	// Keeps the chosen snapshot under its title.
	public void Resolve(GP_Snapshot snapshot)
	{
		GooglePlaySavedGamesManager.Store(snapshot);
	}
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
	internal GP_SpanshotLoadResult(GP_Snapshot snapshot, string message) : base(snapshot != null)
	{
		Snapshot = snapshot;
		Message = message;
	}

	public string Message { get; }
	public GP_Snapshot Snapshot { get; }
}

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
	public static event Action<GP_SnapshotConflict> ActionConflict = delegate { };
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate { };
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult = delegate { };
	public static event Action ActionNewGameSaveRequest = delegate { };

	static readonly Dictionary<string, GP_Snapshot> mSnapshots = new Dictionary<string, GP_Snapshot>();

	internal static void Store(GP_Snapshot snapshot)
	{
		mSnapshots[snapshot.meta.Title] = snapshot;
	}

	public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string spanshotData, long PlayedTime)
	{
		GP_Snapshot snap = null;
		string msg = "Not connected";
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			snap = new GP_Snapshot(name, spanshotData);
			Store(snap);
			msg = "Saved " + name + " (" + description + ")";
		}
		Debug.Log("[GooglePlay] " + msg);
		ActionGameSaveResult(new GP_SpanshotLoadResult(snap, msg));
	}

	public void LoadSpanshotByName(string name)
	{
		GP_Snapshot snap = null;
		string msg;
		if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) msg = "Not connected";
		else if (mSnapshots.TryGetValue(name, out snap)) msg = "Loaded " + name;
		else msg = "No saved game named " + name;
		Debug.Log("[GooglePlay] " + msg);
		ActionGameSaveLoaded(new GP_SpanshotLoadResult(snap, msg));
	}
}

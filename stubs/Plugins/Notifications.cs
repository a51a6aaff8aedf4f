// Stand-in for Stan's Assets Android Native plug-in: local notifications. Scheduled ones are kept in a list
// (AndroidNotificationManager.Instance.Scheduled) and printed; nothing is shown.
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class AndroidNotificationBuilder
{
	public AndroidNotificationBuilder(int id, string title, string message, int time)
	{
		Id = id;
		Title = title;
		Message = message;
		Time = time;
	}

	public int Id { get; }
	public string Title { get; }
	public string Message { get; }
	// Seconds from scheduling until it fires.
	public int Time { get; }
	public bool Vibration { get; private set; }

	public void SetVibration(bool isEnabled)
	{
		Vibration = isEnabled;
	}
}

public class AndroidNotificationManager : Singleton<AndroidNotificationManager>
{
	readonly List<AndroidNotificationBuilder> mScheduled = new List<AndroidNotificationBuilder>();

	public IReadOnlyList<AndroidNotificationBuilder> Scheduled
	{
		get { return mScheduled; }
	}

	public int ScheduleLocalNotification(AndroidNotificationBuilder builder)
	{
		mScheduled.Add(builder);
		// Printed as the device shows it, whether or not the game has turned its own log off.
		System.Console.WriteLine("[Notification] #" + builder.Id + " in " + builder.Time + " s: " + builder.Title + " / " + builder.Message);
		return builder.Id;
	}

	public void CancelAllLocalNotifications()
	{
		mScheduled.Clear();
		Debug.Log("[Notification] all cancelled");
	}
}

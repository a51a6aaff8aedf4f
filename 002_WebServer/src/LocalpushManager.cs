/*
 * Schedules Android local reminders for when the free box and reward boxes will be openable,
 * whenever the app is paused, and cancels them when it resumes. On pause it stores the pause
 * moment in PlayerPrefs; on resume it reads that value back and, after more than ten minutes away,
 * calls FN.Rejoin. Reminder delays are each box's open time minus the time already elapsed since
 * that box's stored time.
 */
using UnityEngine;
using System;
using SA.Common.Pattern;

public class LocalpushManager : MonoBehaviour
{
    static LocalpushManager m_Instance = null;

	public LocalpushManager()
	{
	}

	/// <summary>
	/// Searches the scene with FindObjectOfType on every call instead of reusing m_Instance,
	/// creating a new object only when none exists.
	/// </summary>
	public static LocalpushManager Inst()
	{
		m_Instance = ((LocalpushManager)FindObjectOfType(typeof(LocalpushManager)));
		if( m_Instance == null )
		{
			GameObject go = new GameObject("LocalpushManager");
			m_Instance = go.AddComponent(typeof(LocalpushManager)) as LocalpushManager; 
		}
		// Keeps the manager alive across scene loads so pause and resume events keep reaching it.
		DontDestroyOnLoad(m_Instance);
		return m_Instance;
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Clears any reminders still scheduled from an earlier session.
	/// </summary>
	public void Init()
	{
        //Init Clear
        AndroidNotificationManager.Instance.CancelAllLocalNotifications();
	}

    //DESC : PUSH MSG
	void OnApplicationPause(bool pauseStatus)
	{
		// True when the app goes to the background, false when it returns.
		if( pauseStatus )
		{
			Debug.Log("Set Push -------------");
            
            if (GD.AccountData != null)
            {
                //Save Pause Time
                long endTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
                // Saved as whole seconds in text form; the resume branch parses it back with
                // long.TryParse.
                PlayerPrefs.SetString("pauseTime", string.Format("{0}", endTime));

                //Push OPEN
                if (PlayerPrefs.GetInt("op_push") == 0)
                {
                    TimeSpan span = (FN.WebServerTime() - GD.AccountData.FreeBoxTime);
                    // Only schedules while the box is still counting down: span must be positive
                    // and shorter than the full open time.
                    if (span.TotalSeconds > 0 && span.TotalSeconds < FN.OPEN_TIME_FREE_BOX.TotalSeconds)
                    {
                        AndroidNotificationBuilder builderFreeBox = null;
                        // For example, a 3600-second open time with 1000 seconds elapsed passes
                        // 2600 as the delay.
                        int tickCount = (int)(FN.OPEN_TIME_FREE_BOX.TotalSeconds - span.TotalSeconds);

                        string btnStr = string.Format(Localization.Get("push_freebox_msg"), Localization.Get("FreeBox"));
                        // The free box reminder uses id 1; reward box reminders use ids from 2 up.
                        builderFreeBox = new AndroidNotificationBuilder(1, Localization.Get("push_freebox_title"), btnStr, tickCount);
                        builderFreeBox.SetVibration(true);
                        AndroidNotificationManager.Instance.ScheduleLocalNotification(builderFreeBox);
                    }

                    for (int i = 0; i < GD.AccountData.RewardOpenBoxTime.Length; i++)
                    {
                        DateTime openBoxTime = GD.AccountData.RewardOpenBoxTime[i];

                        // A zero-tick time marks a slot with no box opening, so no reminder is
                        // made.
                        if (openBoxTime.Ticks == 0)
                        {
                            continue;
                        }

                        TimeSpan targetOpenTime;

                        int boxType = GD.AccountData.RewardBox[i];

                        if (boxType == 0)
                        {
                            continue;
                        }

                        string msg = string.Format(Localization.Get("push_freebox_msg"), Localization.Get(FN.BOX_SPRITE_NAME[boxType]));

                        // Any nonzero type other than old, iron or silver takes the gold box open
                        // time.
                        if (boxType == (int)FN.BoxType.OLD_BOX)
                        {
                            targetOpenTime = FN.OPEN_TIME_OLD_BOX;
                        }
                        else if (boxType == (int)FN.BoxType.IRON_BOX)
                        {
                            targetOpenTime = FN.OPEN_TIME_IRON_BOX;
                        }
                        else if (boxType == (int)FN.BoxType.SILVER_BOX)
                        {
                            targetOpenTime = FN.OPEN_TIME_SILBER_BOX;
                        }
                        else
                        {
                            targetOpenTime = FN.OPEN_TIME_GOLD_BOX;
                        }

                        span = (FN.WebServerTime() - openBoxTime);

                        int tickCount = (int)(targetOpenTime.TotalSeconds - span.TotalSeconds);

                        AndroidNotificationBuilder builderOpenBox = null;
                        // Boxes whose open time has already passed get no reminder.
                        if (tickCount > 0)
                        {
                            builderOpenBox = new AndroidNotificationBuilder(2 + i, Localization.Get("push_freebox_title"), msg, tickCount);
                            builderOpenBox.SetVibration(true);
                            AndroidNotificationManager.Instance.ScheduleLocalNotification(builderOpenBox);
                        }
                    }
                }

            }
		}
		else
		{
            // Resuming in UpdateScene skips the rejoin check, but reminders are still cancelled
            // below.
            if (!Application.loadedLevelName.Equals("UpdateScene"))
            {
                string PauseTime = PlayerPrefs.GetString("pauseTime");

                long endOutTime;

                if (long.TryParse(PauseTime, out endOutTime))
                {
                    long startOutTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
                    long betweenOutTime = startOutTime - endOutTime;

                    // More than 600 seconds (ten minutes) between pause and resume triggers
                    // FN.Rejoin.
                    if (betweenOutTime > 600L)
                    {
                        FN.Rejoin();
                    }
                }
            }            
			Debug.Log("Clear Push -------------");

            // Every resume clears all scheduled reminders; the next pause schedules them again
            // from current data.
            AndroidNotificationManager.Instance.CancelAllLocalNotifications();
		}
	}

}

using UnityEngine;
using System;

/// <summary>
/// One of the four war reward box slots of the lobby. It shows the box and its unlock state
/// (closed, unlocking with the time left, ready). A tap on a ready box collects it; on any other box
/// it opens the box popup with the popup state: 1 closed, 2 unlocking, 4 closed while another box is
/// unlocking.
/// </summary>
public class UIRewardBox : MonoBehaviour
{
	public GameObject m_Empty;
	public GameObject m_Box;
	public UISprite m_BoxSprite;
	public UILocalize m_Arena;
	public UILabel m_TimeLabel;
	public GameObject m_Ready;

	int m_Slot = 0;
	int m_BoxType = 0;
	int m_Level = 0;
	float m_TimerSecTime = 0;

	public void InitRewardBox(int slot, int box, int level)
	{
		m_Slot = slot;
		m_BoxType = box;
		m_Level = level;

		m_Empty.SetActive(box == 0);
		m_Box.SetActive(box != 0);
		if (box == 0)
			return;

		m_BoxSprite.spriteName = FN.BOX_SPRITE_NAME[box];
		m_Arena.key = DataManager.Inst().GetUserGradeData(level).ID;
		m_Arena.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		UpdateTime();
	}

	void Update()
	{
		if (m_BoxType == 0 || m_TimerSecTime > Time.time)
			return;

		m_TimerSecTime = Time.time + 1.0f;
		UpdateTime();
	}

	// Same open times as the box popup and the local push: 1 old, 3 iron, 4 silver, others gold.
	static TimeSpan OpenTime(int box)
	{
		if (box == 1)
			return FN.OPEN_TIME_OLD_BOX;
		if (box == 3)
			return FN.OPEN_TIME_IRON_BOX;
		if (box == 4)
			return FN.OPEN_TIME_SILBER_BOX;
		return FN.OPEN_TIME_GOLD_BOX;
	}

	// Time left of slot i; zero ticks in RewardOpenBoxTime means not started.
	static TimeSpan Remain(int i)
	{
		DateTime start = GD.AccountData.RewardOpenBoxTime[i];
		return OpenTime(GD.AccountData.RewardBox[i]) - (FN.WebServerTime() - start);
	}

	int GetState()
	{
		if (GD.AccountData.RewardOpenBoxTime[m_Slot].Ticks != 0)
			return Remain(m_Slot).TotalSeconds > 0 ? 2 : 3;

		for (int i = 0; i < GD.AccountData.RewardBox.Length; i++)
		{
			if (i == m_Slot || GD.AccountData.RewardBox[i] == 0 || GD.AccountData.RewardOpenBoxTime[i].Ticks == 0)
				continue;

			if (Remain(i).TotalSeconds > 0)
				return 4;
		}
		return 1;
	}

	void UpdateTime()
	{
		int state = GetState();
		m_Ready.SetActive(state == 3);

		if (state == 2)
		{
			TimeSpan left = Remain(m_Slot);
			if (left.TotalHours >= 1)
				m_TimeLabel.text = string.Format(Localization.Get("r_free_box_open_time1"), left.Hours, left.Minutes);
			else
				m_TimeLabel.text = string.Format(Localization.Get("r_free_box_open_time2"), left.Minutes, left.Seconds);
		}
		else if (state == 3)
		{
			m_TimeLabel.text = Localization.Get("r_free_box_open");
		}
		else
		{
			m_TimeLabel.text = Localization.Get(FN.BOX_SPRITE_NAME[m_BoxType]);
		}
	}

	public void OnClickBox()
	{
		if (m_BoxType == 0)
			return;

		int state = GetState();
		if (state == 3)
			LobbyManager.Inst().Web_ReqOpenBoxWarReward(m_Slot, 0);
		else
			SceneLobby.Inst().BoxOpen(m_Slot, m_BoxType, state, m_Level);
	}
}

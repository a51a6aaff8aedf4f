/*
 * Shows one achievement row. It reads the player's progress for an achievement id, finds the table
 * row for the next reward step, and fills the title, description, progress bar, reward icon and
 * buttons from it. UpdateData stores the outcome in getRewardStep and m_Step, and GetReward later
 * uses both to request the reward. Reflash and OnEnable redraw the row from the stored id.
 */
using UnityEngine;

public class UIAccomplishItem : MonoBehaviour 
{
	public GameObject m_BarObj;
	
	public UILabel title;
	public UILabel desc;
	public UIProgressBar bar;
	public UILabel value;
	public UISprite icon;
	public GameObject rewardcoin;
	public GameObject rewardDiamond;
	public UILabel rewardvalue;
	
	/// <summary>
	/// 0 means the next step is not reached yet, 1 means it is reached and can be claimed, and 2
	/// means no further step exists. GetReward sends a request only when the value is 1.
	/// </summary>
	public int getRewardStep = 0;
	private int m_Step = 0;
	
	public GameObject m_ButtonClear;
	public GameObject m_ButtonStand;
	
	
	private int m_idx = -1;

	public void UpdateData(int achievement)
	{
		m_idx = achievement;
		
		WebServer.stAchievemnt localaccom = GD.GetAchievement(achievement);
		
		// The next unclaimed step is one past the last claimed one, so RewardStep 2 looks up step
		// 3.
		int step = localaccom.RewardStep+1;
		
		if( achievement==12 )
			m_BarObj.SetActive(false);
		else
			m_BarObj.SetActive(true);
		
		STRUCT_ACHIEVEMENT structdata;
		
		if( DataManager.Inst().IsAchievementData(achievement,step) )
		{
			structdata = DataManager.Inst().GetAchievementData(achievement, step);

			value.text = string.Format("{0}/{1}", localaccom.Count, structdata.Condition1);
			// A Count of 7 against a Condition1 of 10 gives a bar of 0.7 and the label "7/10". Any
			// ratio at or above 1 is clamped to 1 and makes the step claimable.
			float barvalue = (float)localaccom.Count/(structdata.Condition1);
			
			if( barvalue >= 1.0f )
			{
				barvalue = 1.0f;
				getRewardStep = 1;
				m_ButtonClear.SetActive(true);
				m_ButtonStand.SetActive(false);
			}
			else
			{
				getRewardStep = 0;
				m_ButtonClear.SetActive(false);
				m_ButtonStand.SetActive(true);		
			}
			
			bar.value = barvalue;
		}	
		else
		{
			// When the next step has no row, every step has been claimed. The row of the last
			// claimed step is shown with a full bar and no count.
			structdata = DataManager.Inst().GetAchievementData(achievement, localaccom.RewardStep);
			
			bar.value = 1.0f;
			value.text = string.Empty;
			
		
				getRewardStep = 2;
				m_ButtonClear.SetActive(false);
				m_ButtonStand.SetActive(true);	
			
			
		}
		
		if (structdata.RewardType == 1) 
		{
			rewardcoin.SetActive(true);
			rewardDiamond.SetActive(false);
		}
		else
		{
			rewardcoin.SetActive(false);
			rewardDiamond.SetActive(true);
		}

		title.text = string.Format(Localization.Get("achievement_level"), structdata.Step);
		desc.text = string.Format(Localization.Get(structdata.Desc), structdata.Condition1);
		icon.spriteName = structdata.Icon;
		rewardvalue.text = string.Format("{0}", structdata.Reward);
		m_Step = structdata.Step;
	}
	
	public void Reflash()
	{
		UpdateData(m_idx);
	}
	
	void OnEnable()
	{
		// An m_idx of -1 means UpdateData has not run yet, so there is nothing to redraw.
		if( m_idx <= 0 )
			return;
		
		if( !DataManager.Inst().IsAchievementData(m_idx, m_Step) )
			return;
		
		UpdateData(m_idx);
	}
	
	public void GetReward()
	{
		if( getRewardStep != 1 )
			return;
		
		LobbyManager.Inst().Web_ReqAchievementReward(m_idx, m_Step);
	}
}

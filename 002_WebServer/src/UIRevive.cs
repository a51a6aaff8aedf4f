/*
 * Runs the death-and-revive panel. SetReviveTime opens it and starts a countdown coroutine that
 * fades in the background. Each frame, Update eases the camera toward Campos and reprices the gold
 * revive from the seconds left, then shows the free restart button once the deadline passes. Both
 * revive paths end in SendReviveEvent, which sends the request, closes the panel, shows the hidden
 * HUD objects again and undoes the camera mode switch made in OnEnable. ActivePage remembers the
 * chosen shortcut page across openings, and the GD revive counters drive analytics events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRevive : MonoBehaviour
{
	public UILabel	ReviveTime;
	public UIToggle	page1;
	public UIToggle	page2;
	public GameObject ReStartButton;
	public GameObject[] hideObj;
	public GameObject restart;
	public GameObject restart_gold;
	public UILabel m_RestartGold;

	private float revtime;
	int ActivePage;
	
	/// <summary>
	/// Camera mode when the panel opened; 0 means OnEnable switched modes and SendReviveEvent must
	/// switch back.
	/// </summary>
	int m_OldCamMode;

	public Vector3 Campos = Vector3.zero;   

	int m_ReviceGold;
	/// <summary>
	/// Start time of the camera ease; 0 means no ease is running.
	/// </summary>
	float m_CamEventTiem;
	/// <summary>
	/// Earliest Time.time at which another gold request is accepted; 0 means none was sent since
	/// the panel opened, which also gates the web call and counters.
	/// </summary>
	float m_RequestReviceGoldTime;

	public UISprite	m_bgSprite;

	public GameObject m_ActiveObject;

	public GameObject m_PrimiumBoost;

	void Awake()
	{
		// The first page comes from the account's saved slot; later openings use whatever
		// ChangeSlot1 or ChangeSlot2 stored.
		ActivePage = GD.AccountData.nUseCardInventory;
		if(ActivePage == 0)
		{
			page1.startsActive = true;
			page2.startsActive = false;
		}
		else
		{
			page1.startsActive = false;
			page2.startsActive = true;
		}	
	}

	void Start()
	{
		// Reset once per component lifetime, so the counters span every opening of the panel.
		GD.REVICE_COUNT = 0;
		GD.REVICE_GOLD_COUNT = 0;
	}


	void OnEnable()
	{
		if(ActivePage == 0)
		{
			page1.startsActive = true;
			page2.startsActive = false;
		}
		else
		{
			page1.startsActive = false;
			page2.startsActive = true;
		}		

		m_OldCamMode = GameManager.Inst().m_CamMode;
		if(m_OldCamMode == 0)
			GameManager.Inst().CamModeChange();
			
		ReStartButton.SetActive(false);
		restart_gold.SetActive(false);

		m_CamEventTiem = Time.time;
		// Clearing this lets the first gold request after each opening reach the web service.
		m_RequestReviceGoldTime = 0;

		if(GD.IsPrimiumBoost())
		{
			m_PrimiumBoost.SetActive(true);
		}
		else
		{
			m_PrimiumBoost.SetActive(false);
		}
	}

	void Update()
	{
		if(m_CamEventTiem != 0)
		{
			// The ease lasts half a second: at 0.25 s lp is 0.5, and from 0.5 s on it stays 1.
			float lp = (Time.time - m_CamEventTiem) * 2f;

			if(lp > 1)
				lp = 1;

			if(GameManager.Inst().m_CamMode == 0)
				FN.CAM_REVIVE_POS = Vector3.Lerp(Vector3.zero, Campos, lp);
			else
				FN.CAM_REVIVE_POS = Vector3.Lerp(FN.CAM_ADD_POS, Campos, lp);
		}

		if (revtime >= Time.time)
		{
			// Whole seconds left, truncated: 3.9 s shows 3, and the last fraction of a second
			// shows 0.
			int time = (int)(revtime - Time.time);
			ReviveTime.text = string.Format(Localization.Get("b_revive_time"),time);

			if(time > 0)
			{
				// The price depends on the seconds left and the account level, so it changes as
				// the timer runs.
				m_ReviceGold = DataManager.Inst().GetReviveGold(time,GD.AccountData.nLevel);
				if(GD.IsPrimiumBoost())
				{
					// Premium boost halves the price, rounding up: 7 becomes 7 - 3 = 4.
					m_ReviceGold = m_ReviceGold - (m_ReviceGold >> 1);
				}
				else if(m_PrimiumBoost.active)
				{
					m_PrimiumBoost.SetActive(false);
				}
				// While time remains the price is at least 1, so 0 can mean no gold revive.
				if(m_ReviceGold < 1)
					m_ReviceGold = 1;

				if(GD.AccountData.nCoin < m_ReviceGold)
					m_RestartGold.color = Color.red;
				else
					m_RestartGold.color = Color.white;


				m_RestartGold.text = m_ReviceGold.ToString("n0");
			}
			else
			{
				// With under a second left the gold revive is withdrawn, and SendReviveGold
				// refuses a price of 0.
				m_ReviceGold = 0;
				m_RestartGold.text = string.Empty;

				if(restart_gold.active)
				{
					restart_gold.SetActive(false);
				}
			}
		}
		else if(!ReStartButton.active)
		{
			// After the deadline the restart button replaces the timer; the active check keeps
			// this from repeating every frame.
			ReStartButton.SetActive(true);
			((Component)ReviveTime).gameObject.SetActive(false);
		}
	}

	IEnumerator ReviceEvent(int time)
	{
		// This is set before the first yield, so StartCoroutine assigns it at once. The countdown
		// keeps running through the two-second fade.
		revtime = Time.time + time;

		yield return 0;

		ReStartButton.SetActive(false);															
		((Component)ReviveTime).gameObject.SetActive(false);
		restart_gold.SetActive(false);
		m_ActiveObject.SetActive(false);
		// The background alpha rises from 0 to 0.7 over two seconds; at 1 s it is 0.35.
		float ttt = 0;
		while(ttt < 2.0f)
		{
			ttt += Time.deltaTime;
			m_bgSprite.alpha = ttt / 2f * 0.7f;
			yield return 0;
		}

		m_ActiveObject.SetActive(true);
		((Component)ReviveTime).gameObject.SetActive(true);

		for (int i = 0; i < hideObj.Length; i++)
		{
			hideObj[i].SetActive(false);
		}

		restart_gold.SetActive(true);
	}
																    
	public void SetReviveTime()
	{
		// The wait grows by five seconds per death: 0 deaths gives 5 s, 2 deaths give 15 s.
		int _time = 5 + GD.MyPlayer.m_DeadCount * 5;
		// Activating first runs OnEnable, and StartCoroutine needs an active object.
		gameObject.SetActive(true);
		StartCoroutine(ReviceEvent(_time));
	}

	public void ChangeSlot1()
	{
		//자기가 아닌 다른녀석의 이벤트

		if(UIToggle.GetActiveToggle(page1.group) != page1)
			return;								 
		
		// The toggle callback also fires for the toggle being turned off. The guard lets only the
		// newly active page rebuild shortcuts and be remembered.
		UIManager.Inst().BuildShortcut(0);
		ActivePage = 0;
	}

	public void ChangeSlot2()
	{
		//자기가 아닌 다른녀석의 이벤트

		if(UIToggle.GetActiveToggle(page2.group) != page2)
			return;

		UIManager.Inst().BuildShortcut(1);
		ActivePage = 1;
	}

	void SendReviveGold()
	{
		// A request inside the half-second throttle, a zero price or a price above the coin
		// balance gets the error sound and sends nothing.
		if(m_RequestReviceGoldTime > Time.time)
		{
			GameManager.Inst().PlaySfxSound("error",Vector3.zero,1.0f);
			return;
		}
		if(m_ReviceGold == 0)
		{
			GameManager.Inst().PlaySfxSound("error",Vector3.zero,1.0f);
			return;
		}

		if(GD.AccountData.nCoin < m_ReviceGold)
		{
			GameManager.Inst().PlaySfxSound("error",Vector3.zero,1.0f);
			return;
		}

		SendReviveEvent(m_ReviceGold);

		// Every accepted call sends the revive and closes the panel; the web charge and analytics
		// run only on the first call since opening.
		if(m_RequestReviceGoldTime == 0)
		{
			UIManager.Inst().Web_ReviveGold(m_ReviceGold);
			GD.REVICE_GOLD_COUNT++;

			// Analytics send a session event for gold revives 1 to 9 and a retention event for 1
			// to 20.
			if(GD.REVICE_GOLD_COUNT < 10)
			{
				string idx = string.Format("mode_tower_fastrebirth{0}",GD.REVICE_GOLD_COUNT);
				UAdbrix.UserSession(idx);
			}
			
			if(GD.REVICE_GOLD_COUNT < 21)
			{
				string idx = string.Format("mode_tower_fastrebirth{0}",GD.REVICE_GOLD_COUNT);
				UAdbrix.Retention(idx);
			}
		}


		m_RequestReviceGoldTime = Time.time + 0.5f;
	}

	void SendRevive()
	{
		SendReviveEvent(0);

		GD.REVICE_COUNT++;
		
		// Free revives send retention events for counts 1 to 20 and session events only for 1 to
		// 3.
		if(GD.REVICE_COUNT < 21)
		{											  
			string idx = string.Format("mode_tower_rebirth{0}",GD.REVICE_COUNT);	
			UAdbrix.Retention(idx);
			
			if(GD.REVICE_COUNT < 4)
			{
				UAdbrix.UserSession(idx);
			}
		}
	}

	void SendReviveEvent(int gold)
	{
		Vector3 pos = GD.RevivePos(GD.MyPlayer.m_Team);

		NetMSGManager.MSG_ReqRevive(GD.m_MyMob,gold,pos);

		// Deactivating the panel stops the countdown coroutine and Update.
		gameObject.SetActive(false);

		for (int i = 0; i < hideObj.Length; i++)
		{
			hideObj[i].SetActive(true);
		}

		// Undo the camera mode switch from OnEnable and clear the revive offset.
		if(m_OldCamMode == 0)
		{
			GameManager.Inst().CamModeChange();
			FN.CAM_REVIVE_POS = Vector3.zero;
		}

		m_CamEventTiem = 0;
	}
	
}

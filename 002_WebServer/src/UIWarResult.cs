/*
 * Shows the end-of-war screen. SetMode picks the timeout view, where it counts towers for each
 * side, or the conquest view. BuildWarResult sets the win, lose or draw banners and splits the
 * scoreboard into the local player's team (A) and the other team (B). It sorts each side by score,
 * marks the local player and the winning side's top scorer, and fills gold and trophy rewards.
 * SetBox swaps in the reward box model, and Update shows the timeout result one second after the
 * panel is enabled.
 */
using UnityEngine;

public class UIWarResult : MonoBehaviour 
{
	public GameObject	m_MessageInputBtn;
	public GameObject	m_MessageInputList;

	public GameObject[]	m_WarTeamAMember;
	public UILabel[]	m_WarTeamAName;
	public UILabel[]	m_WarTeamAKill;
	public UILabel[]	m_WarTeamADeah;
	public UILabel[]	m_WarTeamAContri;

	public GameObject[]	m_WarTeamBMember;
	public UILabel[]	m_WarTeamBName;
	public UILabel[]	m_WarTeamBKill;
	public UILabel[]	m_WarTeamBDeah;
	public UILabel[]	m_WarTeamBContri;

	public GameObject[]	m_WinResult;

	public UILabel		m_Trophy;
	public UILabel		m_Gold;

	public Transform	m_Box;

	public Transform	m_MyPoint;
	public Transform	m_MVP;

	public GameObject	m_TimeOut;

	public UILabel		m_ATeamScore;
	public UILabel		m_BTeamScore;

	public GameObject	m_TowerConquest;

	public GameObject	m_WarBoard;

	Vector3 m_TimeMakerPos;
	Vector3 m_TimeMakerScale;

	public GameObject m_WarTimeOutWin;
	public GameObject m_WarTimeOutLose;
	public GameObject m_WarTimeOutDraw;

	public GameObject m_WarConquestOutWin;
	public GameObject m_WarConquestOutLose;

	public GameObject m_WarTimeOutResult;
	
	float m_showTime;

	/// <summary>
	/// Set by BuildWarResult; ShowWareBoard does nothing until then.
	/// </summary>
	bool m_buildWarBoard = false;
	
	void OnEnable()
	{
		m_showTime = Time.time;
	}

	void Update()
	{
		// One second after OnEnable the timeout result object is shown, once.
		float delta = Time.time - m_showTime;
		if(delta > 1)
		{
			delta = 1;

			if(!m_WarTimeOutResult.active)
			{
				m_WarTimeOutResult.SetActive(true);
			}
		}
	}

	public void SetMode(bool timeout, int[] towerVersus)
	{
		if(timeout)
		{
			gameObject.SetActive(true);

			m_TimeOut.SetActive(true);
			m_TowerConquest.SetActive(false);



			int ATeamScore = 0;
			int BTeamScore = 0;

			if(GD.MyPlayer != null)
			{
				// Three towers are counted, and a value of 2 is skipped: {0,1,2} with the local
				// player on team 0 scores 1 to 1.
				for(int i=0;i<3;i++)
				{
					if(towerVersus[i] == 2)
						continue;

					if(GD.MyPlayer.m_Team == towerVersus[i])
						ATeamScore++;
					else
						BTeamScore++;
				}
			}
			m_ATeamScore.text = ATeamScore.ToString();
			m_BTeamScore.text = BTeamScore.ToString();


			// The labels are written, then the panel and timeout result are left inactive.
			gameObject.SetActive(false);

			m_WarTimeOutResult.SetActive(false);
		}
		else
		{
			m_TimeOut.SetActive(false);
			m_TowerConquest.SetActive(true);
		}
	}

    private void ShowWareBoard()
    {
        if (!m_buildWarBoard)
        {
            return;
        }

		m_TimeOut.SetActive(false);
		m_TowerConquest.SetActive(false);
		m_WarBoard.SetActive(true);

		UIManager.Inst().m_UserMessagePanel.SetActive(false);
    }
	
	public void BuildWarResult(int team,STRUCT_KILLSCORE[] UserScore)
	{
	    m_buildWarBoard = true;

		m_WarBoard.gameObject.SetActive(true);
		
		for(int i=0;i<m_WinResult.Length;i++)
		{
			m_WinResult[i].SetActive(false);
		}
		
		// A team value of 2 shows the draw banner; otherwise the banners depend on whether team
		// matches the local player's team.
		if(team == 2)
		{
			m_WarTimeOutWin.SetActive(false);
			m_WarTimeOutLose.SetActive(false);
			m_WarTimeOutDraw.SetActive(true);

			m_WarConquestOutWin.SetActive(false);
			m_WarConquestOutLose.SetActive(false);
		}
		else
		{
			if(GD.m_MyPlayer.m_Team == team)
			{
				m_WarTimeOutWin.SetActive(true);
				m_WarTimeOutLose.SetActive(false);
				m_WarTimeOutDraw.SetActive(false);

				m_WarConquestOutWin.SetActive(true);
				m_WarConquestOutLose.SetActive(false);
			}
			else
			{
				m_WarTimeOutWin.SetActive(false);
				m_WarTimeOutLose.SetActive(true);
				m_WarTimeOutDraw.SetActive(false);

				m_WarConquestOutWin.SetActive(false);
				m_WarConquestOutLose.SetActive(true);
			}
		}
				
		// Without user info the scoreboard is skipped and only the banners are set.
		if(GD.m_UserInfo == null)
			return;													
		
		// baseIdx is the slot parity of the local player's team: 0 for team 0, otherwise 1. winIdx
		// is 0 when that team won and 1 when the other did. It is 2 for any other team value,
		// which also hides the MVP marker.
		int baseIdx = 0;
		int winIdx = 0;
		
		if(GD.m_MyPlayer.m_Team == 0)	// red
		{
			baseIdx = 0;
			
			if(team == 0)	// red
			{
				m_WinResult[0].SetActive(true);
				winIdx = 0;
			}	
			else if(team == 1) // blue
			{
				m_WinResult[1].SetActive(true);
				winIdx = 1;
			}
			else // gray
			{
				m_WinResult[2].SetActive(true);
				winIdx = 2;
			}
			
		}
		else							// blue
		{
			baseIdx = 1;
			
			if(team == 0)	// red
			{
				m_WinResult[1].SetActive(true);
				winIdx = 1;
			}	
			else if(team == 1) // blue
			{
				m_WinResult[0].SetActive(true);
				winIdx = 0;
			}
			else // gray
			{
				m_WinResult[2].SetActive(true);
				winIdx = 2;
			}
		}
		
		int mvpCount = 0;
		
		if(winIdx == 2)
		{	
			m_MVP.gameObject.SetActive(false);	
		}
		else
		{
			m_MVP.gameObject.SetActive(true);
		}				 
		
		
		for(int i=0;i<m_WarTeamAMember.Length;i++)
		{
			m_WarTeamAMember[i].SetActive(false);
			m_WarTeamBMember[i].SetActive(false);
		}
		
		// Each side has eight rows kept in three parallel arrays, which must be swapped together.
		STRUCT_KILLSCORE[] scoreInfo0 = new STRUCT_KILLSCORE[8];
		string[] scoreInfoName0 = new string[8];
		ushort[] scoreSession0 = new ushort[8];

		STRUCT_KILLSCORE[] scoreInfo1 = new STRUCT_KILLSCORE[8];
		string[] scoreInfoName1 = new string[8];
		ushort[] scoreSession1 = new ushort[8];

		// Slots alternate teams: with baseIdx 1, slot 5 goes to row 2 of team A and slot 4 to row
		// 2 of team B. Empty sessions get score 0, so they sort below any positive score.
		for(int i=0;i<UserScore.Length;i++)
		{
			if(GD.m_UserSession[i] == 0)
			{
				UserScore[i].Score = 0;
			}
			
			if(i%2 == baseIdx)
			{
				scoreInfo0[i/2] = UserScore[i];
				scoreInfoName0[i/2] = System.Text.Encoding.UTF8.GetString(GD.m_UserInfo[i].UserName.name);
				scoreSession0[i/2] = GD.m_UserSession[i];

			}
			else
			{
				scoreInfo1[i/2] = UserScore[i];
				scoreInfoName1[i/2] = System.Text.Encoding.UTF8.GetString(GD.m_UserInfo[i].UserName.name);
				scoreSession1[i/2] = GD.m_UserSession[i];
			}
		}
		
		
		// Bubble sort, descending by score: eight passes over seven neighbour pairs fully order
		// eight rows, and the strict < keeps equal scores in their order.
		for(int i=0;i<8;i++)
		{
			for(int j=0;j<7;j++)
			{
				if(scoreInfo0[j].Score < scoreInfo0[j+1].Score)
				{	
					STRUCT_KILLSCORE temp = scoreInfo0[j+1];
					scoreInfo0[j+1] = scoreInfo0[j];
					scoreInfo0[j] = temp;
					
					string temp2 = scoreInfoName0[j+1];
					scoreInfoName0[j+1] = scoreInfoName0[j];
					scoreInfoName0[j] = temp2;
					
					ushort temp3 = scoreSession0[j+1];
					scoreSession0[j+1] = scoreSession0[j];
					scoreSession0[j] = temp3;
				}

				if(scoreInfo1[j].Score < scoreInfo1[j+1].Score)
				{	
					STRUCT_KILLSCORE temp = scoreInfo1[j+1];
					scoreInfo1[j+1] = scoreInfo1[j];
					scoreInfo1[j] = temp;
					
					string temp2 = scoreInfoName1[j+1];
					scoreInfoName1[j+1] = scoreInfoName1[j];
					scoreInfoName1[j] = temp2;
					
					ushort temp3 = scoreSession1[j+1];
					scoreSession1[j+1] = scoreSession1[j];
					scoreSession1[j] = temp3;
				}

			}
		}

		for(int i=0;i<scoreInfo0.Length;i++)
		{
			// Rows with session 0 stay hidden.
			if(scoreSession0[i] != 0)
			{
				m_WarTeamAMember[i].SetActive(true);
				m_WarTeamAName[i].text = scoreInfoName0[i];
				m_WarTeamAKill[i].text = scoreInfo0[i].Kill.ToString();
				m_WarTeamADeah[i].text = scoreInfo0[i].Death.ToString();
				
				// Contribution is the score divided by ten and truncated: 57 shows 5.
				int contribution = scoreInfo0[i].Score / 10;
				m_WarTeamAContri[i].text = contribution.ToString();
				
				// The local player's marker is moved onto their row.
				if(scoreSession0[i] == GD.m_MyMob)
				{
					m_MyPoint.parent = m_WarTeamAMember[i].transform;
					m_MyPoint.localPosition = Vector3.zero;
				}
				
				// The MVP marker goes to the first highest scorer on the winning side. It moves
				// only for a score above the running best, which starts at 0, so a side where all
				// scores are 0 leaves it where it was.
				if(winIdx == 0)
				{
					if(mvpCount < scoreInfo0[i].Score)
					{
						mvpCount = scoreInfo0[i].Score;
						
						m_MVP.parent = m_WarTeamAMember[i].transform;
						m_MVP.localPosition = Vector3.zero;
					}
				}
			}

			if(scoreSession1[i] != 0)
			{
				m_WarTeamBMember[i].SetActive(true);
				m_WarTeamBName[i].text = scoreInfoName1[i];
				m_WarTeamBKill[i].text = scoreInfo1[i].Kill.ToString();
				m_WarTeamBDeah[i].text = scoreInfo1[i].Death.ToString();
				
				int contribution = scoreInfo1[i].Score / 10;
				m_WarTeamBContri[i].text = contribution.ToString();
				
				if(scoreSession1[i] == GD.m_MyMob)
				{
					m_MyPoint.parent = m_WarTeamBMember[i].transform;
					m_MyPoint.localPosition = Vector3.zero;
				}
			
				if(winIdx == 1)
				{
					if(mvpCount < scoreInfo1[i].Score)
					{
						mvpCount = scoreInfo1[i].Score;
					
						m_MVP.parent = m_WarTeamBMember[i].transform;
						m_MVP.localPosition = Vector3.zero;
					}
				}
			}
		}

		// Only positive amounts get a plus sign; zero shows 0, negatives keep their own minus, and
		// n0 adds group separators.
		if(GD.m_MyWarGold > 0)
		{
			m_Gold.text = string.Format("+{0}",GD.m_MyWarGold.ToString("n0"));
		}
		else
		{
			m_Gold.text = string.Format("{0}",GD.m_MyWarGold.ToString("n0"));
		}

		if(GD.m_MyWarTrophy > 0)
		{
			m_Trophy.text = string.Format("+{0}",GD.m_MyWarTrophy);
		}
		else
		{
			m_Trophy.text = string.Format("{0}",GD.m_MyWarTrophy);
		}
		// The board opened at the start of this method is hidden again, along with the message
		// input.
		m_WarBoard.SetActive(false);

		m_MessageInputBtn.SetActive(false);
		m_MessageInputList.SetActive(false);
	}


	
	public void updateGold()
	{
	}

	public void SetBox(int box)
	{
		// box indexes FN.BOX_Obj_NAME; if the load returns null, nothing changes.
		GameObject LoadBoxObj = ResourcesManager.Load(FN.BOX_Obj_NAME[box]) as GameObject;

		if(LoadBoxObj != null)
		{
			// The old box is destroyed before the new one is created under m_Box, so only one box
			// exists.
			if(m_BoxObject != null)
			{
				FN.DestroyObject(m_BoxObject, false);
				m_BoxObject = null;
			}

			m_BoxObject = (GameObject)FN.CreateGameObject(m_Box,LoadBoxObj,Vector3.zero,Vector3.zero,false);

			if(m_BoxObject != null)
			{
				Animator ani = m_BoxObject.GetComponent<Animator>();
				if(ani != null)
				{
					ani.Play("box_idle");
				}
			}
		}
	}

	private GameObject m_BoxObject;
}

/*
 * Drives a popup with six event missions. Each mission has three objects toggled so that one is
 * shown: index 0 when not yet met, 1 when met but unclaimed, 2 when claimed. Mission n+1 counts as
 * claimed when bit n of LaunchingEvent_180400_Reward is set, and RebuildData recomputes all six on
 * every enable. Update refreshes the countdown once a second and hides the popup once the deadline
 * passes. GetSlotItem1 to GetSlotItem6 send the zero-based slot to
 * LobbyManager.Web_ReqLaunchingEvent.
 */
using UnityEngine;

public class PopUpLaunchingEvent : MonoBehaviour 
{

	public GameObject[]		m_EventState1 ;
	public UILabel			m_EventStateLabel1 ;

	public GameObject[]		m_EventState2 ;
	public UILabel			m_EventStateLabel2 ;

	public GameObject[]		m_EventState3 ;
	public UILabel			m_EventStateLabel3 ;

	public GameObject[]		m_EventState4 ;
	public UILabel			m_EventStateLabel4 ;

	public GameObject[]		m_EventState5 ;
	public UILabel			m_EventStateLabel5 ;

	public GameObject[]		m_EventState6 ;
	public UILabel			m_EventStateLabel6 ;

	public UILabel			m_EndTimeLabel ;



	/// <summary>
	/// Next time EventSec may run. Starting at 0 makes the first Update run it at once.
	/// </summary>
	float						m_EventSecTime = 0 ;
	
	public void CloseWindow()
	{
		this.gameObject.SetActive (false) ;
	}
	
	void Start () 
	{
	}

	void Update()
	{
		if ( m_EventSecTime < Time.time )
		{
			m_EventSecTime = Time.time + 1 ;
			EventSec() ;
		}
	}

	void EventSec()
	{
		System.DateTime febtime = new System.DateTime(2018, 6, 1);
		// The deadline minus the server time. When the result is zero or negative, the popup
		// deactivates itself.
		System.TimeSpan diff = febtime - FN.WebServerTime() ;

		if ( diff.TotalSeconds <= 0 )
		{
			this.gameObject.SetActive(false);
		}

		// Passes the Days, Hours (0 to 23) and Minutes (0 to 59) components into the localized
		// format.
		m_EndTimeLabel.text =  string.Format ( Localization.Get ( "r_openevent_date" ), diff.Days, diff.Hours, diff.Minutes ) ;
	}


	public void GetSlotItem1()
	{
		GetSlot ( 0 ) ;
	}

	public void GetSlotItem2()
	{
		GetSlot ( 1 ) ;
	}

	public void GetSlotItem3()
	{
		GetSlot ( 2 ) ;
	}

	public void GetSlotItem4()
	{
		GetSlot ( 3 ) ;
	}

	public void GetSlotItem5()
	{
		GetSlot ( 4 ) ;
	}

	public void GetSlotItem6()
	{
		GetSlot ( 5 ) ;
	}


	void GetSlot( int slot )
	{
		LobbyManager.Inst().Web_ReqLaunchingEvent( slot ) ;
	}


	void OnEnable()
	{
		RebuildData () ;
	}

	//==============================
	// 데이터 Rebuild
	//==============================
	public void RebuildData()
	{
		//1/
		int checkNum = 0x00000001 << 0;
		// A set bit takes priority over progress, so a claimed mission shows index 2 whatever the
		// win count is.
		if ( ( GD.AccountData.LaunchingEvent_180400_Reward & checkNum ) == 0 )
		{
			if ( GD.AccountData.LaunchingEvent_180400_Win >= 3 )
			{
				m_EventState1[0].SetActive ( false ) ;
				m_EventState1[1].SetActive ( true ) ;
				m_EventState1[2].SetActive ( false ) ;
			}
			else
			{
				m_EventState1[0].SetActive ( true ) ;
				m_EventState1[1].SetActive ( false ) ;
				m_EventState1[2].SetActive ( false ) ;
			}
		}
		else  // 보상 받았다.
		{
			m_EventState1[0].SetActive ( false ) ;
			m_EventState1[1].SetActive ( false ) ;
			m_EventState1[2].SetActive ( true ) ;
		}
		// Shows the raw win count, so 5 wins reads "5/3".
		m_EventStateLabel1.text = string.Format ("{0}/3", GD.AccountData.LaunchingEvent_180400_Win ) ;


		//2/
		checkNum = 0x00000001 << 1;
		if ( ( GD.AccountData.LaunchingEvent_180400_Reward & checkNum ) == 0 )
		{

			int getNum = 0 ;

			// Met as soon as any inventory item with nIndex at most FN.MAX_ITEMCARD has level 5 or
			// more; the loop stops at the first one.
			foreach ( var items in GD.AccountData.InventoryItem )
			{
				var item = items.Value;

				if ( FN.MAX_ITEMCARD < item.nIndex )
				{
					continue;
				}

				if ( 5 <= item.nLevel )
				{
					getNum = 1;
					break;
				}
			}

			if ( getNum == 1 )
			{
				m_EventStateLabel2.text = string.Format ("1/1") ;
				m_EventState2[0].SetActive ( false ) ;
				m_EventState2[1].SetActive ( true ) ;
				m_EventState2[2].SetActive ( false ) ;
			}
			else
			{
				m_EventStateLabel2.text = string.Format ("0/1") ;
				m_EventState2[0].SetActive ( true ) ;
				m_EventState2[1].SetActive ( false ) ;
				m_EventState2[2].SetActive ( false ) ;
			}
		}
		else
		{
			// A claimed mission shows an empty label.
			m_EventStateLabel2.text = string.Format ( string.Empty) ;
			m_EventState2[0].SetActive ( false ) ;
			m_EventState2[1].SetActive ( false ) ;
			m_EventState2[2].SetActive ( true ) ;
		}



		//3/
		checkNum = 0x00000001 << 2;
		if ( ( GD.AccountData.LaunchingEvent_180400_Reward & checkNum ) == 0 )
		{
			if ( GD.AccountData.LaunchingEvent_180400_UseCoin >= 10000 )
			{
				m_EventState3[0].SetActive ( false ) ;
				m_EventState3[1].SetActive ( true ) ;
				m_EventState3[2].SetActive ( false ) ;
			}
			else
			{
				m_EventState3[0].SetActive ( true ) ;
				m_EventState3[1].SetActive ( false ) ;
				m_EventState3[2].SetActive ( false ) ;
			}
		}
		else  // 보상 받았다.
		{
			m_EventState3[0].SetActive ( false ) ;
			m_EventState3[1].SetActive ( false ) ;
			m_EventState3[2].SetActive ( true ) ;
		}

		// "n0" adds group separators for the current culture, for example 12345 becomes "12,345"
		// in en-US.
		m_EventStateLabel3.text = string.Format ("{0}/10,000", GD.AccountData.LaunchingEvent_180400_UseCoin.ToString("n0") ) ;



		//4/
		checkNum = 0x00000001 << 3;
		if ( ( GD.AccountData.LaunchingEvent_180400_Reward & checkNum ) == 0 )
		{
			// Met only when nInventoryCardMaxSlot is exactly 2.
			if ( GD.AccountData.nInventoryCardMaxSlot == 2 ) // 6개까지 구매했다. 
			{
				m_EventState4[0].SetActive ( false ) ;
				m_EventState4[1].SetActive ( true ) ;
				m_EventState4[2].SetActive ( false ) ;
			}
			else
			{
				m_EventState4[0].SetActive ( true ) ;
				m_EventState4[1].SetActive ( false ) ;
				m_EventState4[2].SetActive ( false ) ;
			}
		}
		else  // 보상 받았다.
		{
			m_EventState4[0].SetActive ( false ) ;
			m_EventState4[1].SetActive ( false ) ;
			m_EventState4[2].SetActive ( true ) ;
		}
		// The label adds 4 to the slot value, so 0 reads "4/6" and 2 reads "6/6".
		m_EventStateLabel4.text = string.Format ("{0}/6", GD.AccountData.nInventoryCardMaxSlot+4 ) ;


		//5/
		checkNum = 0x00000001 << 4;
		if ( ( GD.AccountData.LaunchingEvent_180400_Reward & checkNum ) == 0 )
		{
			// Met when nBestLevel is 4 or higher.
			if ( GD.AccountData.nBestLevel >= 4 )
			{
				m_EventState5[0].SetActive ( false ) ;
				m_EventState5[1].SetActive ( true ) ;
				m_EventState5[2].SetActive ( false ) ;
			}
			else
			{
				m_EventState5[0].SetActive ( true ) ;
				m_EventState5[1].SetActive ( false ) ;
				m_EventState5[2].SetActive ( false ) ;
			}
		}
		else  // 보상 받았다.
		{
			m_EventState5[0].SetActive ( false ) ;
			m_EventState5[1].SetActive ( false ) ;
			m_EventState5[2].SetActive ( true ) ;
		}
		m_EventStateLabel5.text = string.Format ("{0}/4", GD.AccountData.nBestLevel ) ;


		//6/

		int checkFullCardSetNum = 0 ;
		int checkFullCardSetMaxNum = 0 ;

		var  _AllMonsterCardData = DataManager.Inst().MonsterCardData;

		// Counts the monster cards whose inner dictionary has key 1 with a nonzero OpenGrade. Each
		// one adds to the total, and also to the owned count if its key is in InventoryItem. Both
		// counts are computed even when the mission is claimed, because the label uses them.
		foreach ( var cardData in _AllMonsterCardData )
		{
			var curcarddata  = cardData.Value;

			if ( !curcarddata.ContainsKey(1) )
			{
				continue;
			}

			if ( curcarddata[1].OpenGrade == 0 )
			{
				continue;
			}

	
			if ( GD.AccountData.InventoryItem.ContainsKey( cardData.Key ) )	// 카드 가지고 있어?   아이템 번호!!!
			{
				checkFullCardSetNum ++ ;
			}

			checkFullCardSetMaxNum ++ ;
		}

		checkNum = 0x00000001 << 5;
		if ( ( GD.AccountData.LaunchingEvent_180400_Reward & checkNum ) == 0 )
		{
			// With no qualifying cards both counts are 0, and the mission reads as met.
			if ( checkFullCardSetNum == checkFullCardSetMaxNum ) // 풀이다. 
			{
				m_EventState6[0].SetActive ( false ) ;
				m_EventState6[1].SetActive ( true ) ;
				m_EventState6[2].SetActive ( false ) ;
			}
			else
			{
				m_EventState6[0].SetActive ( true ) ;
				m_EventState6[1].SetActive ( false ) ;
				m_EventState6[2].SetActive ( false ) ;
			}
		}
		else  // 보상 받았다.
		{
			m_EventState6[0].SetActive ( false ) ;
			m_EventState6[1].SetActive ( false ) ;
			m_EventState6[2].SetActive ( true ) ;
		}
	
		m_EventStateLabel6.text = string.Format ("{0}/{1}", checkFullCardSetNum, checkFullCardSetMaxNum ) ;



	}//RebuildData
}//ClassEnd

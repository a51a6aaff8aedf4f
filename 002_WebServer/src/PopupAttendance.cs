/*
 * Shows ten daily attendance stamps plus 5-day and 10-day bonus items, driven by
 * AttendanceContinuityData. Start gives the items ids 1 to 10, 100 and 101, then stamps them.
 * Within one second of enabling, PopupClose only schedules a close one second later, which Update
 * carries out. A close after that first second also calls LobbyManager.ShowLaunchingEventCheck.
 */
using UnityEngine;

public class PopupAttendance : MonoBehaviour 
{
	public UILabel				m_TimeLabel ;
	public AttendanceItem[]		m_AttendanceItem ;

	public AttendanceItem		m_AttendanceItem5Day ;
	public AttendanceItem		m_AttendanceItem10Day ;

	float						activeTime = 0 ;

	float						CloseTime = 0 ;
	
	void Start () 
	{
		// Requires m_AttendanceItem to hold at least ten items.
		for (int i = 0; i < 10; ++i)
		{
			m_AttendanceItem[i].InitData ( i+1 ) ;
		}

		m_AttendanceItem5Day.InitData ( 100 ) ;
		m_AttendanceItem10Day.InitData ( 101 ) ;


		if ( GD.AccountData.AttendanceContinuityData == 0 )
		{
			for (int i = 0; i < 10; i++)
			{
				m_AttendanceItem[i].SetStam ( 0 ) ;
			}
			
			m_AttendanceItem5Day.SetStam ( 0 ) ;
			m_AttendanceItem10Day.SetStam ( 0 ) ;
		}
		else
		{
			UpdateStamp();
		}
	}

	void Update()
	{
		if ( CloseTime != 0 && CloseTime < Time.time )
		{
			this.gameObject.SetActive ( false ) ;
			CloseTime = 0 ;
		}
	}

	void OnEnable()
	{
		activeTime = Time.time + 1.0f ;
		CloseTime = 0 ;
	}
	
	public void UpdateStamp()
	{
		System.DateTime todayTime = FN.WebServerTime () ;
		int continu = GD.AccountData.AttendanceContinuityData ;

		// The count is clamped to 0 to 10. Example: 12 becomes 10, which stamps every day and both
		// bonuses. A count of 5 stamps the first five days and the 5-day bonus.
		if ( continu < 0 )
		{
			continu = 0 ;
		}
		if ( 10 < continu )
		{
			continu = 10 ;
		}


		for (int i = 0; i < continu; i++)
		{
			m_AttendanceItem[i].SetStam ( 1 ) ;
		}
		for ( int i = continu+1; i < 10; i++)
		{
			m_AttendanceItem[i].SetStam ( 0 ) ;
		}
		
		if ( 5 <= continu )
		{
			m_AttendanceItem5Day.SetStam ( 1 ) ;
		}

		else
		{
			m_AttendanceItem5Day.SetStam ( 0 );
		}
		if ( 10 == continu )
		{
			m_AttendanceItem10Day.SetStam ( 1 ) ;
		}
		else
		{
			m_AttendanceItem10Day.SetStam ( 0 ) ;
		}
		
	}

	public void PopupClose ()
	{
		if ( activeTime < Time.time)
		{
			this.gameObject.SetActive ( false ) ;
			LobbyManager.Inst ().ShowLaunchingEventCheck () ;
		}
		else
		{
			// Repeated presses during the first second keep the first scheduled close time.
			if ( CloseTime == 0 )
			{
				CloseTime = Time.time + 1.0f ;
			}
		}
	}
}

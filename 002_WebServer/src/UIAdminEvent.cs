/*
 * Admin editor for ten timed events. GetEvent asks the server for its state; the reply fills
 * m_EventList, shows slot 0 in the input boxes and writes a summary label for each of the first
 * ten entries. Choosing a slot copies its values into the boxes, UpdateEvent writes the boxes back
 * into that slot, and WebSendEvent posts the whole list. A zero error code in the reply opens the
 * OK popup. UpdateEvent needs the list loaded first, and WebSendEvent sends nothing without it.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;

public class UIAdminEvent : MonoBehaviour {
	
	public UISprite[] m_EventMode;

	public UIInput m_InputBoxTime;
	public UIInput m_InputReward;
	public UIInput m_InputTrophyReward;

	public UIInput m_InputStYear;
	public UIInput m_InputStMonth;
	public UIInput m_InputStDay;
	public UIInput m_InputStHour;
	public UIInput m_InputStMinute;
	public UIInput m_InputEdYear;
	public UIInput m_InputEdMonth;
	public UIInput m_InputEdDay;
	public UIInput m_InputEdHour;
	public UIInput m_InputEdMinute;
	public UILabel[] m_EventLabel;
	public UISprite[] m_SelctPageSprite;

	/// <summary>
	/// Index of the slot in m_EventList being edited, from 0 to 9, set by the SelectEvemt buttons.
	/// </summary>
	private int m_SelectSlot;
		
	private WebServer.stEvent[] m_EventList;
	public GameObject m_PopupOK;
	
	// Use this for initialization
	void Start () {
		// Before any event is loaded, the boxes show a window that starts now and ends on the next
		// hour; 14:35 gives a start of 14:35 and an end of 15:00.
		DateTime _time = System.DateTime.Now;
		
		m_InputStYear.label.text = string.Format ("{0}", _time.Year );
		m_InputStMonth.label.text = string.Format ("{0}",_time.Month );
		m_InputStDay.label.text = string.Format ("{0}",_time.Day );
		m_InputStHour.label.text= string.Format ("{0}", _time.Hour );
		m_InputStMinute.label.text= string.Format ("{0}", _time.Minute );
		
		m_InputEdYear.label.text = string.Format ("{0}", _time.Year );
		m_InputEdMonth.label.text = string.Format ("{0}",_time.Month );
		m_InputEdDay.label.text = string.Format ("{0}",_time.Day );
		m_InputEdHour.label.text = string.Format ("{0}",_time.Hour+1 );
		m_InputEdMinute.label.text= string.Format ("{0}", 0 );

		m_InputBoxTime.text = string.Format ("{0}", 0);
		m_InputReward.text = string.Format ("{0}", 0);
		m_InputTrophyReward.text = string.Format ("{0}", 0);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void EventSetMode1()
	{
		// Greys every mode sprite, then highlights the first one; EventSetMode2 does the same for
		// the second.
		for (int i=0; i<m_EventMode.Length; i++) {
			m_EventMode[i].color = Color.gray;
		}
		m_EventMode [0].color = Color.white;
	}
	
	void EventSetMode2()
	{
		for (int i=0; i<m_EventMode.Length; i++) {
			m_EventMode[i].color = Color.gray;
		}
		m_EventMode [1].color = Color.white;
	}

	void BuildEvent()
	{
		//Select Page
		for (int i=0; i<m_SelctPageSprite.Length; i++) {
			m_SelctPageSprite[i].color = Color.gray;
		}
		m_SelctPageSprite [m_SelectSlot].color = Color.white;

		// The page highlight above still moves when nothing has loaded; only the input boxes wait
		// for data.
		if (m_EventList == null)
			return;

		// Reads the selected slot, so m_SelectSlot must stay within the loaded array.
		WebServer.stEvent _info = m_EventList [m_SelectSlot];
		m_InputStYear.label.text = string.Format ("{0}", _info.stYear);
		m_InputStMonth.label.text = string.Format ("{0}",_info.stMonth );
		m_InputStDay.label.text = string.Format ("{0}",_info.stDay );
		m_InputStHour.label.text= string.Format ("{0}", _info.stHour );
		m_InputStMinute.label.text= string.Format ("{0}", _info.stMinute );

		m_InputEdYear.label.text = string.Format ("{0}", _info.edYear );
		m_InputEdMonth.label.text = string.Format ("{0}",_info.edMonth );
		m_InputEdDay.label.text = string.Format ("{0}",_info.edDay );
		m_InputEdHour.label.text = string.Format ("{0}",_info.edHour );
		m_InputEdMinute.label.text= string.Format ("{0}", _info.edMinute );

		m_InputBoxTime.label.text = string.Format ("{0}", _info.nBoxtime);
		m_InputReward.label.text = string.Format ("{0}", _info.CoinReward);

		m_InputTrophyReward.text = string.Format ("{0}", _info.TrophyReward);
	}
	
	public void SelectEvemt1()
	{
		// Each button picks a slot and redraws the boxes from it, replacing any unsaved edits in
		// the boxes.
		m_SelectSlot = 0;BuildEvent ();
	}	
	
	public void SelectEvemt2()
	{
		m_SelectSlot = 1;BuildEvent ();
	}	
	
	public void SelectEvemt3()
	{
		m_SelectSlot = 2;BuildEvent ();
	}	
	
	public void SelectEvemt4()
	{
		m_SelectSlot = 3;BuildEvent ();
	}	
	
	public void SelectEvemt5()
	{
		m_SelectSlot = 4;BuildEvent ();
	}	
	
	public void SelectEvemt6()
	{
		m_SelectSlot = 5;BuildEvent ();
	}	
	
	public void SelectEvemt7()
	{
		m_SelectSlot = 6;BuildEvent ();
	}	
	
	public void SelectEvemt8()
	{
		m_SelectSlot = 7;BuildEvent ();
	}	
	
	public void SelectEvemt9()
	{
		m_SelectSlot = 8;BuildEvent ();
	}	
	
	public void SelectEvemt10()
	{
		m_SelectSlot = 9;BuildEvent ();
	}	
	
	public void WebResultEvent(string result,string _error)
	{		
		// Detaches first, so each reply is handled once whichever request subscribed; error text
		// or a non-JSON body stops here.
		WebEventManager.WebResultEvent -= new System.Action<string, string>(WebResultEvent);
		if (!_error.Equals(string.Empty))
		{
			return;
		}
		
		// is there a valid response?
		JObject obj = WebEventManager.IsJson(result);
		if (obj == null)
			return;
		
		WebServer._WebProtocol type = (WebServer._WebProtocol)int.Parse(obj["type"].ToString());
		
		if (type == WebServer._WebProtocol._Web_ResServerState) 
		{	
			WebServer.Web_ResServerState _res = JsonConvert.DeserializeObject<WebServer.Web_ResServerState>(result);				
			if (_res == null)
				return;

			// The loaded array becomes the working copy that UpdateEvent edits and WebSendEvent
			// posts back.
			m_EventList = _res.EventData;

			m_SelectSlot = 0;
			BuildEvent ();
			// Needs at least ten entries and ten labels. A slot with box 30, coin 100, trophy 5,
			// running 3/1 10:00 to 3/2 12:30, shows "B_30 R_100 T_5/3-1 10:0~3-2 12:30".
			for(int i=0;i<10;i++)
			{
				m_EventLabel[i].text = string.Format("B_{0} R_{1} T_{2}/{3}-{4} {5}:{6}~{7}-{8} {9}:{10}" , m_EventList[i].nBoxtime,
				                 m_EventList[i].CoinReward,	m_EventList[i].TrophyReward,m_EventList[i].stMonth,m_EventList[i].stDay,m_EventList[i].stHour,m_EventList[i].stMinute,
				                 m_EventList[i].edMonth,m_EventList[i].edDay,m_EventList[i].edHour,m_EventList[i].edMinute);
			}
		}
		
		if (type == WebServer._WebProtocol._Web_Error) 
		{
			WebServer.Web_Error _res = JsonConvert.DeserializeObject<WebServer.Web_Error>(result);			
			if (_res == null)
				return;
			// Only an error code of zero opens the OK popup; other codes are ignored with no
			// message.
			if( _res.Error == 0 )
			{
				m_PopupOK.SetActive(true);
			}
		}
	}
	
	public void UpdateEvent()
	{
		WebServer.stEvent Postdata = new WebServer.stEvent ();
		
		// A box that doesn't parse leaves its field at 0 instead of stopping the update.
		int.TryParse (m_InputStYear.label.text, out Postdata.stYear);
		int.TryParse (m_InputStMonth.label.text, out Postdata.stMonth);
		int.TryParse (m_InputStDay.label.text, out Postdata.stDay);
		int.TryParse (m_InputStHour.label.text, out Postdata.stHour);
		int.TryParse (m_InputStMinute.label.text, out Postdata.stMinute);
		
		int.TryParse (m_InputEdYear.label.text, out Postdata.edYear);
		int.TryParse (m_InputEdMonth.label.text, out Postdata.edMonth);
		int.TryParse (m_InputEdDay.label.text, out Postdata.edDay);
		int.TryParse (m_InputEdHour.label.text, out Postdata.edHour);
		int.TryParse (m_InputEdMinute.label.text, out Postdata.edMinute);
		
		int.TryParse (m_InputBoxTime.label.text, out Postdata.nBoxtime);
		int.TryParse (m_InputReward.label.text, out Postdata.CoinReward);
		int.TryParse (m_InputTrophyReward.label.text, out Postdata.TrophyReward);
		
		// Overwrites the selected slot only locally; nothing reaches the server until
		// WebSendEvent.
		m_EventList [m_SelectSlot] = Postdata;
		
		// Unlike the label written on load, this summary shows the start date with its year and
		// leaves out the end time.
		m_EventLabel [m_SelectSlot].text = string.Format ("B_{0} R_{1} T_{2} / {3}-{4}-{5} {6}:{7}", m_EventList [m_SelectSlot].nBoxtime,
		                                                  m_EventList [m_SelectSlot].CoinReward, 
		                                                  m_EventList[m_SelectSlot].TrophyReward,
		                                                  m_EventList [m_SelectSlot].stYear, 
		                                                  m_EventList [m_SelectSlot].stMonth, 
		                                                  m_EventList [m_SelectSlot].stDay,
		                                                  m_EventList [m_SelectSlot].stHour, 
		                                                  m_EventList [m_SelectSlot].stMinute);
	}
	
	public void WebSendEvent()
	{
		if (m_EventList == null)
			return;

		WebServer.Web_AdminReqUpdateEvent _req = new WebServer.Web_AdminReqUpdateEvent ();
		_req.type = (int)WebServer._WebProtocol._Web_AdminReqUpdateEvent;

		// Sends every slot in one request, whether edited or not.
		_req.EventData = m_EventList;

		
		string serialized = JsonConvert.SerializeObject (_req);
		string postData = "Type=" + _req.type + "&" + "Data=" + serialized;
		
		WebEventManager.WebResultEvent += new System.Action<string, string> (WebResultEvent);
		WebEventManager.Instance.GetHttpPagePost (GD.WEB_SERVER_LOGIN, postData);
	}

	public void GetEvent()
	{
		WebServer.Web_REQ _req = new WebServer.Web_REQ ();
		_req.type = (int)WebServer._WebProtocol._Web_ReqServerState;
		
		string serialized = JsonConvert.SerializeObject (_req);
		string postData = "Type=" + _req.type + "&" + "Data=" + serialized;
		
		// The reply comes through WebResultEvent, which detaches itself after one response.
		WebEventManager.WebResultEvent += new System.Action<string, string> (WebResultEvent);
		WebEventManager.Instance.GetHttpPagePost (GD.WEB_SERVER_LOGIN, postData);
	}
	
	public void ClosePopUP()
	{
		// Hides the popup that a zero error code opened.
		m_PopupOK.SetActive (false);
	}
}

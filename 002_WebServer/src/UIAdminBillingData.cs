/*
 * Admin screen that looks up billing logs by user number, by bill code or by date range. Each
 * lookup posts a JSON request to the web server and listens once for the reply. The reply handler
 * detaches itself and ignores errors and non-JSON text. On a billing-log response it rebuilds the
 * rows under m_ItemLogRoot.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Collections.Generic;

public class UIAdminBillingData : MonoBehaviour {

	public UIInput m_InputFindUser;
	public UIInput m_InputFindCode;

	public UIInput m_InputListStDate;
	public UIInput m_InputListEdDate;

	public GameObject m_ItemLogItem;
	public Transform m_ItemLogRoot;

	// Use this for initialization
	void Start () {
		
	}

	public void AdminBillFindUser()
	{
		string _uid = m_InputFindUser.label.text;

		WebServer.Web_ReqAdminBillingLog _req = new WebServer.Web_ReqAdminBillingLog();
		// Nothing is sent when the text isn't a whole number, so a bad user number leaves the list
		// as it was.
		if (long.TryParse (_uid, out _req.AccountUID)) 
		{
			_req.type = (int)WebServer._WebProtocol._Web_ReqAdminBillingLog;
			_req.Findtype = 0;		//0  user
			
			string serialized = JsonConvert.SerializeObject(_req);
			// The server gets form fields: Type carries the protocol number and Data carries the
			// serialized request.
			string postData = "Type=" + _req.type + "&" +  "Data=" + serialized;
			
			WebEventManager.WebResultEvent += new System.Action<string, string>(WebResultEvent);
			WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN, postData);
		}
	}

	public void AdminBillFindCode()
	{
		WebServer.Web_ReqAdminBillingLog _req = new WebServer.Web_ReqAdminBillingLog();
		_req.type = (int)WebServer._WebProtocol._Web_ReqAdminBillingLog;
		_req.Findtype = 1;
		_req.BillCode = m_InputFindCode.label.text;
		_req.BillCode = _req.BillCode.Trim();
		
		string serialized = JsonConvert.SerializeObject(_req);
		string postData = "Type=" + _req.type + "&" +  "Data=" + serialized;
		
		WebEventManager.WebResultEvent += new System.Action<string, string>(WebResultEvent);
		WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN, postData);
	}

	public void AdminBillFind()
	{
		WebServer.Web_ReqAdminBillingLog _req = new WebServer.Web_ReqAdminBillingLog();
		_req.type = (int)WebServer._WebProtocol._Web_ReqAdminBillingLog;
		_req.Findtype = 2;
		// Findtype 2 sends the text of the two date boxes unchanged, in the SendTime and
		// ExpireTime fields.
		_req.SendTime = m_InputListStDate.label.text;
		_req.ExpireTime = m_InputListEdDate.label.text;

		string serialized = JsonConvert.SerializeObject(_req);
		string postData = "Type=" + _req.type + "&" +  "Data=" + serialized;
		
		WebEventManager.WebResultEvent += new System.Action<string, string>(WebResultEvent);
		WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN, postData);
	}

	public void WebResultEvent(string result,string _error)
	{		
		// Removing a freshly made delegate works because delegates compare by target and method,
		// so this detaches the handler added when the request was sent.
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
		
		if (type == WebServer._WebProtocol._Web_ResAdminBillingLog) 
		{
			WebServer.Web_ResAdminBillingLog res = JsonConvert.DeserializeObject<WebServer.Web_ResAdminBillingLog>(result);

			List<GameObject> _objItem = new List<GameObject>();
			
			// The children are gathered first so that destroying them doesn't disturb the walk
			// over the root's child count.
			for (int i=0; i<m_ItemLogRoot.childCount; i++) {
				_objItem.Add (m_ItemLogRoot.GetChild (i).gameObject);
			}
			for (int i=0; i<_objItem.Count; i++) {
				FN.DestroyObject (_objItem [i], false);
			}
			
			for (int i=0; i<res.List.Count; i++) {
				// Rows stack downwards 50 units apart, so entry 3 sits at y = -150.
				GameObject _obj = FN.CreateGameObject (m_ItemLogRoot, m_ItemLogItem, new Vector3 (0, -i * 50, 0), Vector3.zero);
				_obj.SetActive (true);
				
				UIAdminBillingDataLog _item = _obj.GetComponent<UIAdminBillingDataLog> ();
				_item.init (res.List [i]);
			}
		}
	}
}

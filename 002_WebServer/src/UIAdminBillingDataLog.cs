using UnityEngine;

public class UIAdminBillingDataLog : MonoBehaviour
{
	public UILabel m_Idx;
	public UILabel m_User;
	public UILabel m_SKU;
	public UILabel m_OrderID;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Fills one purchase log row.
	/// </summary>
	public void init( WebServer.CUserBillLogAdmin item )
	{
		m_Idx.text = string.Format ("{0}", item.idx);
		m_User.text = string.Format ("{0}", item.UserID);
		m_SKU.text = item.SKU;
		m_OrderID.text = item.OrderID;
	}
}

using UnityEngine;

public class UIAdminAchievement : MonoBehaviour {

	public UILabel m_NO;
	public UILabel m_Level;
	public UILabel m_Count;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void InitData( int idx, int level, int count )
	{
		// Row index 0 is the header row and shows the column titles instead of values.
		if (idx == 0) 
		{
			m_NO.text = "번호";
			m_Level.text = "스텝";
			m_Count.text = "개수";			
		} 
		else 
		{
			m_NO.text = idx.ToString();
			m_Level.text = level.ToString();
			m_Count.text = count.ToString();
		}
	}
}

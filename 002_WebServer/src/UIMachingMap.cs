using UnityEngine;

/// <summary>
/// One map card of the matching screen: icon and name of the zone, locked until the account
/// reaches the zone's OpenGrade. A tap starts matching on that map.
/// </summary>
public class UIMachingMap : MonoBehaviour
{
	public UISprite m_Icon;
	public UILocalize m_Name;
	public GameObject m_Lock;
	public UILabel m_LockLevel;

	int m_Map = 0;
	STRUCT_ZONEDATA m_Zone;

	public void InitData(int index, STRUCT_ZONEDATA zone)
	{
		m_Map = index;
		m_Zone = zone;

		m_Icon.spriteName = zone.Icon;
		m_Name.key = zone.MapName;
		m_Name.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);

		UpdateLock();
	}

	void OnEnable()
	{
		if (m_Map != 0)
			UpdateLock();
	}

	void UpdateLock()
	{
		bool locked = m_Zone.OpenGrade > GD.AccountData.nLevel;
		m_Lock.SetActive(locked);
		if (locked)
		{
			string name = DataManager.Inst().GetUserGradeData(m_Zone.OpenGrade).ID;
			m_LockLevel.text = string.Format(Localization.Get("ItemLockLevel"), Localization.Get(name));
		}
	}

	public void OnClickMap()
	{
		if (m_Zone.OpenGrade > GD.AccountData.nLevel)
			return;

		// 맵 카드는 자기를 만든 매칭 화면 아래에 있다.
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			SceneMatching scene = t.GetComponent<SceneMatching>();
			if (scene != null)
			{
				scene.GameStart((byte)m_Map);
				return;
			}
		}
	}
}

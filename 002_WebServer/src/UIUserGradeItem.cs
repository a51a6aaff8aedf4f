/*
 * Builds one row of the grade list. SetGrade fills the name, grade bar and point label, and lays
 * out the monster cards and equipment unlocked at that grade in two three-column grids. It then
 * sizes the background and click collider and returns the height, so the caller can stack rows.
 * SelectGrade and SetMyGrade highlight the row, and RewordInfo opens the reward info for its
 * grade.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIUserGradeItem : MonoBehaviour 
{
    public UISprite m_bg;
    public UISprite m_bar;
    public UILabel m_name;
    public UILabel m_point;

    public Transform m_CardRoot;
    public GameObject m_CardObj;

    public Transform m_EquipRoot;
    public GameObject m_EquipObj;

    public UISprite m_bgWidget;
    public UISprite m_bgWidget2;
    public BoxCollider2D m_boxCollider;

	/// <summary>
	/// Stays 0 until SetGrade runs; OnEnable skips the name refresh while it is 0.
	/// </summary>
	int m_grade = 0;

	void Start()
    {
	}

	public void RewordInfo()
	{
		SceneLobby.Inst().popupRanking.BuildRewardInfo(m_grade);
	}

	public void SetMyGrade(bool active)
	{
		m_bgWidget2.gameObject.SetActive(active);
	}

    public int SetGrade(int grade)
	{
		STRUCT_USERGRADE data = DataManager.Inst().GetUserGradeData(grade);

		// The label shows the previous grade's RaisePoint, so grade 1 and below show 0.
		if(grade <= 1)
		{
			m_point.text = string.Format("{0}",0);
		}
		else
		{
			STRUCT_USERGRADE prevdata = DataManager.Inst().GetUserGradeData(grade-1);
			m_point.text = string.Format("{0}",prevdata.RaisePoint);
		}

		m_name.text = Localization.Get(data.ID);
		m_bar.spriteName = string.Format("icon_myclass_{0:00}",grade);

		m_grade = grade;

		Dictionary<int, Dictionary<int, STRUCT_MONSTER>> dataMonster = DataManager.Inst().MonsterCardData;
        
		int count = 0;
		foreach(KeyValuePair<int, Dictionary<int, STRUCT_MONSTER>> item in dataMonster)
        {
            Dictionary<int, STRUCT_MONSTER> infos = item.Value;
            // Only entries with key 1 are used, and each is matched by that entry's unlock grade.
            if (!infos.ContainsKey(1))
                continue;
      
            STRUCT_MONSTER info = infos[1];
			if(info.OpenGrade != grade)
				continue;

			// Items go three per row, 150 apart across and 200 down per row: the fifth item (count
			// 4) sits at (150, -200).
			float x = (count % 3) * 150;
			float y = (count / 3) * 200;
			GameObject obj = FN.CreateGameObject(m_CardRoot,m_CardObj,new Vector3(x,-y,0),Vector3.zero,false) as GameObject;
			obj.SetActive(true);
			UIUserRankCardItem item0 = obj.GetComponent<UIUserRankCardItem>();
			item0.BuildCardItem(info);

			count++;
		}

		int count2 = 0;
		Dictionary<int, Dictionary<int, STRUCT_EQUIPITEM>> dataInven = DataManager.Inst().EquipItemData;
		foreach( KeyValuePair<int, Dictionary<int, STRUCT_EQUIPITEM>> item in dataInven )
		{
			Dictionary<int, STRUCT_EQUIPITEM> infos = item.Value;
			if(!infos.ContainsKey(1))
				continue;

			STRUCT_EQUIPITEM info = infos[1];
			if(info.OpenGrade != grade)
				continue;

			float x = (count2 % 3) * 150;
			float y = (count2 / 3) * 200;
			GameObject obj = FN.CreateGameObject(m_EquipRoot,m_EquipObj,new Vector3(x,-y,0),Vector3.zero,false) as GameObject;
			obj.SetActive(true);
			UIUserRankEquipItem item0 = obj.GetComponent<UIUserRankEquipItem>();
			item0.BuildCardItem(info);

			count2++;
		}

		// The taller of the two grids sets the row height.
		if(count < count2)
			count = count2;

		// Each row past the first adds 200: four items give (3/3)*200 = 200, so 550. With none,
		// -1/3 truncates to 0, leaving 350.
		int height = ((count-1) / 3) * 200;

        m_bgWidget.height = 350 + height;
		m_bgWidget2.height = 350 + height;
		m_boxCollider.size = new Vector2(1080, m_bgWidget2.height);
		// The centre is moved down by half the height, so the collider extends below the row
		// origin.
		m_boxCollider.offset = new Vector2(0f, -m_bgWidget2.height / 2f);
		return m_bgWidget.height;
    }

	public void SelectGrade(int grade)
	{
		if(m_grade == grade)
		{
			m_bg.spriteName = "btn_green";
		}
		else
		{
			m_bg.spriteName = "btn_grey";
		}
	}

	void OnClick()
	{
	}

	void OnEnable()
	{
		if(m_grade == 0)
			return;
		STRUCT_USERGRADE data = DataManager.Inst().GetUserGradeData(m_grade);
		m_name.text = Localization.Get(data.ID);
	}
}

using UnityEngine;

/// <summary>
/// The player's grade: trophies and the progress toward the next grade. A grade starts at the
/// previous grade's RaisePoint (0 for grade 1) and ends at its own RaisePoint. SceneLobby sets
/// the grade name and icon.
/// </summary>
public class PopupRank : MonoBehaviour
{
	public UILabel m_Trophy;
	public UILabel m_NextPoint;
	public UIProgressBar m_Bar;

	void OnEnable()
	{
		int level = GD.AccountData.nLevel;
		STRUCT_USERGRADE data = DataManager.Inst().GetUserGradeData(level);
		int start = level > 1 ? DataManager.Inst().GetUserGradeData(level - 1).RaisePoint : 0;

		m_Trophy.text = GD.AccountData.Trophy.ToString("n0");
		m_NextPoint.text = data.RaisePoint.ToString("n0");

		// 예: 180~300 구간에서 240점이면 0.5
		if (data.RaisePoint > start)
			m_Bar.value = (float)(GD.AccountData.Trophy - start) / (data.RaisePoint - start);
		else
			m_Bar.value = 1.0f;
	}

	public void OnClosePopup()
	{
		gameObject.SetActive(false);
	}
}

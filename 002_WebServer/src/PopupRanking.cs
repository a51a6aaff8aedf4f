using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ranking popup. The rank page asks the server for the ranking once it is shown (and for the
/// next m_PageCount rows on "more") and lists the rows it gets, with the player's own row apart.
/// The grade page lists every grade of the grade table with what it unlocks, and the reward
/// info of the grade picked.
/// </summary>
public class PopupRanking : MonoBehaviour
{
	public GameObject m_RankPage;
	public Transform m_RankRoot;
	public UIUserRankItem m_MyRank;
	public int m_PageCount = 20;
	public float m_RankHeight = 100.0f;

	public GameObject m_GradePage;
	public Transform m_GradeRoot;
	public UILocalize m_RewardName;
	public UILabel m_RewardPoint;
	public UILabel m_RewardAdmission;
	public UILabel m_RewardADCoin;

	List<GameObject> m_RankRows = new List<GameObject>();
	List<UIUserGradeItem> m_GradeItems = new List<UIUserGradeItem>();
	bool m_Requested = false;

	// 처음 보일 때 한 번 요청한다 (씬이 시작되며 팝업이 닫히기 전에는 요청하지 않도록 Update에서).
	void Update()
	{
		if (m_Requested)
			return;

		m_Requested = true;
		OnRankView();
		LobbyManager.Inst().Web_ReqRankList(GD.AccountData.nLevel, 0, m_PageCount);
	}

	void OnDisable()
	{
		m_Requested = false;
		for (int i = 0; i < m_RankRows.Count; i++)
			FN.DestroyObject(m_RankRows[i]);
		m_RankRows.Clear();
	}

	public void AddRankDataList(List<WebServer.CRank> list)
	{
		// 응답이 왔으니 다시 요청하지 않는다 (닫힌 뒤 응답이 팝업을 다시 열 때).
		m_Requested = true;
		if (list == null)
			return;

		GameObject prefab = ResourcesManager.Load("UI/lobby/ui_rank_list_item");
		for (int i = 0; i < list.Count; i++)
		{
			Vector3 pos = new Vector3(0, -m_RankRows.Count * m_RankHeight, 0);
			GameObject obj = FN.CreateGameObject(m_RankRoot, prefab, pos, Vector3.zero, false);
			obj.GetComponent<UIUserRankItem>().BuildData(list[i].Rank, list[i].AccountNickName, list[i].Trophy);
			m_RankRows.Add(obj);
		}
	}

	public void AddMyRankData(WebServer.CRank rank)
	{
		if (rank == null)
			return;

		m_MyRank.BuildData(rank.Rank, rank.AccountNickName, rank.Trophy);
	}

	public void OnNextRank()
	{
		LobbyManager.Inst().Web_ReqRankList(GD.AccountData.nLevel, m_RankRows.Count, m_PageCount);
	}

	public void OnRankView()
	{
		m_RankPage.SetActive(true);
		m_GradePage.SetActive(false);
	}

	/// <summary>
	/// Builds the grade list the first time: one row per grade with a table entry, stacked by
	/// their heights, the player's grade marked and its reward info shown.
	/// </summary>
	public void OnGradeView()
	{
		m_RankPage.SetActive(false);
		m_GradePage.SetActive(true);

		if (m_GradeItems.Count == 0)
		{
			GameObject prefab = ResourcesManager.Load("UI/lobby/ui_grade_list_item");
			float y = 0;
			for (int grade = 1; DataManager.Inst().GetUserGradeData(grade).ID != null; grade++)
			{
				GameObject obj = FN.CreateGameObject(m_GradeRoot, prefab, new Vector3(0, y, 0), Vector3.zero, false);
				UIUserGradeItem item = obj.GetComponent<UIUserGradeItem>();
				y -= item.SetGrade(grade);
				m_GradeItems.Add(item);
			}
		}

		for (int i = 0; i < m_GradeItems.Count; i++)
			m_GradeItems[i].SetMyGrade(i + 1 == GD.AccountData.nLevel);

		BuildRewardInfo(GD.AccountData.nLevel);
	}

	public void BuildRewardInfo(int index)
	{
		for (int i = 0; i < m_GradeItems.Count; i++)
			m_GradeItems[i].SelectGrade(index);

		STRUCT_USERGRADE data = DataManager.Inst().GetUserGradeData(index);
		m_RewardName.key = data.ID;
		m_RewardName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		m_RewardPoint.text = data.RewardPoint.ToString("n0");
		m_RewardAdmission.text = data.Admission.ToString("n0");
		m_RewardADCoin.text = data.ADCoin.ToString("n0");
	}

	public void OnClosePopup()
	{
		gameObject.SetActive(false);
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Profile popup with two pages: the profile (nickname, grade, trophies, best records) and the
/// achievement list, one UIAccomplishItem row per achievement of the table. The nickname is
/// changed through the lobby's nickname popup.
/// </summary>
public class PopupProfile : MonoBehaviour
{
	public GameObject m_ProfilePage;
	public UILabel m_NickName;
	public UILocalize m_GradeName;
	public UISprite m_GradeIcon;
	public UILabel m_Trophy;
	public UILabel m_MaxTrophy;
	public UILabel m_MaxWin;
	public UILabel m_MaxKill;
	public UILabel m_MaxMVP;

	public GameObject m_AchievementPage;
	public Transform m_AccomplishRoot;
	public float m_AccomplishHeight = 200.0f;

	/// <summary>
	/// True when opened from the profile button (SceneLobby.OnProfile), false from the
	/// achievement button; OnProfileView shows the page the player asked for.
	/// </summary>
	public bool m_AchievementMode = false;

	List<UIAccomplishItem> m_Accomplish = new List<UIAccomplishItem>();

	public void OnProfileView()
	{
		ShowPage(!m_AchievementMode);
	}

	public void OnAchievementView()
	{
		ShowPage(true);
	}

	public void OnProfileTab()
	{
		ShowPage(false);
	}

	void ShowPage(bool achievement)
	{
		m_ProfilePage.SetActive(!achievement);
		m_AchievementPage.SetActive(achievement);
		if (achievement)
			return;

		UpdateNickName();

		int level = GD.AccountData.nLevel;
		m_GradeName.key = DataManager.Inst().GetUserGradeData(level).ID;
		m_GradeName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		m_GradeIcon.spriteName = string.Format("icon_myclass_{0}", level.ToString("D2"));

		m_Trophy.text = GD.AccountData.Trophy.ToString("n0");
		m_MaxTrophy.text = GD.AccountData.MaxTrophy.ToString("n0");
		m_MaxWin.text = GD.AccountData.MaxWin.ToString("n0");
		m_MaxKill.text = GD.AccountData.MaxKillUser.ToString("n0");
		m_MaxMVP.text = GD.AccountData.MaxMVP.ToString("n0");
	}

	/// <summary>
	/// Builds the rows the first time (achievements with a step 1 in the table, in id order),
	/// then refreshes every row from GD.Achievement, and the lobby's profile alarm.
	/// </summary>
	public void UpdateAccomplish()
	{
		if (m_Accomplish.Count == 0 && GD.Achievement != null && GD.Achievement.AchievementList != null)
		{
			GameObject prefab = ResourcesManager.Load("UI/lobby/ui_accomplish_list_item");
			for (int id = 0; id < GD.Achievement.AchievementList.Length; id++)
			{
				if (!DataManager.Inst().IsAchievementData(id, 1))
					continue;

				Vector3 pos = new Vector3(0, -m_Accomplish.Count * m_AccomplishHeight, 0);
				GameObject obj = FN.CreateGameObject(m_AccomplishRoot, prefab, pos, Vector3.zero, false);
				UIAccomplishItem item = obj.GetComponent<UIAccomplishItem>();
				item.UpdateData(id);
				m_Accomplish.Add(item);
			}
		}
		else
		{
			for (int i = 0; i < m_Accomplish.Count; i++)
				m_Accomplish[i].Reflash();
		}

		LobbyManager.Inst().m_ProfileAlarm.SetActive(GD.IsAchievement());
	}

	public void UpdateNickName()
	{
		m_NickName.text = GD.AccountInfo.AccountNickName;
	}

	// 닉네임 변경은 로비의 닉네임 팝업(LobbyManager.ChangeNickName)으로.
	public void OnChangeNickName()
	{
		LobbyManager.Inst().m_ChangeNick.SetActive(true);
	}

	public void OnClosePopup()
	{
		gameObject.SetActive(false);
	}
}

using UnityEngine;

/// <summary>
/// Name and HP plate over a unit. Level 0 (towers, monsters) hides the level label. HP colour:
/// 0 my own unit, 1 my team, 2 the other team.
/// </summary>
public class HUDInformation : MonoBehaviour
{
	public UILabel m_Name;
	public UILabel m_Level;
	public UIProgressBar m_HPBar;
	public UISprite m_HPSprite;
	public GameObject m_ItemIcon;
	public GameObject m_MyUnit;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void SetMyUnit()
	{
		m_MyUnit.SetActive(true);
		OnHPColor(0);
	}

	/// <summary>
	/// Gold and donation units carry an item: the item mark replaces the HP bar.
	/// </summary>
	public void SetItem(bool show)
	{
		m_ItemIcon.SetActive(show);
		m_HPBar.gameObject.SetActive(!show);
	}

	public void SetNameColor(bool isUser, bool myTeam, bool target)
	{
		if (target)
			m_Name.color = new Color(1.0f, 0.92f, 0.016f);
		else if (isUser)
			m_Name.color = myTeam ? FN.UNIT_COLOR_MYTEAMUSER : FN.UNIT_COLOR_TNEMYUSER;
		else
			m_Name.color = myTeam ? FN.UNIT_COLOR_MYTEAMMONSTER : FN.UNIT_COLOR_TNEMYMONSTER;
	}

	public void OnHPColor(int color)
	{
		if (color == 0)
			m_HPSprite.color = FN.UNIT_COLOR_MYTEAMMONSTER;
		else if (color == 1)
			m_HPSprite.color = FN.UNIT_COLOR_MYTEAMUSER;
		else
			m_HPSprite.color = FN.UNIT_COLOR_TNEMYUSER;
	}

	// A unit back on its feet (hp above 0) shows its plate again; death hides it.
	public void OnHPDisplay(int hp, int maxHp)
	{
		if (hp > 0)
			Show();
		if (maxHp <= 0)
			m_HPBar.value = 0;
		else
			m_HPBar.value = (float)hp / maxHp;
	}

	public void UpdateLevel(int level)
	{
		m_Level.gameObject.SetActive(level > 0);
		m_Level.text = level.ToString();
	}

	public void UpdateName(string name)
	{
		m_Name.text = name;
	}
}

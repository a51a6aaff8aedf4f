using UnityEngine;

/// <summary>
/// Battle chat and system log. Lines go to the text list with NGUI colour codes: system lines
/// yellow, my team blue, the other team red. An emoticon message also shows its icon.
/// </summary>
public class ChattMessage : MonoBehaviour
{
	public UITextList m_TextList;
	public UISprite m_Icon;

	public void AddSystemMessage(string message)
	{
		m_TextList.Add(string.Format("[ffff00]{0}[-]", message));
	}

	public void KillMessage(ushort killer, ushort victim)
	{
		m_TextList.Add(string.Format("{0} > {1}", MobName(killer), MobName(victim)));
	}

	/// <summary>
	/// icon is the emoticon sprite of the message, or empty for text only.
	/// </summary>
	public void UserMessageMessage(string name, string message, string icon)
	{
		if (name.Equals("SYSTEM"))
		{
			AddSystemMessage(message);
		}
		else
		{
			m_TextList.Add(string.Format("{0} : {1}", name, message));
		}

		if (m_Icon != null)
		{
			m_Icon.gameObject.SetActive(!string.IsNullOrEmpty(icon));
			m_Icon.spriteName = icon;
		}
	}

	// 팀 색으로 칠한 유닛 이름
	static string MobName(ushort mob)
	{
		Player player = GameManager.Inst().FindMob(mob);
		if (player == null)
			return string.Empty;

		string color = "ff0000";
		if (GD.MyPlayer != null && player.m_Team == GD.MyPlayer.m_Team)
			color = "3fb9ff";

		return string.Format("[{0}]{1}[-]", color, player.m_strName);
	}
}

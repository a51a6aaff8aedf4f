using UnityEngine;

/// <summary>
/// System notice banner of the lobby. The text scrolls from m_StartX to the left at m_Speed
/// until its end (about m_CharWidth per character) has passed m_EndX; then the lobby's notice
/// object is hidden, which lets SceneLobby pick the next notice.
/// </summary>
public class UILobbyNotice : MonoBehaviour
{
	public UILabel m_Label;
	public float m_StartX = 600.0f;
	public float m_EndX = -600.0f;
	public float m_Speed = 150.0f;
	public float m_CharWidth = 24.0f;

	bool m_Play = false;
	float m_TextWidth = 0;

	public void SetNotice(string text)
	{
		m_Label.text = text;
		m_TextWidth = text.Length * m_CharWidth;
		m_Label.transform.localPosition = new Vector3(m_StartX, 0, 0);
		m_Play = true;
	}

	void Update()
	{
		if (!m_Play)
			return;

		Vector3 pos = m_Label.transform.localPosition;
		pos.x -= m_Speed * Time.deltaTime;
		m_Label.transform.localPosition = pos;

		if (pos.x + m_TextWidth < m_EndX)
		{
			m_Play = false;
			SceneLobby.Inst().m_SystemNoticeObj.SetActive(false);
		}
	}
}

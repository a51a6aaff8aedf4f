using UnityEngine;

/// <summary>
/// Attack button of the battle HUD. GameManager reads its state through the static fields:
/// m_ATTCK keeps attacking while the button is held, m_IsPress tells a press is in progress.
/// </summary>
public class AttackEvent : MonoBehaviour
{
	public static AttackEvent m_Inst = null;
	public static bool m_IsPress = false;
	public static bool m_ATTCK = false;

	void Awake()
	{
		m_Inst = this;
	}

	void OnDestroy()
	{
		if (m_Inst == this)
			m_Inst = null;
	}

	// NGUI: 버튼 눌림 / 뗌
	void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (m_IsPress)
				return;

			m_IsPress = true;
			m_ATTCK = true;
			GameManager.Inst().AttackDown();
		}
		else if (m_IsPress)
		{
			// 원거리 무기는 뗄 때 발사한다.
			GameManager.Inst().AttackUP();
			EventCancel();
		}
	}

	/// <summary>
	/// Drops the press without attacking, e.g. when the unit dies or the scene starts.
	/// </summary>
	public void EventCancel()
	{
		m_IsPress = false;
		m_ATTCK = false;
	}
}

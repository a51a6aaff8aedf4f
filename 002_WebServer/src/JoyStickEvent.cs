using UnityEngine;

/// <summary>
/// Move stick of the battle HUD. While pressed, m_dir holds the stick offset, each axis from -1
/// to 1, which GameManager turns into movement.
/// </summary>
public class JoyStickEvent : MonoBehaviour
{
	public static JoyStickEvent m_Inst = null;
	public static bool m_IsPress = false;
	public static Vector2 m_dir = Vector2.zero;

	public Transform m_Thumb;
	public float m_Radius = 100.0f;

	Vector2 m_Offset = Vector2.zero;

	void Awake()
	{
		m_Inst = this;
	}

	void OnDestroy()
	{
		if (m_Inst == this)
			m_Inst = null;
	}

	// NGUI: 스틱 눌림 / 뗌
	void OnPress(bool pressed)
	{
		if (pressed)
		{
			m_IsPress = true;
			m_Offset = Vector2.zero;
			m_dir = Vector2.zero;
		}
		else
		{
			EventCancel();
		}
	}

	// NGUI: 끌린 만큼 스틱을 움직이고, 반경 밖으로는 나가지 않는다.
	void OnDrag(Vector2 delta)
	{
		if (!m_IsPress)
			return;

		m_Offset = m_Offset + delta;

		float len = m_Offset.magnitude;
		if (len > m_Radius)
			m_Offset = new Vector2(m_Offset.x / len * m_Radius, m_Offset.y / len * m_Radius);

		m_dir = new Vector2(m_Offset.x / m_Radius, m_Offset.y / m_Radius);

		if (m_Thumb != null)
			m_Thumb.localPosition = new Vector3(m_Offset.x, m_Offset.y, 0);
	}

	/// <summary>
	/// Releases the stick: no press, no direction, thumb back in the centre.
	/// </summary>
	public void EventCancel()
	{
		m_IsPress = false;
		m_Offset = Vector2.zero;
		m_dir = Vector2.zero;

		if (m_Thumb != null)
			m_Thumb.localPosition = Vector3.zero;
	}
}

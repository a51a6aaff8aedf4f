using UnityEngine;

/// <summary>
/// Camera drag area of the battle HUD. m_dir is the turn in degrees dragged since the last frame
/// (x yaw, y pitch); GameManager applies it in Update and it is cleared in LateUpdate.
/// </summary>
public class CamViewEvent : MonoBehaviour
{
	public static bool m_IsPress = false;
	public static Vector2 m_dir = Vector2.zero;

	// NGUI: 눌림 / 뗌
	void OnPress(bool pressed)
	{
		m_IsPress = pressed;
		m_dir = Vector2.zero;
	}

	// NGUI: 화면 폭만큼 끌면 CAM_VIEWSPEED 도 (감도 옵션 적용)
	void OnDrag(Vector2 delta)
	{
		if (!m_IsPress || Screen.width <= 0)
			return;

		float scale = FN.CAM_VIEWSPEED * GD.OPTION_CAM_VIEWSPEED / Screen.width;
		m_dir = m_dir + new Vector2(delta.x * scale, delta.y * scale);
	}

	void LateUpdate()
	{
		m_dir = Vector2.zero;
	}
}

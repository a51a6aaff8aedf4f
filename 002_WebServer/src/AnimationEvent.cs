using UnityEngine;

/// <summary>
/// Receives the animation clip events of a unit's visual and passes them on to its Player.
/// Shadows UnityEngine.AnimationEvent on purpose, so it stays in the global namespace.
/// </summary>
public class AnimationEvent : MonoBehaviour
{
	Player m_Player = null;

	public void SetPlayer(Player player)
	{
		m_Player = player;
	}

	// 클립 이벤트: 무기 휘두르기 이펙트 켜기/끄기 (1 = 켜기)
	void SwingEffect(int show)
	{
		if (m_Player == null)
			return;

		m_Player.ShowSwingEffect(show != 0);
	}
}

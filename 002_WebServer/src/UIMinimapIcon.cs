using UnityEngine;

/// <summary>
/// Marker of a unit on the minimap. It follows the unit's map position (x, z) scaled by
/// m_Scale, in green for my unit, blue for my team and red for the other team. The Player
/// destroys it with the unit.
/// </summary>
public class UIMinimapIcon : MonoBehaviour
{
	public UISprite m_Icon;
	public float m_Scale = 1.0f;

	Player m_Player = null;

	public void InitData(Player player)
	{
		m_Player = player;

		if (player.m_Mob == GD.m_MyMob)
			m_Icon.color = FN.UNIT_COLOR_MYTEAMMONSTER;
		else if (GD.MyPlayer != null && player.m_Team == GD.MyPlayer.m_Team)
			m_Icon.color = FN.UNIT_COLOR_MYTEAMUSER;
		else
			m_Icon.color = FN.UNIT_COLOR_TNEMYUSER;

		UpdatePos();
	}

	void Update()
	{
		if (m_Player == null)
			return;

		UpdatePos();
	}

	void UpdatePos()
	{
		Vector3 pos = m_Player.GetTransFormLocalPos();
		transform.localPosition = new Vector3(pos.x * m_Scale, pos.z * m_Scale, 0);
	}
}

using UnityEngine;

/// <summary>
/// Visual of a tower unit. Animations go to the tower's own Animator, and the damage steps
/// (smoke, cracks) are shown in order as the HP falls, like BlockAttackSfx.
/// </summary>
public class TowerEvent : MonoBehaviour
{
	public GameObject[] m_DamageStep;

	Animator m_Animator = null;

	/// <summary>
	/// Binds the visual to its unit; only the Animator is needed for the visual itself.
	/// </summary>
	public void CreateEvent(ushort mob, uint createTime, int team, GameObject unit, Animator animator, AIProc ai)
	{
		m_Animator = animator;
		if (m_Animator != null)
			m_Animator.SetBool("MyKill", false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		PlayAnimation(Player.ANIMATION.eIdle1, true);
	}

	public void UpdateHP(int hp, int maxHp)
	{
		if (m_DamageStep == null || m_DamageStep.Length == 0)
			return;

		float lost = 1.0f;
		if (maxHp > 0)
			lost = (float)(maxHp - hp) / maxHp;

		int step = (int)(lost * (m_DamageStep.Length + 1)) - 1;
		for (int i = 0; i < m_DamageStep.Length; i++)
		{
			if (m_DamageStep[i] != null)
				m_DamageStep[i].SetActive(i <= step);
		}
	}

	// 내가 부순 타워는 무너지는 연출이 다르다.
	public void SetKiller(ushort killer)
	{
		if (m_Animator != null)
			m_Animator.SetBool("MyKill", killer == GD.m_MyMob);
	}

	/// <summary>
	/// anicancel restarts the clip even when the same state is already playing.
	/// </summary>
	public void PlayAnimation(Player.ANIMATION ani, bool anicancel)
	{
		if (m_Animator == null)
			return;

		m_Animator.SetInteger("State", (int)ani);
		if (anicancel)
			m_Animator.ForceStateNormalizedTime(0.0f);
	}
}

using UnityEngine;

/// <summary>
/// Swing effect on a weapon. It plays the effect state that matches the attack animation, with
/// the weapon's animation type as the Animator's "Weapon" value.
/// </summary>
public class AnimationSfx : MonoBehaviour
{
	Animator m_Animator = null;

	void Awake()
	{
		m_Animator = GetComponent<Animator>();
	}

	public void PlaySfx(int weapon, Player.ANIMATION ani)
	{
		if (m_Animator == null)
			m_Animator = GetComponent<Animator>();

		if (m_Animator == null)
			return;

		m_Animator.SetInteger("Weapon", weapon);
		m_Animator.SetInteger("State", (int)ani);
		// 같은 공격이 이어져도 처음부터 다시 재생
		m_Animator.ForceStateNormalizedTime(0.0f);
	}
}

using UnityEngine;

/// <summary>
/// Crack shown on a block being mined. It keeps the block's remaining HP; the crack steps are
/// shown in order as the HP falls (step k of n shows once (k+1)/(n+1) of the HP is gone).
/// </summary>
public class BlockAttackSfx : MonoBehaviour
{
	public GameObject[] m_CrackStep;

	short m_HP = 0;
	short m_MaxHP = 0;

	public void InitHP(short hp, short maxHp)
	{
		m_MaxHP = maxHp;
		SetHP(hp);
	}

	public void SetHP(short hp)
	{
		m_HP = hp;
		UpdateCrack();
	}

	public short GetHP()
	{
		return m_HP;
	}

	void UpdateCrack()
	{
		if (m_CrackStep == null || m_CrackStep.Length == 0)
			return;

		float lost = 1.0f;
		if (m_MaxHP > 0)
			lost = (float)(m_MaxHP - m_HP) / m_MaxHP;

		int step = (int)(lost * (m_CrackStep.Length + 1)) - 1;
		for (int i = 0; i < m_CrackStep.Length; i++)
		{
			if (m_CrackStep[i] != null)
				m_CrackStep[i].SetActive(i == step);
		}
	}
}

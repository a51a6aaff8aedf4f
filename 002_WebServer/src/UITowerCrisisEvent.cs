/*
 * Pulses the sprite's alpha once per second while the bound unit has a hit time or imprint set,
 * and keeps it at 0 otherwise; only the first unit passed to SetTowerUnit is kept.
 */
using UnityEngine;

public class UITowerCrisisEvent : MonoBehaviour {
	
	private UISprite m_Sprite;

	private Player			m_TowerUnit;

	void Awake()
	{	
		if(m_Sprite == null)
			m_Sprite = GetComponent<UISprite>();
	}

	public void SetTowerUnit(Player unit)
	{
		if(m_TowerUnit != null)
			return;

		m_TowerUnit = unit;
	}
	
	public void SetValue( float value ) 
	{
		if(m_Sprite == null)
			m_Sprite = GetComponent<UISprite>();

        m_Sprite.fillAmount = value;	
	}

	void Update()
	{
		if(m_TowerUnit == null)
			return;

		if(m_TowerUnit.m_HitTime != 0 || m_TowerUnit.m_ImprintMob != 0)
		{

			// The pulse is a triangle wave: fraction .25 gives 0.5, and .75 gives 1.5, folded back
			// to 0.5.
			float lp = Time.time - Mathf.Floor(Time.time);	// 0-1
					lp *= 2;	// 0-2

			if(lp > 1){	lp = 2-lp;}	// 0-1

			m_Sprite.alpha = lp;
		}
		else
		{
			m_Sprite.alpha = 0;
		}
		
		
	}

}

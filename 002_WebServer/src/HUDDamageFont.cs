using UnityEngine;

/// <summary>
/// Floating number over a unit (damage, or exp gained). It rises and fades for m_LifeTime
/// seconds, as UIDamage's label does, then goes back to the object pool. The object is reused,
/// so HUDbuild restarts it.
/// </summary>
public class HUDDamageFont : UIDamage
{
	public HUDDamageFont()
	{
		m_RiseSpeed = 1.0f;
	}

	public void HUDbuild()
	{
		Rise(transform);
	}

	/// <summary>
	/// A positive maxHP marks a gain, shown with "+"; 0 shows plain damage. The colour is the
	/// prefab's.
	/// </summary>
	public void OnDamageDisplay(int maxHP, int value)
	{
		if (maxHP > 0)
			m_Label.text = string.Format("+{0}", value);
		else
			m_Label.text = value.ToString();
	}
}

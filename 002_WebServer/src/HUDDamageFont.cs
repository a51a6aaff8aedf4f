using UnityEngine;

/// <summary>
/// Floating number over a unit (damage, or exp gained). It rises and fades for m_LifeTime
/// seconds, then goes back to the object pool. The object is reused, so HUDbuild restarts it.
/// </summary>
public class HUDDamageFont : MonoBehaviour
{
	public UILabel m_Label;
	public float m_LifeTime = 1.0f;
	public float m_RiseSpeed = 1.0f;

	float m_StartTime = 0;
	bool m_Play = false;
	Vector3 m_StartPos;

	public void HUDbuild()
	{
		m_StartTime = Time.time;
		m_Play = true;
		m_StartPos = transform.localPosition;
		m_Label.alpha = 1.0f;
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

	void Update()
	{
		if (!m_Play)
			return;

		float t = (Time.time - m_StartTime) / m_LifeTime;
		if (t >= 1.0f)
		{
			m_Play = false;
			FN.DestroyObject(gameObject);
			return;
		}

		transform.localPosition = m_StartPos + Vector3.up * (t * m_LifeTime * m_RiseSpeed);
		m_Label.alpha = 1.0f - t;
	}
}

using UnityEngine;

/// <summary>
/// Damage taken by my unit, shown on the HUD. The label rises and fades for m_LifeTime seconds,
/// then goes back to the object pool. UIGetExp and HUDDamageFont show theirs the same way.
/// </summary>
public class UIDamage : MonoBehaviour
{
	public UILabel m_Label;
	public float m_LifeTime = 1.0f;
	public float m_RiseSpeed = 100.0f;

	float m_StartTime = 0;
	bool m_Play = false;
	Transform m_Rising;
	Vector3 m_StartPos;

	public void SetDamage(int damage)
	{
		Play(string.Format("-{0}", damage));
	}

	protected void Play(string text)
	{
		m_Label.text = text;
		m_Label.transform.localPosition = Vector3.zero;
		Rise(m_Label.transform);
	}

	/// <summary>
	/// Starts the rise again, of the given transform from where it stands now, the label opaque.
	/// </summary>
	protected void Rise(Transform rising)
	{
		m_Rising = rising;
		m_StartPos = rising.localPosition;
		m_Label.alpha = 1.0f;
		m_StartTime = Time.time;
		m_Play = true;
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

		m_Rising.localPosition = m_StartPos + Vector3.up * (t * m_LifeTime * m_RiseSpeed);
		m_Label.alpha = 1.0f - t;
	}
}

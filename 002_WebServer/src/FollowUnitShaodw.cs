/*
 * Caches its own transform in Awake and holds a unit transform set through SetUnitTransform.
 */
using UnityEngine;

public class FollowUnitShaodw : MonoBehaviour
{
	private Transform m_Trans;

	private Transform m_TransUnit;

	private void Awake()
	{
		m_Trans = base.transform;
	}

	public void SetUnitTransform(Transform transUnit)
	{
		m_TransUnit = transUnit;
	}

	private void Update()
	{
	}
}

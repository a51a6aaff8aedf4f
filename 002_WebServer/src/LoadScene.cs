/*
 * Fades this object's UIPanel from opaque to clear over half a second, then hides the object and
 * asks LobbyManager to load the scene; re-enabling restarts the fade.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {

	private UIPanel m_Panel;
	private float m_ActiveTime;

	// Use this for initialization
	void Start () {
		m_Panel = this.gameObject.GetComponent<UIPanel>();
		if( null == m_Panel )
		{
			this.gameObject.SetActive(false);
		}

		m_ActiveTime = Time.time;
	}

	// Update is called once per frame
	void Update () {
		float a = ( Time.time -  m_ActiveTime) * 2f;
		if( a > 1f )
		{
			a = 1f;
			this.gameObject.SetActive(false);
			LobbyManager.Inst().LoadScene ();
		}

		if( null != m_Panel )
		{
			m_Panel.alpha = 1f - a;
		}
	}

	void OnEnable()
	{
		m_ActiveTime = Time.time;
	}
}

using UnityEngine;

/// <summary>
/// Placeholder admin inventory row with no behaviour.
/// </summary>
public class UIAdminInvenItem : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

/*
 * Finds and caches the scene's LobbyManager once, when the friend screen starts.
 */
using UnityEngine;

public class SceneFriend : MonoBehaviour
{	
	private LobbyManager _parent;

	#region UNITY
	private void Start()
	{
		InitScene();
	}
	#endregion

	#region UI
	void InitScene()
	{
		if (_parent == null)
		{
			_parent = FindObjectOfType(typeof(LobbyManager)) as LobbyManager;
		}
	}
	#endregion
}

// The LobbyScene description (see Scenes.cs).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterLobbyScene()
	{
		// ShowPage indexes five pages and their buttons.
		ObjectDescription lobby = new ObjectDescription("LobbyManager", typeof(LobbyManager));
		lobby.arrayLengths = new Dictionary<string, int>
		{
			{ "m_RobyActiveBtn", 5 },
			{ "m_RobyUnActiveBtn", 5 },
			{ "m_RobyPage", 5 },
		};
		Engine.RegisterScene("LobbyScene", lobby);
	}
}

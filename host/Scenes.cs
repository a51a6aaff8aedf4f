// Scene and prefab descriptions: they stand in for the game's Unity scene and prefab files, which are
// not here. Each lists root objects with their scripts, the child objects the code finds by name, and
// the lengths of serialized arrays the code indexes; the engine stand-in fills every other serialized
// field with a blank child named after it.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		RegisterUpdateScene();
		RegisterTutorialScene();
		RegisterLobbyScene();
		RegisterGamePlayScene();
		RegisterAdminScene();
	}

	// Each of these is written in its own file, Scene<Name>.cs.
	static partial void RegisterTutorialScene();
	static partial void RegisterLobbyScene();
	static partial void RegisterGamePlayScene();
	static partial void RegisterAdminScene();

	static void RegisterUpdateScene()
	{
		// AssetUpdate and LoginManager share the start scene (JOBS-start-login-admin.md §0). Every object
		// LoginManager looks up with GameObject.Find is one of its serialized fields, looked up only when
		// the field is empty, which a built scene never leaves it.
		Engine.RegisterScene("UpdateScene",
			new ObjectDescription("AssetUpdate", typeof(AssetUpdate)),
			new ObjectDescription("LoginManager", typeof(LoginManager)));

		// The start and the login load no prefab by name: their Resources.Load calls are the two terms
		// texts (TextAssets from 002_WebServer/Resources).
	}
}

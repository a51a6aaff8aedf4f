// Scene and prefab descriptions: they stand in for the game's Unity scene and prefab files, which are
// not here. Each lists root objects with their scripts, the child objects the code finds by name, and
// the lengths of serialized arrays the code indexes; the engine stand-in fills every other serialized
// field with a blank child named after it.
using System;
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
		// the field is empty, which a built scene never leaves it. The popups and the loading mark start
		// hidden, as the scene keeps them until the code shows them, each with its labels inside; so do
		// the terms checkmarks (unticked). The update page holds its count, the login page the sign-up
		// panel and the returning player's view.
		ObjectDescription update = new ObjectDescription("AssetUpdate", typeof(AssetUpdate));
		update.children = new[] { Hidden("m_ReEventPopup", Named("m_ReEventPopupMsg")) };
		ObjectDescription login = new ObjectDescription("LoginManager", typeof(LoginManager));
		login.children = new[]
		{
			Children("m_UpdatePage", Named("m_UpdateStateLabel")),
			Children("m_LoginPage", Named("m_NewAccount"), Children("m_LoginUser", Named("m_LoginButton", "m_LoginMessage"))),
			Hidden("uiLoading"),
			Hidden("m_NetworkError", Named("m_NetworkErrorLabel")),
			Hidden("m_UpdateStroe"),
			Hidden("m_NoticeUI"),
			Hidden("m_PopUpAgreement", Named("m_AgreementInfo", "m_Agreementindividual"),
				Hidden("m_PopUpAgreementGameInfoCheck"), Hidden("m_PopUpAgreementIndividualCheck")),
			Hidden("m_PopupJoinSelect", Named("m_PopupName", "m_PopupTrophy")),
		};
		Engine.RegisterScene("UpdateScene", update, login);

		// The start and the login load no prefab by name: their Resources.Load calls are the two terms
		// texts (TextAssets from 002_WebServer/Resources).

		static ObjectDescription Children(string name, params object[] children)
		{
			ObjectDescription d = new ObjectDescription(name);
			List<ObjectDescription> list = new List<ObjectDescription>();
			foreach (object child in children)
			{
				if (child is ObjectDescription one)
					list.Add(one);
				else
					list.AddRange((ObjectDescription[])child);
			}
			d.children = list.ToArray();
			return d;
		}

		static ObjectDescription Hidden(string name, params object[] children)
		{
			ObjectDescription d = Children(name, children);
			d.active = false;
			return d;
		}

		// Objects the fields of those names are wired to (the engine adds each field's component).
		static ObjectDescription[] Named(params string[] names)
		{
			return Array.ConvertAll(names, n => new ObjectDescription(n));
		}
	}
}

// Scene and prefab descriptions: they stand in for the game's Unity scene and prefab files, which are
// not here. Each lists root objects with their scripts, the child objects the code finds by name, and
// the lengths of serialized arrays the code indexes; the engine stand-in fills every other serialized
// field with a blank child named after it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// The project's layers (its settings): every name the code asks for but "Invincibility".
	public static readonly string[] Layers = { "Unit", "Unit_item", "TileData", "TileWall", "Versus1", "Versus2", "Versus3", "Versus1Over", "Versus2Over" };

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
		// AssetUpdate and LoginManager share the start scene (UpdateScene). Every object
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
			Notice(),
			Hidden("m_PopUpAgreement", Named("m_AgreementInfo", "m_Agreementindividual"),
				Hidden("m_PopUpAgreementGameInfoCheck"), Hidden("m_PopUpAgreementIndividualCheck")),
			Hidden("m_PopupJoinSelect", Named("m_PopupName", "m_PopupTrophy")),
		};
		Engine.RegisterScene("UpdateScene", update, login);

		// The start and the login load no prefab by name: their Resources.Load calls are the two terms
		// texts (TextAssets from 002_WebServer/Resources).
	}

	// The maintenance notice (start and lobby): its title and message are the keys of the notice
	// file the code loads before it shows the notice.
	static ObjectDescription Notice()
	{
		return Hidden("m_NoticeUI", Localized("NoticeTitle", "notice_title"), Localized("NoticeMsg", "notice_msg"));
	}

	// The helpers the scene descriptions are written with.

	// An object wired to the field of that name, with its children (descriptions, or arrays of them).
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

	// The same, hidden at the start, as the scene keeps its popups.
	static ObjectDescription Hidden(string name, params object[] children)
	{
		return Hide(Children(name, children));
	}

	static ObjectDescription Hide(ObjectDescription d)
	{
		d.active = false;
		return d;
	}

	// An object with scripts (Type arguments) and children.
	static ObjectDescription Script(string name, params object[] parts)
	{
		List<Type> scripts = new List<Type>();
		List<object> children = new List<object>();
		foreach (object part in parts)
		{
			if (part is Type t)
				scripts.Add(t);
			else
				children.Add(part);
		}
		ObjectDescription d = Children(name, children.ToArray());
		d.scripts = scripts.ToArray();
		return d;
	}

	// A label that shows the text of its key (the key the scene gives it, else its own text).
	static ObjectDescription Localized(string name, string key = null)
	{
		ObjectDescription d = new ObjectDescription(name, typeof(UILabel), typeof(UILocalize));
		if (key != null)
			d.values = new Dictionary<string, object> { { "UILocalize.key", key } };
		return d;
	}

	// Objects the fields of those names are wired to (the engine adds each field's component).
	static ObjectDescription[] Named(params string[] names)
	{
		return Array.ConvertAll(names, n => new ObjectDescription(n));
	}

	// The elements of a serialized array, as the engine names them (field_0, field_1, ...).
	static ObjectDescription[] Numbered(string field, int count)
	{
		ObjectDescription[] items = new ObjectDescription[count];
		for (int i = 0; i < count; i++)
			items[i] = new ObjectDescription(field + "_" + i);
		return items;
	}
}

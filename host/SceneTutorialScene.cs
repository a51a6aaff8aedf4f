// The TutorialScene description (see Scenes.cs): the offline first match, where TutorialManager plays
// the battle server's part for the battle scripts (GameManager, UIManager, the voxel world).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterTutorialScene()
	{
		// GameManager and TutorialManager turn and place the main camera's parent (Camera.main is the
		// first enabled camera, made before the clear camera); the point blocks are picked from looks
		// with the camera.
		ObjectDescription camera = new ObjectDescription("Main Camera", typeof(Camera));
		camera.children = new[] { new ObjectDescription("m_TransCamPickTile"), new ObjectDescription("m_ClearCamer", typeof(Camera)) };
		ObjectDescription manager = new ObjectDescription("GameManager", typeof(GameManager));
		manager.children = new[] { new ObjectDescription("CameraRig") { children = new[] { camera } } };

		// The battle UI, set for the tutorial (m_bTutorial): no server, and its game page stays hidden,
		// the tutorial showing its own HUD parts instead (the camera drag area, the move stick, ...). Awake looks up the MP and material labels
		// and the six shortcut cool-down sprites by name; the tower gauges blink on their sprites; the
		// popups start hidden.
		List<ObjectDescription> ui = new List<ObjectDescription>
		{
			new ObjectDescription("UserStateMpProgressBar", typeof(UISlider)),
			new ObjectDescription("UserStateMpLabel", typeof(UILabel)),
			new ObjectDescription("UserStateMaterialLabel", typeof(UILabel)),
			new ObjectDescription("m_GameTip", typeof(UILabel), typeof(UILocalize)),
			Hidden("m_ReviveUI", typeof(UIRevive)),
			Hidden("m_WarResult", typeof(UIWarResult)),
			Hidden("m_GameScene"),
		};
		for (int i = 1; i <= 6; i++)
			ui.Add(new ObjectDescription("ShortCutNameCool" + i, typeof(UISprite)));
		foreach (string crisis in new[] { "m_TowerCrisisEvent_0", "m_TowerCrisisEvent_1", "m_TowerCrisisEvent_2", "m_TowerHPHit1", "m_TowerHPHit2" })
			ui.Add(new ObjectDescription(crisis, typeof(UISprite), typeof(UITowerCrisisEvent)));
		foreach (string popup in new[] { "m_PopupReConnect", "m_PopupCloseUser", "m_ServerDisconnect", "m_GameServerConnectError",
			"m_GameServerConnectFalse", "m_ErrorGameRoom", "m_MapNamePopup", "m_ServerStateObject", "m_MsgStatePingObject",
			"m_MsgStateObject", "m_TowerMessage", "m_IntrudeMessage", "m_GetMaterialsObject", "m_FullMPObject", "m_PrimiumBoostCoin",
			"m_PrimiumBoostTrophyWin", "m_PrimiumBoostTrophyLose", "m_TowerHPSfxSprite1", "m_TowerHPSfxSprite2", "m_UnitTargetCorssObject",
			"m_UserOping", "m_WarMode1", "m_WarMode2", "m_Imprint", "m_ImprintBtn", "m_SelectTarget", "m_UserMessage", "m_TimeOut", "m_PlayInfo" })
			ui.Add(Hidden(popup));
		ObjectDescription uiManager = new ObjectDescription("UIManager", typeof(UIManager)) { children = ui.ToArray() };
		uiManager.values = new Dictionary<string, object> { { "m_bTutorial", true } };
		uiManager.arrayLengths = new Dictionary<string, int>
		{
			{ "m_UserLabel", 16 }, { "m_UserOpingLabel", 16 }, { "m_SpotVersusSprite", 3 }, { "m_TowerCrisisEvent", 3 },
			{ "m_ShortCut", 6 }, { "m_ShortCutBg", 6 },
		};

		// The tutorial's message box (a tap on it is MessageBoxEvent), its pointing cursors and the
		// HUD parts it shows step by step: the move stick, the attack button, the weapon switch and
		// the card bar.
		ObjectDescription tutorial = new ObjectDescription("TutorialManager", typeof(TutorialManager));
		tutorial.children = new[]
		{
			Hidden("m_MsgBox", new ObjectDescription("m_MsgBoxMessage", typeof(UILabel), typeof(UILocalize))),
			Hidden("m_GameUI", new ObjectDescription("CamView", typeof(CamViewEvent))),
			Hidden("m_MoveUI", new ObjectDescription("JoyStick", typeof(JoyStickEvent))),
			Hidden("m_AttackUI", new ObjectDescription("AttackButton", typeof(AttackEvent))),
			Hidden("m_WeaponChangeUI"),
			Hidden("m_GoldCardUI"),
			Hidden("m_CursorEvent1"), Hidden("m_CursorEvent2"), Hidden("m_CursorEvent3_1"), Hidden("m_CursorEvent3_2"),
			Hidden("m_CursorEvent4"), Hidden("m_CursorEvent5"), Hidden("m_BoxSfx"),
		};

		Engine.RegisterScene("TutorialScene", manager,
			new ObjectDescription("WorldGeneraterManager", typeof(WorldGeneraterManager)),
			uiManager, tutorial);

		// The tile meshes of the voxel world (its corners, the units and the rest the battle scripts
		// load are in SceneGamePlayScene.cs).
		foreach (string cube in new[] { "CubeBase", "CubeWater" })
			Engine.RegisterPrefab("Cube/" + cube, new ObjectDescription(cube, typeof(MeshFilter), typeof(MeshRenderer)));

		static ObjectDescription Hidden(string name, params object[] content)
		{
			ObjectDescription d = new ObjectDescription(name);
			List<Type> scripts = new List<Type>();
			List<ObjectDescription> children = new List<ObjectDescription>();
			foreach (object o in content)
			{
				if (o is Type t)
					scripts.Add(t);
				else
					children.Add((ObjectDescription)o);
			}
			d.scripts = scripts.ToArray();
			d.children = children.ToArray();
			d.active = false;
			return d;
		}
	}
}

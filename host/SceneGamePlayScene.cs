// The GamePlayScene description and the prefabs the battle loads by name (see Scenes.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterGamePlayScene()
	{
		// The loading page lists the players as they join (m_UserLabel, by slot).
		ObjectDescription loading = Children("m_LodingScene", Named("m_LodingLabel", "m_LodingBar", "m_MapNameLabel", "m_LodingStateLabel"),
			Localized("m_GameTip"), Numbered("m_UserLabel", 16));

		// The game page: the player's gauges and labels (three of them found by name), the move
		// stick, attack button and camera drag area, the card shortcuts (their cool-down sprites
		// found by name), the chat, the minimap, the recall gauge; Mode 1/2 shows the three flags
		// and the end countdown, Mode 3 the two base towers' HP. Pop-ups start hidden.
		List<ObjectDescription> cools = new List<ObjectDescription>();
		for (int i = 1; i <= 6; i++)
			cools.Add(new ObjectDescription("ShortCutNameCool" + i, typeof(UISprite)));
		ObjectDescription game = Children("m_GameScene",
			Named("m_MyUserLabel", "m_BattleLabel", "m_ExpLabel", "m_BattleExpSlider", "m_HPSlider", "m_HPOldSlider", "m_GamePlayTimeLabel",
				"m_AdmissionGold", "m_SummonCountLabel", "m_WeaponAttackTypeSprite", "m_AttackEventCool", "m_ChattMessage", "m_MinimapRoot",
				"m_UserMessagePanel", "m_PlayInfo", "m_DamageTrans", "m_ExpTrans", "m_SfxHPDest", "m_SfxGoldDest"),
			Children("m_TransUserStateMP", new ObjectDescription("UserStateMpProgressBar", typeof(UISlider)), new ObjectDescription("UserStateMpLabel", typeof(UILabel))),
			Children("m_TransUserStateMaterials", new ObjectDescription("UserStateMaterialLabel", typeof(UILabel))),
			new ObjectDescription("JoyStick", typeof(JoyStickEvent)),
			new ObjectDescription("AttackButton", typeof(AttackEvent)),
			new ObjectDescription("CamView", typeof(CamViewEvent)),
			Numbered("m_ShortCut", 6), Numbered("m_ShortCutBg", 6), cools.ToArray(),
			Children("m_UnitTargetCorssObject", Named("m_UnitTargetCorss", "m_UnitTargetCorsshair")),
			Children("m_RecallBar", Named("m_RecalLabel")), Named("m_RecallCoolSprite", "m_RecallCoolLabel"),
			Hidden("m_WarMode1", Crisis("m_TowerCrisisEvent_0"), Crisis("m_TowerCrisisEvent_1"), Crisis("m_TowerCrisisEvent_2"),
				Numbered("m_SpotVersusSprite", 3), Named("m_TowerTime")),
			Hidden("m_WarMode2", Named("m_TowerHP1", "m_TowerHPSprite1", "m_TowerHPRegenSfxSprite1"), Hidden("m_TowerHPSfxSprite1"), Crisis("m_TowerHPHit1"),
				Named("m_TowerHP2", "m_TowerHPSprite2", "m_TowerHPRegenSfxSprite2"), Hidden("m_TowerHPSfxSprite2"), Crisis("m_TowerHPHit2")),
			Hidden("m_SelectTarget", Named("m_SelectTargetHp")),
			Hidden("m_Imprint", Named("m_ImprintBar", "m_ImprintTime")), Hidden("m_ImprintBtn"),
			Hidden("m_UserOping", Numbered("m_UserOpingLabel", 16)),
			Hidden("m_MsgStateObject"), Hidden("m_MsgStatePingObject"), Hidden("m_GetMaterialsObject"), Hidden("m_FullMPObject"),
			Hidden("m_TowerMessage"), Hidden("m_IntrudeMessage"));

		// The revive page and the result board start hidden. The board: gold and trophies, the
		// time-out or conquest banner, and the score table (eight rows a team) behind its button.
		ObjectDescription revive = Hide(Script("m_ReviveUI", typeof(UIRevive)));
		List<ObjectDescription> rows = new List<ObjectDescription>();
		foreach (string team in new[] { "A", "B" })
		{
			for (int i = 0; i < 8; i++)
				rows.Add(Children("m_WarTeam" + team + "Member_" + i, Named("m_WarTeam" + team + "Name_" + i, "m_WarTeam" + team + "Kill_" + i,
					"m_WarTeam" + team + "Deah_" + i, "m_WarTeam" + team + "Contri_" + i)));
		}
		ObjectDescription result = Hide(Script("m_WarResult", typeof(UIWarResult), Named("m_Gold", "m_Trophy", "m_Box"),
			Hidden("m_PrimiumBoostCoin"), Hidden("m_PrimiumBoostTrophyWin"), Hidden("m_PrimiumBoostTrophyLose"),
			Children("m_TimeOut", Named("m_ATeamScore", "m_BTeamScore"), Hidden("m_WarTimeOutResult", Hidden("m_WarTimeOutWin"), Hidden("m_WarTimeOutLose"), Hidden("m_WarTimeOutDraw"))),
			Children("m_TowerConquest", Hidden("m_WarConquestOutWin"), Hidden("m_WarConquestOutLose")),
			Hidden("m_WarBoard", rows.ToArray(), Numbered("m_WinResult", 3), Named("m_MyPoint", "m_MVP"))));
		result.arrayLengths = new Dictionary<string, int>
		{
			{ "m_WarTeamAMember", 8 }, { "m_WarTeamAName", 8 }, { "m_WarTeamAKill", 8 }, { "m_WarTeamADeah", 8 }, { "m_WarTeamAContri", 8 },
			{ "m_WarTeamBMember", 8 }, { "m_WarTeamBName", 8 }, { "m_WarTeamBKill", 8 }, { "m_WarTeamBDeah", 8 }, { "m_WarTeamBContri", 8 },
			{ "m_WinResult", 3 },
		};

		ObjectDescription ui = Script("UIManager", typeof(UIManager), loading, game, revive, result,
			Children("m_GameStartObject", Named("m_GameStartMessage")), Hidden("m_TimeOut"),
			Hidden("m_PopupReConnect"), Hidden("m_PopupCloseUser"), Hidden("m_ServerDisconnect"), Hidden("m_ServerStateObject"),
			Hidden("m_GameServerConnectError"), Hidden("m_GameServerConnectFalse"), Hidden("m_ErrorGameRoom", Named("m_ErrorGameRoomLabel")),
			Hidden("m_MapNamePopup"));
		ui.arrayLengths = new Dictionary<string, int>
		{
			{ "m_UserLabel", 16 }, { "m_UserOpingLabel", 16 }, { "m_SpotVersusSprite", 3 }, { "m_TowerCrisisEvent", 3 },
			{ "m_ShortCut", 6 }, { "m_ShortCutBg", 6 },
		};

		// GameManager turns and places the main camera's parent (Camera.main is the first enabled
		// camera, made before the clear camera); the point it picks blocks from looks with the camera.
		ObjectDescription manager = Script("GameManager", typeof(GameManager), Children("CameraRig",
			Script("Main Camera", typeof(Camera), new ObjectDescription("m_TransCamPickTile"), new ObjectDescription("m_ClearCamer", typeof(Camera)))));

		Engine.RegisterScene("GamePlayScene",
			manager,
			new ObjectDescription("WorldGeneraterManager", typeof(WorldGeneraterManager)),
			ui);

		// Every unit: a Player with its controller and collider, no AI until a monster gets one, and
		// its name plate (the mark of my own unit hidden). Users wear the warrior skeleton, whose
		// spine and hand bones the equipment hangs on.
		ObjectDescription player = Script("BasePlayer", typeof(CharacterController), typeof(BoxCollider), typeof(Player),
			Script("m_HUD", typeof(HUDInformation), Hidden("m_MyUnit")));
		player.links = new Dictionary<string, string> { { "m_AIProc", null } };
		Engine.RegisterPrefab("BasePlayer", player);
		Engine.RegisterPrefab("Unit/Base/warrior_base", Script("warrior_base", typeof(Animator), typeof(AnimationEvent),
			Bone("Bip001", 0f, 0.9f, 0f, Bone("Bip001 Spine", 0f, 0.1f, 0f, Bone("Dummy_weaponequip", 0f, 0.3f, -0.2f), Bone("Bip001 R Hand", 0.3f, 0.2f, 0.3f)))));
		// A weapon is a mesh under the hand bone it is held by; a ranged one shoots from its fire point.
		foreach (string weapon in new[] { "sword_01", "axe_01", "bow_01", "gun_01" })
		{
			ObjectDescription mesh = new ObjectDescription(weapon, typeof(MeshFilter), typeof(MeshRenderer));
			if (weapon == "bow_01" || weapon == "gun_01")
				mesh.children = new[] { Bone("fire", 0f, 0f, 0.3f) };
			Engine.RegisterPrefab("Unit/" + weapon, Children(weapon, Children("Bip001 R Hand", mesh)));
		}

		// Towers carry their visual's events.
		foreach (string tower in new[] { "tower_blue", "tower_red", "tower_non" })
			Engine.RegisterPrefab("NPC/" + tower, new ObjectDescription(tower, typeof(Animator), typeof(TowerEvent)));

		// The HUD's minimap marks and card shortcuts.
		Engine.RegisterPrefab("UI/game/MinimapIcon", new ObjectDescription("MinimapIcon", typeof(UIMinimapIcon)));
		Engine.RegisterPrefab("UI/game/ui_card_Shortcut", new ObjectDescription("ui_card_Shortcut", typeof(UICardShortcut)));

		// The numbers a hit or gained exp shows over a unit, and my unit's damage taken and exp gained
		// on the HUD (under m_DamageTrans and m_ExpTrans): each script's label.
		foreach (string font in new[] { "DamageFont", "DamageCriFont", "ExpFont" })
			Engine.RegisterPrefab("UI/" + font, Script(font, typeof(HUDDamageFont), Named("m_Label")));
		Engine.RegisterPrefab("UI/game/UIDamage", Script("UIDamage", typeof(UIDamage), Named("m_Label")));
		Engine.RegisterPrefab("UI/game/UIGetExp", Script("UIGetExp", typeof(UIGetExp), Named("m_Label")));

		// A block being dug shows its cracks; a hit shows the block's texture.
		Engine.RegisterPrefab("HitBlock", new ObjectDescription("HitBlock", typeof(BlockAttackSfx)));
		Engine.RegisterPrefab("BoxHitSfx", new ObjectDescription("BoxHitSfx", typeof(MeshRenderer), typeof(BlockHitSfx)));

		// The voxel world's corner meshes.
		foreach (string corner in new[] { "CubeCornerLeft", "CubeCornerRight", "CubeCornerBack", "CubeCornerFront" })
			Engine.RegisterPrefab("Cube/" + corner, new ObjectDescription(corner, typeof(MeshFilter), typeof(MeshRenderer)));

		// A bone of a skeleton at its place in its parent.
		static ObjectDescription Bone(string name, float x, float y, float z, params object[] children)
		{
			ObjectDescription d = Children(name, children);
			d.position = new Vector3(x, y, z);
			return d;
		}

		// A tower gauge that blinks on its own sprite.
		static ObjectDescription Crisis(string name)
		{
			return new ObjectDescription(name, typeof(UISprite), typeof(UITowerCrisisEvent));
		}
	}
}

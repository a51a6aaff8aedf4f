// The LobbyScene description (see Scenes.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the lobby's object tree under a LobbyManager root with the Scenes.cs helpers,
	/// registers it as "LobbyScene", then registers the prefabs the lobby loads by path. Register
	/// calls it after RegisterTutorialScene and before RegisterGamePlayScene.
	/// </summary>
	static partial void RegisterLobbyScene()
	{
		// The lobby UI under m_RootScene: five pages (0 lobby, 1 equipment, 2 card, 3 friend, 4 shop),
		// each page's scene script inside it, so a page's script runs only while ShowPage shows it.
		ObjectDescription sceneLobby = Script("SceneLobby", typeof(SceneLobby),
			Hidden("m_BoxPopup", Named("m_BoxPoBox", "m_BoxPoName", "m_BoxPoArena", "m_BoxPoCardtotal", "m_BoxPoCard1",
				"m_BoxPoCard1Icon", "m_BoxPoCard2", "m_BoxPoCard2Icon", "m_BoxPoGold", "m_BoxPoPrimiumBoost", "m_AdsViewBtn"),
				Children("m_BoxPoOpen", Named("m_BoxPoOpen_time", "m_BoxPoOpen_price")),
				Children("m_BoxPoOpening", Named("m_BoxPoOpening_opencheck"),
					Children("m_BoxPoOpening_remain", Named("m_BoxPoOpening_remain_time")))),
			Hidden("m_SystemNoticeObj", Named("m_SystemNotice")),
			Hidden("m_LimitBtn", Named("m_LinitTimeLobbyLabel")),
			Hidden("m_PrimiumBoostIcon", Named("m_PrimiumBoostTimeLabel")),
			Hidden("popupRank"),
			Hidden("popupProfile", Children("m_ProfilePage", Named("m_NickName", "m_GradeIcon", "m_Trophy", "m_MaxTrophy", "m_MaxWin",
				"m_MaxKill", "m_MaxMVP"), Localized("m_GradeName")), Children("m_AchievementPage", Named("m_AccomplishRoot"))),
			Hidden("popupRanking", Children("m_RankPage", Named("m_RankRoot", "m_MyRank")), Children("m_GradePage", Named("m_GradeRoot",
				"m_RewardPoint", "m_RewardAdmission", "m_RewardADCoin"), Localized("m_RewardName"))),
			Hidden("popupFreeCoin", Named("m_CoinLabel")), Localized("rankName"), Localized("popuprankName"),
			Hidden("tooltipTrophy"), Hidden("m_FreeBoxBG"), Hidden("m_FreeBoxBGOpen"), Hidden("m_MisssionStep1"), Hidden("m_MisssionStep2", Named("m_MisssionTime")));
		// The four war-box slots: a slot's box parts show with its box.
		for (int i = 0; i < 4; i++)
			Add(sceneLobby, Script("m_RewardBox_" + i, typeof(UIRewardBox),
				Named("m_Empty"), Children("m_Box", Named("m_BoxSprite", "m_Arena", "m_TimeLabel", "m_Ready"))));
		// The length must match the loop above: four slots give the children m_RewardBox_0 to
		// m_RewardBox_3, which is the field_i naming that Numbered uses. Change the loop count and
		// this length together.
		sceneLobby.arrayLengths = new Dictionary<string, int> { { "m_RewardBox", 4 } };

		// Numbered builds the icon rows (for example m_PopupCrystalIcon_0 to _5). The tabs are
		// written out as m_MenuPage_0 to _4 by hand, so they follow the same naming.
		ObjectDescription shop = Script("m_Shop", typeof(SceneShop),
			Hidden("m_PopupCardRefresh", Named("m_PopupCardRefreshDiamondLabel")),
			Hidden("m_PopupCrystal", Named("m_PopupCrystalCount", "m_PopupCrystalPrice"), Numbered("m_PopupCrystalIcon", 6)),
			Hidden("m_PopupCoin", Named("m_PopupCoinCount", "m_PopupPrice"), Numbered("m_PopupIcon", 6)),
			Hidden("m_PopupBuy", Named("m_PopupEquipCard", "m_PopupMonsterCard", "m_PopupOneCnt", "m_PopupOnePrice",
				"m_PopupAllCnt", "m_PopupAllPrice", "m_PopupBuyCnt")),
			Hidden("m_PopupBox", Named("m_PopupboxName", "m_PopupboxArena", "m_PopupboxPrice", "m_PopupboxCardTotal",
				"m_PopupboxCard1Icon", "m_PopupboxCard1Cnt", "m_PopupboxCard2Icon", "m_PopupboxCard2Cnt", "m_PopupboxGoldCnt",
				"m_popupboxBox")),
			Hidden("m_PopupError1"),
			// The five tabs (0 premium, 1 card, 2 box, 3 crystal, 4 coin), each with its own figures.
			Hidden("m_MenuPage_0", Numbered("m_PremiumBoostPriceLabel", 2), Named("m_PremiumBoostTimeLabel")),
			Hidden("m_MenuPage_1", Numbered("m_equipItem", 2), Numbered("m_EquipItemPrice", 2), Numbered("m_equipItemSoldout", 2),
				Numbered("m_carditem", 2), Numbered("m_carditemPrice", 2), Numbered("m_carditemSoldout", 2), Numbered("m_ShopCardList", 4),
				Named("m_CardRefreshDiamondLabel", "m_CardTabTime")),
			Hidden("m_MenuPage_2", Numbered("m_BoxArenaName", 3), Numbered("m_BoxPrice", 3)),
			Hidden("m_MenuPage_3", Numbered("m_GooglePriceLabel", 6)),
			Hidden("m_MenuPage_4", Numbered("m_CoinTabCoinCount", 6), Numbered("m_CoinTabJewelCount", 6)));
		// Each length repeats the count passed to Numbered above, such as 6 for
		// m_GooglePriceLabel. m_MenuPage is 5 because there are five hand-written m_MenuPage_i
		// children.
		shop.arrayLengths = new Dictionary<string, int>
		{
			{ "m_PremiumBoostPriceLabel", 2 }, { "m_PopupCrystalIcon", 6 }, { "m_PopupIcon", 6 },
			{ "m_equipItem", 2 }, { "m_EquipItemPrice", 2 }, { "m_equipItemSoldout", 2 },
			{ "m_carditem", 2 }, { "m_carditemPrice", 2 }, { "m_carditemSoldout", 2 }, { "m_ShopCardList", 4 },
			{ "m_BoxArenaName", 3 }, { "m_BoxPrice", 3 }, { "m_GooglePriceLabel", 6 }, { "m_MenuPage", 5 },
			{ "m_CoinTabCoinCount", 6 }, { "m_CoinTabJewelCount", 6 },
		};

		// Equipment and cards: each popup's field to its screen (_parent) and the screen's two
		// fields of one popup to that popup, as the scene wires them; tutorial marks and warnings hidden.
		ObjectDescription selectItem = Hide(Script("popupSelectItem", typeof(PopupSelectItem), Localized("selectItemName")));
		// Link paths are read from the described object, so ".." is the object that holds this
		// popup, here m_Equipment.
		selectItem.links = new Dictionary<string, string> { { "_parent", ".." } };
		// No elements are listed for these two arrays, so these lengths alone size them.
		selectItem.arrayLengths = new Dictionary<string, int> { { "PopupSelectItem.statSelectItem", 5 }, { "PopupSelectItem.nextStatSelectItem", 5 } };
		// Hidden at the start like the other popups; its five-element statCompare array is sized
		// on the next line.
		ObjectDescription compareItem = Hide(Script("popupCompareItem", typeof(PopupCompareItem)));
		compareItem.arrayLengths = new Dictionary<string, int> { { "PopupCompareItem.statCompare", 5 } };
		// Both popups are children of m_Equipment, so the links set on it below can name them
		// directly by child name.
		ObjectDescription equipment = Script("m_Equipment", typeof(SceneEquipment), selectItem, compareItem, ScrollView("itemPanel"),
			Hidden("lockMessage", Named("lockMessageLevel")), Hidden("m_TutorialLevelUp"), Hidden("m_TutorialPopupLevelUp1"),
			Hidden("m_TutorialPopupLevelUp2_1"), Hidden("m_TutorialPopupLevelUp2_2"));
		// These paths have no "..", so each resolves to a child of m_Equipment of that name.
		equipment.links = new Dictionary<string, string> { { "m_CompareItem", "popupCompareItem" }, { "m_SelectItem", "popupSelectItem" } };
		equipment.arrayLengths = new Dictionary<string, int>
		{
			{ "SceneEquipment.titleItemType", 8 }, { "SceneEquipment.statValue", 11 }, { "SceneEquipment.m_PopupstatValue", 11 },
			{ "SceneEquipment.m_PopupstatBar", 11 },
		};
		// It has the same name as the equipment popup, but it sits under m_Card. The card link
		// below therefore reaches this PopupSelectCard, not the PopupSelectItem.
		ObjectDescription selectCard = Hide(Script("popupSelectItem", typeof(PopupSelectCard)));
		selectCard.links = new Dictionary<string, string> { { "_parent", ".." } };
		selectCard.arrayLengths = new Dictionary<string, int> { { "PopupSelectCard.statValue", 8 } };
		// It holds selectCard so that both its "_parent" link and the m_SelectCard link on m_Card
		// resolve.
		ObjectDescription card = Script("m_Card", typeof(SceneCard), selectCard, ScrollView("itemPanel"),
			Hidden("lockMessage", Named("lockMessageLevel")), Hidden("popupSlotOpen", Named("btnSlotOpen", "slotOpenCost")),
			Hidden("popupSelectSlot", Named("uiSelectCardSlot_0", "uiSelectCardSlot_1", "uiSelectCardSlot_2", "uiSelectCardSlot_3",
				"uiSelectCardSlot_4", "uiSelectCardSlot_5")),
			Hidden("m_ManaMessageObj"), Hidden("m_TutorialSetSfx"), Hidden("m_TutorialSetMSG"));
		// The same kind of link as on m_Equipment. It resolves to the PopupSelectCard child built
		// above.
		card.links = new Dictionary<string, string> { { "m_SelectCard", "popupSelectItem" } };
		// Each slot array is 6 long, the same as the six uiSelectCardSlot_0 to _5 children of
		// popupSelectSlot.
		card.arrayLengths = new Dictionary<string, int>
		{
			{ "SceneCard.uiEquipCardSlot1", 6 }, { "SceneCard.uiEquipCardSlot2", 6 }, { "SceneCard.uiSelectCardSlot", 6 },
		};
		// The server list: three server groups (the ServerList table's 100, 200 and 300), each with its
		// name and its entry's label; the map list's item.
		ObjectDescription matching = Hide(Script("m_MachingScene", typeof(SceneMatching), Hidden("m_ChagneServerList",
			Children("m_ChagneServerListTrans_0", Named("m_ChagneServerListLabel_0")), Children("m_ChagneServerListTrans_1", Named("m_ChagneServerListLabel_1")),
			Children("m_ChagneServerListTrans_2", Named("m_ChagneServerListLabel_2"))), Hide(Script("m_MacahingMapItem", typeof(UIMachingMap))),
			Hidden("m_PopupCloseUser"), Hidden("m_VerstionPopup"), Hidden("m_GameStartLoding"), Hidden("m_GoLoby")));
		// 3 matches the three m_ChagneServerListTrans_i children and their labels. Adding a server
		// group means changing the children, these lengths and m_ServerName together.
		matching.arrayLengths = new Dictionary<string, int> { { "SceneMatching.m_ChagneServerListTrans", 3 }, { "SceneMatching.m_ChagneServerListLabel", 3 } };
		// One name per server group, in the same order as the _0, _1 and _2 entries.
		matching.values = new Dictionary<string, object> { { "m_ServerName", new[] { "Server 1", "Server 2", "Server 3" } } };
		// The server-full popup stays up after matching closes (ShowServerFull cancels it): it sits beside it.
		matching.links = new Dictionary<string, string> { { "SceneMatching.m_PopUpServerFull", "../m_PopUpServerFull" } };
		// A second SceneMatching with no children. Its other fields are left to the engine.
		ObjectDescription matchingTest = Hide(Script("m_MachingSceneTest", typeof(SceneMatching)));
		// This shares the same dictionary instance rather than a copy, so a change to one object's
		// values also shows on the other.
		matchingTest.values = matching.values;

		// Page 0 starts visible and pages 1 to 4 start hidden, so only the lobby page's script
		// runs at first. The five pages match the m_RobyPage length of 5 set on LobbyManager.
		ObjectDescription root = Children("m_RootScene",
			Children("m_RobyPage_0", sceneLobby, Named("m_AttendanceBtn")),
			Hidden("m_RobyPage_1", equipment),
			Hidden("m_RobyPage_2", card),
			Hidden("m_RobyPage_3", Script("SceneFriend", typeof(SceneFriend))),
			Hidden("m_RobyPage_4", shop));

		// Each day shows its gold, diamonds or box, and its stamp once claimed.
		ObjectDescription attendance = Hide(Script("m_PopupAttendance", typeof(PopupAttendance)));
		// Single-character days get an underscore and the others do not: "3" gives
		// m_AttendanceItem_3, while "5Day" gives m_AttendanceItem5Day. That makes twelve items in
		// all.
		foreach (string day in new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "5Day", "10Day" })
			Add(attendance, Script("m_AttendanceItem" + (day.Length == 1 ? "_" : "") + day, typeof(AttendanceItem),
				Hidden("m_Coin", Named("m_CoinLabel")), Hidden("m_Cash", Named("m_CashLabel")),
				Hidden("m_Box", Named("m_BoxRoot", "m_BoxPoName")), Hidden("StampOK"), Hidden("StampNo")));
		// 10 covers only the names _0 to _9. The 5Day and 10Day items do not follow the field_i
		// naming.
		attendance.arrayLengths = new Dictionary<string, int> { { "m_AttendanceItem", 10 } };
		// No state objects are listed. The six arrays below are sized to three elements each only
		// through their lengths.
		ObjectDescription launching = Hide(Script("m_LaunchingEvent", typeof(PopUpLaunchingEvent)));
		// The six arrays are m_EventState1 to m_EventState6, each 3 long.
		launching.arrayLengths = new Dictionary<string, int>
		{
			{ "m_EventState1", 3 }, { "m_EventState2", 3 }, { "m_EventState3", 3 },
			{ "m_EventState4", 3 }, { "m_EventState5", 3 }, { "m_EventState6", 3 },
		};

		// The loading fade needs its panel on the same object.
		ObjectDescription lobby = new ObjectDescription("LobbyManager", typeof(LobbyManager));
		// Assigning this array replaces the children outright. EscapeManager is appended later
		// with Add, so it must come after this assignment. m_PopUpServerFull is a sibling of
		// m_MachingScene here, which is what the "../m_PopUpServerFull" link needs.
		lobby.children = new[]
		{
			root,
			new ObjectDescription("m_SceneLoad", typeof(UIPanel), typeof(LoadScene)),
			Hidden("uiLoading"),
			Hide(Script("m_RewardScene", typeof(RewardScene))),
			Hidden("m_PopUpServerFull"),
			matching,
			matchingTest,
			Hide(Script("m_UpgradeScene", typeof(UpgradeScene))),
			attendance,
			launching,
			Hide(Script("m_PopupFreeReward", typeof(PopupFreeCoinReward))),
			Hidden("m_PopupMail", Localized("m_PopupMailTitle"), Localized("m_PopupMailMsg"), Named("m_PopupMailBoxRoot", "m_PopupMailBoxObject"),
				Children("m_PopupMailGold", Named("m_PopupMailGoldLabel")),
				Children("m_PopupMailDiamond", Named("m_PopupMailDiamondLabel")),
				Children("m_PopupMailCardItem", Named("m_PopupMailCardItemCard", "m_PopupMailCardItemEquip"))),
			Hidden("m_PopupPrimiumBox", Named("m_PopupPrimiumBoxBoxRoot")),
			Hidden("m_PopupLimit", Named("m_LinitTitle", "m_LinitMsg", "m_LinitBoxName", "m_LinitRank", "m_limitBoxRoot",
				"m_LinitCoinLabel", "m_LinitJewelLabel", "m_LinitPriceLabel", "m_LinitTimeLabel")),
			Hidden("m_PopupGradeUP", Named("m_PopupGradeUPLabel")),
			Hidden("m_ChangeNick", Named("m_InputNickName"), Hidden("m_NickNameErrObject")),
			Hidden("m_EventBoxOpenObject", Named("m_EventBoxOpenObjectLabel")),
			Hidden("m_EventRewardObject", Named("m_EventRewardObjectLabel")),
			Hidden("m_EventBoxOpenButton"), Hidden("m_EventRewardButton"),
			Hidden("m_BoxOpenEventObject_0", Named("m_BoxOpenEventObjectLabel_0")), Hidden("m_EventCoin_0"), Hidden("m_EventTrophy_0"),
			Hidden("m_PopupReview"), Hidden("m_PopupCloseUser"), Hidden("m_GameExit"), Notice(),
			Hidden("m_popupBattle"), Hidden("m_popupAdmin"), Hidden("m_ReJoin"),
			Hidden("m_BoxOpenTutorial"), Hidden("m_EquipmentTutorial"), Hidden("m_CardAlarmTutorial"),
			Hidden("m_NickNameTutorial"), Hidden("m_MonsterKillTutorial"), Hidden("m_AchievementTutorial"),
			Hidden("m_FreeOpenTutorial"), Hidden("m_CrownOpennTutorial"), Hidden("m_TrophyTutorial"),
			Hidden("m_EquipmentAlarm"), Hidden("m_CardAlarm"), Hidden("m_ProfileAlarm"),
		};
		// ShowPage indexes five pages and their buttons; the event badges are one each.
		lobby.arrayLengths = new Dictionary<string, int>
		{
			{ "m_RobyActiveBtn", 5 }, { "m_RobyUnActiveBtn", 5 }, { "m_RobyPage", 5 },
			{ "m_BoxOpenEventObject", 1 }, { "m_BoxOpenEventObjectLabel", 1 }, { "m_EventCoin", 1 }, { "m_EventTrophy", 1 },
		};
		// The back key closes these popups (the equipment and card ones are SceneEquipment's and
		// SceneCard's).
		ObjectDescription escape = new ObjectDescription("EscapeManager", typeof(EscapeManager));
		// Paths start from EscapeManager, so ".." is LobbyManager and the rest spells out the
		// names built above. Renaming a page, a scene object or a popup breaks the matching string
		// here.
		escape.links = new Dictionary<string, string>
		{
			{ "m_PopupProfile", "../m_RootScene/m_RobyPage_0/SceneLobby/popupProfile" },
			{ "m_PopupRanking", "../m_RootScene/m_RobyPage_0/SceneLobby/popupRanking" },
			{ "m_PopupBox", "../m_RootScene/m_RobyPage_0/SceneLobby/m_BoxPopup" },
			{ "m_PopupShopCard", "../m_RootScene/m_RobyPage_4/m_Shop/m_PopupBuy" },
			{ "m_PopupShopBox", "../m_RootScene/m_RobyPage_4/m_Shop/m_PopupBox" },
		};
		// These are EscapeManager's own popups, hidden at the start and reached as its children
		// rather than by link.
		escape.children = new[] { Hidden("m_PopupSelectEquipment"), Hidden("m_PopupCompareEquipment"), Hidden("m_PopupInfoCard"),
			Hidden("m_PopupChoiceCard"), Hidden("m_PopupBuyCardSlot") };
		// This must follow the assignment of lobby.children. Add copies the existing array, and a
		// null array would throw in the List constructor.
		Add(lobby, escape);
		// LobbyManager is the only root of the scene. Every other lobby object hangs under it.
		Engine.RegisterScene("LobbyScene", lobby);

		// The lobby character's skeleton plays its animations (LobbyModelView); its hand bone holds the
		// weapon in use, the holster the other (the Unit/ weapon prefabs are in SceneGamePlayScene.cs).
		Engine.RegisterPrefab("Unit/Base/lobby_base", new ObjectDescription("lobby_base", typeof(Animator)) { children = new[] { new ObjectDescription("Bip001 R Hand"), new ObjectDescription("Dummy_weaponequip") } });
		// The box models (FN.BOX_Obj_NAME) play their animations; the reward scene shows each card it
		// reveals with these two items.
		foreach (string box in new[] { "UI/box_old", "UI/box_free", "UI/box_iron", "UI/box_silver", "UI/box_gold", "UI/box_magic" })
			Engine.RegisterPrefab(box, new ObjectDescription(box.Substring(3), typeof(Animator)));
		// The item a box reveals for gear.
		Engine.RegisterPrefab("UI/lobby/ui_equip_box_item", new ObjectDescription("ui_equip_box_item", typeof(UIEquipBoxItem)));
		// The item a box reveals for a card.
		Engine.RegisterPrefab("UI/lobby/ui_card_box_item", new ObjectDescription("ui_card_box_item", typeof(UICardBoxItem)));
		// The equipment and card lists, the achievement rows, the ranking rows and the grade rows (whose
		// unlocked cards and gear are copies of two hidden items).
		ObjectDescription equipItem = Script("ui_equip_list_item", typeof(UIEquipItem), Localized("uiname"));
		// Localized gives each list item a child "uiname" that carries UILabel and UILocalize,
		// which the link below points at.
		ObjectDescription cardItem = Script("ui_card_list_item", typeof(UICardItem), Localized("uiname"));
		// The chained assignment gives both descriptions one shared dictionary, so editing it
		// changes both prefabs.
		equipItem.links = cardItem.links = new Dictionary<string, string> { { "uinameLabel", "uiname" } };
		// Registered under the same path form as the other lobby UI prefabs.
		Engine.RegisterPrefab("UI/lobby/ui_equip_list_item", equipItem);
		// Registered under the same path form as the other lobby UI prefabs.
		Engine.RegisterPrefab("UI/lobby/ui_card_list_item", cardItem);
		// No children are needed beyond what the engine fills in.
		Engine.RegisterPrefab("UI/lobby/ui_accomplish_list_item", new ObjectDescription("ui_accomplish_list_item", typeof(UIAccomplishItem)));
		// No children are needed beyond what the engine fills in.
		Engine.RegisterPrefab("UI/lobby/ui_rank_list_item", new ObjectDescription("ui_rank_list_item", typeof(UIUserRankItem)));
		// The card and gear children start hidden. They are the two items whose copies make up a
		// grade row.
		Engine.RegisterPrefab("UI/lobby/ui_grade_list_item", Script("ui_grade_list_item", typeof(UIUserGradeItem),
			Hide(Script("m_CardObj", typeof(UIUserRankCardItem))), Hide(Script("m_EquipObj", typeof(UIUserRankEquipItem)))));

		// Appends one child by copying the current array into a list and back. Each call therefore
		// makes a new array, and d.children must already be set (Script and Children always set
		// it).
		static void Add(ObjectDescription d, ObjectDescription child)
		{
			// Copies the current children, keeping their order.
			List<ObjectDescription> list = new List<ObjectDescription>(d.children);
			// The new child goes last.
			list.Add(child);
			// The enlarged array replaces the old one on the description.
			d.children = list.ToArray();
		}

		// A list panel that scrolls (the screens scroll to the first item that can be levelled up).
		static ObjectDescription ScrollView(string name)
		{
			// A list panel carries both UIPanel and UIScrollView on one object, with no children
			// of its own.
			return new ObjectDescription(name, typeof(UIPanel), typeof(UIScrollView));
		}
	}
}

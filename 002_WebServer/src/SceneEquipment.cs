/*
 * Runs the lobby equipment screen. InitScene makes one UIEquipItem card for each table item that
 * has a level-1 row, groups the cards into eight lists by equip type, and records which card of
 * each type is equipped. UpdateItemPos lays the groups out in a three-column grid under section
 * titles, with weapons or armor first, and can hide cards that are not held. SetStat adds base
 * stats to the stats of equipped armor and the weapon being shown. OnChangeItem rewrites
 * GD.AccountData.InventoryEquip, and OnDisable compares that list with the copy taken in OnEnable
 * to decide whether to send an update through LobbyManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SceneEquipment : MonoBehaviour
{
	/// <summary>
	/// Equip item table keyed by item index, then by level, taken from DataManager in InitScene.
	/// </summary>
	private Dictionary<int, Dictionary<int, STRUCT_EQUIPITEM>> _itemList;
	/// <summary>
	/// One list per equip type index, eight in all. WeaponRange_Special cards are filed under
	/// WeaponRange.
	/// </summary>
	private List<UIEquipItem>[] _itemUIList;	// Inventory items.
	/// <summary>
	/// The card equipped for each type index, or null when nothing of that type is equipped.
	/// OnChangeItem replaces the entry.
	/// </summary>
	private UIEquipItem[] _equippedItemUIList = new UIEquipItem[8];
	/// <summary>
	/// Layout order for UpdateItemPos: true puts the melee and ranged sections above helmet, armor,
	/// gloves and shoes.
	/// </summary>
	private bool _weaponFirst = true;
	/// <summary>
	/// When true, cards whose None flag is set are hidden from the grid. The value is stored in
	/// PlayerPrefs under "EquipHold".
	/// </summary>
	private bool _holdItemOnly;

	private LobbyManager _parent;
	private LobbyModelView _modelView;
	/// <summary>
	/// The weapon the preview model holds and the only weapon whose stats SetStat adds.
	/// OnWeaponChange toggles it.
	/// </summary>
	private Player.EQUIP _currentWeaponSlot = Player.EQUIP.eWeapone;

	public UIProgressBar m_ScrollBar;
    public PopupCompareItem m_CompareItem;
    public PopupSelectItem m_SelectItem;
	public Transform posModelView;
	public GameObject lockMessage;
	public UILabel lockMessageLevel;
	public TweenAlpha[] lockObj;
    
    public PopupSelectItem popupSelectItem;
	public PopupCompareItem popupCompareItem;
	public UIPanel itemPanel;
	public Transform[] titleItemType;
	/// <summary>
	/// Grid spacing: addWeight is the column step in x, addHeight the row step in y (negative, so
	/// rows go down), and titleHeight the room each section title takes.
	/// </summary>
	public float addWeight = 185;
	public float addHeight = -280;
	public float titleHeight = 160;
	public UIToggle weaponFirst;
	public UIToggle armorFirst;
	public UIToggle holdOnly;

	public UILabel[] statValue;
	public UILabel[] m_PopupstatValue;
	public UIProgressBar[] m_PopupstatBar;

	public string statChangeKey1 = "Critical";
	public string statChangeKey2 = "DamageRange";

	public GameObject m_State;
	public GameObject m_StatePopup;

	public GameObject	m_WeaponTypebtn1;
	public GameObject	m_WeaponTypebtn2;
	public GameObject	m_PopupWeaponTypebtn1;
	public GameObject	m_PopupWeaponTypebtn2;
	public UILocalize	m_WeaponName;
	public UILabel		m_WeaponNameLabel;
	public UILocalize	m_WeaponPopupName;
	public UILabel		m_WeaponPopupNameLabel;

	//-- 튜토리얼 
	public GameObject m_TutorialLevelUp;
	public GameObject m_TutorialPopupLevelUp1;
	public GameObject m_TutorialPopupLevelUp2_1;
	public GameObject m_TutorialPopupLevelUp2_2;

	#region UNITY
	/// <summary>
	/// Unity calls OnEnable before Start, so on the first enable _itemUIList is still null and
	/// OnUpdateItemInfo returns at once.
	/// </summary>
	private void Start()
	{
		InitScene();
	}

	// SceneLobby의 Instance Inst()를 사용하기 위해 Scene Load가 끝나고 호출
	private void OnEnable()
	{
		// The LobbyManager is found once and cached, and the model view is borrowed from it.
		if (_parent == null)
		{
			_parent = FindObjectOfType(typeof(LobbyManager)) as LobbyManager;
		}

		if (_parent != null && _modelView == null)
		{
			_modelView = _parent.GetModelView();
		}

		if (_modelView != null)
		{
			// show model view
			_modelView.transform.parent = posModelView;
			// Setting parent keeps the world transform, so the local values are reset to seat the
			// model exactly at posModelView.
			_modelView.transform.localPosition = Vector3.zero;
			_modelView.transform.localRotation = Quaternion.identity;
			_modelView.transform.localScale = Vector3.one;
			_modelView.SetWeapon(_currentWeaponSlot);
			_modelView.PlayAnimation(Player.ANIMATION.eIdle1);
		}

		// A missing key reads as 0, so the hold-only filter defaults to off.
		if (PlayerPrefs.GetInt("EquipHold") == 1)
		{
			_holdItemOnly = true;
		}
		else
		{
			_holdItemOnly = false;
		}

		weaponFirst.startsActive = _weaponFirst;
		armorFirst.startsActive = !_weaponFirst;
		holdOnly.startsActive = _holdItemOnly;

		popupSelectItem.gameObject.SetActive(false);
		popupCompareItem.gameObject.SetActive(false);

		lockMessage.SetActive(false);

		OnUpdateItemInfo();

		// Copy of the equipped index list taken on every enable. OnDisable compares the live list
		// against it.
		InventoryEquip.Clear();
		for(int i=0; i<GD.AccountData.InventoryEquip.Count; i++)
		{
			InventoryEquip.Add(GD.AccountData.InventoryEquip[i]);
		}

		m_StatePopup.SetActive(false);
		m_State.SetActive(true);

		// Once "tutorial_2" is 1 (set by the first upgrade in OnUpgradeItem), any tutorial
		// overlays still showing are hidden.
		if(m_TutorialLevelUp.active && PlayerPrefs.GetInt("tutorial_2") == 1)
		{
			m_TutorialLevelUp.SetActive(false);
			m_TutorialPopupLevelUp1.SetActive(false);
			m_TutorialPopupLevelUp2_1.SetActive(false);
			m_TutorialPopupLevelUp2_2.SetActive(false);
		}
	}

	/// <summary>
	/// Returns true as soon as any card in any of the eight lists reports Upgrade. InitScene must
	/// have run first, because _itemUIList is indexed without a null check.
	/// </summary>
	public bool IsEquipmentup()
	{
		for(int i=0;i<8;i++)
		{
			List<UIEquipItem> list = _itemUIList[i];
			for (int ii = 0; ii < list.Count; ii++)
			{
				if (list[ii].Upgrade)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void TutorialLevelUpClose()
	{
		m_TutorialLevelUp.SetActive(false);
	}

	/// <summary>
	/// The level-up tutorial overlays are shown only while "tutorial_2" is still 0.
	/// </summary>
	public void SetTutorial()
	{
		if(PlayerPrefs.GetInt("tutorial_2") == 0)
		{
		m_TutorialLevelUp.SetActive(true);
		m_TutorialPopupLevelUp1.SetActive(true);
		m_TutorialPopupLevelUp2_1.SetActive(true);
		m_TutorialPopupLevelUp2_2.SetActive(true);
		}
	}

	private void OnDisable()
	{
		// The test depends on order: the same indices in a different order, or a different count,
		// both count as a change.
		bool bChange = false;
		
		if(InventoryEquip.Count == GD.AccountData.InventoryEquip.Count)
		{
		for(int i=0; i<GD.AccountData.InventoryEquip.Count; i++)
		{
				if(InventoryEquip[i] != GD.AccountData.InventoryEquip[i])
				{
					bChange = true;
					break;
				}
			}
		}
		else
			bChange = true;

		if( bChange )
			LobbyManager.Inst().Web_UpdateUpdateCardList();
	}
	#endregion

	/// <summary>
	/// Clicks every card whose inventory index matches, across all eight lists. If none matches,
	/// nothing happens.
	/// </summary>
	public void SelectUpgradeCard(int itemidx)
	{
		for (int i = 0; i < 8; ++i)
		{
			for (int j = 0; j < _itemUIList[i].Count; ++j)
			{
				if (_itemUIList[i][j].Card.nIndex == itemidx)
				{
					_itemUIList[i][j].OnClickUI();
				}
			}
		}
	}

	/// <summary>
	/// The state panel and its popup are shown one at a time, never together.
	/// </summary>
	public void OnStatePopupClose()
	{
		m_StatePopup.SetActive(false);
		m_State.SetActive(true);
	}

	public void OnStatePopupOpen()
	{
		m_StatePopup.SetActive(true);
		m_State.SetActive(false);
	}

	#region UI
	void InitScene()
	{
		GameObject uiObj = null;
		UIEquipItem equipItem = null;
		// The card prefab is loaded once and then instantiated for each qualifying item.
		GameObject itemObj = ResourcesManager.Load("UI/lobby/ui_equip_list_item");

		//각 패널생성.
		_itemList = DataManager.Inst().EquipItemData;

		_itemUIList = new List<UIEquipItem>[8];

		for (int i = 0; i < 8; ++i)
		{
			_itemUIList[i] = new List<UIEquipItem>();
		}

		foreach (KeyValuePair<int, Dictionary<int, STRUCT_EQUIPITEM>> kvp in _itemList)
		{
			Dictionary<int, STRUCT_EQUIPITEM> list = kvp.Value;

			//초기레벨이 있으면 보여주고 없으면 회피
			//(초기레벨은 1로 고정이 아님. 이벤트,뽑기용 아이템은 초기레벨이 있음)
			if (list.ContainsKey(1) == false)
				continue;

			// Type and OpenGrade always come from the level-1 row, whatever level the player owns.
			STRUCT_EQUIPITEM item = list[1];

			int type = item.ItemType;

			// Type 0 and OpenGrade below 1 both mean the item gets no card.
			if (type == 0)
				continue;

			//(WeaponRange_Special은 WeaponRange와 같은곳에 나옴)
			if (type == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
				type = (int)EQUIP_ITEM_TYPE.WeaponRange;

			if (1 > item.OpenGrade)
				continue;
			
			uiObj = FN.CreateGameObject(itemPanel.transform, itemObj, Vector3.zero, Vector3.zero);
			equipItem = uiObj.GetComponent<UIEquipItem>();
            
			bool isEquipped = false;
			WebServer.stItem i;
			
			// For an item the player does not own, this comes back with nIndex 0.
			i = GD.FindInvenItem(kvp.Key);
			
			// Cards enter their type list in the enumeration order of _itemList, which is also
			// their grid order.
			_itemUIList[type].Add(equipItem);

			if (GD.IsEquipItem(kvp.Key))
			{
				isEquipped = true;
				// If two cards of one type are both reported as equipped, the later one stays in
				// the slot.
				_equippedItemUIList[type] = equipItem;
			}
			
			// Fills in the table key so a card for an unowned item still knows which item it
			// shows.
			if (i.nIndex == 0)
			{
				i.nIndex = kvp.Key;
			}
			
			equipItem.SetItemInfo(i, item, isEquipped);
			equipItem.SetClickRecipient(gameObject);
		}

		// Layout runs first and stats second. SetStat reads _equippedItemUIList, which the loop
		// above has just filled.
		UpdateItemPos();
		SetStat();
	}

	public void UpdateItemPos()
	{
		if (_itemUIList == null)
		{
			return;
		}

		// Both fields are reset here. SetItemPos then sets them to the first visible card whose
		// upgrade marker is active, checking sections in display order.
		m_FirstUpgradeItem = -1;
		float pos = 0;
		float startY = 250;
		m_UpgradeItemPos = 0;

		if (_weaponFirst)
		{
			// Each call returns the y of its last card row, and subtracting titleHeight places the
			// next title. With defaults and four visible melee cards, the title sits at 250, the
			// rows at 90 and -190, and the next title at -350.
			pos = SetItemPos(EQUIP_ITEM_TYPE.WeaponMelee, startY); pos -= titleHeight;
			pos = SetItemPos(EQUIP_ITEM_TYPE.WeaponRange, pos); pos -= titleHeight;
			pos = SetItemPos(EQUIP_ITEM_TYPE.Helmet, pos); pos -= titleHeight;
			pos = SetItemPos(EQUIP_ITEM_TYPE.Armor, pos); pos -= titleHeight;
			pos = SetItemPos(EQUIP_ITEM_TYPE.Gloves, pos); pos -= titleHeight;
			pos = SetItemPos(EQUIP_ITEM_TYPE.Shoes, pos);
		}
		else
		{
			pos = SetItemPos(EQUIP_ITEM_TYPE.Helmet, startY); pos -= titleHeight;
			pos = SetItemPos(EQUIP_ITEM_TYPE.Armor, pos); pos -= titleHeight;
			pos = SetItemPos(EQUIP_ITEM_TYPE.Gloves, pos); pos -= titleHeight;
			pos = SetItemPos(EQUIP_ITEM_TYPE.Shoes, pos); pos -= titleHeight;
			pos = SetItemPos(EQUIP_ITEM_TYPE.WeaponMelee, pos); pos -= titleHeight;
			pos = SetItemPos(EQUIP_ITEM_TYPE.WeaponRange, pos);
		}

		UIScrollView scrollView = itemPanel.GetComponent<UIScrollView>();

		if (scrollView != null)
			scrollView.ResetPosition();

		// The scroll bar moves only if some visible card's upgrade marker was active during
		// layout.
		if (m_FirstUpgradeItem >= 0)
		{
			// h is how far the content can scroll: content height minus panel height.
			float h = scrollView.bounds.size.y - scrollView.panel.height;
			// Turns the first upgradable card's y into a scroll fraction. With y=-190: |−190−160|
			// = 350, minus (280−160) = 120, gives 230, then divided by h.
			m_ScrollBar.value = (Mathf.Abs(m_UpgradeItemPos - titleHeight) - (Mathf.Abs(addHeight)-Mathf.Abs(titleHeight))) / h;
		}
	}

	/// <summary>
	/// Places one section: the title at posY, then cards in three columns starting at x =
	/// -addWeight, one titleHeight lower. Returns the y of the last visible row, or posY -
	/// titleHeight if no card is visible.
	/// </summary>
	float SetItemPos(EQUIP_ITEM_TYPE type, float posY)
	{
		Vector3 v3Pos = new Vector3(0, posY, 0);
		titleItemType[(int)type].localPosition = v3Pos;

		v3Pos.x = addWeight * -1;
		v3Pos.y -= titleHeight;

		Vector3 startPos = v3Pos;
		int i = 0;

		for (int j = 0; j < _itemUIList[(int)type].Count; j++)
		{
			UIEquipItem item = _itemUIList[(int)type][j];

			// Hidden cards use no grid cell, because the counter i grows only for visible ones.
			if (_holdItemOnly && item.None)
			{
				item.gameObject.SetActive(false);
			}
			else
			{
				item.gameObject.SetActive(true);

				// Example: the fifth visible card (i=4) goes to column 1, row 1, so x = -185 + 185
				// = 0 and y = start - 280.
				v3Pos.x = startPos.x + (i % 3) * addWeight;
				v3Pos.y = startPos.y + (i / 3) * addHeight;

				item.transform.localPosition = v3Pos;

				// j is the position within this type's list only. UpdateItemPos uses
				// m_FirstUpgradeItem only to check whether it is >= 0.
				if (m_FirstUpgradeItem == -1 &&  item.uiUpgrade.active)
				{
					m_FirstUpgradeItem = j;
					m_UpgradeItemPos = v3Pos.y;
				}


				i++;
			}
		}

		return v3Pos.y;
	}

	/// <summary>
	/// Builds an 11-entry stat array indexed like Player.PROP, starting from the base score. Slots
	/// 8 and 10 are written by number and hold attack range and damage range.
	/// </summary>
	public void SetStat()
	{
		float[] props = new float[11];

		props[(int)Player.PROP.eMaxHP] = DataManager.m_BaseScore.MAXHP;
		props[(int)Player.PROP.eChargeHP] = DataManager.m_BaseScore.CHARGEHP;
		props[(int)Player.PROP.eMaxMP] = DataManager.m_BaseScore.MAXMP;
		props[(int)Player.PROP.eChargeMP] = DataManager.m_BaseScore.CHARGEMP;
		props[(int)Player.PROP.eDamage] = DataManager.m_BaseScore.ATTACK;
		props[(int)Player.PROP.eDefense] = DataManager.m_BaseScore.DEFENCE;
		props[(int)Player.PROP.eAttackAgile] = DataManager.m_BaseScore.AGILE;
		props[(int)Player.PROP.eCritical] = DataManager.m_BaseScore.CRITICAL;
		props[8] = 0;
		props[(int)Player.PROP.eMoveSpeed] = DataManager.m_BaseScore.SPEED;
		props[10] = 0;

		// Covers the non-weapon slots, from Head up to but not including WeaponMelee. A slot
		// counts only if GD reports an item there and a card of that type is recorded as equipped.
		for (EQUIP_ITEM_TYPE i = EQUIP_ITEM_TYPE.Head; i < EQUIP_ITEM_TYPE.WeaponMelee; ++i)
		{
			// 무기제외 장비
			WebServer.stItem item = GD.GetEquipSlot(i);

			if (item.nIndex == 0)
				continue;

			if (_equippedItemUIList[(int)i] == null)
				continue;

			STRUCT_EQUIPITEM itemData = _equippedItemUIList[(int)i].GetItemInfo();

			props[(int)Player.PROP.eMaxHP] += itemData.AddMaxHP;
			props[(int)Player.PROP.eChargeHP] += itemData.AddChargeHP;
			props[(int)Player.PROP.eMaxMP] += itemData.AddMaxMP;
			props[(int)Player.PROP.eChargeMP] += itemData.AddChargeMP;
			// Both Attack and AddAtk add to damage.
			props[(int)Player.PROP.eDamage] += itemData.Attack;
			props[(int)Player.PROP.eDamage] += itemData.AddAtk;
			props[(int)Player.PROP.eDefense] += itemData.AddDefense;
			props[(int)Player.PROP.eAttackAgile] += itemData.AddAgile;
			props[(int)Player.PROP.eCritical] += itemData.AddCritical;
			props[8] += itemData.AtkRange;
			props[(int)Player.PROP.eMoveSpeed] += itemData.AddSpeed;
			props[10] += itemData.DmgRange;
		}

		// Only the weapon in hand counts: the ranged one for eSubWeapone, the melee one for
		// eWeapone. Its name and rarity color go to both the panel labels and the popup labels. If
		// that weapon slot is empty, the name labels keep their previous text.
		if (_currentWeaponSlot == Player.EQUIP.eSubWeapone && 
			GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponRange).nIndex != 0 && 
			_equippedItemUIList[(int)EQUIP_ITEM_TYPE.WeaponRange] != null)
		{
			// 원거리무기
			STRUCT_EQUIPITEM itemData = _equippedItemUIList[(int)EQUIP_ITEM_TYPE.WeaponRange].GetItemInfo();
				
			props[(int)Player.PROP.eMaxHP] += itemData.AddMaxHP;
			props[(int)Player.PROP.eChargeHP] += itemData.AddChargeHP;
			props[(int)Player.PROP.eMaxMP] += itemData.AddMaxMP;
			props[(int)Player.PROP.eChargeMP] += itemData.AddChargeMP;
			props[(int)Player.PROP.eDamage] += itemData.Attack;
			props[(int)Player.PROP.eDamage] += itemData.AddAtk;
			props[(int)Player.PROP.eDefense] += itemData.AddDefense;
			props[(int)Player.PROP.eAttackAgile] += itemData.AddAgile;
			props[(int)Player.PROP.eCritical] += itemData.AddCritical;
			props[8] += itemData.AtkRange;
			props[(int)Player.PROP.eMoveSpeed] += itemData.AddSpeed;
			props[10] += itemData.DmgRange;

			m_WeaponName.key = itemData.ID; m_WeaponName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
			m_WeaponNameLabel.color = FN.ItemNameColor(itemData.Rarity);

			m_WeaponPopupName.key = itemData.ID; m_WeaponPopupName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
			m_WeaponPopupNameLabel.color = FN.ItemNameColor(itemData.Rarity);
		}
		else if(_currentWeaponSlot == Player.EQUIP.eWeapone && 
			GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponMelee).nIndex != 0 && 
			_equippedItemUIList[(int)EQUIP_ITEM_TYPE.WeaponMelee] != null)
		{
			// 근접무기
			STRUCT_EQUIPITEM itemData = _equippedItemUIList[(int)EQUIP_ITEM_TYPE.WeaponMelee].GetItemInfo();

			props[(int)Player.PROP.eMaxHP] += itemData.AddMaxHP;
			props[(int)Player.PROP.eChargeHP] += itemData.AddChargeHP;
			props[(int)Player.PROP.eMaxMP] += itemData.AddMaxMP;
			props[(int)Player.PROP.eChargeMP] += itemData.AddChargeMP;
			props[(int)Player.PROP.eDamage] += itemData.Attack;
			props[(int)Player.PROP.eDamage] += itemData.AddAtk;
			props[(int)Player.PROP.eDefense] += itemData.AddDefense;
			props[(int)Player.PROP.eAttackAgile] += itemData.AddAgile;
			props[(int)Player.PROP.eCritical] += itemData.AddCritical;
			props[8] += itemData.AtkRange;
			props[(int)Player.PROP.eMoveSpeed] += itemData.AddSpeed;
			props[10] += itemData.DmgRange;

			m_WeaponName.key = itemData.ID; m_WeaponName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
			m_WeaponNameLabel.color = FN.ItemNameColor(itemData.Rarity);

			m_WeaponPopupName.key = itemData.ID; m_WeaponPopupName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
			m_WeaponPopupNameLabel.color = FN.ItemNameColor(itemData.Rarity);
		}

		props[(int)Player.PROP.eMoveSpeed] = props[(int)Player.PROP.eMoveSpeed];

		// Maximum for each stat, in the same order as props, used to fill the bars.
		float[] props2 = new float[]
		{
			FN.MaxValueMaxHP,
			FN.MaxValueChargeHP,
			FN.MaxValueMaxMP,
			FN.MaxValueChargeMP,
			FN.MaxValueDamage,
			FN.MaxValueDefense,
			FN.MaxValueAttackAgile,
			FN.MaxValueCritical,
			FN.MaxValueAttackRange,
			FN.MaxValueMoveSpeed,
			FN.MaxValueDamageRange
		};

		// The loop count comes from statValue.Length, and the popup arrays use the same i. Charge
		// HP shows one decimal with a plus sign, charge MP two (1.25 shows as "+1.25"), agile,
		// range and speed one decimal, and the rest whole numbers.
		for (int i = 0; i < statValue.Length; i++)
		{
			if (i == (int)Player.PROP.eChargeHP)
			{
				statValue[i].text = string.Format("+{0:F1}", props[i]);
			}
			else if (i == (int)Player.PROP.eChargeMP)
			{
				statValue[i].text = string.Format("+{0:F2}", props[i]);
			}
			else if (i == (int)Player.PROP.eAttackAgile || i == 8 || i == (int)Player.PROP.eMoveSpeed)
			{
				statValue[i].text = string.Format("{0:F1}", props[i]);
			}
			else
			{
				statValue[i].text = string.Format("{0:F0}", props[i]);
			}

			if (i == (int)Player.PROP.eMaxMP || i == (int)Player.PROP.eChargeMP || i == (int)Player.PROP.eAttackAgile || i == 8 || i == (int)Player.PROP.eMoveSpeed)
			{
				m_PopupstatValue[i].text = string.Format("{0:F1}", props[i]);
			}
			else
			{
				m_PopupstatValue[i].text = string.Format("{0:F0}", props[i]);
			}

			// Bar fill is the stat divided by its maximum.
			m_PopupstatBar[i].value = (float)props[i] / (float)props2[i];
		}

		// Index 10 is written after the loop as well, with plain ToString instead of a fixed
		// format.
		m_PopupstatValue[10].text = props[10].ToString();
		m_PopupstatBar[10].value = (float)props[10] / (float)props2[10];

		// btn1 marks the ranged weapon as active and btn2 the melee weapon, on both the panel and
		// the popup.
		if(_currentWeaponSlot == Player.EQUIP.eSubWeapone)
		{
			m_WeaponTypebtn1.SetActive(true);
			m_WeaponTypebtn2.SetActive(false);
			m_PopupWeaponTypebtn1.SetActive(true);
			m_PopupWeaponTypebtn2.SetActive(false);
		}
		else
		{
			m_WeaponTypebtn1.SetActive(false);
			m_WeaponTypebtn2.SetActive(true);
			m_PopupWeaponTypebtn1.SetActive(false);
			m_PopupWeaponTypebtn2.SetActive(true);
		}

		// When the ranged weapon shown is WeaponRange_Special, the critical field shows the damage
		// range total. Both branches replace the critical text written in the loop with
		// unformatted ToString output.
		if (_currentWeaponSlot == Player.EQUIP.eSubWeapone && _equippedItemUIList[(int)EQUIP_ITEM_TYPE.WeaponRange] != null && _equippedItemUIList[(int)EQUIP_ITEM_TYPE.WeaponRange].ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
		{
			statValue[(int)Player.PROP.eCritical].text = props[10].ToString();
			m_PopupstatValue[(int)Player.PROP.eCritical].text = props[10].ToString();	
		}
		else
		{
			statValue[(int)Player.PROP.eCritical].text = props[(int)Player.PROP.eCritical].ToString();
			m_PopupstatValue[(int)Player.PROP.eCritical].text = props[(int)Player.PROP.eCritical].ToString();	
		}

		// Max MP is passed to LobbyManager, cut to an int.
		LobbyManager.Inst().m_MyMp = (int)props[(int)Player.PROP.eMaxMP];
	}

	/// <summary>
	/// A toggle callback fires when it turns on and when it turns off. The active-toggle check
	/// ignores the off event, so layout is redone only once per switch.
	/// </summary>
	public void OnWeaponFirst()
	{
		if (UIToggle.GetActiveToggle(weaponFirst.group) != weaponFirst) return;
		_weaponFirst = true;
		UpdateItemPos();
	}

	public void OnArmorFirst()
	{
		if (UIToggle.GetActiveToggle(armorFirst.group) != armorFirst)
		{
			return;
		}

		_weaponFirst = false;
		UpdateItemPos();
	}

	public void OnCheckHoldOnly()
	{
		// Hold-only is a separate toggle and reads its own group. The setting is stored so
		// OnEnable can restore it.
		_holdItemOnly = (UIToggle.GetActiveToggle(holdOnly.group) == holdOnly);
		
		if (_holdItemOnly)
		{
			PlayerPrefs.SetInt("EquipHold", 1);
		}
		else
		{
			PlayerPrefs.SetInt("EquipHold", 0);
		}
		
		UpdateItemPos();
	}

	public void OnWeaponChange()
	{
		// Flips between melee and ranged, then updates the model and the stats.
		_currentWeaponSlot = _currentWeaponSlot == Player.EQUIP.eWeapone ? Player.EQUIP.eSubWeapone : Player.EQUIP.eWeapone;
		_modelView.SetWeapon(_currentWeaponSlot);
        SetStat();
	}

	/// <summary>
	/// An equipped card opens the select popup. Any other card opens the compare popup against the
	/// equipped card of the same type, which is null if that type has nothing equipped.
	/// </summary>
	public void OnClickItem(UIEquipItem item)
	{
		if (item.Equipped)
		{
			popupSelectItem.gameObject.SetActive(true);
			popupSelectItem.SetItem(item);
		}
		else
		{
			popupCompareItem.gameObject.SetActive(true);
			int itemType = item.ItemType;
			if (itemType == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
				itemType = (int)EQUIP_ITEM_TYPE.WeaponRange;
			
			popupCompareItem.SetItem(_equippedItemUIList[itemType], item);
		}
	}
    
    /// <summary>
    /// Equips the card by swapping the Equipped flags, then rewrites InventoryEquip so the new
    /// index replaces the first entry whose level-1 type matches, or is appended if none matches.
    /// </summary>
    public void OnChangeItem(UIEquipItem item)
    {
        Debug.Log("OnChangeItem " + item.ItemType);

        if (item.ItemType == 0)
            return;

		int _itemType = item.ItemType;
		
		//(WeaponRange_Special은 WeaponRange와 같은곳에 나옴)
		if (_itemType == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
			_itemType = (int)EQUIP_ITEM_TYPE.WeaponRange;

        // The card of this type that is already equipped, if there is one, is unequipped first.
        if (_equippedItemUIList[_itemType] != null)
            _equippedItemUIList[_itemType].Equipped = false;
        item.Equipped = true;
        _equippedItemUIList[_itemType] = item;

        bool isFind = false;

        for (int i = 0; i < GD.AccountData.InventoryEquip.Count; i++)
        {
            int index = GD.AccountData.InventoryEquip[i];

            if (index == 0)
                continue;

            // Each listed index is typed by its level-1 row, just as InitScene files cards.
            STRUCT_EQUIPITEM card = DataManager.Inst().GetEquipItemData(index, 1);
            int type = card.ItemType;
            
			//(WeaponRange_Special은 WeaponRange와 같은곳에 나옴)
			if (type == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
				type = (int)EQUIP_ITEM_TYPE.WeaponRange;

			if (type == _itemType)
            {
                GD.AccountData.InventoryEquip[i] = item.Card.nIndex;
                isFind = true;

                break;
            }
        }

        // 타입이 다르면 아이템 추가
        if (!isFind)
            GD.AccountData.InventoryEquip.Add(item.Card.nIndex);

        // 삭제할 봇이템 찾기
        List<int> delList = new List<int>();

        // Second pass: entries missing from the inventory (nIndex 0), or whose data at the owned
        // level has Group 0, are collected for removal.
        for (int i = 0; i < GD.AccountData.InventoryEquip.Count; i++)
        {
            int itemIndex = GD.AccountData.InventoryEquip[i];
            WebServer.stItem invenItem = GD.FindInvenItem(itemIndex);

            if (invenItem.nIndex == 0)
            {
                delList.Add(itemIndex);
            }
            else if (DataManager.Inst().GetEquipItemData(invenItem.nIndex, invenItem.nLevel).Group == 0)
            {
                delList.Add(itemIndex);
            }
        }

        // 원거리 근접 튜토리얼 오류 ㅠㅠ;;
        if (delList.Count > 0)
        {
            for (int i = 0; i < delList.Count; i++)
            {
                // Remove takes out only the first occurrence of each collected value.
                GD.AccountData.InventoryEquip.Remove(delList[i]);
            }

            delList.Clear();

            // After any removal, every slot from Head through WeaponRange that GD reports empty
            // gets the first inventory item of that type with a nonzero Group. The enumeration
            // order of InventoryItem decides which item that is.
            for (EQUIP_ITEM_TYPE i = EQUIP_ITEM_TYPE.Head; i <= EQUIP_ITEM_TYPE.WeaponRange; ++i)
            {
                WebServer.stItem itemIndex = GD.GetEquipSlot(i);

                if (itemIndex.nIndex == 0)
                {
                    foreach (KeyValuePair<int, WebServer.stItem> kvp in GD.AccountData.InventoryItem)
                    {
                        WebServer.stItem invenItem = kvp.Value;

                        STRUCT_EQUIPITEM item1 = DataManager.Inst().GetEquipItemData(invenItem.nIndex, invenItem.nLevel);

                        if (item1.Group == 0)
                            continue;

                        int type = item1.ItemType;
						
						//(WeaponRange_Special은 WeaponRange와 같은곳에 나옴)
						if (type == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
							type = (int)EQUIP_ITEM_TYPE.WeaponRange;

						if (type == (int)i)
                        {
                            GD.AccountData.InventoryEquip.Add(invenItem.nIndex);

                            break;
                        }
                    }
                }
            }
        }
        // 원거리 근접 튜토리얼 오류 수정 ㅠㅠ;;

		if (item.ItemType == (int)EQUIP_ITEM_TYPE.WeaponMelee)
		{
			// After either weapon changes, the held weapon is set again so the preview keeps
			// showing _currentWeaponSlot. Armor types only update their model part.
			_modelView.OnChangeEquip(Player.EQUIP.eWeapone);
			_modelView.SetWeapon(_currentWeaponSlot);
		}
		else if (item.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange
		||  item.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
		{
			_modelView.OnChangeEquip(Player.EQUIP.eSubWeapone);
			_modelView.SetWeapon(_currentWeaponSlot);
		}
		else if (item.ItemType == (int)EQUIP_ITEM_TYPE.Helmet)
		{
			_modelView.OnChangeEquip(Player.EQUIP.eHelmet);
		}
		else if (item.ItemType == (int)EQUIP_ITEM_TYPE.Armor)
		{
			_modelView.OnChangeEquip(Player.EQUIP.eBody);
		}
		else if (item.ItemType == (int)EQUIP_ITEM_TYPE.Gloves)
		{
			_modelView.OnChangeEquip(Player.EQUIP.eHand);
		}
		else if (item.ItemType == (int)EQUIP_ITEM_TYPE.Shoes)
		{
			_modelView.OnChangeEquip(Player.EQUIP.eFoot);
		}
        
        // Stats are recomputed from the updated _equippedItemUIList.
        SetStat();
    }

	/// <summary>
	/// Upgrade flow: checks ownership, card count and coins, sends the server request, then updates
	/// the achievement count and the tutorial on this side.
	/// </summary>
	public void OnUpgradeItem(UIEquipItem item)
	{
		if (item.ItemType == 0)
			return;

		int cardidx = item.Card.nIndex;
		
		// 인벤토리에서 아이템찾기
		WebServer.stItem WantItem = GD.FindInvenItem(cardidx);

		if (WantItem.nIndex == 0)
			return;

		// Requirements are looked up by the rarity and level of the card's current item data.
		STRUCT_CARDLEVELUP levelUpData = DataManager.Inst().GetCardLevelUpData(item.GetItemInfo().Rarity, item.GetItemInfo().Level);

		// 강화 조건확인.
		if (levelUpData.Card <= 0 || WantItem.nCount < levelUpData.Card)
			return;
		
		// Without enough coins, the free-coin offer opens and no request is sent.
		if (GD.AccountData.nCoin < levelUpData.Coin)
		{
			SceneLobby.Inst().OnFreeCoin();
			return;
		}
		
		if (item.ItemType == (int)EQUIP_ITEM_TYPE.WeaponMelee ||
			item.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange ||
			item.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)		// WeaponRange_Special은 불사용중인듯
		{
			UAdbrix.UserSession("upgrade_weapon");	
		}
		else
		{
			UAdbrix.UserSession("upgrade_armor");
		}
		
		string strResearch = string.Format("{0}_upgrade", item.ID);
		UAdbrix.Retention(strResearch);

		// 서버요청 후 데이터 수정
		_parent.Web_CardLevelUp(WantItem);

        //-- 업적
        int preAchievement = GD.Achievement.AchievementList[(int)ACHIEVEMENT_LIST.GROW_EQUIPMENTS].Count;
        // The counter goes up right after the request is sent, not after its result.
        GD.Achievement.AchievementList[(int)ACHIEVEMENT_LIST.GROW_EQUIPMENTS].Count++;

        // Achievement thresholds, nine in all, so Config.ACHIEVEMENT_REWARD_MAX must be at most 9.
        int[] levels = new int[]
        {
            1, 5, 10, 50, 100, 200, 300, 400, 500
        };

        for (int j = 0; j < (int)Config.ACHIEVEMENT_REWARD_MAX; j++)
        {
            // Every threshold crossed by this step sends an event named by its 1-based position in
            // two digits. For example, going from 4 to 5 crosses 5 and sends "achievement_08_02".
            if (preAchievement < levels[j] && GD.Achievement.AchievementList[(int)ACHIEVEMENT_LIST.GROW_EQUIPMENTS].Count >= levels[j])
            {
                string strAchievement3 = string.Format("achievement_08_{0:00}", j + 1);
                UAdbrix.Retention(strAchievement3);
            }
        }

		// The first upgrade ends the tutorial: overlays are hidden and "tutorial_2" is set to 1,
		// which OnEnable and SetTutorial check.
		if(PlayerPrefs.GetInt("tutorial_2") == 0)
		{
			m_TutorialLevelUp.SetActive(false);
			m_TutorialPopupLevelUp1.SetActive(false);
			m_TutorialPopupLevelUp2_1.SetActive(false);
			m_TutorialPopupLevelUp2_2.SetActive(false);
			PlayerPrefs.SetInt("tutorial_2", 1);
		}
		
	}

	/// <summary>
	/// Re-reads inventory state into every card, then refreshes whichever popups are open.
	/// </summary>
	public void OnRefresh()
    {
		if (_itemUIList == null)
        {
			return;
		}
		
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < _itemUIList[i].Count; j++)
            {
				_itemUIList[i][j].UpdateInven();
			}
		}
        
        if (m_CompareItem.gameObject.active)
        {
            m_CompareItem.OnRefresh();
        }

        if (m_SelectItem.gameObject.active)
        {
            m_SelectItem.OnRefresh();
        }
    }
	
	/// <summary>
	/// Updates each item info.
	/// </summary>
	public void OnUpdateItemInfo()
	{
		if (_itemUIList == null)
		{
			return;
		}
		
		// Lock states are checked again only when the account level has risen since the last pass.
		// _lastUserLevel starts at 1, so nothing updates at level 1. Going from 1 to 3 updates the
		// cards once and stores 3.
		if (_lastUserLevel >= GD.AccountData.nLevel)
		{
			return;
		}

		for (int i = 0; i < 8; i++)
		{
			for (int ii = 0; ii < _itemUIList[i].Count; ii++)
			{
				_itemUIList[i][ii].OnUpdateLock();
			}
		}

		_lastUserLevel = GD.AccountData.nLevel;
	}

	/// <summary>
	/// Shows the message and restarts every fade tween from the start, so repeated calls replay the
	/// animation.
	/// </summary>
	public void ShowLockMessage(string msg)
	{
		lockMessage.SetActive(true);
		lockMessageLevel.text = msg;
		
		for (int i = 0; i < lockObj.Length; i++)
		{
			lockObj[i].ResetToBeginning();
			lockObj[i].PlayForward();
		}
	}

	public void HideLockMessage()
	{
		lockMessage.SetActive(false);
	}
	#endregion
    
    #region Data
    /// <summary>
    /// Copy of InventoryEquip taken in OnEnable and compared in OnDisable.
    /// </summary>
    List<int> InventoryEquip = new List<int>();
	#endregion

    /// <summary>
    /// -1 means the last layout found no visible card with an active upgrade marker.
    /// </summary>
    int m_FirstUpgradeItem = -1;
    float m_UpgradeItemPos = 0;

    private int _lastUserLevel = 1;
}

/*
 * Runs the lobby screen where the player fills two equip sets of summon cards and browses every
 * other card in a scrolling three-column grid. Start builds the grid once. OnEnable restores the
 * active set and snapshots both equip lists. The popup, drag-and-drop and clear handlers write
 * straight into GD.AccountData.InventoryCard_1/2 and then rerun SetEquipCard, OnUpdateInfo and
 * UpdateItemPos, in that order. OnDisable compares the lists against the snapshot and sends a
 * single web update if anything changed. Buying a slot deducts diamonds locally before the server
 * call.
 */
using UnityEngine;
using System.Collections.Generic;


public class SceneCard : MonoBehaviour
{
    /// <summary>
    /// UpdateItemPos sets this bar's value to scroll the first card with an upgrade marker into
    /// view.
    /// </summary>
    public UIProgressBar    m_ScrollBar;

	/// <summary>
	/// Only ever activated here, when a card's CostMP exceeds the cached LobbyManager m_MyMp; the
	/// equip still goes ahead.
	/// </summary>
	public GameObject	m_ManaMessageObj;
	/// <summary>
	/// Grid spacing used by SetItemPos: addWeight is the column step, addHeight the row step
	/// (negative, so rows go downward), titleHeight the gap between a section title and its first
	/// row.
	/// </summary>
	public float addWeight = 175f;
	public float addHeight = -230f;
	public float titleHeight = 150.0f;

	public PopupSelectCard	popupSelectItem;
	public PopupSelectCard	m_SelectCard;

	public GameObject	lockMessage;
	public UILabel		lockMessageLevel;
	public TweenAlpha[]	lockObj;

	public GameObject	popupSlotOpen;
	public UIButton		btnSlotOpen;
	public UILabel		slotOpenCost;

	/// <summary>
	/// Both rows are indexed by slot number up to GD.MaxEquipCard and by the account list indices,
	/// so each array needs at least that many entries.
	/// </summary>
	public UICardItem[] uiEquipCardSlot1;
	public UICardItem[] uiEquipCardSlot2;

	public GameObject	popupSelectSlot;
	/// <summary>
	/// The position of a slot in this array is the target slot index that OnSelectEquipCard writes
	/// to.
	/// </summary>
	public UICardItem[] uiSelectCardSlot;

	public UIPanel	itemPanel;
	public Transform	titleSummonType;
	public Transform	titleSkillType;

	/// <summary>
	/// Filled once by SetCardList with one list item per openable card; every refresh loop walks
	/// this list.
	/// </summary>
	private List<UICardItem>	_itemUISummonList = new List<UICardItem>();
	private List<UICardItem>	_itemUISkillList = new List<UICardItem>();
	
	/// <summary>
	/// Keyed by card id, then by an inner key; SetCardList reads only inner key 1.
	/// </summary>
	private Dictionary<int, Dictionary<int, STRUCT_MONSTER>>	_itemList;
	/// <summary>
	/// Persisted in PlayerPrefs "CardHold" as 1 or 0; when set, SetItemPos hides cards whose None
	/// flag is set.
	/// </summary>
	private bool	_holdItemOnly = false;
	/// <summary>
	/// The equip set being edited (ACCOUNT_EQUIP_CARD.SET1 or SET2), mirrored into
	/// GD.CurrentCardSlot so OnDisable can detect a set change.
	/// </summary>
	private int	_page;
	/// <summary>
	/// OnUpdateItemInfo refreshes lock states only when the account level rises above this;
	/// starting at 1 means a level-1 account never triggers it.
	/// </summary>
	private int	_lastUserLevel = 1;
		
	public UIToggle btnSet1;
	public UIToggle btnSet2;
	public UIToggle	holdOnly;
	public Transform	dropPanel;
	
	/// <summary>
	/// Holds the card being moved between OnChangeItem/OnCardDragStart and
	/// OnSelectEquipCard/OnCardDragRelease; each completed or cancelled move sets it back to null.
	/// </summary>
	UICardItem	_selectCard;
	UICardItem selectCard
	{
		get { return _selectCard; }
		set
		{
			_selectCard = value;
		}
	}

	LobbyManager _parent;

	void Awake()
	{
	}
	// Use this for initialization
	void Start ()
	{
		InitScene();
	}

	/// <summary>
	/// Runs every time the screen is shown, and on first activation before Start, so the list loops
	/// here find an empty list that first time.
	/// </summary>
	void OnEnable()
	{
		if(_parent == null)
		{
			_parent = FindObjectOfType(typeof(LobbyManager)) as LobbyManager;
		}

		// Both values start from the saved set, so they stay equal unless OnTogglePage changes the
		// page.
		_page = GD.AccountData.nUseCardInventory;
		GD.CurrentCardSlot = GD.AccountData.nUseCardInventory;
		btnSet1.startsActive = (_page == (int)ACCOUNT_EQUIP_CARD.SET1);
		btnSet2.startsActive = (_page == (int)ACCOUNT_EQUIP_CARD.SET2);
		
		// GetInt returns 0 for a missing key, so hold-only is off by default.
		_holdItemOnly = PlayerPrefs.GetInt("CardHold") == 1 ? true : false;
		holdOnly.startsActive = _holdItemOnly;

		popupSelectItem.gameObject.SetActive(false);
		
		popupSlotOpen.SetActive(false);
		popupSelectSlot.SetActive(false);
		
		lockMessage.SetActive(false);

		OnUpdateItemInfo();
		
		// Copied element by element so that the later in-place writes to the account lists show up
		// as differences in OnDisable.
		InventoryCard_1.Clear();
		for (int i = 0; i < GD.AccountData.InventoryCard_1.Count; i++)
		{
			InventoryCard_1.Add(GD.AccountData.InventoryCard_1[i]);
		}

		InventoryCard_2.Clear();
		for (int i = 0; i < GD.AccountData.InventoryCard_2.Count; i++)
		{
			InventoryCard_2.Add(GD.AccountData.InventoryCard_2[i]);
		}

		nUseCardInventory = GD.AccountData.nUseCardInventory;

		// Shows the equip tutorial while "tutorial_3" is still 0 and at least one inventory item
		// with a key of FN.MAX_ITEMCARD or more is in neither equip set.
		if (PlayerPrefs.GetInt("tutorial_3") == 0)
		{
			int _recard_count = 0;
			foreach (KeyValuePair<int, WebServer.stItem> item in GD.AccountData.InventoryItem)
			{
				if (item.Key < FN.MAX_ITEMCARD)
					continue;

				if (GD.AccountData.InventoryCard_1.Contains(item.Key))
					continue;

				if (GD.AccountData.InventoryCard_2.Contains(item.Key))
					continue;

				++_recard_count;
			}

			if (_recard_count >= 1)
				SetTutorial();
		}

		for (int i = 0; i < _itemUISummonList.Count; ++i)
		{
			UICardItem _item = _itemUISummonList[i];
			_item.UpdateInven();
		}

		// Caches MP for the CostMP checks made when a card is equipped.
		LobbyManager.Inst().m_MyMp = GD.GetUserMP();
	}

	public void TutorialSetMSGClose()
	{
		m_TutorialSetMSG.SetActive(false);
	}

	public void SetTutorial()
	{
		//Sfx
		m_TutorialSetSfx.SetActive(true);

		m_TutorialSetMSG.SetActive(true);
	}

	public void OnRefresh()
	{
		// Refreshes the select popup only while it is open, then updates inventory state on the
		// grid and on both equip rows.
		if(m_SelectCard.gameObject.active)
		{
			m_SelectCard.OnRefresh();
			popupSelectItem.SetItem(m_SelectCard.uiCard);
		}

		for (int i = 0; i < _itemUISummonList.Count; i++)
		{
			_itemUISummonList[i].UpdateInven();
		}


		for (int i = 0; i < uiEquipCardSlot1.Length; i++)
		{
			uiEquipCardSlot1[i].UpdateInven();
		}

		for (int i = 0; i < uiEquipCardSlot2.Length; i++)
		{
			uiEquipCardSlot2[i].UpdateInven();
		}
	}

	/// <summary>
	/// Writes the edited set back to nUseCardInventory and sends one update if the set or any slot
	/// changed. Example: snapshot [5,7,0] against current [7,5,0] differs at index 0, so the web
	/// update is sent.
	/// </summary>
	void OnDisable()
	{

		bool _need_update = false;

		if(GD.CurrentCardSlot != GD.AccountData.nUseCardInventory)
		{
			GD.AccountData.nUseCardInventory = GD.CurrentCardSlot;
			_need_update = true;
		}

		if(!_need_update)
		{
			// Indexes the snapshot with the account list's indices, so both must have the same
			// length; each check is skipped once a difference is found.
			for (int i = 0; i < GD.AccountData.InventoryCard_1.Count; i++)
			{
				if (GD.AccountData.InventoryCard_1[i] != InventoryCard_1[i])
				{
					_need_update = true;
					break;
				}
			}
		}

		if(!_need_update)
		{	
			for (int i = 0; i < GD.AccountData.InventoryCard_2.Count; i++)
			{
				if (GD.AccountData.InventoryCard_2[i] != InventoryCard_2[i])
				{
					_need_update = true;
					break;
				}
			}
		}

		if(_need_update)
		{
			//장착 변경 Web TCP로 감
			LobbyManager.Inst().Web_UpdateUpdateCardList();
		}
	}

	/// <summary>
	/// The order matters: UpdateItemPos hides grid cards that are equipped, so the grid from
	/// SetCardList must exist first.
	/// </summary>
	void InitScene()
	{
		SetEquipCard();
		SetCardList();
		UpdateItemPos();
	}

	void SetEquipCard()
	{
		int nCardID = GD.CurrentCardSlot;

		for (int i = 0; i < GD.AccountData.InventoryCard_1.Count; i++)
		{
			nCardID = GD.AccountData.InventoryCard_1[i];
			uiEquipCardSlot1[i].SetItemInfo(nCardID);
			uiEquipCardSlot1[i].SetClickRecipient(this.gameObject, "OnClickItem");
			uiEquipCardSlot1[i].dropPanel = dropPanel;
		}

		for (int i = 0; i < GD.AccountData.InventoryCard_2.Count; i++)
		{
			nCardID = GD.AccountData.InventoryCard_2[i];
			uiEquipCardSlot2[i].SetItemInfo(nCardID);
			uiEquipCardSlot2[i].SetClickRecipient(this.gameObject, "OnClickItem");
			uiEquipCardSlot2[i].dropPanel = dropPanel;
		}

		// Shows only unlocked slots. Example: nInventoryCardSlot 4 with MaxEquipCard 6 leaves
		// slots 0–3 visible and 4–5 hidden in all three rows.
		for(int i= 0; i< GD.MaxEquipCard; ++i)
		{
			uiEquipCardSlot1[i].gameObject.SetActive(i < GD.nInventoryCardSlot);
			uiEquipCardSlot2[i].gameObject.SetActive(i < GD.nInventoryCardSlot);
			uiSelectCardSlot[i].gameObject.SetActive(i < GD.nInventoryCardSlot);
		}
	}
	
	/// <summary>
	/// Appends a list item for each card that has an inner entry 1 with nonzero OpenGrade; nothing
	/// is cleared first, so only InitScene calls it.
	/// </summary>
	void SetCardList()
	{
		GameObject uiItemObj = null;
		UICardItem _item = null;
		GameObject itemObj = ResourcesManager.Load("UI/lobby/ui_card_list_item");
		_itemList = DataManager.Inst().MonsterCardData;
		Transform panel = itemPanel.transform;
		foreach(KeyValuePair<int, Dictionary<int, STRUCT_MONSTER>> item in _itemList)
		{
			Dictionary<int, STRUCT_MONSTER> monstr = item.Value;
			if(!monstr.ContainsKey(1))
				continue;

			if(monstr[1].OpenGrade == 0)
				continue;

			uiItemObj = FN.CreateGameObject(panel, itemObj, new Vector3(), new Vector3(), false);
			_item = uiItemObj.GetComponent<UICardItem>();
			_itemUISummonList.Add(_item);
			_item.cloneTime = 0.8f;
			_item.dropPanel = dropPanel;
			_item.SetItemInfo(item.Key);
			_item.SetClickRecipient(this.gameObject, "OnClickItem");
			
		}
	}

	/// <summary>
	/// -1 means no upgrade-marked card has been placed yet; UpdateItemPos resets it before each
	/// layout.
	/// </summary>
	int		m_FirstUpgradeItem = -1;
	float	m_UpgradeItemPos = 0;
	
	public void UpdateItemPos()
	{
		m_FirstUpgradeItem = -1;

		// The summon title sits at y 250 and the skill title stays hidden, so only the summon
		// section is laid out.
		float posY = 250;
		titleSummonType.gameObject.SetActive(true);
		posY = SetItemPos((int)CARD_TYPE.SUMMON_CARD, posY);
		posY -= titleHeight;

		titleSkillType.gameObject.SetActive(false);

		UIScrollView scrollView = itemPanel.GetComponent<UIScrollView>();
		if (scrollView != null)
			scrollView.ResetPosition();

		// Scrolls so the first card with an active upgrade marker is in view. Example: with
		// the marker on the second row (m_UpgradeItemPos -130), titleHeight 150 and addHeight -230,
		// the offset is (280 - 80) = 200, divided by the scrollable height.
		if(m_FirstUpgradeItem >= 0)
		{
			float height = scrollView.bounds.size.y - scrollView.panel.height;
			m_ScrollBar.value = (Mathf.Abs(m_UpgradeItemPos - titleHeight) - (Mathf.Abs(addHeight) - Mathf.Abs(titleHeight))) / height;
		}
	}

	/// <summary>
	/// Puts the section title at posY and visible cards in rows of three below it, beginning at x =
	/// -addWeight. It returns the y of the last placed row, or posY - titleHeight when no card is
	/// shown.
	/// </summary>
	float SetItemPos(int type, float posY)
	{
		Vector3 _tmpPos = new Vector3(0, posY, 0);
		List<UICardItem> _itemList = null;
		
		if(type == (int)CARD_TYPE.SUMMON_CARD)
		{
			titleSummonType.localPosition = _tmpPos;
			_itemList = _itemUISummonList;
		}
		else if(type == (int)CARD_TYPE.SKILL_CARD)
		{
			titleSkillType.localPosition = _tmpPos;
			_itemList = _itemUISkillList;
		}
		
		_tmpPos.x = - addWeight;
		_tmpPos.y = _tmpPos.y - titleHeight;

		Vector3 startPos = _tmpPos;
		int pos = 0;
		UICardItem _item = null;
		
		for(int i = 0; i <_itemList.Count; ++i)
		{
			_item = _itemList[i];
			if(_holdItemOnly && _item.None)
			{
				_item.gameObject.SetActive(false);
				continue;
			}
			
			// A card already in the current set is hidden, so each card shows either in the equip
			// row or in the grid, never in both.
			bool bUsed = false;
			if(_page == (int)ACCOUNT_EQUIP_CARD.SET1)
			{
				for (int j = 0; j < GD.AccountData.InventoryCard_1.Count; j++)
				{
					if (GD.AccountData.InventoryCard_1[j] == _item.Index)
					{
						bUsed = true;
						break;
					}
				}
			}
			else if(_page == (int)ACCOUNT_EQUIP_CARD.SET2)
			{
				for (int j = 0; j < GD.AccountData.InventoryCard_2.Count; j++)
				{
					if (GD.AccountData.InventoryCard_2[j] == _item.Index)
					{
						bUsed = true;
						break;
					}
				}
			}
			
			if(bUsed)
			{
				_item.gameObject.SetActive(false);
				continue;
			}

			btnSet1.startsActive = (_page == (int)ACCOUNT_EQUIP_CARD.SET1);
			btnSet2.startsActive = (_page == (int)ACCOUNT_EQUIP_CARD.SET2);

			_item.gameObject.SetActive(true);

			// Only visible cards advance pos. Example: pos 4 gives column 1, row 1, so x = -175 +
			// 175 = 0 and y = (250 - 150) - 230 = -130.
			_tmpPos.x = startPos.x + (pos % 3) * addWeight;
			_tmpPos.y = startPos.y + (pos / 3) * addHeight;

			_item.transform.localPosition = _tmpPos;

			// Records only the first visible card whose uiUpgrade is active, along with its row y,
			// for the scroll step in UpdateItemPos.
			if (m_FirstUpgradeItem == -1)
			{
				if (_item.uiUpgrade.active)
				{
					m_FirstUpgradeItem = i;
					m_UpgradeItemPos = _tmpPos.y;
				}
			}

			pos++;
		}
		return _tmpPos.y;
	}
	
	public void OnCheckHoldOnly()
	{
		_holdItemOnly = UIToggle.GetActiveToggle(holdOnly.group) == holdOnly;
		if(_holdItemOnly)
			PlayerPrefs.SetInt("CardHold", 1);
		else
			PlayerPrefs.SetInt("CardHold", 0);
		
		UpdateItemPos();
	}
	
	/// <summary>
	/// Moves to the other set only when that set's toggle is the active one in its group; otherwise
	/// the page stays as it was. Then it rebuilds the equip rows and the grid for that page.
	/// </summary>
	public void OnTogglePage()
	{
		if(_page != (int)ACCOUNT_EQUIP_CARD.SET2 && UIToggle.GetActiveToggle(btnSet1.group) != btnSet1)
		{
			_page = (int)ACCOUNT_EQUIP_CARD.SET2;
		}
		else if(_page != (int)ACCOUNT_EQUIP_CARD.SET1 && UIToggle.GetActiveToggle(btnSet2.group) != btnSet2)
		{
			_page = (int)ACCOUNT_EQUIP_CARD.SET1;
		}
		
		GD.CurrentCardSlot = _page;
		SetEquipCard();
		UpdateItemPos();
	}

	public void OnClickItem(UICardItem item)
	{
		// Index 0 or below marks an empty slot, which opens no popup.
		if(item.Index <= 0)return;

		popupSelectItem.gameObject.SetActive(true);
		popupSelectItem.SetItem(item);
	}

	public void OnChangeItem(UICardItem item)
	{
		_selectCard = item;
		popupSelectSlot.SetActive(true);

		// Reads MaxEquipCard entries from the account list, so that list must be at least that
		// long.
		for(int i = 0; i < GD.MaxEquipCard; ++i)
		{
			int _card_index = _page == (int)ACCOUNT_EQUIP_CARD.SET1 ?
				GD.AccountData.InventoryCard_1[i] : GD.AccountData.InventoryCard_2[i];

			uiSelectCardSlot[i].SetItemInfo(_card_index);
			uiSelectCardSlot[i].SetClickRecipient(this.gameObject, "OnSelectEquipCard");
			uiSelectCardSlot[i].gameObject.SetActive(i < GD.nInventoryCardSlot);
			uiEquipCardSlot1[i].gameObject.SetActive(i < GD.nInventoryCardSlot);
			uiEquipCardSlot2[i].gameObject.SetActive(i < GD.nInventoryCardSlot);
		}
	}

	/// <summary>
	/// Clears (sets to 0) the first slot in the current set that holds this card, then refreshes
	/// like the other equip handlers.
	/// </summary>
	public void OnClearEquipCard(UICardItem item)
	{
		if (_page == (int)ACCOUNT_EQUIP_CARD.SET1)
		{
			for (int i = 0; i < GD.MaxEquipCard; i++)
			{
				if (GD.AccountData.InventoryCard_1[i] == item.Index)
				{
					GD.AccountData.InventoryCard_1[i] = 0;
					break;
				}
			}
		}
		else if (_page == (int)ACCOUNT_EQUIP_CARD.SET2)
		{
			for (int i = 0; i < GD.MaxEquipCard; i++)
			{
				if (GD.AccountData.InventoryCard_2[i] == item.Index)
				{
					GD.AccountData.InventoryCard_2[i] = 0;
					break;
				}
			}
		}

		popupSelectSlot.SetActive(false);
		_selectCard = null;

		SetEquipCard();

		for (int i = 0; i < _itemUISummonList.Count; i++)
		{
			_itemUISummonList[i].OnUpdateInfo();
		}

		UpdateItemPos();
	}

	/// <summary>
	/// Called by a slot in the select popup; with no pending card it only closes the popup.
	/// </summary>
	public void OnSelectEquipCard(UICardItem item)
	{
		if(_selectCard == null)
		{
			if(popupSelectSlot.active == true)
				popupSelectSlot.SetActive(false);
			return;
		}

		// A nonzero card plays the equip sound and marks the tutorial as done so it won't appear
		// again.
		if (_selectCard.Index != 0)
		{
			LobbyManager.Inst().PlaySfxSound("equip_skill", 1f);
			if (PlayerPrefs.GetInt("tutorial_3") == 0)
			{
				m_TutorialSetSfx.SetActive(false);
				m_TutorialSetMSG.SetActive(false);

				PlayerPrefs.SetInt("tutorial_3", 1);
			}
		}
		if(_selectCard.GetItemInfo().CostMP > LobbyManager.Inst().m_MyMp)
		{
			m_ManaMessageObj.SetActive(true);
		}
		
		// The target slot is the clicked entry's position in uiSelectCardSlot.
		int slot = 0;
		for(slot = 0; slot < GD.MaxEquipCard; ++slot)
		{
			if(uiSelectCardSlot[slot] == item)
				break;
		}
		
		// Swaps when the card is already in the set. Example: [3,8,0], card 8 onto slot 0: index 1
		// takes 3, then slot 0 takes 8, giving [8,3,0]. Otherwise the slot's old card is simply
		// replaced.
		if (_page == (int)ACCOUNT_EQUIP_CARD.SET1)
		{
			for (int i = 0; i < GD.MaxEquipCard; i++)
			{
				if (GD.AccountData.InventoryCard_1[i] == _selectCard.Index)
				{
					GD.AccountData.InventoryCard_1[i] = GD.AccountData.InventoryCard_1[slot];
					break;
				}
			}
			GD.AccountData.InventoryCard_1[slot] = _selectCard.Index;
		}
		else if (_page == (int)ACCOUNT_EQUIP_CARD.SET2)
		{
			for (int i = 0; i < GD.MaxEquipCard; i++)
			{
				if (GD.AccountData.InventoryCard_2[i] == _selectCard.Index)
				{
					GD.AccountData.InventoryCard_2[i] = GD.AccountData.InventoryCard_2[slot];
					break;
				}
			}
			GD.AccountData.InventoryCard_2[slot] = _selectCard.Index;
		}
		
		popupSelectSlot.SetActive(false);
		_selectCard = null;

		SetEquipCard();

		for (int i = 0; i < _itemUISummonList.Count; i++)
		{
			_itemUISummonList[i].OnUpdateInfo();
		}

		UpdateItemPos();
	}

	public void OnCardDragStart(UICardItem item)
	{
		_selectCard = item;
	}

	/// <summary>
	/// Replaces the dragged equipped card with the grid card it was dropped on, in the first slot
	/// holding the dragged card. Any page other than SET2 edits set 1.
	/// </summary>
	private void ChangeInventory(UICardItem item)
	{
		if(GD.FindInvenItem(item.Index).nIndex == 0)
			return; //인벤토리에 없는 마리수는 장착 불가

		// Writes only when the drop target is one of the grid items; otherwise only the refresh
		// steps below run.
		for (int i = 0; i < _itemUISummonList.Count; i++)
		{
			if (_itemUISummonList[i] != item)
				continue;

			for (int j = 0; j < GD.MaxEquipCard; j++)
			{
				if (_page == (int)ACCOUNT_EQUIP_CARD.SET2)
				{
					if (GD.AccountData.InventoryCard_2[j] == _selectCard.Index)
					{
						GD.AccountData.InventoryCard_2[j] = item.Index;
						break;
					}
				}
				else if (GD.AccountData.InventoryCard_1[j] == _selectCard.Index)
				{
					GD.AccountData.InventoryCard_1[j] = item.Index;
					break;
				}
			}
		}

		SetEquipCard();

		for(int i = 0; i < _itemUISummonList.Count; i++)
		{
			_itemUISummonList[i].OnUpdateInfo();
		}
		
		UpdateItemPos();
	}
	
	/// <summary>
	/// item is the drop target. An equip slot of the current set swaps like OnSelectEquipCard; any
	/// other target goes to ChangeInventory.
	/// </summary>
	public void OnCardDragRelease(UICardItem item)
	{
		if (_selectCard == null)
			return;

	
		if(item == null)
		{
			_selectCard = null;
			return; //테이블 밖으로 끄집어 냈다.
		}
		
		if(_page == (int)ACCOUNT_EQUIP_CARD.SET1)
		{
			int slot1 = -1;
			for (int i = 0; i < GD.MaxEquipCard; ++i)
			{
				if (uiEquipCardSlot1[i] == item)
				{
					slot1 = i;
					break;
				}
			}
			
			// Not an equip slot in this set, so the drop counts as swapping with a grid card.
			if (slot1 == -1)
			{
				if(item.GetItemInfo().CostMP > LobbyManager.Inst().m_MyMp)//Select All에서 카드 교체 경우
				{
					m_ManaMessageObj.SetActive(true);
				}

				ChangeInventory(item);

				_selectCard = null;
				return;
			}
			
			// Same swap as OnSelectEquipCard: the dragged card's old position takes slot1's card,
			// then slot1 takes the dragged card.
			for (int i = 0; i < GD.MaxEquipCard; ++i)
			{
				if (GD.AccountData.InventoryCard_1[i] == _selectCard.Index)
				{
					GD.AccountData.InventoryCard_1[i] = GD.AccountData.InventoryCard_1[slot1];
					break;
				}
			}
			
			GD.AccountData.InventoryCard_1[slot1] = _selectCard.Index;
		}
		else if(_page == (int)ACCOUNT_EQUIP_CARD.SET2)
		{
			int slot2 = -1;
			for (int i = 0; i < GD.MaxEquipCard; ++i)
			{
				if (uiEquipCardSlot2[i] == item)
				{
					slot2 = i;
					break;
				}
			}
			
			if (slot2 == -1)
			{
				ChangeInventory(item);

				_selectCard = null;
				return;
			}

			for (int i = 0; i < GD.MaxEquipCard; ++i)
			{
				if (GD.AccountData.InventoryCard_2[i] == _selectCard.Index)
				{
					GD.AccountData.InventoryCard_2[i] = GD.AccountData.InventoryCard_2[slot2];
					break;
				}
			}
			
			GD.AccountData.InventoryCard_2[slot2] = _selectCard.Index;
		}

		// After a slot swap, the same sound, tutorial completion and mana warning follow as in
		// OnSelectEquipCard.
		if(_selectCard.Index != 0)
		{
			LobbyManager.Inst().PlaySfxSound("equip_skill", 1f);
			if (PlayerPrefs.GetInt("tutorial_3") == 0)
			{
				m_TutorialSetSfx.SetActive(false);
				m_TutorialSetMSG.SetActive(false);

				PlayerPrefs.SetInt("tutorial_3", 1);
			}
		}

		if(_selectCard.GetItemInfo().CostMP > LobbyManager.Inst().m_MyMp)
		{
			m_ManaMessageObj.SetActive(true);
		}
				
		_selectCard = null;

		SetEquipCard();
		
		for(int i = 0; i < _itemUISummonList.Count; ++i)
		{
			_itemUISummonList[i].OnUpdateInfo();
		}
		
		UpdateItemPos();
	}

	/// <summary>
	/// Simulates a click on the first grid card with this id; nothing happens if none matches.
	/// </summary>
	public	void	SelectUpgradeCard(int cardidx)
	{
		for(int i = 0; i< _itemUISummonList.Count; ++i)
		{
			UICardItem cardItem = _itemUISummonList[i];
			if (cardItem.Index == cardidx)
			{
				cardItem.OnClickUI();
				break;
			}
		}
	}

	/// <summary>
	/// Price is FN.CostCardSlot5, or FN.CostCardSlot6 once nInventoryCardSlot equals
	/// GD.DefaultEquipCard + 1. If diamonds are short, the cost shows red and the buy button is
	/// disabled.
	/// </summary>
	public void OnSelectEmptySlot()
	{
		if(GD.nInventoryCardSlot < GD.MaxEquipCard)
		{
			popupSlotOpen.SetActive(true);

			int slotNo = FN.CostCardSlot5;
			if(GD.nInventoryCardSlot == GD.DefaultEquipCard + 1)
			{
				slotNo = FN.CostCardSlot6;
			}
			
			slotOpenCost.text = slotNo.ToString("n0");

			if(GD.AccountData.nDiamond < slotNo)
				slotOpenCost.color = Color.red;
			else
				slotOpenCost.color = Color.white;
			
			btnSlotOpen.isEnabled = (GD.AccountData.nDiamond >= slotNo);
		}
	}

	/// <summary>
	/// Uses the same price rule as OnSelectEmptySlot, and sends slot number 1 or 2 to the server to
	/// match it.
	/// </summary>
	public void OnOpenEmptySlot()
	{
        if (GD.nInventoryCardSlot < GD.MaxEquipCard)
		{
			int slotPrice = FN.CostCardSlot5;
			int slotNo = 1;

			if(GD.nInventoryCardSlot == GD.DefaultEquipCard + 1)
			{
				slotPrice = FN.CostCardSlot6;
				slotNo = 2;
			}

			// Too few diamonds returns with the popup still open.
			if (GD.AccountData.nDiamond < slotPrice)
				return;

			if (slotNo == 1)
            {
                UAdbrix.UserSession("buy_slot_open1");
                UAdbrix.Retention("buy_slot_open1");
			}
            else
            {
                UAdbrix.UserSession("buy_slot_open2");
                UAdbrix.Retention("buy_slot_open2");
			}

			// The diamonds and both slot counts change locally before Web_OpenCardSlot, and
			// SetEquipCard then shows the new slot.
			GD.AccountData.nDiamond -= slotPrice;
			GD.AccountData.nInventoryCardMaxSlot += 1;
			GD.nInventoryCardSlot += 1;

			LobbyManager.Inst().Web_OpenCardSlot(slotNo);

			SetEquipCard();
			popupSlotOpen.SetActive(false);
        }
	}

	public void OnUpdateItemInfo()
	{
		if(_itemUISummonList == null)
			return;

		// Lock states are refreshed only after a level increase, after which the new level is
		// stored.
		if(_lastUserLevel >= GD.AccountData.nLevel)
			return;
		
		for(int i = 0; i < _itemUISummonList.Count; ++i)
		{
			_itemUISummonList[i].OnUpdateLock();
		}
	
		_lastUserLevel = GD.AccountData.nLevel;
	}

	#region LOCK
	public void OnClosePopupOpenSlot()
	{
		popupSlotOpen.SetActive(false);
	}

	/// <summary>
	/// Each call restarts every lockObj tween from its beginning.
	/// </summary>
	public void ShowLockMessage(string msg)
	{
		lockMessage.SetActive(true);
		lockMessageLevel.text = msg;
		
		for(int i = 0; i < lockObj.Length; ++i)
		{
			lockObj[i].ResetToBeginning();
			lockObj[i].PlayForward();
		}
	}
	
	public void HideLockMessage()
	{
		lockMessage.SetActive(false);
	}
	#endregion LOCK

	#region Inventory / 인벤토리 저장용 변수들
	/// <summary>
	/// Snapshot copies filled in OnEnable and compared with the account lists in OnDisable.
	/// </summary>
	List<int> InventoryCard_1 = new List<int>();
	List<int> InventoryCard_2 = new List<int>();
	int nUseCardInventory;
	#endregion Inventory / 인벤토리 저장용 변수들

	public GameObject m_TutorialSetSfx;
	public GameObject m_TutorialSetMSG;
}

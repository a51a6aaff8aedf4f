/*
 * Fills one equipment slot from an inventory item. SetItemInfo shows the given count, reloads the
 * inventory entry by that item's index and stores the equipped and unowned flags. OnUpdateInfo
 * then draws the frame, name, item-type label, icon, lock, equipped marker and level progress.
 * When the inventory entry is missing, the slot is cleared to its unowned state. The
 * STRUCT_EQUIPITEM passed in is overwritten by the table row looked up in OnUpdateInfo.
 */
using UnityEngine;

public class UIEquipBoxItem : MonoBehaviour 
{
	public UI2DSprite image;
	public UISprite imageGrade;
	
	public UIProgressBar barExp;
	public UILabel labelExp;
	public UILabel labelLevel;
	
	public GameObject uiLock;
	public UILabel lockLevel;
	public UILabel NameLabel;
	public UILocalize uiname;
	
	public GameObject uiNone;
	public GameObject uiInfo;
	public GameObject uiUpgrade;
	public GameObject uiEquipped;
	
	public UILabel getCount;
	
	public UILocalize m_uiGrade;
	
	private int _type = 0;
	private bool _none = false;
	private bool _equipped = false;
	private bool _upgrade = false;
	private bool _lock = false;
	private GameObject _clickRecipient = null;
	
	private STRUCT_EQUIPITEM _itemInfo;
	
	private WebServer.stItem Card;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	//---------------------------------------------------------------
	public void HideInfo()
	{
		uiInfo.SetActive(false);
	}
	
	//---------------------------------------------------------------
	public void SetItemInfo(WebServer.stItem card, STRUCT_EQUIPITEM info, bool equipped, bool none)
	{
		uiInfo.SetActive(true);
		
		// The count label uses the passed item. Every later field reads from Card, the inventory
		// entry fetched for the same index.
		getCount.text = string.Format("X {0}",card.nCount);
		Card = GD.FindInvenItem(card.nIndex);
		
		_itemInfo = info;
		_equipped = equipped;
		_none = none;
		
		OnUpdateInfo();
	}

	//---------------------------------------------------------------
	public void OnUpdateInfo()
	{
		imageGrade.spriteName = "img_cardback1";
		// When the inventory has no entry, the default back sprite is set and the slot is cleared.
		if( Card.nIndex <= 0 )
		{
			image.sprite2D = null;
			uiname.key = string.Empty;
			if( NameLabel == null )
				NameLabel = uiname.GetComponent<UILabel>();
			NameLabel.text = string.Empty;
			_lock = false;
			uiLock.SetActive(false);
			_equipped = false;
			uiEquipped.SetActive(false);
			_upgrade = false;
			uiUpgrade.SetActive(false);
			labelLevel.text = string.Empty;
			labelExp.text = string.Empty;
			barExp.value = 0.0f;
			uiNone.SetActive(true);
			uiInfo.SetActive(false);
			return;
		}
		
		// Level 0 is read as level 1 for the table lookup, so a fresh entry shows level-1 data.
		// labelLevel still prints the stored level.
		int lvl = Card.nLevel;
		if( lvl==0 )
			lvl = 1;
		
		_itemInfo = DataManager.Inst().GetEquipItemData(Card.nIndex, lvl);
		
		imageGrade.spriteName = string.Format("img_cardback{0}", _itemInfo.Rarity);
		
		uiname.key = _itemInfo.ID;
		uiname.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		// 이름색 변경.
		
		if( NameLabel == null )
		{
			NameLabel = uiname.GetComponent<UILabel>();
		}
		
		NameLabel.color = FN.ItemNameColor(_itemInfo.Rarity);
		
		if( m_uiGrade != null )
		{
			// Maps the item type to a localization key, and both ranged types share "WeaponRange".
			// Any other type leaves the previous key in place before the label is relocalized.
			if(_itemInfo.ItemType == (int)EQUIP_ITEM_TYPE.WeaponMelee)//근접
            {
                m_uiGrade.key = "WeaponMelee";
            }
            else if (_itemInfo.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange || _itemInfo.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
            {
                m_uiGrade.key = "WeaponRange";
            }
            else if (_itemInfo.ItemType == (int)EQUIP_ITEM_TYPE.Helmet)
            {
                m_uiGrade.key = "Helmet";
            }
            else if (_itemInfo.ItemType == (int)EQUIP_ITEM_TYPE.Armor)
            {
                m_uiGrade.key = "Armor";
            }
            else if (_itemInfo.ItemType == (int)EQUIP_ITEM_TYPE.Gloves)
            {
                m_uiGrade.key = "Gloves";
            }
            else if (_itemInfo.ItemType == (int)EQUIP_ITEM_TYPE.Shoes)
            {
                m_uiGrade.key = "Shoes";
            }
			m_uiGrade.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);			
		}
		
		Sprite icon = ResourcesManager.LoadSprite(string.Format("UI/Card/{0}", _itemInfo.ID));
		if(icon != null)
		{
			image.sprite2D = icon;	
		}
		else
		{
			image.sprite2D = null;		
		}
		
		// The lock depends only on OpenGrade compared with the account level, not on whether the
		// item is owned.
		if( _itemInfo.OpenGrade > GD.AccountData.nLevel )
		{
			uiLock.SetActive(true);
			
			string name = DataManager.Inst().GetUserGradeData(_itemInfo.OpenGrade).ID;
			lockLevel.text = string.Format(Localization.Get("ItemLockLevel"), Localization.Get(name));
			
			_lock = true;
		}
		else
		{
			_lock = false;
			uiLock.SetActive(false);
		}
		
		// _none and _equipped come from the caller, not from the inventory entry, and they decide
		// which panel and markers show.
		uiNone.SetActive(_none);
		uiInfo.SetActive(!_none);
		uiEquipped.SetActive(_equipped);
		
		_upgrade = false;
		uiUpgrade.SetActive(_upgrade);
		
		if( _none == false )
		{
			// Equipment levels reuse the card level-up table keyed by rarity and level. A Card of
			// 5 with an nCount of 2 gives the label "2/5" and a bar of 0.4. A Card of 0 or a
			// missing row shows MAX.
			if( DataManager.Inst().CheckCardLevelDataContains(_itemInfo.Rarity,_itemInfo.Level) )
			{
				STRUCT_CARDLEVELUP data = DataManager.Inst().GetCardLevelUpData(_itemInfo.Rarity, _itemInfo.Level);
				
				labelLevel.text = Card.nLevel.ToString();
				if( data.Card > 0 )
				{
					labelExp.text = string.Format("{0}/{1}", Card.nCount, data.Card);
					barExp.value = (float)Card.nCount / (float)data.Card;
					
					_upgrade = Card.nCount >= data.Card;
					uiUpgrade.SetActive(_upgrade);
				}
				else
				{
					labelExp.text = "MAX";
					barExp.value = 1.0f;
					_upgrade = false;
					uiUpgrade.SetActive(_upgrade);
				}
			}
			else
			{
				labelLevel.text = Card.nLevel.ToString();
				labelExp.text = "MAX";
				barExp.value = 1.0f;
				_upgrade = false;
				uiUpgrade.SetActive(_upgrade);
			}
		}
	}
}

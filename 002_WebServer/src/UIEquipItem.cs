using UnityEngine;

/// <summary>
/// Equipment card, the equipment twin of UICardItem: icon, rarity back, level, owned copies
/// against the copies the next level needs, upgrade mark, lock by OpenGrade and equipped mark.
/// A tap sends "OnClickItem" (this) to the recipient, or "ShowLockMessage" when locked.
/// </summary>
public class UIEquipItem : MonoBehaviour
{
	public UI2DSprite image;
	public UISprite imageGrade;

	public UIProgressBar barExp;
	public UILabel labelExp;
	public UILabel labelLevel;

	public GameObject uiLock;
	public UILabel lockLevel;

	public GameObject uiNone;
	public GameObject uiInfo;
	public GameObject uiUpgrade;
	public GameObject uiEquipped;

	public UILocalize uiname;
	public UILabel uinameLabel;

	private bool _none = false;
	private bool _equipped = false;
	private bool _upgrade = false;
	private bool _lock = false;
	private GameObject _clickRecipient = null;

	private STRUCT_EQUIPITEM _itemInfo;
	private WebServer.stItem _card = new WebServer.stItem();

	/// <summary>
	/// A copy of the inventory entry when owned; otherwise the entry it was set with.
	/// </summary>
	public WebServer.stItem Card
	{
		get { return _card; }
	}

	public bool Equipped
	{
		get { return _equipped; }
		set
		{
			_equipped = value;
			uiEquipped.SetActive(value);
		}
	}

	public string ID
	{
		get { return _itemInfo.ID; }
	}

	public int ItemType
	{
		get { return _itemInfo.ItemType; }
	}

	public bool None
	{
		get { return _none; }
	}

	public bool Upgrade
	{
		get { return _upgrade; }
	}

	public STRUCT_EQUIPITEM GetItemInfo()
	{
		return _itemInfo;
	}

	//---------------------------------------------------------------
	public void SetItemInfo(WebServer.stItem card, STRUCT_EQUIPITEM info, bool equipped = false)
	{
		_card = card;
		_itemInfo = info;
		_equipped = equipped;

		OnUpdateInfo();
	}

	public void SetClickRecipient(GameObject recipient)
	{
		_clickRecipient = recipient;
	}

	/// <summary>
	/// Rebuilds only when the owned level or count changed.
	/// </summary>
	public void UpdateInven()
	{
		WebServer.stItem inven = GD.FindInvenItem(_card.nIndex);
		if (inven.nIndex == 0 && _none)
			return;

		if (inven.nIndex != 0 && !_none && inven.nLevel == _card.nLevel && inven.nCount == _card.nCount)
			return;

		OnUpdateInfo();
	}

	//---------------------------------------------------------------
	public void OnUpdateInfo()
	{
		if (_card.nIndex <= 0)
			return;

		WebServer.stItem inven = GD.FindInvenItem(_card.nIndex);
		_none = inven.nIndex == 0;
		if (!_none)
		{
			// 인벤토리 값의 사본 (레벨, 개수)
			_card = new WebServer.stItem(inven.nIndex, inven.nLevel, inven.nCount);
			_itemInfo = DataManager.Inst().GetEquipItemData(inven.nIndex, inven.nLevel > 0 ? inven.nLevel : 1);
		}
		else
		{
			_itemInfo = DataManager.Inst().GetEquipItemData(_card.nIndex, 1);
		}

		imageGrade.spriteName = string.Format("img_cardback{0}", _itemInfo.Rarity);

		uiname.key = _itemInfo.ID;
		uiname.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);

		// 이름색 변경.
		if (uinameLabel == null)
			uinameLabel = uiname.GetComponent<UILabel>();
		if (uinameLabel != null)
			uinameLabel.color = FN.ItemNameColor(_itemInfo.Rarity);

		image.sprite2D = ResourcesManager.LoadSprite(string.Format("UI/Card/{0}", _itemInfo.ID));

		OnUpdateLock();

		uiNone.SetActive(_none);
		uiInfo.SetActive(!_none);
		uiEquipped.SetActive(_equipped);

		_upgrade = false;
		if (!_none)
		{
			labelLevel.text = _card.nLevel.ToString();

			STRUCT_CARDLEVELUP data = new STRUCT_CARDLEVELUP();
			if (DataManager.Inst().CheckCardLevelDataContains(_itemInfo.Rarity, _itemInfo.Level))
				data = DataManager.Inst().GetCardLevelUpData(_itemInfo.Rarity, _itemInfo.Level);

			// 필요 카드가 0이면 최대 레벨
			if (data.Card > 0)
			{
				labelExp.text = string.Format("{0}/{1}", _card.nCount, data.Card);
				barExp.value = (float)_card.nCount / (float)data.Card;
				_upgrade = _card.nCount >= data.Card;
			}
			else
			{
				labelExp.text = "MAX";
				barExp.value = 1.0f;
			}
		}
		uiUpgrade.SetActive(_upgrade);

		// Only turns the lobby equipment alarm on, as UICardItem does for cards.
		if (_upgrade && LobbyManager.Inst() != null)
			LobbyManager.Inst().ActiveEquipmentAlarm(true);
	}

	/// <summary>
	/// Only items not owned are locked; an owned item stays usable below its open grade.
	/// </summary>
	public void OnUpdateLock()
	{
		if (_card.nIndex <= 0)
			return;

		_lock = _none && _itemInfo.OpenGrade > GD.AccountData.nLevel;
		uiLock.SetActive(_lock);

		if (_lock)
		{
			string name = DataManager.Inst().GetUserGradeData(_itemInfo.OpenGrade).ID;
			lockLevel.text = string.Format(Localization.Get("ItemLockLevel"), Localization.Get(name));
		}
	}

	//---------------------------------------------------------------
	public void OnClickUI()
	{
		if (_clickRecipient == null)
			return;

		if (_lock)
		{
			string name = DataManager.Inst().GetUserGradeData(_itemInfo.OpenGrade).ID;
			string lockmsg = string.Format(Localization.Get("LockCardOpenMessage"), Localization.Get(name));
			_clickRecipient.SendMessage("ShowLockMessage", lockmsg, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			_clickRecipient.SendMessage("OnClickItem", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/*
 * A draggable card slot that mirrors one card from the player's inventory. SetItemInfo, or
 * OnEnable through UpdateInven, loads the inventory entry and monster data, and OnUpdateInfo draws
 * the rarity, name, icon, costs, lock, level progress and upgrade state. Clicks and drag events
 * are not handled here. They are forwarded by SendMessage to a recipient set through
 * SetClickRecipient, and a dragged clone inherits that recipient in OnClone. Cards the player does
 * not own, or cannot afford with the lobby's current MP, are drawn with a gray shader, and only
 * owned cards become interactable.
 */
using UnityEngine;

public class UICardItem : UIDragDropItem
{
	public GameObject info;
	public GameObject empty;
	
	public UISprite imageGrade;
	public UI2DSprite image;
	
	public UISprite costIcon1;
	public UISprite costIcon2;
	public UILabel costValue1;
	public UILabel costValue2;
	
	public UIProgressBar barExp;
	public UILabel labelExp;
	public UILabel labelLevel;
	
	public GameObject uiLock;
	public UILabel lockLevel;
	
	public GameObject uiNone;
	public GameObject uiInfo;
	public GameObject uiUpgrade;
	
	public Transform dropPanel;
	
	public UILocalize uiname;
	public UILabel uinameLabel;
	
	private int _type = 0;
	private int _index = 0;
	private bool _none = false;
	private bool _upgrade = false;
	private bool _lock = false;
	private GameObject _clickRecipient = null;
    private string _clickMethod;
	private STRUCT_MONSTER _itemInfo;
	private WebServer.stItem _levelInfo;

	/// <summary>
	/// These shaders are shared by all instances and looked up once in Awake. SetGray swaps the
	/// image between them.
	/// </summary>
	static Shader ShaderRender = null;
	static Shader ShaderRenderGray;
	
	/// <summary>
	/// Records the shader currently applied, so SetGray reassigns it only when the state actually
	/// changes.
	/// </summary>
	bool grayMode = false;
	
	GameObject ClickRecipient
	{
		get { return _clickRecipient; }
		set { _clickRecipient = value; }
	}
	
	public int Type
	{
		get { return _type; }
		set { _type = value; }
	}
	
	public int Index
	{
		get { return _index; }
		set { _index = value; }
	}
	
	public bool Lock
	{
		get { return _lock; }
		set { _lock = value; }
	}
	
	/// <summary>
	/// Setting None also switches which of the unowned and owned panels is visible, keeping both in
	/// step with the flag.
	/// </summary>
	public bool None
	{
		get { return _none; }
		set
		{
			uiNone.SetActive(value);
			uiInfo.SetActive(!value);
			_none = value;
		}
	}
	
	public bool Upgrade
	{
		get { return _upgrade; }
		set
		{
			uiUpgrade.SetActive(value);
			_upgrade = value;
		}
	}
	
	/// <summary>
	/// Caches the transform and colliders that the drag-drop base class works with, without calling
	/// the base Awake.
	/// </summary>
	protected override void Awake()
	{
		mTrans = transform;
		mCollider = gameObject.GetComponent<Collider>();
		mCollider2D = gameObject.GetComponent<Collider2D>();
		
		if( ShaderRender == null )
		{
			ShaderRender = Shader.Find("Unlit/Transparent Colored");
		}
		
		if( ShaderRenderGray == null )
		{
			ShaderRenderGray = Shader.Find("Unlit/Transparent Gray");
		}
		
		grayMode = false;
	}
	
	//---------------------------------------------------------------
	public void Init()
	{
		uiLock.SetActive(false);
		
		uiNone.SetActive(false);
		uiInfo.SetActive(true);
		
		labelLevel.text = "1";
		labelExp.text = "0/4";
		barExp.value = 0;
		
		uiUpgrade.SetActive(false);
		
		imageGrade.spriteName = "img_cardback1";
		
		if( info != null )
			info.SetActive(false);
		
		if( empty != null )
			empty.SetActive(true);
		
		if( _levelInfo == null )
		{
			_index = 0;
		}
		
		interactable = false;
	}
	
	//---------------------------------------------------------------
	public void SetItemInfo(int index)
	{
		Init();
		_index = index;
		
		if( info != null )
			info.SetActive(_index > 0);
		
		if( empty != null )
			empty.SetActive(_index <= 0);
		
		if( _index <= 0 )
			return;
		
		OnUpdateInfo();
	}

	//---------------------------------------------------------------
	void OnEnable()
	{
		// The condition reads as (an entry has been read and is owned) or (an index is set). In
		// either case UpdateInven reloads only if the inventory count or level changed. With index
		// 0 and no entry read, a lookup that finds nothing returns here, before the cost check.
		if(_levelInfo!=null&&_levelInfo.nIndex!=0||_index!=0)
			UpdateInven();
		else
		{
			if(_levelInfo==null)
			{
				WebServer.stItem newLevelinfo = GD.FindInvenItem(_index);
				if(newLevelinfo.nIndex == 0)
					return;
				UpdateInven();
			}
		}
		
		// Affordability is checked again on every enable. Over budget turns the cost red and grays
		// the card; otherwise only unowned cards stay gray.
		int mymp = LobbyManager.Inst().m_MyMp;
		if( _itemInfo.CostMP > mymp )
		{
			costValue1.color = Color.red;
			SetGray(true);
		}
		else
		{
			costValue1.color = Color.white;
			SetGray(_none);
		}
		
		// Rebuilds the lock text from the current localization whenever the lock marker is
		// showing.
		if( uiLock.active )
		{
			string name = DataManager.Inst().GetUserGradeData(_itemInfo.OpenGrade).ID;
			lockLevel.text = string.Format(Localization.Get("ItemLockLevel"), Localization.Get(name));
		}
	}
	
	public void UpdateInven()
	{
		WebServer.stItem newLevelinfo = GD.FindInvenItem(_index);
		// The first read, or a change in count or level, triggers a full redraw. An unchanged
		// entry skips OnUpdateInfo.
		if( _levelInfo == null || ( newLevelinfo.nCount != _levelInfo.nCount||newLevelinfo.nLevel!= _levelInfo.nLevel) )
		{
			_levelInfo = newLevelinfo;
			OnUpdateInfo();
		}
	}
	
	//---------------------------------------------------------------
	public void SetClickRecipient(GameObject recipient, string method="OnClickItem")
	{
		// Named methods are called on this object. Without a recipient, clicks are ignored and
		// drag events are not reported.
		_clickRecipient = recipient;
        _clickMethod = method;
	}
	
	public void OnUpdateLock()
	{
		if(_index <=0)
			return;
		
		// Only unowned cards can be locked. An owned card whose OpenGrade is above the account
		// level still shows as unlocked.
		if(_none &&_itemInfo.OpenGrade>GD.AccountData.nLevel)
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
		
	}
	
	public void SetGray(bool gray)
	{
		if( grayMode == gray )
			return;
		
		grayMode = gray;
		
		if( gray )
		{
			image.shader = ShaderRenderGray;
		}
		else
		{
			image.shader = ShaderRender;
		}
	}
	//---------------------------------------------------------------
	public void OnUpdateInfo()
	{
		imageGrade.spriteName = "img_cardback1";
		
		// The card starts non-interactable, so empty or unowned cards cannot be dragged. Only the
		// owned branch below enables it.
		interactable = false;
		
		if( _index <= 0 )
		{
			return;
		}			
		
		_levelInfo = GD.FindInvenItem(_index);
		
		if( _levelInfo.nIndex == 0 )
		{
			_none = true;
			_itemInfo = DataManager.Inst().GetMonsterData(_index, 1);
		}
		else
		{
			_itemInfo = DataManager.Inst().GetMonsterData(_index, _levelInfo.nLevel);
			_none = false;
		}
		
		
		int mymp = LobbyManager.Inst().m_MyMp;
		if( _itemInfo.CostMP > mymp )
		{
			costValue1.color = Color.red;
			SetGray(true);
		}
		else
		{
			costValue1.color = Color.white;
			SetGray(_none);
		}

		uiname.key = _itemInfo.ID;
		uiname.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		
		imageGrade.spriteName = string.Format("img_cardback{0}", _itemInfo.Rarity);
		
		Sprite icon = ResourcesManager.LoadSprite(string.Format("UI/Card/{0}", _itemInfo.ID));
		if(icon != null)
		{
			image.sprite2D = icon;	
		}
		else
		{
			image.sprite2D = null;
		}
		
		// 이름색 변경.
		if( uinameLabel == null )
		{
			uinameLabel = uiname.GetComponent<UILabel>();
		}
		
		uinameLabel.color = FN.ItemNameColor(_itemInfo.Rarity);
		
		// cost
		costValue1.text = _itemInfo.CostMP.ToString();
		costValue2.text = _itemInfo.CostMat.ToString();
		
		// lock
		if( _none && _itemInfo.OpenGrade > GD.AccountData.nLevel )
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
		
		uiNone.SetActive(_none);
		uiInfo.SetActive(!_none);
	
		_upgrade = false;
		uiUpgrade.SetActive(_upgrade);
		
		if( _none == false )
		{
			interactable = true;
			if( DataManager.Inst().CheckCardLevelDataContains(_itemInfo.Rarity,_itemInfo.Level) )
			{
				STRUCT_CARDLEVELUP data = DataManager.Inst().GetCardLevelUpData(_itemInfo.Rarity, _itemInfo.Level);
				
				labelLevel.text = _levelInfo.nLevel.ToString();
				if( data.Card > 0 )
				{
					labelExp.text = string.Format("{0}/{1}", _levelInfo.nCount, data.Card);
					barExp.value = (float)_levelInfo.nCount / (float)data.Card;
					
					// An nCount of 4 against a Card of 4 makes the card upgradable. An nCount of 3
					// gives a ratio of 0.75 and no marker.
					_upgrade = _levelInfo.nCount >= data.Card;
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
				labelLevel.text = _levelInfo.nLevel.ToString();
				labelExp.text = "MAX";
				barExp.value = 1.0f;
				_upgrade = false;
				uiUpgrade.SetActive(_upgrade);
			}
		}
		
		// Any upgradable card turns on the lobby's card alarm. Nothing in this class switches it
		// off.
		if(_upgrade==true && LobbyManager.Inst().m_CardAlarm.active == false)
		{
			LobbyManager.Inst().ActiveCardAlarm(true);
		}
	}
	
	//---------------------------------------------------------------
	public void OnClickUI()
	{
		if(_clickRecipient==null)return;
		
		// A locked card sends a formatted lock message naming the required grade instead of
		// calling the configured click method.
		if( _lock )
		{
			string name = DataManager.Inst().GetUserGradeData(_itemInfo.OpenGrade).ID;
			string lockmsg = string.Format(Localization.Get("LockCardOpenMessage"), Localization.Get(name));
			_clickRecipient.SendMessage("ShowLockMessage", lockmsg, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			_clickRecipient.SendMessage(_clickMethod, this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//---------------------------------------------------------------
	public STRUCT_MONSTER GetItemInfo()
	{
		return _itemInfo;
	}

	//---------------------------------------------------------------
	protected override void OnDragDropRelease(GameObject surface)
	{
		// Dropping onto another card reports that target card and destroys the dragged object
		// without running the base release. Any other drop reports this card and lets the base
		// class finish.
		if( surface != null )
		{
			UICardItem uicarditem = surface.GetComponent<UICardItem>();
			if( uicarditem != null )
			{
				if( _clickRecipient != null )
				{
					_clickRecipient.SendMessage("OnCardDragRelease", uicarditem, SendMessageOptions.DontRequireReceiver);
				}
				NGUITools.Destroy(gameObject);
				return;
			}
		}
		
		if( _clickRecipient != null )
		{
			_clickRecipient.SendMessage("OnCardDragRelease", this, SendMessageOptions.DontRequireReceiver);
		}
		
		base.OnDragDropRelease(surface);
	}

	/// <summary>
	/// The clone copies the original's recipient and index, is reparented under dropPanel, and
	/// reports the drag start along with the original card.
	/// </summary>
	protected override void OnClone(GameObject original)
	{
		UICardItem orgItem = original.GetComponent<UICardItem>();
		_clickRecipient = orgItem.ClickRecipient;
		transform.parent = dropPanel;
		
		SetItemInfo(orgItem.Index);
		
		if( _clickRecipient != null )
		{
			_clickRecipient.SendMessage("OnCardDragStart", orgItem, SendMessageOptions.DontRequireReceiver);
		}
	}
}

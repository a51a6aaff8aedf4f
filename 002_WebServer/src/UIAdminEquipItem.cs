/*
 * Displays one equipment item with the same flow as the card slot. SetItemInfo resets the view and
 * stores the server record. For a positive index, OnUpdateInfo reads the item by index and level,
 * sets its localized name and rarity colour, and fills the level and progress bar. It has no empty
 * placeholder and no click handling.
 */
using UnityEngine;

public class UIAdminEquipItem : MonoBehaviour {

	public GameObject info;
	public UIProgressBar barExp;
	public UILabel labelExp;
	public UILabel labelLevel;
	public UILocalize uiname;
	public UILabel uinameLabel;
	private int _type;
	private int _index;
	private bool _none;
	private bool _upgrade;
	private bool _lock;
	
	private GameObject _clickRecipient = null;
	private string   _clickMethod;
	
	private STRUCT_EQUIPITEM _itemInfo;
	private WebServer.stItem _levelInfo;
	
	private GameObject ClickRecipient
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
	
	public bool None
	{
		get { return _none; }
		set { _none = value; }
	}
	
	public bool Upgrade
	{
		get { return _upgrade; }
		set { _upgrade = value; }
	}
	
	private bool grayMode;
	void Awake()
	{
		grayMode = false;
	}
	
	public void Init()
	{
		labelLevel.text = "1";
		labelExp.text = "0/4";
		barExp.value = 0.0f;
		
		if (info != null) {
			info.SetActive (false);
		}
		
		// Resets the index only before the first record arrives; later calls keep it.
		if (_levelInfo == null) {
			_index = 0;
		}
	}
	
	public void SetItemInfo(WebServer.stItem _Info)
	{
		Init ();
		_levelInfo = _Info;
		
		_index = _levelInfo.nIndex;
		
		if (info != null) {
			info.SetActive (_index > 0);
		}
		
		// An index of 0 or less ends here, with the info object hidden and the Init defaults in
		// place.
		if (_index <= 0)
			return;
		
		OnUpdateInfo ();
	}
	
	public void SetClickRecipient(GameObject recipient,  string method = "OnClickItem")
	{
		_clickRecipient = recipient;
		_clickMethod = method;
	}
	
	public void SetGray(bool gray)
	{
		if (grayMode == gray)
			return;
		
		grayMode = gray;
	}
	
	public void OnUpdateInfo()
	{
		if (_index <= 0)
			return;
		
		// When the record's index is 0, the item is read at level 1 and flagged none, which skips
		// the progress block below.
		if (_levelInfo.nIndex == 0) {
			_none = true;
			_itemInfo = DataManager.Inst().GetEquipItemData (_index, 1);
		} else {
			_itemInfo = DataManager.Inst ().GetEquipItemData (_index, _levelInfo.nLevel);
			_none = false;
		}
		
		SetGray (_none);
		
		uiname.key = _itemInfo.ID;
		uiname.BroadcastMessage ("OnLocalize", SendMessageOptions.DontRequireReceiver);
		
		if (uinameLabel == null) {
			uinameLabel = uiname.GetComponent<UILabel> ();
		}		
		uinameLabel.color = FN.ItemNameColor (_itemInfo.Rarity);
		_lock = false;
		_upgrade = false;
		// Progress uses the card level-up table, keyed by the item's rarity and level; for
		// example, 2 of 5 shows 2/5 and a 0.4 bar.
		if (false == _none) 
		{
			if (DataManager.Inst ().CheckCardLevelDataContains (_itemInfo.Rarity, _itemInfo.Level)) 
			{
				STRUCT_CARDLEVELUP CardLevelUP = DataManager.Inst ().GetCardLevelUpData (_itemInfo.Rarity, _itemInfo.Level);
				labelLevel.text = _levelInfo.nLevel.ToString ();
				
				// A threshold that isn't positive means maxed: the bar is full and upgrade stays
				// off.
				if (CardLevelUP.Card > 0) { 
					labelExp.text = string.Format ("{0}/{1}", _levelInfo.nCount, CardLevelUP.Card);
					barExp.value = (float)_levelInfo.nCount / (float)CardLevelUP.Card;
					_upgrade = (_levelInfo.nCount >= CardLevelUP.Card);
				} else {
					labelExp.text = "MAX";
					barExp.value = 1.0f;
					_upgrade = false;
				}
			} else {
				labelLevel.text = _levelInfo.nLevel.ToString ();
				labelExp.text = "MAX";
				barExp.value = 1.0f;
				_upgrade = false;
			}
		}
	}
}

/*
 * Fills one card slot in a box view from a card index. SetItemInfo resets the slot with Init,
 * stores the index and a count, then OnUpdateInfo reads the player's inventory entry and the
 * monster table to draw the rarity frame, name, icon, costs, lock state and level progress. An
 * index of zero or less leaves the slot in its empty state. The inventory entry decides whether
 * the card is drawn as unowned (_none) and which level's data is used.
 */
using UnityEngine;

public class UICardBoxItem : MonoBehaviour {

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
	
	public UILabel getCount;
	public UILocalize m_Grade;
	
	private int _type = 0;
	private int _index = 0;
	private bool _none = false;
	private bool _upgrade = false;
	private bool _lock = false;
	private GameObject _clickRecipient = null;
    private string _clickMethod;
	private STRUCT_MONSTER _itemInfo;
	private WebServer.stItem _levelInfo;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	//---------------------------------------------------------------
	public void HideInfo()
	{
		info.SetActive(false);
	}
	
	//---------------------------------------------------------------
	public void Init()
	{
		imageGrade.spriteName = "img_cardback1";
		
		if( info != null )
			info.SetActive(false);
		
		if( empty != null )
			empty.SetActive(true);
		
		// The index is cleared only while no inventory entry has been read, so a slot that was
		// already filled keeps its index across Init.
		if( _levelInfo == null )
		{
			_index = 0;
		}
	}
	
	//---------------------------------------------------------------
	public void SetItemInfo(int getcnt, int index)
	{
		Init();
		
		_index = index;
		
		if( info != null )
			info.SetActive(_index > 0);
		
		if( empty != null )
			empty.SetActive(_index <= 0);
		
		// Empty slots stop here, before the count label and the card details are written.
		if( _index <= 0 )
		{
			return;
		}
		
		getCount.text = string.Format("X {0}",getcnt);
				
		
		OnUpdateInfo();
	}

	//---------------------------------------------------------------
	public void OnUpdateInfo()
	{
		imageGrade.spriteName = "img_cardback1";

		if( _index <= 0 )
			return;
		
		_levelInfo = GD.FindInvenItem(_index);
		
		// An inventory entry with nIndex 0 is treated as not owned, and the level-1 table row is
		// used for display instead.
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
		
		uiname.key = _itemInfo.ID;
		uiname.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		
		// Rarity picks the frame sprite, so rarity 3 gives "img_cardback3".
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
		
		if( m_Grade != null )
		{
			m_Grade.key = ((RARITY_TYPE)_itemInfo.Rarity).ToString();
			m_Grade.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		}
		
		// cost
		costValue1.text = _itemInfo.CostMP.ToString();
		costValue2.text = _itemInfo.CostMat.ToString();
		
		// lock
		if( _itemInfo.OpenGrade > GD.AccountData.nLevel )
		{
			// Unlike UICardItem, this lock applies whether or not the card is owned. It depends
			// only on the account level being below the card's OpenGrade.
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
			// Level progress comes from the level-up table keyed by rarity and level. With a Card
			// of 4 and an nCount of 5, the label reads "5/4", the bar ratio is 1.25 and the
			// upgrade marker shows. A Card of 0 or a missing row shows MAX.
			if( DataManager.Inst().CheckCardLevelDataContains(_itemInfo.Rarity,_itemInfo.Level) )
			{
				STRUCT_CARDLEVELUP data = DataManager.Inst().GetCardLevelUpData(_itemInfo.Rarity, _itemInfo.Level);
				
				labelLevel.text = _levelInfo.nLevel.ToString();
				if( data.Card > 0 )
				{
					labelExp.text = string.Format("{0}/{1}", _levelInfo.nCount, data.Card);
					barExp.value = (float)_levelInfo.nCount / (float)data.Card;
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
	}
}

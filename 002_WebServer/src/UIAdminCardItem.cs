/*
 * Shows one card in an admin list. SetItemInfo takes a server item record and shows the info view
 * or the empty view depending on its index. OnUpdateInfo looks the card up by index and level to
 * set its localized name, rarity colour and progress to the next level. Clicks go by SendMessage
 * to the recipient given to SetClickRecipient, or become a lock message when Lock is set.
 */
using UnityEngine;

public class UIAdminCardItem : MonoBehaviour {

	public GameObject info;
	public GameObject empty;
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

	private STRUCT_MONSTER _itemInfo;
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

	/// <summary>
	/// Shared by all instances and looked up only by the first one to wake.
	/// </summary>
	private static Shader ShaderRender = null;
	private static Shader ShaderRenderGray;

	private bool grayMode;
	void Awake()
	{
		if (ShaderRender == null) {
			ShaderRender = Shader.Find ("Unlit/Transparent Colored");
		}
		if (ShaderRenderGray == null) {
			ShaderRenderGray = Shader.Find ("Unlit/Transparent Gray");
		}
		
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

		if (empty != null) {
			empty.SetActive (true);
		}

		// The index is zeroed only while no record has been stored yet.
		if (_levelInfo == null) {
			_index = 0;
		}
	}

	public void SetItemInfo(WebServer.stItem _Info)
	{
		// Init runs first, so a record with index 0 leaves the slot in its reset, empty look.
		Init ();
		_levelInfo = _Info;

		_index = _levelInfo.nIndex;

		if (info != null) {
			info.SetActive (_index > 0);
		}

		if (empty != null) {
			empty.SetActive (_index <= 0);
		}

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
			
		// This branch is reached only if Index was set directly to a positive value; the card is
		// then read at level 1 and marked none.
		if (_levelInfo.nIndex == 0) {
			_none = true;
			_itemInfo = DataManager.Inst().GetMonsterData (_index, 1);
		} else {
			_itemInfo = DataManager.Inst ().GetMonsterData (_index, _levelInfo.nLevel);
			_none = false;
		}

		SetGray (_none);

		uiname.key = _itemInfo.ID;
		uiname.BroadcastMessage ("OnLocalize", SendMessageOptions.DontRequireReceiver);

		if (uinameLabel == null) {
			uinameLabel = uiname.GetComponent<UILabel> ();
		}

		uinameLabel.color = FN.ItemNameColor(_itemInfo.Rarity);
		
		// Lock is cleared on every refresh, so it must be set again afterwards to take effect.
		_lock = false;
		_upgrade = false;
		if (DataManager.Inst ().CheckCardLevelDataContains (_itemInfo.Rarity, _itemInfo.Level)) 
		{
			STRUCT_CARDLEVELUP CardLevelUP = DataManager.Inst().GetCardLevelUpData(_itemInfo.Rarity, _itemInfo.Level);
			labelLevel.text = _levelInfo.nLevel.ToString();
			
			if( CardLevelUP.Card > 0 ) 
			{ 
				// With 3 of 4 cards this shows 3/4, fills the bar to 0.75 and leaves upgrade off;
				// a count of 4 or more turns upgrade on.
				labelExp.text = string.Format("{0}/{1}", _levelInfo.nCount, CardLevelUP.Card );
				barExp.value = (float)_levelInfo.nCount/(float)CardLevelUP.Card;
				_upgrade = (_levelInfo.nCount >= CardLevelUP.Card);
			}
			else 
			{
				// A threshold of zero or less, or no level-up entry (the branch below), marks the
				// card as maxed.
				labelExp.text = "MAX";
				barExp.value = 1.0f;
				_upgrade = false;
			}
		}
		else
		{
			labelLevel.text = _levelInfo.nLevel.ToString ();
			labelExp.text = "MAX";
			barExp.value = 1.0f;
			_upgrade = false;
		}
	}

	public void OnClickUI()
	{
		if( _clickRecipient == null ) return;

		if( _lock == true )
		{
			// The message names the user grade at which the card opens, using that grade's
			// localized text.
			string openStr = DataManager.Inst().GetUserGradeData(_itemInfo.OpenGrade).ID;				
			openStr = string.Format(Localization.Get("LockCardOpenMessage"), Localization.Get(openStr));
			_clickRecipient.SendMessage("ShowLockMessage", openStr, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			_clickRecipient.SendMessage(_clickMethod, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public STRUCT_MONSTER GetItemInfo()
	{
		return _itemInfo;
	}
}

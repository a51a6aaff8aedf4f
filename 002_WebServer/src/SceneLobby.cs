/*
 * Runs the lobby screen: it copies account data from GD.AccountData into the rank icons, the four
 * reward box slots, mission progress and free box visuals, and parents the shared model view from
 * LobbyManager under posModelView each time the lobby is enabled. Update calls TimerSec once a
 * second, which rotates system notices and refreshes the countdowns for premium boost, the free
 * box, the mission box and the launching event button against FN.WebServerTime. BoxOpen fills a
 * popup for one reward slot and works out its open duration and diamond price; for a box that is
 * opening it starts a coroutine that recomputes both every second until PopupboxClose stops it.
 * Button handlers forward to LobbyManager, the popups and the ad manager, and other code reaches
 * this object through the static Inst accessor that Awake sets.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections;

public class SceneLobby : MonoBehaviour
{
	/// <summary>
	/// Holds the most recently awakened lobby, so Inst returns null if it is called before any
	/// Awake has run.
	/// </summary>
	private static SceneLobby m_Instance = null;

	public GameObject m_LimitBtn;
	public GameObject m_PrimiumBoostIcon;
	public UILabel	 m_PrimiumBoostTimeLabel;
	public GameObject m_AdsViewBtn;
	public UITexture	profileIcon;
	public UILocalize rankName;
	public UISprite rankImage;
	public UIButton rankbutton;
	public UISprite popuprankImage;
	public UILocalize popuprankName;
	public Transform	posModelView;
	public GameObject	tooltipTrophy;
	public PopupRank	popupRank;
	public PopupProfile	popupProfile;
	public PopupRanking	popupRanking;
	public PopupFreeCoin popupFreeCoin;
	public UILabel		m_FreeCoinTimeLabel;
	public UILabel		m_RewardTodayTimeRemain;

	LobbyManager _parent;
	LobbyModelView _modelView;

	void Awake()
	{
		m_Instance = this;
		// On the first activation OnEnable runs before Start, so this flag stops OnEnable from
		// refreshing lobby data until InitScene has set up the rank UI.
		m_initscene = false;
	}

	public static SceneLobby Inst()
	{
		return m_Instance;
	}

	void Start()
	{
		// The ad button and the notice stay hidden until BoxOpen, TimerSec or CheckNotice find
		// their conditions met.
		m_AdsViewBtn.SetActive(false);
		m_SystemNoticeObj.SetActive(false);
		InitScene();
		
		m_BoxPopup.SetActive(false);
		UpdateLobbyData();
		
		// Only this line can show the limit button; TimerSec can later hide it but never shows it
		// again.
		if (LobbyManager.Inst().IsLimited())
			m_LimitBtn.SetActive(true);		
		else
			m_LimitBtn.SetActive(false);
	}

	bool m_initscene;
	void InitScene()
	{
		// Sets a default rank first, then overwrites it with the grade for the account level;
		// OnClosePopup also asks LobbyManager to check tutorial events.
		rankName.key		= "Beginner";
		rankName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		rankImage.spriteName	= "icon_myclass_01";
		rankbutton.normalSprite	= "icon_myclass_01";
		OnClosePopup();

		string stringData = DataManager.Inst().GetUserGradeData( GD.AccountData.nLevel).ID;
		rankName.key = stringData;
		rankName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);

		popuprankName.key = stringData;
		popuprankName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);

		// Sprite names use the level padded to two digits, so level 3 gives "icon_myclass_03" and
		// level 12 gives "icon_myclass_12".
		rankImage.spriteName    = string.Format("icon_myclass_{0}", GD.AccountData.nLevel.ToString("D2"));
		popuprankImage.spriteName = string.Format("icon_myclass_{0}", GD.AccountData.nLevel.ToString("D2"));
		rankbutton.normalSprite = string.Format("icon_myclass_{0}", GD.AccountData.nLevel.ToString("D2"));

		m_initscene = true;
		UpdateReardBox();		
	}

	void UpdateReardBox()
	{
		// The loop uses a fixed count of four, so m_RewardBox and both account arrays need at
		// least four entries.
		for(int i = 0; i < 4; i++)
		{
			m_RewardBox[i].InitRewardBox(i, GD.AccountData.RewardBox[i], GD.AccountData.RewardBoxLevel[i]);
		}
	}

	public void UpdateLobbyData()
	{
		UpdateReardBox();
		
		// Mission progress is measured against a fixed goal of 20, so 13 points shows "13/20" and
		// the slider at 0.65; 20 or more switches the crown box to its open visuals and the
		// "box_touchme" animation.
		m_MisssionLabel.text = string.Format("{0}/{1}", GD.AccountData.MissionPoint, 20);
		m_MisssionSlider.value = GD.AccountData.MissionPoint / 20f;
		
		if (GD.AccountData.MissionPoint < 20) {
			m_CrownBoxBG.SetActive(true);
			m_CrownBoxBGOpen.SetActive(false);
			m_CrownBoxAniCon.Play("box_icon");
		} else {
			m_CrownBoxBG.SetActive(false);
			m_CrownBoxBGOpen.SetActive(true);
			m_CrownBoxAniCon.Play("box_touchme");
		}

		// This branch only covers the case where the free box is still counting down; TimerSec
		// switches it to the open state once the window has passed.
		if ((FN.WebServerTime() - GD.AccountData.FreeBoxTime).TotalSeconds < FN.OPEN_TIME_FREE_BOX.TotalSeconds) {
			if (!m_FreeBoxBG.active) {
				m_FreeBoxBG.SetActive(true);
				m_FreeBoxBGOpen.SetActive(false);
			}
			
			m_FreeBoxAniCon.Play("box_icon");
		}

		// The launching event button shows while this reward field is 0; TimerSec hides it after a
		// fixed end time.
		if (GD.AccountData.LaunchingEvent_180100_Reward == 0) 
			m_LaunchingEventBtn.SetActive(true);
		else
			m_LaunchingEventBtn.SetActive(false);
	}

	void OnEnable()
	{
		// The LobbyManager lookup and the model view are cached, but the model is reparented and
		// reset to the local origin, weapon and idle animation on every enable.
		if( _parent == null )
			_parent = FindObjectOfType(typeof(LobbyManager)) as LobbyManager;

		if( _parent != null && _modelView == null )
			_modelView = _parent.GetModelView();

		if( _modelView != null )
		{
			_modelView.transform.parent		= posModelView;
			_modelView.transform.localPosition	= Vector3.zero;
			_modelView.transform.localRotation	= Quaternion.identity;
			_modelView.transform.localScale	= Vector3.one;
			_modelView.SetWeapon( Player.EQUIP.eWeapone );
			_modelView.PlayAnimation( Player.ANIMATION.eIdle1 );
			
			if (m_initscene)
				UpdateLobbyData();
		}

		var userGradeInfo = DataManager.Inst().GetUserGradeData( GD.AccountData.nLevel );
		// The free coin label shows the ad coin reward for the current grade with group
		// separators, for example 1500 as "1,500" under a culture that uses commas.
		m_FreeCoinTimeLabel.text = userGradeInfo.ADCoin.ToString("n0");
	}

	public void OnClosePopup()
	{
		// Closes the tooltip and all four popups, then calls the tutorial check; InitScene also
		// calls this.
		tooltipTrophy.SetActive( false );
		popupRank.OnClosePopup();
		popupProfile.OnClosePopup();
		popupRanking.OnClosePopup();
		popupFreeCoin.OnClosePopup();

		LobbyManager.Inst().CheckTutorialEvent();
	}

	public void OnUpdateRankPoint()
	{
	}

	/// <summary>
	/// Repeats the rank part of InitScene without the default values, so both need to change
	/// together if the sprite naming changes.
	/// </summary>
	public void OnUpdateRank()
	{
		string stringData = DataManager.Inst().GetUserGradeData( GD.AccountData.nLevel).ID;
		rankName.key = stringData;
		rankName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);

		rankImage.spriteName = string.Format("icon_myclass_{0}", GD.AccountData.nLevel.ToString("D2"));
		popuprankImage.spriteName = string.Format("icon_myclass_{0}", GD.AccountData.nLevel.ToString("D2"));
		rankbutton.normalSprite = string.Format("icon_myclass_{0}", GD.AccountData.nLevel.ToString("D2"));

		popuprankName.key = stringData;
		popuprankName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
	}

	public void OnTooltipTrophy()
	{
		Debug.Log("OnTooltipTrophy");
		tooltipTrophy.SetActive( true );
	}

	public void OffTooltipTrophy()
	{
		Debug.Log("OffTooltipTrophy");
		tooltipTrophy.SetActive( false );
	}

	public void OnRank()
	{
		Debug.Log("OnRank");
		popupRank.gameObject.SetActive( true );
	}

	public void OnProfile()
	{
		// Profile and achievement buttons send the same request and differ only in the flag.
		LobbyManager.Inst().Web_ReqAchievementList( true );
	}

	public void OnAchievement()
	{
		LobbyManager.Inst().Web_ReqAchievementList( false );
	}

	public void OnRanking()
	{
		Debug.Log("OnRanking");
		popupRanking.gameObject.SetActive( true );
	}

	public void OnFreeCoin()
	{
		// Returns without feedback unless ads are initialized and ready and server time has
		// reached ADTime; only then does it log the retention event and open the free coin popup
		// in ad mode.
		if (!Advertisement.isInitialized)
		{
			return;
		}

		if (!Advertisement.IsReady())
		{
			return;
		}

		DateTime time = FN.WebServerTime();
		if (GD.AccountData.ADTime.Ticks > time.Ticks) return;

		UAdbrix.Retention("Insufficiency_Coin");
		Debug.Log("OnFreeCoin");
		popupFreeCoin.gameObject.SetActive( true );
		popupFreeCoin.AdMode();
	}

	public void OnOption()
	{
		Debug.Log("OnOption");
	}

	public void OnStartBattle() {
		LobbyManager.Inst().OnStartBattle();
		// Clears the "bs" preference after the battle start is requested.
		PlayerPrefs.SetString("bs", string.Empty);
	}

	public void OnStartBattleTest() {
		LobbyManager.Inst().OnStartBattleTest();
		PlayerPrefs.SetString("bs", string.Empty);
	}

	float	TimerSecTime;

	// Update is called once per frame
	void Update()
	{
		// TimerSecTime starts at 0, so the first Update ticks at once; after that it ticks at most
		// once per second of Time.time, which follows Time.timeScale.
		if (TimerSecTime < Time.time)
		{
			TimerSec();
			TimerSecTime = Time.time + 1.0f;
		}
	}

	float	m_CehckNoticeTime;
	/// <summary>
	/// Index where the next notice search starts, so notices take turns in round-robin order.
	/// </summary>
	int		m_PlayNotice;

	void	CheckNotice()
	{
		// Only one notice shows at a time; while its object is active, no new notice is picked.
		if (m_SystemNoticeObj.active)
			return;
		
		DateTime time = FN.WebServerTime();
		for(int i = 0; i < GD.NoticeMessagePlay.Length; i++)
		{
			// Search starts just after the last played notice and wraps, so with three notices and
			// m_PlayNotice 2 the order is 2, 0, 1; m_PlayNotice can equal Length because the
			// modulo wraps it.
			int index = (i + m_PlayNotice) % GD.NoticeMessagePlay.Length;

			// A notice is skipped if it has no play time, is not yet due, or server time is
			// outside its start and end window.
			if (GD.NoticeMessagePlay[index].Ticks == 0)
				continue;
			
			if (time.Ticks < GD.NoticeMessagePlay[index].Ticks)
				continue;
			
			if (time.Ticks < GD.NoticeMessageStart[index].Ticks)
				continue;
			
			if (time.Ticks > GD.NoticeMessageEnd[index].Ticks)
				continue;			
				
			// Moves this notice's next play time forward by its Delay in seconds, so each notice
			// repeats at its own interval.
			GD.NoticeMessagePlay[index] += new TimeSpan(0, 0, GD.NoticeMessage[index].Delay);
			m_CehckNoticeTime = Time.time + GD.NoticeMessage[index].Delay;
			m_PlayNotice = index + 1;
			
			Debug.Log ("------------------------Notice : " + GD.GetNoticeString(index));
			
			m_SystemNotice.SetNotice(GD.GetNoticeString(index));
			m_SystemNoticeObj.SetActive(true);	
			break;
		}
	}

	void TimerSec()
	{
		CheckNotice();
		
		//런칭 이벤트 
		if (m_LaunchingEventBtn.active) {
			DateTime endTime = new DateTime(2018, 6, 1);
			// The button is hidden once server time reaches the fixed end time.
			TimeSpan OpenTime = endTime - FN.WebServerTime();
			if (OpenTime.TotalSeconds <= 0) {
				m_LaunchingEventBtn.SetActive(false);
			}
		}
		
		//프리미엄 부스트
		if (GD.IsPrimiumBoost()) {
			if (!m_PrimiumBoostIcon.active) {
				m_PrimiumBoostIcon.SetActive(true);
			}
			
			var timeToEndOfPremiumBoost = GD.AccountData.PrimiumBoostExpireTime - FN.WebServerTime();			
			// Days are truncated: 1 day 5 h 30 min left gives days 1 and hours 5 in the first
			// format, while under a day the label shows hours and minutes.
			var days = (int)timeToEndOfPremiumBoost.TotalDays;
			var hours = timeToEndOfPremiumBoost.Hours;
			if (days >= 1) {
				m_PrimiumBoostTimeLabel.text = string.Format(Localization.Get("r_shop_premium_time2"), days, hours);
			}
			else {
				m_PrimiumBoostTimeLabel.text = string.Format(Localization.Get("r_shop_premium_time3"), timeToEndOfPremiumBoost.Hours, timeToEndOfPremiumBoost.Minutes);
			}						
		}
		else {
			if (m_PrimiumBoostIcon.active) {
				m_PrimiumBoostIcon.SetActive(false);
			}
		}
		
		if (m_LimitBtn.active && !LobbyManager.Inst().IsLimited())
			m_LimitBtn.SetActive(false);		
		
		//무료 보급품 타이머
		var freeBoxTimePassed = FN.WebServerTime() - GD.AccountData.FreeBoxTime;
		
		// Remaining time is the free box window minus elapsed time; for example, with a 4 h window
		// and 2 h 50 min elapsed, 1 h 10 min remain and the hours:minutes format is used, while
		// under an hour it shows minutes:seconds.
		if (freeBoxTimePassed.TotalSeconds < FN.OPEN_TIME_FREE_BOX.TotalSeconds) {
			var TimeLeft = FN.OPEN_TIME_FREE_BOX - freeBoxTimePassed;			
			if (TimeLeft.TotalHours >= 1) {
				m_RewardTodayTimeRemain.text = string.Format(Localization.Get("r_free_box_open_time1"), TimeLeft.Hours, TimeLeft.Minutes);
			}
			else {					
				m_RewardTodayTimeRemain.text = string.Format(Localization.Get("r_free_box_open_time2"), TimeLeft.Minutes, TimeLeft.Seconds);
			}
			
			// These active checks keep the animation from restarting on every tick while the state
			// stays the same.
			if (!m_FreeBoxBG.active) {					
				m_FreeBoxBG.SetActive(true);
				m_FreeBoxBGOpen.SetActive(false);
				m_FreeBoxAniCon.Play("box_icon");					
			}
		}
		else {
			if (freeBoxTimePassed.TotalHours >= FN.OPEN_TIME_FREE_BOX.Hours * 2) {
				m_RewardTodayTimeRemain.text = Localization.Get("r_free_box_open");
			}
			else {
				m_RewardTodayTimeRemain.text = Localization.Get("r_free_box_open");
			}
			
			if (!m_FreeBoxBGOpen.active) {					
				m_FreeBoxBGOpen.SetActive(true);
				m_FreeBoxBG.SetActive(false);
				m_FreeBoxAniCon.Play("box_touchme");
			}
		}		
		
		//미션 보상 박스
		TimeSpan missionBoxTImePassed = FN.WebServerTime() - GD.AccountData.MissionBoxTime;
		
		// The mission box uses a fixed 12-hour cooldown from MissionBoxTime: step 2 with a
		// countdown shows while it runs, and step 1 shows after.
		var timeLEft = new TimeSpan(12, 0, 0) - missionBoxTImePassed;		
		if (timeLEft.TotalSeconds > 0) {
			if (m_MisssionStep1.active) {
				m_MisssionStep1.SetActive(false);
			}
			
			if (!m_MisssionStep2.active) {
				m_MisssionStep2.SetActive(true);
			}			
			if (timeLEft.TotalHours >= 1) {				
				m_MisssionTime.text = string.Format(Localization.Get("r_free_box_open_time1"), timeLEft.Hours, timeLEft.Minutes);
			}
			else {				
				m_MisssionTime.text = string.Format(Localization.Get("r_free_box_open_time2"), timeLEft.Minutes, timeLEft.Seconds);
			}			
		}
		else {
			if (!m_MisssionStep1.active) {
				m_MisssionStep1.SetActive(true);
			}
			
			if (m_MisssionStep1.active) {
				m_MisssionStep2.SetActive(false);
			}
		}
		
		// If an ad becomes ready while the box popup is open, the ad button appears here; this
		// method never hides it.
		if (m_BoxPopup.active && !m_AdsViewBtn.active) {
			if (Advertisement.IsReady()) {
				m_AdsViewBtn.SetActive(true);
			}
		}
	}

	//========================================================

	public UIRewardBox[]	m_RewardBox;

	// Mission Box Reward

	public GameObject	m_MisssionStep1;
	public GameObject	m_MisssionStep2;
	public UILabel		m_MisssionTime;
	public UISlider		m_MisssionSlider;
	public UILabel		m_MisssionLabel;
	
	public GameObject	m_FreeBoxBG;
	public GameObject	m_FreeBoxBGOpen;
	
	public GameObject	m_CrownBoxBG;
	public GameObject	m_CrownBoxBGOpen;
	
	public Animator						m_FreeBoxAniCon;
	public Animator						m_CrownBoxAniCon;

	// System Notice
	public GameObject		  			m_SystemNoticeObj;
	public UILobbyNotice				m_SystemNotice;	
	
	public GameObject					m_LaunchingEventBtn;

	#region box popup

	public GameObject		m_BoxPopup;
	public UISprite			m_BoxPoBox;
	public GameObject		m_BoxPoBoxObject;
	
	public UILocalize		m_BoxPoName;
	public UILocalize		m_BoxPoArena;
	public UILabel			m_BoxPoCardtotal;
	public UILabel			m_BoxPoCard1;
	public GameObject		m_BoxPoCard1Icon;
	public UILabel			m_BoxPoCard2;
	public GameObject		m_BoxPoCard2Icon;
	public UILabel			m_BoxPoGold;
	
	public GameObject		m_BoxPoOpen;
	public UILabel			m_BoxPoOpen_time;
	public GameObject		m_BoxPoOpening;
	public UILabel			m_BoxPoOpen_price;
	public GameObject		m_BoxPoOpening_remain;
	public UILabel			m_BoxPoOpening_remain_time;
	public GameObject		m_BoxPoOpening_opencheck;
	public GameObject		m_BoxPoPrimiumBoost;
	
	/// <summary>
	/// Handle to the running PopupBoxTimer coroutine, or null when no countdown is running.
	/// </summary>
	Coroutine				m_PopupboxTimerEvent;

	public void PopupboxClose()
	{
		m_BoxPopup.SetActive(false);
		if (m_PopupboxTimerEvent != null) {
			StopCoroutine(m_PopupboxTimerEvent);
			m_PopupboxTimerEvent = null;
		}
	}
	
	
	public void PopupBoxOpenStart()
	{
		m_BoxPopup.SetActive(false);
		// Mode 0 starts opening the slot; PopupBoxOpenDiamond sends mode 1 to open it at once for
		// diamonds.
		LobbyManager.Inst().Web_ReqOpenBoxWarReward(m_OpenBoxSlot, 0);
		return;
	}
	int	m_OpenBoxSlot;
	int	m_OpenBoxBoxtype;
	int	m_OpenBoxDiamond = 1;
	TimeSpan	m_OpenBoxTime = new TimeSpan(3, 0, 0);
	
	public void PopupBoxOpenDiamond()
	{
		// m_OpenBoxDiamond is the price last computed by BoxOpen or PopupBoxTimerSec; if the
		// player has fewer diamonds, the tap does nothing.
		if(m_OpenBoxDiamond > GD.AccountData.nDiamond)
		{
			return;
		}
		
		// The price is padded to two digits in the event name, so 5 diamonds gives
		// "ruby_openbox_05".
		string type = String.Format("ruby_openbox_{0:00}", m_OpenBoxDiamond);
		
		UAdbrix.UserSession(type);
		UAdbrix.Retention(type);
		
		m_BoxPopup.SetActive(false);
		LobbyManager.Inst().Web_ReqOpenBoxWarReward(m_OpenBoxSlot, 1);
	}
	
	public void PopupBoxOpenAds()
	{
		// The ad type is WAR_BOX_1 offset by the slot, so slot 2 maps to the enum value two after
		// WAR_BOX_1.
		ADSManager.Instance().OnShowADS(ADSManager.eADSType.WAR_BOX_1 + m_OpenBoxSlot);
		m_BoxPopup.SetActive(false);
	}
	
	public void BoxOpen(int slot, int box, int state, int level)
	{
		// Opening any box popup marks tutorial step 5 as done and hides its guide.
		if (PlayerPrefs.GetInt("tutorial_5") == 0) {
			PlayerPrefs.SetInt("tutorial_5", 1);
			LobbyManager.Inst().m_BoxOpenTutorial.SetActive(false);
		}

		if( Advertisement.IsReady() )
		{
			if (!m_AdsViewBtn.active) {
				m_AdsViewBtn.SetActive(true);
			}
		}
		else
		{
			if (m_AdsViewBtn.active) {
				m_AdsViewBtn.SetActive(false);
			}
		}
		
		m_BoxPopup.SetActive(true);
		
		m_OpenBoxSlot = slot;
		m_OpenBoxBoxtype = box;
		
		if (state == 1) { // close
			m_BoxPoOpen.SetActive(true);
			m_BoxPoOpening.SetActive(false);
			m_BoxPoOpening_remain.SetActive(false);
			m_BoxPoOpening_opencheck.SetActive(false);
			
			if (GD.IsPrimiumBoost()) {
				m_BoxPoPrimiumBoost.SetActive(true);
			}
			else {
				m_BoxPoPrimiumBoost.SetActive(false);
			}
		}
		else if (state == 2) { // open
			m_BoxPoOpen.SetActive(false);
			m_BoxPoOpening.SetActive(true);
			m_BoxPoOpening_remain.SetActive(true);
			m_BoxPoOpening_opencheck.SetActive(false);
			
			// Only the opening state starts the per-second countdown; PopupboxClose stops it.
			// Any earlier countdown is stopped before a new one starts.
			if (m_PopupboxTimerEvent != null)
				StopCoroutine(m_PopupboxTimerEvent);
			m_PopupboxTimerEvent = StartCoroutine(PopupBoxTimer());
		}
		else if (state == 3) { // complete
			m_BoxPoOpen.SetActive(false);
			m_BoxPoOpening.SetActive(true);
			m_BoxPoOpening_remain.SetActive(false);
			m_BoxPoOpening_opencheck.SetActive(true);
		}
		else if (state == 4) { // warning
			m_BoxPoOpen.SetActive(false);
			m_BoxPoOpening.SetActive(true);
			m_BoxPoOpening_remain.SetActive(false);
			m_BoxPoOpening_opencheck.SetActive(true);
		}
		
		m_BoxPoBox.enabled = false;
		Transform parent = m_BoxPoBox.transform;
		// The previous box model is destroyed only if the new prefab loads, so a failed load
		// leaves the old model in place.
		GameObject createobj = ResourcesManager.Load(FN.BOX_Obj_NAME[box]);
		if (createobj != null)
		{
			if (m_BoxPoBoxObject != null)
			{
				FN.DestroyObject(m_BoxPoBoxObject, false);
				m_BoxPoBoxObject = null;
			}
			
			m_BoxPoBoxObject = FN.CreateGameObject(parent, createobj, Vector3.zero, Vector3.zero, false);
			if (m_BoxPoBoxObject != null)
			{
				Animator pAni = m_BoxPoBoxObject.GetComponent<Animator>();
				if (pAni != null)
				{
					pAni.Play("box_idle");
				}
				
				UIPanel pUIPanel = m_BoxPoBoxObject.GetComponent<UIPanel>();
				if (pUIPanel != null)
				{
					// Depth 11 puts the box model's panel at a fixed draw depth inside the popup.
					pUIPanel.depth = 11;
				}
			}
		}
		
		m_BoxPoName.key = FN.BOX_SPRITE_NAME[box];
		m_BoxPoName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		m_BoxPoBox.spriteName = FN.BOX_SPRITE_NAME[box];
		
		var data = DataManager.Inst().GetShoxBoxData(  box, level);		
		
		m_BoxPoCard1.text = string.Format("{0}", data.card2);
		// Each extra card count and its icon show only when nonzero; the total label at the end
		// adds all three card fields.
		if (data.card2 == 0) {
			m_BoxPoCard1Icon.SetActive(false);
			m_BoxPoCard1.gameObject.SetActive(false);
		}
		else {
			m_BoxPoCard1Icon.SetActive(true);
			m_BoxPoCard1.gameObject.SetActive(true);
			m_BoxPoCard1.text = string.Format("{0}", data.card2);
		}
		
		if (data.card3 == 0) {
			m_BoxPoCard2Icon.SetActive(false);
			m_BoxPoCard2.gameObject.SetActive(false);
		}
		else {
			m_BoxPoCard2Icon.SetActive(true);
			m_BoxPoCard2.gameObject.SetActive(true);
			m_BoxPoCard2.text = string.Format("{0}", data.card3);
		}
		
		// Open duration depends on box type; any type other than 1, 3 or 4 uses the gold box time.
		if (box == 1) {
			m_OpenBoxTime = FN.OPEN_TIME_OLD_BOX;
		}
		else if (box == 3) {
			m_OpenBoxTime = FN.OPEN_TIME_IRON_BOX;
		}
		else if (box == 4) {
			m_OpenBoxTime = FN.OPEN_TIME_SILBER_BOX;
		}
		else {
			m_OpenBoxTime = FN.OPEN_TIME_GOLD_BOX;
		}
		
		// The event and premium reductions apply only in state 1. With a 3 h base and EventBoxOpen
		// 20, 2160 s is taken off, leaving 2 h 24 min, and premium then halves this to 1 h 12 min;
		// with no event, premium alone halves 3 h to 1 h 30 min.
		if (state == 1) { // 처음 팝업일 경우 오픈 이벤트 체크
			if (GD.EventBoxOpen != 0) {
				float eventTime = (float)(GD.EventBoxOpen * 0.01f);
				TimeSpan numeratorTime = m_OpenBoxTime;
				m_OpenBoxTime = numeratorTime - new TimeSpan(0, 0, (int)(numeratorTime.TotalSeconds * eventTime));
				
				if (GD.IsPrimiumBoost()) {
					m_OpenBoxTime = new TimeSpan(0, 0, (int)(m_OpenBoxTime.TotalSeconds * 0.5));
				}
			}
			else {
				if (GD.IsPrimiumBoost()) {
					m_OpenBoxTime = m_OpenBoxTime - new TimeSpan(0, 0, (int)(m_OpenBoxTime.TotalSeconds * 0.5));
				}
			}
		}
		
		// Durations of an hour or more show hours and minutes; shorter ones show minutes and
		// seconds.
		if (m_OpenBoxTime.TotalHours >= 1) {
			m_BoxPoOpen_time.text = string.Format(Localization.Get("r_free_box_open_time1"), m_OpenBoxTime.Hours, m_OpenBoxTime.Minutes);
		}
		else {
			m_BoxPoOpen_time.text = string.Format(Localization.Get("r_free_box_open_time2"), m_OpenBoxTime.Minutes, m_OpenBoxTime.Seconds);
		}
		
		TimeSpan openBoxTimePassed = FN.WebServerTime() - GD.AccountData.RewardOpenBoxTime[slot];
		TimeSpan readyTIme = m_OpenBoxTime - openBoxTimePassed;
		
		// Price is 1 plus each whole ten minutes left. An unstarted slot uses the full duration,
		// so 1 h 12 min gives 1 + 7 = 8; a started slot with 25 min left gives 3. The int cast
		// truncates toward zero, so a small overrun still costs 1.
		int diamond = 1;
		if (GD.AccountData.RewardOpenBoxTime[slot].Ticks == 0) {
			diamond += (int)(m_OpenBoxTime.TotalMinutes / 10);
		}
		else {
			diamond += (int)(readyTIme.TotalMinutes / 10);
		}
		m_OpenBoxDiamond = diamond;
		
		m_BoxPoOpen_price.text = string.Format("{0}", diamond.ToString("n0"));
		// The price turns red when the player cannot afford it.
		if( m_OpenBoxDiamond <= GD.AccountData.nDiamond ) 
			m_BoxPoOpen_price.color = Color.white;
		else
			m_BoxPoOpen_price.color = Color.red;
		
		m_BoxPoCardtotal.text = string.Format("{0}", data.card1 + data.card2 + data.card3);
		// Gold shows as a range from the base amount to base plus bonus.
		m_BoxPoGold.text = string.Format("{0}~{1}", data.gold.ToString("n0"), (data.gold + data.goldbonus).ToString("n0"));
		// The arena label uses the grade for the box level passed in, not the account level.
		m_BoxPoArena.key = DataManager.Inst().GetUserGradeData( level ).ID;
		m_BoxPoArena.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		
		// Runs one refresh at once so the remaining time and price are set before the coroutine's
		// first tick.
		PopupBoxTimerSec();
	}
	
	private void PopupBoxTimerSec() {
		// A slot with zero ticks has not started opening, so there is no countdown to show.
		DateTime readyTime = GD.AccountData.RewardOpenBoxTime[m_OpenBoxSlot];
		if (readyTime.Ticks == 0) 
			return;
		
		TimeSpan time = FN.WebServerTime() - readyTime;
		TimeSpan readyTIme = m_OpenBoxTime - time;
		// Remaining time is the open duration minus time since the slot started; it also
		// recomputes the price as 1 plus each whole ten minutes left, and once time runs out it
		// clears the label and hides the popup.
		if (readyTIme.TotalSeconds >= 0) {
			m_BoxPoOpening_remain_time.text = string.Format(Localization.Get("r_box_open_popuptime"), 
			                                                readyTIme.Hours, readyTIme.Minutes, readyTIme.Seconds);
			
			int diamond = 1 + (int)(readyTIme.TotalMinutes / 10);
			
			m_OpenBoxDiamond = diamond;
			m_BoxPoOpen_price.text = string.Format("{0}", diamond);
			
			if( m_OpenBoxDiamond <= GD.AccountData.nDiamond ) 
				m_BoxPoOpen_price.color = Color.white;
			else
				m_BoxPoOpen_price.color = Color.red;
			
			if (GD.AccountData.nDiamond < diamond) {
				m_BoxPoOpen_price.color = Color.red;
			}
			else {
				m_BoxPoOpen_price.color = Color.white;
			}
		}
		else {
			m_BoxPoOpening_remain_time.text = "";
			if (m_BoxPopup.active)
				m_BoxPopup.SetActive(false);
		}
	}
	
	/// <summary>
	/// Refreshes at once, then after each WaitForSeconds(1), which follows Time.timeScale, until
	/// StopCoroutine ends it.
	/// </summary>
	IEnumerator PopupBoxTimer() {
		while (true) {
			PopupBoxTimerSec();
			yield return new WaitForSeconds(1);
		}
	}
	#endregion
	
	private void BoxOpen()
	{
	}
}

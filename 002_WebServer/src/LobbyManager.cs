/*
 * Runs the lobby screen as one MonoBehaviour: it switches lobby pages, popups and tutorials, and
 * exchanges JSON requests with the game and login web servers. Nearly every request goes through
 * Send_WebMessage or Send_Login_WebMessage (GoogleLogin builds the same post itself). These
 * serialize it as Type=..&Data=.. form text, subscribe WebResultEvent to WebEventManager and show
 * the loading overlay. WebResultEvent removes that subscription, reads the response's type field
 * and updates the shared GD account state before refreshing the affected UI. Start begins a daily
 * chain: the attendance request, then on its response the premium boost box, then mail items.
 * Update drives a one-second timer for event labels and the limited-offer countdown, and a
 * one-minute timer that polls server state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

/// <summary>
/// Reached from other scripts through Inst(); most of its public methods are button handlers or
/// request senders whose results come back through WebResultEvent.
/// </summary>
public class LobbyManager : MonoBehaviour
{
	/// <summary>
	/// Returns the instance stored by the most recent Awake, so it is null until one has run.
	/// </summary>
	public static LobbyManager Inst()
	{
		return LobbyManager.m_Instance;
	}

	/// <summary>
	/// Registers this instance before other scripts call Inst(), starts BilingManager, hides the
	/// test UI and the option popup, and fills the position table.
	/// </summary>
	private void Awake()
	{
		LobbyManager.m_Instance = this;
		BilingManager.Instance();
		this.m_TestModeUI.SetActive(false);
		this.popupOption.OnClosePopup();
		this.m_LabelFont.dynamicFont = this.m_Font1;
		// Five rows of five positions. Every entry shares x -560 and z 0, and the rows differ only
		// in their y values, e.g. row 0 starts at 165 while rows 1 to 4 start at 180.
		this.m_RobyBtnPos = new Vector3[5, 5];
		this.m_RobyBtnPos[0, 0] = new Vector3(-560f, 165f, 0f);
		this.m_RobyBtnPos[0, 1] = new Vector3(-560f, 50f, 0f);
		this.m_RobyBtnPos[0, 2] = new Vector3(-560f, -50f, 0f);
		this.m_RobyBtnPos[0, 3] = new Vector3(-560f, -150f, 0f);
		this.m_RobyBtnPos[0, 4] = new Vector3(-560f, -250f, 0f);
		this.m_RobyBtnPos[1, 0] = new Vector3(-560f, 180f, 0f);
		this.m_RobyBtnPos[1, 1] = new Vector3(-560f, 65f, 0f);
		this.m_RobyBtnPos[1, 2] = new Vector3(-560f, -50f, 0f);
		this.m_RobyBtnPos[1, 3] = new Vector3(-560f, -150f, 0f);
		this.m_RobyBtnPos[1, 4] = new Vector3(-560f, -250f, 0f);
		this.m_RobyBtnPos[2, 0] = new Vector3(-560f, 180f, 0f);
		this.m_RobyBtnPos[2, 1] = new Vector3(-560f, 80f, 0f);
		this.m_RobyBtnPos[2, 2] = new Vector3(-560f, -35f, 0f);
		this.m_RobyBtnPos[2, 3] = new Vector3(-560f, -150f, 0f);
		this.m_RobyBtnPos[2, 4] = new Vector3(-560f, -250f, 0f);
		this.m_RobyBtnPos[3, 0] = new Vector3(-560f, 180f, 0f);
		this.m_RobyBtnPos[3, 1] = new Vector3(-560f, 80f, 0f);
		this.m_RobyBtnPos[3, 2] = new Vector3(-560f, -20f, 0f);
		this.m_RobyBtnPos[3, 3] = new Vector3(-560f, -135f, 0f);
		this.m_RobyBtnPos[3, 4] = new Vector3(-560f, -250f, 0f);
		this.m_RobyBtnPos[4, 0] = new Vector3(-560f, 180f, 0f);
		this.m_RobyBtnPos[4, 1] = new Vector3(-560f, 80f, 0f);
		this.m_RobyBtnPos[4, 2] = new Vector3(-560f, -20f, 0f);
		this.m_RobyBtnPos[4, 3] = new Vector3(-560f, -120f, 0f);
		this.m_RobyBtnPos[4, 4] = new Vector3(-560f, -235f, 0f);
	}

	public void ShowLaunchingEvent()
	{
		this.m_LaunchingEvent.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows at most one mail item per call: the first in GD.MailItem whose expiry is still later
	/// than server time. The next item is shown when the claim response removes this one from
	/// GD.MailItem and calls this method again.
	/// </summary>
	public void CheckWebItem()
	{
		DateTime value = FN.WebServerTime();
		for (int i = 0; i < GD.MailItem.Count; i++)
		{
			if (GD.MailItem[i].ItemexpireTime.Ticks > value.Ticks)
			{
				this.PopupWebItem(GD.MailItem[i]);
				break;
			}
		}
	}

	/// <summary>
	/// Waits 0.1 s, then yields one frame at a time while the attendance popup or the reward scene
	/// is still shown, so the boost box never opens on top of them. A box not yet chosen
	/// (PrimiumBoostSelectBox 0) is requested only when PrimiumBoostBoxOpenTime falls on another
	/// calendar date than server time. An already chosen box is shown straight away.
	/// </summary>
	private IEnumerator PrimiumBoostEvent()
	{
		yield return new WaitForSeconds(0.1f);
		while (this.m_PopupAttendance.gameObject.active)
		{
			yield return 0;
		}
		while (this.m_RewardScene.gameObject.active)
		{
			yield return 0;
		}
		if (GD.AccountData.PrimiumBoostSelectBox == 0)
		{
			DateTime newdatetime = FN.WebServerTime();
			// Year, month and day are compared one by one, so the time of day is ignored: 23:59 on
			// one date and 00:01 on the next count as different days.
			if (GD.AccountData.PrimiumBoostBoxOpenTime.Year != newdatetime.Year || GD.AccountData.PrimiumBoostBoxOpenTime.Month != newdatetime.Month || GD.AccountData.PrimiumBoostBoxOpenTime.Day != newdatetime.Day)
			{
				this.Web_PrimiumBoostGetBox();
			}
		}
		else
		{
			this.ShowPrimiumBoostGetBox();
		}
		yield break;
	}

	/// <summary>
	/// Destroys any box model left from an earlier call before loading the one for the current
	/// pick, so at most one model sits under the popup root.
	/// </summary>
	private void ShowPrimiumBoostGetBox()
	{
		if (this.m_PopupPrimiumBoxBoxObject != null)
		{
			FN.DestroyObject(this.m_PopupPrimiumBoxBoxObject, false);
		}
		GameObject gameObject = null;
		// Only picks 1 to 6 load a model. Any other value, including 0, returns before the popup
		// is activated.
		switch (GD.AccountData.PrimiumBoostSelectBox)
		{
		case 1:
			gameObject = ResourcesManager.Load(FN.BOX_Obj_NAME[1]);
			break;
		case 2:
			gameObject = ResourcesManager.Load(FN.BOX_Obj_NAME[2]);
			break;
		case 3:
			gameObject = ResourcesManager.Load(FN.BOX_Obj_NAME[3]);
			break;
		case 4:
			gameObject = ResourcesManager.Load(FN.BOX_Obj_NAME[4]);
			break;
		case 5:
			gameObject = ResourcesManager.Load(FN.BOX_Obj_NAME[5]);
			break;
		case 6:
			gameObject = ResourcesManager.Load(FN.BOX_Obj_NAME[6]);
			break;
		default:
			return;
		}
		this.m_PopupPrimiumBox.SetActive(true);
		// The popup is already active at this point, so a failed load still shows it, only without
		// a model.
		if (gameObject != null)
		{
			this.m_PopupPrimiumBoxBoxObject = FN.CreateGameObject(this.m_PopupPrimiumBoxBoxRoot, gameObject, Vector3.zero, Vector3.zero, false);
		}
	}

	/// <summary>
	/// Asks the game server to pick today's box. Its response stores the pick and open time and
	/// calls ShowPrimiumBoostGetBox.
	/// </summary>
	public void Web_PrimiumBoostGetBox()
	{
		WebServer.Web_ReqPrimiumBoostGetBox req = new WebServer.Web_ReqPrimiumBoostGetBox();
		req.type = 158;
		req.AccountUID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Hides the popup as soon as the request is sent. The response fills the reward scene and then
	/// moves on to mail items through CheckWebItem.
	/// </summary>
	public void Web_PrimiumBoostBoxOpen()
	{
		WebServer.Web_ReqPrimiumBoostBoxOpen req = new WebServer.Web_ReqPrimiumBoostBoxOpen();
		req.type = 160;
		req.AccountUID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		this.Send_WebMessage(req.type, req, true);
		this.m_PopupPrimiumBox.SetActive(false);
	}

	/// <summary>
	/// Claims m_SelectMailItem, so PopupWebItem must have run first. The response removes the
	/// claimed entry from GD.MailItem by its idx.
	/// </summary>
	public void GetWebItem()
	{
		WebServer.WEB_ReqWebMailItem req = new WebServer.WEB_ReqWebMailItem();
		req.type = 148;
		req.AccountUID = GD.AccountID.I64;
		req.mailitemidx = this.m_SelectMailItem.idx;
		this.Send_WebMessage(req.type, req, true);
		this.m_PopupMail.SetActive(false);
	}

	/// <summary>
	/// goodstype decides which reward widget is visible: 1 shows a gold amount, 2 a diamond amount,
	/// 3 the box root, and 4 a card or equipment item. Any other value leaves the widgets as they
	/// were, but the title, message and popup are still set.
	/// </summary>
	private void PopupWebItem(WebServer.CMailItem _mailitem)
	{
		this.m_SelectMailItem = _mailitem;
		if (this.m_SelectMailItem.goodstype == 1)
		{
			this.m_PopupMailGold.SetActive(true);
			this.m_PopupMailDiamond.SetActive(false);
			this.m_PopupMailBoxRoot.gameObject.SetActive(false);
			// The n0 format prints the count with group separators and no decimals.
			this.m_PopupMailGoldLabel.text = _mailitem.goodscount.ToString("n0");
			this.m_PopupMailCardItem.SetActive(false);
		}
		else if (this.m_SelectMailItem.goodstype == 2)
		{
			this.m_PopupMailGold.SetActive(false);
			this.m_PopupMailDiamond.SetActive(true);
			this.m_PopupMailBoxRoot.gameObject.SetActive(false);
			this.m_PopupMailDiamondLabel.text = _mailitem.goodscount.ToString("n0");
			this.m_PopupMailCardItem.SetActive(false);
		}
		else if (this.m_SelectMailItem.goodstype == 3)
		{
			this.m_PopupMailGold.SetActive(false);
			this.m_PopupMailDiamond.SetActive(false);
			this.m_PopupMailBoxRoot.gameObject.SetActive(true);
			this.m_PopupMailCardItem.SetActive(false);
		}
		else if (this.m_SelectMailItem.goodstype == 4)
		{
			this.m_PopupMailGold.SetActive(false);
			this.m_PopupMailDiamond.SetActive(false);
			this.m_PopupMailBoxRoot.gameObject.SetActive(false);
			this.m_PopupMailCardItem.SetActive(true);
			WebServer.stItem stItem = new WebServer.stItem(this.m_SelectMailItem.goods, 1, this.m_SelectMailItem.goodscount);
			// Indexes below FN.MAX_ITEMCARD are shown as equipment with level data, an equipped
			// flag, and a flag that is true when FindInvenItem finds no such item (nIndex 0).
			// Higher indexes are shown as cards with count and index.
			if (this.m_SelectMailItem.goods < FN.MAX_ITEMCARD)
			{
				STRUCT_EQUIPITEM stEquipItem = DataManager.Inst().GetEquipItemData(stItem.nIndex, stItem.nLevel);
				this.m_PopupMailCardItemEquip.SetItemInfo(stItem, stEquipItem, GD.IsEquipItem(stItem.nIndex), GD.FindInvenItem(stItem.nIndex).nIndex == 0);
				this.m_PopupMailCardItemCard.gameObject.SetActive(false);
				this.m_PopupMailCardItemEquip.gameObject.SetActive(true);
			}
			else
			{
				this.m_PopupMailCardItemCard.SetItemInfo(stItem.nCount, stItem.nIndex);
				this.m_PopupMailCardItemCard.gameObject.SetActive(true);
				this.m_PopupMailCardItemEquip.gameObject.SetActive(false);
			}
		}
		// Title and message are localization keys built from the mail's message value, e.g.
		// message 3 gives r_mailitem_title_3 and r_mailitem_msg_3. OnLocalize is broadcast so the
		// labels pick up the new keys at once.
		this.m_PopupMailTitle.key = string.Format("r_mailitem_title_{0}", _mailitem.message);
		this.m_PopupMailTitle.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		this.m_PopupMailMsg.key = string.Format("r_mailitem_msg_{0}", _mailitem.message);
		this.m_PopupMailMsg.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		this.m_PopupMail.SetActive(true);
	}

	/// <summary>
	/// Refreshes the achievement tutorial and the equipment and card alarms. It then shows at most
	/// one new tutorial, and none while any tutorial object is already active. Order of priority:
	/// box-open (tutorial_5) when reward slot 0 holds a box, then equipment upgrade (tutorial_2),
	/// card alarm (tutorial_3), nickname at level 2 or more, then monster kill (tutorial_6).
	/// </summary>
	public void CheckTutorialEvent()
	{
		bool isAchievement = GD.IsAchievement();
		if (isAchievement)
		{
			this.m_AchievementTutorial.SetActive(true);
		}
		this.m_EquipmentAlarm.SetActive(GD.IsEquipmentUpgrade());
		this.m_CardAlarm.SetActive(GD.IsCardUpgrade());
		if (this.m_BoxOpenTutorial.active)
		{
			return;
		}
		if (this.m_EquipmentTutorial.active)
		{
			return;
		}
		if (this.m_CardAlarmTutorial.active)
		{
			return;
		}
		if (this.m_NickNameTutorial.active)
		{
			return;
		}
		if (this.m_MonsterKillTutorial.active)
		{
			return;
		}
		if (this.m_AchievementTutorial.active)
		{
			return;
		}
		if (this.m_FreeOpenTutorial.active)
		{
			return;
		}
		if (this.m_CrownOpennTutorial.active)
		{
			return;
		}
		if (PlayerPrefs.GetInt("tutorial_5") == 0)
		{
			// With no box in reward slot 0, the box-open tutorial is marked done without ever
			// being shown, and the checks below continue.
			if (GD.AccountData.RewardBox[0] == 0)
			{
				PlayerPrefs.SetInt("tutorial_5", 1);
			}
			else
			{
				this.m_BoxOpenTutorial.SetActive(true);
				return;
			}
		}
		bool isEquipmentUpgrade = GD.IsEquipmentUpgrade();
		if (PlayerPrefs.GetInt("tutorial_2") == 0 && isEquipmentUpgrade)
		{
			this.m_EquipmentTutorial.SetActive(true);
			this.m_Equipment.SetTutorial();
		}
		else if (PlayerPrefs.GetInt("tutorial_3") == 0 && this.m_CardAlarm.active)
		{
			this.m_CardAlarmTutorial.SetActive(true);
			this.m_Card.SetTutorial();
		}
		else if (PlayerPrefs.GetInt("tutorial_3") == 0 && GD.AccountData.nLevel >= 2)
		{
			this.m_NickNameTutorial.SetActive(true);
		}
		else
		{
			bool isMonsterKill = GD.IsMonsterKill();
			if (PlayerPrefs.GetInt("tutorial_6") == 0 && isMonsterKill)
			{
				this.m_MonsterKillTutorial.SetActive(true);
			}
		}
	}

	/// <summary>
	/// An alarm can always be cleared, but it is not raised while page 1, the page GoEquipment
	/// opens, is showing.
	/// </summary>
	public void ActiveEquipmentAlarm(bool active)
	{
		if (active && this.m_RobyPage[1].active)
		{
			return;
		}
		this.m_EquipmentAlarm.SetActive(active);		
	}

	/// <summary>
	/// Same rule as ActiveEquipmentAlarm, applied to page 2, which GoCard opens.
	/// </summary>
	public void ActiveCardAlarm(bool active)
	{
		if (active && this.m_RobyPage[2].active)
		{
			return;
		}
		this.m_CardAlarm.SetActive(active);			
	}

	public void LoadScene()
	{
		this.modelView.LoadAnimation();
	}

	/// <summary>
	/// Shows or hides every event marker based on the GD event values. Box-open markers also print
	/// the percentage, e.g. EventBoxOpen 30 gives "30%", while coin and trophy markers only toggle.
	/// m_BoxOpenEventObjectLabel needs at least as many entries as m_BoxOpenEventObject.
	/// </summary>
	private void SetEventBoxOpen()
	{
		if (GD.EventBoxOpen == 0)
		{
			for (int i = 0; i < this.m_BoxOpenEventObject.Length; i++)
			{
				this.m_BoxOpenEventObject[i].SetActive(false);
			}
		}
		else
		{
			for (int j = 0; j < this.m_BoxOpenEventObject.Length; j++)
			{
				this.m_BoxOpenEventObject[j].SetActive(true);
				this.m_BoxOpenEventObjectLabel[j].text = string.Format("{0}%", GD.EventBoxOpen);
			}
		}
		if (GD.EventCoinReward == 0)
		{
			for (int k = 0; k < this.m_EventCoin.Length; k++)
			{
				this.m_EventCoin[k].SetActive(false);
			}
		}
		else
		{
			for (int l = 0; l < this.m_EventCoin.Length; l++)
			{
				this.m_EventCoin[l].SetActive(true);
			}
		}
		if (GD.EventTrophyReward == 0)
		{
			for (int m = 0; m < this.m_EventTrophy.Length; m++)
			{
				this.m_EventTrophy[m].SetActive(false);
			}
		}
		else
		{
			for (int n = 0; n < this.m_EventTrophy.Length; n++)
			{
				this.m_EventTrophy[n].SetActive(true);
			}
		}
	}

	/// <summary>
	/// Runs after Awake. It resets the scenes to the lobby page, restores the rejoin offer and
	/// sound options from PlayerPrefs, and then decides the first server calls of the session.
	/// </summary>
	private void Start()
	{	
		this.m_EventBoxOpenObjectLabel.text = string.Format("상자 시간 감소 {0}%", GD.EventBoxOpen);
		this.m_EventRewardObjectLabel.text = string.Format("보상 획득 증가 {0}%", GD.EventCoinReward);
		this.m_RootScene.SetActive(true);
		this.m_RewardScene.gameObject.SetActive(false);
		this.m_MachingScene.gameObject.SetActive(false);
		this.ShowPage(0);
		bool canRejoin = false;
		// A rejoin is offered only when "bs" is non-empty and "wt" parses to a deadline in whole
		// seconds that is still ahead. Dividing Ticks by 10,000,000 gives seconds: a stored
		// 63,800,000,100 against a current 63,800,000,040 leaves 60 s, so the button shows.
		if (!PlayerPrefs.GetString("bs").Equals(string.Empty))
		{
			long nowSeconds = DateTime.Now.Ticks / 10000000L;
			string s = PlayerPrefs.GetString("wt");
			long waitSeconds;
			if (long.TryParse(s, out waitSeconds))
			{
				long remainSeconds = waitSeconds - nowSeconds;
				if (remainSeconds > 0L)
				{
					canRejoin = true;
				}
			}
		}
		if (canRejoin)
		{
			this.m_ReJoin.SetActive(true);
		}
		else
		{
			// With no valid offer, both stored rejoin keys are emptied, so later launches skip the
			// offer until they are written again.
			PlayerPrefs.SetString("ri", string.Empty);
			PlayerPrefs.SetString("bs", string.Empty);
			this.m_ReJoin.SetActive(false);
		}
		// An option value of 0 means on, and PlayerPrefs reads an unset key as 0, so both sounds
		// default to on.
		if (PlayerPrefs.GetInt("op_soundsfx") == 0)
		{
			NGUITools.soundVolume = 1f;
			GD.OPTION_SOUND = true;
		}
		else
		{
			NGUITools.soundVolume = 0f;
			GD.OPTION_SOUND = false;
		}
		if (PlayerPrefs.GetInt("op_soundbg") == 0)
		{
			this.m_ObjectBgSound.SetActive(true);
		}
		else
		{
			this.m_ObjectBgSound.SetActive(false);
		}
		this.m_LaunchingEvent.gameObject.SetActive(false);
		UAdbrix.Inst().ShowPopUp();
		this.CheckTutorialEvent();
		// There are three cases. With fewer than 10 consecutive days and no check-in yet today,
		// the attendance request starts. With 10 or more and no check-in today, the button is
		// hidden. Otherwise the button stays. Only the first case skips the launching-event check.
		DateTime value = FN.WebServerTime();
		this.m_PopupAttendance.gameObject.SetActive(false);
		bool attendanceRequested = false;
		if (GD.AccountData.AttendanceContinuityData < 10 && (GD.AccountData.AttendanceContinuityTime.Year != value.Year || GD.AccountData.AttendanceContinuityTime.Month != value.Month || GD.AccountData.AttendanceContinuityTime.Day != value.Day))
		{
			base.StartCoroutine(this.ReqAttendanceEvent(0));
			this.m_AttendanceBtn.SetActive(true);
			attendanceRequested = true;
		}
		else if (GD.AccountData.AttendanceContinuityData >= 10 && (GD.AccountData.AttendanceContinuityTime.Year != value.Year || GD.AccountData.AttendanceContinuityTime.Month != value.Month || GD.AccountData.AttendanceContinuityTime.Day != value.Day))
		{
			this.m_AttendanceBtn.SetActive(false);
			this.ShowLaunchingEventCheck();
		}
		else
		{
			this.m_AttendanceBtn.SetActive(true);
			this.ShowLaunchingEventCheck();
		}
		// While an attendance request is pending, nothing more happens here, because its response
		// starts PrimiumBoostEvent. Otherwise the boost box or the mail items are handled now. A
		// boost box already picked today goes straight to mail.
		if (!attendanceRequested)
		{
			if (GD.IsPrimiumBoost())
			{
				if (GD.AccountData.PrimiumBoostSelectBox == 0)
				{
					DateTime newdatetime = FN.WebServerTime();
					if (GD.AccountData.PrimiumBoostBoxOpenTime.Year == newdatetime.Year && GD.AccountData.PrimiumBoostBoxOpenTime.Month == newdatetime.Month && GD.AccountData.PrimiumBoostBoxOpenTime.Day == newdatetime.Day)
					{
						this.CheckWebItem();
					}
					else
					{
						this.Web_PrimiumBoostGetBox();
					}
				}
				else
				{
					this.ShowPrimiumBoostGetBox();
				}
			}
			else
			{
				this.CheckWebItem();
			}
		}
		// A grade-up popup takes precedence over the review prompt. The review prompt needs
		// goreview unset, at least two entries in achievement list 6, a level above 1, a lobby
		// animation other than roGreet, and a review_check_Time before server time. An unset or
		// unparsable review_check_Time counts as tick 0.
		if (GD.m_LevelUPRank != 0)
		{
			this.m_PopupGradeUP.SetActive(true);
			STRUCT_USERGRADE userGradeData = DataManager.Inst().GetUserGradeData(GD.m_LevelUPRank);
            this.m_PopupGradeUPLabel.text = string.Format(Localization.Get("r_gradeup_message"), Localization.Get(userGradeData.ID));
		}
		else if (!GD.LobbyUnitAnimation.Equals("roGreet") && PlayerPrefs.GetInt("goreview") == 0 && GD.Achievement.AchievementList[6].Count >= 2 && GD.AccountData.nLevel > 1)
		{
			string s2 = PlayerPrefs.GetString("review_check_Time");
			long ticks;
			if (!long.TryParse(s2, out ticks))
			{
				ticks = 0L;
			}
			DateTime dateTime = new DateTime(ticks);
			if (dateTime.Ticks < value.Ticks)
			{
				this.m_PopupReview.SetActive(true);
			}
		}
		// A nickname that the filter would change, compared in lower case, opens the
		// change-nickname prompt.
		this.m_MyMp = GD.GetUserMP();
		string name = GD.AccountInfo.AccountNickName.ToLower();
		string text = DataManager.Inst().CehckNickName(name);
		if (!text.Equals(name))
		{
			this.m_ChangeNick.SetActive(true);
		}
		this.SetEventBoxOpen();
	}

	/// <summary>
	/// Shows the launching event popup at most once per local calendar day, and never once
	/// LaunchingEvent_180100_Reward is non-zero. The stored key holds the next local midnight in
	/// ticks: shown at 15:00, the popup stays hidden until 00:00 the next day. Unlike most checks
	/// here, it uses device time, not FN.WebServerTime.
	/// </summary>
	public void ShowLaunchingEventCheck()
	{
		if (GD.AccountData.LaunchingEvent_180100_Reward != 0)
		{
			return;
		}
		string s = PlayerPrefs.GetString("LaunchingEventCheck_tiem");
		long ticks;
		if (!long.TryParse(s, out ticks))
		{
			ticks = 0L;
		}
		DateTime now = DateTime.Now;
		DateTime dateTime = new DateTime(ticks);
		if (dateTime.Ticks < now.Ticks)
		{
			dateTime = new DateTime(now.Year, now.Month, now.Day).AddDays(1.0);
			PlayerPrefs.SetString("LaunchingEventCheck_tiem", dateTime.Ticks.ToString());
			this.ShowLaunchingEvent();
		}
	}

	/// <summary>
	/// Checks in order: at most 22 UTF-8 bytes (longer input is dropped without feedback), a name
	/// the filter leaves unchanged, then FN.IsVaildString and fewer than 20 characters. Characters
	/// outside ASCII take 2 to 4 bytes, so eight three-byte characters (24 bytes) are rejected even
	/// though 8 is under 20.
	/// </summary>
	public void ChangeNickName()
	{
		string text = this.m_InputNickName.label.text;
		byte[] bytes2 = System.Text.Encoding.UTF8.GetBytes(text);
		if (bytes2.Length > 22)
		{
			return;
		}
		string name = text.ToLower();
		string checkedName = DataManager.Inst().CehckNickName(name);
		if (!checkedName.Equals(name))
		{
			this.m_InputNickName.label.text = this.m_InputNickName.defaultText;
			if (this.m_NickNameErrObject != null)
			{
				this.m_NickNameErrObject.SetActive(true);
			}
		}
		else if (FN.IsVaildString(text) && text.Length < 20)
		{
			// UseDiamond is passed as 2. The response applies the new name and diamond total only
			// when NickNameResult is 1.
			this.Web_ReqNickName(text, 2);
		}
		else
		{
			this.m_InputNickName.label.text = this.m_InputNickName.defaultText;
		}
	}

	/// <summary>
	/// Postpones the review prompt until midnight two days after the current server date. A
	/// dismissal at any hour on day D allows the prompt again from D+2 at 00:00. CloseReviw uses 7
	/// days instead, and GoReveiw stops the prompt for good through goreview.
	/// </summary>
	public void AfterReviw()
	{
		this.m_PopupReview.SetActive(false);
		DateTime value = FN.WebServerTime();
		DateTime dateTime = new DateTime(value.Year, value.Month, value.Day).AddDays(2.0);
		PlayerPrefs.SetString("review_check_Time", dateTime.Ticks.ToString());
	}

	public void CloseReviw()
	{
		this.m_PopupReview.SetActive(false);
		DateTime value = FN.WebServerTime();
		DateTime dateTime = new DateTime(value.Year, value.Month, value.Day).AddDays(7.0);
		PlayerPrefs.SetString("review_check_Time", dateTime.Ticks.ToString());
	}

	public void GoReveiw()
	{
		this.m_PopupReview.SetActive(false);
		PlayerPrefs.SetInt("goreview", 1);
		Application.OpenURL(GD.STORE_URL);
	}

	public void PopupGradeUP()
	{
		SceneLobby.Inst().OnProfile();
		this.m_PopupGradeUP.SetActive(false);
	}

	public void PopupGradeUPClose()
	{
		this.m_PopupGradeUP.SetActive(false);
	}

	/// <summary>
	/// Toggles the attendance popup. PrimiumBoostEvent waits while this popup is open.
	/// </summary>
	public void PopupAttendanceBtn()
	{
		this.m_PopupAttendance.gameObject.SetActive(!this.m_PopupAttendance.gameObject.active);
	}

	/// <summary>
	/// Waits 0.6 s in total and sends the attendance request. It then resends every 31 s while
	/// AttendanceContinuityTime still lies on another date than server time. It stops once a
	/// response has stored today's date. Each wait is longer than the 30 s value the send helpers
	/// pass with every post.
	/// </summary>
	private IEnumerator ReqAttendanceEvent(int day)
	{
		yield return new WaitForSeconds(0.4f);
		yield return new WaitForSeconds(0.2f);
		this.Web_ReqAttendance(day, 0);
		yield return new WaitForSeconds(31f);
		while (true)
		{
			DateTime newdatetime = FN.WebServerTime();
			if (GD.AccountData.AttendanceContinuityTime.Year != newdatetime.Year || GD.AccountData.AttendanceContinuityTime.Month != newdatetime.Month || GD.AccountData.AttendanceContinuityTime.Day != newdatetime.Day)
			{
				this.Web_ReqAttendance(day, 0);
				yield return new WaitForSeconds(31f);
			}
			else
			{
				break;
			}
		}
		yield break;
	}

	/// <summary>
	/// Shows the scene-load object each time this component is enabled, including the first time,
	/// before Start runs.
	/// </summary>
	private void OnEnable()
	{
		this.m_SceneLoad.SetActive(true);
	}

	/// <summary>
	/// day passes through from ReqAttendanceEvent; the only caller shown passes 0 for day and 0 for
	/// serialday.
	/// </summary>
	private void Web_ReqAttendance(int day, int serialday)
	{
		WebServer.Web_ReqAttendance req = new WebServer.Web_ReqAttendance();
		req.type = 144;
		req.AccountUID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.day = day;
		req.serialday = serialday;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Leaves the upgrade scene and shows the root lobby again.
	/// </summary>
	public void CloseGupgrade()
	{
		this.m_UpgradeScene.gameObject.SetActive(false);
		this.m_RootScene.gameObject.SetActive(true);
	}

	/// <summary>
	/// The lobby and equipment tabs show the 3D model view; the card, friend and shop tabs hide it.
	/// </summary>
	public void OnToggleLoby()
	{
		this.modelView.gameObject.SetActive(true);
		Debug.Log("OnToggleLoby");
	}

	public void OnToggleEquipment()
	{
		this.modelView.gameObject.SetActive(true);
		Debug.Log("OnToggleEquipment");
	}

	public void OnToggleCard()
	{
		this.modelView.gameObject.SetActive(false);
		Debug.Log("OnToggleCard");
	}

	public void OnToggleFriend()
	{
		this.modelView.gameObject.SetActive(false);
		Debug.Log("OnToggleFriend");
	}

	public void OnToggleShop()
	{
		this.modelView.gameObject.SetActive(false);
		Debug.Log("OnToggleShop");
	}

	/// <summary>
	/// The cached card shop list stays valid until the start of the day after CardShopTime, e.g.
	/// CardShopTime 15:30 gives a deadline of 00:00 the next day. Past that, a fresh list is
	/// requested and m_ShopPage tells the response which tab to open (4, coin). Before it, the shop
	/// is rebuilt from the cached list. OnLimited runs in both cases and may open the limited-offer
	/// popup.
	/// </summary>
	public void OnBuyCoin()
	{
		Debug.Log("OnBuyCoin");
		DateTime t = new DateTime(GD.AccountData.CardShopTime.Year, GD.AccountData.CardShopTime.Month, GD.AccountData.CardShopTime.Day);
		TimeSpan t2 = new TimeSpan(24, 0, 0);
		t += t2;
		if ((t - FN.WebServerTime()).TotalSeconds < 0.0)
		{
			WebServer.Web_ReqShopList req = new WebServer.Web_ReqShopList();
			req.type = 108;
			req.AccountID = GD.AccountID.I64;
			req.AccountLogin = GD.AccountLogin;
			req.Shoptype = 0;
			this.Send_WebMessage(req.type, req, true);
			this.m_ShopPage = 4;
		}
		else
		{
			WebServer.Web_ResShopList web_ResShopList = new WebServer.Web_ResShopList();
			web_ResShopList.AccountID = GD.AccountID.I64;
			web_ResShopList.Shoptype = 0;
			web_ResShopList.limitTime = t;
			web_ResShopList.Refresh = GD.AccountData.CardShopRefresh;
			web_ResShopList.ShopItem = new List<WebServer.stItem>();
			web_ResShopList.TotalDiamond = GD.AccountData.nDiamond;
			for (int i = 0; i < GD.AccountData.CardShopList.Count; i++)
			{
				web_ResShopList.ShopItem.Add(GD.AccountData.CardShopList[i]);
			}
			this.m_Shop.BuildShop(web_ResShopList);
			this.ShowPage(4);
			this.m_Shop.OnCoin();
		}
		this.OnLimited();
		
	}
	
	/// <summary>
	/// Same flow as OnBuyCoin, but it opens the crystal tab; m_ShopPage 3 gives the response the
	/// same choice.
	/// </summary>
	public void OnBuyCrystal()
	{
		Debug.Log("OnBuyCrystal");
		DateTime t = new DateTime(GD.AccountData.CardShopTime.Year, GD.AccountData.CardShopTime.Month, GD.AccountData.CardShopTime.Day);
		TimeSpan t2 = new TimeSpan(24, 0, 0);
		t += t2;
		if ((t - FN.WebServerTime()).TotalSeconds < 0.0)
		{
			WebServer.Web_ReqShopList req = new WebServer.Web_ReqShopList();
			req.type = 108;
			req.AccountID = GD.AccountID.I64;
			req.AccountLogin = GD.AccountLogin;
			req.Shoptype = 0;
			this.Send_WebMessage(req.type, req, true);
			this.m_ShopPage = 3;
		}
		else
		{
			WebServer.Web_ResShopList web_ResShopList = new WebServer.Web_ResShopList();
			web_ResShopList.AccountID = GD.AccountID.I64;
			web_ResShopList.Shoptype = 0;
			web_ResShopList.limitTime = t;
			web_ResShopList.ShopItem = new List<WebServer.stItem>();
			web_ResShopList.Refresh = GD.AccountData.CardShopRefresh;
			web_ResShopList.TotalDiamond = GD.AccountData.nDiamond;
			for (int i = 0; i < GD.AccountData.CardShopList.Count; i++)
			{
				web_ResShopList.ShopItem.Add(GD.AccountData.CardShopList[i]);
			}
			this.m_Shop.BuildShop(web_ResShopList);
			this.ShowPage(4);
			this.m_Shop.OnCrystal();
		}
		this.OnLimited();
	}

	public LobbyModelView GetModelView()
	{
		return this.modelView;
	}

	public void OnOption()
	{
		this.popupOption.gameObject.SetActive(true);
	}

	public void OnAdminClose()
	{
		this.m_popupAdmin.SetActive(false);
	}

	public void OnAdmin()
	{
		this.m_popupAdmin.SetActive(true);
	}

	/// <summary>
	/// Restarts through FN.Rejoin, the same call used for a rejoin error response.
	/// </summary>
	private void LobyRestart()
	{
		FN.Rejoin();
	}

	/// <summary>
	/// Locally grants every equipment item whose level-1 data has a non-zero OpenGrade and that is
	/// not yet owned, at level 1 with count 100. It then pushes the whole account to the server.
	/// Items with no level-1 entry are skipped.
	/// </summary>
	private void Admin_GetAllItem()
	{
		Dictionary<int, Dictionary<int, STRUCT_EQUIPITEM>> equipItemData = DataManager.Inst().EquipItemData;
		foreach (KeyValuePair<int, Dictionary<int, STRUCT_EQUIPITEM>> equipItem in equipItemData)
		{
			Dictionary<int, STRUCT_EQUIPITEM> value = equipItem.Value;
			if (!value.ContainsKey(1))
			{
				continue;
			}
			if (value[1].OpenGrade == 0)
			{
				continue;
			}
			if (!GD.AccountData.InventoryItem.ContainsKey(equipItem.Key))
			{
				WebServer.stItem value2 = new WebServer.stItem(equipItem.Key, 1, 100);
				GD.AccountData.InventoryItem.Add(equipItem.Key, value2);
			}
		}
		Send_AdminWebData();
	}

	/// <summary>
	/// Serializes all of GD.AccountData, with dates in the form yyyy-MM-dd'T'HH:mm:ss, and sends it
	/// as an account update to the login server. nBotMode is set first: 1 at level 1, otherwise 0.
	/// </summary>
	private void Send_AdminWebData()
	{
		if (GD.AccountData.nLevel == 1)
		{
			GD.AccountData.nBotMode = 1;
		}
		else
		{
			GD.AccountData.nBotMode = 0;
		}
		JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
		jsonSerializerSettings.DateFormatString = "yyyy-MM-dd'T'HH:mm:ss";
		string accountdata = JsonConvert.SerializeObject(GD.AccountData, jsonSerializerSettings);
		Web_AdminUpdateAccountData(accountdata);
	}

	/// <summary>
	/// Removes every item with an index below FN.MAX_ITEMCARD, clears the equipped list, and equips
	/// six fixed starting items at level 1. The whole account is then sent.
	/// </summary>
	private void Admin_SetDefaultItem()
	{
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, WebServer.stItem> item in GD.AccountData.InventoryItem)
		{
			if (item.Value.nIndex < FN.MAX_ITEMCARD)
			{
				list.Add(item.Key);
			}
		}
		for (int i = 0; i < list.Count; i++)
		{
			GD.AccountData.InventoryItem.Remove(list[i]);
		}
		GD.AccountData.InventoryEquip.Clear();
		WebServer.stItem stItem = new WebServer.stItem();
		stItem.nIndex = 10601;
		stItem.nLevel = 1;
		GD.AccountData.InventoryEquip.Add(stItem.nIndex);
		GD.AccountData.InventoryItem.Add(stItem.nIndex, stItem);
		stItem = new WebServer.stItem();
		stItem.nIndex = 10701;
		stItem.nLevel = 1;
		GD.AccountData.InventoryEquip.Add(stItem.nIndex);
		GD.AccountData.InventoryItem.Add(stItem.nIndex, stItem);
		stItem = new WebServer.stItem();
		stItem.nIndex = 10801;
		stItem.nLevel = 1;
		GD.AccountData.InventoryEquip.Add(stItem.nIndex);
		GD.AccountData.InventoryItem.Add(stItem.nIndex, stItem);
		stItem = new WebServer.stItem();
		stItem.nIndex = 10901;
		stItem.nLevel = 1;
		GD.AccountData.InventoryEquip.Add(stItem.nIndex);
		GD.AccountData.InventoryItem.Add(stItem.nIndex, stItem);
		stItem = new WebServer.stItem();
		stItem.nIndex = 10101;
		stItem.nLevel = 1;
		GD.AccountData.InventoryEquip.Add(stItem.nIndex);
		GD.AccountData.InventoryItem.Add(stItem.nIndex, stItem);
		stItem = new WebServer.stItem();
		stItem.nIndex = 10401;
		stItem.nLevel = 1;
		GD.AccountData.InventoryEquip.Add(stItem.nIndex);
		GD.AccountData.InventoryItem.Add(stItem.nIndex, stItem);
		Send_AdminWebData();
	}

	/// <summary>
	/// Sets boost expiry to 15 days after the current server time, replacing any earlier or later
	/// expiry.
	/// </summary>
	private void Admin_AddPrimiumBoost()
	{
		GD.AccountData.PrimiumBoostExpireTime = FN.WebServerTime().AddDays(15.0);
		Send_AdminWebData();
	}

	/// <summary>
	/// Adds 1000 diamonds locally, then sends the whole account.
	/// </summary>
	private void Admin_AddDiamond()
	{
		GD.AccountData.nDiamond += 1000;
		Send_AdminWebData();
	}

	/// <summary>
	/// Works like Admin_GetAllItem, but for monster cards, each granted with count 1.
	/// </summary>
	private void Admin_GetAllCard()
	{
		Dictionary<int, Dictionary<int, STRUCT_MONSTER>> monsterCardData = DataManager.Inst().MonsterCardData;
		foreach (KeyValuePair<int, Dictionary<int, STRUCT_MONSTER>> monsterCard in monsterCardData)
		{
			Dictionary<int, STRUCT_MONSTER> value = monsterCard.Value;
			if (!value.ContainsKey(1))
			{
				continue;
			}
			if (value[1].OpenGrade == 0)
			{
				continue;
			}
			if (!GD.AccountData.InventoryItem.ContainsKey(monsterCard.Key))
			{
				WebServer.stItem value2 = new WebServer.stItem(monsterCard.Key, 1, 1);
				GD.AccountData.InventoryItem.Add(monsterCard.Key, value2);
			}
		}
		Send_AdminWebData();
	}

	/// <summary>
	/// Removes every card entry (index at or above FN.MAX_ITEMCARD). It empties both decks by
	/// setting each slot to 0, which keeps the list lengths.
	/// </summary>
	private void Admin_SetDefaultCard()
	{
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, WebServer.stItem> item in GD.AccountData.InventoryItem)
		{
			if (item.Value.nIndex >= FN.MAX_ITEMCARD)
			{
				list.Add(item.Key);
			}
		}
		for (int i = 0; i < list.Count; i++)
		{
			GD.AccountData.InventoryItem.Remove(list[i]);
		}
		for (int j = 0; j < GD.AccountData.InventoryCard_1.Count; j++)
		{
			GD.AccountData.InventoryCard_1[j] = 0;
		}
		for (int k = 0; k < GD.AccountData.InventoryCard_2.Count; k++)
		{
			GD.AccountData.InventoryCard_2[k] = 0;
		}
		Send_AdminWebData();
	}

	/// <summary>
	/// int.Parse throws on text that is not a whole number. Values outside 1 to 11 are ignored.
	/// Otherwise Trophy is set to that grade's DemotePoint and the level is set.
	/// </summary>
	private void ChangeLevel(string strlevel)
	{
		int level = int.Parse(strlevel);
		if (level < 1 || level > 11)
		{
			return;
		}
		STRUCT_USERGRADE userGradeData = DataManager.Inst().GetUserGradeData(level);
		GD.AccountData.Trophy = userGradeData.DemotePoint;
		GD.AccountData.nLevel = level;
		Send_AdminWebData();
	}

	/// <summary>
	/// Goes to the login server through Send_Login_WebMessage, unlike most requests here.
	/// </summary>
	public void Web_ReqNickName(string nickName, int UseDiamond)
	{
		WebServer.Web_ReqNickName req = new WebServer.Web_ReqNickName();
		req.type = 104;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.NickName = nickName;
		req.UseDiamond = UseDiamond;
		this.Send_Login_WebMessage(req.type, req, true);
	}

	public void Web_ReqLaunchingEvent(int slot)
	{
		WebServer.Web_ReqLaunchingEvent req = new WebServer.Web_ReqLaunchingEvent();
		req.type = 156;
		req.AccountUID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.slot = slot;
		this.Send_WebMessage(req.type, req, true);
	}

	public void Web_AdminUpdateAccountData(string accountdata)
	{
		WebServer.Web_AdminUpdateAccountData req = new WebServer.Web_AdminUpdateAccountData();
		req.type = 127;
		req.AccountUID = GD.AccountID.I64;
		req.AccountData = accountdata;
		this.Send_Login_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Sent with loding false, so the loading overlay stays hidden and the lobby stays usable while
	/// the request runs.
	/// </summary>
	public void Web_ReqAdReward(int grade, int gold)
	{
		WebServer.Web_ReqAdReward req = new WebServer.Web_ReqAdReward();
		req.type = 150;
		req.AccountUID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.Gold = gold;
		req.Grade = grade;
		this.Send_WebMessage(req.type, req, false);
	}

	/// <summary>
	/// Also sent without the loading overlay.
	/// </summary>
	public void Web_ReviveGold(int gold)
	{
		WebServer.Web_ReqReviveGold req = new WebServer.Web_ReqReviveGold();
		req.type = 131;
		req.AccountUID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.UseGold = gold;
		this.Send_WebMessage(req.type, req, false);
	}

	/// <summary>
	/// Sent to the login server. The result comes back as a login result that is passed to the
	/// option popup.
	/// </summary>
	public void Web_FacebookLogin(string account, string apptoken, string AccToken, int LoginType)
	{
		WebServer.Web_FacebookLogin req = new WebServer.Web_FacebookLogin();
		req.type = 138;
		req.FacebookAPPToken = apptoken;
		req.FacebookAccToken = AccToken;
		req.AccountMID = account;
		req.LoginType = LoginType;
		this.Send_Login_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Builds the same Type=..&amp;Data=.. body as Send_Login_WebMessage, but inline, and shows the
	/// loading overlay before posting instead of after.
	/// </summary>
	public void GoogleLogin(string account, string googleaccount, string token, int logintype)
	{
		WebServer.Web_GoogleLogin req = new WebServer.Web_GoogleLogin();
		req.type = 140;
		req.AccountName = googleaccount;
		req.GoogleAccToken = token;
		req.AccountMID = account;
		req.LoginType = logintype;
		string data = JsonConvert.SerializeObject(req);
		string str = "Type=" + req.type + "&Data=" + data;
		this.uiLoading.SetActive(true);
		WebEventManager.WebResultEvent += this.WebResultEvent;
		WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN, str, true, 30f);
		UnityEngine.Debug.Log("Web_FacebookLogin");
	}

	public void ShowTrophyTutorial()
	{
		this.m_TrophyTutorial.SetActive(true);
	}

	public void HideTrophyTutorial()
	{
		this.m_TrophyTutorial.SetActive(false);
	}

	public void HideFreeOpenTutorial()
	{
		this.m_FreeOpenTutorial.SetActive(false);
	}

	/// <summary>
	/// Until FN.OPEN_TIME_FREE_BOX has passed since FreeBoxTime, only the free-open hint is shown.
	/// After that, the box request is sent and FreeBoxTime is reset locally at once, without
	/// waiting for the response.
	/// </summary>
	public void OnOpenFreeBox()
	{
		if ((FN.WebServerTime() - GD.AccountData.FreeBoxTime).TotalSeconds < FN.OPEN_TIME_FREE_BOX.TotalSeconds)
		{
			if (!this.m_FreeOpenTutorial.active)
			{
				this.m_FreeOpenTutorial.SetActive(true);
			}
		}
		else
		{
			this.OpenBox(1);
			// A box-time event shortens the next wait by backdating FreeBoxTime. With EventBoxOpen
			// 25 and a four-hour OPEN_TIME_FREE_BOX, the rate 0.25 gives 3600 s, so the box is
			// ready again three hours later.
			if (GD.EventBoxOpen != 0)
			{
				float rate = (float)GD.EventBoxOpen * 0.01f;
				TimeSpan freeBox = new TimeSpan(0, 0, (int)(FN.OPEN_TIME_FREE_BOX.TotalSeconds * (double)rate));
				GD.AccountData.FreeBoxTime = FN.WebServerTime() - freeBox;
			}
			else
			{
				GD.AccountData.FreeBoxTime = FN.WebServerTime();
			}
		}
	}

	public void HideCrownOpennTutorial()
	{
		this.m_CrownOpennTutorial.SetActive(false);
	}

	public void OnOpenCrownBox()
	{
		// A crown box needs at least 20 MissionPoint; with fewer, the hint is shown instead of a
		// request.
		if (GD.AccountData.MissionPoint < 20)
		{
			if (!this.m_CrownOpennTutorial.active)
			{
				this.m_CrownOpennTutorial.SetActive(true);
			}
		}
		else
		{
			this.OpenBox(2);
		}
	}

	/// <summary>
	/// The four buttons send box types 0 to 3 through OpenBoxWarReward.
	/// </summary>
	public void OnOpenOpenBox1()
	{
		this.OpenBoxWarReward(0);
	}

	public void OnOpenOpenBox2()
	{
		this.OpenBoxWarReward(1);
	}

	public void OnOpenOpenBox3()
	{
		this.OpenBoxWarReward(2);
	}

	public void OnOpenOpenBox4()
	{
		this.OpenBoxWarReward(3);
	}

	/// <summary>
	/// Returning from the reward scene runs the tutorial check again, since new items can enable
	/// upgrade alarms and tutorials.
	/// </summary>
	public void OnRewardSceneClose()
	{
		this.m_RootScene.SetActive(true);
		this.CheckTutorialEvent();
	}

	public void BuyGold(int gold)
	{
		WebServer.Web_ReqBuyGold req = new WebServer.Web_ReqBuyGold();
		req.type = 132;
		req.AccountUID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.BuyGold = gold;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Passes the purchase details (SKU, token, order id, purchase time) through unchanged. The
	/// response only updates the diamond total.
	/// </summary>
	public void BuyDiamond(int diamond, string SKU, string Token, string orderId, long purchaseTime)
	{
		WebServer.Web_ReqBuyDiamon req = new WebServer.Web_ReqBuyDiamon();
		req.type = 133;
		req.AccountUID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.BuyDiamond = diamond;
		req.SKU = SKU;
		req.Token = Token;
		req.orderId = orderId;
		req.purchaseTime = purchaseTime;
		this.Send_WebMessage(req.type, req, true);
	}

	public void GameCloseHide()
	{
		this.m_GameExit.SetActive(false);
	}

	public void GameClose()
	{
		Application.Quit();
	}

	/// <summary>
	/// Polls the download once per frame for at most 15 s of accumulated frame time, and stops
	/// early on an error. Only a finished, error-free download is loaded into Localization as CSV
	/// and brings up the notice UI. A timeout shows nothing.
	/// </summary>
	private IEnumerator GetNotice(string url)
	{
		float WWWUpdateTimeOut = 0f;
		WWW www = new WWW(url);
		FN.Log("GetSystemTable : " + url);
		while (!www.isDone && string.IsNullOrEmpty(www.error) && WWWUpdateTimeOut < 15f)
		{
			WWWUpdateTimeOut += Time.deltaTime;
			yield return 0;
		}
		if (www.error != null)
		{
			FN.Log("www.error! " + www.error);
		}
		if (www.isDone && string.IsNullOrEmpty(www.error))
		{
			Localization.LoadCSV(www.bytes, true);
			this.m_NoticeUI.SetActive(true);
		}
		yield break;
	}

	/// <summary>
	/// An error whose text contains GD.WEB_SERVER_PORT starts loading the notice from
	/// GD.WEB_NOTICE_URL. Every error is logged.
	/// </summary>
	private void WebError(string _error)
	{
		if (_error.Contains(GD.WEB_SERVER_PORT))
		{
			base.StartCoroutine(this.GetNotice(GD.WEB_NOTICE_URL));
		}
		Debug.Log("Err" + _error);
	}

	/// <summary>
	/// Waits one second before filling and showing the reward scene and hiding the root lobby.
	/// </summary>
	private IEnumerator BuildReworldEvent(int box, int gold, int diamond, List<WebServer.stItem> item)
	{
		yield return new WaitForSeconds(1f);
		this.m_RewardScene.BuildReworld(box, gold, 0, item);
		this.m_RewardScene.gameObject.SetActive(true);
		this.m_RootScene.SetActive(false);
		yield break;
	}

	public void CloseUser()
	{
		this.m_PopupCloseUser.SetActive(true);
	}

	/// <summary>
	/// Counts free-box opens per server day, capped at 5, and reports the count as an event name.
	/// The stored time is the next midnight; once server time passes it, the count starts again.
	/// The first open of a day stores the next midnight and raises the count from 0 to 1, sending
	/// freebox_open1. The sixth and later opens that day all send freebox_open5.
	/// </summary>
	private void UAdbrixFreeboxOpen()
	{
		try
		{
			DateTime value = FN.WebServerTime();
			string s = PlayerPrefs.GetString("adb_freeboxopen_Time");
			int openCount = PlayerPrefs.GetInt("adb_freeboxopen_Open");
			long ticks;
			if (!long.TryParse(s, out ticks))
			{
				ticks = 0L;
			}
			DateTime dateTime = new DateTime(ticks);
			if (dateTime.Ticks < value.Ticks)
			{
				dateTime = new DateTime(value.Year, value.Month, value.Day).AddDays(1.0);
				PlayerPrefs.SetString("adb_freeboxopen_Time", dateTime.Ticks.ToString());
				openCount = 0;
			}
			if (openCount < 5)
			{
				openCount++;
			}
			string text = string.Format("freebox_open{0}", openCount);
			UAdbrix.UserSession(text);
			UAdbrix.Retention(text);
			PlayerPrefs.SetInt("adb_freeboxopen_Open", openCount);
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Same daily counter as UAdbrixFreeboxOpen, kept for crown box opens under its own keys and
	/// sending killpointbox_openN.
	/// </summary>
	private void UAdbrixCrownboxOpen()
	{
		try
		{
			DateTime value = FN.WebServerTime();
			string s = PlayerPrefs.GetString("adb_crownbox_Time");
			int openCount = PlayerPrefs.GetInt("adb_crownbox_Open");
			long ticks;
			if (!long.TryParse(s, out ticks))
			{
				ticks = 0L;
			}
			DateTime dateTime = new DateTime(ticks);
			if (dateTime.Ticks < value.Ticks)
			{
				dateTime = new DateTime(value.Year, value.Month, value.Day).AddDays(1.0);
				PlayerPrefs.SetString("adb_crownbox_Time", dateTime.Ticks.ToString());
				openCount = 0;
			}
			if (openCount < 5)
			{
				openCount++;
			}
			string text = string.Format("killpointbox_open{0}", openCount);
			UAdbrix.UserSession(text);
			UAdbrix.Retention(text);
			PlayerPrefs.SetInt("adb_crownbox_Open", openCount);
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Single handler for every response. It hides the loading overlay, removes one subscription of
	/// itself (each send adds one), and sends errors to WebError. An empty result only restores the
	/// root lobby when neither the upgrade scene nor the root is shown. Otherwise the JSON type
	/// field picks the branch, and results that are not JSON are dropped.
	/// </summary>
	public void WebResultEvent(string result, string _error)
	{
		// With no loading object, the response is ignored entirely.
		if (this.uiLoading == null)
		{
			return;
		}
		this.uiLoading.SetActive(false);
		WebEventManager.WebResultEvent -= this.WebResultEvent;
		// _error is compared with Equals, so it must not be null; an empty string means success.
		if (!_error.Equals(string.Empty))
		{
			this.WebError(_error);
			return;
		}
		if (result.Equals(string.Empty))
		{
			if (!this.m_UpgradeScene.gameObject.active && !this.m_RootScene.active)
			{
				this.m_RootScene.SetActive(true);
				this.m_RewardScene.gameObject.SetActive(false);
			}
			return;
		}
		JObject jObject = WebEventManager.IsJson(result);
		if (jObject == null)
		{
			return;
		}
		WebServer._WebProtocol webType = (WebServer._WebProtocol)jObject["type"].Value<int>();
		// Stores the assigned server group and lets the matching scene rebuild its own server
		// display.
		if (webType == WebServer._WebProtocol._Web_ResSetServer)
		{
			WebServer.Web_ResSetServer web_ResSetServer = JsonConvert.DeserializeObject<WebServer.Web_ResSetServer>(result);
			if (web_ResSetServer == null)
			{
				return;
			}
			GD.AccountData.nServerGroup = web_ResSetServer.Server;
			this.m_MachingScene.BuildMyServer();
		}
		else if (webType == WebServer._WebProtocol._Web_Error)
		{
			WebServer.Web_Error web_Error = JsonConvert.DeserializeObject<WebServer.Web_Error>(result);
			if (web_Error == null)
			{
				return;
			}
			WebServer._Web_Error_Code web_Error2 = (WebServer._Web_Error_Code)web_Error.Error;
			Debug.Log(web_Error2.ToString());
			Debug.Log(web_Error.strerr);
			// A ReJoin error restarts through FN.Rejoin, and Overlap_Logouted opens the
			// closed-user popup. A Google link failure also disconnects Google Play when it is
			// connected.
			if (web_Error2 == WebServer._Web_Error_Code._Web_Error_ReJoin)
			{
				FN.Rejoin();
			}
			else if (web_Error2 == WebServer._Web_Error_Code._Web_Error_Overlap_Logouted)
			{
				this.CloseUser();
			}
			if (web_Error2 == WebServer._Web_Error_Code._Web_Error_GoogleLnkFail && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
			{
				GooglePlayConnection.Instance.disconnect();
			}
		}
		else if (webType == WebServer._WebProtocol._Web_ResPrimiumBoostGetBox)
		{
			// Stores the box the server picked and its open time, then shows that box.
			WebServer.Web_ResPrimiumBoostGetBox web_ResPrimiumBoostGetBox = JsonConvert.DeserializeObject<WebServer.Web_ResPrimiumBoostGetBox>(result);
			GD.AccountData.PrimiumBoostSelectBox = web_ResPrimiumBoostGetBox.nSelectBox;
			GD.AccountData.PrimiumBoostBoxOpenTime = web_ResPrimiumBoostGetBox.PrimiumBoostBoxOpenTime;
			this.ShowPrimiumBoostGetBox();
		}
		else if (webType == WebServer._WebProtocol._Web_ResPrimiumBoostBoxOpen)
		{
			WebServer.Web_ResPrimiumBoostBoxOpen web_ResPrimiumBoostBoxOpen = JsonConvert.DeserializeObject<WebServer.Web_ResPrimiumBoostBoxOpen>(result);
			if (web_ResPrimiumBoostBoxOpen == null)
			{
				return;
			}
			// Builds the reward list by comparing the returned inventory with the one held.
			// Unknown keys count in full; known keys count only their increase. Held 3 and
			// returned 5 gives an entry with count 2, while an equal or lower count adds nothing.
			// The same comparison recurs in the branches below.
			List<WebServer.stItem> list = new List<WebServer.stItem>();
			foreach (KeyValuePair<int, WebServer.stItem> item in web_ResPrimiumBoostBoxOpen.Inventory)
			{
				if (!GD.AccountData.InventoryItem.ContainsKey(item.Key))
				{
					list.Add(item.Value);
				}
				else
				{
					WebServer.stItem value = GD.AccountData.InventoryItem[item.Key];
					if (value.nCount < item.Value.nCount)
					{
						value.nCount = item.Value.nCount - value.nCount;
						list.Add(value);
					}
				}
			}
			// The diamond gain is taken before the totals are overwritten: 500 held and 650
			// returned gives 150.
			int _reword_diamond = web_ResPrimiumBoostBoxOpen.nDiamond - GD.AccountData.nDiamond;
			GD.AccountData.InventoryItem = web_ResPrimiumBoostBoxOpen.Inventory;
			GD.AccountData.nCoin = web_ResPrimiumBoostBoxOpen.nCoin;
			GD.AccountData.nDiamond = web_ResPrimiumBoostBoxOpen.nDiamond;
			GD.AccountData.PrimiumBoostBoxOpenTime = web_ResPrimiumBoostBoxOpen.PrimiumBoostBoxOpenTime;
			// Clearing the pick keeps PrimiumBoostEvent and Start from showing the same box again.
			GD.AccountData.PrimiumBoostSelectBox = 0;
			if (web_ResPrimiumBoostBoxOpen.nBox != 0)
			{
				this.m_RewardScene.BuildReworld(web_ResPrimiumBoostBoxOpen.nBox, (int)web_ResPrimiumBoostBoxOpen.nBoxGold, _reword_diamond, list);
				this.m_RewardScene.gameObject.SetActive(true);
				this.m_RootScene.SetActive(false);
			}
			// Continues the daily chain with the mail items.
			this.CheckWebItem();
		}
		else if (webType == WebServer._WebProtocol._Web_ResLaunchingEvent)
		{
			// Stores the new coin and diamond totals and the event counters, then lets the popup
			// rebuild from them.
			WebServer.Web_ResLaunchingEvent web_ResLaunchingEvent = JsonConvert.DeserializeObject<WebServer.Web_ResLaunchingEvent>(result);
			GD.AccountData.nCoin = web_ResLaunchingEvent.Coin;
			GD.AccountData.nDiamond = web_ResLaunchingEvent.Diamond;
			GD.AccountData.LaunchingEvent_180400_Reward = web_ResLaunchingEvent.Reward;
			GD.AccountData.LaunchingEvent_180400_Win = web_ResLaunchingEvent.Win;
			GD.AccountData.LaunchingEvent_180400_UseCoin = web_ResLaunchingEvent.UseCoin;
			this.m_LaunchingEvent.RebuildData();
		}
		else if (webType == WebServer._WebProtocol._Web_ResMonsterKillReward)
		{
			// Replaces the inventory and kill list with the server's versions without showing a
			// reward.
			WebServer.Web_ResMonsterKillReward web_ResMonsterKillReward = JsonConvert.DeserializeObject<WebServer.Web_ResMonsterKillReward>(result);
			GD.AccountData.InventoryItem = web_ResMonsterKillReward.Inventory;
			GD.AccountData.MobKillList = web_ResMonsterKillReward.MobKillList;
		}
		else if (webType == WebServer._WebProtocol._Web_ResAdReward)
		{
			// Shows the gained gold and diamonds in the free-reward popup, then stores the new
			// totals and ad time.
			WebServer.Web_ResAdReward web_ResAdReward = JsonConvert.DeserializeObject<WebServer.Web_ResAdReward>(result);
			if (web_ResAdReward == null)
			{
				return;
			}
			this.m_PopupFreeReward.SetReward(web_ResAdReward.AddGold, web_ResAdReward.AddDiamond);
			GD.AccountData.nDiamond = web_ResAdReward.TotalDiamond;
			GD.AccountData.nCoin = web_ResAdReward.TotalGold;
			GD.AccountData.ADTime = web_ResAdReward.ADTime;
		}
		else if (webType == WebServer._WebProtocol._WEB_ResWebMailItem)
		{
			// Uses the same inventory comparison as above, and a box reward opens the reward scene
			// after a one-second delay. The claimed mail is removed by the returned webitem idx
			// (first match only) before CheckWebItem shows the next unexpired item.
			WebServer.WEB_ResWebMailItem web_ResWebMailItem = JsonConvert.DeserializeObject<WebServer.WEB_ResWebMailItem>(result);
			if (web_ResWebMailItem == null)
			{
				return;
			}
			List<WebServer.stItem> list = new List<WebServer.stItem>();
			foreach (KeyValuePair<int, WebServer.stItem> item2 in web_ResWebMailItem.Inventory)
			{
				if (!GD.AccountData.InventoryItem.ContainsKey(item2.Key))
				{
					list.Add(item2.Value);
				}
				else
				{
					WebServer.stItem value2 = GD.AccountData.InventoryItem[item2.Key];
					if (value2.nCount < item2.Value.nCount)
					{
						value2.nCount = item2.Value.nCount - value2.nCount;
						list.Add(value2);
					}
				}
			}
			GD.AccountData.InventoryItem = web_ResWebMailItem.Inventory;
			GD.AccountData.nCoin = web_ResWebMailItem.nCoin;
			GD.AccountData.nDiamond = web_ResWebMailItem.nDiamond;
			if (web_ResWebMailItem.nBox != 0)
			{
				base.StartCoroutine(this.BuildReworldEvent(web_ResWebMailItem.nBox, (int)web_ResWebMailItem.nBoxGold, 0, list));
			}
			for (int i = 0; i < GD.MailItem.Count; i++)
			{
				if (GD.MailItem[i].idx == web_ResWebMailItem.webitem)
				{
					GD.MailItem.Remove(GD.MailItem[i]);
					break;
				}
			}
			this.CheckWebItem();
		}
		else if (webType == WebServer._WebProtocol._Web_ResUpdatePrimiumBoostTime)
		{
			WebServer.Web_ResUpdatePrimiumBoostTime web_ResUpdatePrimiumBoostTime = JsonConvert.DeserializeObject<WebServer.Web_ResUpdatePrimiumBoostTime>(result);
			if (web_ResUpdatePrimiumBoostTime == null)
			{
				return;
			}
			GD.AccountData.PrimiumBoostExpireTime = web_ResUpdatePrimiumBoostTime.PrimiumBoostExpireTime;
			GD.AccountData.PrimiumBoostBoxOpenTime = web_ResUpdatePrimiumBoostTime.PrimiumBoostBoxOpenTime;
			
			// The boost event starts only while GD.IsPrimiumBoost reports the boost as active
			// under the new times.
			if (GD.IsPrimiumBoost())
			{
				base.StartCoroutine(this.PrimiumBoostEvent());
			}
		}
		else if (webType == WebServer._WebProtocol._Web_ResLimitedGoods)
		{
			// LimitGoods holds a date per offer item_id. IsLimited and OnLimited subtract that
			// date from server time to decide whether to offer again.
			WebServer.Web_ResLimitedGoods web_ResLimitedGoods = JsonConvert.DeserializeObject<WebServer.Web_ResLimitedGoods>(result);
			if (web_ResLimitedGoods == null)
			{
				return;
			}
			List<WebServer.stItem> list = new List<WebServer.stItem>();
			foreach (KeyValuePair<int, WebServer.stItem> item3 in web_ResLimitedGoods.Inventory)
			{
				if (!GD.AccountData.InventoryItem.ContainsKey(item3.Key))
				{
					list.Add(item3.Value);
				}
				else
				{
					WebServer.stItem value3 = GD.AccountData.InventoryItem[item3.Key];
					if (value3.nCount < item3.Value.nCount)
					{
						value3.nCount = item3.Value.nCount - value3.nCount;
						list.Add(value3);
					}
				}
			}
			GD.AccountData.LimitGoods = web_ResLimitedGoods.LimitGoods;
			GD.AccountData.InventoryItem = web_ResLimitedGoods.Inventory;
			GD.AccountData.nCoin = web_ResLimitedGoods.nCoin;
			GD.AccountData.nDiamond = web_ResLimitedGoods.nDiamond;
			if (web_ResLimitedGoods.nBox != 0)
			{
				base.StartCoroutine(this.BuildReworldEvent(web_ResLimitedGoods.nBox, (int)web_ResLimitedGoods.nBoxGold, 0, list));
			}
		}
		else if (webType == WebServer._WebProtocol._Web_ResAttendance)
		{
			// Storing today's attendance date here ends the ReqAttendanceEvent retry loop. The
			// stamped popup then opens, and PrimiumBoostEvent starts but waits until this popup
			// and any reward scene are closed.
			WebServer.Web_ResAttendance web_ResAttendance = JsonConvert.DeserializeObject<WebServer.Web_ResAttendance>(result);
			if (web_ResAttendance == null)
			{
				return;
			}
			List<WebServer.stItem> list = new List<WebServer.stItem>();
			foreach (KeyValuePair<int, WebServer.stItem> item4 in web_ResAttendance.Inventory)
			{
				if (!GD.AccountData.InventoryItem.ContainsKey(item4.Key))
				{
					list.Add(item4.Value);
				}
				else
				{
					WebServer.stItem value4 = GD.AccountData.InventoryItem[item4.Key];
					if (value4.nCount < item4.Value.nCount)
					{
						value4.nCount = item4.Value.nCount - value4.nCount;
						list.Add(value4);
					}
				}
			}
			GD.AccountData.InventoryItem = web_ResAttendance.Inventory;
			GD.AccountData.AttendanceContinuityData = web_ResAttendance.AttendanceData;
			GD.AccountData.AttendanceContinuityTime = web_ResAttendance.AttendanceTime;
			GD.AccountData.nCoin = web_ResAttendance.nCoin;
			GD.AccountData.nDiamond = web_ResAttendance.nDiamond;
			if (web_ResAttendance.nBox != 0)
			{
				base.StartCoroutine(this.BuildReworldEvent(web_ResAttendance.nBox, (int)web_ResAttendance.nBoxGold, 0, list));
			}
			this.m_PopupAttendance.gameObject.SetActive(true);
			this.m_PopupAttendance.UpdateStamp();
			if (GD.IsPrimiumBoost())
			{
				base.StartCoroutine(this.PrimiumBoostEvent());
			}
		}
		else if (webType == WebServer._WebProtocol._Web_ResServerState)
		{
			// Reached through the one-minute poll. It passes the notice message and event data to
			// GD.
			WebServer.Web_ResServerState web_ResServerState = JsonConvert.DeserializeObject<WebServer.Web_ResServerState>(result);
			if (web_ResServerState == null)
			{
				return;
			}
			GD.UpdateNotice(web_ResServerState.msg);
			GD.UpdateEvent(web_ResServerState.EventData);
		}
		else if (webType == WebServer._WebProtocol._Web_FacebookLoginResult)
		{
			// Facebook and Google login results both go to the option popup's account-join check.
			WebServer.Web_LoginResult web_LoginResult = JsonConvert.DeserializeObject<WebServer.Web_LoginResult>(result);
			this.popupOption.SelectJoinCheck(web_LoginResult);
		}
		else if (webType == WebServer._WebProtocol._Web_GoogleLoginResult)
		{
			WebServer.Web_LoginResult web_LoginResult2 = JsonConvert.DeserializeObject<WebServer.Web_LoginResult>(result);
			this.popupOption.SelectJoinCheck(web_LoginResult2);
		}
		else if (webType == WebServer._WebProtocol._Web_ResAccountData)
		{
			// Full account reload. It stores the identity and login token, derives the server
			// clock offset, deserializes the account and achievement JSON, fills in card slots and
			// equipment, and reloads LobbyScene.
			WebServer.Web_ResAccountData web_ResAccountData = JsonConvert.DeserializeObject<WebServer.Web_ResAccountData>(result);
			if (web_ResAccountData == null)
			{
				return;
			}
            if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
            {
                PlayerPrefs.SetInt("ggs", 1);
            }
			// After an account join, the joined account is saved and tutorials 1 to 10 are all
			// marked done so they do not play again.
			if (GPSManager.m_JosinAccountMode)
			{
				GPSManager.m_JosinAccountMode = false;
				PlayerPrefs.SetString("uacc", GPSManager.m_JosinAccount);
				PlayerPrefs.SetInt("tutorial_1", 1);
				PlayerPrefs.SetInt("tutorial_2", 1);
				PlayerPrefs.SetInt("tutorial_3", 1);
				PlayerPrefs.SetInt("tutorial_4", 1);
				PlayerPrefs.SetInt("tutorial_5", 1);
				PlayerPrefs.SetInt("tutorial_6", 1);
				PlayerPrefs.SetInt("tutorial_7", 1);
				PlayerPrefs.SetInt("tutorial_8", 1);
				PlayerPrefs.SetInt("tutorial_9", 1);
				PlayerPrefs.SetInt("tutorial_10", 1);
			}
			if (!web_ResAccountData.Equals(string.Empty) && (PlayerPrefs.GetInt("ggs") != 0 || PlayerPrefs.GetInt("fls") != 0))
			{
				PlayerPrefs.SetString("uacc", web_ResAccountData.AccountMID);
			}
			Debug.Log("_Web_ResAccountData");
			// FN.WebSererDeff holds server login time minus device time: server 12:00:10 against
			// device 12:00:00 gives +10 s.
			FN.WebSererDeff = web_ResAccountData.LoginTime - DateTime.Now;
			GD.AccountInfo = web_ResAccountData;
			GD.AccountID.I64 = web_ResAccountData.AccountUID;
			GD.AccountLogin = web_ResAccountData.AccountLogin;
			GD.AccountData = JsonConvert.DeserializeObject<WebServer.CAccountData>(web_ResAccountData.AccountData);
			GD.Achievement = JsonConvert.DeserializeObject<WebServer.CAchievement>(web_ResAccountData.AccountAchievement);
			// Usable card slots are the default count plus purchased slots, capped at 6. With a
			// default of 4 and 3 purchased, the sum of 7 becomes 6.
			GD.nInventoryCardSlot = GD.DefaultEquipCard + GD.AccountData.nInventoryCardMaxSlot;
			if (GD.nInventoryCardSlot > 6)
			{
				GD.nInventoryCardSlot = 6;
			}
			// Both deck lists are padded with 0 up to six entries, so slot indexes 0 to 5 always
			// exist. Longer lists are left as they are.
			if (GD.AccountData.InventoryCard_1.Count < 6)
			{
				int missingSlots = 6 - GD.AccountData.InventoryCard_1.Count;
				for (int j = 0; j < missingSlots; j++)
				{
					GD.AccountData.InventoryCard_1.Add(0);
				}
			}
			if (GD.AccountData.InventoryCard_2.Count < 6)
			{
				int missingSlots2 = 6 - GD.AccountData.InventoryCard_2.Count;
				for (int k = 0; k < missingSlots2; k++)
				{
					GD.AccountData.InventoryCard_2.Add(0);
				}
			}
			WebServer.stItem stItem = new WebServer.stItem();
			// An account with nothing equipped gets the same six starting items that
			// Admin_SetDefaultItem equips.
			if (GD.AccountData.InventoryEquip.Count == 0)
			{
				stItem.nIndex = 10601;
				stItem.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(stItem.nIndex);
				stItem = new WebServer.stItem();
				stItem.nIndex = 10701;
				stItem.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(stItem.nIndex);
				stItem = new WebServer.stItem();
				stItem.nIndex = 10801;
				stItem.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(stItem.nIndex);
				stItem = new WebServer.stItem();
				stItem.nIndex = 10901;
				stItem.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(stItem.nIndex);
				stItem = new WebServer.stItem();
				stItem.nIndex = 10101;
				stItem.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(stItem.nIndex);
				stItem = new WebServer.stItem();
				stItem.nIndex = 10401;
				stItem.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(stItem.nIndex);
			}
			// Helmet, armor, gloves and shoes are each checked separately. A slot with no equipped
			// item (nIndex 0) gets its fixed starting index added.
			WebServer.stItem equipSlot = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Helmet);
			if (equipSlot.nIndex == 0)
			{
				stItem = new WebServer.stItem();
				stItem.nIndex = 10601;
				stItem.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(stItem.nIndex);
			}
			equipSlot = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Armor);
			if (equipSlot.nIndex == 0)
			{
				stItem = new WebServer.stItem();
				stItem.nIndex = 10701;
				stItem.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(stItem.nIndex);
			}
			equipSlot = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Gloves);
			if (equipSlot.nIndex == 0)
			{
				stItem = new WebServer.stItem();
				stItem.nIndex = 10801;
				stItem.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(stItem.nIndex);
			}
			equipSlot = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Shoes);
			if (equipSlot.nIndex == 0)
			{
				stItem = new WebServer.stItem();
				stItem.nIndex = 10901;
				stItem.nLevel = 1;
				GD.AccountData.InventoryEquip.Add(stItem.nIndex);
			}

			// Reloads the lobby scene so every lobby component starts again from the new account,
			// and sets timeScale back to 1.
			Application.LoadLevel("LobbyScene");
			Time.timeScale = 1f;
		}
		// This chain starts a new if instead of continuing the one above, so every response type
		// is tested again here. Any type not listed in this chain, including those handled above,
		// ends in the final else. That else restores the root lobby when neither the root nor the
		// reward scene is shown.
		if (webType == WebServer._WebProtocol._Web_ResBuyGold)
		{
			WebServer.Web_ResBuyGold web_ResBuyGold = JsonConvert.DeserializeObject<WebServer.Web_ResBuyGold>(result);
			GD.AccountData.nDiamond = web_ResBuyGold.TotalDiamond;
			GD.AccountData.nCoin = web_ResBuyGold.TotalGold;
		}
		else if (webType == WebServer._WebProtocol._Web_ResBuyDiamon)
		{
			WebServer.Web_ResBuyDiamon web_ResBuyDiamon = JsonConvert.DeserializeObject<WebServer.Web_ResBuyDiamon>(result);
			GD.AccountData.nDiamond = web_ResBuyDiamon.TotalDiamond;
		}
		else if (webType == WebServer._WebProtocol._Web_ResNickName)
		{
			// Only NickNameResult 1 applies the change. changeNickName records it, and the prompt
			// opened in Start is hidden.
			WebServer.Web_ResNickName web_ResNickName = JsonConvert.DeserializeObject<WebServer.Web_ResNickName>(result);
			if (web_ResNickName.NickNameResult == 1)
			{
				GD.AccountInfo.AccountNickName = web_ResNickName.NickName;
				GD.AccountData.nDiamond = web_ResNickName.nDiamond;
				SceneLobby.Inst().popupProfile.UpdateNickName();
				PlayerPrefs.SetInt("changeNickName", 1);
				if (this.m_ChangeNick.active)
				{
					this.m_ChangeNick.SetActive(false);
				}
			}
		}
		else if (webType == WebServer._WebProtocol._Web_ResNewAccount)
		{
			WebServer.Web_ResNewAccount web_ResNewAccount = JsonConvert.DeserializeObject<WebServer.Web_ResNewAccount>(result);
			if (web_ResNewAccount == null)
			{
				return;
			}
			Debug.Log("_Web_ResNewAccount");
			GD.Account = web_ResNewAccount;
		}
		else if (webType == WebServer._WebProtocol._Web_ResOpenBoxWarReward)
		{
			WebServer.Web_ResOpenBoxWarReward web_ResOpenBoxWarReward = JsonConvert.DeserializeObject<WebServer.Web_ResOpenBoxWarReward>(result);
			if (web_ResOpenBoxWarReward == null)
			{
				return;
			}
			// MissionPoint dropping from exactly 20 to 0 marks a crown box open for the crown box
			// counter.
			if (GD.AccountData.MissionPoint == 20 && web_ResOpenBoxWarReward.MissionPoint == 0)
			{
				this.UAdbrixCrownboxOpen();
			}
			// Gains are differences from the values held before this response: coins going from
			// 1,000 to 1,250 gives 250.
			int rewardGold = web_ResOpenBoxWarReward.nCoin - GD.AccountData.nCoin;
			int rewardDiamond = web_ResOpenBoxWarReward.nDiamond - GD.AccountData.nDiamond;
			GD.AccountData.nDiamond = web_ResOpenBoxWarReward.nDiamond;
			GD.AccountData.nCoin = web_ResOpenBoxWarReward.nCoin;
			GD.AccountData.MissionPoint = web_ResOpenBoxWarReward.MissionPoint;
			GD.AccountData.MissionBoxTime = web_ResOpenBoxWarReward.MissionBoxTime;
			GD.AccountData.RewardBox = web_ResOpenBoxWarReward.RewardBox;
			GD.AccountData.RewardOpenBoxTime = web_ResOpenBoxWarReward.RewardBoxTime;
			SceneLobby inst = SceneLobby.Inst();
			if (inst != null)
			{
				inst.UpdateLobbyData();
			}
			List<WebServer.stItem> list = new List<WebServer.stItem>();
			foreach (KeyValuePair<int, WebServer.stItem> item5 in web_ResOpenBoxWarReward.Inventory)
			{
				if (!GD.AccountData.InventoryItem.ContainsKey(item5.Key))
				{
					list.Add(item5.Value);
				}
				else
				{
					WebServer.stItem value5 = GD.AccountData.InventoryItem[item5.Key];
					if (value5.nCount < item5.Value.nCount)
					{
						value5.nCount = item5.Value.nCount - value5.nCount;
						list.Add(value5);
					}
				}
			}
			GD.AccountData.InventoryItem = web_ResOpenBoxWarReward.Inventory;
			// The reward scene opens only when both items and gold were gained, using the box kind
			// saved in m_RewordBox by Web_ReqOpenBoxWarReward. Otherwise a hidden root lobby is
			// restored when no reward scene shows, and an open upgrade scene is closed.
			if (list.Count > 0 && rewardGold > 0)
			{
				this.m_RootScene.SetActive(false);
				this.m_RewardScene.BuildReworld(this.m_RewordBox, rewardGold, rewardDiamond, list);
				this.m_RewardScene.gameObject.SetActive(true);
			}
			else if (!this.m_RootScene.active)
			{
				if (!this.m_RewardScene.gameObject.active)
				{
					this.m_RootScene.SetActive(true);
				}
				if (this.m_UpgradeScene.gameObject.active)
				{
					this.m_UpgradeScene.gameObject.SetActive(false);
				}
			}
		}
		else if (webType == WebServer._WebProtocol._Web_ResAchievementReward)
		{
			WebServer.Web_ResAchievementReward web_ResAchievementReward = JsonConvert.DeserializeObject<WebServer.Web_ResAchievementReward>(result);
			if (web_ResAchievementReward == null)
			{
				return;
			}
			GD.Achievement = JsonConvert.DeserializeObject<WebServer.CAchievement>(web_ResAchievementReward.AchievementList);
			GD.AccountData.nCoin = web_ResAchievementReward.Coin;
			GD.AccountData.nDiamond = web_ResAchievementReward.Diamond;
			SceneLobby.Inst().popupProfile.UpdateAccomplish();
		}
		else if (webType == WebServer._WebProtocol._Web_ResAchievementList)
		{
			WebServer.Web_ResAchievementList web_ResAchievementList = JsonConvert.DeserializeObject<WebServer.Web_ResAchievementList>(result);
			if (web_ResAchievementList == null)
			{
				return;
			}
			GD.Achievement = JsonConvert.DeserializeObject<WebServer.CAchievement>(web_ResAchievementList.AchievementList);
			// If the achievement tutorial is showing, the profile opens straight on the
			// achievement view and the tutorial closes. Otherwise m_Achievement, set by
			// Web_ReqAchievementList(bool), picks the mode, and the profile view opens.
			if (this.m_AchievementTutorial.active)
			{
				SceneLobby.Inst().popupProfile.gameObject.SetActive(true);
				SceneLobby.Inst().popupProfile.m_AchievementMode = true;
				SceneLobby.Inst().popupProfile.UpdateAccomplish();
				SceneLobby.Inst().popupProfile.OnAchievementView();
				this.m_AchievementTutorial.SetActive(false);
			}
			else
			{
				if (this.m_Achievement)
				{
					SceneLobby.Inst().popupProfile.gameObject.SetActive(true);
					SceneLobby.Inst().popupProfile.m_AchievementMode = true;					
				}
				else
				{
					SceneLobby.Inst().popupProfile.gameObject.SetActive(true);
					SceneLobby.Inst().popupProfile.m_AchievementMode = false;
				}
				SceneLobby.Inst().popupProfile.UpdateAccomplish();
				SceneLobby.Inst().popupProfile.OnProfileView();
			}
		}
		else if (webType == WebServer._WebProtocol._Web_ResRankList)
		{
			WebServer.Web_ResRankList web_ResRankList = JsonConvert.DeserializeObject<WebServer.Web_ResRankList>(result);
			if (web_ResRankList == null)
			{
				return;
			}
			SceneLobby.Inst().popupRanking.gameObject.SetActive(true);
			// RankList and RankMine arrive as JSON strings inside the response, so each is decoded
			// in a second step.
			List<WebServer.CRank> list2 = JsonConvert.DeserializeObject<List<WebServer.CRank>>(web_ResRankList.RankList);
			GD.MyUserRank = JsonConvert.DeserializeObject<WebServer.CRank>(web_ResRankList.RankMine);
			SceneLobby.Inst().popupRanking.AddRankDataList(list2);
			SceneLobby.Inst().popupRanking.AddMyRankData(GD.MyUserRank);
		}
		else if (webType == WebServer._WebProtocol._Web_ResShopList)
		{
			// m_ShopPage, set by whichever call requested the list, picks the tab: 0 premium, 1
			// card, 3 crystal, 4 coin. Any other value opens the shop page with no tab call.
			WebServer.Web_ResShopList web_ResShopList2 = JsonConvert.DeserializeObject<WebServer.Web_ResShopList>(result);
			if (web_ResShopList2 == null)
			{
				return;
			}
			GD.AccountData.CardShopRefresh = web_ResShopList2.Refresh;
			GD.AccountData.nDiamond = web_ResShopList2.TotalDiamond;
			this.m_Shop.BuildShop(web_ResShopList2);
			this.ShowPage(4);
			if (this.m_ShopPage == 0)
			{
				this.m_Shop.OnPremium();
			}
			else if (this.m_ShopPage == 1)
			{
				this.m_Shop.OnCard();
			}
			else if (this.m_ShopPage == 3)
			{
				this.m_Shop.OnCrystal();
			}
			else if (this.m_ShopPage == 4)
			{
				this.m_Shop.OnCoin();
			}
		}
		else if (webType == WebServer._WebProtocol._Web_UpdateInventory)
		{
			WebServer.Web_UpdateInventory web_UpdateInventory = JsonConvert.DeserializeObject<WebServer.Web_UpdateInventory>(result);
			if (web_UpdateInventory == null)
			{
				return;
			}
			GD.AccountData.LaunchingEvent_180400_UseCoin = web_UpdateInventory.LaunchingEvent_180400_UseCoin;
			// Both gains are taken against the totals held before they are overwritten below.
			int _reword_diamond2 = web_UpdateInventory.nDiamond - GD.AccountData.nDiamond;
			int _reword_gold = web_UpdateInventory.nCoin - GD.AccountData.nCoin;
			List<WebServer.stItem> list = new List<WebServer.stItem>();
			foreach (KeyValuePair<int, WebServer.stItem> item6 in web_UpdateInventory.Inventory)
			{
				if (!GD.AccountData.InventoryItem.ContainsKey(item6.Key))
				{
					list.Add(item6.Value);
				}
				else
				{
					WebServer.stItem value6 = GD.AccountData.InventoryItem[item6.Key];
					if (value6.nCount < item6.Value.nCount)
					{
						value6.nCount = item6.Value.nCount - value6.nCount;
						list.Add(value6);
					}
				}
			}
			// Looks for the first item whose level rose. If one is found and no reward scene is
			// due, the upgrade scene shows its old and new state. When several rose, dictionary
			// order decides which one is shown.
			WebServer.stItem stItem2 = new WebServer.stItem();
			WebServer.stItem upCardItem = new WebServer.stItem();
			foreach (KeyValuePair<int, WebServer.stItem> item7 in web_UpdateInventory.Inventory)
			{
				if (GD.AccountData.InventoryItem.ContainsKey(item7.Key))
				{
                    WebServer.stItem value7 = GD.AccountData.InventoryItem[item7.Key];
					if (value7.nLevel < item7.Value.nLevel)
					{
						stItem2 = value7;
						upCardItem = item7.Value;
						break;
					}
				}
			}
			GD.AccountData.InventoryItem = web_UpdateInventory.Inventory;
			GD.AccountData.nDiamond = web_UpdateInventory.nDiamond;
			GD.AccountData.nCoin = web_UpdateInventory.nCoin;
			this.m_Equipment.OnRefresh();
			this.m_Card.OnRefresh();
			// With the shop open but not on its box shop, gold is set to 0 so a plain purchase
			// opens no reward scene.
			SceneShop sceneShop = SceneShop.Inst();
			if (sceneShop != null && sceneShop.gameObject.active)
			{
				sceneShop.UpdateInven();
				if (!sceneShop.IsOpenBoxShop())
				{
					_reword_gold = 0;
				}
			}
			// With the shop open, the box shown comes from SceneShop.GetBuyBox. Otherwise box 0 is
			// used and UAdbrixFreeboxOpen counts the reward as a free-box open.
			if (list.Count > 0 && _reword_gold > 0)
			{
				this.m_RewardScene.gameObject.SetActive(true);
				if (sceneShop != null && sceneShop.gameObject.active)
				{
					this.m_RewardScene.BuildReworld(sceneShop.GetBuyBox(), _reword_gold, _reword_diamond2, list);
				}
				else
				{
					this.m_RewardScene.BuildReworld(0, _reword_gold, _reword_diamond2, list);
					this.UAdbrixFreeboxOpen();
				}
				this.m_RootScene.SetActive(false);
			}
			else if (stItem2.nIndex > 0)
			{
				this.m_UpgradeScene.gameObject.SetActive(true);
				this.m_UpgradeScene.UpdateCardData(stItem2, upCardItem);
				this.m_RootScene.gameObject.SetActive(false);
			}
			else if (!this.m_RootScene.active && !this.m_RewardScene.gameObject.active)
			{
				this.m_RootScene.SetActive(true);
			}
		}
		else if (!this.m_RootScene.active && !this.m_RewardScene.gameObject.active)
		{
			this.m_RootScene.SetActive(true);
		}
	}

	/// <summary>
	/// page must be 0 to 4, and each of the three arrays needs at least five entries. Every page
	/// and active button is hidden first, then the chosen one is shown. All tutorials are closed
	/// except the box-open and trophy ones.
	/// </summary>
	public void ShowPage(int page)
	{
		for (int i = 0; i < 5; i++)
		{
			this.m_RobyUnActiveBtn[i].SetActive(true);
			this.m_RobyActiveBtn[i].SetActive(false);
			this.m_RobyPage[i].SetActive(false);
		}
		this.m_RobyPage[page].SetActive(true);
		this.m_RobyActiveBtn[page].SetActive(true);
		this.m_RobyUnActiveBtn[page].SetActive(false);		
		if (this.m_EquipmentTutorial.active)
		{
			this.m_EquipmentTutorial.SetActive(false);
		}
		if (this.m_CardAlarmTutorial.active)
		{
			this.m_CardAlarmTutorial.SetActive(false);
		}
		if (this.m_NickNameTutorial.active)
		{
			this.m_NickNameTutorial.SetActive(false);
		}
		if (this.m_MonsterKillTutorial.active)
		{
			this.m_MonsterKillTutorial.SetActive(false);
		}
		if (this.m_AchievementTutorial.active)
		{
			this.m_AchievementTutorial.SetActive(false);
		}
		if (this.m_FreeOpenTutorial.active)
		{
			this.m_FreeOpenTutorial.SetActive(false);
		}
		if (this.m_CrownOpennTutorial.active)
		{
			this.m_CrownOpennTutorial.SetActive(false);
		}
	}

	/// <summary>
	/// Returns to the lobby page and checks again for a tutorial to show.
	/// </summary>
	public void GoLoby()
	{
		this.ShowPage(0);
		this.CheckTutorialEvent();
	}

	/// <summary>
	/// Opens the equipment page with cardidx preselected for upgrade.
	/// </summary>
	public void UpgradeEquipment(int cardidx)
	{
		this.ShowPage(1);
		this.m_Equipment.SelectUpgradeCard(cardidx);
	}

	/// <summary>
	/// Clears the equipment alarm on entry, and ActiveEquipmentAlarm then refuses to raise it while
	/// this page shows.
	/// </summary>
	public void GoEquipment()
	{
		this.ShowPage(1);
		this.ActiveEquipmentAlarm(false);
		this.m_Equipment.UpdateItemPos();
	}

	/// <summary>
	/// Card-page counterpart of GoEquipment, using the card alarm and page 2.
	/// </summary>
	public void GoCard()
	{
		this.ShowPage(2);
		this.ActiveCardAlarm(false);
		this.m_Card.UpdateItemPos();
	}

	public void UpgradeCard(int cardidx)
	{
		this.ShowPage(2);
		this.m_Card.SelectUpgradeCard(cardidx);
	}

	public void GoFrend()
	{
		this.m_popupBattle.SetActive(true);
	}

	/// <summary>
	/// Rechecks the rejoin deadline the same way Start does, since time can pass while the button
	/// is shown. If the deadline is still valid, it loads GamePlayScene with the map id stored
	/// under "m" and resets the local player fields. An expired deadline only hides the button.
	/// </summary>
	public void ReConnectGame()
	{
		this.m_ReJoin.SetActive(false);
		long nowSeconds = DateTime.Now.Ticks / 10000000L;
		string s = PlayerPrefs.GetString("wt");
		long waitSeconds;
		if (long.TryParse(s, out waitSeconds))
		{
			long remainSeconds = waitSeconds - nowSeconds;
			if (remainSeconds > 0L)
			{
				GD.m_MapID = (byte)PlayerPrefs.GetInt("m");
				Application.LoadLevel("GamePlayScene");
				GD.m_MyMob = 0;
				GD.m_MyPlayer = null;
			}
		}
		this.m_ReJoin.SetActive(false);
	}

	/// <summary>
	/// Emptying "bs" makes the next Start skip the rejoin offer and also empty "ri".
	/// </summary>
	public void CloseReConnect()
	{
		PlayerPrefs.SetString("bs", string.Empty);
		this.m_ReJoin.SetActive(false);
	}

	/// <summary>
	/// Same cached-or-refresh flow as OnBuyCoin, opening the premium tab (m_ShopPage 0), and
	/// without the OnLimited call.
	/// </summary>
	public void GoShopPremium()
	{
		DateTime t = new DateTime(GD.AccountData.CardShopTime.Year, GD.AccountData.CardShopTime.Month, GD.AccountData.CardShopTime.Day);
		TimeSpan t2 = new TimeSpan(24, 0, 0);
		t += t2;
		if ((t - FN.WebServerTime()).TotalSeconds < 0.0)
		{
			WebServer.Web_ReqShopList req = new WebServer.Web_ReqShopList();
			req.type = 108;
			req.AccountID = GD.AccountID.I64;
			req.AccountLogin = GD.AccountLogin;
			req.Shoptype = 0;
			this.Send_WebMessage(req.type, req, true);
			this.m_ShopPage = 0;
		}
		else
		{
			WebServer.Web_ResShopList web_ResShopList = new WebServer.Web_ResShopList();
			web_ResShopList.AccountID = GD.AccountID.I64;
			web_ResShopList.Shoptype = 0;
			web_ResShopList.limitTime = t;
			web_ResShopList.ShopItem = new List<WebServer.stItem>();
			web_ResShopList.Refresh = GD.AccountData.CardShopRefresh;
			web_ResShopList.TotalDiamond = GD.AccountData.nDiamond;
			for (int i = 0; i < GD.AccountData.CardShopList.Count; i++)
			{
				web_ResShopList.ShopItem.Add(GD.AccountData.CardShopList[i]);
			}
			this.m_Shop.BuildShop(web_ResShopList);
			this.ShowPage(4);
			this.m_Shop.OnPremium();
		}
	}

	/// <summary>
	/// Always requests a new list, paying diamond and sending the next refresh count (current count
	/// plus 1). The response opens the card tab.
	/// </summary>
	public void ShopRefreshDiamond(int diamond)
	{
		WebServer.Web_ReqShopList req = new WebServer.Web_ReqShopList();
		req.type = 108;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.Shoptype = 0;
		req.Diamond = diamond;
		req.RefreshCount = GD.AccountData.CardShopRefresh + 1;
		this.Send_WebMessage(req.type, req, true);
		this.m_ShopPage = 1;
		
	}

	/// <summary>
	/// Same flow as OnBuyCoin, opening the card tab (m_ShopPage 1).
	/// </summary>
	public void GoShop()
	{
		DateTime t = new DateTime(GD.AccountData.CardShopTime.Year, GD.AccountData.CardShopTime.Month, GD.AccountData.CardShopTime.Day);
		TimeSpan t2 = new TimeSpan(24, 0, 0);
		t += t2;
		if ((t - FN.WebServerTime()).TotalSeconds < 0.0)
		{
			WebServer.Web_ReqShopList req = new WebServer.Web_ReqShopList();
			req.type = 108;
			req.AccountID = GD.AccountID.I64;
			req.AccountLogin = GD.AccountLogin;
			req.Shoptype = 0;
			this.Send_WebMessage(req.type, req, true);
			this.m_ShopPage = 1;
		}
		else
		{
			WebServer.Web_ResShopList web_ResShopList = new WebServer.Web_ResShopList();
			web_ResShopList.AccountID = GD.AccountID.I64;
			web_ResShopList.Shoptype = 0;
			web_ResShopList.limitTime = t;
			web_ResShopList.ShopItem = new List<WebServer.stItem>();
			web_ResShopList.Refresh = GD.AccountData.CardShopRefresh;
			web_ResShopList.TotalDiamond = GD.AccountData.nDiamond;
			for (int i = 0; i < GD.AccountData.CardShopList.Count; i++)
			{
				web_ResShopList.ShopItem.Add(GD.AccountData.CardShopList[i]);
			}
			this.m_Shop.BuildShop(web_ResShopList);
			this.ShowPage(4);
			this.m_Shop.OnCard();
		}
		this.OnLimited();
	}

	public void OnPopupBattleClose()
	{
		this.m_popupBattle.SetActive(false);
	}

	public void Web_ReqSetServer(int _server)
	{
		WebServer.Web_ReqSetServer req = new WebServer.Web_ReqSetServer();
		req.type = 163;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.Server = _server;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Both box helpers build Web_ReqOpenBox. This one sends type 112, and OpenBoxWarReward sends
	/// type 117 with only BoxType set.
	/// </summary>
	private void OpenBox(int boxtype)
	{
		WebServer.Web_ReqOpenBox req = new WebServer.Web_ReqOpenBox();
		req.type = 112;
		req.AccountID = GD.AccountID.I64;
		req.BoxType = boxtype;
		req.AccountLogin = GD.AccountLogin;
		this.Send_WebMessage(req.type, req, true);
	}

	private void OpenBoxWarReward(int boxtype)
	{
		WebServer.Web_ReqOpenBox req = new WebServer.Web_ReqOpenBox();
		req.type = 117;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.BoxType = boxtype;
		this.Send_WebMessage(req.type, req, true);
	}

	public void BuyCardItem(int shoptype, int itemidx, int count)
	{
		WebServer.Web_ReqBuyItem req = new WebServer.Web_ReqBuyItem();
		req.type = 110;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.Shoptype = shoptype;
		req.BuyItem = itemidx;
		req.BuyCount = count;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Buys one box through the same request as BuyCardItem, with shop type 1 and count 1.
	/// </summary>
	public void BuyBoxItem(int box)
	{
		WebServer.Web_ReqBuyItem req = new WebServer.Web_ReqBuyItem();
		req.type = 110;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.Shoptype = 1;
		req.BuyItem = box;
		req.BuyCount = 1;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Sends the card's index together with its nLevel in the LevelUp field.
	/// </summary>
	public void Web_CardLevelUp(WebServer.stItem card)
	{
		WebServer.Web_CardLevelUp req = new WebServer.Web_CardLevelUp();
		req.type = 114;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.CardIndex = card.nIndex;
		req.LevelUp = card.nLevel;
		this.Send_WebMessage(req.type, req, true);
	}

	public void Web_ReqMonsterKillReward(int monserID)
	{
		WebServer.Web_ReqMonsterKillReward req = new WebServer.Web_ReqMonsterKillReward();
		req.type = 152;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.monsterID = monserID;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Unlike the bool overload, this one leaves m_Achievement unchanged, so the response opens the
	/// profile in whichever mode was last requested.
	/// </summary>
	public void Web_ReqAchievementList(WebServer.stItem card)
	{
		WebServer.Web_ReqAchievementList req = new WebServer.Web_ReqAchievementList();
		req.type = 120;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// page arrives as an item offset and is divided by cnt to give a page number: offset 40 with
	/// cnt 20 sends page 2, and offset 30 with cnt 20 also sends page 1 due to integer division.
	/// cnt 0 throws DivideByZeroException.
	/// </summary>
	public void Web_ReqRankList(int level, int page, int cnt)
	{
		page /= cnt;
		WebServer.Web_ReqRankList req = new WebServer.Web_ReqRankList();
		req.type = 124;
		req.Page = page;
		req.Count = cnt;
		req.AccountID = GD.AccountID.I64;
		req.Level = level;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Sends the equipped list, both decks and the active deck number without the loading overlay.
	/// </summary>
	public void Web_UpdateUpdateCardList()
	{
		WebServer.Web_UpdateCardList req = new WebServer.Web_UpdateCardList();
		req.type = 115;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.InventoryEquip = new List<int>();
		req.InventoryEquip = GD.AccountData.InventoryEquip;
		req.InventoryCard_1 = GD.AccountData.InventoryCard_1;
		req.InventoryCard_2 = GD.AccountData.InventoryCard_2;
		req.nUseCardInventory = GD.AccountData.nUseCardInventory;
		this.Send_WebMessage(req.type, req, false);
	}

	public void Web_ReqAchievementReward(int idx, int step)
	{
		WebServer.Web_ReqAchievementReward req = new WebServer.Web_ReqAchievementReward();
		req.type = 122;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.AchievementID = idx;
		req.Step = step;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Remembers whether the profile should open in achievement mode when the list arrives.
	/// </summary>
	public void Web_ReqAchievementList(bool achievement)
	{
		this.m_Achievement = achievement;
		WebServer.Web_ReqAchievementList req = new WebServer.Web_ReqAchievementList();
		req.type = 120;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Does nothing for an empty slot (box value 0). Otherwise it remembers the box kind for the
	/// reward scene, and opennew is sent as OpenNow.
	/// </summary>
	public void Web_ReqOpenBoxWarReward(int slot, int opennew = 0)
	{
		if (GD.AccountData.RewardBox[slot] == 0)
		{
			return;
		}
		this.m_RewordBox = GD.AccountData.RewardBox[slot];
		WebServer.Web_ReqOpenBoxWarReward req = new WebServer.Web_ReqOpenBoxWarReward();
		req.type = 117;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.BoxSlot = slot;
		req.OpenNow = opennew;
		this.Send_WebMessage(req.type, req, true);
	}

	public void Web_OpenCardSlot(int slot)
	{
		WebServer.Web_OpenCardSlot req = new WebServer.Web_OpenCardSlot();
		req.type = 116;
		req.AccountID = GD.AccountID.I64;
		req.AccountLogin = GD.AccountLogin;
		req.CardSlot = slot;
		this.Send_WebMessage(req.type, req, true);
	}

	/// <summary>
	/// Posts to the login server with no server-time check. Each call adds one subscription of
	/// WebResultEvent, and the handler removes one when a response arrives. The overlay is switched
	/// after the post call.
	/// </summary>
	private void Send_Login_WebMessage(int type, object req, bool loding = true)
	{
		string data = JsonConvert.SerializeObject(req);        
        string str = "Type=" + type + "&Data=" + data;
		WebEventManager.WebResultEvent += this.WebResultEvent;
		WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_LOGIN, str, true, 30f);
		this.uiLoading.SetActive(loding);
	}

	/// <summary>
	/// Once server time passes GD.SERVER_CHECK_TIME, the application quits instead of sending. The
	/// body has the form Type=&lt;type&gt;&amp;Data=&lt;json&gt;, e.g. Type=144&amp;Data={...}, and
	/// is posted to the game server with a value of 30.
	/// </summary>
	private void Send_WebMessage(int type, object req, bool loding = true)
	{
		DateTime value = FN.WebServerTime();
		if (GD.SERVER_CHECK_TIME.Ticks < value.Ticks)
		{
			this.GameClose();
			return;
		}
		string data = JsonConvert.SerializeObject(req);
        
		string str = "Type=" + type + "&Data=" + data;
		WebEventManager.WebResultEvent += this.WebResultEvent;
		WebEventManager.Instance.GetHttpPagePost(GD.WEB_SERVER_GAME, str, true, 30f);
		this.uiLoading.SetActive(loding);
	}

	/// <summary>
	/// Returns false and sends nothing while the loading overlay shows, so the poll never hides the
	/// overlay of a pending request. Returns true once the request is sent.
	/// </summary>
	public bool Web_ReqServerState()
	{
		if (this.uiLoading.active)
		{
			return false;
		}
		WebServer.Web_REQ req = new WebServer.Web_REQ();
		req.type = 142;
		this.Send_Login_WebMessage(req.type, req, false);
		return true;
	}

	/// <summary>
	/// Closes both matching scenes, whichever one was opened, and shows the root lobby.
	/// </summary>
	public void OnBattleCancel()
	{
		this.m_MachingScene.gameObject.SetActive(false);
		this.m_MachingSceneTest.gameObject.SetActive(false);
		this.m_RootScene.SetActive(true);
	}

	public void OnStartBattle()
	{
		Debug.Log("OnStartBattle");
		this.m_MachingScene.gameObject.SetActive(true);
		this.m_RootScene.SetActive(false);
		this.m_MachingScene.OnSelectRoom();
	}

	public void OnStartBattleTest()
	{
		Debug.Log("OnStartBattle");
		this.m_MachingSceneTest.gameObject.SetActive(true);
		this.m_RootScene.SetActive(false);
		this.m_MachingSceneTest.OnSelectRoom();
	}

	/// <summary>
	/// Does nothing when sound is off. Otherwise it loads the prefab Sound/&lt;name&gt;, creates it
	/// at the origin with no parent, and makes sure it has a RemoveObjectTime component, reset with
	/// _playtime. Missing prefabs are skipped.
	/// </summary>
	public void PlaySfxSound(string sound, float _playtime = 1f)
	{
		if (!GD.OPTION_SOUND)
		{
			return;
		}
		sound = string.Format("Sound/{0}", sound);
		GameObject gameObject = ResourcesManager.Load(sound);
		if (gameObject != null)
		{
			GameObject gameObject2 = FN.CreateGameObject(null, gameObject, Vector3.zero, Vector3.zero, false);
			RemoveObjectTime removeObjectTime = gameObject2.GetComponent<RemoveObjectTime>();
			if (removeObjectTime == null)
			{
				removeObjectTime = gameObject2.AddComponent<RemoveObjectTime>();
			}
			removeObjectTime.Reset(_playtime);
		}
	}

	/// <summary>
	/// The two event popups never show together: toggling one always hides the other.
	/// </summary>
	public void ShowRewardEventPopup()
	{
		if (!this.m_EventRewardObject.active)
		{
			this.m_EventRewardObject.SetActive(true);
		}
		else
		{
			this.m_EventRewardObject.SetActive(false);
		}
		this.m_EventBoxOpenObject.SetActive(false);
	}

	public void ShowBoxopenEventPopup()
	{
		if (!this.m_EventBoxOpenObject.active)
		{
			this.m_EventBoxOpenObject.SetActive(true);
		}
		else
		{
			this.m_EventBoxOpenObject.SetActive(false);
		}
		this.m_EventRewardObject.SetActive(false);
	}

	/// <summary>
	/// Runs at most once per 60 s of game time. When server time passes NoticeMessageUpdateTime, it
	/// polls server state. Only if that request went out is the next poll set 30 minutes later; a
	/// skipped poll is tried again a minute later.
	/// </summary>
	private void Timer1Minute()
	{
		if (this.m_Timer1Minute > Time.time)
		{
			return;
		}
		this.m_Timer1Minute = Time.time + 60f;
		DateTime t = FN.WebServerTime();
		if (t.Ticks > GD.NoticeMessageUpdateTime.Ticks && this.Web_ReqServerState())
		{
			GD.NoticeMessageUpdateTime = t + new TimeSpan(0, 30, 0);
		}
	}

	/// <summary>
	/// Runs at most once per second. It keeps the two event values, lets GD.EventCheck update them,
	/// and rewrites labels and markers only when either changed. Each event button follows whether
	/// its value is non-zero.
	/// </summary>
	private void Timer1SecEvent()
	{
		if (this.m_Timer1Sec > Time.time)
		{
			return;
		}
		this.m_Timer1Sec = Time.time + 1f;
		int eventBoxOpen = GD.EventBoxOpen;
		int eventCoinReward = GD.EventCoinReward;
		GD.EventCheck();
		if (eventBoxOpen != GD.EventBoxOpen || eventCoinReward != GD.EventCoinReward)
		{
			this.m_EventBoxOpenObjectLabel.text = string.Format("상자 시간 감소 {0}%", GD.EventBoxOpen);
			this.m_EventRewardObjectLabel.text = string.Format("보상 획득 증가 {0}%", GD.EventCoinReward);
			this.SetEventBoxOpen();
		}
		if (!this.m_EventRewardButton.active && GD.EventCoinReward != 0)
		{
			this.m_EventRewardButton.SetActive(true);
		}
		else if (this.m_EventRewardButton.active && GD.EventCoinReward == 0)
		{
			this.m_EventRewardButton.SetActive(false);
		}
		if (!this.m_EventBoxOpenButton.active && GD.EventBoxOpen != 0)
		{
			this.m_EventBoxOpenButton.SetActive(true);
		}
		else if (this.m_EventBoxOpenButton.active && GD.EventBoxOpen == 0)
		{
			this.m_EventBoxOpenButton.SetActive(false);
		}
		// Counts down to m_LimitedTime, which IsLimited or OnLimited set to the next midnight.
		// Only the Hours, Minutes and Seconds components are printed, so whole days are left out.
		TimeSpan timeSpan = this.m_LimitedTime - FN.WebServerTime();
		this.m_LinitTimeLabel.text = string.Format(Localization.Get("r_shop_limited_remaintime"), timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		this.m_LinitTimeLobbyLabel.text = string.Format(Localization.Get("r_shop_limited_time2"), timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
	}

	/// <summary>
	/// Whole days since BestLevelUpTime choose the offer. Under 7 days, even days (0, 2, 4, 6) give
	/// index 100 plus nBestLevel. From 7 days on, only multiples of 7 give 200 plus nBestLevel.
	/// With nBestLevel 3: day 4 gives 103, day 9 gives none, and day 14 gives 203. A chosen offer
	/// also moves m_LimitedTime to the next midnight.
	/// </summary>
	public bool IsLimited()
	{
		if (GD.AccountData.nBestLevel == 0)
		{
			return false;
		}
		DateTime t = FN.WebServerTime();
		TimeSpan timeSpan = t - GD.AccountData.BestLevelUpTime;
		int days = (int)timeSpan.TotalDays;
		int goodsIndex = 0;
		if (days >= 7)
		{
			if (days % 7 == 0)
			{
				goodsIndex = 200 + GD.AccountData.nBestLevel;
				this.m_LimitedTime = new DateTime(t.Year, t.Month, t.Day).AddDays(1.0);
			}
		}
		else if (days % 2 == 0)
		{
			this.m_LimitedTime = new DateTime(t.Year, t.Month, t.Day).AddDays(1.0);
			goodsIndex = 100 + GD.AccountData.nBestLevel;
		}
		if (goodsIndex == 0)
		{
			return false;
		}
		STRUCT_LIMITEDGOODS limitedGoods = DataManager.Inst().GetLimitedGoods(goodsIndex);
		// A table entry with no box, jewels or coins counts as no offer.
		if (limitedGoods.box == 0 && limitedGoods.Jewel == 0 && limitedGoods.Coin == 0)
		{
			return false;
		}
		// An offer bought before is never offered again in the 100 range. In the 200 range it
		// returns once at least 14 whole days have passed since the stored date.
		if (GD.AccountData.LimitGoods != null && GD.AccountData.LimitGoods.ContainsKey(limitedGoods.item_id))
		{
			if (goodsIndex < 200)
			{
				return false;
			}
			DateTime t2 = GD.AccountData.LimitGoods[limitedGoods.item_id];
			TimeSpan t3 = FN.WebServerTime() - t2;
			int boughtDays = (int)t3.TotalDays;
			if (boughtDays < 14)
			{
				return false;
			}
		}
		// The offer is valid only if the store inventory lists a product whose SKU matches the
		// offer's item_id.
		foreach (GoogleProductTemplate current in AndroidInAppPurchaseManager.Client.Inventory.Products)
		{
			if (current.SKU.Equals(limitedGoods.item_id))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Repeats IsLimited's checks. It then fills the limited-offer popup with localized keys,
	/// amounts and the store's local price, and opens it. The SKU is kept in m_LinitGoods for
	/// PopupByLinitGoods.
	/// </summary>
	public void OnLimited()
	{
		if (GD.AccountData.nBestLevel == 0)
		{
			return;
		}
		DateTime t = FN.WebServerTime();
		TimeSpan timeSpan = t - GD.AccountData.BestLevelUpTime;
		int days = (int)timeSpan.TotalDays;
		int goodsIndex = 0;
		if (days >= 7)
		{
			if (days % 7 == 0)
			{
				goodsIndex = 200 + GD.AccountData.nBestLevel;
				this.m_LimitedTime = new DateTime(t.Year, t.Month, t.Day).AddDays(1.0);
			}
		}
		else if (days % 2 == 0)
		{
			goodsIndex = 100 + GD.AccountData.nBestLevel;
			this.m_LimitedTime = new DateTime(t.Year, t.Month, t.Day).AddDays(1.0);
		}
		if (goodsIndex == 0)
		{
			return;
		}
		STRUCT_LIMITEDGOODS limitedGoods = DataManager.Inst().GetLimitedGoods(goodsIndex);
		if (limitedGoods.box == 0 && limitedGoods.Jewel == 0 && limitedGoods.Coin == 0)
		{
			return;
		}
		if (GD.AccountData.LimitGoods != null && GD.AccountData.LimitGoods.ContainsKey(limitedGoods.item_id))
		{
			if (goodsIndex < 200)
			{
				return;
			}
			DateTime t2 = GD.AccountData.LimitGoods[limitedGoods.item_id];
			TimeSpan t3 = FN.WebServerTime() - t2;
			int boughtDays = (int)t3.TotalDays;
			if (boughtDays < 14)
			{
				return;
			}
		}
		this.m_LinitTitle.key = limitedGoods.title;
		this.m_LinitMsg.key = limitedGoods.msg;
		this.m_LinitCoinLabel.text = limitedGoods.Coin.ToString("n0");
		this.m_LinitJewelLabel.text = limitedGoods.Jewel.ToString("n0");
		this.m_LinitGoods = string.Empty;
		foreach (GoogleProductTemplate current in AndroidInAppPurchaseManager.Client.Inventory.Products)
		{
			if (current.SKU.Equals(limitedGoods.item_id))
			{
				this.m_LinitPriceLabel.text = current.LocalizedPrice;
				this.m_LinitGoods = limitedGoods.item_id;
				break;
			}
		}
		// With no matching store product, nothing is shown, but the title, message and amount
		// labels set above keep their new values.
		if (this.m_LinitGoods.Equals(string.Empty))
		{
			return;
		}
		// A new box model is created under m_limitBoxRoot on each call that gets this far, and
		// plays its box_icon animation.
		GameObject gameObject = ResourcesManager.Load(FN.BOX_Obj_NAME[limitedGoods.box]);
		GameObject gameObject2 = FN.CreateGameObject(this.m_limitBoxRoot, gameObject, Vector3.zero, Vector3.zero, false);
		if (gameObject2 != null)
		{
			Animator component = gameObject2.GetComponent<Animator>();
			component.Play("box_icon");
		}
		// A box_level of 0 falls back to the player's current level for the displayed rank.
		int boxLevel = limitedGoods.box_level;
		if (boxLevel == 0)
		{
			boxLevel = GD.AccountData.nLevel;
		}
		STRUCT_USERGRADE userGradeData = DataManager.Inst().GetUserGradeData(boxLevel);
		this.m_LinitRank.key = userGradeData.ID;
		this.m_LinitRank.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		this.m_LinitBoxName.key = FN.BOX_SPRITE_NAME[limitedGoods.box];
		this.m_LinitBoxName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		this.m_PopupLimit.SetActive(true);
	}

	/// <summary>
	/// Starts the store purchase for the SKU that OnLimited stored, then closes the popup.
	/// </summary>
	public void PopupByLinitGoods()
	{
		BilingManager.purchase(this.m_LinitGoods);
		this.m_PopupLimit.SetActive(false);
	}

	public void PopupByLinitGoodsClose()
	{
		this.m_PopupLimit.SetActive(false);
	}

	/// <summary>
	/// Both timers keep their own next-run time, so calling them every frame costs only a
	/// comparison until they are due.
	/// </summary>
	private void Update()
	{
		this.Timer1Minute();
		this.Timer1SecEvent();
	}

	/// <summary>
	/// Set by Awake and returned by Inst().
	/// </summary>
	private static LobbyManager m_Instance = null;

    public PopupFreeCoinReward m_PopupFreeReward;

    public GameObject m_PopupLimit;

    public GameObject m_PopupPrimiumBox;

    public Transform m_PopupPrimiumBoxBoxRoot;

    /// <summary>
    /// The box model currently shown in the premium box popup; it is destroyed before a new one is
    /// created.
    /// </summary>
    private GameObject m_PopupPrimiumBoxBoxObject;

    public UILocalize m_LinitTitle;

    public UILocalize m_LinitMsg;

    public UILocalize m_LinitBoxName;

    public UILocalize m_LinitRank;

    public Transform m_limitBoxRoot;

    public UILabel m_LinitCoinLabel;

    public UILabel m_LinitJewelLabel;

    public UILabel m_LinitPriceLabel;

    public UILabel m_LinitTimeLabel;

    public UILabel m_LinitTimeLobbyLabel;

    /// <summary>
    /// SKU of the limited offer being shown, or empty when no store product matched.
    /// </summary>
    private string m_LinitGoods = string.Empty;

    /// <summary>
    /// Next midnight set by IsLimited or OnLimited; it starts at tick 0 until one of them picks an
    /// offer.
    /// </summary>
    private DateTime m_LimitedTime = new DateTime(0L);

    public GameObject m_ChangeNick;

    public UIInput m_InputNickName;

    public GameObject m_NickNameErrObject;

    public GameObject m_LimitTextObject;

    public GameObject m_PopupReview;

    public GameObject[] m_EventTrophy;

    public GameObject[] m_EventCoin;

    public GameObject[] m_BoxOpenEventObject;

    public UILabel[] m_BoxOpenEventObjectLabel;

    public GameObject m_PopupCloseUser;

    public PopUpLaunchingEvent m_LaunchingEvent;

    public GameObject m_AttendanceBtn;

    public GameObject m_PopupGradeUP;

    public UILabel m_PopupGradeUPLabel;

    public GameObject m_PopupMail;

    public UILocalize m_PopupMailTitle;

    public UILocalize m_PopupMailMsg;

    public GameObject m_PopupMailGold;

    public UILabel m_PopupMailGoldLabel;

    public GameObject m_PopupMailDiamond;

    public UILabel m_PopupMailDiamondLabel;

    public Transform m_PopupMailBoxRoot;

    public GameObject m_PopupMailBoxObject;

    public GameObject m_PopupMailCardItem;

    public UICardBoxItem m_PopupMailCardItemCard;

    public UIEquipBoxItem m_PopupMailCardItemEquip;

    /// <summary>
    /// Mail item shown by PopupWebItem and claimed by GetWebItem.
    /// </summary>
    private WebServer.CMailItem m_SelectMailItem;

    public PopupAttendance m_PopupAttendance;

    public GameObject m_GameExit;

    public GameObject m_TestModeUI;

    public UIFont m_LabelFont;

    public Font m_Font1;

    public GameObject uiCoin;

    public GameObject uiCrystal;

    public LobbyModelView modelView;

    /// <summary>
    /// Loading overlay whose active state Web_ReqServerState uses as a sign that a request is
    /// pending.
    /// </summary>
    public GameObject uiLoading;

    public PopupOption popupOption;

    public SceneMatching m_MachingScene;

    public SceneMatching m_MachingSceneTest;

    public GameObject m_RootScene;

    public RewardScene m_RewardScene;

    public GameObject[] m_RobyActiveBtn;

    public GameObject[] m_RobyUnActiveBtn;

    /// <summary>
    /// Lobby pages indexed 0 to 4, matching m_RobyActiveBtn and m_RobyUnActiveBtn by position.
    /// </summary>
    public GameObject[] m_RobyPage;

    public Transform[] m_RobyBtn;

    /// <summary>
    /// Five by five position table filled in Awake.
    /// </summary>
    private Vector3[,] m_RobyBtnPos;

    public SceneShop m_Shop;

    /// <summary>
    /// Shop tab for the next shop list response: 0 premium, 1 card, 3 crystal, 4 coin.
    /// </summary>
    private int m_ShopPage;

    public SceneEquipment m_Equipment;

    public SceneCard m_Card;

    public GameObject m_popupBattle;

    public GameObject m_popupAdmin;

    public GameObject m_SceneLoad;

    public GameObject m_ReJoin;

    public UpgradeScene m_UpgradeScene;

    public GameObject m_ObjectBgSound;

    public GameObject m_ProfileAlarm;

    public GameObject m_BoxOpenTutorial;

    public GameObject m_EquipmentAlarm;

    public GameObject m_EquipmentTutorial;

    public GameObject m_CardAlarm;

    public GameObject m_CardAlarmTutorial;

    public GameObject m_NickNameTutorial;

    public GameObject m_MonsterKillTutorial;

    public GameObject m_AchievementTutorial;

    public GameObject m_FreeOpenTutorial;

    public GameObject m_CrownOpennTutorial;

    public GameObject m_EventBoxOpenButton;

    public GameObject m_EventBoxOpenObject;

    public UILabel m_EventBoxOpenObjectLabel;

    public GameObject m_EventRewardButton;

    public GameObject m_EventRewardObject;

    public UILabel m_EventRewardObjectLabel;

    public GameObject m_TrophyTutorial;

    public int m_MyMp;

    public GameObject m_NoticeUI;

    /// <summary>
    /// Profile mode requested through Web_ReqAchievementList(bool).
    /// </summary>
    private bool m_Achievement;

    /// <summary>
    /// Box kind of the reward slot being opened, used by the reward scene.
    /// </summary>
    private int m_RewordBox;

    /// <summary>
    /// Game time of the next one-minute check.
    /// </summary>
    private float m_Timer1Minute;

    /// <summary>
    /// Game time of the next one-second check.
    /// </summary>
    private float m_Timer1Sec;
}

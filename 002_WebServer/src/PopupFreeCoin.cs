using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Free gold for a rewarded video. It shows the amount of the player's grade (ADCoin); the watch
/// button does nothing while no ad is ready or the ad cooldown (ADTime) runs, and otherwise shows
/// an ad; once it was watched to its end, it asks the server for the reward, which
/// PopupFreeCoinReward then shows.
/// </summary>
public class PopupFreeCoin : MonoBehaviour
{
	public UILabel m_CoinLabel;

	public void AdMode()
	{
		STRUCT_USERGRADE grade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);
		m_CoinLabel.text = grade.ADCoin.ToString("n0");
	}

	public void OnShowAd()
	{
		if (!Advertisement.isInitialized || !Advertisement.IsReady())
			return;

		if (GD.AccountData.ADTime.Ticks > FN.WebServerTime().Ticks)
			return;

		OnClosePopup();

		ShowOptions options = new ShowOptions();
		options.resultCallback = OnAdFinished;
		Advertisement.Show(options);
	}

	// 광고 시청 완료: 끝까지 본 광고만 등급의 광고 보상을 요청한다.
	void OnAdFinished(ShowResult result)
	{
		if (result != ShowResult.Finished)
			return;

		STRUCT_USERGRADE grade = DataManager.Inst().GetUserGradeData(GD.AccountData.nLevel);
		LobbyManager.Inst().Web_ReqAdReward(GD.AccountData.nLevel, grade.ADCoin);
	}

	public void OnClosePopup()
	{
		gameObject.SetActive(false);
	}
}

using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video ads (Unity Ads) that speed up a war reward box: the box opens once the ad was
/// watched to its end. When no ad is ready nothing happens; the caller has already closed its popup.
/// </summary>
public class ADSManager : MonoBehaviour
{
	/// <summary>
	/// One value per war box slot, in slot order: WAR_BOX_1 + slot.
	/// </summary>
	public enum eADSType
	{
		WAR_BOX_1 = 0,
		WAR_BOX_2,
		WAR_BOX_3,
		WAR_BOX_4,
	}

	static ADSManager m_Instance = null;

	public static ADSManager Instance()
	{
		if (m_Instance == null)
		{
			m_Instance = (ADSManager)FindObjectOfType(typeof(ADSManager));
			if (m_Instance == null)
			{
				GameObject obj = new GameObject("ADSManager");
				m_Instance = obj.AddComponent(typeof(ADSManager)) as ADSManager;
			}
			DontDestroyOnLoad(m_Instance);
		}

		return m_Instance;
	}

	public void OnShowADS(eADSType type)
	{
		if (!Advertisement.isInitialized || !Advertisement.IsReady())
		{
			Debug.Log("ADS not ready");
			return;
		}

		ShowOptions options = new ShowOptions();
		options.resultCallback = result => OnADSFinished(type, result);
		Advertisement.Show(options);
	}

	// 광고 시청 완료: 끝까지 본 광고만 그 슬롯의 상자를 광고로 연다 (OpenNow 2).
	void OnADSFinished(eADSType type, ShowResult result)
	{
		if (result != ShowResult.Finished)
			return;

		int slot = type - eADSType.WAR_BOX_1;
		LobbyManager.Inst().Web_ReqOpenBoxWarReward(slot, 2);
	}
}

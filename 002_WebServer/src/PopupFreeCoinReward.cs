using UnityEngine;

/// <summary>
/// Shows what the ad reward just granted; a part that is 0 is hidden.
/// </summary>
public class PopupFreeCoinReward : MonoBehaviour
{
	public GameObject m_Coin;
	public UILabel m_CoinLabel;
	public GameObject m_Diamond;
	public UILabel m_DiamondLabel;

	public void SetReward(int coin, int diamond)
	{
		gameObject.SetActive(true);

		m_Coin.SetActive(coin > 0);
		m_CoinLabel.text = coin.ToString("n0");
		m_Diamond.SetActive(diamond > 0);
		m_DiamondLabel.text = diamond.ToString("n0");
	}

	public void OnClosePopup()
	{
		gameObject.SetActive(false);
	}
}

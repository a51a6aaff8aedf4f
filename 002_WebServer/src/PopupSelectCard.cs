/*
 * Fills a card detail popup from a selected UICardItem and runs its upgrade, equip and remove
 * buttons. SetItem is the entry point. It caches the selection and its STRUCT_MONSTER data, sets
 * up the buttons, localized texts and rarity tint, then calls SetStat, which reads that cached
 * data. OnUpgradeItem checks ownership, card count and coins, deducts the coins locally, sends the
 * level-up request and counts achievement progress. Equip and remove pass the selection to _parent
 * by message and close the popup, while Update only clears the red cost warning once coins
 * suffice.
 */
using UnityEngine;
using System;

public class PopupSelectCard : MonoBehaviour
{
	public UICardItem uiCard;
	public UILocalize itemName;
	public UILocalize itemDesc;
	public UILocalize rarity;
	public UISprite raritySpriute;
	public UILocalize type;
	public UILabel costValue1;
	public UILabel costValue2;
	public UILabel[] statValue;
	public UILabel upgradeCost;
	public UIButton btnUpgrade;
	public UIButton btnEquip;

	private STRUCT_MONSTER _selectItemInfo;
	private UICardItem _uiSelectItem;

	public GameObject _parent;

	public GameObject m_changeBtn;
	public GameObject m_RemoveBtn;

    /// <summary>
    /// Coin price of the next level, stored by SetItem so Update can compare it with the account
    /// balance every frame.
    /// </summary>
    private int m_UpgradeCoin = 0;
    /// <summary>
    /// Turns the cost label from red back to white once the balance reaches m_UpgradeCoin; a later
    /// drop in coins does not make it red again until SetItem runs.
    /// </summary>
    private void Update()
    {
        if (upgradeCost.color == Color.red && m_UpgradeCoin <= GD.AccountData.nCoin)
            upgradeCost.color = Color.white;
    }
	/// <summary>
	/// Must run before SetStat or OnUpgradeItem, since both read the _uiSelectItem and
	/// _selectItemInfo set here.
	/// </summary>
	public void SetItem(UICardItem selectItem)
	{
		_uiSelectItem = selectItem;
		
		_selectItemInfo = _uiSelectItem.GetItemInfo();

		// Equip is hidden for an empty card item, and upgrade is shown only for a non-empty item
		// flagged for upgrade.
		btnEquip.gameObject.SetActive(!_uiSelectItem.None);
		if (!_uiSelectItem.None && _uiSelectItem.Upgrade)
		{
			btnUpgrade.gameObject.SetActive(true);

			// The level-up cost is looked up by rarity and current level.
			STRUCT_CARDLEVELUP card = DataManager.Inst().GetCardLevelUpData(_selectItemInfo.Rarity, _selectItemInfo.Level);
			upgradeCost.text = card.Coin.ToString("n0");
            m_UpgradeCoin = card.Coin;

            if(m_UpgradeCoin > GD.AccountData.nCoin)
                upgradeCost.color = Color.red;
            else
                upgradeCost.color = Color.white;

			// The button stays visible but is disabled when the table asks for no cards (Card of
			// zero or less).
			btnUpgrade.isEnabled = card.Card > 0;
		}
		else
		{
			btnUpgrade.gameObject.SetActive(false);
		}

		// Change, Remove setting
		if( GD.FindInvenItem(selectItem.Index).nIndex == 0 )
		{
			m_changeBtn.SetActive( false );
			m_RemoveBtn.SetActive( false );
		}
		else
		{
			// notInDeck stays true unless the card is already in the current slot's deck (slot 0 uses
			// InventoryCard_1, any other slot uses InventoryCard_2). An equipped card offers
			// remove, any other card offers change.
			bool notInDeck = true;
			if(GD.CurrentCardSlot == 0)
			{
				for(int i = 0; i < GD.AccountData.InventoryCard_1.Count; i++)
				{
					if(GD.AccountData.InventoryCard_1[i] == selectItem.Index)
					{
						notInDeck = false;
						break;
					}
				}
			}
			else
			{
				for(int i = 0; i < GD.AccountData.InventoryCard_2.Count; i++)
				{
					if(GD.AccountData.InventoryCard_2[i] == selectItem.Index)
					{
						notInDeck = false;
						break;
					}
				}
			}
			
			m_changeBtn.SetActive( notInDeck );
			m_RemoveBtn.SetActive( !notInDeck );
		}

		
		// The preview card routes its clicks to OnGainItem on this popup, which has an empty body.
		uiCard.SetItemInfo(_uiSelectItem.Index);
		uiCard.SetClickRecipient(gameObject, "OnGainItem");

		// The description key is built from the monster ID, so ID 12 gives Desc12.
		itemDesc.key = string.Format("Desc{0}", _selectItemInfo.ID);
		itemDesc.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);

		Color color = new Color(1,1,1);
		if(_selectItemInfo.Rarity == (int)RARITY_TYPE.SR)			ColorUtility.TryParseHtmlString("#3FB9FFFF", out color);
		else if(_selectItemInfo.Rarity == (int)RARITY_TYPE.SSR)		ColorUtility.TryParseHtmlString("#00FF02FF", out color);
		else if(_selectItemInfo.Rarity == (int)RARITY_TYPE.UR)		ColorUtility.TryParseHtmlString("#BC00FFFF", out color);
		else if(_selectItemInfo.Rarity == (int)RARITY_TYPE.LR)		ColorUtility.TryParseHtmlString("#EA0000FF", out color);
		else if(_selectItemInfo.Rarity == (int)RARITY_TYPE.Legend)	ColorUtility.TryParseHtmlString("#FFAE00FF", out color);

		raritySpriute.color = color;
		// The rarity label key is the enum member name, so each RARITY_TYPE name needs a
		// localization entry.
		rarity.key = ((RARITY_TYPE)_selectItemInfo.Rarity).ToString();
		rarity.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);

		costValue1.text = _selectItemInfo.CostMP.ToString();
		costValue2.text = _selectItemInfo.CostMat.ToString();

		SetStat();
	}

	/// <summary>
	/// Writes eight stat rows, adding the next level's gain in red. upgradestats stays all zero
	/// when the card cannot upgrade, so every row then shows only its current value; a row also
	/// drops the gain when the next level does not raise that stat.
	/// </summary>
	public void SetStat()
	{
		float[] upgradestats = new float[8];
		if (_uiSelectItem.Upgrade)
		{
			// Next-level data is looked up by card index and Level + 1, and each slot holds next
			// minus current.
			STRUCT_MONSTER nextInfo = DataManager.Inst().GetMonsterData(_uiSelectItem.Index, _selectItemInfo.Level + 1);

			upgradestats[0] = nextInfo.HP - _selectItemInfo.HP;
			upgradestats[1] = nextInfo.Defense - _selectItemInfo.Defense;
			upgradestats[2] = nextInfo.Attack - _selectItemInfo.Attack;
			upgradestats[3] = nextInfo.Atk_Range - _selectItemInfo.Atk_Range;
			upgradestats[4] = nextInfo.Dmg_Range - _selectItemInfo.Dmg_Range;
			upgradestats[5] = nextInfo.Atk_Cycle - _selectItemInfo.Atk_Cycle;
			upgradestats[6] = nextInfo.Move_Speed - _selectItemInfo.Move_Speed;
			upgradestats[7] = nextInfo.LifeTime - _selectItemInfo.LifeTime;
		}


		if (upgradestats[0] > 0)
			statValue[0].text = string.Format("{0:F0} [FF0000]+{1:F0}", _selectItemInfo.HP, upgradestats[0]);
		else
			statValue[0].text = string.Format("{0:F0}", _selectItemInfo.HP);

		if (upgradestats[1] > 0)
			statValue[1].text = string.Format("{0:F0} [FF0000]+{1:F0}", _selectItemInfo.Defense, upgradestats[1]);
		else
			statValue[1].text = string.Format("{0:F0}", _selectItemInfo.Defense);

		if (upgradestats[2] > 0)
			statValue[2].text = string.Format("{0:F0} [FF0000]+{1:F0}", _selectItemInfo.Attack, upgradestats[2]);
		else
			statValue[2].text = string.Format("{0:F0}", _selectItemInfo.Attack);

		if (upgradestats[3] > 0)
			statValue[3].text = string.Format("{0:F1} [FF0000]+{1:F1}", _selectItemInfo.Atk_Range, upgradestats[3]);
		else
			statValue[3].text = string.Format("{0:F1}", _selectItemInfo.Atk_Range);

		if (upgradestats[4] > 0)
			statValue[4].text = string.Format("{0:F1} [FF0000]+{1:F1}", _selectItemInfo.Dmg_Range, upgradestats[4]);
		else
			statValue[4].text = string.Format("{0:F1}", _selectItemInfo.Dmg_Range);

		// The sixth row shows attack divided by the cycle term instead of the raw cycle: Attack /
		// (Atk_Cycle / 1000 + 1). For Attack 100 and Atk_Cycle 1000 this gives 100 / 2 = 50. The
		// gain uses the same formula with next-level attack and cycle, minus the current value,
		// and appears only when the cycle value rises.
		float currentDamageSecond = _selectItemInfo.Attack / ((_selectItemInfo.Atk_Cycle) / 1000.0f + 1.0f);
		float upgradeDamageSecond = (_selectItemInfo.Attack + upgradestats[2]) / ((_selectItemInfo.Atk_Cycle + upgradestats[5]) / 1000.0f + 1.0f) - currentDamageSecond;

		if (upgradestats[5] > 0)
			statValue[5].text = string.Format("{0:F1} [FF0000]+{1:F1}", currentDamageSecond, upgradeDamageSecond);
		else
			statValue[5].text = string.Format("{0:F1}", currentDamageSecond);

		if (upgradestats[6] > 0)
			statValue[6].text = string.Format("{0:F1} [FF0000]+{1:F1}", _selectItemInfo.Move_Speed, upgradestats[6]);
		else
			statValue[6].text = string.Format("{0:F1}", _selectItemInfo.Move_Speed);

		if (upgradestats[7] > 0)
			statValue[7].text = string.Format("{0:F0} [FF0000]+{1:F0}", _selectItemInfo.LifeTime, upgradestats[7]);
		else
			statValue[7].text = string.Format("{0:F0}", _selectItemInfo.LifeTime);
	}

	public void OnRefresh()
	{
		if (uiCard != null)
		{
			uiCard.UpdateInven();
		}
	}

	/// <summary>
	/// Upgrades only an owned card whose count covers the table's card requirement. A failed check
	/// returns with nothing changed, and a coin shortfall opens the lobby's free-coin offer
	/// instead.
	/// </summary>
	public void OnUpgradeItem()
	{
		int card_index = _uiSelectItem.Index;

		WebServer.stItem UserCard = GD.FindInvenItem(card_index);
		if (UserCard.nIndex ==0)
		{
			return;
		}

		STRUCT_CARDLEVELUP card = DataManager.Inst().GetCardLevelUpData(_selectItemInfo.Rarity, _selectItemInfo.Level);

		if (card.Card <= 0 || UserCard.nCount < card.Card)
		{
			return;
		}

		if (GD.AccountData.nCoin < card.Coin)
		{
            SceneLobby.Inst().OnFreeCoin();
            return;
		}

        string _CT_name = string.Format( "{0}_upgrade" , _selectItemInfo.ID );
        UAdbrix.Retention( _CT_name );

		// Coins are deducted locally before the server request is sent.
		GD.AccountData.nCoin -= card.Coin;
        
        UAdbrix.UserSession ("upgrade_mon");
		
		LobbyManager.Inst().Web_CardLevelUp(UserCard);

        // Achievement slot 9 counts upgrades. Each threshold this increment passes sends one
        // retention event, so going from 4 to 5 crosses 5 (i = 1) and sends achievement_09_02.
        int _preachievementprogress = GD.Achievement.AchievementList[ 9 ].Count;
        GD.Achievement.AchievementList[ 9 ].Count ++;

        int[] _achievement = new int[]{ 1 , 5 , 10 , 50 , 100 , 200 , 300 , 400 , 500 };

        for( int i = 0 ; i < 9 ; i ++ )
        {
            if( _preachievementprogress < _achievement[ i ] &&
                GD.Achievement.AchievementList[ 9 ].Count >= _achievement[ i ] )
            {
                string _CT_achieve = string.Format( "achievement_09_{0:00}" , i+1 );
                UAdbrix.Retention( _CT_achieve );
            }
        }
	}

	/// <summary>
	/// Sends the selection to _parent's OnChangeItem, and closes even when _parent is null or has
	/// no receiver.
	/// </summary>
	public void OnEquipItem()
	{
		if (_parent != null)
		{
			_parent.SendMessage("OnChangeItem", _uiSelectItem, SendMessageOptions.DontRequireReceiver);
		}
		OnClosePopup();
	}

	public void OnRemoveItem()
	{
		if (_parent != null)
		{
			_parent.SendMessage("OnClearEquipCard", _uiSelectItem, SendMessageOptions.DontRequireReceiver);
		}
		OnClosePopup();
	}

	public void OnClosePopup()
	{
		gameObject.SetActive(false);
	}

	public void OnGainItem(UICardItem item)
	{

	}
}

/*
 * Shows an equipment item's details in a popup, listing up to five of its non-zero stats as bars
 * and labels with next-level previews. UIStat is one such row: it toggles its four widgets
 * together and formats the value with a chosen number of decimals, adding the gain in green when a
 * different upgrade value is given. PopupSelectItem.SetItem builds eleven parallel stat arrays,
 * fills rows from them, then sets up the upgrade button and rarity tint. Upgrading is handed to
 * the SceneEquipment parent, after which SetItem redraws the popup from the cached selection.
 */
using UnityEngine;
using System;

[Serializable]
public class UIStat
{
	public UISprite iconStat;
	public UILocalize nameStat;
	public UIProgressBar barStat;
	public UILabel labelStat;

	/// <summary>
	/// Bar fill is current as a fraction of max, so 30 of 120 gives 0.25; the label shows current
	/// unformatted.
	/// </summary>
	public void SetValue(float max, float current)
	{
		SetVisible(true);
		if(barStat != null)
		{
			barStat.value = current / max;
		}

		if(labelStat != null)
		{
			labelStat.text = current.ToString();
		}
	}

	/// <summary>
	/// floatvalue picks the decimals (0, 1 or 2), and a gain is shown only when upgrade is non-zero
	/// and differs from current.
	/// </summary>
	public void SetValue( string type , short floatvalue , string typespriteName , float max, float current , float unitbase , float upgrade = 0.0f)
	{
        unitbase = 0.0f;

		SetVisible(true);
		
		if(iconStat != null)
		{
			iconStat.spriteName = typespriteName;
		}
		
		if(nameStat != null)
		{
			nameStat.key = type;
			nameStat.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		}
		
		if(barStat != null)
		{
			barStat.value = (current + unitbase) / max;
		}
		
		if(labelStat != null)
		{
			if( upgrade != 0.0f && upgrade != current )
			{
				// Both values are scaled to hundredths and truncated, with 0.1 added so a float
				// just under a whole hundredth is not cut down. Upgrade 1.25 and current 1.1 give
				// 125 - 110 = 15, shown as +0.15 at two decimals.
				int ca = (int)(upgrade*100+0.1f);
				int cb = (int)(current*100+0.1f);
				ca = ca - cb;
				float cc = ca / 100f;
				
				if( floatvalue == 0 )		labelStat.text = string.Format("{0:F0}[00ff00]+{1:F0}[-]" , current , cc );
				else if( floatvalue == 1 )	labelStat.text = string.Format("{0:F1}[00ff00]+{1:F1}[-]" , current , cc );
				else if( floatvalue == 2 )	labelStat.text = string.Format("{0:F2}[00ff00]+{1:F2}[-]" , current , cc );
				else						labelStat.text = string.Format("{0:F2}[00ff00]+{1:F2}[-]" , current , cc );
			}
			else
			{
				// With no gain, a floatvalue other than 0, 1 or 2 leaves the label text as it was.
				if( floatvalue == 0 )		labelStat.text = string.Format("{0:F0}" , current );
				else if( floatvalue == 1 )	labelStat.text = string.Format("{0:F1}" , current );
				else if( floatvalue == 2 )	labelStat.text = string.Format("{0:F2}" , current );
			}
		}
	}
	
	/// <summary>
	/// Null widgets are skipped, so a row may leave any of its four references unset.
	/// </summary>
	public void SetVisible(bool flag)
	{
		if(iconStat != null)		
			iconStat.gameObject.SetActive(flag);
		if(nameStat != null)		
			nameStat.gameObject.SetActive(flag);
		if(barStat != null)		
			barStat.gameObject.SetActive(flag);
		if(labelStat != null)		
			labelStat.gameObject.SetActive(flag);
	}
}

public class PopupSelectItem : MonoBehaviour
{
	public UIStat[] statSelectItem;
	public UIEquipItem selectItem;
	public UIProgressBar[] nextStatSelectItem;

	public UILocalize selectItemName;
	public UILabel upgradeCostSelect;
	public UIButton btnUpgradeSelect;
    
    /// <summary>
    /// Next-level price kept for Update's per-frame check against the coin balance.
    /// </summary>
    private int m_UpgradeCoin = 0;

	public UILocalize rarity;
	public UISprite raritySprite;
	public UILocalize type;

	private STRUCT_EQUIPITEM _selectItemInfo;
	private UIEquipItem _uiSelectItem;

	public SceneEquipment _parent;

	public void OnRefresh()
	{
		if (_uiSelectItem != null)
		{
			_uiSelectItem.UpdateInven();
		}

		if (selectItem != null)
		{
			selectItem.UpdateInven();
		}
	}

	/// <summary>
	/// Also runs after an upgrade and a gain, so it starts by hiding every row before refilling
	/// them.
	/// </summary>
	public void SetItem(UIEquipItem selectItem)
	{
		_uiSelectItem = selectItem;

		_selectItemInfo = _uiSelectItem.GetItemInfo();
		
		selectItemName.key = _selectItemInfo.ID;
		selectItemName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);

		// nextStatSelectItem is indexed alongside statSelectItem and needs at least as many
		// entries.
		for (int i = 0; i < statSelectItem.Length; ++i)
		{
			statSelectItem[i].SetVisible(false);
			nextStatSelectItem[i].gameObject.SetActive(false);
		}

		// The arrays are parallel: index k names one stat across key, icon, bar maximum, base
		// score, current and next-level values.
		string[] stat = new string[11];
		string[] statSprite = new string[11];
		float[] MaxValue = new float[11];
		float[] Base = new float[11];
		float[] Stats = new float[11];
		float[] UpgradeStats = new float[11];
		
		// Decimal places per stat for UIStat.SetValue: 0 for whole-number stats, 1 or 2 for
		// fractional ones.
		short[] TypeSingle = new short[11];

		TypeSingle[0] = 0;		TypeSingle[1] = 1;		TypeSingle[2] = 1;		TypeSingle[3] = 0;
		TypeSingle[4] = 1;		TypeSingle[5] = 1;		TypeSingle[6] = 0;		TypeSingle[7] = 1;
		TypeSingle[8] = 1;		TypeSingle[9] = 2;		TypeSingle[10] = 1;

		stat[0] = "Damage";			stat[1] = "AttackAgile";	stat[2] = "AttackRange";	stat[3] = "DamageRange";
		stat[4] = "Critical";		stat[5] = "Defense";		stat[6] = "MaxHP";			stat[7] = "ChargeHP";
		stat[8] = "MaxMP";			stat[9] = "ChargeMP";		stat[10] = "MoveSpeed";

		statSprite[0] = "icon_stat_att";		statSprite[1] = "icon_stat_attspeed";		statSprite[2] = "icon_stat_range";		statSprite[3] = "icon_stat_attscale";
		statSprite[4] = "icon_stat_critical";	statSprite[5] = "icon_stat_defense";		statSprite[6] = "icon_stat_hp";			statSprite[7] = "icon_stat_hprecovery";
		statSprite[8] = "icon_stat_mp";			statSprite[9] = "icon_stat_mprecovery";		statSprite[10] = "icon_stat_movespeed";

		MaxValue[0] = FN.MaxValueDamage;			MaxValue[1] = FN.MaxValueAttackAgile;			MaxValue[2] = FN.MaxValueAttackRange;			MaxValue[3] = FN.MaxValueDamageRange;
		MaxValue[4] = FN.MaxValueCritical;			MaxValue[5] = FN.MaxValueDefense;				MaxValue[6] = FN.MaxValueMaxHP;					MaxValue[7] = FN.MaxValueChargeHP;
		MaxValue[8] = FN.MaxValueMaxMP;				MaxValue[9] = FN.MaxValueChargeMP;				MaxValue[10] = FN.MaxValueMoveSpeed;

		Base[0] = DataManager.m_BaseScore.ATTACK;		Base[1] = DataManager.m_BaseScore.AGILE;			Base[2] = 0.0f;										Base[3] = 0.0f;
		Base[4] = DataManager.m_BaseScore.CRITICAL;		Base[5] = DataManager.m_BaseScore.DEFENCE;		Base[6] = DataManager.m_BaseScore.MAXHP;			Base[7] = DataManager.m_BaseScore.CHARGEHP;
		Base[8] = DataManager.m_BaseScore.MAXMP;		Base[9] = DataManager.m_BaseScore.CHARGEMP;		Base[10] = DataManager.m_BaseScore.SPEED;

		Stats[0] = _selectItemInfo.Attack;		Stats[1] = _selectItemInfo.AddAgile;		Stats[2] = _selectItemInfo.AtkRange;		Stats[3] = _selectItemInfo.DmgRange;
		Stats[4] = _selectItemInfo.AddCritical;	Stats[5] = _selectItemInfo.AddDefense;		Stats[6] = _selectItemInfo.AddMaxHP;		Stats[7] = _selectItemInfo.AddChargeHP;
		Stats[8] = _selectItemInfo.AddMaxMP;	Stats[9] = _selectItemInfo.AddChargeMP;		Stats[10] = _selectItemInfo.AddSpeed;

		// Without an upgrade, UpgradeStats stays all zero, so rows show only current values.
		STRUCT_EQUIPITEM nextInfo = _selectItemInfo;
		if (_uiSelectItem.Upgrade)
		{
			nextInfo = DataManager.Inst().GetEquipItemData(_uiSelectItem.Card.nIndex, _selectItemInfo.Level + 1);

			UpgradeStats[0] = nextInfo.Attack;		UpgradeStats[1] = nextInfo.AddAgile;		UpgradeStats[2] = nextInfo.AtkRange;		UpgradeStats[3] = nextInfo.DmgRange;
			UpgradeStats[4] = nextInfo.AddCritical;	UpgradeStats[5] = nextInfo.AddDefense;		UpgradeStats[6] = nextInfo.AddMaxHP;		UpgradeStats[7] = nextInfo.AddChargeHP;
			UpgradeStats[8] = nextInfo.AddMaxMP;	UpgradeStats[9] = nextInfo.AddChargeMP;		UpgradeStats[10] = nextInfo.AddSpeed;
		}

		// ts counts filled rows apart from k, so zero stats leave no gaps and filling stops after
		// five rows. If only Damage, Critical and MoveSpeed are non-zero, they land in rows 0, 1
		// and 2.
		int ts = 0;
		for (int k = 0; k < 11; ++k)
		{
			if (Stats[k] == 0.0f)
			{
				continue;
			}

			if (_uiSelectItem.Upgrade)
			{
				nextStatSelectItem[ts].gameObject.SetActive(true);
				// The preview bar shows the next-level value against the same maximum as the
				// current bar.
				nextStatSelectItem[ts].value = UpgradeStats[k] / MaxValue[k];
				statSelectItem[ts].SetValue(stat[k], TypeSingle[k], statSprite[k], MaxValue[k], Stats[k] , Base[k] , UpgradeStats[k]);
			}
			else
			{
				statSelectItem[ts].SetValue(stat[k], TypeSingle[k], statSprite[k], MaxValue[k], Stats[k] , Base[k] , 0.0f);
			}
			ts++;

			if( ts == 5 )
				break;
		}

		this.selectItem.SetItemInfo(_uiSelectItem.Card, _selectItemInfo, false);

		if (!_uiSelectItem.None && _uiSelectItem.Upgrade)
		{
			btnUpgradeSelect.gameObject.SetActive(true);

			// The cost comes from the card level-up table, keyed by the item's rarity and level,
			// and the button is disabled when the table requires no cards.
			STRUCT_CARDLEVELUP card = DataManager.Inst().GetCardLevelUpData(_selectItemInfo.Rarity, _selectItemInfo.Level);

			upgradeCostSelect.text = card.Coin.ToString("n0");

			btnUpgradeSelect.isEnabled = card.Card > 0;
            m_UpgradeCoin = card.Coin;
            if(card.Coin > GD.AccountData.nCoin)
                upgradeCostSelect.color = Color.red;
            else
                upgradeCostSelect.color = Color.white;

		}
		else
		{
			btnUpgradeSelect.gameObject.SetActive(false);
		}

		// Each of SR through Legend gets a fixed tint; any other rarity keeps white.
		Color color = new Color(1,1,1);
		if(_selectItemInfo.Rarity == (int)RARITY_TYPE.SR)			ColorUtility.TryParseHtmlString("#3FB9FFFF", out color);
		else if(_selectItemInfo.Rarity == (int)RARITY_TYPE.SSR)		ColorUtility.TryParseHtmlString("#00FF02FF", out color);
		else if(_selectItemInfo.Rarity == (int)RARITY_TYPE.UR)		ColorUtility.TryParseHtmlString("#BC00FFFF", out color);
		else if(_selectItemInfo.Rarity == (int)RARITY_TYPE.LR)		ColorUtility.TryParseHtmlString("#EA0000FF", out color);
		else if(_selectItemInfo.Rarity == (int)RARITY_TYPE.Legend)	ColorUtility.TryParseHtmlString("#FFAE00FF", out color);
		
		raritySprite.color = color;
		rarity.key = ((RARITY_TYPE)_selectItemInfo.Rarity).ToString();
		rarity.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
	}

    /// <summary>
    /// Clears the red cost warning once coins reach m_UpgradeCoin, but never sets it red.
    /// </summary>
    private void Update()
    {
        if (upgradeCostSelect.color == Color.red && m_UpgradeCoin <= GD.AccountData.nCoin)
            upgradeCostSelect.color = Color.white;
    }
    
	/// <summary>
	/// The parent performs the upgrade, then SetItem rereads the item info to show the new level;
	/// it runs even when _parent is null.
	/// </summary>
	public void OnUpgradeSelectItem()
	{
		if (_parent != null)
		{
			_parent.OnUpgradeItem(_uiSelectItem);
		}
		SetItem(_uiSelectItem);
	}

	public void OnClosePopup()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Refreshes the selected item's info before redrawing the popup from it.
	/// </summary>
	public void OnGainSelectItem()
	{
		int itemIndex = _uiSelectItem.Card.nIndex;
        _uiSelectItem.OnUpdateInfo();
		SetItem(_uiSelectItem);
	}
}

using UnityEngine;

/// <summary>
/// Compares an equipment piece with the one equipped in its slot (which may be none): both
/// cards, and each stat either of them has with the candidate's difference, green when better.
/// Equip goes to SceneEquipment.OnChangeItem.
/// </summary>
public class PopupCompareItem : MonoBehaviour
{
	public UIEquipItem equippedItem;
	public UIEquipItem selectItem;
	public UIStat[] statCompare;

	private UIEquipItem _uiEquipped;
	private UIEquipItem _uiSelect;

	// PopupSelectItem과 같은 스탯 순서
	static readonly string[] STAT_NAME = { "Damage", "AttackAgile", "AttackRange", "DamageRange", "Critical", "Defense", "MaxHP", "ChargeHP", "MaxMP", "ChargeMP", "MoveSpeed" };
	static readonly string[] STAT_SPRITE = { "icon_stat_att", "icon_stat_attspeed", "icon_stat_range", "icon_stat_attscale", "icon_stat_critical", "icon_stat_defense", "icon_stat_hp", "icon_stat_hprecovery", "icon_stat_mp", "icon_stat_mprecovery", "icon_stat_movespeed" };
	static readonly short[] STAT_DECIMAL = { 0, 1, 1, 0, 1, 1, 0, 1, 1, 2, 1 };

	static float[] Stats(STRUCT_EQUIPITEM i)
	{
		return new float[] { i.Attack, i.AddAgile, i.AtkRange, i.DmgRange, i.AddCritical, i.AddDefense, i.AddMaxHP, i.AddChargeHP, i.AddMaxMP, i.AddChargeMP, i.AddSpeed };
	}

	static float[] MaxValues()
	{
		return new float[] { FN.MaxValueDamage, FN.MaxValueAttackAgile, FN.MaxValueAttackRange, FN.MaxValueDamageRange, FN.MaxValueCritical, FN.MaxValueDefense,
			FN.MaxValueMaxHP, FN.MaxValueChargeHP, FN.MaxValueMaxMP, FN.MaxValueChargeMP, FN.MaxValueMoveSpeed };
	}

	public void SetItem(UIEquipItem equipped, UIEquipItem selected)
	{
		_uiEquipped = equipped;
		_uiSelect = selected;

		selectItem.SetItemInfo(selected.Card, selected.GetItemInfo(), false);
		equippedItem.gameObject.SetActive(equipped != null);
		if (equipped != null)
			equippedItem.SetItemInfo(equipped.Card, equipped.GetItemInfo(), true);

		float[] b = Stats(selected.GetItemInfo());
		float[] a = equipped != null ? Stats(equipped.GetItemInfo()) : new float[b.Length];
		float[] max = MaxValues();

		if (statCompare == null)
			return;

		for (int i = 0; i < statCompare.Length; ++i)
			statCompare[i].SetVisible(false);

		int ts = 0;
		for (int k = 0; k < b.Length && ts < statCompare.Length; ++k)
		{
			if (a[k] == 0.0f && b[k] == 0.0f)
				continue;

			UIStat row = statCompare[ts++];
			row.SetValue(STAT_NAME[k], STAT_DECIMAL[k], STAT_SPRITE[k], max[k], b[k], 0.0f);
			if (row.labelStat != null && a[k] != b[k])
			{
				// 예: 12.0 장착 대비 15.5 -> "15.5[00ff00]+3.5[-]"
				string format = "F" + STAT_DECIMAL[k];
				float diff = b[k] - a[k];
				row.labelStat.text = string.Format("{0}{1}{2}[-]", b[k].ToString(format), diff > 0 ? "[00ff00]+" : "[ff0000]", diff.ToString(format));
			}
		}
	}

	public void OnRefresh()
	{
		if (_uiSelect != null)
			SetItem(_uiEquipped, _uiSelect);
	}

	public void OnEquipItem()
	{
		if (_uiSelect != null && !_uiSelect.None)
			LobbyManager.Inst().m_Equipment.OnChangeItem(_uiSelect);

		OnClosePopup();
	}

	public void OnClosePopup()
	{
		gameObject.SetActive(false);
	}
}

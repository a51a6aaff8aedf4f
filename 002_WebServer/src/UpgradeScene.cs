using UnityEngine;
using System.Text;

/// <summary>
/// Level-up result of a card or an equipment piece: its name and icon, the old and the new
/// level, and every stat the level-up changed as "name old -> new".
/// </summary>
public class UpgradeScene : MonoBehaviour
{
	public UI2DSprite image;
	public UISprite imageGrade;
	public UILocalize uiname;
	public UILabel labelLevelBefore;
	public UILabel labelLevelAfter;
	public UILabel labelStat;

	public void UpdateCardData(WebServer.stItem before, WebServer.stItem after)
	{
		string id;
		int rarity;
		StringBuilder stat = new StringBuilder();

		// 인덱스가 MAX_ITEMCARD 미만이면 장비, 아니면 몬스터 카드
		if (after.nIndex < FN.MAX_ITEMCARD)
		{
			STRUCT_EQUIPITEM a = DataManager.Inst().GetEquipItemData(before.nIndex, before.nLevel);
			STRUCT_EQUIPITEM b = DataManager.Inst().GetEquipItemData(after.nIndex, after.nLevel);
			id = b.ID;
			rarity = b.Rarity;

			AddStat(stat, "Damage", a.Attack, b.Attack);
			AddStat(stat, "AttackAgile", a.AddAgile, b.AddAgile);
			AddStat(stat, "AttackRange", a.AtkRange, b.AtkRange);
			AddStat(stat, "DamageRange", a.DmgRange, b.DmgRange);
			AddStat(stat, "Critical", a.AddCritical, b.AddCritical);
			AddStat(stat, "Defense", a.AddDefense, b.AddDefense);
			AddStat(stat, "MaxHP", a.AddMaxHP, b.AddMaxHP);
			AddStat(stat, "ChargeHP", a.AddChargeHP, b.AddChargeHP);
			AddStat(stat, "MaxMP", a.AddMaxMP, b.AddMaxMP);
			AddStat(stat, "ChargeMP", a.AddChargeMP, b.AddChargeMP);
			AddStat(stat, "MoveSpeed", a.AddSpeed, b.AddSpeed);
		}
		else
		{
			STRUCT_MONSTER a = DataManager.Inst().GetMonsterData(before.nIndex, before.nLevel);
			STRUCT_MONSTER b = DataManager.Inst().GetMonsterData(after.nIndex, after.nLevel);
			id = b.ID;
			rarity = b.Rarity;

			AddStat(stat, "MaxHP", a.HP, b.HP);
			AddStat(stat, "Damage", a.Attack, b.Attack);
			AddStat(stat, "Defense", a.Defense, b.Defense);
		}

		uiname.key = id;
		uiname.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		imageGrade.spriteName = string.Format("img_cardback{0}", rarity);
		image.sprite2D = ResourcesManager.LoadSprite(string.Format("UI/Card/{0}", id));

		labelLevelBefore.text = before.nLevel.ToString();
		labelLevelAfter.text = after.nLevel.ToString();
		labelStat.text = stat.ToString();
	}

	static void AddStat(StringBuilder stat, string key, float before, float after)
	{
		if (before == after)
			return;

		if (stat.Length > 0)
			stat.Append('\n');
		stat.AppendFormat("{0} {1:0.##} -> [00ff00]{2:0.##}[-]", Localization.Get(key), before, after);
	}

	public void OnClose()
	{
		LobbyManager.Inst().CloseGupgrade();
	}
}

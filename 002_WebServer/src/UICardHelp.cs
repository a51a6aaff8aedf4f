using UnityEngine;

/// <summary>
/// Tooltip of a summon card in battle: the monster's name and stats at the level the player owns.
/// </summary>
public class UICardHelp : MonoBehaviour
{
	public UI2DSprite image;
	public UILocalize uiname;
	public UILabel labelLevel;
	public UILabel labelHP;
	public UILabel labelAttack;
	public UILabel labelDefense;
	public UILabel labelRange;
	public UILabel labelCost;

	public void buildHelp(ushort card)
	{
		WebServer.stItem item = GD.FindInvenItem(card);
		int level = item.nLevel > 0 ? item.nLevel : 1;
		STRUCT_MONSTER md = DataManager.Inst().GetMonsterData(card, level);

		uiname.key = md.ID;
		uiname.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		image.sprite2D = ResourcesManager.LoadSprite(string.Format("UI/Card/{0}", md.ID));

		labelLevel.text = level.ToString();
		labelHP.text = md.HP.ToString("n0");
		labelAttack.text = md.Attack.ToString("n0");
		labelDefense.text = md.Defense.ToString("n0");
		labelRange.text = md.Atk_Range.ToString("F1");
		// 소환 비용: MP / 재료
		labelCost.text = string.Format("{0} / {1}", md.CostMP, md.CostMat);
	}
}

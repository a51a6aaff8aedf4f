using UnityEngine;

/// <summary>
/// Summon card button of the battle HUD: icon, rarity back, level and costs of an owned monster
/// card. It turns gray while the card cannot be summoned.
/// </summary>
public class UICardShortcut : MonoBehaviour
{
	public UI2DSprite image;
	public UISprite imageGrade;
	public UILabel labelLevel;
	public UILabel costMP;
	public UILabel costMat;

	static Shader ShaderRender = null;
	static Shader ShaderRenderGray = null;

	bool grayMode = false;

	public void SetItemInfo(ushort card)
	{
		if (ShaderRender == null)
			ShaderRender = Shader.Find("Unlit/Transparent Colored");
		if (ShaderRenderGray == null)
			ShaderRenderGray = Shader.Find("Unlit/Transparent Gray");

		WebServer.stItem item = GD.FindInvenItem(card);
		int level = item.nLevel > 0 ? item.nLevel : 1;
		STRUCT_MONSTER md = DataManager.Inst().GetMonsterData(card, level);

		imageGrade.spriteName = string.Format("img_cardback{0}", md.Rarity);
		image.sprite2D = ResourcesManager.LoadSprite(string.Format("UI/Card/{0}", md.ID));
		labelLevel.text = level.ToString();
		costMP.text = md.CostMP.ToString();
		costMat.text = md.CostMat.ToString();

		grayMode = false;
		image.shader = ShaderRender;
	}

	public void SetGray(bool gray)
	{
		if (grayMode == gray)
			return;

		grayMode = gray;
		image.shader = gray ? ShaderRenderGray : ShaderRender;
	}
}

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

	/// <summary>
	/// NGUI: while the card is dragged onto the field the summon ghost follows the view. Its cell is
	/// the empty one before the first block the screen centre meets within FN.SUMMON_DIST, dropped
	/// to the ground; meeting no block leaves no place (Vector3.zero).
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		Transform cam = Camera.main.transform;
		WorldGeneraterManager world = WorldGeneraterManager.Inst();
		Vector3 free = Vector3.zero;
		Vector3 point = Vector3.zero;
		for (float dist = 0f; dist <= FN.SUMMON_DIST; dist += 0.25f)
		{
			Vector3 p = cam.position + cam.forward * dist;
			Vector3 cell = new Vector3((int)(p.x + 0.5f), (int)(p.y + 0.5f), (int)(p.z + 0.5f));
			if (world.CheckTileData((int)cell.x, (int)cell.y, (int)cell.z) == 0)
			{
				free = cell;
				continue;
			}
			point = free;
			while (point.y > 1 && world.CheckTileData((int)point.x, (int)point.y - 1, (int)point.z) == 0)
				point.y -= 1;
			break;
		}
		GameManager.Inst().UpdatePickCreateMonsterPos(point);
	}

	public void SetGray(bool gray)
	{
		if (grayMode == gray)
			return;

		grayMode = gray;
		image.shader = gray ? ShaderRenderGray : ShaderRender;
	}
}

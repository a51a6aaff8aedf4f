/*
 * Shows one monster card: the back sprite is chosen by rarity, and the art is loaded by ID,
 * keeping the current sprite if loading returns null.
 */
using UnityEngine;

public class UIUserRankCardItem : MonoBehaviour {

    public UISprite imageGrade;
    public UI2DSprite image;

    public void BuildCardItem(STRUCT_MONSTER _itemInfo)
    {
        imageGrade.spriteName = string.Format("img_cardback{0}", _itemInfo.Rarity);
        Sprite sp = ResourcesManager.LoadSprite(string.Format("UI/Card/{0}", _itemInfo.ID));
        if (sp != null)
            image.sprite2D = sp;
    }
}

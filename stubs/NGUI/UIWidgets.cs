// Stand-in for NGUI: UIRect, UIWidget and its sprites and label, UIPanel, UIFont. They keep what is set; nothing is drawn.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	Color mColor = Color.white;
	int mHeight = 100;
	internal int mWidth = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}
}

public abstract class UIBasicSprite : UIWidget
{
	float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Math.Clamp(value, 0f, 1f); }
	}
}

public class UISprite : UIBasicSprite
{
	public string spriteName { get; set; }
}

public class UI2DSprite : UIBasicSprite
{
	public Shader shader { get; set; }
	public Sprite sprite2D { get; set; }
}

public class UITexture : UIBasicSprite
{
}

public class UILabel : UIWidget
{
	string mText = string.Empty;

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Math.Clamp(value, 0f, 1f); }
	}

	public int depth { get; set; }

	// NGUI gives an unclipped panel the screen's size; clip regions come from scene files, which are not here.
	public float height
	{
		get { return Screen.height; }
	}
}

public class UIFont : MonoBehaviour
{
	public Font dynamicFont { get; set; }
}

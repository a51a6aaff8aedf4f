// Stand-in for NGUI: buttons, progress bar and slider, toggle, input, text list and scroll view, holding their state.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
}

public class UIButton : UIButtonColor
{
	bool mIsEnabled = true;
	string mNormalSprite;

	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set { mIsEnabled = value; }
	}

	// As in NGUI, the sprite on the button's own object shows the normal sprite.
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sp = GetComponent<UISprite>();
			if (sp != null) sp.spriteName = value;
		}
	}
}

public class UIProgressBar : UIWidgetContainer
{
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = System.Math.Clamp(value, 0f, 1f); }
	}
}

public class UISlider : UIProgressBar
{
}

public class UIToggle : UIWidgetContainer
{
	public int group;
	public bool startsActive;

	static readonly List<UIToggle> mList = new List<UIToggle>();
	bool mIsActive;
	bool mStarted;

	// The enabled toggle of that group that is on, or null.
	public static UIToggle GetActiveToggle(int group)
	{
		foreach (UIToggle t in mList)
			if (t && t.group == group && t.mIsActive) return t;
		return null;
	}

	void OnEnable() { if (!mList.Contains(this)) mList.Add(this); }

	void OnDisable() { mList.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		Set(startsActive);
	}

	// A tap: flips the toggle; in a group, tapping the one that is on leaves it on.
	void OnClick()
	{
		if (!enabled) return;
		if (!mStarted) Start();
		if (group != 0 && mIsActive) return;
		Set(!mIsActive);
	}

	void Set(bool state)
	{
		if (state && group != 0)
			foreach (UIToggle t in mList.ToArray())
				if (t != this && t && t.group == group) t.mIsActive = false;
		mIsActive = state;
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;

	string mValue = string.Empty;
	string mDefaultText;

	// The typed text; the label shows it, or the default text when it is empty.
	public string text
	{
		get { return mValue; }
		set
		{
			Init();
			mValue = value ?? string.Empty;
			UpdateLabel();
		}
	}

	public string defaultText
	{
		get { Init(); return mDefaultText ?? string.Empty; }
		set
		{
			mDefaultText = value ?? string.Empty;
			UpdateLabel();
		}
	}

	void Start() { Init(); }

	// NGUI takes the default text from what the label shows at first.
	void Init()
	{
		if (mDefaultText == null && label != null) mDefaultText = label.text;
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mValue.Length > 0 ? mValue : (mDefaultText ?? string.Empty);
	}
}

public class UITextList : MonoBehaviour
{
	// The label that shows the lines, wired by the scene as in NGUI.
	public UILabel textLabel;

	readonly List<string> mLines = new List<string>();

	public void Add(string text)
	{
		mLines.Add(text);
		Show();
	}

	public void Clear()
	{
		mLines.Clear();
		Show();
	}

	void Show()
	{
		if (textLabel != null) textLabel.text = string.Join("\n", mLines);
	}
}

public class UIScrollView : MonoBehaviour
{
	Vector3 mStartPos;
	bool mHasStart;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	// Extent of the active widgets inside, relative to the scroll view (NGUI widgets are centred, 100 wide by default).
	public Bounds bounds
	{
		get
		{
			bool any = false;
			float minX = 0f, maxX = 0f, minY = 0f, maxY = 0f;
			foreach (UIWidget w in gameObject.GetComponentsInChildren<UIWidget>())
			{
				Vector3 p = transform.InverseTransformPoint(w.transform.position);
				float hw = w.mWidth * 0.5f, hh = w.height * 0.5f;
				if (!any || p.x - hw < minX) minX = p.x - hw;
				if (!any || p.x + hw > maxX) maxX = p.x + hw;
				if (!any || p.y - hh < minY) minY = p.y - hh;
				if (!any || p.y + hh > maxY) maxY = p.y + hh;
				any = true;
			}
			Bounds b = new Bounds();
			b.size = new Vector3(maxX - minX, maxY - minY, 0f);
			return b;
		}
	}

	void Awake() { Remember(); }

	// Scrolls back to where the content started.
	public void ResetPosition()
	{
		Remember();
		transform.localPosition = mStartPos;
	}

	void Remember()
	{
		if (mHasStart) return;
		mHasStart = true;
		mStartPos = transform.localPosition;
	}
}

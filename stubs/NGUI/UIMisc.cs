// Stand-in for NGUI: UICamera (no input device here: the host sets the touch of a drag it sends), UIDragDropItem, NGUITools, and the tweens (UITweener, TweenAlpha), which jump to their end value.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	// The touch being handled and the object under it; null while no touch is being handled.
	public static MouseOrTouch currentTouch;
	public static GameObject mRayHitObject;
}

// Dragging: the OnDragStart message clones the item under the same parent (OnClone on the clone);
// OnDragEnd releases it over UICamera.mRayHitObject (OnDragDropRelease), and the clone is destroyed.
public class UIDragDropItem : MonoBehaviour
{
	public float cloneTime;
	public bool interactable = true;

	protected Transform mTrans;
	protected Collider mCollider;
	protected Collider2D mCollider2D;

	UIDragDropItem mClone;
	bool mIsClone;

	protected virtual void Awake()
	{
		mTrans = transform;
		mCollider = gameObject.GetComponent<Collider>();
		mCollider2D = gameObject.GetComponent<Collider2D>();
	}

	protected virtual void OnClone(GameObject original)
	{
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (mIsClone) NGUITools.Destroy(gameObject);
	}

	void OnDragStart()
	{
		if (!interactable || mIsClone || mClone) return;
		Transform t = transform;
		GameObject copy = (GameObject)Instantiate(gameObject, t.position, Quaternion.identity);
		copy.transform.parent = t.parent;
		copy.transform.localPosition = t.localPosition;
		copy.transform.localRotation = t.localRotation;
		copy.transform.localScale = t.localScale;
		mClone = copy.GetComponent<UIDragDropItem>();
		mClone.mClone = null;
		mClone.mIsClone = true;
		mClone.OnClone(gameObject);
	}

	void OnDragEnd()
	{
		if (!mIsClone)
		{
			UIDragDropItem clone = mClone;
			mClone = null;
			if (clone) clone.OnDragEnd();
			return;
		}
		OnDragDropRelease(UICamera.mRayHitObject);
	}
}

public static class NGUITools
{
	public static float soundVolume { get; set; } = 1f;

	// As NGUI does: a game object is taken out of its parent first, then destroyed.
	public static void Destroy(Object obj)
	{
		if (!obj) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
}

public abstract class UITweener : MonoBehaviour
{
	// Resets to the start value.
	public void ResetToBeginning()
	{
		Sample(0f);
	}

	// Plays to the end at once: the end value is set.
	public void PlayForward()
	{
		Sample(1f);
	}

	protected abstract void Sample(float factor);
}

// Fades the widget or panel on its object. NGUI's from/to default to 1; a scene file would set them.
public class TweenAlpha : UITweener
{
	float from = 1f;
	float to = 1f;

	protected override void Sample(float factor)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = from + (to - from) * factor;
	}
}

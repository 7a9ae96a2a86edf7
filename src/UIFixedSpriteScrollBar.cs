/*
 * Drives a scroll bar whose foreground sprite keeps its own size and slides along a background
 * sprite. Property setters only store the value and raise a dirty flag, and Update then calls
 * ForceUpdate once to place the foreground from the scroll value. Input runs the other way. Press
 * and drag events on either sprite are turned into a point on the bar's plane, and CenterOnPos
 * converts that point back into a scroll value. Setting scrollValue or barIncrements notifies
 * onChange listeners.
 */
using UnityEngine;

/// <summary>
/// Scroll bar that moves a fixed-size foreground sprite along its background sprite.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("Brinerex NGUI/Interaction/Scroll Bar")]
public class UIFixedSpriteScrollBar : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	/// <summary>
	/// Signature of onChange; it is raised from the scrollValue and barIncrements setters, and only
	/// when the stored value changes.
	/// </summary>
	public delegate void OnScrollBarChange (UIFixedSpriteScrollBar sb);
	
	[HideInInspector][SerializeField] UISprite mBG;
	[HideInInspector][SerializeField] UISprite mFG;
	[HideInInspector][SerializeField] Direction mDir = Direction.Horizontal;
	[HideInInspector][SerializeField] bool mInverted = false;
	[HideInInspector][SerializeField] float mScroll = 0f;
	[HideInInspector][SerializeField] int mIncrements = 10;

	Transform mTrans;
	/// <summary>
	/// Set by every property setter and cleared at the start of ForceUpdate, so several changes in
	/// one frame lead to one layout pass.
	/// </summary>
	bool mIsDirty = false;
	Camera mCam;
	/// <summary>
	/// Screen position of the foreground's centre, recorded when the foreground is pressed;
	/// foreground drags are measured from it.
	/// </summary>
	Vector2 mScreenPos = Vector2.zero;
	
	/// <summary>
	/// Cache the transform.
	/// </summary>
	
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>
	/// Cache the camera that's used.
	/// </summary>

	public Camera cachedCamera { get { if (mCam == null) mCam = NGUITools.FindCameraForLayer(gameObject.layer); return mCam; } }

	/// <summary>
	/// Background sprite.
	/// </summary>
	
	public UISprite background
	{
		get
		{
			return mBG;
		}
		set
		{
			if (mBG != value)
			{
				mBG = value;
				mIsDirty = true;
			}
		}
	}

	/// <summary>
	/// Foreground sprite.
	/// </summary>
	
	public UISprite foreground
	{
		get
		{
			return mFG;
		}
		set
		{
			if (mFG != value)
			{
				mFG = value;
				mIsDirty = true;
			}
		}
	}

	/// <summary>
	/// Direction of the scroll bar.
	/// </summary>
	
	public Direction direction
	{
		get
		{
			return mDir;
		}
		set
		{
			if (mDir != value)
			{
				mDir = value;
				mIsDirty = true;

				if (mBG != null)
				{
					Transform t = mBG.cachedTransform;
					Vector3 v = t.localScale;
	
					// A vertical bar needs its background taller than wide, and a horizontal bar
					// needs it wider than tall; when this does not hold, the x and y scale are
					// swapped.
					if ((mDir == Direction.Vertical && v.x > v.y) ||
						(mDir == Direction.Horizontal && v.x < v.y))
					{
						float temp = v.x;
						v.x = v.y;
						v.y = temp;
						t.localScale = v;
	
						ForceUpdate();
	
						// We need to update the colliders as well
						if (mBG.GetComponent<Collider>() != null) NGUITools.AddWidgetCollider(mBG.gameObject);
						if (mFG != null && mFG.GetComponent<Collider>() != null) NGUITools.AddWidgetCollider(mFG.gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Whether the scroll bar will be inverted.
	/// </summary>
	
	public bool inverted
	{
		get
		{
			return mInverted;
		}
		set
		{
			if (mInverted != value)
			{
				mInverted = value;
				mIsDirty = true;
			}
		}
	}

	/// <summary>
	/// Scroll value. 0-1 range. Use for saving the scroll value and restoring it later.
	/// </summary>
	
	public float scrollValue
	{
		get
		{
			return mScroll;
		}
		set
		{
			// Out-of-range input is clamped, e.g. 1.4 becomes 1 and -0.2 becomes 0, before it is
			// compared with the stored value.
			float val = Mathf.Clamp01(value);

			if (mScroll != val)
			{
				mScroll = val;
				mIsDirty = true;
				if (onChange != null) onChange(this);
			}
		}
	}
	
	/// <summary>
	/// Number of increments 
	/// </summary>
	
	public int barIncrements
	{
		get
		{
			return mIncrements;
		}
		set
		{
			if (mIncrements != value)
			{
				mIncrements = value;
				mIsDirty = true;
				if (onChange != null) onChange(this);
			}
		}
	}

	/// <summary>
	/// You can use this delegate to get a notification when scroll bar's value changes.
	/// </summary>
	
	public OnScrollBarChange onChange;

	/// <summary>
	/// Widget's alpha -- used for user convenience.
	/// </summary>

	public float alpha
	{
		get
		{
			// The foreground's alpha is reported first; 0 is returned only when neither sprite is
			// assigned.
			if (mFG != null) return mFG.alpha;
			if (mBG != null) return mBG.alpha;
			return 0f;
		}
		set
		{
			if (mFG != null)
			{
				mFG.alpha = value;
				// A sprite whose alpha falls to 0.001 or below has its game object deactivated,
				// and raising the alpha activates it again.
				NGUITools.SetActiveSelf(mFG.gameObject, mFG.alpha > 0.001f);
			}

			if (mBG != null)
			{
				mBG.alpha = value;
				NGUITools.SetActiveSelf(mBG.gameObject, mBG.alpha > 0.001f);
			}
		}
	}
	
	void CenterOnPos (Vector2 localPos)
	{
		// Inverse of ForceUpdate: a local point becomes a 0-1 value, where 0 puts the foreground's
		// centre at the first end of the background's travel.
		if (mBG == null || mFG == null) return;

		Bounds bgBounds = NGUIMath.CalculateRelativeInnerBounds(cachedTransform, mBG);
		Bounds fgBounds = NGUIMath.CalculateRelativeInnerBounds(cachedTransform, mFG);
	
		if (mDir == Direction.Horizontal)
		{
			float size = bgBounds.size.x - fgBounds.size.x;
			float halfSize = size * 0.5f;
            float pos = bgBounds.center.x - halfSize;
            // Example: background 200 wide centred at 100, foreground 40 wide: size 160, pos 20,
            // so local x 100 gives 0.5. Points past either end give values outside 0-1, which the
            // scrollValue setter clamps.
            float perc = size > 0f ? (localPos.x - pos) / size : 0f;
            scrollValue = mInverted ? 1f - perc : perc;
        }
		else
		{
			float size = bgBounds.size.y - fgBounds.size.y;
			float halfSize = size * 0.5f;
            float pos = bgBounds.center.y - halfSize;
            // Local y increases upward while the vertical bar fills downward from its top, so the
            // fraction is flipped.
            float perc = size > 0f ? 1f - (localPos.y - pos) / size : 0f;
            scrollValue = mInverted ? 1f - perc : perc;
        }
	}

	void Reposition (Vector2 screenPos)
	{
		Transform t = cachedTransform;
		
		// The bar's own plane, facing back along its rotation; the touch ray is intersected with
		// it and not with any collider.
		Plane p = new Plane(t.rotation * Vector3.back, t.position);
		
		float dist;
		Ray ray = cachedCamera.ScreenPointToRay(screenPos);

		// A ray parallel to the plane, or one pointing away from it, misses, and the value is left
		// as it is.
		if (!p.Raycast(ray, out dist))
		{
			return;
		}

		CenterOnPos((Vector2)t.InverseTransformPoint(ray.GetPoint(dist)));
	}
	
	void OnPressBackground (GameObject go, bool isPressed)
	{
		// The camera that reported the event replaces the cached one, so Reposition casts from the
		// camera the user is touching through.
		mCam = UICamera.currentCamera;
		Reposition(UICamera.lastTouchPosition);
	}

	void OnDragBackground (GameObject go, Vector2 delta)
	{
		mCam = UICamera.currentCamera;
		Reposition(UICamera.lastTouchPosition);
	}

	void OnPressForeground (GameObject go, bool isPressed)
	{
		if (isPressed)
		{
			mCam = UICamera.currentCamera;
			Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(mFG.cachedTransform);
			// Only the press is handled; the release leaves mScreenPos as it was.
			mScreenPos = mCam.WorldToScreenPoint(b.center);
		}
	}

	void OnDragForeground (GameObject go, Vector2 delta)
	{
		mCam = UICamera.currentCamera;
		// The handle moves by the total drag distance from its own starting centre, so grabbing it
		// off-centre does not make it jump to the finger.
		Reposition(mScreenPos + UICamera.currentTouch.totalDelta);
	}
	
	/// <summary>
	/// Find all necessary components.
	/// </summary>
	
	void Start ()
	{
		// Press and drag listeners are only attached to sprites that have a collider; a sprite
		// without one does not take input.
		if (background != null && background.GetComponent<Collider>() != null)
		{
			UIEventListener bg = UIEventListener.Get(background.gameObject);
			bg.onPress += OnPressBackground;
			bg.onDrag += OnDragBackground;
		}

		if (foreground != null && foreground.GetComponent<Collider>() != null)
		{
			UIEventListener fg = UIEventListener.Get(foreground.gameObject);
			fg.onPress += OnPressForeground;
			fg.onDrag += OnDragForeground;
		}
		ForceUpdate();
	}

	/// <summary>
	/// Make sure the widgets are properly anchored.
	/// </summary>
	
	void Update ()
	{
		if (mIsDirty) ForceUpdate();
	}

	public void ForceUpdate ()
	{
		mIsDirty = false;

		if (mBG != null && mFG != null)
		{
			// The serialized value may have been edited outside the clamping setter, so it is
			// clamped again here.
			mScroll = Mathf.Clamp01(mScroll);

			Vector4 bgSize = mBG.border;
			Vector4 fgSize = mFG.border;

			// Padding is the local scale less the border components on that axis, never below 0;
			// it is the part of each sprite that can slide.
			Vector2 bgPadding = new Vector2(Mathf.Max(0f, mBG.cachedTransform.localScale.x - bgSize.x - bgSize.z),Mathf.Max(0f, mBG.cachedTransform.localScale.y - bgSize.y - bgSize.w));
			Vector2 fgPadding = new Vector2(Mathf.Max(0f, mFG.cachedTransform.localScale.x - fgSize.x - fgSize.z), Mathf.Max(0f,mFG.cachedTransform.localScale.y - fgSize.y - fgSize.w));

			float dValue = (mInverted ? 1f - mScroll : mScroll);

			// Position the foreground sprite along the scroll bar
			if (mDir == Direction.Horizontal)
			{
				mFG.pivot = UIWidget.Pivot.Left;
				mBG.pivot = UIWidget.Pivot.Left;

				mBG.cachedTransform.localPosition = Vector3.zero;

				// Example: background scale 200 with borders 10 and 10, so padding 180; foreground
				// scale 40 with borders 5 and 5, so padding 30; at value 0.5, fgPos = 10 - 5 + 150
				// * 0.5 = 80.
				float fgPos = bgSize.x - fgSize.x + (bgPadding.x - fgPadding.x) * dValue;

				mFG.cachedTransform.localPosition = new Vector3(fgPos,mFG.cachedTransform.localPosition.y,mFG.cachedTransform.localPosition.z);
				// Pixel snapping is skipped at the two ends, so the foreground lands exactly at 0
				// or 1.
				if (dValue < 0.999f && dValue > 0.001f)
					mFG.MakePixelPerfect();

				
			}
			else
			{
				// With a Top pivot, travel runs downward, which is why fgPos below is negated.
				mFG.pivot = UIWidget.Pivot.Top;
				mBG.pivot = UIWidget.Pivot.Top;
				
				mBG.cachedTransform.localPosition = Vector3.zero;

				float fgPos = -(bgSize.y - fgSize.y + (bgPadding.y - fgPadding.y) * dValue);
				
				mFG.cachedTransform.localPosition = new Vector3(mFG.cachedTransform.localPosition.x,fgPos,mFG.cachedTransform.localPosition.z);
				if (dValue < 0.999f && dValue > 0.001f)
					mFG.MakePixelPerfect();
			}
		}
	}
}

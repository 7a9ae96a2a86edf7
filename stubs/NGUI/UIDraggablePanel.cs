// Stand-in for NGUI's UIDraggablePanel, UIDragPanelContents, UIDragObject (with this project's adjustOffset), UICenterOnChild (centerOnLeft/Right) and SpringPanel: presses and drags the host sends move the panel or object.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = new Vector3(1f, 0f, 0f);
	Vector3 mStart;
	bool mStarted;
	Bounds mBounds;
	bool mCalculated;

	// Bounds of the panel's widgets in the panel's own space.
	public Bounds bounds
	{
		get
		{
			if (!mCalculated)
			{
				mCalculated = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
			}
			return mBounds;
		}
	}

	void Begin()
	{
		if (mStarted) return;
		mStarted = true;
		mStart = transform.localPosition;
	}

	protected void Awake()
	{
		Begin();
	}

	public void MoveRelative(Vector3 relative)
	{
		Begin();
		transform.localPosition += relative;
		mCalculated = false;
	}

	// 0 shows the first (left or top) edge of the contents at the panel's start position, 1 the last.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Begin();
		Bounds b = bounds;
		Vector3 pos = mStart;
		if (scale.x != 0f) pos.x -= x * b.size.x;
		if (scale.y != 0f) pos.y += y * b.size.y;
		transform.localPosition = pos;
		mCalculated = false;
	}

	public void ResetPosition()
	{
		mCalculated = false;
		SetDragAmount(0f, 0f, false);
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds) mCalculated = false;
	}

	internal void Press(bool pressed)
	{
		if (!enabled || pressed) return;
		UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
		if (center != null && center.enabled) center.Recenter();
	}

	internal void Drag(Vector2 delta)
	{
		if (!enabled) return;
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		MoveRelative(new Vector3(delta.x * scale.x, delta.y * scale.y, 0f));
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	UIDraggablePanel panel { get { return draggablePanel != null ? draggablePanel : NGUITools.FindInParents<UIDraggablePanel>(gameObject); } }

	protected void OnPress(bool pressed)
	{
		UIDraggablePanel p = panel;
		if (enabled && p != null) p.Press(pressed);
	}

	protected void OnDrag(Vector2 delta)
	{
		UIDraggablePanel p = panel;
		if (enabled && p != null) p.Drag(delta);
	}
}

public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public Vector3 scale = Vector3.one;
	public Vector3 adjustOffset = Vector3.zero;
	Vector3 mStart;
	Vector2 mTotal;
	bool mPressed;

	Transform mTarget { get { return target != null ? target : transform; } }

	protected void OnPress(bool pressed)
	{
		if (!enabled) return;
		mPressed = pressed;
		if (pressed)
		{
			mStart = mTarget.localPosition;
			mTotal = Vector2.zero;
		}
	}

	// The object follows the drag from where the press began, shifted by adjustOffset.
	protected void OnDrag(Vector2 delta)
	{
		if (!enabled || !mPressed) return;
		mTotal += delta;
		mTarget.localPosition = mStart + Vector3.Scale(new Vector3(mTotal.x, mTotal.y, 0f), scale) + adjustOffset;
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public Transform centerOnLeft;
	public Transform centerOnRight;

	protected void OnEnable()
	{
		Recenter();
	}

	// Springs the panel so that the child nearest the view centre (the panel parent's origin) sits there, kept between centerOnLeft and centerOnRight.
	internal void Recenter()
	{
		UIDraggablePanel dp = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (dp == null) return;
		Transform panel = dp.transform;
		Vector3 centre = panel.InverseTransformPoint(panel.parent != null ? panel.parent.position : Vector3.zero);
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!NGUITools.GetActive(t.gameObject)) continue;
			float d = (panel.InverseTransformPoint(t.position) - centre).sqrMagnitude;
			if (d < min)
			{
				min = d;
				closest = t;
			}
		}
		if (closest == null) return;
		Vector3 local = panel.InverseTransformPoint(closest.position);
		if (centerOnLeft != null && local.x < panel.InverseTransformPoint(centerOnLeft.position).x) local = panel.InverseTransformPoint(centerOnLeft.position);
		if (centerOnRight != null && local.x > panel.InverseTransformPoint(centerOnRight.position).x) local = panel.InverseTransformPoint(centerOnRight.position);
		Vector3 move = Vector3.Scale(centre - local, new Vector3(dp.scale.x != 0f ? 1f : 0f, dp.scale.y != 0f ? 1f : 0f, 0f));
		SpringPanel.Begin(panel.gameObject, panel.localPosition + move, 8f);
	}
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	protected void Update()
	{
		Transform t = transform;
		float f = 1f - Mathf.Exp(-strength * Time.deltaTime);
		Vector3 pos = Vector3.Lerp(t.localPosition, target, f);
		if ((pos - target).magnitude < 0.01f)
		{
			pos = target;
			enabled = false;
		}
		t.localPosition = pos;
	}
}

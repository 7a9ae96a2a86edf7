// Stand-in for NGUI's UIPanel, UIPanelAlpha, UIRoot, UIAnchor and UIStretch: panel alpha reaches the child widgets, the root scales to its height, a stretch sizes its object to the screen.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// NGUI rebuilds the panel's draw calls here; with nothing drawn there is nothing to rebuild.
	public void Refresh()
	{
	}
}

public class UIPanelAlpha : MonoBehaviour
{
	float mAlpha = 1f;
	List<UIWidget> mWidgets;
	List<float> mBase;

	public float alpha
	{
		get { return mAlpha; }
		set
		{
			mAlpha = Mathf.Clamp01(value);
			if (mWidgets == null)
			{
				mWidgets = new List<UIWidget>(GetComponentsInChildren<UIWidget>(true));
				mBase = new List<float>();
				foreach (UIWidget w in mWidgets) mBase.Add(w.alpha);
			}
			for (int i = 0; i < mWidgets.Count; ++i)
				if (mWidgets[i] != null) mWidgets[i].alpha = mBase[i] * mAlpha;
		}
	}
}

public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 720;

	internal int activeHeight { get { return automatic || manualHeight <= 0 ? Mathf.Max(2, Screen.height) : manualHeight; } }

	internal static float PixelSizeAdjustment(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return root != null && Screen.height > 0 ? (float)root.activeHeight / Screen.height : 1f;
	}

	protected void Update()
	{
		float size = 2f / activeHeight;
		Transform t = transform;
		if (t.localScale.x != size || t.localScale.y != size) t.localScale = new Vector3(size, size, size);
	}
}

// Places nothing: the callers only collect the anchors of a panel.
public class UIAnchor : MonoBehaviour
{
}

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BasedOnHeight,
	}

	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;

	public void DoStretch()
	{
		if (style == Style.None) return;
		float adjust = UIRoot.PixelSizeAdjustment(gameObject);
		float w = Screen.width * adjust * relativeSize.x;
		float h = Screen.height * adjust * relativeSize.y;
		Vector3 s = transform.localScale;
		if (style == Style.BasedOnHeight)
		{
			s.x = relativeSize.x * h;
			s.y = h;
		}
		else
		{
			if (style == Style.Both || style == Style.Horizontal) s.x = w;
			if (style == Style.Both || style == Style.Vertical) s.y = h;
		}
		transform.localScale = s;
	}

	protected void Update()
	{
		DoStretch();
	}
}

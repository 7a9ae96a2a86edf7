// Stand-in for NGUI's NGUIMath: bounds of widgets, in world space or relative to a transform; a widget covers a unit rectangle of its transform, placed by its pivot.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);
		bool any = false;
		Bounds b = new Bounds();
		foreach (UIWidget w in widgets)
			Add(ref b, ref any, w, w.unitRect, null);
		return b;
	}

	public static Bounds CalculateRelativeInnerBounds(Transform root, UISprite sprite)
	{
		if (sprite == null) return new Bounds(Vector3.zero, Vector3.zero);
		Rect r = sprite.unitRect;
		Vector4 border = sprite.border;
		Vector3 s = sprite.cachedTransform.localScale;
		if (s.x != 0f && s.y != 0f)
			r = Rect.MinMaxRect(r.xMin + border.x / s.x, r.yMin + border.y / s.y, r.xMax - border.z / s.x, r.yMax - border.w / s.y);
		bool any = false;
		Bounds b = new Bounds();
		Add(ref b, ref any, sprite, r, root);
		return b;
	}

	internal static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		bool any = false;
		Bounds b = new Bounds();
		foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
			Add(ref b, ref any, w, w.unitRect, root);
		if (!any) b = new Bounds(Vector3.zero, Vector3.zero);
		return b;
	}

	static void Add(ref Bounds b, ref bool any, UIWidget w, Rect r, Transform root)
	{
		Transform t = w.cachedTransform;
		Vector3[] corners = { new Vector3(r.xMin, r.yMin, 0f), new Vector3(r.xMin, r.yMax, 0f), new Vector3(r.xMax, r.yMin, 0f), new Vector3(r.xMax, r.yMax, 0f) };
		foreach (Vector3 c in corners)
		{
			Vector3 p = t.TransformPoint(c);
			if (root != null) p = root.InverseTransformPoint(p);
			if (any) b.Encapsulate(p);
			else
			{
				b = new Bounds(p, Vector3.zero);
				any = true;
			}
		}
	}
}

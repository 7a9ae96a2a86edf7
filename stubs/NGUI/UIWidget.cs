// Stand-in for NGUI's UIWidget, UILabel, UISprite, UISlicedSprite and UITexture: they keep their text, sprite, texture, colour, alpha, depth and pivot; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	Color mColor = Color.white;
	Pivot mPivot = Pivot.Center;
	int mDepth = 0;
	Transform mTrans;

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha
	{
		get { return mColor.a; }
		set { mColor = new Color(mColor.r, mColor.g, mColor.b, value); }
	}

	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	// This project's copy marks a widget for rebuilding with refresh; Update rebuilds it (with nothing drawn, clears the mark).
	public bool refresh { get; set; }

	public void Update()
	{
		refresh = false;
	}

	// The widget covers a unit rectangle of its transform (NGUI 2 sizes widgets by localScale); the pivot says where its origin sits.
	internal Rect unitRect
	{
		get
		{
			int p = (int)mPivot;
			float x = (p % 3) * 0.5f;
			float y = (p / 3) * 0.5f;
			return new Rect(-x, y - 1f, 1f, 1f);
		}
	}

	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 s = t.localScale;
		t.localScale = new Vector3(Mathf.Round(s.x), Mathf.Round(s.y), 1f);
	}
}

public class UILabel : UIWidget
{
	string mText = "";
	int mLineWidth = 0;
	int mMaxLineCount = 0;
	Color mEffectColor = Color.black;

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }

	public int lineWidth { get { return mLineWidth; } set { mLineWidth = value; } }

	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }

	// Size of the printed text in units of the label's scale (the font size): half a unit a character, one a line.
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}
}

public class UISprite : UIWidget
{
	UIAtlas mAtlas;
	string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }

	public UIAtlas.Sprite sprite { get { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; } }

	// Left, bottom, right and top widths of the sprite's frame, in pixels.
	public Vector4 border
	{
		get
		{
			UIAtlas.Sprite s = sprite;
			if (s == null) return Vector4.zero;
			return new Vector4(s.inner.xMin - s.outer.xMin, s.inner.yMin - s.outer.yMin, s.outer.xMax - s.inner.xMax, s.outer.yMax - s.inner.yMax);
		}
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UIAtlas.Sprite s = sprite;
		if (s != null && s.outer.width > 0f && s.outer.height > 0f) cachedTransform.localScale = new Vector3(s.outer.width, s.outer.height, 1f);
	}
}

public class UISlicedSprite : UISprite
{
}

public class UITexture : UIWidget
{
	Material mMat;
	Texture mTex;

	public Material material { get { return mMat; } set { mMat = value; } }

	public Texture mainTexture
	{
		get { return mMat != null && mMat.mainTexture != null ? mMat.mainTexture : mTex; }
		set
		{
			mTex = value;
			if (mMat != null) mMat.mainTexture = value;
		}
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex != null) cachedTransform.localScale = new Vector3(tex.width, tex.height, 1f);
	}
}

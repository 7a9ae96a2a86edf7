using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class UIManualSpriteAnimation : MonoBehaviour 
{
	public int mIndex = 0;
	
	[HideInInspector][SerializeField]
	int mFPS = 30;
	[SerializeField]
	string mPrefix = string.Empty;
	[HideInInspector][SerializeField]
	bool mLoop = true;



	UISprite mSprite;
	float mDelta = 0f;
	bool mActive = false;
	List<string> mSpriteNames = new List<string>();

	/// <summary>
	/// Amount of frames in the animation.
	/// </summary>
	
	public int frames { get { return mSpriteNames.Count; } }

	/// <summary>
	/// Animation framerate.
	/// </summary>
	
	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }

	/// <summary>
	/// Sprite name prefix used to filter out the sprite names.
	/// This can be used, for example, to have a single atlas contain multiple animations.
	/// </summary>
	
	public string namePrefix 
	{ 
		get 
		{ 
			return mPrefix; 
		} 
		set 
		{ 
			if (mPrefix != value) 
			{ 
				mPrefix = value; 
				RebuildSpriteList(); 
			}
		} 
	}

	/// <summary>
	/// Whether the animation will loop when it reaches the end.
	/// </summary>

	public bool loop { get { return mLoop; } set { mLoop = value; } }

	/// <summary>
	/// Is the animation still playing?
	/// </summary>
	
	public bool isPlaying { get { return mActive; } }

	/// <summary>
	/// Cache the sprite component and rebuild the sprite list.
	/// </summary>

	void Start ()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		if (null != mSprite)
		{
			namePrefix = mSprite.name.TrimStart("0123456789".ToCharArray());
		}
		RebuildSpriteList();
	}

	public void Step()
	{
		if (++mIndex >= mSpriteNames.Count)
		{
			mIndex = 0;
		}

		if (mSpriteNames.Count > 0)
		{
			mSprite.spriteName = mSpriteNames[mIndex];
		}
	}

	/// <summary>
	/// Rebuild the sprite list first.
	/// </summary>

	void RebuildSpriteList ()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		
		if (mSprite != null && mSprite.atlas != null)
		{
			List<UIAtlas.Sprite> sprites = mSprite.atlas.spriteList;

			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UIAtlas.Sprite spr = sprites[i];
				if (string.IsNullOrEmpty(mPrefix) || spr.name.StartsWith(mPrefix))
				{
					mSpriteNames.Add(spr.name);
				}
			}
			mSpriteNames.Sort();
		}
	}

	/// <summary>
	/// Reset the animation to the beginning.
	/// </summary>

	public void Reset ()
	{
		mActive = true;
		mIndex = 0;
	}
}

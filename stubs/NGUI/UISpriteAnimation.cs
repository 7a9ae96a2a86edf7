// Stand-in for NGUI's UISpriteAnimation (this project's copy, with eventListener/callOnDone): steps its sprite through the atlas frames over time and, at the end of a pass, sends callOnDone to eventListener.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public GameObject eventListener;
	public string callOnDone;
	int mFPS = 30;
	string mPrefix = "";
	bool mLoop = true;
	UISprite mSprite;
	float mDelta = 0f;
	int mIndex = 0;
	bool mActive = true;
	List<string> mSpriteNames = new List<string>();

	protected void Start()
	{
		RebuildSpriteList();
	}

	void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite != null && mSprite.atlas != null)
		{
			foreach (UIAtlas.Sprite s in mSprite.atlas.spriteList)
				if (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix)) mSpriteNames.Add(s.name);
			mSpriteNames.Sort();
		}
	}

	protected void Update()
	{
		if (!mActive || mFPS <= 0) return;
		int frames = Mathf.Max(1, mSpriteNames.Count);
		mDelta += Time.deltaTime;
		float rate = 1f / mFPS;
		while (mActive && rate < mDelta)
		{
			mDelta -= rate;
			if (++mIndex >= frames)
			{
				mIndex = 0;
				if (!mLoop) mActive = false;
				if (eventListener != null && !string.IsNullOrEmpty(callOnDone)) eventListener.SendMessage(callOnDone, SendMessageOptions.DontRequireReceiver);
			}
			// NGUI also calls MakePixelPerfect on the sprite after each change; here the sprite's
			// scale stays as it was.
			if (mSprite != null && mIndex < mSpriteNames.Count) mSprite.spriteName = mSpriteNames[mIndex];
		}
	}

	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite != null && mSpriteNames.Count > 0) mSprite.spriteName = mSpriteNames[0];
	}
}

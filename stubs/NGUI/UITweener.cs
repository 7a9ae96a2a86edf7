// Stand-in for NGUI's UITweener and TweenPosition, TweenScale, TweenAlpha, TweenRotation (with this project's ResetAsForward/ResetAsBackward): they run over Time.deltaTime on the player loop and at the end call onFinished and send callWhenFinished to eventReceiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;
	float mAmountPerDelta = 1f;
	float mFactor = 0f;

	float amountPerDelta
	{
		get
		{
			float a = duration > 0f ? 1f / duration : 1000f;
			return mAmountPerDelta < 0f ? -a : a;
		}
	}

	protected void Update()
	{
		float delta = Time.deltaTime;
		// With timeScale at 0, Time.deltaTime is 0, so even an ignoreTimeScale tween stands still
		// here; NGUI measures real time for such tweens and keeps them moving while the game is
		// paused.
		if (ignoreTimeScale && Time.timeScale > 0f) delta /= Time.timeScale;
		float apd = amountPerDelta;
		mFactor += apd * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -Mathf.Abs(mAmountPerDelta);
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = Mathf.Abs(mAmountPerDelta);
			}
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); break;
			case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); break;
			case Method.EaseInOut: val = val - Mathf.Sin(2f * Mathf.PI * val) / (2f * Mathf.PI); break;
			case Method.BounceIn: val = Bounce(val); break;
			case Method.BounceOut: val = 1f - Bounce(1f - val); break;
		}
		OnUpdate(val, isFinished);
	}

	// Rises from 0 to 1 in four bounces of shrinking height.
	static float Bounce(float val)
	{
		const float n = 7.5625f;
		if (val < 1f / 2.75f) return n * val * val;
		if (val < 2f / 2.75f) { val -= 1.5f / 2.75f; return n * val * val + 0.75f; }
		if (val < 2.5f / 2.75f) { val -= 2.25f / 2.75f; return n * val * val + 0.9375f; }
		val -= 2.625f / 2.75f;
		return n * val * val + 0.984375f;
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(mAmountPerDelta) * (forward ? 1f : -1f);
		enabled = true;
	}

	public void Toggle()
	{
		mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
	}

	// Back to the end the tween starts from in its present direction.
	public void Reset()
	{
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void ResetAsForward()
	{
		mAmountPerDelta = Mathf.Abs(mAmountPerDelta);
		Reset();
	}

	public void ResetAsBackward()
	{
		mAmountPerDelta = -Mathf.Abs(mAmountPerDelta);
		Reset();
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.mAmountPerDelta);
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}
}

// Fades the widget on its object, or else every widget below it.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIWidget[] mWidgets;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mWidgets == null)
		{
			UIWidget w = GetComponent<UIWidget>();
			mWidgets = w != null ? new UIWidget[] { w } : GetComponentsInChildren<UIWidget>(true);
		}
		float a = Mathf.Lerp(from, to, factor);
		foreach (UIWidget w in mWidgets)
			if (w != null) w.alpha = a;
	}
}

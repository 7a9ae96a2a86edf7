// Stand-in for NGUI's UIButtonColor, UIButton, UIButtonScale (isStillPressed), UIButtonOffset (Init), UIButtonSound and UIButtonMessage: a press or tap the host sends tints, scales, offsets, plays or sends the button's function to its target.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	protected Color mColor;
	protected bool mInitDone;

	public Color defaultColor
	{
		get
		{
			Init();
			return mColor;
		}
		set
		{
			Init();
			mColor = value;
		}
	}

	protected void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		mColor = w != null ? w.color : Color.white;
	}

	protected void SetColor(Color c)
	{
		Init();
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w != null) w.color = c;
	}

	protected void OnPress(bool isPressed)
	{
		if (NGUITools.Live(this)) SetColor(isPressed ? pressed : defaultColor);
	}

	protected void OnHover(bool isOver)
	{
		if (NGUITools.Live(this)) SetColor(isOver ? hover : defaultColor);
	}
}

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;
	bool mEnabled = true;

	// A disabled button takes no taps: its collider, if it has one, is switched off, as NGUI does.
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			if (mEnabled == value) return;
			mEnabled = value;
			UpdateColor(value, false);
		}
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		SetColor(shouldBeEnabled ? defaultColor : disabledColor);
	}
}

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	Vector3 mScale;
	bool mInitDone;
	bool mPressed;

	public bool isStillPressed { get { return mPressed; } }

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	public void OnPress(bool isPressed)
	{
		if (!NGUITools.Live(this) && isPressed) return;
		Init();
		mPressed = isPressed;
		tweenTarget.localScale = isPressed ? Vector3.Scale(mScale, pressed) : mScale;
	}

	protected void OnDisable()
	{
		if (mInitDone && tweenTarget != null) tweenTarget.localScale = mScale;
		mPressed = false;
	}
}

public class UIButtonOffset : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(2f, -2f, 0f);
	Vector3 mPos;
	bool mInitDone;

	// Takes the target's present position as its rest position.
	public void Init()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = transform;
		mPos = tweenTarget.localPosition;
	}

	protected void OnPress(bool isPressed)
	{
		if (!NGUITools.Live(this)) return;
		if (!mInitDone) Init();
		tweenTarget.localPosition = isPressed ? mPos + pressed : mPos;
	}
}

public class UIButtonSound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;

	protected void OnClick()
	{
		if (NGUITools.Live(this)) NGUITools.PlaySound(audioClip, volume);
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	protected void OnClick()
	{
		if (trigger == Trigger.OnClick) Send();
	}

	protected void OnDoubleClick()
	{
		if (trigger == Trigger.OnDoubleClick) Send();
	}

	protected void OnPress(bool isPressed)
	{
		if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
	}

	protected void OnHover(bool isOver)
	{
		if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)) Send();
	}

	// Sends functionName, with this button's GameObject as argument, to the target (or this object), and to all its children with includeChildren.
	void Send()
	{
		if (string.IsNullOrEmpty(functionName) || !NGUITools.Live(this)) return;
		GameObject go = target != null ? target : gameObject;
		if (includeChildren)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

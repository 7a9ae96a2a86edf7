// Stand-in for NGUI's UIEventListener: its delegates fire when its GameObject gets OnClick, OnPress or OnDrag.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	/// <summary>
	/// Only three events are relayed here; NGUI's listener also relays hover, select, drop, key and
	/// others.
	/// </summary>
	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	protected void OnClick()
	{
		if (onClick != null && NGUITools.Live(this)) onClick(gameObject);
	}

	protected void OnPress(bool isPressed)
	{
		if (onPress != null && NGUITools.Live(this)) onPress(gameObject, isPressed);
	}

	protected void OnDrag(Vector2 delta)
	{
		if (onDrag != null && NGUITools.Live(this)) onDrag(gameObject, delta);
	}
}

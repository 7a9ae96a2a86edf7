/*
 * Forwards value changes from a UIScrollBar or UIFixedSpriteScrollBar on the same object as a
 * SendMessage call carrying the new value. Start takes over each bar's onChange, and changes are
 * only forwarded while this component is enabled.
 */
using UnityEngine;

/// <summary>
/// Very simple script that can be attached to a scroll bar to send a message when its value changes.
/// </summary>

public class UIScrollBarMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnChange,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnChange;
	private bool includeChildren = false;

	
	
	bool mStarted = false;
	bool mHighlighted = false;
	UIScrollBar scrollBar;
	UIFixedSpriteScrollBar fsScrollBar;

	void Start ()
	{
		mStarted = true;
		scrollBar = gameObject.GetComponent<UIScrollBar>();
		fsScrollBar = gameObject.GetComponent<UIFixedSpriteScrollBar>();

		
		if (scrollBar)
		{
			// Plain assignment replaces any onChange handler set earlier on the bar; the compiler
			// picks the overload that matches the bar's delegate type.
			scrollBar.onChange = OnScrollBarChange;
		}

		if (fsScrollBar)
		{
			fsScrollBar.onChange = OnScrollBarChange;
		}
	}

	void OnEnable()
	{
		
	}

	void OnScrollBarChange (UIScrollBar sb) { OnChange( sb.scrollValue ); }
	void OnScrollBarChange(UIFixedSpriteScrollBar sb) { OnChange(sb.scrollValue); }

	void OnChange (float newValue)
	{
		if (enabled)
		{
			Send(newValue);
		}
	}

	void Send (float newValue)
	{
		// With a null or empty function name, nothing is sent.
		if (functionName != null && functionName.Length > 0)
		{
			// A missing target falls back to this object and stays stored in the field.
			if (target == null) target = gameObject;

			if( includeChildren )
			{								
				Transform[] gameObjects = target.GetComponentsInChildren<Transform>();
				for( int i=0, imax=gameObjects.Length; i<imax; ++i) {
					Transform t = gameObjects[i];					
					t.gameObject.SendMessage(functionName, newValue, SendMessageOptions.DontRequireReceiver);
				}
			}
			else
				target.SendMessage(functionName, newValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}

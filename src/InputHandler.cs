/*
 * Turns swipe directions delivered as strings from native code into InputEvent values that the
 * game polls. Both callbacks overwrite one static slot, so only the latest unconsumed swipe
 * survives. GetInputEvent reads that slot and clears it, and it discards any queued swipe while
 * the game runs slowed down.
 */
using UnityEngine;

public class InputHandler : MonoBehaviour 
{
	private Vector2 touchStartPosition;
	
	private Ray ray;
    private RaycastHit[] hits;
    private GameObject[]  clickedGameObjects;
	
	public static InputHandler instance = null;
	
	public enum InputEvent
	{
		SwipeLeft,
		SwipeRight,
		SwipeUp,
		SwipeDown,
		TapLeft,
		TapRight,
		TapCenter,
		TiltLeft,
		TiltRight,
		None,
	}
	
	
	private bool didActionThisTouch = true;		// if this is true and we try to set an input, it'll be discarded. Set before every action
	public float centerTapPercent = 0.2f;		// percent of screen for middle of the screen
	
	public PlayerController player;
	
	/// <summary>
	/// Static so the static callback and the instance callbacks share one slot; null means no swipe
	/// is waiting.
	/// </summary>
	private static string queued_swipe = null;
	public static void onSwipe(string direction)
	{
		queued_swipe = direction;
	}
	
	public void onAndroidSwipe(string direction)
	{
		queued_swipe = direction;
	}
	
	public void  CancelInputFromIntro()
	{
		queued_swipe = null;
	}

	private void  Awake()
	{
		instance = this;
	}

	
	private void Start ()
	{
	}
	
	public InputEvent GetInputEvent()
	{
        // don't do any input until the time scale is 1.0.  This will prevent players from squandering inputs during
        // fast-forward events like game intro at the beginning of a level.
        if (Time.timeScale < 0.5f)
        {
            queued_swipe = null;
            return InputEvent.None;
        }
        
		if (queued_swipe != null)
		{
			InputEvent action = InputEvent.None;
			// Any other string falls through to None, but the slot is still cleared below, so an
			// unknown direction is consumed silently.
			if (queued_swipe == "up")
				action = InputEvent.SwipeUp;
			else if (queued_swipe == "down")
				action = InputEvent.SwipeDown;
			else if (queued_swipe == "left")
				action = InputEvent.SwipeLeft;
			else if (queued_swipe == "right")
				action = InputEvent.SwipeRight;
			
			queued_swipe = null;
			return action;
		}
		
		return InputEvent.None;
	}
}

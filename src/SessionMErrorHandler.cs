/*
 * Keeps `sessionMAvailable` and the main menu's SessionM button in step with SessionM. It listens
 * only while enabled. Error code 100 or any state other than Started turns the button off, and
 * Started turns it on.
 */
using UnityEngine;

public class SessionMErrorHandler : MonoBehaviour
{
	
	
	private void Awake()
	{
		SessionMErrorHandler.instance = this;
	}
	
	
	private void OnEnable()
	{
		SessionMEventListener.NotifySessionError += this.OnSessionMError;
		SessionMEventListener.NotifySessionStateChanged += this.OnSessionMChange;
	}
	
	
	private void OnDisable()
	{
		SessionMEventListener.NotifySessionError -= this.OnSessionMError;
		SessionMEventListener.NotifySessionStateChanged -= this.OnSessionMChange;
	}
	
	
	private void OnSessionMError(int code, string message)
	{
		UnityEngine.Debug.LogError("SESSION M ERROR " + code + ": " + message);
		if (code == 100)
		{
			this.sessionMAvailable = false;
			// The flag is stored even when no menu exists, so a menu built later can read it.
			if (NewMainMenu.instance != null)
			{
				NewMainMenu.instance.ToggleSessionM(false);
			}
		}
	}
	
	
	private void OnSessionMChange(SessionState state)
	{
		UnityEngine.Debug.Log("[SessionMErrorHandler] - OnSessionMChange - state is: " + state);
		if (state == SessionState.Started)
		{
			UnityEngine.Debug.Log("[SessionMErrorHandler] - OnSessionMChange - enable sessionM button");
			this.sessionMAvailable = true;
			if (NewMainMenu.instance != null)
			{
				NewMainMenu.instance.ToggleSessionM(true);
			}
		}
		else
		{
			UnityEngine.Debug.Log("[SessionMErrorHandler] - OnSessionMChange - disable sessionM button");
			this.sessionMAvailable = false;
			if (NewMainMenu.instance != null)
			{
				NewMainMenu.instance.ToggleSessionM(false);
			}
		}
	}
	
	
	public static SessionMErrorHandler instance;
	
	
	[HideInInspector]
	public bool sessionMAvailable;
}

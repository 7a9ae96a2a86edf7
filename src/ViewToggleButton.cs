/*
 * Keeps the first-person view setting in KeychainPrefs and syncs a UICheckbox, its target object
 * and the player's camera with it. Awake seeds the saved value if none exists, OnEnable schedules
 * Refresh, and Refresh loads the saved value into the checkbox and applies it silently.
 */
using UnityEngine;

public class ViewToggleButton : MonoBehaviour
{
	public const string VIEW_KEY = "ViewToggleButton.VIEW_KEY";
	public const int DEFAULT_VIEW = 0; // 0 = 3rd Person
	
	public GameObject target = null;
	public bool inverse = false;
	
	private void Awake()
	{
		if( !KeychainPrefs.HasKey( VIEW_KEY ) )
		{
			KeychainPrefs.SetInt( VIEW_KEY, DEFAULT_VIEW );
			KeychainPrefs.Save( false );
		}
	}
	
	private void OnEnable()
	{
		// This allows us to initialize from the saved state if we're re-entering the cockpit
		Invoke( "Refresh", 0.0f );
	}

	private void OnActivate( bool isActive )
	{
		OnActivate( isActive, true );
	}
	
	private void OnActivate( bool isActive, bool playSound )
	{
		if( playSound)
		{
			GameHud.GetInstance.PlayButtonSound();
		}

		if (target != null)
		{
			// With inverse set, the target is shown while the checkbox is unchecked.
			NGUITools.SetActive(target, inverse ? !isActive : isActive);
	
			UIPanel targetPanelRefresh = NGUITools.FindInParents<UIPanel>( target );
			if( targetPanelRefresh != null )
			{
				targetPanelRefresh.Refresh();
			}
		}
		
		if (PlayerController.GetInstance != null)
		{
			PlayerController.GetInstance.SetFirstPersonView( isActive );
		}

		// Checked saves 1 (first person), unchecked saves 0, matching DEFAULT_VIEW.
		KeychainPrefs.SetInt( VIEW_KEY, isActive ? 1 : 0 );
		KeychainPrefs.Save( false );
	}
	
	private void Refresh()
	{
		UICheckbox cb = GetComponent<UICheckbox>();
		
		if (cb != null)
		{
			// Removing before adding keeps the handler subscribed once across repeated enables.
			cb.onStateChange -= OnActivate;
			cb.onStateChange += OnActivate;
			cb.isChecked = (1 == KeychainPrefs.GetInt( VIEW_KEY, 0 ));
			OnActivate( cb.isChecked, false );
		}
		else
		{
			Debug.LogError( "ViewToggle button (" + gameObject.name + ") not attached to UICheckbox" );
		}
	}
}

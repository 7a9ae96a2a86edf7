using UnityEngine;

/// <summary>
/// Attaching this script to a widget and adding a UIEventListener will allow them to toggle the active state of an object.
/// </summary>

[AddComponentMenu("NGUI/Examples/Toggle Active")]
public class TiltToggleButton : MonoBehaviour
{
	public const string TILT_KEY = "TiltToggleButton.TILT_KEY";
	public const int DEFAULT_TILT = 0;
	/// <summary>
	/// Game object on which the panels to toggle are located.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// Whether objects will be inverted.
	/// </summary>

	public bool inverse = false;

	void Awake()
	{
		if (!KeychainPrefs.HasKey(TILT_KEY))
		{
			KeychainPrefs.SetInt(TILT_KEY, DEFAULT_TILT);
			KeychainPrefs.Save();
		}
	}
	
	void OnEnable() { Invoke("Refresh", 0f); }
	void OnActivate (bool isActive)
	{
		OnActivate(isActive, true);
	}
	
	void OnActivate (bool isActive, bool playSound)
	{
		if (playSound)
		{
			GameHud.GetInstance.PlayButtonSound ();
		}

		if (target != null)
		{
			NGUITools.SetActive(target, inverse ? !isActive : isActive);
			UIPanel panel = NGUITools.FindInParents<UIPanel>(target);
	        if (panel != null) panel.Refresh();
		}
		
		if (PlayerController.GetInstance != null)
		{
			PlayerController.GetInstance.SetTiltControls (isActive);
		}
		
		KeychainPrefs.SetInt(TILT_KEY, (isActive ? 1 : DEFAULT_TILT));
		KeychainPrefs.Save();
	}
	
	void Refresh()
	{
		UICheckbox checkbox = GetComponent<UICheckbox>();
		if(checkbox != null)
		{
			checkbox.onStateChange -= OnActivate;
			checkbox.onStateChange += OnActivate;
			checkbox.isChecked = (1 == KeychainPrefs.GetInt(TILT_KEY, DEFAULT_TILT));
			OnActivate(checkbox.isChecked, false);
		}
		else
		{
			Debug.LogError("TiltToggle button (" + gameObject.name + ") not attached to UICheckbox");
		}
	}
}

/*
 * Menu handler that shows banners, allows the back button and joins the menu stack, forwarding
 * Activate and Deactivate to a SpinnerManager on the same object, or doing nothing without one.
 */
using UnityEngine;

public class SpinnerHandler : MonoBehaviour, IMenuHandler
{
	public bool ShowBanners
	{
		get
		{
			return true;
		}
	}

	public bool CanUseBackButton
	{
		get
		{
			return true;
		}
	}

	public bool AddToMenuStack
	{
		get
		{
			return true;
		}
	}

	public void Activate()
	{
		SpinnerManager component = GetComponent<SpinnerManager>();
		if (component != null)
		{
			component.Activate(true);
		}
	}

	public void Deactivate()
	{
		SpinnerManager component = GetComponent<SpinnerManager>();
		if (component != null)
		{
			component.Deactivate();
		}
	}
}

/*
 * Menu handler whose banner setting comes from the inspector; it always allows the back button and
 * joins the menu stack, showing or hiding through a UIPanelHelper on the same object, or toggling
 * the whole object with NGUITools without one.
 */
using UnityEngine;

public class VanillaMenuHandler : MonoBehaviour, IMenuHandler
{
	public bool showBanners;

	public bool ShowBanners
	{
		get
		{
			return showBanners;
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
		UIPanelHelper component = GetComponent<UIPanelHelper>();
		if (component != null)
		{
			component.Show();
		}
		else
		{
			NGUITools.SetActive(base.gameObject, true);
		}
	}

	public void Deactivate()
	{
		UIPanelHelper component = GetComponent<UIPanelHelper>();
		if (component != null)
		{
			component.Hide();
		}
		else
		{
			NGUITools.SetActive(base.gameObject, false);
		}
	}
}

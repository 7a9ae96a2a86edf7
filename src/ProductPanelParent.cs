using UnityEngine;
using System.Collections.Generic;

public abstract class ProductPanelParent : UIPanelHelper{
	
	public OnReturn onReturnDelegate;
	public UITweener[] animatedPanelTweens = null;

    public GuiMainMenu mainMenuHandler;

    [HideInInspector]
    public List<ProductButton> productButtons;
	
	
	public delegate void OnReturn ();
	//Find the UI anchors
	UIAnchor[] anchors;
	
	//Find the UI Anchors. 
	UIAnchor[] GetAnchors ()
	{
		//Cache the anchors. They do not move so simple caching works great
		if ( anchors == null || anchors.Length == 0 )
		{
			anchors = gameObject.GetComponentsInChildren<UIAnchor>();
		}
		return anchors;
	}

	
	public override void Show() 
	{
		base.Show();
		
		// Refresh the state of each product button
		UpdateButtons();
	}
	
	public abstract void UpdateButtons();
	
	
	public void DismissPanel ()
	{
        Hide();

        if (onReturnDelegate != null)
        {
            onReturnDelegate();
        }		
	}
	
	public void OnBackClicked()
	{
		DismissPanel();
	}
}

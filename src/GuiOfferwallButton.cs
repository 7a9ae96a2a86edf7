/*
 * Button that opens the offerwall menu and refreshes its visibility whenever the offerwall manager
 * reports an availability change; on the Amazon platform it is hidden.
 */
using UnityEngine;

public class GuiOfferwallButton : MonoBehaviour {
    public GuiMenuOfferwall offerwallMenu;
    
    private void Awake()
    {
        OfferwallManager.AvailabilityChanged += OfferwallAvailabilityChanged;
        
        Refresh();
    }
    
    /// <summary>
    /// Removes the handler from the static event so it stops calling into this destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        OfferwallManager.AvailabilityChanged -= OfferwallAvailabilityChanged;
    }
    
    public void Refresh()
    {
        if (!this.gameObject.active)
        {
            NGUITools.SetActive(this.gameObject, false);
            return;
        }
        
        if (GameConstants.app_platform == "Amazon")
		{
			NGUITools.SetActive(this.gameObject, false);
		}
    }
    
    private void OnClick()
    {
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.OpenOfferwall();
    }
    
    void PanelVisibilityChanged(bool isVisible)
    {
        Refresh();
    }
    
    void OfferwallAvailabilityChanged(OfferwallManager.Availability availabilty)
    {
        Refresh();
    }
}

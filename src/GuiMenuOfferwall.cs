/*
 * Menu panel offering a video option and an offerwall option, showing only those the offerwall
 * manager reports as available. On first show it records both buttons' original positions as
 * slots, then packs the available buttons into those slots in order so no gap is left. With
 * nothing available it shows a dialog instead of the panel. Each button opens its offer type and
 * returns to the previous menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiMenuOfferwall : UIPanelHelper
{   
    public GameObject VideoButton;
    public GameObject OffersButton;
    
    private bool initialized = false;
    /// <summary>
    /// Slot 0 holds the video button's original position, slot 1 the offers button's.
    /// </summary>
    private List<Vector3> buttonPositions;
    
    private void Initialize()
    {
        buttonPositions = new List<Vector3>();
        buttonPositions.Add(VideoButton.transform.localPosition);
        buttonPositions.Add(OffersButton.transform.localPosition);
        
        initialized = true;
    }
    
    public override void Show()
    {
        if (!this.initialized) this.Initialize();
        
        OfferwallManager.Availability availability = OfferwallManager.GetAvailability();
        if (availability == OfferwallManager.Availability.None)
        {
            GameHud.GetInstance.dialog.ShowOk("Offerwalls Unavailable", "We have no offers for you at this time", "OK", JustNotHappening, false, false, false);
            return;
        }
        
        base.Show();
        
        List<GameObject> availableOffers = new List<GameObject>(2);
        if (OfferwallManager.AvailabilityContainsOfferType(availability, OfferwallManager.OfferType.Video))
            availableOffers.Add(VideoButton);
        else NGUITools.SetActive(VideoButton, false);
        
        if (OfferwallManager.AvailabilityContainsOfferType(availability, OfferwallManager.OfferType.Offerwall))
            availableOffers.Add(OffersButton);
        else NGUITools.SetActive(OffersButton, false);
        
        // For example, if only the offerwall is available, the offers button moves into slot 0,
        // the video button's former spot.
        int i = 0;
        foreach (GameObject offer in availableOffers)
        {
            offer.transform.localPosition = this.buttonPositions[i];
            i++;
        }
    }
    
    /// <summary>
    /// Callback for the dialog's OK button, leaving a menu that was never shown.
    /// </summary>
    void JustNotHappening()
    {        
        MenuManager.Instance.GoBack();
    }
    
    public void OnVideosClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        OfferwallManager.Show(OfferwallManager.OfferType.Video);
        MenuManager.Instance.GoBack();
    }
    
    public void OnOffersClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        OfferwallManager.Show(OfferwallManager.OfferType.Offerwall);
        MenuManager.Instance.GoBack();
    }
    
    public void OnCancelClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.GoBack();
    }
}

/*
 * Implements the banner interface on iOS by logging only. CreateBanner fetches and logs the MoPub
 * banner ID, and the ad event handlers write a log line, with only the loaded event forwarded to
 * BrinerexBannerManager.
 */
using UnityEngine;
using TelmeTra;


public class BrinerexIOSGoogleBannerImpl : MonoBehaviour, IBrinerexBannerImpl
{
	public BrinerexIOSGoogleBannerImpl ()
	{

	}

	public void DoInitialization()
	{

	}
		
	public void CreateBanner(bool top = true)
	{
		bool isTablet;
		// Screen.currentResolution appears only in ApiKeys' log line; the tablet decision comes
		// from Screen.width and Screen.dpi.
		string openUDID = ApiKeys.Instance.MOPUB_BANNER_ID(Screen.currentResolution, out isTablet);
		Debug.Log("BrinerexInterstitialManager - Using mopub banner ad unit id: " + openUDID);

	}

	public void DestroyBanner() 
	{

	}

	// Hides or shows the banner.
	public void SetBannerVisible(bool visible) 
	{

	}

	public void onAdLoadedEvent()
	{
		Debug.Log("BrinerexInterstitialManager - mopub onAdLoadedEvent: ");
		BrinerexBannerManager.OnAdLoaded();
	}
	
	public void onAdFailedEvent() 
	{
		Debug.Log("BrinerexInterstitialManager - mopub onAdFailedEvent: ");
	}
	
	public void onAdClickedEvent() 
	{
		Debug.Log("BrinerexInterstitialManager - mopub onAdClickedEvent: ");
	}
	
	public void onAdExpandedEvent() 
	{
		Debug.Log("BrinerexInterstitialManager - mopub onAdExpandedEvent: ");
	}
	
	public void onAdCollapsedEvent() 
	{
		Debug.Log("BrinerexInterstitialManager - mopub onAdCollapsedEvent: ");
	}
}

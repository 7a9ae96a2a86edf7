/*
 * Persistent singleton that keeps one MoPub interstitial loaded. Init subscribes to MoPubManager's
 * interstitial events, resolves the ad unit ID, waits two frames and makes the first request. Two
 * flags shared by all methods drive the cycle: mopubInterstitialRequestPending while a load is in
 * flight, and mopubInterstitialReady once it fills. ShowInterstitial uses up the ready ad. A
 * failure clears both flags and re-requests after 20 seconds, while a dismissal clears them and
 * re-requests at once, so an ad is normally being fetched or held. Requests and fills go to Yerdy
 * only when the device has connectivity.
 */
using UnityEngine;
using System.Collections;

public class BrinerexInterstitialManager : MonoBehaviour
{
	private const string MoPubYerdyName = "MoPubInterstitial";
	public static BrinerexInterstitialManager instance;
	
	private bool mopubInterstitialReady = false;
	private bool mopubInterstitialRequestPending = false;

	private string unitID = string.Empty;


	private void Awake()
	{
		// A second copy destroys its own GameObject and returns before claiming instance, so the
		// first manager and its event subscriptions stay the only ones.
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
			
		instance = this;
		// Kept across scene loads, so the loaded ad and the event subscriptions persist.
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		StartCoroutine (Init ());
	}

	private IEnumerator Init()
	{
		MoPubManager.onInterstitialLoadedEvent += onInterstitialLoaded;
		MoPubManager.onInterstitialFailedEvent += onInterstitialFailed;
		MoPubManager.onInterstitialShownEvent += onInterstitialShown;
		MoPubManager.onInterstitialClickedEvent += onInterstitialClicked;
		MoPubManager.onInterstitialDismissedEvent += onInterstitialDismissed;


		// unitID must be set before RequestInterstitial runs, because every request and show uses
		// it; it depends on the current screen resolution.
		unitID = ApiKeys.Instance.MOPUB_INTERSTITIAL_ID (Screen.currentResolution);
		
		yield return null;
		yield return null;
		
		RequestInterstitial();
	}


	public bool HasInterstitial ()
	{
		return mopubInterstitialReady;
	}

	public void RequestInterstitial ()
	{
		// Two guards keep at most one request in flight: a loaded ad or a pending request turns
		// the call into a logged no-op.
		if (mopubInterstitialReady) {
			Debug.Log ("BrinerexInterstitialManager - mopub ad already loaded, canceling request ");
			return;
		}

		if (mopubInterstitialRequestPending) {
			Debug.Log ("BrinerexInterstitialManager - mopub ad request still pending ");
			return;
		}

		Debug.Log("BrinerexInterstitialManager - Using mopub interstitial ad unit id: " + unitID);
		MoPub.requestInterstitialAd(unitID);
		// Cleared again only by the loaded callback, RetryRequest or the dismissal handler.
		mopubInterstitialRequestPending = true;
		LogAdRequest(MoPubYerdyName);
	}

	public bool ShowInterstitial()
	{
		if (mopubInterstitialReady)
		{
			Debug.LogError("BrinerexInterstitialManager - Showing interstitial...");
			MoPub.showInterstitialAd(unitID);
			// The ad is used up when shown; the next load starts on dismissal, so HasInterstitial
			// is false in between.
			mopubInterstitialReady = false;
			return true;
		}
		else
		{
			Debug.LogError("BrinerexInterstitialManager - Trying to show interstitial but it is not ready");
			return false;
		}
	}

	private void RetryRequest()
	{
		// Both flags must be cleared first, or the delayed RequestInterstitial would hit a guard
		// and return without requesting.
		mopubInterstitialReady = false;
		mopubInterstitialRequestPending = false;
		StartCoroutine (WaitAndRetry ());
	}

	private IEnumerator WaitAndRetry ()
	{
		// for some reason, mopub will get an onInterstitialFailed
		// immediately after loading, which cancels all succeeding ad
		// requests for some reason. Until we can fix, just apply this
		// retry routine
		Debug.Log("BrinerexInterstitialManager - wait 20 before mopub interstitial request... ");
		yield return new WaitForSeconds (20f);
		Debug.Log("BrinerexInterstitialManager - request mopub interstitial now... ");
		RequestInterstitial ();
	}

	// -- interstitial events

	public void onInterstitialLoaded() {
		Debug.Log("BrinerexInterstitialManager - mopub onInterstitialLoaded: ");
		// A fill counts only while a request is pending, so a stray or repeated load event neither
		// sets the ready flag nor logs a second fill.
		if (mopubInterstitialRequestPending) {
			mopubInterstitialReady = true;
			mopubInterstitialRequestPending = false;
			LogAdFill (MoPubYerdyName);
		}
	}
	public void onInterstitialFailed() {
		Debug.Log("BrinerexInterstitialManager - mopub onInterstitialFailed: ");
		RetryRequest ();
	}
	public void onInterstitialShown() {
		Debug.Log("BrinerexInterstitialManager - mopub onInterstitialShown: ");
	}
	public void onInterstitialClicked() {
		Debug.Log("BrinerexInterstitialManager - mopub onInterstitialClicked: ");
	}
	public void onInterstitialDismissed() {
		Debug.Log("BrinerexInterstitialManager - mopub onInterstitialDismissed: ");
		// The flags are reset before requesting so that the guards in RequestInterstitial do not
		// block the new load.
		mopubInterstitialReady = false;
		mopubInterstitialRequestPending = false;
		RequestInterstitial ();
	}

	private void LogAdRequest(string networkName)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)  // if there is internet connection
		{ 
			Yerdy.LogAdRequest(networkName);
		}
	}
	
	private void LogAdFill(string networkName)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)  // if there is internet connection
		{ 
			Yerdy.LogAdFill(networkName);
		}
	}
} 

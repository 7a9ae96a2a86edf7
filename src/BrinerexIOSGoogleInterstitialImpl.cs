/*
 * Implements IBrinerexInterstitialImpl for MoPub by tracking two flags, one for a ready ad and one
 * for a pending request. RequestInterstitial marks a request as pending and logs it to Yerdy. The
 * public on* callbacks set or clear the flags and log fills. HasInterstitial and ShowInterstitial
 * always return false, so callers of the interface never get an ad shown through this type.
 */
using UnityEngine;
using System.Collections;

public class BrinerexIOSGoogleInterstitialImpl : MonoBehaviour, IBrinerexInterstitialImpl
	{
		private const string MoPubYerdyName = "MoPubInterstitial";

		/// <summary>
		/// Set only by onInterstitialLoaded and cleared only by onInterstitialFailed; while it is
		/// true, RequestInterstitial returns early.
		/// </summary>
		private bool mopubInterstitialReady = false;
		/// <summary>
		/// Marks a request in flight; onInterstitialLoaded and onInterstitialFailed clear it.
		/// </summary>
		private bool mopubInterstitialRequestPending = false;
		private bool applovinRequestPending = false;

		public void DoInitialization()
		{
			
		}

		public void RequestInterstitial ()
		{
			// Returns early when an ad is ready or a request is pending, so at most one request is
			// logged per cycle.
			if (mopubInterstitialReady) {
				Debug.Log ("BrinerexInterstitialManager - mopub ad already loaded, canceling request ");
				return;
			}

			if (mopubInterstitialRequestPending) {
				Debug.Log ("BrinerexInterstitialManager - mopub ad request still pending ");
				return;
			}

			// Set before any result arrives, which lets onInterstitialLoaded accept the next
			// loaded event.
			mopubInterstitialRequestPending = true;

			// The ad unit ID depends on the current screen resolution.
			var unitID = ApiKeys.Instance.MOPUB_INTERSTITIAL_ID (Screen.currentResolution);


			Debug.Log("BrinerexInterstitialManager - Using mopub interstitial ad unit id: " + unitID);
			LogAdRequest(MoPubYerdyName);
		}

		public bool HasInterstitial ()
		{
			return false;
		}

		public bool ShowInterstitial()
		{
			return false;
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

		private IEnumerator WaitAndRetry ()
		{
			Debug.Log("BrinerexInterstitialManager - wait 20 before mopub interstitial request... ");
			yield return new WaitForSeconds (30f);
			Debug.Log("BrinerexInterstitialManager - request mopub interstitial now... ");
			RequestInterstitial ();
		}

		// -- interstitial events

		public void onInterstitialLoaded() {

			// A loaded event with no pending request is ignored, so a fill is never logged twice
			// for one request.
			if (mopubInterstitialRequestPending) {
				Debug.Log ("BrinerexInterstitialManager - mopub onInterstitialLoaded: ");
				mopubInterstitialReady = true;
				mopubInterstitialRequestPending = false;
				LogAdFill (MoPubYerdyName);
			}
		}
		public void onInterstitialFailed() {
			Debug.Log("BrinerexInterstitialManager - mopub onInterstitialFailed: ");
			// Clears both flags so that a later RequestInterstitial passes its guards.
			mopubInterstitialReady = false;
			mopubInterstitialRequestPending = false;
			StartCoroutine (WaitAndRetry ());
		}
		public void onInterstitialShown() {
			Debug.Log("BrinerexInterstitialManager - mopub onInterstitialShown: ");
		}
		public void onInterstitialClicked() {
			Debug.Log("BrinerexInterstitialManager - mopub onInterstitialClicked: ");
		}
		public void onInterstitialDismissed() {
			Debug.Log("BrinerexInterstitialManager - mopub onInterstitialDismissed: ");
			// A dismissal starts the next request cycle.
			RequestInterstitial ();
		}	
	}

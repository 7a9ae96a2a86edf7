/*
 * Wraps Amazon A9 interstitials behind IBrinerexInterstitialImpl. DoInitialization subscribes to
 * the A9 listener events, RequestInterstitial starts one load at a time, and the loaded, failed
 * and dismissed callbacks set two shared flags that HasInterstitial and ShowInterstitial read.
 * isRequestingAmazonAd stops overlapping loads and makes the callbacks ignore events when no
 * request is outstanding; isAmazonAdLoaded marks a ready ad and is cleared as soon as that ad is
 * shown. A dismissal requests the next ad, so the load-show-dismiss cycle continues once the
 * handlers are attached. Requests and fills are reported to Yerdy only while the device has
 * connectivity.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Brinerex amazon interstitial impl contains implementations/wrappers of ads methods from different ad networks
/// </summary>
public class BrinerexAmazonInterstitialImpl : MonoBehaviour, IBrinerexInterstitialImpl
{
    private const string ChartboostYerdyName = "ChartboostInterstitial";
    private const string A9YerdyName = "AmazonA9Interstitial";
    private const string LastNetworkPrefsKey = "BrinerexAmazonInterstitialImpl.LastNetwork";

    private const string NameChartboost = "Chartboost";
    private const string NameAmazonA9 = "AmazonA9";

    /// <summary>
    /// Set when a load starts and cleared by either the loaded or the failed callback; while it is
    /// true, no second load is issued.
    /// </summary>
    private bool isRequestingAmazonAd = false;
    private bool isAmazonAdLoaded = false;

    /// <summary>
    /// determines whether we successfully entered api keys; chartboost ads are turned off
    /// </summary>
    /// <returns>always <c>false</c>.</returns>
    private bool AreChartboostApiKeysSetup()
    {
        return false;
    }

    /// <summary>
    /// determines whether we successfully entered api keys
    /// </summary>
    /// <returns><c>true</c> if apikeys setup; otherwise, <c>false</c>.</returns>
    private bool AreA9ApiKeysSetup()
    {
        // A9 counts as configured whenever its key is non-null and non-empty; every request,
        // readiness check and show is gated on this.
        return (!string.IsNullOrEmpty(ApiKeys.Instance.A9_KEY_AMAZON));
    }

    public void DoInitialization()
    {
        AmazonAdListener.InterstitialAdLoaded += AmazonInterstitialAdLoaded;
        AmazonAdListener.InterstitialFailedToLoadAd += AmazonInterstitialFailedToLoadAd;
        AmazonAdListener.InterstitialAdDismissed += AmazonInterstitialAdDismissed;

        // Each call adds the handlers again, so calling DoInitialization twice would run every
        // callback twice per event.
        A9Initialization.EnsureInitialized();
    }

    public void RequestInterstitial()
    {
        // The Chartboost check always returns false, so this only logs a warning and the request
        // still goes on to A9.
        if (!AreChartboostApiKeysSetup())
        {
            Debug.LogWarning("TelmeTra - ignoring chartboost, no keys setup");
        }

        if (AreA9ApiKeysSetup())
        {
            // Skips the load if an ad is already waiting or a load is in flight, so repeated calls
            // issue at most one load.
            if (!isAmazonAdLoaded && !isRequestingAmazonAd)
            {
                AmazonAds.loadInterstitialAd(10000);
                LogAdRequest(A9YerdyName);
                isRequestingAmazonAd = true;
            }
        }
        else
        {
            Debug.LogWarning("TelmeTra - ignoring A9, no keys setup");
        }
    }

    public bool HasInterstitial()
    {
        return AreA9ApiKeysSetup() && isAmazonAdLoaded;
    }

    public bool ShowInterstitial()
    {
        // Only A9 is tried; false means no ad was ready and nothing was shown.
        if (AttemptAmazon())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Helper method to return the serialized order.
    /// 
    /// This order has an optional round robin element.  If round robin is selected,
    /// then we keep track of the last sucessful order item via PlayerPrefs.
    /// </summary>
    /// <returns>The order.</returns>
    private IEnumerable<string> GetOrder()
    {
        var parseAdsService = ParseAdsService.GetInstance;

        var roundRobin = parseAdsService.GetSetting<bool>(true, "InterstitialSettings", "Amazon", "RoundRobin");
        var order = parseAdsService.GetListSetting<string>(
            new List<string>() { NameAmazonA9 }
            , "InterstitialSettings", "Amazon", "Order"
        );

        if (roundRobin)
        {
            var lastSuccessfulNetwork = PlayerPrefs.GetString(LastNetworkPrefsKey, string.Empty);
            // IndexOf returns -1 when no name was stored or the stored name is not in the list,
            // and the configured order is then returned unchanged.
            var lastIndex = order.IndexOf(lastSuccessfulNetwork);

            if (lastIndex >= 0)
            {
                // Rotates the list so the network after the last success comes first and the last
                // success moves to the end; for example, order [A, B, C] with last success B gives
                // [C, A, B].
                var roundRobinOrder = new List<string>();

                for (int i = lastIndex + 1; i < order.Count; i++)
                {
                    roundRobinOrder.Add(order[i]);
                }

                for (int i = 0; i <= lastIndex; i++)
                {
                    roundRobinOrder.Add(order[i]);
                }

                return roundRobinOrder;
            }
            else
            {
                return order;
            }
        }
        else
        {
            return order;
        }
    }

    #region amazon A9 logic

    private bool AttemptAmazon()
    {
        if (AreA9ApiKeysSetup() && isAmazonAdLoaded)
        {
            AmazonAds.showInterstitialAd();

            // Cleared right away, so HasInterstitial reports false until the dismissal triggers a
            // new load and it fills.
            isAmazonAdLoaded = false;

            // Records A9 as the last network that succeeded; GetOrder reads this key to rotate the
            // order.
            PlayerPrefs.SetString(LastNetworkPrefsKey, NameAmazonA9);

            return true;
        }
        else
        {
            return false;
        }
    }

    void AmazonInterstitialAdLoaded (string s)
    {
        // A loaded event with no outstanding request is ignored, so a fill is logged at most once
        // per request.
        if (isRequestingAmazonAd)
        {
            isAmazonAdLoaded = true;
            isRequestingAmazonAd = false;
            LogAdFill(A9YerdyName);
        }
	}

	void AmazonInterstitialFailedToLoadAd (string s)
	{
		if (isRequestingAmazonAd)
        {
            // Clearing both flags lets the next RequestInterstitial start a fresh load; no retry
            // is scheduled here.
            isAmazonAdLoaded = false;
            isRequestingAmazonAd = false;
            Debug.Log("Amazon A9 failed to load interstitial - " + s);
        }
	}

	void AmazonInterstitialAdDismissed (string s)
	{
		// Each dismissal immediately starts loading the next ad.
		RequestInterstitial ();
	}
	
	#endregion
	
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

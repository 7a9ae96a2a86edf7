// Stand-in for Amazon's A9 mobile ads (AmazonAds, AmazonAdListener, A9Initialization): no fill, every interstitial load answers InterstitialFailedToLoadAd.
using System;
using UnityEngine;

public static class A9Initialization
{
	public static void EnsureInitialized()
	{
		Debug.Log("Amazon A9: initialized");
	}
}

public static class AmazonAdListener
{
#pragma warning disable 0067
	public static event Action<string> InterstitialAdLoaded;
	public static event Action<string> InterstitialAdDismissed;
#pragma warning restore 0067
	public static event Action<string> InterstitialFailedToLoadAd;

	internal static void RaiseFailedToLoad(string reason)
	{
		if (InterstitialFailedToLoadAd != null)
		{
			InterstitialFailedToLoadAd(reason);
		}
	}
}

public static class AmazonAds
{
	public static void loadInterstitialAd(int timeout)
	{
		SdkDispatch.Later(() => AmazonAdListener.RaiseFailedToLoad("No Fill"));
	}

	public static bool showInterstitialAd()
	{
		Debug.Log("Amazon A9: no interstitial is loaded");
		return false;
	}
}

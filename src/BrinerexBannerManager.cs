/*
 * Receives the banner implementations' fill events. Each loaded banner is a fill for the MoPub
 * banner unit and, like the interstitial fills, is logged to Yerdy only while the device is online.
 */
using UnityEngine;

public static class BrinerexBannerManager
{
	private const string MoPubYerdyName = "MoPubBanner";

	public static void OnAdLoaded()
	{
		Debug.Log("BrinerexBannerManager - banner loaded");
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			Yerdy.LogAdFill(MoPubYerdyName);
		}
	}
}

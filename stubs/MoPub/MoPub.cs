// Stand-in for the MoPub SDK (MoPub, MoPubManager): no fill, every interstitial or rewarded-video request answers with its failed event on the next frame.
using System;
using UnityEngine;

public static class MoPub
{
	public static void initializeRewardedVideo()
	{
		Debug.Log("MoPub: rewarded video initialized");
	}

	public static void requestRewardedVideo(string adUnitId)
	{
		SdkDispatch.Later(() => MoPubManager.RewardedVideoFailed(adUnitId));
	}

	public static void showRewardedVideo(string adUnitId)
	{
		SdkDispatch.Later(() => MoPubManager.RewardedVideoFailedToPlay(adUnitId));
	}

	public static void requestInterstitialAd(string adUnitId)
	{
		SdkDispatch.Later(MoPubManager.InterstitialFailed);
	}

	public static void showInterstitialAd(string adUnitId)
	{
		Debug.Log("MoPub: no interstitial loaded for " + adUnitId);
	}
}

public static class MoPubManager
{
	public class RewardedVideoData
	{
		public string adUnitId { get; private set; }
		public float amount { get; private set; }
	}

#pragma warning disable 0067
	/// <summary>
	/// This stub never raises the events from here through onInterstitialDismissedEvent, whereas
	/// the MoPub SDK raises them as ads load, expire, reward, show, get clicked and close.
	/// </summary>
	public static event Action<string> onRewardedVideoLoadedEvent;
	public static event Action<string> onRewardedVideoExpiredEvent;
	public static event Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;
	public static event Action<string> onRewardedVideoClosedEvent;
	public static event Action<string> onRewardedVideoShownEvent;
	public static event Action onInterstitialLoadedEvent;
	public static event Action onInterstitialShownEvent;
	public static event Action onInterstitialClickedEvent;
	public static event Action onInterstitialDismissedEvent;
#pragma warning restore 0067
	public static event Action<string> onRewardedVideoFailedEvent;
	public static event Action<string> onRewardedVideoFailedToPlayEvent;
	public static event Action onInterstitialFailedEvent;

	internal static void RewardedVideoFailed(string adUnitId)
	{
		Debug.Log("MoPub: no rewarded video fill for " + adUnitId);
		if (onRewardedVideoFailedEvent != null)
		{
			onRewardedVideoFailedEvent("No fill");
		}
	}

	internal static void RewardedVideoFailedToPlay(string adUnitId)
	{
		if (onRewardedVideoFailedToPlayEvent != null)
		{
			onRewardedVideoFailedToPlayEvent("No video loaded for " + adUnitId);
		}
	}

	internal static void InterstitialFailed()
	{
		if (onInterstitialFailedEvent != null)
		{
			onInterstitialFailedEvent();
		}
	}
}

/*
 * Holds the ad and analytics keys as a ScriptableObject asset loaded from Resources, and returns
 * the key that fits the running platform and device class. Callers go through the cached Instance
 * and then ask one of the ID methods. The banner and interstitial lookups first run IS_TABLET,
 * which compares the screen's pixel width with a leaderboard width scaled by Screen.dpi. Every
 * platform other than IOS gets the Android MoPub keys, while Flurry has a separate Amazon key.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using TelmeTra;


public class ApiKeys : ScriptableObject
{
	/// <summary>
	/// Name given to Resources.Load, so the asset must sit under a Resources folder with this name.
	/// </summary>
	public const string ResourceName = "TelmeTraApiKeys";

	/// <summary>
	/// Cached asset shared by all callers, filled on the first Instance access.
	/// </summary>
	private static ApiKeys instance;

	/// <summary>
	/// Serialized fields edited in the asset; each stays empty unless the asset sets it, and the
	/// lookup methods return them unchanged.
	/// </summary>
	public string MOPUB_INTERSTITIAL_TABLET_ANDROID = string.Empty;
	public string MOPUB_INTERSTITIAL_PHONE_ANDROID = string.Empty;
	public string MOPUB_REWARDED_ANDROID = string.Empty;
	public string MOPUB_BANNER_PHONE_ANDROID = string.Empty;
	public string MOPUB_BANNER_TABLET_ANDROID = string.Empty;
	public string MOPUB_INTERSTITIAL_TABLET_IOS = string.Empty;
	public string MOPUB_INTERSTITIAL_PHONE_IOS = string.Empty;
	public string MOPUB_REWARDED_IOS = string.Empty;
	public string MOPUB_BANNER_PHONE_IOS = string.Empty;
	public string MOPUB_BANNER_TABLET_IOS = string.Empty;
	public string FLURRY_KEY_GOOGLE = string.Empty;
	public string FLURRY_KEY_AMAZON = string.Empty;
	public string FLURRY_KEY_IOS = string.Empty;
	public string GOOGLE_CONVERSION_ID_IOS = string.Empty;
	public string GOOGLE_CONVERSION_LABEL_IOS = string.Empty;
	public string A9_KEY_AMAZON = string.Empty;
	public string AARKI_CLIENT_SECURITY_KEY_ANDROID = string.Empty;
	public string AARKI_OFFERWALL_PLACEMENT_ID_ANDROID = string.Empty;

	/// <summary>
	/// While true, every ID lookup logs which unit it returns.
	/// </summary>
	private static bool debug = true;
	/// <summary>
	/// Conversion used below: pixels = dpi * dp / DP.
	/// </summary>
	private const float DP = 160.0f;
	private const float BANNER_WIDTH = 728.0f;
	private const float ALLOWED_CUTOFF = 80.0f;

	public static ApiKeys Instance 
	{
		get 
		{
			// Loads only once, and later calls return the cached object. If the asset is missing,
			// an empty instance is created after the error, so callers get empty strings rather
			// than null.
			if(instance == null)
			{
				instance = Resources.Load(ResourceName) as ApiKeys;
				if(instance == null)
				{
					Debug.LogError("Failed to load TelmeTraApiKeys Asset!  Please make sure you've configured TelmeTra!");
					instance = ScriptableObject.CreateInstance<ApiKeys>();
				}
			}
			return instance;
		}
	}

	//https://www.mopub.com/docs/ios/basic-integration
	private static bool IS_TABLET()
	{
		float pixelsPerInch = Screen.dpi;
		if(pixelsPerInch <= 0.0f)
			return false;
		float rawScreenWidth = Screen.width;

		// We need to utilize the screen's supported dpi in order to find out the pixels we need given the dp of
		// our banner.  The dpi describes dots per inch, and inches don't exist in code-land, so we convert to inches;
		// then, once we have the inches, we get the values from code-land and use THOSE to figure out pixel resolutions...
		float rawBannerWidth = pixelsPerInch * BANNER_WIDTH / DP;
		float rawAllowedCutoff = pixelsPerInch * ALLOWED_CUTOFF / DP;

		Debug.Log("rawScreenWidth: " + rawScreenWidth + 
			"\nrawBannerWidth: " + rawBannerWidth + 
			"\nrawAllowedCutoff: " + rawAllowedCutoff);

		// Example at 320 dpi: banner 1456 px, cutoff 160 px, threshold 1456 - 320 = 1136, so a
		// 1536-px-wide screen counts as a tablet and a 1080-px one does not. If Screen.dpi reads
		// 0 or less, the device is treated as a phone.
		return rawScreenWidth >= rawBannerWidth - (rawAllowedCutoff * 2.0);
	}

	/// <summary>
	/// isTablet is set on both paths so the caller can size the banner; screenRes only feeds the
	/// log text.
	/// </summary>
	public string MOPUB_BANNER_ID(Resolution screenRes, out bool isTablet)
	{
		if( IS_TABLET() ) // tablet 728 pix wide... but this is to weird to find because we're talking dots per inch!
		{
			isTablet = true;
			if(debug)
			{
				Debug.Log("Returning " + TelmeTraPlatform.currentPlatform + " tablet leaderboard ad unit id, screen res height: " + screenRes.height);
			}

			// Every platform other than IOS, Amazon included, takes the Android ID.
			if( TelmeTraPlatform.currentPlatform == Platform.IOS )
				return MOPUB_BANNER_TABLET_IOS;
			else
				return MOPUB_BANNER_TABLET_ANDROID;
		}
		else // phone 320x50
		{
			isTablet = false;
			if(debug)
			{
				Debug.Log("Returning " + TelmeTraPlatform.currentPlatform + " phone banner ad unit id, screen res height: " + screenRes.height);
			}

			if( TelmeTraPlatform.currentPlatform == Platform.IOS )
				return MOPUB_BANNER_PHONE_IOS;
			else
				return MOPUB_BANNER_PHONE_ANDROID;
		}
	}

	public string MOPUB_INTERSTITIAL_ID(Resolution screenRes)
	{
		if( IS_TABLET() )
		{
			if(debug)
			{
				Debug.Log("Returning " + TelmeTraPlatform.currentPlatform + " tablet interstitial ad unit id, screen res height: " + screenRes.height);
			}

			if( TelmeTraPlatform.currentPlatform == Platform.IOS )
				return MOPUB_INTERSTITIAL_TABLET_IOS;
			else
				return MOPUB_INTERSTITIAL_TABLET_ANDROID;
		}
		else
		{
			if(debug)
			{
				Debug.Log("Returning " + TelmeTraPlatform.currentPlatform + " phone interstitial ad unit id, screen res height: " + screenRes.height);
			}

			if( TelmeTraPlatform.currentPlatform == Platform.IOS )
				return MOPUB_INTERSTITIAL_PHONE_IOS;
			else
				return MOPUB_INTERSTITIAL_PHONE_ANDROID;
		}
	}

	/// <summary>
	/// No tablet check here, so there is one rewarded ID per platform.
	/// </summary>
	public string MOPUB_REWARDED_ID(Resolution screenRes)
	{
		if(debug)
		{
			Debug.Log("Returning " + TelmeTraPlatform.currentPlatform + " rewarded video ad unit id, screen res height: " + screenRes.height);
		}

		if( TelmeTraPlatform.currentPlatform == Platform.IOS )
			return MOPUB_REWARDED_IOS;
		else
			return MOPUB_REWARDED_ANDROID;
	}

	/// <summary>
	/// Amazon gets its own key, and every other non-IOS platform falls back to the Google key.
	/// </summary>
	public string FLURRY_KEY()
	{
		if( TelmeTraPlatform.currentPlatform == Platform.IOS )
			return FLURRY_KEY_IOS;
		else if( TelmeTraPlatform.currentPlatform == Platform.AMAZON )
			return FLURRY_KEY_AMAZON;
		else 
			return FLURRY_KEY_GOOGLE;
	}
}

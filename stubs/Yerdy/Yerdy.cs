// Stand-in for the Yerdy SDK (Yerdy, YerdyCallbacks, namespace Frameworks.Yerdy): analytics and progression are logged, pull messages never have content, the Google licence check always refuses.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Yerdy
{
	public enum LogLevel
	{
		YRDSilent,
		YRDError,
		YRDWarn,
		YRDInfo,
		YRDDebug,
		YRDVerbose
	}

	public enum AndroidPlatform
	{
		YRDAndroidPlatformGoogle,
		YRDAndroidPlatformAmazon
	}

	static LogLevel level = LogLevel.YRDError;

	static void Log(string message)
	{
		Debug.Log("Yerdy: " + message);
	}

	public static void SetLogLevel(LogLevel logLevel)
	{
		// Only Init reads this level here; every other call logs whatever level is set, whereas
		// the SDK's own logging follows it.
		level = logLevel;
	}

	public static void Init(string publisherKey, string currency1, string currency2, string currency3, string currency4, string currency5, string currency6)
	{
		if (level >= LogLevel.YRDInfo)
		{
			List<string> currencies = new List<string>();
			foreach (string currency in new[] { currency1, currency2, currency3, currency4, currency5, currency6 })
			{
				if (!string.IsNullOrEmpty(currency))
				{
					currencies.Add(currency);
				}
			}
			Log("started, currencies " + string.Join(", ", currencies));
		}
		SdkDispatch.Later(YerdyCallbacks.RaiseConnected);
	}

	public static void ConfigureGoogleLVL(string publicKey)
	{
		Log("Google licence check: not licensed (the licence server refuses this device)");
	}

	public static void SetAndroidPlatform(AndroidPlatform platform)
	{
		Log("platform " + platform);
	}

	public static void SetFeatureUseLevels(int usesForNovice, int usesForAmateur, int usesForMaster)
	{
		Log("feature use levels " + usesForNovice + "/" + usesForAmateur + "/" + usesForMaster);
	}

	public static void SetUserAsPreYerdy(Dictionary<string, int> existingCurrency)
	{
		Log("pre-existing user, currency " + Describe(existingCurrency));
	}

	public static bool IsPremiumUser()
	{
		return false;
	}

	/// <summary>
	/// No placement ever has a message in this stub, while the SDK answers from messages its server
	/// has sent.
	/// </summary>
	public static bool IsMessageAvailable(string placement)
	{
		return false;
	}

	public static bool ShowMessage(string placement)
	{
		Log("no message for placement " + placement);
		return false;
	}

	public static void LogAdRequest(string adNetworkName)
	{
		Log("ad request " + adNetworkName);
	}

	public static void LogAdFill(string adNetworkName)
	{
		Log("ad fill " + adNetworkName);
	}

	public static void EarnedCurrency(string currency, int amount)
	{
		Log("earned " + amount + " " + currency);
	}

	public static void PurchasedItem(string itemName, string currency, int amount, bool onSale)
	{
		Log("purchased " + itemName + " for " + amount + " " + currency + (onSale ? " (on sale)" : string.Empty));
	}

	public static void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		Log("event " + eventName + " " + Describe(parameters));
	}

	public static void LogFeatureUse(string feature)
	{
		Log("feature use " + feature);
	}

	public static void StartPlayerProgression(string category, string milestone)
	{
		Log("progression " + category + " started at " + milestone);
	}

	public static void LogPlayerProgression(string category, string milestone)
	{
		Log("progression " + category + " reached " + milestone);
	}

	static string Describe<T>(Dictionary<string, T> values)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, T> pair in values)
		{
			pairs.Add(pair.Key + "=" + pair.Value);
		}
		return "{" + string.Join(", ", pairs) + "}";
	}
}

public static class YerdyCallbacks
{
#pragma warning disable 0067
	/// <summary>
	/// Of these, only YerdyConnected is ever raised here, from Init; the SDK also raises the others
	/// when a shown message is acted on.
	/// </summary>
	public static event Action YerdyConnected;
	public static event Action<string> HandleInAppPurchase;
	public static event Action<string> HandleNavigation;
	public static event Action<Dictionary<string, int>> HandleRewards;
	public static event Action<string> DidDismissMessage;
#pragma warning restore 0067

	internal static void RaiseConnected()
	{
		if (YerdyConnected != null)
		{
			YerdyConnected();
		}
	}
}

namespace Frameworks.Yerdy
{
	internal static class NamespaceMarker
	{
	}
}

// Stand-in for Prime31's FlurryAndroid analytics: sessions and events are written to the log.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	/// <summary>
	/// The key and both flags go unused here, while Prime31's plugin starts the Flurry session with
	/// that key.
	/// </summary>
	public static void onStartSession(string apiKey, bool initializeInAppPurchases, bool enableTestAds)
	{
		Debug.Log("Flurry: session started");
	}

	public static void onEndSession()
	{
		Debug.Log("Flurry: session ended");
	}

	public static void logEvent(string eventName)
	{
		Debug.Log("Flurry: event " + eventName);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Debug.Log("Flurry: " + (isTimed ? "timed event " : "event ") + eventName);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
		{
			pairs.Add(pair.Key + "=" + pair.Value);
		}
		Debug.Log("Flurry: " + (isTimed ? "timed event " : "event ") + eventName + " {" + string.Join(", ", pairs) + "}");
	}

	public static void endTimedEvent(string eventName)
	{
		Debug.Log("Flurry: timed event ended " + eventName);
	}
}

/*
 * Thin static wrapper over FlurryAndroid that starts a session with the key from ApiKeys and logs
 * plain, parameterised and timed events.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryHelper
{
	public static void initSession()
	{
		FlurryAndroid.onStartSession(ApiKeys.Instance.FLURRY_KEY(), true, false);
	}

	public static void logEvent(string eventName)
	{
		FlurryAndroid.logEvent(eventName);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		// parameters must not be null; an empty dictionary falls back to the overload without
		// parameters.
		if(parameters.Count > 0)
		{
			FlurryAndroid.logEvent(eventName, parameters, false);
		}
		else
		{
			FlurryAndroid.logEvent(eventName, false);
		}
	}

	public static void startTimedEvent(string eventName)
	{
		// The true argument marks the event as timed; endTimedEvent with the same name ends it.
		FlurryAndroid.logEvent(eventName, true);
	}

	public static void endTimedEvent(string eventName)
	{
		FlurryAndroid.endTimedEvent(eventName);
	}
}

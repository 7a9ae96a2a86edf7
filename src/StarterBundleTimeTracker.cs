/*
 * Tracks how long the starter-bundle offer stays open, measured from a stored start timestamp.
 * Start records that timestamp and the app version once, then subscribes Refresh to settings
 * changes. When the PerVersion setting is on, Refresh restarts the window whenever the app version
 * changes. GetTimeLeft compares elapsed seconds with the configured duration, and ShouldDisplay
 * and TimeLeftString build on its result.
 */
using System;
using UnityEngine;

public class StarterBundleTimeTracker : MonoBehaviour
{
	private static StarterBundleTimeTracker myInstance;
	
    public static StarterBundleTimeTracker GetInstance {
        get {
            return myInstance;
        }
    }

    void Awake() {
        myInstance = this;
    }
	
	const string INSTALL_DATE_KEY = "StarterBundleTimeTracker.InstallDate";
	const string LAST_VERSION_KEY = "StarterBundleTimeTracker.LastVersion";
	
	const string SETTINGS_OBJECT = "StarterBundles";
	const string SETTINGS_BUNDLE_DURATION = "Duration";
	const string SETTINGS_BUNDLE_PER_VERSION = "PerVersion";
	
	/// <summary>
	/// Durations are in seconds; the 48-hour fallback is 172800.
	/// </summary>
	const float SECOND = 1.0f;
	const float MINUTE = 60 * SECOND;
	const float HOUR = 60 * MINUTE;
	const float DAY = 24 * HOUR;
    const float DEFAULT_DURATION = 48 * HOUR;
	
	void Start() {
		if (!KeychainPrefs.HasKey(INSTALL_DATE_KEY)) {
			// Written only once, so later launches measure from the first stored time.
			KeychainPrefs.SetFloat(INSTALL_DATE_KEY, UtilScript.CurrentUnixTime());
		}
		if (!KeychainPrefs.HasKey(LAST_VERSION_KEY)) {
			KeychainPrefs.SetString(LAST_VERSION_KEY, TelmeTra.TelmeTraPlatform.getAppVersion());
		}
        FetchSettings.SettingsChangedEvent += Refresh;
		Refresh();
	}
	
	void OnDestroy() {
		// Unsubscribing keeps the static event from calling Refresh on a destroyed component.
		FetchSettings.SettingsChangedEvent -= Refresh;
	}
	
	private void Refresh() {
        if (FetchSettings.GetInstance == null) {
			return;
		}
		
        bool track = FetchSettings.GetInstance.GetSetting<bool>(false, SETTINGS_OBJECT, SETTINGS_BUNDLE_PER_VERSION);
		if (track) {
			string currentVersion = TelmeTra.TelmeTraPlatform.getAppVersion();
			string oldVersion = KeychainPrefs.GetString(LAST_VERSION_KEY);
			// A new version restarts the offer window from now.
			if(currentVersion != oldVersion) {
				KeychainPrefs.SetString(LAST_VERSION_KEY, currentVersion);
				KeychainPrefs.SetFloat(INSTALL_DATE_KEY, UtilScript.CurrentUnixTime());
			}
		}
		
	}
	
	private float? GetTimeLeft() {
        if (FetchSettings.GetInstance == null) {
            return default(float?);
        }
		
        float duration = FetchSettings.GetInstance.GetSetting<float>(DEFAULT_DURATION, SETTINGS_OBJECT, SETTINGS_BUNDLE_DURATION);
		// A zero or negative duration turns the offer off.
		if (duration <= 0.0f) {
            return default(float?);
		}
		
		float installTime = KeychainPrefs.GetFloat(INSTALL_DATE_KEY);
		float now = UtilScript.CurrentUnixTime();
		
		float secondsSinceInstall = now - installTime;
		
		// Negative elapsed time (clock before the stored time) or elapsed time at or past the
		// duration both give no value, hiding the offer.
		if (secondsSinceInstall < duration && secondsSinceInstall >= 0.0f) {
			return (duration - secondsSinceInstall);
		}
		
		return default(float?);
	}
	
	public bool ShouldDisplay() {
		return GetTimeLeft().HasValue;
	}
	
	public string TimeLeftString() {
		float? timeLeft = GetTimeLeft();
		
		if (!timeLeft.HasValue) {
			return String.Empty;
		}
		
        float timeLeftFloat = timeLeft.Value;
		
		string ret = "Only ";
		
		// Example: 86430 seconds gives 1 day, and because days is nonzero the output continues
		// with 0 hours and 0 minutes.
		int days = Mathf.FloorToInt(timeLeftFloat / DAY);
		if (days > 0) {
			timeLeftFloat -= DAY * days;
			ret += String.Format("{0} {1} ", days, (days != 1) ? "days" : "day");
		}
		
		int hours = Mathf.FloorToInt(timeLeftFloat / HOUR);
		if (hours > 0 || days > 0) {
			timeLeftFloat -= HOUR * hours;
			ret += String.Format("{0} {1} ", hours, (hours != 1) ? "hours" : "hour");
		}
		
		int mins = Mathf.FloorToInt(timeLeftFloat / MINUTE);
		if (mins > 0 || days > 0 || hours > 0) {
			timeLeftFloat -= MINUTE * mins;
			ret += String.Format("{0} {1} ", mins, (mins != 1) ? "minutes" : "minute");
		}
		
		// Under one minute the whole string is replaced by "1 minute left!", without the "Only"
		// prefix.
		if (days == 0 && hours == 0 && mins == 0) {
			ret = "1 minute left!";
		} else {
			ret += " left!";
		}	
		
		return ret;
	}
	
}

/*
 * Forwards game calls to a Java plugin object through Unity's AndroidJavaObject bridge. The static
 * constructor runs once, before the first use of any member, and only on Android does it create a
 * scene GameObject carrying an AarkiAndroidManager component and the plugin instance. Every public
 * method except version() returns at once off Android, where _plugin stays null. Optional
 * Hashtable settings are turned into a JSON string by _toJson before being passed across.
 */
using System.Collections;
using UnityEngine;

namespace Aarki {
public class AarkiAndroid {
	/// <summary>
	/// Stays null on every platform but Android, so each method checks the platform before calling
	/// it.
	/// </summary>
	static AndroidJavaObject _plugin;
	static string VERSION;

	static GameObject aarkiObject;

	/// <summary>
	/// Even a call to version() triggers this constructor, and with it the GameObject and plugin
	/// setup on Android.
	/// </summary>
	static AarkiAndroid() {
		VERSION = "2.9";
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}

		aarkiObject = new GameObject("AarkiGameObject");
		aarkiObject.AddComponent<AarkiAndroidManager>();
		_plugin = new AndroidJavaObject("com.aarki.unity.AarkiPlugin");
	}

	public static string version() {
		return VERSION;
	}

	public static void registerApp(string clientSecurityKey) {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}

		_plugin.Call("registerApp", clientSecurityKey);
	}

	public static void registerEvent(string eventID)
	{
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}

		_plugin.Call("registerEvent", eventID);	
	}

	public static void enableRewardsCallback() {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		
		_plugin.Call("enableRewardsCallback");
	}

	public static void showAds(string placementId, Hashtable options = null) {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}

		// When options is omitted, the Java method receives a null string rather than an empty
		// JSON object.
		string optionsString =  _toJson(options);
		_plugin.Call("showAds", placementId, optionsString);
	}

	public static void fetchInterstitialAd(string placementId, Hashtable options = null) {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}

		string optionsString =  _toJson(options);
		_plugin.Call("fetchInterstitialAd", placementId, optionsString);	
	}

	public static void showInterstitialAd(string placementId, Hashtable options = null) {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}

		string optionsString =  _toJson(options);
		_plugin.Call ("showInterstitialAd", placementId, optionsString);	
	}

	public static void setUserId(string userId) {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}

		_plugin.Call("setUserId", userId);
	}

	public static void setAdvertisingId(string advertisingId, bool isLimitAdTrackingEnabled) {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		
		_plugin.Call("setAdvertisingId", advertisingId, isLimitAdTrackingEnabled);
	}

	/// <summary>
	/// Encodes the options with AAJSON.JsonEncode and logs the result; for null input it neither
	/// encodes nor logs and returns null.
	/// </summary>
	private static string _toJson(Hashtable options) {

		string optionsString = null;

		if(options != null) {
			optionsString = AAJSON.JsonEncode(options);
			Debug.Log("optionsString: " + optionsString);
		}

		return optionsString;
	}
}
}

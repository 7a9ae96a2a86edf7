/*
 * Times a 48-hour offer window for a bundle against NTP time from FetchTime. StartBundleDate
 * stores the start in KeychainPrefs and shows the bundle. On later launches, GetBundleDate reloads
 * the start once time is fetched, unless the purchased key exists. Update expires the offer when
 * no seconds remain and writes that same purchased key, so an expired bundle is never unlocked
 * again.
 */
using System;
using UnityEngine;
using System.Collections;

public class BundleTracker : MonoBehaviour {

	public static BundleTracker instance;

	DateTime bundleDateTime;

	bool bundleUnlocked = false;

	void Awake() {
		instance = this;
	}


	void Start() {
		if (KeychainPrefs.HasKey ("CW_Bundle_Date")) {
	
			StartCoroutine(GetBundleDate());
		}
	}

	void Update() {
		if(bundleUnlocked && FetchTime.GetInstance().TimeHasBeenFetched() && SecondsToFill() <= 0) {
			Debug.LogError("Starter Bundle Expired");
			KeychainPrefs.SetInt(DataKeys.BUNDLE_PURCHASED, 1);
			bundleUnlocked = false;
	
			NewMainMenu.instance.AddressBundles();

			NewStoreScreenPanel.Instance.RemoveBundle();
		}
	}

	

	public string GetTimeRemainingString ()
	{
		
		
		
		int seconds = SecondsToFill ();
		int minutes = seconds / 60;
		int hours = seconds / (60*60);

		seconds %= 60;
		minutes %= 60;

		string ret = string.Empty;

		// Over a day left shows a fixed label; otherwise the text is h:mm, or m:ss in red under an
		// hour. For example, 79016 seconds gives 21:56.
		if (hours > 24) {
			ret += "2 Days";
		}
		else if(hours > 0) {
			ret += hours.ToString() + ":";
			if(minutes < 10) {
				ret += "0";
			}
			ret += minutes.ToString();
		}
		else {
			if(minutes < 60) {
				ret += "[ff0000]";
			}
			ret += minutes.ToString() + ":";
			if(seconds < 10) {
				ret += "0";
			}
			ret+= seconds.ToString();
		}

		

		return ret;
	}

	public int SecondsToFill ()
	{
		DateTime serverTime = FetchTime.GetInstance ().GetNtpTime();
		
		
		TimeSpan delta = serverTime - bundleDateTime;
		
		
		
		
		
		int temp = 0;
		
		
		
		// Summing the parts gives the whole elapsed seconds: 1 day 2 h 3 min 4 s is 93784, which
		// leaves 172800 − 93784 = 79016. After expiry the result goes negative.
		temp += delta.Seconds;
		
		temp += delta.Minutes * 60;
		
		temp += delta.Hours * 60 * 60;
		
		temp += delta.Days * 24 * 60 * 60;
		
		
		
		
		return (48 * 60 * 60) - temp;
		
		
		
	}
	

	public void StartBundleDate() {

		DateTime serverTime = FetchTime.GetInstance ().GetNtpTime();

		bundleDateTime = serverTime;

		

		KeychainPrefs.SetString("CW_Bundle_Date", serverTime.ToString());
		KeychainPrefs.Save(false);


		bundleUnlocked = true;
		NewMainMenu.instance.AddressBundles();

		NewStoreScreenPanel.Instance.AddBundle();


		
		Debug.LogError("Bundle date set to " + serverTime.ToString());
		
		
		
	}

	public IEnumerator GetBundleDate() {
		yield return new WaitForSeconds(0.2f);
		while (!FetchTime.GetInstance().TimeHasBeenFetched()) {
			yield return null;
		}

		if (BundlePurchased()) {
			yield break; // already purchased, do not unlock
		}
		// Parsed with the same culture-dependent format that StartBundleDate used when it wrote
		// the date with ToString.
		bundleDateTime = Convert.ToDateTime(KeychainPrefs.GetString("CW_Bundle_Date"));

		bundleUnlocked = !BundlePurchased();
		NewMainMenu.instance.AddressBundles();

		Debug.LogError("Bundle was unlocked on " + bundleDateTime.ToString() + ". Seconds remaining is " + SecondsToFill());
	}

	public bool BundlePurchased() {
		return KeychainPrefs.HasKey (DataKeys.BUNDLE_PURCHASED);
	}

	public bool BundleAvailable() {
		return !BundlePurchased() && bundleUnlocked;
	}



}

/*
 * Shows an interstitial ad after a game and then calls finishedAction. Each Activate counts one
 * attempt. The ad runs only when three remotely configured checks pass: enough launches, enough
 * real time since the last successful ad, and enough attempts this session. Otherwise, or once the
 * ad runner stops, finishedAction is called a frame later. The attempt count and last view time
 * are plain fields, so they reset whenever this object is recreated.
 */
using UnityEngine;
using System.Collections;

public class InterstitialMenuHandler : MonoBehaviour, IMenuHandler 
{
	private const bool AdDebug = false;
	
    public GenericLoadingMenuView view;
    public GameOverAdRunner adRunner;
    public System.Action finishedAction;

	private int attemptsThisSession;

	/// <summary>
	/// This holds the real time of the last ad that finished with Success. Null means no ad has
	/// succeeded yet, which passes the time check.
	/// </summary>
	private float? lastAdView;

	public bool ShowBanners { get { return false; } }
	public bool CanUseBackButton { get { return false; } }
	public bool AddToMenuStack { get { return false; } }

	void AdDebugMsg(string str)
	{
	}

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        gameObject.active = true;
        view.UpdateMessage(string.Empty);
        view.Show();

		StartAds();
    }

    public void Deactivate()
    {
        gameObject.active = false;
        view.Hide();
    }

	void StartAds()
	{
		attemptsThisSession++;

		Debug.LogError("RUNNING ADS");

		// All three checks must pass. attemptsThisSession has already been incremented, so with
		// runsBeforeAds at 2 the third Activate is the first one that can show an ad.
		if (!EnoughLaunchesForAds() || !EnoughTimeBetweenAds() || !EnoughSessionRunsForAds()) 
		{
			StartCoroutine (NotifyFinished ());
			return;
		}

		// Pass placement info to the ad provider
		MessagingAdProvider messagingaAdProvider = adRunner.GetComponent<MessagingAdProvider> ();
		if (messagingaAdProvider != null) 
        {
			messagingaAdProvider.Placement = "game_over";
		}

		// The wait starts before Run and skips its first frame, so Running is first read after Run
		// has been called.
		StartCoroutine (WaitForAds ());
		adRunner.Run ();
	}

	IEnumerator NotifyFinished()
	{
		// Deferring by one frame keeps finishedAction out of the Activate call stack.
		yield return null;
		finishedAction();
	}

	IEnumerator WaitForAds()
	{
		yield return null;

		while (adRunner.Running) 
        {
			yield return null;
		}

		if (adRunner.LastResult == AdStatus.Success) 
        {
			lastAdView = Time.realtimeSinceStartup;
		}

		yield return StartCoroutine (NotifyFinished ());
	}

	bool EnoughLaunchesForAds()
	{
		string paying = Yerdy.IsPremiumUser () ? "Paying" : "Regular";

		int launchesBeforeAds = FetchSettings.GetInstance.GetSetting<int>(0, "AdProfiles", paying, "launchesBeforeAds");

		int currentLaunches = KeychainPrefs.GetInt("LaunchCountForAds", 0);
		KeychainPrefs.Save(false);

		AdDebugMsg("currentLaunches > launchesBeforeAds -> " + (currentLaunches > launchesBeforeAds));

		// The stored launch count must be strictly greater than the setting. Example: with
		// launchesBeforeAds at 3, a count of 3 fails and a count of 4 passes.
		return currentLaunches > launchesBeforeAds;
	}

	bool EnoughTimeBetweenAds()
	{
		if (!lastAdView.HasValue) 
		{
			return true;
		}

		string paying = Yerdy.IsPremiumUser () ? "Paying" : "Regular";
		float timeBetweenAds = FetchSettings.GetInstance.GetSetting<float>(60, "AdProfiles", paying, "timeBetweenAds");

		AdDebugMsg ("Mathf.Abs(Time.realtimeSinceStartup - lastAdView.Value) > timeBetweenAds -> " + (Mathf.Abs (Time.realtimeSinceStartup - lastAdView.Value) > timeBetweenAds));

		// Example: with timeBetweenAds at 60 and the last ad at 100 s of real time, ads are
		// allowed again only after 160 s.
		return Mathf.Abs (Time.realtimeSinceStartup - lastAdView.Value) > timeBetweenAds;
	}

	bool EnoughSessionRunsForAds()
	{
		string paying = Yerdy.IsPremiumUser () ? "Paying" : "Regular";

		int runsBeforeAds = FetchSettings.GetInstance.GetSetting<int>(0, "AdProfiles", paying, "runsBeforeAds");

		#region DEBUG
		AdDebugMsg("(attemptsThisSession > runsBeforeAds) -> " + (attemptsThisSession > runsBeforeAds));
        AdDebugMsg("attemptsThisSession = " + attemptsThisSession + " runsBeforeAds = " + runsBeforeAds);
		#endregion

		return attemptsThisSession > runsBeforeAds;
	}
}

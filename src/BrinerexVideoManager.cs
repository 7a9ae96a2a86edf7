/*
 * Singleton that keeps one MoPub rewarded video loaded and turns its completion into the static
 * videoCompleted callback. Init initializes rewarded video, subscribes to the MoPubManager
 * rewarded events, resolves the unit ID and, after two frames, requests the first video.
 * RequestVideo, ShowVideo and the event handlers then share mopubVideoReady and
 * mopubVideoRequestPending: a request sets pending, a fill sets ready, and a show uses it up. Load
 * failures, expiry and play failures hide the free-gem button's first child and retry after 20
 * seconds, while closing the video re-requests at once. Two public flags record whether the reward
 * or the close event came first, which decides whether the dialog is hidden on close.
 */
using UnityEngine;
using System.Collections;
using TapjoyUnity;
public class BrinerexVideoManager : MonoBehaviour 
{

	/// <summary>
	/// True from ShowVideo until the close handler or TapJoyReward runs.
	/// </summary>
	public bool watchingad = false;
	
	public bool onrewardedrewardfirst=false;
	public bool onrewardedclosedfirst=false;
	public delegate void VideoCompletedDelegate();
	/// <summary>
	/// Must be assigned before a reward arrives, because OnRewardedReward and TapJoyReward invoke
	/// it directly.
	/// </summary>
	public static BrinerexVideoManager.VideoCompletedDelegate videoCompleted;
	
	private const string MoPubYerdyName = "MoPubRewardedVideo";
	public static BrinerexVideoManager instance = null;
	private bool mopubVideoReady = false;
	private bool mopubVideoRequestPending = false;
	private static bool hasInit = false;
	private bool rewardReady = false;

	
	public string unitID = string.Empty;
	
	
	
	private void Awake()
	{
		// A second copy destroys its own GameObject; DontDestroyOnLoad is not called here.
		if (instance != null) 
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		
	}
	
	private void Start() 
	{
		StartCoroutine (Init ());
	}

	private void OnDestroy()
	{
		if (instance != this)
		{
			return;
		}
		MoPubManager.onRewardedVideoLoadedEvent -= OnRewardedLoaded;
		MoPubManager.onRewardedVideoFailedEvent -= OnRewardedFailed;
		MoPubManager.onRewardedVideoExpiredEvent -= OnRewardedExpired;
		MoPubManager.onRewardedVideoFailedToPlayEvent -= OnRewardedFailedToPlay;
		MoPubManager.onRewardedVideoReceivedRewardEvent -= OnRewardedReward;
		MoPubManager.onRewardedVideoClosedEvent -= OnRewardedClosed;
		MoPubManager.onRewardedVideoShownEvent -= OnRewardedShown;
		hasInit = false;
		instance = null;
	}

	
	private IEnumerator Init() 
	{		
		if (!hasInit) 
		{
			hasInit = true;
			
			MoPub.initializeRewardedVideo();
			
			// Events
			MoPubManager.onRewardedVideoLoadedEvent += OnRewardedLoaded;
			MoPubManager.onRewardedVideoFailedEvent += OnRewardedFailed;
			MoPubManager.onRewardedVideoExpiredEvent += OnRewardedExpired;
			MoPubManager.onRewardedVideoFailedToPlayEvent += OnRewardedFailedToPlay;
			MoPubManager.onRewardedVideoReceivedRewardEvent += OnRewardedReward;
			MoPubManager.onRewardedVideoClosedEvent += OnRewardedClosed;
			MoPubManager.onRewardedVideoShownEvent += OnRewardedShown;
			// unitID depends on the screen resolution and is used by every request and show.
			unitID = ApiKeys.Instance.MOPUB_REWARDED_ID (Screen.currentResolution);
		}
		
		yield return null;
		yield return null;
		
		RequestVideo();
	}
	
	public bool HasVideo ()
	{
		return mopubVideoReady;
	}
	
	public void RequestVideo ()
	{
		// A ready video or a pending request turns the call into a logged no-op, so at most one
		// request is in flight.
		if (mopubVideoReady) {
			Debug.Log ("BrinerexVideoManager - mopub ad already loaded, canceling request ");
			return;
		}
		
		if (mopubVideoRequestPending) {
			Debug.Log ("BrinerexVideoManager - mopub ad request still pending ");
			return;
		}
		
		MoPub.requestRewardedVideo(unitID);
		mopubVideoRequestPending = true;
		LogAdRequest(MoPubYerdyName);
		
	}
	
	public bool ShowVideo()
	{
		if (mopubVideoReady)
		{
			Debug.LogError("BrinerexVideoManager - Showing rewarded video...");
			onrewardedrewardfirst = false;
			onrewardedclosedfirst = false;
			MoPub.showRewardedVideo(unitID);
			watchingad = true;
			// The video is used up when shown; the next request is made on close or in
			// TapJoyReward.
			mopubVideoReady = false;
			return true;
		}
		else
		{
			Debug.LogError("BrinerexVideoManager - Trying to show rewarded video but it is not ready");
			return false;
		}
	}
	
	public void RetryRequest()
	{
		// Both flags are cleared so that the delayed RequestVideo passes its guards.
		mopubVideoReady = false;
		mopubVideoRequestPending = false;
		StartCoroutine (WaitAndRetry ());
	}
	
	private IEnumerator WaitAndRetry ()
	{
		yield return new WaitForSeconds (20f);
		RequestVideo ();
	}
	
	// -- rewardedvideo events
	
	public void OnRewardedLoaded(string val) 
	{
		Debug.Log("BrinerexVideoManager - mopub onRewardedLoaded: " + val);
		// A fill counts only while a request is pending, so a repeated load event logs no extra
		// fill.
		if (mopubVideoRequestPending) 
		{
			mopubVideoReady = true;
			mopubVideoRequestPending = false;
			LogAdFill (MoPubYerdyName);
		}
	}
	
	public void OnRewardedFailed(string val) 
	{
		Debug.Log("BrinerexVideoManager - mopub onRewardedFailed: " + val);
		// Hides the free-gem button's first child while no video is available, then schedules a
		// retry.
		FreeGemButtonControl.Instance.transform.GetChild(0).gameObject.SetActive(false);
		RetryRequest();
	}
	public void OnRewardedExpired(string val) 
	{
		Debug.Log("BrinerexVideoManager - mopub onRewardedExpired: " + val);
		FreeGemButtonControl.Instance.transform.GetChild(0).gameObject.SetActive(false);
		RetryRequest ();
	}
	public void OnRewardedFailedToPlay(string val) 
	{
		Debug.Log("BrinerexVideoManager - mopub onRewardedFailedToPlay: " + val);
		FreeGemButtonControl.Instance.transform.GetChild(0).gameObject.SetActive(false);
		RetryRequest ();
		
	}
	public void OnRewardedReward(MoPubManager.RewardedVideoData reward) 
	{
		Debug.Log("[BrinerexVideoManager] - Received award for unit ID " + reward.adUnitId + " of amount " + reward.amount);
		// If the reward arrives before the close, onrewardedrewardfirst is set and the close
		// handler does not hide the dialog; for example, reward then close leaves
		// onrewardedclosedfirst false, so HideMe is skipped.
		if (!onrewardedclosedfirst) {
			onrewardedrewardfirst=true;
		}
		videoCompleted();
		
	}
	public void OnRewardedClosed(string val) 
	{
		Debug.Log("BrinerexVideoManager - mopub onRewardedClosed: " + val);
		// If the close arrives before any reward, onrewardedclosedfirst is set and the dialog is
		// hidden.
		if (!onrewardedrewardfirst) {
			onrewardedclosedfirst=true;
		}
		if(onrewardedclosedfirst)
		{
		NewGenericDialog.instance.HideMe();
		}
		
		// The flags are reset before RequestVideo so that its guards let the next load through.
		mopubVideoReady = false;
		mopubVideoRequestPending = false;
		
		RequestVideo();
		watchingad = false;

		// Also refreshes the Tapjoy currency balance after each close.
		Tapjoy.GetCurrencyBalance();

	}

	public void TapJoyReward()
	{
		// Grants the reward, then resets the flags and loads the next MoPub video the same way the
		// close handler does.
		videoCompleted();
		mopubVideoReady = false;
		mopubVideoRequestPending = false;
		RequestVideo();
		watchingad = false;
	}

	
	public void OnRewardedShown(string val) 
	{
		Debug.Log("BrinerexVideoManager - mopub onRewardedShown: " + val);
	}

	
	private void LogAdRequest(string networkName)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)  // if there is internet connection
		{ 
			Yerdy.LogAdRequest(networkName);
		}
	}
	
	private void LogAdFill(string networkName)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)  // if there is internet connection
		{ 
			Yerdy.LogAdFill(networkName);
		}
		
		// Logged locally whatever the connectivity.
		Debug.Log ("LogAdFill"+networkName);
	}
	
	
}

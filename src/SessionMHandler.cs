/*
 * Connects the game to the SessionM service through one persistent callback object. Awake keeps
 * the first instance across scene loads and destroys any later copies. Start fetches the SDK
 * singleton and registers this object as its callback, so SharedSessionM stays null until Start
 * has run. The SDK notifications update the started flag and the stored eligibility, and then
 * raise AvailabilityChanged so that listeners can re-read SessionMActive and
 * SessionMButtonVisible. A separate day check, stored in KeychainPrefs, resets the daily counters
 * when the NTP day changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SessionMHandler : MonoBehaviour, ISessionMCallback {
	
	/// <summary>
	/// Pairs an action name with an integer interval.
	/// </summary>
	public class BatchedAction
	{
		public string Action;
		public int Interval;
	
		public BatchedAction(string action, int interval)
		{
			Action = action;
			Interval = interval;
		}
	}
	
	/// <summary>
	/// KeychainPrefs key that holds 1 when the last user-info update reported the user as eligible,
	/// and 0 otherwise.
	/// </summary>
	const string SessionMEligibleKey = "SessionMEligibleKey";
	const string BatchedActionPrefsPrefix = "SessionMBatched.";

	/// <summary>
	/// Starts as an empty delegate, so it can be invoked with no null check even when nothing has
	/// subscribed.
	/// </summary>
	public static System.Action AvailabilityChanged = delegate() {};

	private static SessionMHandler sharedInstance = null;
	private static SessionM sharedSessionM = null;
	private static bool SessionMStarted = false;

	public static SessionMHandler Instance
	{
		get { return sharedInstance; }
	}
	
	public static SessionM SharedSessionM
	{
		get { return sharedSessionM; }
	}
	
	public static bool SessionMActive
	{
		get { return IsCloudEnabled() && SessionMStarted; }
	}

	public static bool SessionMButtonVisible
	{
		get
		{
			// The button shows only when the service is enabled and started and the stored
			// eligibility is nonzero. A missing key reads as 0, which hides the button.
			if (!SessionMActive)
			{
				return false;
			}
			if (KeychainPrefs.GetInt(SessionMEligibleKey, 0) != 0)
			{
				return true;
			}
			return false;
		}
	}

	public static bool IsCloudEnabled()
	{
		// Returns false while no FetchSettings instance exists; otherwise it reads the
		// showSessionM setting.
		FetchSettings fs = FetchSettings.GetInstance;
		if (fs == null) {
			return false;
		}
		return fs.GetSetting<bool>(false, "showSessionM");
	}

	void Awake () 
	{
		// Destroying later copies and keeping the first one alive across loads means a single
		// handler keeps receiving the SDK callbacks.
		if(sharedInstance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(this);
			sharedInstance = this;
		}
	}
	
	void Start() {
		sharedSessionM = SessionM.GetInstance();
		// Routes every SDK notification to this object's Notify methods.
		sharedSessionM.SetCallback(this);

		// A settings change can flip IsCloudEnabled, so it is passed on as an availability change.
		FetchSettings.SettingsChangedEvent += delegate() {
			AvailabilityChanged();
		};
	}

	public void LogAction(string actionName) {
		// While the cloud setting is off, actions are dropped, not queued.
		if (!IsCloudEnabled()) {
			Debug.Log("[SessionMHandler] - LogAction: " + actionName + " ignored, cloud disabled");
			return;
		}
		Debug.Log("[SessionMHandler] - LogAction: " + actionName);
		// Depends on Start having already set sharedSessionM.
		sharedSessionM.LogAction(actionName);
	}
	
	public void OpenPortal() {
		Debug.Log("[SessionMHandler] Opening session M portal...");
		sharedSessionM.ShowPortal();
	}

	public void NotifySessionStateChanged(ISessionM sessionM, SessionState state) {
		UtilScript.Log("[SessionMHandler] NotifySessionStateChanged(ISessionM, state = " + state + ")");

		// Any state whose underlying value is nonzero counts as started.
		SessionMStarted = (state != 0);
		AvailabilityChanged();
	}

	public void NotifySessionError(ISessionM sessionM, int code, string description) {
		UtilScript.Log("[SessionMHandler] NotifySessionError(ISessionM, code = " + code + ", description = " + description + ")");
	}

	public void NotifyActivityPresented(ISessionM sessionM, ActivityType type) {
		Debug.Log("[SessionMHandler] NotifyActivityPresented(ISessionM, type = " + type + ")");
	}

	public void NotifyActivityDismissed(ISessionM sessionM, ActivityType type) {
		Debug.Log("[SessionMHandler] NotifyActivityDismissed(ISessionM, type = " + type + ")");
	}

	public void NotifyActivityUnavailable(ISessionM sessionM, ActivityType type) {
		Debug.Log("[SessionMHandler] NotifyActivityUnavailable(ISessionM, type = " + type + ")");
	}

	public void NotifyUserInfoChanged(ISessionM sessionM, IDictionary<string, object> info) {
		string infoString = string.Empty;
		foreach (KeyValuePair<string, object> pair in info) 
		{
			infoString += "\t" + pair.Key + ": " + pair.Value + "\n";
		}
		Debug.Log("[SessionMHandler] NotifyUserInfoChanged(ISessionM, info) :\n" + infoString);

		object v;
		// Eligibility is stored only when the key exists and holds a bool. Otherwise the earlier
		// stored value stays, but listeners are still notified.
		if (info.TryGetValue("eligible", out v) && v is bool) {
			bool isEligible = (bool) v;
			UtilScript.Log("[SessionM] IsEligible = " + isEligible);
			KeychainPrefs.SetInt(SessionMEligibleKey, isEligible ? 1 : 0);
		}
		AvailabilityChanged();
	}

	public void NotifyUnclaimedAchievementDataUpdated(ISessionM sessionM, IAchievementData achievementData) 
	{
		Debug.Log("[SessionMHandler] NotifyUnclaimedAchievementDataUpdated(ISessionM, achievementData) " + achievementData.GetName() + ":\n" + achievementData);

		Debug.Log("[SessionMHandler] present activity");
		Debug.LogError("Current unclaimed count is " + SessionM.GetInstance().GetUnclaimedAchievementCount());
		// Presents the achievement activity only while fewer than 5 are unclaimed: 4 presents it,
		// 5 does not.
		if (SessionM.GetInstance().GetUnclaimedAchievementCount() < 5)
		{
			sessionM.PresentActivity(ActivityType.ACHIEVEMENT);			
		}
	}
	
	private IEnumerator DelayedBanner(IAchievementData achievementData)
	{
	
		// Polls once a second until a notification instance exists, then shows the achievement
		// banner.
		while(SessionMNotification.instance == null)
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		SessionMNotification.instance.Show(achievementData);
	}

	public void NotifyUserAction(ISessionM sessionM, UserAction userAction, IDictionary<string, object> data) {
		Debug.Log("[SessionMHandler] NotifyUserAction(ISessionM, userAction, data) :\n" + userAction);
	}
	
	/// <summary>
	/// Returns true when tracking begins or the stored day differs from today. The daily counters
	/// reset only in the second case.
	/// </summary>
	public bool IsNewDay()
	{
		bool returnValue = false;
		
		// Only the Day value of the NTP time is compared with the stored value.
		int curDay = FetchTime.GetInstance().GetNtpTime().Day;
		
		//You are tracking the day
		if(KeychainPrefs.HasKey(DataKeys.IS_TRACKING_DAY))
		{
			int lastDayLogged = KeychainPrefs.GetInt(DataKeys.LAST_DAY_LOGGED);
			
			//It is a new day
			if(curDay != lastDayLogged)
			{
				Debug.LogError("[SessionMHandler] - New Day Registered");
				SetNewDay(curDay);
				returnValue = true;
			}
		}
		//Could track the current day
		else if(KeychainPrefs.HasKey(DataKeys.PLAYED_A_MATCH))
		{
			Debug.LogError("[SessionMHandler] - Started Tracking Current Day");
			KeychainPrefs.SetInt(DataKeys.LAST_DAY_LOGGED, curDay);
			KeychainPrefs.SetInt(DataKeys.IS_TRACKING_DAY, 1);							
			returnValue = true;
		}
		
		return returnValue;
	}
	
	/// <summary>
	/// Records the new day and zeroes the daily adventure-win, arena-win and match-complete
	/// counters.
	/// </summary>
	private void SetNewDay(int curDay)
	{
		KeychainPrefs.SetInt(DataKeys.LAST_DAY_LOGGED, curDay);
		KeychainPrefs.SetInt(DataKeys.DAILY_ADVENTURE_WINS, 0);
		KeychainPrefs.SetInt(DataKeys.DAILY_ARENA_WINS, 0);
		KeychainPrefs.SetInt(DataKeys.DAILY_MATCH_COMPLETE, 0);
	}
}

/*
 * Rebuilds the app's pending Android local notifications whenever the app pauses or quits, or the
 * player toggles them. Each rebuild cancels everything through the native bridge. It then checks a
 * stored on/off flag, a remote setting and the player's choice, and once network time is known it
 * raises ScheduleNotificationEvent. Subscribers to that event add entries through
 * ScheduleSomeNotification, so those entries land between the cancel and the commit of the same
 * rebuild.
 */
using UnityEngine;

// LocalNotifications if you're performing your own backgrounding logic.
public class LocalNotificationManagerNew : MonoBehaviour {
    public const string NOTIFICATION_KEY = "LocalNotify";
    const string FETCH_SETTINGS_BASE_OBJECT = "LocalNotifications";
    const string FETCH_SETTINGS_ENABLED = "enabled";
    const string FETCH_SETTINGS_CHECKLIST_MESSAGE = "checklistMessage";
    const string FETCH_SETTINGS_ADRENALINE_MESSAGE = "adrenalineMessage";
    const string FETCH_SETTINGS_SMALL_FREE_ADRENALINE_MESSAGE = "smallFreeAdrenalineMessage";
    const string FETCH_SETTINGS_LARGE_FREE_ADRENALINE_MESSAGE = "largeFreeAdrenalineMessage";

    const string DEFAULT_CHECKLIST_MESSAGE = "The Daily Checklist Items have been refreshed! Happy hunting!";
    const string DEFAULT_ADRENALINE_MESSAGE = "Thirsty? Adrenaline has been fully recharged!";
    const string DEFAULT_SMALL_FREE_ADRENALINE_MESSAGE = "It's been 5 days since your last Drop! Here's 3 FREE cans of Adrenaline! Get jumping!";
    const string DEFAULT_LARGE_FREE_ADRENALINE_MESSAGE = "Death Drop misses you! Here's 10 FREE cans of Adrenaline! Get jumping!";
    const string DEFAULT_DAILY_REWARD_MESSAGE = "That pesky bird is back! Hunt him down to get more cash!";
    const string DEFAULT_LONG_ABSENCE_MESSAGE = "Think of the kittens waiting for their hero to save them!";
    const string FETCH_SETTINGS_DAILY_REWARD_MESSAGE = "dailyRewardMessage";
    const string FETCH_SETTINGS_LONG_ABSENCE_MESSAGE = "longAbsenceMessage";
    const string KEYCHAIN_ENABLED_KEY = "LocalNotificationsManager.Enabled";
    
    public static LocalNotificationManagerNew instance;
    
    private INotificationBridge nativeBridge;
    
    // We've been locked into the 2.x SDK, so we have to use a custom delegate, but if Unity ever
    // upgrades their SDK we should just use System.Action instead
    public delegate void ScheduleLocalNotificationDelegate(); 
    /// <summary>
    /// Starts as an empty anonymous delegate so invoking it with no subscribers does not throw a
    /// NullReferenceException; subscribers run inside RescheduleNotifications, after old
    /// notifications are cancelled and before the commit.
    /// </summary>
    public static ScheduleLocalNotificationDelegate ScheduleNotificationEvent = delegate() {};
    
    void Awake() {
        instance = this;
        // On first run the player's switch is stored as on, so IsLocalNotificationsEnabled returns
        // true until SetLocalNotificationsEnabled(false) is called.
        if (!KeychainPrefs.HasKey(KEYCHAIN_ENABLED_KEY))
        {
            KeychainPrefs.SetInt(KEYCHAIN_ENABLED_KEY, 1);
        }
        
        nativeBridge = new AndroidNotificationBridge();
    }
    
	void Start () {
    }
    
    /// <summary>
    /// Rebuilds whenever Unity reports a pause change, so the pending set reflects the game state
    /// at that moment.
    /// </summary>
    void OnApplicationPause() {
        RescheduleNotifications();
    }
    
    void OnApplicationQuit() {
        RescheduleNotifications();
    }
    
    public void RescheduleNotifications() {
        if (nativeBridge == null) { return; }
        // Cancelling first makes each call a full replacement, so repeated calls do not stack
        // duplicates, and the disabled path below leaves nothing pending.
        nativeBridge.CancelAllNotifications();
        
        // NOTIFICATION_KEY is a flag separate from KEYCHAIN_ENABLED_KEY; a missing value counts as
        // on, and anything other than 1 turns everything off.
        if (KeychainPrefs.GetInt(NOTIFICATION_KEY, 1) != 1) 
        {
            Debug.Log("[LocalNotificationManagerNew] - Local notifications disabled");
            return;
        }
        
        bool cloudEnabled = false;
        // With no FetchSettings instance, cloudEnabled stays false, so no game-driven
        // notifications are scheduled.
        if (FetchSettings.GetInstance != null)
        {
            cloudEnabled = FetchSettings.GetInstance.GetSetting<bool>(true,
                                   new string[] { FETCH_SETTINGS_BASE_OBJECT,
                                   FETCH_SETTINGS_ENABLED });
        }
        
        bool userEnabled = IsLocalNotificationsEnabled();
        if (cloudEnabled && userEnabled)
        {
            // A network time of DateTime.MinValue means no time is known yet; scheduling is
            // skipped this round and waits for the next rebuild.
            if (FetchTime.GetInstance().GetNtpTime() != System.DateTime.MinValue)
            {
                ScheduleNotificationEvent();
            }
        }
        else
        {
            Debug.Log("LocalNotification NOT enabled, cloud: " + cloudEnabled + ", user: " +
                      userEnabled);
        }
        
        if (Debug.isDebugBuild)
        {
            // Debug builds get one extra test entry even when the switches above are off, since
            // this sits outside that check.
            ScheduleTestNotifcation();
        }
        
        // Commits everything added since the cancel to the native side in one step.
        nativeBridge.FlushNotifications();
    }
    
    public void ScheduleSomeNotification(float triggerAtUnixTime, string title, string msg, int badges)
    {
        nativeBridge.AddNotification(triggerAtUnixTime, title, msg, badges);
    }

    private void ScheduleTestNotifcation()
    {
        Debug.Log("ScheduleTestNotifcation - Test notification being added.");
        
        // Fires 70 seconds from now, in Unix seconds like every other fire time passed to the
        // bridge.
        float timeFromNow = UtilScript.CurrentUnixTime() + 70.0f;
        string msg = "This is a test notification. It only shows in Test Mode.";
        nativeBridge.AddNotification(timeFromNow, "test message", msg, 1);
    }
    
    public bool IsLocalNotificationsEnabled()
    {
        return KeychainPrefs.GetInt(KEYCHAIN_ENABLED_KEY) == 1;
    }
    
    public void SetLocalNotificationsEnabled(bool value)
    {
        KeychainPrefs.SetInt(KEYCHAIN_ENABLED_KEY, value ? 1 : 0);
        // Applies the change at once: turning off clears pending entries, and turning on rebuilds
        // them.
        RescheduleNotifications();
    }
    
    private interface INotificationBridge
    {
        void CancelAllNotifications();
        
        void AddNotification(float fireDate, string title, string message, int badge);
        
        void FlushNotifications();
    }
    
    // For ease of testing in Unity
    private class EditorNotificationBridge : INotificationBridge
    {
        const bool DEBUG = false;
        
        public void CancelAllNotifications()
        {
            if (DEBUG)
            {
                Debug.Log("EditorLocalNotificationBridge: Cancel All");
            }
        }
        
        public void AddNotification(float fireDate, string title, string message, int badge)
        {
            if (DEBUG)
            {
                Debug.Log("EditorLocalNotificationBridge: Adding Notification fireDate=" + fireDate + ", title=" + title + 
                         ", message=" + message + ", badge=" + badge);
            }
        }
        
        public void FlushNotifications()
        {
            if (DEBUG)
            {
                Debug.Log("EditorLocalNotificationBridge: Flushing Notifications");
            }
        }
    }
    
    private class AndroidNotificationBridge : INotificationBridge
    {
        int currentNotificationId = 0; 
        
        public void CancelAllNotifications()
        {
            AndroidNotificationBinding.PurgeNotifications(0);
            currentNotificationId = 0;
        }
        
        public void AddNotification(float fireDate, string title, string message, int badge)
        {
            // Builds one notification that uses the message for both ticker and body, with the
            // fire time turned into a long of milliseconds; for example 2.5 becomes 2500, and the
            // cast drops any fraction of a millisecond.
            AndroidNotification notification = new AndroidNotification();
            notification.notificationId = 0; // Don't use currentNotificationId, this gets overridden on the java side.
            notification.title = title;
            notification.tickerText = message;
            notification.alertBody = message;
            // Convert fire (seconds from "epoch") to milliseconds.
            notification.notifyTime = (long)(fireDate * 1000.0f);
            
            AndroidNotificationBinding.AddNotification(notification);
        }

        public void FlushNotifications()
        {
            AndroidNotificationBinding.CommitNotifications();
        }
    }
}

/*
 * Single persistent object that sets up the Yerdy SDK and routes its callbacks into the game's
 * energy, inventory, navigation and store. Awake keeps the first instance across scenes and
 * destroys later copies. Start initialises the SDK and subscribes the handlers, and OnDestroy
 * removes them. Pull messaging is driven from outside: after a connect, ShouldCheckPullMessaging
 * turns true, ShouldRunPullMessaging reports whether a placement is ready, and RunPullMessaging
 * shows it and then blocks further pulls until the next connect. YerdyLogMultiWin counts wins per
 * login type and reports milestone counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YerdyHandler : MonoBehaviour
{
    /// <summary>
    /// Rewards and navigation requests from the SDK are matched against these exact strings.
    /// </summary>
    public const string ENERGY_NAME = "Energy";
    public const string SOFT_CURRENCY_NAME = "Coins";
    public const string HARD_CURRENCY_NAME = "Gems";
    public const string UPGRADE_CURRENCY_NAME = "Dust";
    public const string STORE_NAME = "Store";

    /// <summary>
    /// Placement names that PlacementToPresent checks in its own priority order.
    /// </summary>
    private const string PLACEMENT_LAUNCH = "launch";
    private const string PLACEMENT_LAUNCH_SINGLE = "launch_single";
    private const string PLACEMENT_BUNDLE = "bundle";

    /// <summary>
    /// Seconds RunPullMessaging waits for a message to become available.
    /// </summary>
    private const float PULL_MESSAGE_TIMEOUT = 5;

    private const string RESTORE_SUCCEEDED = "FLIPRestoreSucceeded";

    public static YerdyHandler Instance {
        get { return s_Instance; }
    }

	/// <summary>
	/// Builds a currency map that holds only the energy amount.
	/// </summary>
	public static Dictionary<string,uint> CurrencyDict(uint energy)
	{
		return new Dictionary<string, uint>() {
			{ENERGY_NAME, energy}
		};
	}

    private static YerdyHandler s_Instance = null;
    /// <summary>
    /// Set after a message has been shown and cleared on connect; while true,
    /// ShouldRunPullMessaging returns false.
    /// </summary>
    private bool blockPullMessages = false;
    private bool shouldCheckPullMessaging = false;

    private int facebookGameCounter = 0;
    private int emailGameCounter = 0;

    /// <summary>
    /// A win count is reported only when it equals one of these values exactly: the 5th win is
    /// logged, the 6th is not.
    /// </summary>
    public static int[] facebookGameLevels = new int[] { 1, 5, 10, 15, 20, 30, 40, 50, 60, 70, 100 };
    public static int[] emailGameLevels = new int[] { 1, 5, 10, 15, 20, 30, 40, 50, 60, 70, 100 };
    private void Awake ()
    {
        // Ensure that there is only one manager active at a time
        if (YerdyHandler.s_Instance != null) {
            // A later copy, for example from a reloaded scene, destroys itself so the persistent
            // instance stays the only one.
            GameObject.Destroy(gameObject);
            return;
        }

        s_Instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
    }

    private void Start ()
    {
        SetupAndroid();

        Debug.Log("Will Yerdy init");
        Yerdy.SetLogLevel(Yerdy.LogLevel.YRDVerbose);
        // Setup Callbacks
        Yerdy.Init("YOUR_YERDY_PUBLISHER_KEY", ENERGY_NAME, SOFT_CURRENCY_NAME, HARD_CURRENCY_NAME, UPGRADE_CURRENCY_NAME, null, null);
        Yerdy.SetFeatureUseLevels(1, 5, 10);

        YerdyCallbacks.YerdyConnected += YerdyConnected;
        YerdyCallbacks.HandleInAppPurchase += HandleInAppPurchase;
        YerdyCallbacks.HandleNavigation += HandleNavigation;
        YerdyCallbacks.HandleRewards += HandleRewards;

        Debug.Log("Did Yerdy init");
        // On the first run, a player who already has saved energy but no SetupYerdyUser marker is
        // reported as pre-existing, along with their current energy.
        if(KeychainPrefs.HasKey(SinglePlayerEnergyManager.KEY_CURENERGY) && !KeychainPrefs.HasKey("SetupYerdyUser"))
        {
            int curEnergy = KeychainPrefs.GetInt(SinglePlayerEnergyManager.KEY_CURENERGY);
            Dictionary<string, int> energy = new Dictionary<string, int>()
            {
                {ENERGY_NAME, curEnergy}
            };
            Yerdy.SetUserAsPreYerdy(energy);
        }
        // Written on every start, so new players are marked too and are never reported as
        // pre-existing later.
        KeychainPrefs.SetInt("SetupYerdyUser", 1);
    }

	private void OnDestroy()
	{
		YerdyCallbacks.YerdyConnected -= YerdyConnected;
		YerdyCallbacks.HandleInAppPurchase -= HandleInAppPurchase;
		YerdyCallbacks.HandleNavigation -= HandleNavigation;
		YerdyCallbacks.HandleRewards -= HandleRewards;
	}

    private void SetupAndroid()
    {
        // Any value other than Google or Amazon logs an error and falls back to the Google
        // platform setting.
        if(GameConstants.app_platform == "Google")
        {
            Yerdy.ConfigureGoogleLVL(GameConstants.googlePublicKey);
        }
        else if(GameConstants.app_platform == "Amazon")
        {
            Yerdy.SetAndroidPlatform(Yerdy.AndroidPlatform.YRDAndroidPlatformAmazon);
        }
        else
        {
            Debug.LogError("GameConstants.app_platform configured incorrectly for Android build");
            Yerdy.SetAndroidPlatform(Yerdy.AndroidPlatform.YRDAndroidPlatformGoogle);
        }
    }

    private void YerdyConnected()
    {
        // A fresh connection re-enables pull messaging even if a message was already shown
        // earlier.
        shouldCheckPullMessaging = true;
        blockPullMessages = false;
        Debug.Log("Yerdy Connected...");
    }

    private void HandleRewards(Dictionary<string, int> rewards)
    {
        // Unknown reward keys are ignored; each known key sends its amount to the matching manager
        // as earned currency.
        foreach (KeyValuePair<string,int> entry in rewards)
        {
            if (entry.Key == ENERGY_NAME) {
                SinglePlayerEnergyManager.Instance.EarnEnergy(entry.Value);
            } else if (entry.Key == SOFT_CURRENCY_NAME) {
                InventoryManager.Instance.AwardCurrency(CurrencyType.Coins, InventoryManager.CurrencyAwardType.Earned, entry.Value);
            } else if (entry.Key == HARD_CURRENCY_NAME) {
                InventoryManager.Instance.AwardCurrency(CurrencyType.Gems, InventoryManager.CurrencyAwardType.Earned, entry.Value);
            } else if (entry.Key == UPGRADE_CURRENCY_NAME) {
                InventoryManager.Instance.AwardCurrency(CurrencyType.EnchantDust, InventoryManager.CurrencyAwardType.Earned, entry.Value);
            }
        }
    }

    private void HandleNavigation(string screenName)
    {
        // Only the store screen name is handled; any other name does nothing.
        if(screenName == STORE_NAME) {
            NewMainMenu.instance.Hide();
            NewStoreScreenPanel.Instance.Show();
        }
    }

    public bool ShouldCheckPullMessaging()
    {
        return shouldCheckPullMessaging;
    }

    public bool ShouldRunPullMessaging()
    {
        if (blockPullMessages) Debug.Log("ShouldRunPullMessaging - Blocking pull messages");
        if (PlacementToPresent() == null) Debug.Log("ShouldRunPullMessaging - placement to present is null");
        // PlacementToPresent queries the SDK on every call, and this method calls it up to twice.
        return !blockPullMessages && PlacementToPresent() != null;
    }

    public IEnumerator RunPullMessaging()
    {
        // Wait or check if there is a messsage available for a bit
        float startTime = Time.realtimeSinceStartup;
        // Polls each frame for up to PULL_MESSAGE_TIMEOUT seconds of real time, unaffected by
        // timeScale, and stops early once a placement is ready.
        while(Mathf.Abs(Time.realtimeSinceStartup - startTime) < PULL_MESSAGE_TIMEOUT)
        {
            if (PlacementToPresent() != null) break;
            yield return null;
        }

        string placement = PlacementToPresent();

        if (placement != null) {
            bool isShowing = false;
            // The dismiss handler clears the local flag that the lambda captures, which ends the
            // wait loop below.
            Action<String> didDismiss = (String p) => {isShowing = false;};
            YerdyCallbacks.DidDismissMessage += didDismiss;
            
            // If ShowMessage returns false, the loop is skipped, but pulls are still blocked
            // afterwards.
            isShowing = Yerdy.ShowMessage(placement);
            while (isShowing)
            {
                yield return null;
            }
            
            YerdyCallbacks.DidDismissMessage -= didDismiss;
            blockPullMessages = true;
            shouldCheckPullMessaging = false;
        }
    }

    private string PlacementToPresent()
    {
        // launch_single beats launch, which beats bundle. bundle is offered only when a
        // BundleTracker exists and reports a bundle; otherwise the result is null.
        if(Yerdy.IsMessageAvailable(PLACEMENT_LAUNCH_SINGLE)) {
            return PLACEMENT_LAUNCH_SINGLE;
        } else if(Yerdy.IsMessageAvailable(PLACEMENT_LAUNCH)) {
            return PLACEMENT_LAUNCH;
        } else if(Yerdy.IsMessageAvailable(PLACEMENT_BUNDLE)) {
            bool isAvailable = BundleTracker.instance != null && BundleTracker.instance.BundleAvailable();
            Debug.Log("YerdyHandler - bunlde placement available, bundle unlocked? "+isAvailable);
            if(isAvailable) {
                return PLACEMENT_BUNDLE;
            }
        }
        return null;
    }

    private void HandleInAppPurchase(string productIdentifier)
    {
        NewStoreScreenPanel.Instance.DoPullIAP(productIdentifier);
    }

    public void YerdyLogMultiWin(bool victory)
    {
        // Only victories are counted.
        if (victory)
        {
            Debug.Log("Send Multiplayer Game Yerdy");
            // The Facebook login is checked first; a player with neither login is not counted.
            if (LoginManager.instance.IsLoggedInFb())
            {
                // The counter is stored in KeychainPrefs and starts at 0, so the first win makes
                // it 1 and fires the "1" milestone.
                int fbGameCounter = KeychainPrefs.GetInt("facebookGameCounter", 0) + 1;
                foreach (int fbCheckAmount in facebookGameLevels)
                {
                    if (fbGameCounter == fbCheckAmount)
                    {
                        Yerdy.LogPlayerProgression("Facebook Card Battles Played", fbCheckAmount.ToString());
                    }
                }
                KeychainPrefs.SetInt("facebookGameCounter", fbGameCounter);
            }
            else if (LoginManager.instance.IsLoggedInEmail())
            {
                int eGameCounter = KeychainPrefs.GetInt("emailGameCounter", 0) + 1;
                foreach (int emailCheckAmount in emailGameLevels)
                {
                    if (eGameCounter == emailCheckAmount)
                    {
                        Yerdy.LogPlayerProgression("Email Card Battles Played", emailCheckAmount.ToString());
                    }
                }
                KeychainPrefs.SetInt("emailGameCounter", eGameCounter);
            }

        }
    }
}

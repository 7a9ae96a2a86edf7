/*
 * Keeps a single ad manager alive across scene loads and forwards interstitial and video requests
 * to their own singleton managers. Awake sets the platform, then Start connects Tapjoy and
 * subscribes to its balance events.
 */
using UnityEngine;
using TapjoyUnity;
using TelmeTra;

public class TelmeTraManager : MonoBehaviour {
    /// <summary>
    /// Set only by the first Awake, so Instance returns null before then.
    /// </summary>
    private static TelmeTraManager instance = null;
    public static TelmeTraManager Instance {
        get {
            return instance;
        }
    }

    public bool enableInterstitials;

    private void Awake() {
        // A later copy, such as one from a reloaded scene, destroys its own GameObject so the
        // first instance stays the only one.
        if (instance != null) {
            Debug.Log ("Destroy");
            GameObject.Destroy (gameObject);
        } else {
            instance = this;
            GameObject.DontDestroyOnLoad (this.gameObject);
            SetPlatform ();
        }
    }

    private void Start() {
        Tapjoy.Connect();
        SetupCallbacks();
    }

    private void SetPlatform()
    {
        BrinerexAdLib.SetPlatform (TelmeTra.Platform.GOOGLE);
    }

    private void SetupCallbacks()
    {
        Tapjoy.OnGetCurrencyBalanceResponse += HandleOnGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleOnGetCurrencyBalanceResponseFailure;
    }

    public bool HasInterstitial()
    {
        if (!enableInterstitials) {
            return false;
        }

        return BrinerexInterstitialManager.instance.HasInterstitial ();
    }

    public void ShowInterstitial()
    {
        if (!enableInterstitials) {
            return;
        }

        // HasInterstitial checks the flag again and then asks the interstitial manager, so this
        // returns early when nothing is loaded.
        if (!HasInterstitial ()) {
            if (GameConstants.VERBOSE_DEBUGGING) {
                Debug.Log ("[TelmeTraManager] - Tried to show interstitial but none were available");
            }
            return;
        }

        BrinerexInterstitialManager.instance.ShowInterstitial ();
    }

    public bool IsVideoAvailable()
    {
        return BrinerexVideoManager.instance.HasVideo ();
    }

    public void ShowVideo()
    {
        if (!IsVideoAvailable ()) {
            if (GameConstants.VERBOSE_DEBUGGING) {
                Debug.Log ("[TelmeTraManager] - Tried to show video but none were available");
            }
            return;
        }

        BrinerexVideoManager.instance.ShowVideo ();
    }

    void HandleOnGetCurrencyBalanceResponseFailure (string errorMessage)
    {
        Debug.LogError ("[TelmeTraManager] - Failed to get Tapjoy currency balance");
    }

    void HandleOnGetCurrencyBalanceResponse (string currencyName, int balance) 
    {
        // Zero or negative balances are ignored, so no reward is granted without currency.
        if (balance <= 0) { return; }
        Debug.LogError ("[TelmeTraManager] - Received Tapjoy currency balance of " + balance);
        // Spends the whole balance at once but grants a single reward, so a balance of 30 spends
        // 30 and gives one reward.
        Tapjoy.SpendCurrency(balance);
        BrinerexVideoManager.instance.TapJoyReward();
    }
}

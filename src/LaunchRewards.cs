/*
 * Grants a one-time coin bonus per remote campaign, checking on Start and whenever FetchSettings
 * reports changed settings. When StartRewards is enabled, it reads the amount (default 1) and the
 * campaign key. It pays only while the KeychainPrefs flag "LaunchRewards_" plus that key is 0. The
 * flag is set to 1 before paying, so repeated checks pay nothing.
 */
using UnityEngine;

public class LaunchRewards : MonoBehaviour
{
    void Awake()
    {
        FetchSettings.SettingsChangedEvent += CheckReward;
    }

    void OnDestroy()
    {
        // Unsubscribes so the static event keeps no reference to a destroyed component.
        FetchSettings.SettingsChangedEvent -= CheckReward;
    }

    void Start()
    {
        CheckReward();
    }

    private void CheckReward()
    {
        FetchSettings instance = FetchSettings.GetInstance;

        if (instance == null)
        {
            return;
        }

        bool enable = instance.GetSetting(false, "StartRewards", "Enabled");

        if (!enable)
        {
            return;
        }
        
        int coins = instance.GetSetting(1, "StartRewards", "Amount");
        string campaignKey = instance.GetSetting("defaultCampaign",
            "StartRewards", "CampaignKey");


        string key = "LaunchRewards_" + campaignKey;

        if (KeychainPrefs.GetInt(key) == 0)
        {
            KeychainPrefs.SetInt(key, 1);
            InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, coins, InventoryManager.TransactionType.Earned);
            Debug.LogError("Game coins :" + coins);
        }

    }
	
}

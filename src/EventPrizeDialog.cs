/*
 * Singleton prize popup filled by EventPanel.CheckForPrizes after the dialog is shown. It shows
 * the milestone text, the quantity, and one icon for the currency type.
 */
using UnityEngine;

public class EventPrizeDialog : MonoBehaviour
{
    public static EventPrizeDialog instance;

    public GameObject globalUnlocked;
    public GameObject rarePack;
    public GameObject basicPack;
    public GameObject coins;
    public GameObject gems;
    public UILabel milestoneLabel;
    public UILabel qtyLabel;

	void Awake ()
    {
        // The last EventPrizeDialog to wake becomes the shared instance.
        instance = this;	
	}

    public void Setup(CurrencyType currType, int amt, int threshold)
    {
        milestoneLabel.text = "Milestone " + threshold + " Reached!";
        // The global-unlocked marker appears only for milestone 1.
        globalUnlocked.SetActive(threshold == 1);

        // The quantity shows only above one, so an amount of 1 shows no "x1".
        if (amt > 1)
        {
            qtyLabel.text = "x" + amt;
        }
        else
        {
            qtyLabel.text = string.Empty;
        }

        // All icons are hidden first, so types without a case, such as EnchantDust, show no icon.
        rarePack.SetActive(false);
        basicPack.SetActive(false);
        coins.SetActive(false);
        gems.SetActive(false);

        switch (currType)
        {
            case CurrencyType.RarePack:
                rarePack.SetActive(true);
                break;
            case CurrencyType.BasicPack:
                basicPack.SetActive(true);
                break;
            case CurrencyType.Coins:
                coins.SetActive(true);
                break;
            case CurrencyType.Gems:
                gems.SetActive(true);
                break;
        }
    }
}

/*
 * Tracks a daily login reward streak kept in KeychainPrefs as a step count and the time of the
 * last collection. CheckIfEarnedDailyReward compares the hours since that collection against 24
 * and 48, then advances the streak, restarts it or does nothing. EarnDailyReward pays coins or
 * gems and starts DisplayDailyReward, which lights the next box, shows the award dialog and
 * increments the stored step. SetupRewards and Update keep the boxes and the countdown label in
 * line with the stored values while the panel is showing.
 */
using UnityEngine;
using System.Collections;

public class DailyRewardPanel : NewPanelParent
{
    public static DailyRewardPanel Instance;

    public UILabel timeLeftLabel;
    public UILabel playAgainLabel;
    public TweenPosition dailyRewardTween;

    public ToggleButton[] rewardBoxes;

    public GameObject okayButton;
    public GameObject goToArenaButton;
    public GameObject exitXButton;
    private System.DateTime lastRewardTime;

    public bool showing = false;
	
    /// <summary>
    /// Step n (counted from 0) pays baseReward*(n+1) coins, so steps 0 to 3 pay 20, 40, 60 and 80.
    /// </summary>
    public static int baseReward = 20;

    /// <summary>
    /// Time the panel was last offered from the main menu. IsRewardAvailable waits 10 hours from
    /// this value before it offers the panel again.
    /// </summary>
    private System.DateTime shownOnMainToday;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (KeychainPrefs.HasKey(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY))
        {
            Debug.Log("Found Key");
            // A missing or unparseable timestamp falls back to MinValue. The elapsed time then
            // exceeds 48 hours, so the first check treats the streak as lapsed.
            if (!System.DateTime.TryParse(KeychainPrefs.GetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY), out lastRewardTime))
            {
                lastRewardTime = System.DateTime.MinValue;
            }
        }
        else
        {
            lastRewardTime = System.DateTime.MinValue;
        }
        SetupRewards();
    }

    public void DisplayWithBattleButton()
    {
        shownOnMainToday = System.DateTime.Now;
        goToArenaButton.SetActive(true);
        exitXButton.SetActive(true);
        Show();
    }

    public void Show()
    {
        BackButtonManager.Instance.OnPopupBackButtonPressed(DoneViewingReward);
        dailyRewardTween.Reset();
        Show(false);
        dailyRewardTween.Play(true);
        showing = true;
        SetupRewards(true);
    }
    
    void SetupRewards(bool show = false)
    {
        if(show)
        {
            Show(false);
        }
        int currentReward;
        currentReward = KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        
        System.TimeSpan timePassed = System.DateTime.Now - lastRewardTime;
        double hoursLeft = 24-timePassed.TotalHours;
        
        // Below -24 means more than 48 hours have passed; for example, 50 hours gives 24-50 = -26,
        // so the stored step is cleared before the boxes are drawn.
        if(hoursLeft < -24)
        {
            currentReward = 0;
            KeychainPrefs.SetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        }
        
        for(int i = 0; i < rewardBoxes.Length; i++)
        {
            rewardBoxes[i].Toggle(false);
            // Lights boxes 0 to currentReward-1; with currentReward 3, boxes 0, 1 and 2 are lit.
            if(i <= currentReward-1)
            {
                rewardBoxes[i].Toggle(true);
            }
        }
    }

    void Update()
    {
        if(showing)
        {
            System.TimeSpan timePassed = System.DateTime.Now - lastRewardTime;
            double hoursLeft = 24-timePassed.TotalHours;
            
            if(hoursLeft > 0)
            {
                // The "0." format rounds to whole hours, so 5.6 hours shows as 6.
                timeLeftLabel.text = hoursLeft.ToString("0.") + " HOURS UNTIL NEXT REWARD ";
            }
            else
            {
                timeLeftLabel.text = "PLAY TODAY TO EARN A REWARD";
            }
        }
    }
    
    /// <summary>
    /// Returns true only when at least 24 hours have passed since the last collection and 10 hours
    /// since the last offer. A true result records now as the offer time, which blocks further true
    /// results for 10 hours.
    /// </summary>
    public bool IsRewardAvailable()
    {
        System.TimeSpan timePassed = System.DateTime.Now - lastRewardTime;
        double hoursLeft = 24-timePassed.TotalHours;
        
        System.TimeSpan shownPassed = System.DateTime.Now - shownOnMainToday;
        double hoursShownLeft = 10-shownPassed.TotalHours;
        Debug.Log("Hours since: " + hoursShownLeft);
        if(hoursLeft > 0)
        {
            return false;
        }
        if(hoursShownLeft > 0)
        {
            return false;
        }
        shownOnMainToday = System.DateTime.Now;
        return true;
    }
    
    /// <summary>
    /// Returns the coins earned by this check, or 0 when nothing was earned or the reward was a
    /// gem.
    /// </summary>
    public int CheckIfEarnedDailyReward()
    {
        int currentReward = KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        int dailyRewardEarned = 0;
        
        System.TimeSpan timePassed = System.DateTime.Now - lastRewardTime;
        
        Debug.Log("Check for DailyReward " + timePassed.TotalHours);
        
        //No earned daily rewards - try to show one
        if(timePassed.TotalHours > 48)
        {
            // More than 48 hours means the streak has lapsed. The collection time is saved before
            // either branch.
            lastRewardTime = System.DateTime.Now;
            KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
			if(currentReward != 0)
			{
				ResetDailyRewards();
				// A reset ends in EarnDailyReward at step 0, which pays baseReward*1 = 20 coins,
				// so that amount is reported here.
				dailyRewardEarned = 20;
				lastRewardTime = System.DateTime.Now;
				KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
			}
			else
			{
				lastRewardTime = System.DateTime.Now;
				KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
				dailyRewardEarned = EarnDailyReward();
			}
        }
        //already had a daily reward - check for other daily rewards
        else if(timePassed.TotalHours >= 24)
        {
            lastRewardTime = System.DateTime.Now;
            KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
            // A stored step above 4 means the gem step (4) has already been displayed and
            // incremented to 5, so the streak restarts.
            if(currentReward > 4)
            {
                //The daily reward is ALREADY reset so show the reset reward
                dailyRewardEarned = 20;
                ResetDailyRewards();
            }
            else
            {
                dailyRewardEarned = EarnDailyReward();
                lastRewardTime = System.DateTime.Now;
                KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
            }
        }
        else
        {
            // Under 24 hours nothing is earned and the method returns 0.
            showing = false;
        }
        return dailyRewardEarned;
    }

    public int EarnDailyReward()
    {
        Show();
        int currentReward = KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        int rewardToEarn = 0;
        int justEarnedAmount = 0;
        // Steps 0 to 3 pay coins and step 4 pays one gem, which leaves justEarnedAmount at 0. Any
        // higher step pays nothing here.
        if(currentReward < 4)
        {
            rewardToEarn = baseReward*(currentReward + 1);
            justEarnedAmount = rewardToEarn;
            InventoryManager.Instance.AwardCurrency(CurrencyType.Coins, InventoryManager.CurrencyAwardType.Earned, rewardToEarn);
        }
        else if(currentReward == 4)
        {
            rewardToEarn = 1;
            InventoryManager.Instance.AwardCurrency(CurrencyType.Gems, InventoryManager.CurrencyAwardType.Earned, rewardToEarn);
        }
        lastRewardTime = System.DateTime.Now;
        KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
        
        // The stored step only advances when DisplayDailyReward finishes, about two seconds later.
        StartCoroutine(DisplayDailyReward());
        return justEarnedAmount;
    }

    public void ResetDailyRewards()
    {
        Show();
        StartCoroutine(DisplayResetDailyRewards());
    }

    IEnumerator DisplayResetDailyRewards()
    {
        // Clears the lit boxes and zeroes the stored step, then yields once before earning step 0
        // again.
        okayButton.SetActive(false);
        int currentReward = KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        for(int i = 0; i < rewardBoxes.Length; i++)
        {
            if(i <= currentReward-1)
            {
                rewardBoxes[i].Toggle(false);
            }
        }
        KeychainPrefs.SetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        yield return new WaitForSeconds(0f);
        EarnDailyReward();
    }

    IEnumerator DisplayDailyReward()
    {
        okayButton.SetActive(false);
        int currentReward = KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        Debug.Log("Current Reward: " + currentReward);
        yield return new WaitForSeconds(0.5f);
        // Requires rewardBoxes to have at least currentReward+1 entries.
        rewardBoxes[currentReward].Toggle(true);
        yield return new WaitForSeconds(1.5f);
        int currencyReward;
        if(currentReward < 4)
        {
            currencyReward = DailyRewardPanel.baseReward*(currentReward + 1);
            NewGenericDialog.instance.ShowCurrencyAward("DAILY REWARD!", currencyReward, CurrencyType.Coins);
        }
        else if(currentReward == 4)
        {
            currencyReward = 1;
            NewGenericDialog.instance.ShowCurrencyAward("DAILY REWARD!", currencyReward, CurrencyType.Gems);
        }
        
        okayButton.SetActive(true);
        
        // The step is saved only after the dialog is shown, so the next collection moves on to the
        // following box.
        currentReward += 1;
        KeychainPrefs.SetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, currentReward);
        
        lastRewardTime = System.DateTime.Now;
        
        
    }
    
    protected void OnHide()
    {
    }
    
    public void GoToArena()
    {
        DoneViewingReward();
        NewMainMenu.instance.ArenaPressed();
    }

    public void DoneViewingReward()
    {
        // Show registers this method as the back-button handler, so the close button and the back
        // button both release the popup here before hiding.
        BackButtonManager.Instance.ManualPopupClose();
        
        Close();
    }
    
    private void Close()
    {
        goToArenaButton.SetActive(false);
        showing = false;
        Hide();
    }
}

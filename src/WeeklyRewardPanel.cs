/*
 * Shows the weekly arena tournament popup. It displays the current rank or last week's rank,
 * lights the reward tier that rank earns, runs a live countdown to the tournament end, and offers
 * either Claim or Go To Arena. Rank and timing come from LeaderboardPanel. Last week's reward
 * counts as unclaimed only while ARENA_LAST_RANK_AWARDED_KEY is 0. Claiming sets the key to 1 and
 * grants gems for the stored last rank. Show registers the back-button handler, replays the slide
 * tween and fills the panel through SetupRewards. Close hides the panel and hands back handling to
 * the leaderboard.
 */
using UnityEngine;
using System;

public class WeeklyRewardPanel : NewPanelParent
{
	
	public static WeeklyRewardPanel instance;
	public static int baseReward = 20;
	
	public UILabel timeLeftLabel;
	public UILabel playAgainLabel;
	public UILabel rankLabel;
	public static string WEEKLY_STRING = "Weekly";
	public static string WEEK_STRING = "Week";
	
	public TweenPosition dailyRewardTween;
	
	public ToggleButton[] rewardBoxes;

	/// <summary>
	/// Ascending rank cutoffs for the three paid tiers. A rank below element 0 earns the best tier,
	/// and rewardAmounts[0] is that tier's payout.
	/// </summary>
	public int[] rewardThresholds;
	public int[] rewardAmounts;

	public GameObject okayButton;
	public GameObject exitXButton;
	public GameObject goToArenaButton;
	public GameObject claimPrizeButton;
	
	public bool showing = false;
	
	private DateTime shownOnMainToday = DateTime.MinValue;


	void Awake()
	{
		instance = this;
	}

	void Start()
	{

					
	}


	public void DisplayWithBattleButton()
	{
		shownOnMainToday = DateTime.Now;
		this.goToArenaButton.SetActive(true);
		this.exitXButton.SetActive(true);
		Show ();
	}
	
	public void Show()
	{
		BackButtonManager.Instance.OnPopupBackButtonPressed(DoneViewingReward);
		dailyRewardTween.Reset();
		this.Show(false);
		dailyRewardTween.Play(true);
		showing = true;

		SetupRewards(true);
		
		// Records that the weekly rewards popup has been shown at least once.
		KeychainPrefs.SetInt("HasShnWklyRwds", 1);
	}
	
	
	
	
	void SetupRewards( bool show = false)
	{
		if(show == true)
		{
			this.Show(false);	
		}
	
		int currentRank = LeaderboardPanel.instance.myRank;
		
		int numberWins = LeaderboardPanel.instance.NumberWinsForRank();
		// With fewer than 3 wins, the player is treated as unranked (rank 0), which earns tier 0.
		if(numberWins < 3)
		{
			currentRank = 0;
		}


		if(IsWeeklyAwardWaiting())
		{
			Debug.LogError("last weeks award is waiting...");
			// When last week's reward is unclaimed, the stored last rank replaces the live rank in
			// the label, the tier and the buttons.
			currentRank = KeychainPrefs.GetInt(DataKeys.ARENA_LAST_RANK_KEY);
			rankLabel.text = "Your rank last " + WEEK_STRING + " was: " + currentRank;
			playAgainLabel.text = 
				"Last " + (WEEK_STRING) + "'s tournament is done, click Claim Reward\n button to get your reward!" ;
			timeLeftLabel.enabled = false;
		}
		else
		{
			Debug.LogError("No reward waiting...");
			
			if(currentRank > 0)	
			{
				rankLabel.text = "Current rank: " + currentRank;
			}
			else
			{
				rankLabel.text = "Win 3 arena games to get a rank";	
			}
			
			// Rank 0 (unranked) is also below 25, so it gets the "Don't lose your place!" text.
			if(currentRank < 25)
			{
				playAgainLabel.text = "Don't lose your place!";
			}
			else{
				playAgainLabel.text = "Win arena matches to improve your ranking!";
			}
			timeLeftLabel.enabled = true;
		}


		// Tier from rank, using thresholds {10, 50, 100} as an example: rank 7 gives 3, rank 30
		// gives 2, rank 80 gives 1, and rank 100 or rank 0 gives 0.
		int currentRewardLevel = 0;

		if(currentRank > 0)
		{
			if(currentRank < rewardThresholds[0])
			{
				currentRewardLevel = 3;
			} else if(currentRank < rewardThresholds[1])
			{
				currentRewardLevel = 2;	
			} else if(currentRank < rewardThresholds[2])
			{
				currentRewardLevel = 1;	
			}	
		}
		Debug.LogError("Current rank: " + currentRank+ ", gives reward level = " + currentRewardLevel);

		// Box i lights when i equals the level minus 1, so level 3 lights box 2 and level 0 lights
		// none. Box i's label shows rewardAmounts[2-i], so box 2 shows the best-tier amount. The
		// indexing expects three boxes.
		for(int i = 0; i <=  rewardBoxes.Length-1; i++)
		{
			rewardBoxes[i].Toggle(false);
			
			if(i == (currentRewardLevel - 1))
			{
				rewardBoxes[i].Toggle (true);
			}
			rewardBoxes[i].amountLabel.text = "X" + rewardAmounts[2-i];
		}


		if(IsWeeklyAwardWaiting())
		{
			claimPrizeButton.SetActive(true);		
			goToArenaButton.SetActive(false);		
		} else {
			claimPrizeButton.SetActive(false);		
			goToArenaButton.SetActive(true);		
		}



		
	}
	/// <summary>
	/// Takes the secondsLeft snapshot and subtracts the time elapsed since it was fetched. The
	/// result goes negative once the tournament end has passed.
	/// </summary>
	TimeSpan HoursRemaining()
	{
		
		TimeSpan timeSinceCurrent = System.DateTime.Now - LeaderboardPanel.instance.timeRemainingFetchedAt;
		
		TimeSpan remain = TimeSpan.FromSeconds(LeaderboardPanel.instance.secondsLeft).Subtract(timeSinceCurrent);
		
		return remain;
	}

	TimeSpan remain;
	void Update()
	{
		if(isShowing)
		{
			remain = HoursRemaining();
			// Above 24 hours the label shows days and hours, so 30 hours reads "1 Days 6 Hours". A
			// negative value shows all zeros, and anything else shows HH:MM:SS.
			if(remain.TotalHours >  24)
			{
				timeLeftLabel.text = "The tournament ends in: " + string.Format("{0:D1} Days {1:D1} Hours",remain.Days, remain.Hours);
			} else if(remain.TotalSeconds < 0)
			{
				timeLeftLabel.text = "The tournament ends in: " + "00:00:00";
			}
			else{
				timeLeftLabel.text = "The tournament ends in: " + string.Format("{0:D2}:{1:D2}:{2:D2}",remain.Hours, remain.Minutes, remain.Seconds);

			}
		}
	}

	public void GoToArena()
	{
		DoneViewingReward();
		LeaderboardPanel.instance.Hide();
		NewArenaPanel.instance.Show();
		NewArenaPanel.instance.FindOpponents();
		
	}
	
	public void DoneViewingReward()
	{

		BackButtonManager.Instance.ManualPopupClose();
		Close();
	}
	
	void Close()
	{
		this.goToArenaButton.SetActive(false);
		showing = false;
		LeaderboardPanel.instance.ReenableBack();
		this.Hide();


	}


	public bool IsWeeklyAwardWaiting()
	{
		// A missing key defaults to -1, so only an explicit 0 counts as a waiting award.
		return (KeychainPrefs.GetInt(DataKeys.ARENA_LAST_RANK_AWARDED_KEY,-1) == 0);
	}

	/// <summary>
	/// Uses the same cutoffs as the displayed tiers. With thresholds {10, 50, 100}, a stored last
	/// rank of 30 pays rewardAmounts[1], and a rank of 0 or 100 pays 0.
	/// </summary>
	public int EarnedReward()
	{
		int currentRank = KeychainPrefs.GetInt(DataKeys.ARENA_LAST_RANK_KEY);
		int reward = 0;
		if(currentRank > 0)
		{
			if(currentRank < rewardThresholds[0])
			{
				reward = rewardAmounts[0];
			} else if(currentRank < rewardThresholds[1])
			{
				reward = rewardAmounts[1];
			} else if(currentRank < rewardThresholds[2])
			{
				reward = rewardAmounts[2];
			}	
		}
		return reward;
	}

	public void ClaimReward()
	{
		int currentRank = KeychainPrefs.GetInt(DataKeys.ARENA_LAST_RANK_KEY);
		// DoClaimReward runs while the message string is being built, so the gems are granted
		// before the dialog appears. SetupRewards then redraws the panel with no award waiting.
		NewGenericDialog.instance.ShowOk("Weekly Ranking Reward!", "Your rank last week was " + currentRank + ", earning you " + DoClaimReward() +" crystals!","OK");

		SetupRewards();

	}

	/// <summary>
	/// Sets the awarded flag to 1 and then grants the earned amount as free gems. The return value
	/// is the amount shown to the player.
	/// </summary>
	public int DoClaimReward()
	{
		int reward = EarnedReward();
		KeychainPrefs.SetInt(DataKeys.ARENA_LAST_RANK_AWARDED_KEY,1);
		InventoryManager.Instance.AwardCurrency(CurrencyType.Gems, InventoryManager.CurrencyAwardType.Free, reward);

		return reward;
	}

}

/*
 * Shows weekly leaderboard standings, either the game's top list or the list around the current
 * user, fetched through a BSGetLeaderboardService subscribed in Awake. Show picks the mode from
 * showingTop, handles first-visit tutorial and weekly-reward dialogs tracked in KeychainPrefs, and
 * then calls ShowTop or ShowMe. Those redraw a cached list or request a new one, guarded by
 * isLoading and a ten-second Timeout coroutine. LeaderboardLoaded caches each response by mode and
 * redraws through RefreshList and RefreshDelayed. A user counts as ranked only after three arena
 * wins recorded by IncrementArenaWinsForRank; below that, a progress bar replaces the list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class LeaderboardPanel : NewPanelParent
{
	public static LeaderboardPanel instance;
	
	public GameObject backButton;
	
	public GameObject rankPrefab;
	
	public BSGetLeaderboardService leaderboardService;

	public UIGrid leaderboardGrid;
	public UIDraggablePanel scrollPanel;
	public UICenterOnChild centerOnChild;
	
	public GameObject weeklyRewardBadge;
	
	public GameObject notRankedParent;
	public UILabel notRankedProgressLabel;
	public UISlider notRankedProgressBar;
	
	
	[HideInInspector]
	public List<BSRank> topGameList;
	[HideInInspector]
	public List<BSRank> userRankList;
	
	/// <summary>
	/// LeaderboardLoaded reads this when the reply arrives, so a response is filed under whichever
	/// mode is set at that moment.
	/// </summary>
	bool showingTop = false;
	/// <summary>
	/// Blocks new requests until a list is drawn, a failure arrives or Timeout fires.
	/// </summary>
	bool isLoading = false;
	bool cameFromArena = false;
	
	/// <summary>
	/// While true, the loading, error and top-list empty dialogs are held back so they don't
	/// replace the reward dialog. The reward dialog's button clears it.
	/// </summary>
	bool _showingRwd = false;
	bool showingRewardDialog
	{
		get{ return _showingRwd; }
		set{ _showingRwd = value; }
	}
	
	[HideInInspector]
	public int myRank = 1;
	[HideInInspector]
	public int secondsLeft = 1000;
	[HideInInspector]
	public DateTime timeRemainingFetchedAt;
	
	void Awake()
	{
		instance = this;
		
		base.Awake();
		
		weeklyRewardBadge.SetActive(false); 
		
		if(leaderboardService == null)
		{
			// Subscribing once in Awake means every response reaches LeaderboardLoaded, including
			// responses to requests made while the panel is hidden.
			leaderboardService = gameObject.AddComponent<BSGetLeaderboardService>();
		}
		
		leaderboardService.OnGetLeaderboardSuccess += LeaderboardLoaded;
		leaderboardService.OnGetLeaderboardFailure += LeaderboardFailed;
	}
	
	//In case we move this off the main menu panel
	public void FetchLeaderboardAndRank()
	{
		// Clears showingTop so the reply is cached as userRankList.
		showingTop = false;
		leaderboardService.GetLeaderboardForUser(BSUserManager.Instance.CurrentUser);
	}
	
	public void ResetLists()
	{
		// Forces the next ShowTop or ShowMe to request data instead of redrawing the cache.
		topGameList = null;
		userRankList = null;
	}

	public void ShowFromArena()
	{
		cameFromArena = true;
		Show();
	}
	
	public void ShowFromMain()
	{
		cameFromArena = false;
		Show();
	}
	
	public void Show()
	{
		Show(false);
		
		GameEvents.ScreenVisited( "Leaderboard" );
		
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
		
		CheckForWeeklyReward();
		
		if(showingTop)
		{
			ShowTop();
		}
		else
		{
			ShowMe();
		}
		
		if(! KeychainPrefs.HasKey("HasShnWklyRwds")) //We haven't shown the local user the ACTUAL explanation yet
		{   
			// The back button stays hidden and the badge stays shown until the HasShnWklyRwds key
			// exists; ReenableBack restores both.
			backButton.SetActive(false);
			weeklyRewardBadge.SetActive(true); 

		}
		else
		{   
			backButton.SetActive(true);
			weeklyRewardBadge.SetActive(false); 
		}

		
		if(! KeychainPrefs.HasKey("ShwnArnaExplan2")) //We haven't shown the local user the ACTUAL explanation yet
		{
			ReallyGenericDialog.Show(DialogType.LeaderboardTutorial);
			// Setting the key right after the dialog means the tutorial opens only once.
			KeychainPrefs.SetInt("ShwnArnaExplan2", 1);
		}
		
		KeychainPrefs.SetInt("HasShnLdrBrd", 1);//Local user has shown leader board
	}
	
	public bool HasShownLeaderboard()
	{
		return KeychainPrefs.HasKey("HasShnLdrBrd");
	}
	
	public void ReenableBack()
	{
		
		backButton.SetActive(true);
		weeklyRewardBadge.SetActive(false);
	}
	
	/// <summary>
	/// DoClaimReward runs at once and returns the amount, where 0 means no prize. The dialog opens
	/// 0.6 s later through DoDelayed, and its button reads "Claim Prize" only for a nonzero amount.
	/// </summary>
	public void CheckForWeeklyReward()
	{
		if(WeeklyRewardPanel.instance.IsWeeklyAwardWaiting())
		{
			int earnedReward = WeeklyRewardPanel.instance.DoClaimReward();
			int lastWeeksAchievedRank = KeychainPrefs.GetInt(DataKeys.ARENA_LAST_RANK_KEY);
			
			showingRewardDialog = true;
			
			StartCoroutine( DoDelayed(delegate()
			{
				NewGenericDialog.instance.ShowOk( WeeklyRewardPanel.WEEKLY_STRING + " Rankings reset!", 
													string.Empty, 
													(earnedReward == 0 ? "Ok" : "Claim Prize"),
													delegate()
													{	
														showingRewardDialog = false;
													});		
				
				// These labels are set after ShowOk so they fill the dialog that ShowOk just
				// opened.
				NewGenericDialog.instance.weeklyRankLabel.text = "Last " + WeeklyRewardPanel.WEEK_STRING + " you finished at\nRank #" + lastWeeksAchievedRank; 								
				NewGenericDialog.instance.weeklyPrizeParent.SetActive(true);
				
				if(earnedReward == 0)
				{
					NewGenericDialog.instance.weeklyPrizeLabel.text = "Sorry, you didn't qualify for a " + WeeklyRewardPanel.WEEKLY_STRING + " prize. Better luck this time!";
					NewGenericDialog.instance.weeklyPrizeIcon.SetActive(false);
					NewGenericDialog.instance.prizeAmountLabel.text = string.Empty;
					
				}
				else
				{
					NewGenericDialog.instance.weeklyPrizeLabel.text = "You received:";
					NewGenericDialog.instance.weeklyPrizeIcon.SetActive(true);
					NewGenericDialog.instance.prizeAmountLabel.text = string.Empty + earnedReward;
				
				}
				
				NewMainMenu.instance.CheckForLeaderboardReward();
			}));
		}
	}
	
	/// <summary>
	/// Started by name so ShowTop and ShowMe can restart it and the response handlers can stop it.
	/// After 10 s it clears the overlay and shows an error only while the panel is showing and no
	/// reward dialog is up, but it always clears isLoading.
	/// </summary>
	IEnumerator Timeout()
	{
		yield return new WaitForSeconds(10f);
		
		if(isShowing)
		{
			NewLoadPanel.Off();
			
			if(!showingRewardDialog)
			{
				NewGenericDialog.instance.Hide();
				NewGenericDialog.instance.ShowOk( "Error Loading Leaderboard", 
													"Unable to load leaderboard at this time, please try again later",
													"OK" );
			}
		}
		isLoading = false;
	}
		
	public void OnCloseClicked()
	{
		Hide();
		
		if(cameFromArena)
		{
			NewArenaPanel.instance.Show();
			NewArenaPanel.instance.FindOpponents();
		}
		else
		{
			NewMainMenu.instance.Show(false);
		}
	}
	
	public void OnWeeklyRewardClicked()
	{
		WeeklyRewardPanel.instance.Show();
	}
	
	void ShowTop()
	{
		if(! NewMainMenu.instance.IsNetworkAvail()) 
		{	
			NewGenericDialog.instance.ShowOk( "Not Connect", 
												"You need an internet connection to view the leaderboard",
												"OK" );		
			return;
		}
		
		if( isLoading )
		{
			Debug.Log("ShowTop - already loading");
			return;
		}	
		
		notRankedParent.SetActive(false);
		
		isLoading = true;
		
		ResetList();		
		
		centerOnChild.enabled = false;
		
		showingTop = true;
		
		if(topGameList != null)
		{
			Debug.Log("Already loaded top leaderboard, just refresh display...");
			RefreshList(topGameList);
		}
		else
		{
			Debug.Log("Not loaded top leaderboard, request...");
			
			if(!showingRewardDialog)
			{
				NewGenericDialog.instance.ShowNoButtons( "Loading", "Loading Top Leaderboard Standings..." );
			}
			StopCoroutine("Timeout");
			StartCoroutine("Timeout");
			leaderboardService.GetTopLeaderboardForGame(BSUserManager.Instance.CurrentUser);	
		}
	}
	
	void ShowMe()
	{
		if(! NewMainMenu.instance.IsNetworkAvail()) 
		{	
			NewGenericDialog.instance.ShowOk( "Not Connect", 
												"You need an internet connection to view the leaderboard",
												"OK" );
			return;
		}
		
		// With no signed-in user, the not-ranked progress is shown and no request is made.
		if(BSUserManager.Instance.CurrentUser == null)
		{
			isLoading = false;
			ShowNotRanked();
			return;
		}
		
		if( isLoading )
		{
			return;
		}
		
		isLoading = true;
		
		notRankedParent.SetActive(false);
		
		ResetList();		
		
		centerOnChild.enabled = false;
		
		showingTop = false;
		
		if(userRankList != null)
		{
			Debug.Log("Already loaded my leaderboard, just refresh display...");
			RefreshList(userRankList);
		}
		else
		{
			Debug.Log("Not loaded my leaderboard, request...");
			
			if(!showingRewardDialog)
			{
				NewGenericDialog.instance.ShowNoButtons( "Loading", "Loading Your Leaderboard Standing..." );
			}
			StopCoroutine("Timeout");
			StartCoroutine("Timeout");
			leaderboardService.GetLeaderboardForUser(BSUserManager.Instance.CurrentUser);
		}
	}

	private void LeaderboardLoaded(List<BSRank> ranks, int rank, int secLeft)
	{	
		Debug.LogError("Received leaderboard response, size of list: " + ranks.Count + ", rank: " + myRank + ", sec left: " + secondsLeft);
		
		myRank = rank;		
		secondsLeft = secLeft;	
		timeRemainingFetchedAt = DateTime.Now;
				
		if(showingTop)
		{
			topGameList = ranks;
		}
		else
		{
			userRankList = ranks;
		}
		
		// When the panel is not about to show, the reply is only cached, and the main menu
		// re-checks its reward state.
		if(! willShow)
		{
			Debug.LogError("LeaderboardPanel - not showing, call was prob from main menu, return");
			NewMainMenu.instance.CheckForLeaderboardReward();
			return;
		}
		
		
		
		StopCoroutine("Timeout");
		
		//Don't refresh reward dialog if already IN the reward dialog
		if(! showingRewardDialog)
	  		NewGenericDialog.instance.Hide();
		
		CheckForWeeklyReward();
		// Redraws only while a request is still pending; if Timeout has already cleared isLoading,
		// the data stays cached for the next Show.
		if(isLoading)
		{
			RefreshList(showingTop ? topGameList : userRankList);
		}
		else
		{
			isLoading = false;
			Debug.LogError("not loading, so not refreshing list");
		}
		
	}
	
	private void LeaderboardFailed(BSError e)
	{
		Debug.LogError("LeaderboardFailed: " + e.ToString());
		StopCoroutine("Timeout");
		
		if(! showingRewardDialog)
		{
		NewGenericDialog.instance.Hide();
		NewGenericDialog.instance.ShowOk( "Error Loading Leaderboard", 
												"An error occurred: " + e.Message,
												"OK" );	
		}
		
		isLoading = false;
	}
	
	void ResetList()
	{
		Debug.Log("[LeaderboardBug] - clearing list, has " + leaderboardGrid.transform.childCount);
		// Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
		// removes every child. gridItems is emptied first.
		leaderboardGrid.gridItems.Clear();
		for(int i = 0; i < leaderboardGrid.transform.childCount; i++)
		{
			Destroy(leaderboardGrid.transform.GetChild(i).gameObject);
		}
		
		leaderboardGrid.repositionNow = true;
	}
	
	public void ResetArenaWinsForRank()
	{
		KeychainPrefs.SetInt("ArnWns4Rnk", 0);
		KeychainPrefs.SetInt("PreArnWins", 0);
	}
	
	public void IncrementArenaWinsForRank()
	{		
		KeychainPrefs.SetInt("ArnWns4Rnk", KeychainPrefs.GetInt("ArnWns4Rnk", 0) + 1);
	}
	
	public int NumberWinsForRank()
	{
		return KeychainPrefs.GetInt("ArnWns4Rnk", 0);
	}
	
	void RefreshList(List<BSRank> ranks)
	{
		Debug.LogError("LeaderboardPanel - RefreshList -  ranks found: " + ranks.Count + ", number of wins for rank: " + NumberWinsForRank() + ", showing top: " + showingTop);
		// In user mode, fewer than three wins shows the progress panel even when ranks arrived.
		// The user-mode empty dialog ignores showingRewardDialog, and RefreshDelayed runs after
		// this check either way.
		if(ranks == null || ranks.Count == 0 || (!showingTop && NumberWinsForRank() < 3)) 
		{
			isLoading = false;
			if(!showingTop)
			{
				if(NumberWinsForRank() < 3)
				{
				ShowNotRanked();
				}
				else
				{
					StartCoroutine(DoDelayed(delegate()
					{
						NewGenericDialog.instance.ShowOk( "Leaderboard Empty", 
												"Not enough games on the leaderboard, play some more!",
												"OK" );	
					}));
				}
			}
			else if(! showingRewardDialog)
			{
				StartCoroutine(DoDelayed(delegate()
				{
					NewGenericDialog.instance.ShowOk( "Leaderboard Empty", 
											"Nobody has played and been added to the leaderboard for this week yet, go be the first!",
											"OK" );	
				}));
			}
			
		}
		
		StartCoroutine(RefreshDelayed(ranks));
	}
	
	void ShowNotRanked()
	{
		notRankedParent.SetActive(true);
		
		// For example, 2 wins shows "2/3" and a bar at about 0.67.
		notRankedProgressLabel.text = NumberWinsForRank() + "/3";
		notRankedProgressBar.sliderValue = NumberWinsForRank() / 3f;
	}
	
	IEnumerator DoDelayed(Action action)
	{
		yield return new WaitForSeconds(.6f);
		action();
	}
	
	/// <summary>
	/// Waits a frame, clears the grid, and waits again so the destroyed rows are gone before one
	/// row per rank is added. isLoading is cleared only at the end.
	/// </summary>
	IEnumerator RefreshDelayed(List<BSRank> ranks)
	{
		yield return null;
		
		ResetList();
		
		yield return null;
		
		Debug.Log("[LeaderboardBug] - adding to list: " + ranks.Count);
		foreach(BSRank r in ranks)
		{
			GameObject rankObj = NGUITools.AddChild(leaderboardGrid.gameObject, rankPrefab);
			
			// Every rankPrefab instance is expected to carry a LeaderboardButton.
			LeaderboardButton button = rankObj.GetComponent<LeaderboardButton>();
			button.Init(r.name, r.rank, r.points, r.isLocal);
		}
	
		leaderboardGrid.repositionNow = true;
		
		isLoading = false;
	}
}

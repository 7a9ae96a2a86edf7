/*
 * Drives the menu that lists the player's turn-based online games and starts a chosen game. Show
 * subscribes to the games manager's events and starts a refresh. Fetched games arrive in
 * GetGamesSuccess, where games with a negative turn are deleted in the background and the rest are
 * kept in currentGames. BuildGameList then sorts the games into sections, and UpdateState restarts
 * a coroutine that rebuilds the scroll list one row per frame, moving a shared yOffset down as
 * rows are placed. A selected game goes through LoadGame, then StartChallenge, which fetches
 * opponent data, and finally ContinueStartChallenge, which starts play and hides the menu.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class NewAsyncGameMenu : NewPanelParent 
{
	// Member variables
	public static NewAsyncGameMenu instance;
	
	public GameObject PlayButtonsPrefab;
	public GameObject SimplePlayButtonsPrefab;
	
	/// <summary>
	/// Parent of every row that AddItem creates; ClearList destroys those rows again.
	/// </summary>
	public GameObject ScrollListPanel;
	public GameObject TabPrefab;
	public GameObject UserButtonPrefab;
	public GameObject blocker;
	public GameObject GameButtonPrefab;
	public GameObject EpicPromoPrefab;
	public GameObject NewGameButtonPrefab;
	public GameObject fiveGameForEpicButton;
	
	public TowerDisplay towerDisplay;
	public Transform towerPosition;
	
	/// <summary>
	/// Row heights in list units: each is subtracted from yOffset after the row it follows is
	/// placed.
	/// </summary>
	public float tabSpace = 10.0f;
	public float spaceAfterHeaders = 35.0f;
	public float spaceForButton = 145.0f;
	
	/// <summary>
	/// Cap on how many rows per list build are told they may draw portraits; ClearList resets
	/// portraitsDrawn to zero.
	/// </summary>
	private int maxPortraits = 12;
	private int portraitsDrawn;
	
	/// <summary>
	/// Longest time, in real seconds, that WaitOnFacebook holds the list back.
	/// </summary>
	private const float FACEBOOK_TIMEOUT = 2f;
	/// <summary>
	/// True while WaitOnFacebook runs; BuildGameList then returns an empty list and UpdateState
	/// reports loading.
	/// </summary>
	private bool waitingOnFacebook;
	
	/// <summary>
	/// Running vertical position for the next row. AddItem adds it to the row's y and then
	/// subtracts the row height, so the first 80 spacer sits at +350 and the next row at +270.
	/// </summary>
	private float yOffset = 350.0f;
	private float  initYOffset = 350.0f;
	private string errorMessage = string.Empty;
	/// <summary>
	/// Every row added since the last ClearList, kept so they can all be destroyed together.
	/// </summary>
	private List<GameObject> scrollListItems = new List<GameObject>();

	/// <summary>
	/// Error from the last failed fetch, or null; passed on to UpdateStateRoutine.
	/// </summary>
	private string currentErrorMessage;
	/// <summary>
	/// Filtered result of the last fetch; null while a fetch is pending or after a failure.
	/// </summary>
	private List<BSGame> currentGames;
	private BSGetGameDataService getGameDataService;
	private NewGameList currentGameList;

	private bool loading;
	/// <summary>
	/// Counter used to prefix row names with a five-digit index, so row names sort in creation
	/// order.
	/// </summary>
	private int rowIndex;

	/// <summary>
	/// Empty object created in Awake and passed to AddItem as the template for blank gap rows.
	/// </summary>
	private GameObject spacer;
	/// <summary>
	/// Castle atlas name of the tower now displayed; UpdateCastle compares it with the stored
	/// preference.
	/// </summary>
	private string towerName;
	
	private bool newGameButtonAdded;
	/// <summary>
	/// Created on first use by RemoveGame and reused for every later delete.
	/// </summary>
	private BSDeleteGameService deleteService;
	
    /// <summary>
    /// Game whose data the service is fetching; read back in GetGameDataSuccess.
    /// </summary>
    private BSGame selectedGame;
    /// <summary>
    /// Carries StartChallenge's argument across the opponent fetch to ContinueStartChallenge.
    /// </summary>
    private bool isCont;
	/// <summary>
	/// Running list rebuild, kept so a new UpdateState call can stop it first.
	/// </summary>
	private Coroutine updateStateRoutine;

	// Unity methods
	private void Awake()
	{
		instance = this;
		base.Awake();
		
		// Created once and never parented to the list, so ClearList does not destroy it.
		spacer = new GameObject("ListSpacerPrefab");
	}
	
	private void Start()
	{
		Input.multiTouchEnabled = false;
		
		// Every login triggers a refresh; the handler is removed in OnDestroy.
		LoginManager.OnUserLoggedIn += OnRefreshClicked;
    }
	
	private void OnDestroy()
	{
		LoginManager.OnUserLoggedIn -= OnRefreshClicked;
	}
	
    private void OnEnable()
    {
    }
	
	private void OnDisable()
	{
	}
	
	/// <summary>
	/// Removing a handler that was never added does nothing for C# events, so this is safe to call
	/// before every subscription.
	/// </summary>
	private void UnobserveGetGamesService()
	{
		BSGamesManager.OnGetGamesSuccess -= GetGamesSuccess;
		BSGamesManager.OnGetGamesFailure -= GetGamesFailure;
		
		BSGamesManager.OnMatchmakingUsersUpdated -= RefreshView;
	}
	
    public void CloseBlocker()
    {
        blocker.SetActive(false);
    }
	
	// Public methods
    public void Show()
    {
		// Unsubscribing first means repeated Show calls leave one handler per event instead of
		// stacking duplicates.
		UnobserveGetGamesService();
		BSGamesManager.OnGetGamesSuccess += GetGamesSuccess;
		BSGamesManager.OnGetGamesFailure += GetGamesFailure;
		BSGamesManager.OnMatchmakingUsersUpdated += RefreshView;
	
		Debug.Log("[AsyncGameMenu] Show asyn game menu...");
		PersistentParticlePanel.instance.Show(PersistentParticlePanel.ParticleDensity.MED);

		// Hidden again at the end of UpdateStateRoutine.
		NewLoadPanel.On("Loading...");
		BackButtonManager.Instance.OnBackButtonPressed(BackToMain);

        CloseBlocker();
		Show(false);
		UpdateCastle();
		// OnRefreshClicked returns early unless willShow is true.
		OnRefreshClicked();
    }

	public void UpdateCastle()
	{
		// Rebuilds the tower only when the stored castle name, defaulting to "Basic", differs from
		// the one displayed.
		if(this.towerName != KeychainPrefs.GetString(DataKeys.USER_CASTLEATLAS, "Basic"))
		{
			// Writes the default so later reads of the key agree with what is shown.
			if(!KeychainPrefs.HasKey(DataKeys.USER_CASTLEATLAS))
				KeychainPrefs.SetString(DataKeys.USER_CASTLEATLAS, "Basic");
		    
			if(towerDisplay != null)
				Destroy(towerDisplay.gameObject);
			
			this.towerName = KeychainPrefs.GetString(DataKeys.USER_CASTLEATLAS, "Basic");
			// Resource path is the tower prefab prefix followed directly by the atlas name.
			GameObject newTower = Instantiate(Resources.Load(ResourceKeys.Prefab_Tower +towerName), Vector3.zero, Quaternion.identity) as GameObject;
			newTower.transform.parent = towerPosition;
			newTower.transform.localPosition = Vector3.zero;
			newTower.transform.localScale = Vector3.one;
			towerDisplay = newTower.GetComponent<TowerDisplay>();
			// The mine and rubble parts of the tower are hidden in the menu view.
			towerDisplay.mine1.SetActive(false);
			towerDisplay.mine2.SetActive(false);
			towerDisplay.mine3.SetActive(false);
		    towerDisplay.mineRubble.SetActive(false);
		}
	}
	
	public void Hide()
	{
		// Without unsubscribing, fetch results arriving while hidden would still rebuild the list.
		UnobserveGetGamesService();
		PersistentParticlePanel.instance.Hide();
		base.Hide();
	}

	// Button handlers
	private void PlayButtonPressed()
	{
        NewLoadPanel.On("Loading...");
		NewChooseGameTypePanel.instance.NoShowGameSelect();
		this.Hide();
	}

	private void BackToMain()
	{
		this.Hide();
		NewArenaPanel.instance.Show();
	}

	public void OpenGameTypeMenu()
	{
		this.Hide();
		NewChooseGameTypePanel.instance.NoShowGameSelect();
	}

	public void ShowDailyRewards()
	{
		DailyRewardPanel.Instance.Show();
	}
	
	public void OnRefreshClicked()
	{
		// Network time is requested on every refresh, even when the menu is not showing.
		FetchTime.GetInstance().GetNetworkTime("pool.ntp.org");
		
		if (willShow == false)
		{
			Debug.Log("[AsyncGameMenu] Not refreshing games, not showing async game menu");
			return;
		}
		
		// Once the five-friend-games reward is earned, its promo button is hidden.
		if (SocialManager.instance != null && SocialManager.instance.HasCompletedFbGamesForReward())
		{
			if (fiveGameForEpicButton != null)
			{
				fiveGameForEpicButton.SetActive(false);	
			}
		}
		

		
		if (NewMainMenu.instance.IsNetworkAvail() == false)
		{
			NewGenericDialog.instance.ShowOk("Not Connected", "You need an internet connection to view your games with friends!", "OK", null, false, false, false);
			return;
		}
		
		// false marks the fetch as not user-requested when passed to GetGames.
		LoadGamesList(false);
	}

	/// <summary>
	/// Logged-out users get an empty list rendered at once. Otherwise previous results are cleared
	/// and a fetch is started; results come back through GetGamesSuccess or GetGamesFailure.
	/// Facebook users first wait in WaitOnFacebook, and everyone else gets an immediate render of
	/// the current state.
	/// </summary>
	private void LoadGamesList(bool userRequested)
	{
		if (BSUserManager.Instance == null)
		{
			Debug.Log("[AsyncGameMenu] Not loading games, user manager is null");
			return;
		}

		if (BSUserManager.Instance.LoggedIn == false)
		{
			Debug.Log("[AsyncGameMenu] Not loading games, user not logged in");
			UpdateState(false, false, null, BuildGameList());
			return;
		}

		Debug.Log("[AsyncGameMenu] Loading games...");
		
		currentErrorMessage = null;
		currentGames = null;
		
		BSUser user = BSUserManager.Instance.CurrentUser;
		BSGamesManager.Instance.GetGames(userRequested);

		// Reset here; WaitOnFacebook sets it true again if started.
		waitingOnFacebook = false;

		if (user.IsFacebookUser())
		{
			StartCoroutine(WaitOnFacebook());
		}
		else 
		{
			RefreshView();
		}
	}

	private void RefreshView()
	{
		UpdateState();
	}

	/// <summary>
	/// Ignores results while a game is being played, so the list is not rebuilt mid-match and
	/// currentGames keeps its previous value.
	/// </summary>
	private void GetGamesSuccess(List<BSGame> games)
	{
		Debug.Log("[AsyncGameMenu] Got games list with # games = " + games.Count);

		bool DontRefreshGames = GameMain.instance.isPlaying;
		
		if(DontRefreshGames)
		{
			Debug.Log("[AsyncGameMenu] user still playing, no refresh ");
			return;
		}
		
		if(games != null) //if we have games, process those that were no completed our deleted by forfeit or whatever
		{
			// Games with a negative turn are deleted on the server. The coroutine runs on
			// ServiceGameObject's behaviour, so it is not stopped by this panel's StopCoroutine or
			// deactivation.
			var canceled_or_forfeited_games = games.FindAll(game => game.Turn < 0);
			ServiceGameObject.Script.StartCoroutine( RemoveGamesLoop(canceled_or_forfeited_games) );
			
			// Only non-negative turns are shown; turns [3, -1, 0] keep 3 and 0 and delete the -1
			// game.
			games = games.FindAll(game => game.Turn >= 0);
		}

		currentGames = games;
		RefreshView();
	}
	
	private void GetGamesFailure(BSError error)
	{
		Debug.Log("[AsyncGameMenu] Error loading games: " + error);
		
		// Clearing currentGames makes BuildGameList fall back to the matchmaking users list.
		currentErrorMessage = error.Message;
		currentGames = null;
		
		// For server error 500 the raw message is replaced by a generic dialog; the list still
		// refreshes below.
		if ( error.ErrorCode == 500 ) 
		{
			// Temp fix for 500 error code messages that are shown to users
			NewGenericDialog.instance.ShowOk("Oops", "There was an unknown error. Please try again in a few moments.", string.Empty, () => { }, false, false, false);
		}	
		
		RefreshView();
	}
	
	/// <summary>
	/// Deletes games one at a time, each with its own service component on ServiceGameObject. It
	/// stops at the first failed delete or when the user signs out, and any remaining games are
	/// left as they are.
	/// </summary>
	private static IEnumerator RemoveGamesLoop(List<BSGame> games)
	{
		foreach (BSGame g in games) 
		{
			if (BSUserManager.Instance.CurrentUser == null) { // the user was signed out
				break;
			}
			BSDeleteGameService deleteGameService = ServiceGameObject.GameObject.AddComponent<BSDeleteGameService>();
			// Null means still pending; the success and failure callbacks set it to true or false,
			// and the loop below polls it once per frame.
			bool? finished = null;
			deleteGameService.OnDeleteGameSuccess += (uuid) => {
				finished = true;
			};
			deleteGameService.OnDeleteGameFailure += (error) => {
				finished = false;
			};
			deleteGameService.DeleteGame (BSUserManager.Instance.CurrentUser, g);
			while (finished == null) {
				yield return null;
			}
			if (!(bool)finished) { // if the deletion was not successful for any reason, break out of the loop
				break;
			}
		}
	}

	/// <summary>
	/// Ends at whichever comes first: two real seconds, unaffected by timeScale, or the friends
	/// manager finishing its update. It then renders once.
	/// </summary>
	private IEnumerator WaitOnFacebook()
	{
		waitingOnFacebook = true;
		NewLoadPanel.instance.Show();
		
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < FACEBOOK_TIMEOUT
               && FacebookFriendsManager.instance.IsUpdating)
		{
			yield return null;
		}
		
		waitingOnFacebook = false;
		RefreshView();
	}

	// View state methods
	private NewGameList BuildGameList()
	{
		if (waitingOnFacebook || BSUserManager.Instance.LoggedIn == false)
		{
			return new NewGameList();
		}
		
		Debug.Log("NewAsynGameMenu - Current Games is "+(currentGames == null));
		if (currentGames == null)
		{
			return NewGameList.FromMatchmakingUsers(BSGamesManager.Instance.MatchmakingUsers);
		}

		List<BSGame> yourTurnGames = currentGames.FindAll(game => game.GetSublist() == BSGameExtensions.Sublist.YourTurn);
		List<BSGame> theirTurnGames = currentGames.FindAll(game => game.GetSublist() == BSGameExtensions.Sublist.TheirTurn);
		List<BSGame> gameOverGames = currentGames.FindAll(game => game.GetSublist() == BSGameExtensions.Sublist.GameOver);

		yourTurnGames.Sort(BSGameExtensions.SortByLastUpdatedDesc);
		theirTurnGames.Sort(BSGameExtensions.SortByLastUpdatedDesc);
		gameOverGames.Sort(BSGameExtensions.SortByLastUpdatedDesc); 
		
		
		List<FacebookUser> suggestedUsers = null;
		NewGameList.SuggestedUsersType suggestedUserType = NewGameList.SuggestedUsersType.None;
		bool foundAllSuggestedUsers = false;
		if (LoginManager.instance.IsLoggedInFb())
		{
            Debug.Log("Load suggested users... ");
			bool requestedFbData = false;
			// Returns whether every suggestion was found; requestedFbData reports whether Facebook
			// data had to be requested.
			foundAllSuggestedUsers = FacebookFriendsManager.instance.GetSuggestedGames(currentGames, out suggestedUsers, out requestedFbData);

			if (foundAllSuggestedUsers)
			{
				// A complete result that needed a Facebook request becomes Invite; one that did
				// not becomes NewGame.
				suggestedUserType = requestedFbData ? 
					NewGameList.SuggestedUsersType.Invite : 
					NewGameList.SuggestedUsersType.NewGame;
                Debug.LogError("Loaded suggested users, type is "+suggestedUserType);
			}
		}
		else //if not a FB user, do not load suggested users 
			Debug.LogError("Not FB user, do not Load suggested users... ");
		
		List<BSUser> friendsUsers = new List<BSUser>();
		// With incomplete suggestions and no your-turn games, the suggestions are emptied and
		// typed None, so no suggestion section is drawn.
		if (foundAllSuggestedUsers == false && yourTurnGames.Count == 0)
		{
			suggestedUsers = new List<FacebookUser>();
			suggestedUserType = NewGameList.SuggestedUsersType.None;
			
            friendsUsers = BSGamesManager.Instance.MatchmakingUsers;
        }

		if (suggestedUsers != null)
		{
            Debug.Log(" suggested users found = "+ suggestedUsers.Count);
        }

		return new NewGameList(yourTurnGames, theirTurnGames, gameOverGames, 
		                    suggestedUsers, suggestedUserType,
		                    new List<BSUser>());
	}
	
	/// <summary>
	/// Treats the list as loading while either the games manager is busy or WaitOnFacebook is
	/// running.
	/// </summary>
	public void UpdateState()
	{
        Debug.Log("[NewAsyncGameMenu] - BSGamesManager isLoading: " + BSGamesManager.Instance.IsLoading + ", is waiting on fb: " + waitingOnFacebook);
		UpdateState(BSGamesManager.Instance.IsLoading || waitingOnFacebook, 
		            BSUserManager.Instance.LoggedIn,
		            currentErrorMessage,
		            BuildGameList());
	}
	
	public void UpdateState(bool newLoading, bool isLoggedIn,
						 string newErrorMessage, NewGameList gameList)
	{
        // Stopping the previous rebuild keeps two coroutines from adding rows to the same list at
        // once; the new one starts with ClearList.
        if (updateStateRoutine != null) StopCoroutine(updateStateRoutine);
        updateStateRoutine = StartCoroutine( UpdateStateRoutine(newLoading, isLoggedIn, newErrorMessage, gameList) );
	}

    /// <summary>
    /// When not loading, the list is cleared and rebuilt top-down, yielding a frame between rows.
    /// The order is Your Turn, or otherwise suggestions; then Their Turn; then a "No Games in
    /// Progress" header if neither turn section was drawn; then Finished Games. While loading, the
    /// existing rows stay. The load panel is hidden half a second after any path.
    /// </summary>
    private IEnumerator UpdateStateRoutine(bool newLoading, bool isLoggedIn,
                         string newErrorMessage, NewGameList gameList)
    {
        // Set up new state
        errorMessage = newErrorMessage ?? string.Empty;
        loading = newLoading;
        currentGameList = gameList;
        if (loading)NewLoadPanel.instance.Show();


        bool someMultiplayerStuffShowing = false;
        int gamesAdded = 0;
        bool gameInProgress = false; newGameButtonAdded = false;

        // Update ListView items
        if (loading == false && currentGameList != null)
        {
            ClearList();
            // Leading 80-unit gap above the first header.
            AddItem(spacer, 80f);

            // Your Turn
            if (currentGameList.YourTurnGames.Count > 0)
            {
                gameInProgress = true;
                someMultiplayerStuffShowing = true;
                GameObject tab = AddTab("Your Turn");
                AddItem(spacer, spaceAfterHeaders);
                yield return new WaitForEndOfFrame();
                int currentGame = 0;
                foreach (BSGame game in currentGameList.YourTurnGames)
                {
                    GUIGameDescription gd = AddGame(game, tab);
                    gamesAdded++;
                    currentGame++;
                    yield return new WaitForEndOfFrame();
                }
                AddPlayButtonIfNecessary(tab);
                yield return new WaitForEndOfFrame();
            }
            // Suggested Games
            else if (currentGameList.CurrSuggestedUsersType != NewGameList.SuggestedUsersType.None)
            {
                someMultiplayerStuffShowing = true;
                GameObject tab;
                if (currentGameList.CurrSuggestedUsersType == NewGameList.SuggestedUsersType.NewGame)
                    tab = AddTab("Suggested Games");
                else
                    tab = AddTab("Invite Friends");
                

                AddItem(spacer, spaceAfterHeaders);
                yield return new WaitForEndOfFrame();
                int currentGame = 0;
                foreach (FacebookUser user in currentGameList.SuggestedUsers)
                {
                    Debug.Log("A. Adding suggested user: " + user.FacebookName);
                    GUIUserDescription gd = AddUser(user, tab);
                    gamesAdded++;
                    currentGame++;
                    yield return new WaitForEndOfFrame();
                    // A 20-unit gap follows each suggested user row.
                    AddItem(spacer, 20f);
                }
                AddPlayButtonIfNecessary(tab);
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }
            // Their Turn
            if (currentGameList.TheirTurnGames.Count > 0)
            {
                gameInProgress = true;
                someMultiplayerStuffShowing = true;
                GameObject tab = AddTab("Their Turn");
                AddItem(spacer, spaceAfterHeaders);
                yield return new WaitForEndOfFrame();
                int currentGame = 0;
                foreach (BSGame game in currentGameList.TheirTurnGames)
                {
                    GUIGameDescription gd = AddGame(game, tab);
                    gamesAdded++;
                    currentGame++;
                    yield return new WaitForEndOfFrame();
                }
                AddPlayButtonIfNecessary(tab);
                yield return new WaitForEndOfFrame();
            }

            // Only your-turn or their-turn games count here; a suggestions section still produces
            // this header.
            if (gameInProgress == false)
            {
                GameObject tab = AddTab("No Games in Progress");
                
                AddItem(spacer, spaceAfterHeaders);
                yield return new WaitForEndOfFrame();
                AddPlayButtonIfNecessary(tab);
                AddItem(spacer, tabSpace);
            }


            // Game Over
            if (currentGameList.GameOverGames.Count > 0)
            {
                someMultiplayerStuffShowing = true;
                GameObject tab = AddTab("Finished Games");
                yield return new WaitForEndOfFrame();
                AddItem(spacer, spaceAfterHeaders);
                int currentGame = 0;
                foreach (BSGame game in currentGameList.GameOverGames)
                {
                    GUIGameDescription gd = AddGame(game, tab);
                    gamesAdded++;
                    currentGame++;
                    yield return new WaitForEndOfFrame();
                }
                AddItem(spacer, tabSpace);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
            AddItem(spacer, tabSpace + 20);
            yield return new WaitForEndOfFrame();
        }
        else if (isLoggedIn == false)
        {

            ClearList();
            yield return new WaitForEndOfFrame();
			AddPlayButtonIfNecessary(null);
            yield return new WaitForEndOfFrame();
        }
        else
        {
            Debug.Log("[AsyncGameMenu] Not refreshing games, loading is: " + loading);
        }

        yield return new WaitForSeconds(0.5f);
        NewLoadPanel.instance.Hide();
    }
	
	// List view methods
	private void RepositionOnList(GameObject go, float height)
	{
		go.transform.localPosition = new Vector3(
            go.transform.localPosition.x,
            go.transform.localPosition.y + yOffset,
            go.transform.localPosition.z);
		
		yOffset -= height;
	}

	private void AddPlayButtonIfNecessary(GameObject tab)
	{
	}

	/// <summary>
	/// A game row takes spaceForButton. InitData is told whether portraits are still allowed, and
	/// its return value is added to the portrait count.
	/// </summary>
	private GUIGameDescription AddGame(BSGame game, GameObject tab)
	{
		GameObject gameButton = AddItem(GameButtonPrefab, spaceForButton);
		GUIGameDescription playButtonDescription = gameButton.GetComponent<GUIGameDescription>();
		
		// Points the row at this panel's GameObject.
		playButtonDescription.targetGameObject = gameObject;
		portraitsDrawn += playButtonDescription.InitData(game, portraitsDrawn < maxPortraits);
		
		return playButtonDescription;
	}


	/// <summary>
	/// Instantiates the template under the scroll panel, places it, names it and records it for
	/// ClearList.
	/// </summary>
	private GameObject AddItem(GameObject prefab, float height)
	{
		GameObject instance = NGUITools.AddChild(ScrollListPanel, prefab);
		RepositionOnList(instance, height);
		
		// Row 3 gets the prefix "00003 - " in front of its instantiated name.
		instance.name = string.Format("{0:00000} - {1}", rowIndex, instance.name);
		++rowIndex;
		scrollListItems.Add(instance);
		
		return instance;
	}
	
	
	private GameObject AddTab(string title)
	{
		// Section headers take 60 units of list height.
		GameObject tabInstance = AddItem(TabPrefab, 60);
	    GUISectionHeader sectionHeader = tabInstance.GetComponent<GUISectionHeader>();
		sectionHeader.SetTitle(title);
		
		float width = sectionHeader.Label.relativeSize.x * sectionHeader.Label.transform.localScale.x;
		return tabInstance;
	}
	
	/// <summary>
	/// The portrait counter rises by one only while under the cap, so it stops at maxPortraits.
	/// </summary>
	private GUIUserDescription AddUser(FacebookUser user, GameObject tab)
	{
		GUIUserDescription userDescription = CreateUserObject(tab);
		
		userDescription.InitData(user, portraitsDrawn < maxPortraits);
		if (portraitsDrawn < maxPortraits)
		{
			portraitsDrawn++;
		}
		
		return userDescription;
	}
	
	private GUIUserDescription AddUser(BSUser user, GameObject tab)
	{
		GUIUserDescription userDescription = CreateUserObject(tab);
		
		userDescription.InitData(user.Name, user, portraitsDrawn < maxPortraits);
		if (portraitsDrawn < maxPortraits)
		{
			portraitsDrawn++;
		}
		
		return userDescription;
	}

	/// <summary>
	/// Each user row takes 120 units and grows its section header's tab sprite by 121 in y, so the
	/// header background extends over the rows added under it. Clicks call OnUserClicked on this
	/// panel.
	/// </summary>
	private GUIUserDescription CreateUserObject(GameObject tab)
	{
		GameObject userButton = AddItem(UserButtonPrefab, 120f);
		
		// Temporary fix to resize sprite
		GUISectionHeader sectionHeader = tab.GetComponent<GUISectionHeader>();
		
		if (sectionHeader != null)
		{
			sectionHeader.tabSprite.localScale += new Vector3(0, 121, 0);
		}
		
		// Add UIButtonMessage with targetGameObject
		UIButtonMessage buttonMessage = userButton.GetComponent<UIButtonMessage>();
		buttonMessage.target = gameObject;
		buttonMessage.functionName = "OnUserClicked";
		
		// Initialize with user
		GUIUserDescription userDescription = userButton.GetComponent<GUIUserDescription>();
		
		// Temp bug fix to move collider behind checkmark
		BoxCollider boxCollider = userButton.GetComponent<Collider> () as BoxCollider;
		if ( boxCollider != null )
		{
			Vector3 moveCollider = boxCollider.center;
			moveCollider.z = -2;
			boxCollider.center = moveCollider;
		}
		
		return userDescription;
	}

	/// <summary>
	/// Resets row counters and the offset before destroying rows; Unity's Destroy takes effect at
	/// the end of the frame.
	/// </summary>
	public void ClearList()
	{
		portraitsDrawn = 0;
		rowIndex = 0;
		yOffset = initYOffset;

		foreach (GameObject item in scrollListItems)
		{
			Destroy(item);
		}
		
		scrollListItems = new List<GameObject>();
		
	}


    /// <summary>
    /// A null game is still passed on to GameSelected.
    /// </summary>
    public void OnGameClicked(BSGame game)
    {
		if (game != null)
		{
			Debug.Log("[NewAyncGameMenu]OnGameClicked - game against: " + game.OtherName);
		}
		else
		{
			Debug.Log("[NewAyncGameMenu]OnGameClicked - suggested game clicked?");
		}
		
        GameSelected(game);
    }

    public void OnGameForfeitClicked(BSGame game)
    {
		Debug.Log("[NewAyncGameMenu]OnGameForfeitClicked - game against: " + game.OtherName);
		
        DeleteGame(game);
    }

    public void OnGameNotifyClicked(BSGame game)
    {
        // Logged as a nudge before the notify request is sent.
        StatsTracking.logEvent("nudgePressed");
		NotifyGame(game);
    }

	// Additional handlers
	public void GameSelected(BSGame game)
	{
        NewLoadPanel.On("Loading...");
		LoadGame(game);
	}
	
	/// <summary>
	/// Opens the invite list with no preselected Facebook ids or user ids.
	/// </summary>
	public void NewGame()
	{
		Debug.Log("[NewAyncGameMenu] - NewGame should open invite list, not yet refactored");

		HashSet<string> invitedFacebookIds = new HashSet<string>();
		HashSet<ulong> invitedUserIds = new HashSet<ulong>();

		MenuManager.Instance.OpenInviteList(new List<string>(), new List<ulong>());
	}
	
	public void NotifyGame(BSGame game)
	{
		// Each call adds a new notify service component to this object.
		BSNotifyGameService notifyGameService = gameObject.AddComponent<BSNotifyGameService>();
		notifyGameService.NotifyGame(BSUserManager.Instance.CurrentUser, game);
	}
	
	/// <summary>
	/// Finished games are worded as removal, others as forfeit; only Yes leads to RemoveGame.
	/// </summary>
	public void DeleteGame(BSGame game)
	{
		// Ask for confirmation before deleting game
		string title = "Confirm";
		string message = null;
		if (game.IsGameOver())
		{
			message = "Are you sure you wish to remove this game?";
		}
		else
		{
			message = "Are you sure you wish to forfeit this game?";
		}
		
		NewGenericDialog.instance.ShowYesNo(title,
		                                       message,
		                                       string.Empty,
		                                       string.Empty,
		                                       () => RemoveGame(game),
		                                       () => { });
	}
	
	public void RemoveGame(BSGame game)
	{
		// Delete the game
        NewLoadPanel.On("Deleting game data...");
		
		// Handlers are attached once, when the service is created, so repeated deletes do not
		// stack them.
		if (deleteService == null)
		{
			deleteService = gameObject.AddComponent<BSDeleteGameService>();
			deleteService.OnDeleteGameSuccess += DeleteGameSuccess;
			deleteService.OnDeleteGameFailure += UpdateGameFailure;
		}
		
		// The locally cached state is dropped before the server delete, whatever its outcome.
		GameStateCache.Delete(game);
		deleteService.DeleteGame(BSUserManager.Instance.CurrentUser, game);
	}
	
	private void DeleteGameSuccess(string uuid)
	{
		StartCoroutine(Finished("Submitted!", true));
	}
	
	private void UpdateGameFailure(BSError error)
	{
		Debug.LogError("[NewAyncGameMenu]Error deleting game: " + error);
		StartCoroutine(Finished("Error: " + error.Message, false));
	}
	
	/// <summary>
	/// Shows the result for half a real second. On success it refreshes and keeps the panel up
	/// three more seconds; on failure it hides at once.
	/// </summary>
	private IEnumerator Finished(string resultMessage, bool success)
	{
        NewLoadPanel.On(resultMessage);
		
		float startTime = Time.realtimeSinceStartup;
       	while (Time.realtimeSinceStartup - startTime < 0.5f)
		{
			yield return null;
		}
		
        if (success)
        {
		    OnRefreshClicked();
	    
		    startTime = Time.realtimeSinceStartup;
		    while (Time.realtimeSinceStartup - startTime < 3.0f)
		    {
			    yield return null;
		    }
	    
		    NewLoadPanel.Off();
	    }
        else
        {
            NewLoadPanel.Off();
        }
	}
	
	public void OnRandomClicked()
	{
		NewMatchMakingHandler.instance.StartMatchmaking();
	}

	/// <summary>
	/// A Facebook user with id 0 is invited through their invite token, and InviteSuccess shows the
	/// confirmation. Any other Facebook user, or a plain user, starts an invite game.
	/// </summary>
	public void OnUserClicked(GameObject buttonClicked)
	{
 		Debug.LogError("[NewAyncGameMenu] PLAY SUGGESTED GAME NOT IMPLEMENTED?");

		StatsTracking.logEvent("suggestedGameStarted");
		
		GUIUserDescription userButton = buttonClicked.GetComponent<GUIUserDescription>();
		if (userButton != null )
		{
			if (userButton.fbUser != null)
			{
				if (userButton.fbUser.FacebookId == 0) 
				{
					Debug.Log("NewAsyncGameMenu - user had fb id of 0, send fb invite with user token: "+userButton.fbUser.FacebookInviteToken);

					SocialManager.instance.DoFacebookInviteWithToken(userButton.fbUser.FacebookInviteToken, InviteSuccess);
				}
				else
				{
		        	StartInvite(userButton.fbUser);
		    	}
			}
			else if (userButton.user != null)
			{
				StartInvite(userButton.user);
			}
		}
	}

	public void InviteSuccess()
	{
		NewGenericDialog.instance.ShowOk("Invite Succeeded", "Your invitation has been sent!", "OK", null, false, false, false);
	}

	public void StartInvite(FacebookUser fbUser)
	{
		// Builds a partial user from only the Facebook name and id.
		BSUser user = BSUser.PartialUser(null, fbUser.FacebookName, null, fbUser.FacebookId);
		StartInvite(user);
	}
	
	public void StartInvite(BSUser user)
	{
		if (LoginManager.instance.IsLoggedIn())
		{
			StartGameWithSpecificUser(user);
		}
		else
		{
			NewGenericDialog.instance.ShowOk("Not Logged In", "You must be logged in to play suggested games", "OK", null, false, false, false);
		}
	}

    /// <summary>
    /// Tries three paths in order: a pending matchmade game, cached state, then a server fetch that
    /// continues in GetGameDataSuccess or GetGameDataFailure. Each path starts the challenge as a
    /// continued game.
    /// </summary>
    public void LoadGame(BSGame selGame)
    {
		Debug.Log("[NewAyncGameMenu].LoadGame()");
        if (CheckForPendingMatchmadeGame(selGame))
        {
			Debug.Log("[NewAyncGameMenu].LoadGame() - pending matched game");
            return;
        }

        if (TryLoadFromCache(selGame))
        {
			Debug.Log("[NewAyncGameMenu].LoadGame() - load from cache");
            return;
        }

        currentErrorMessage = null;

		Debug.Log("[NewAyncGameMenu].LoadGame() - load game from data service");
        selectedGame = selGame;
        // A new service component is added for each fetch, with handlers bound to that component.
        getGameDataService = gameObject.AddComponent<BSGetGameDataService>();
        getGameDataService.OnGetGameDataSuccess += GetGameDataSuccess;
        getGameDataService.OnGetGameDataFailure += GetGameDataFailure;
        getGameDataService.GetGameData(selGame);
    }

    public bool CheckForPendingMatchmadeGame(BSGame selectedGame)
    {
        // A game with no opponent uuid on the player's turn is treated as a matchmade game still
        // waiting for an opponent.
        if (selectedGame.OtherUuid == null && selectedGame.IsMyTurn())
        {
			Debug.Log("[NewAyncGameMenu].CheckForPendingMatchmadeGame() ");
            GameState.ResetForMatchmaking(selectedGame);
            
			StartCoroutine(StartChallenge(true));

            return true;
        }

        return false;
    }

    public bool TryLoadFromCache(BSGame selectedGame)
    {
        // Null means nothing cached for this game, so LoadGame falls through to the server fetch.
        GameState gameState = GameStateCache.Read(selectedGame);

        if (gameState != null)
        {
			Debug.Log("[NewAyncGameMenu].TryLoadFromCache() ");
            GameState.ResetWithActiveGame(selectedGame, gameState);

            StartCoroutine(StartChallenge(true));

			return true;
		}

		return false;
	}

	public void StartGameWithSpecificUser(BSUser opponent)
	{
		Debug.Log("[NewAyncGameMenu].StartGameWithSpecificUser() ");
		
		NewLoadPanel.On("Loading...");
		GameState.ResetForInvite(opponent);
        
		// false marks this as a new game rather than a continued one.
		StartCoroutine(StartChallenge(false));
	}

	private void GetGameDataSuccess(byte[] data)
	{
		Debug.Log("[NewAyncGameMenu].GetGameDataSuccess() - load game from data service SUCCESS");

		getGameDataService = null;
		
		// The deserializer is chosen from the data itself.
		IGameStateDeserializer deserializer = GameStateDeserializer.GetDeserializer(data);
		GameState gameState = deserializer.Deserialize(data);
		GameState.ResetWithActiveGame(selectedGame, gameState);

		StartCoroutine(StartChallenge(true));
	}
	
	/// <summary>
	/// Refuses to start while a game is already playing. The flag is set before the first yield, so
	/// a second call in the same frame exits. It waits one frame so the load panel shows,
	/// subscribes to the opponent events and fetches arena data for the session's game opponent or,
	/// without a game, its Opponent. The opponent name stored here stays if the fetch fails.
	/// </summary>
	public IEnumerator StartChallenge(bool isContinuedGame)
	{
		if (GameMain.instance.isPlaying)
		{
			Debug.LogError("[NewAyncGameMenu].StartChallenge - almost started duplicate game!");
			yield break;
		}
		GameMain.instance.isPlaying = true;
		
		Debug.LogError("[NewAyncGameMenu].StartChallenge - Load the game!!");
		//transferring params over because we have to wait for opponent data to leave menu
		isCont = isContinuedGame;
		
		NewLoadPanel.On("Loading...");
		
		//wait for end of frame for loading to appear if playing from cache
		yield return null;
		
		GameMain.instance.isPlaying = true;
		
		ArenaOpponentsManager.instance.OnFbOpponentDataFound += FbOpponentFound;
		ArenaOpponentsManager.instance.OnFbOpponentDataError += FbOpponentError;
		
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null) {
			KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_NAME, GameState.multiplayerSession.Game.OtherName);
		
			Debug.LogError("[NewAyncGameMenu].StartChallenge - game exists, fetch opponent arena data using game other user... game other stuff = "+
				GameState.multiplayerSession.Game.ToString());
			
			ArenaOpponentsManager.instance.FetchArenaOpponent(
	            NewArenaPanel.instance.GetArenaUser(),
	            GameState.multiplayerSession.Game.OtherUuid,
                GameState.multiplayerSession.Game.OtherUserId,
                GameState.multiplayerSession.Game.OtherUserUniq);
		} else {
			Debug.LogError("[NewAyncGameMenu].StartChallenge - game doesn't exists, fetch opponent arena data... opp userid = " + 
				GameState.multiplayerSession.Opponent.UserId + ", opp userUniq = " + GameState.multiplayerSession.Opponent.UserUniq);
			
			KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_NAME, GameState.multiplayerSession.Opponent.Name);
			
			ArenaOpponentsManager.instance.FetchArenaOpponent(
	            NewArenaPanel.instance.GetArenaUser(),
	            GameState.multiplayerSession.Opponent.Uuid,
                GameState.multiplayerSession.Opponent.UserId,
                GameState.multiplayerSession.Opponent.UserUniq);
		}
	}
	
	/// <summary>
	/// Starts play with the flag saved by StartChallenge, closes the invite panels and this menu,
	/// and hides the load panel after half a second.
	/// </summary>
	public IEnumerator ContinueStartChallenge()
	{
		Debug.LogError("[NewAyncGameMenu].ContinueStartChallenge - finish Loadithe game!!");
		
		SoundManager.GetInstance.UnmuteGameSound();
		
		CardGameManager.instance.Show(false);
        UIHandler.instance.ResetTowers();
		GameMain.instance.StartChallengeGame(isCont);
		
		if (FacebookOpponentsPanel.instance.isShowing)
			FacebookOpponentsPanel.instance.Hide();
			
		// Close the inviteWindow.
		if (NewEmailInvitePanel.instance != null && NewEmailInvitePanel.instance.isShowing)
			NewEmailInvitePanel.instance.Hide();
		
		Hide();

        yield return new WaitForSeconds(0.5f); //this 0.5f doesnt really contribute to loading
	    NewLoadPanel.Off();
	}
	
	private void FbOpponentFound(ArenaOpponentInformation fbFriendData)
	{
		// Both handlers are removed so a later challenge does not trigger this one again.
		ArenaOpponentsManager.instance.OnFbOpponentDataFound -= FbOpponentFound;
		ArenaOpponentsManager.instance.OnFbOpponentDataError -= FbOpponentError;

		Debug.LogError("[NewAyncGameMenu].FbOpponentFound - found opponent arena data, set name = "+
			fbFriendData.name+", castle = "+fbFriendData.castle);
		
		// Overwrites the opponent name saved in StartChallenge and adds avatar and castle.
		KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_NAME, fbFriendData.name);
		KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_AVATAR, fbFriendData.texID);
		KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_CASTLEATLAS, fbFriendData.castle);

		StartCoroutine(ContinueStartChallenge());
	}
	
	/// <summary>
	/// The game still starts without arena data, using the name saved in StartChallenge.
	/// </summary>
	private void FbOpponentError(BSError error)
	{
		ArenaOpponentsManager.instance.OnFbOpponentDataFound -= FbOpponentFound;
		ArenaOpponentsManager.instance.OnFbOpponentDataError -= FbOpponentError;
		
		Debug.LogError("[NewAyncGameMenu].FbOpponentError - failed to load opponent arena data");
		
		StartCoroutine(ContinueStartChallenge());
	}

	private void GetGameDataFailure(BSError error)
	{
		Debug.Log("[NewAyncGameMenu].GetGameDataFailure() - load game from data service FAILURE");
		
		// Clears the reference; the failed component stays on the GameObject.
		getGameDataService = null;
		StartCoroutine(FinishedWithFailure("Error: " + error.Message));
	}
	
	private IEnumerator FinishedWithFailure(string resultMessage)
	{
		// The load panel is turned off a frame before the error dialog appears.
		NewLoadPanel.Off();
        yield return null;
		NewGenericDialog.instance.ShowOk("Error", resultMessage, "OK", null, false, false, false);
	}
	
	/// <summary>
	/// Explains the reward for finishing five games with friends.
	/// </summary>
	private void FiveGamesForPack()
	{
		NewGenericDialog.instance.ShowOk("Free Epic Pack!", "Finish 5 games with friends to earn a card pack with guaranteed epic card!",  "OK", null, false, false, false);		
	}
}

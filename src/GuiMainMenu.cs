/*
 * Builds the main menu's scrolling list from the GameList that GameListMenuHandler passes to
 * UpdateState, and turns button clicks into calls on that handler, MenuManager and GameHud.
 * UpdateState restarts a coroutine that clears the list and then adds section tabs, game and user
 * rows, More Games rows and spacers, one per frame. Every row goes through AddItem, which places
 * it below the previous row by lowering yOffset, numbers its name and records it in
 * scrollListItems, so ClearList can destroy it and reset the layout. AddressBundles runs on Start
 * and on each OnEnable to hide, move or remove the starter bundle button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using P31RestKit;

/// <summary>
/// This is our main controller handling the menu.
/// Its purpose is to display the UI based on the data it is given
/// and send actions based on user input
///
/// This controller should have no reference to web services or anything else.
///
/// The menu handler updates this when it knows something changed
/// </summary>
public class GuiMainMenu : GameListMenuView
{
    /// <summary>
    /// Height of a spacer row. Section endings add extra to it.
    /// </summary>
    public float tabSpace = 16;

    public UIButton bundleButton;
    public GameObject AdPrefab;

    public int coinCount = 0;
    public UILabel CoinCountLable;
    /// <summary>
    /// Caps how many rows are asked to draw a portrait. portraitsDrawn counts toward it, and
    /// ClearList resets the count.
    /// </summary>
    private int maxPortraits = 12;
    /// <summary>
    /// Pass in the menu handler that is receiving the calls
    /// actions will be based on what is in this list
    /// </summary>
    public GameObject gameMenuHandler;
    /// <summary>
    /// The feedback panel that gets the views from here
    /// </summary>
    public GuiMenuFeedback feedbackPanel;

    public GuiMenuGameList gameListPanel;
    public GameObject GameButtonPrefab;

    public ProductInAppPanel inAppPanel;

    public ProductPanel storePanel;

	public ProductPanel boardsStorePanel;

    public GuiMenuStats statsPanel;

    public GameObject RateUsNowPrefab;
    public GameObject MoreGamesPrefab;
    public GameObject PHOfferwallPrefab;

    public float lastScore;
    public UILabel lastScoreLable;

    public float lastTopSpeed;
    public UILabel lastTopSpeedLable;

    public GuiMenuLogin loginPanel;

    public GuiMenuOptions optionsPanel;
    public GuiMenuWaiting waitingPanel;
    public GameObject PlayButtonsPrefab;
    public GameObject SimplePlayButtonsPrefab;

    public GameObject ScrollListPanel;

    /// <summary>
    /// This value is added to the next row's own local y. Each AddItem lowers it by the row height,
    /// and ClearList restores initYOffset. For example, a 231-high tab lands at +350 and leaves
    /// 119, so the next 114-high game row lands at +119 and leaves 5.
    /// </summary>
    private float yOffset = 350;
    private float initYOffset = 350;

    private int portraitsDrawn;
    public GameObject TabPrefab;

    public GameObject UserButtonPrefab;
    public GuiMenuVersus versesPanel;

    public UILabel aiLabel;
    public UILabel pnpLabel;

    private string errorMessage = string.Empty;
    private GameListMenuHandler.GameList currentGameList;
    /// <summary>
    /// Assigned by SetHandler. The rebuild and most click handlers call into it, so SetHandler must
    /// run before them.
    /// </summary>
    private GameListMenuHandler gameListMenuHandler;
    private bool loading;
    /// <summary>
    /// The running rebuild, kept so UpdateState can stop it before starting another.
    /// </summary>
    private Coroutine updateStateCoroutine;

    private bool openedMultiplayerMenuSinceLastPnP = false;
    private int rowIndex;
    private GameObject spacer; //added so we can add "padding" at the bottom of the list

    /// <summary>
    /// keep track of scroll list items so they can be cleared out 
    /// before adding new stuff
    /// </summary>
    private List<GameObject> scrollListItems = new List<GameObject>();

    public GameOverScript gameOverScript;
    public GameObject multiplayerMenus;
    public GameObject nonMultiButtons;
    public UIWidgetHelper notConnectedMessage;

    private void Awake()
    {
        // Only ever used as the prefab for spacer rows. AddItem adds a fresh copy each time, which
        // takes up list height but shows nothing.
        spacer = new GameObject("ListSpacerPrefab");
    }

    private void Start()
    {
        if (gameOverScript)
            gameOverScript.InitGameOverScript();

        openedMultiplayerMenuSinceLastPnP = true;
        AddressBundles();

        // Fills the not-connected label through FetchSettings, passing the English message and the
        // ServerMessage key.
        notConnectedMessage.GetComponent<UILabel>().text  = FetchSettings.GetInstance.GetSetting<string>("Unable to connect to server, please check your connection and try again.", new string[] {"ServerMessage"});
    }

    private void Update()
    {
    }

    /// <summary>
    /// Do it once on startup and each time the menu is brought back into view
    /// </summary>
    protected void AddressBundles()
    {

		// Without a StarterBundleTimeTracker instance, the button is left as it is.
		if(StarterBundleTimeTracker.GetInstance == null)
			return;

        //hide if this wasn't triggered, either by reactivation
        if (!StarterBundleTimeTracker.GetInstance.ShouldDisplay())
        {
            if (bundleButton != null)
            {
                NGUITools.SetActive(bundleButton.gameObject, false);
                GameObject.DestroyObject(bundleButton.gameObject);
                // Nulling the field makes later calls from OnEnable skip the button, so it does
                // not come back while this menu lives.
                bundleButton = null;
            }
        }
        //it is set to display - but should it be moved?
        else
        {
            if (bundleButton != null)
            {
                // Only the Amazon and Google platform values change a displayed button. Amazon
                // slides it to x -160 and keeps y and z. Google removes it. Any other platform
                // leaves it in place.
                if ("Amazon" == GameConstants.app_platform)
                {
                    //slide it over 
                    Vector3 temp = bundleButton.gameObject.transform.localPosition;
                    bundleButton.gameObject.transform.localPosition = new Vector3(-160, temp.y, temp.z);
                }
                //else get rid of it ... they need to request starter pack
                else if ("Google" == GameConstants.app_platform)
                {
                    NGUITools.Destroy(bundleButton.gameObject);
                    bundleButton = null;
                }
            }
        }
    }

    // OnEnable is called when the object becomes enabled and active
    protected override void OnEnable()
    {
        base.OnEnable();
        // Re-checks the bundle button each time the menu becomes active.
        AddressBundles();
        SoundManager.GetInstance.PlayMenuMusic(false);
    }

    /// <summary>
    /// Set the coin count and refresh its label
    /// </summary>
    /// <param name="newCoins">
    /// A <see cref="System.Int32"/>
    /// </param>
    public void SetCoins(int newCoins)
    {
        coinCount = newCoins;

        if (CoinCountLable)
        {
            // Concatenating with an empty string turns the count into text.
            CoinCountLable.text = string.Empty + newCoins;
        }
    }

    /// <summary>
    /// Make this the menu handler for it
    /// </summary>
    /// <param name="handler">
    /// A <see cref="GameListMenuHandler"/>
    /// </param>
    public override void SetHandler(GameListMenuHandler handler)
    {
        gameListMenuHandler = handler;
    }

    /// <summary>
    /// Given the current data, display it.
    /// </summary>
    /// <param name="newLoading">
    /// A <see cref="System.Boolean"/>
    /// </param>
    /// <param name="isLoggedIn">
    /// A <see cref="System.Boolean"/>
    /// </param>
    /// <param name="newErrorMessage">
    /// A <see cref="System.String"/>
    /// </param>
    /// <param name="gameList">
    /// A <see cref="GameListMenuHandler.GameList"/>
    /// </param>
    public override void UpdateState(bool newLoading, bool isLoggedIn, string newErrorMessage, GameListMenuHandler.GameList gameList)
    {
        if (updateStateCoroutine != null)
            StopCoroutine(updateStateCoroutine);
        updateStateCoroutine = StartCoroutine(UpdateStateRoutine(newLoading, isLoggedIn, newErrorMessage, gameList));
    }

    /// <summary>
    /// Just update it when it says.
    /// It can take a minute for the view to be created.
    /// </summary>
    /// <param name="newLoading">
    /// A <see cref="System.Boolean"/>
    /// </param>
    /// <param name="isLoggedIn">
    /// A <see cref="System.Boolean"/>
    /// </param>
    /// <param name="newErrorMessage">
    /// A <see cref="System.String"/>
    /// </param>
    /// <param name="gameList">
    /// A <see cref="GameListMenuHandler.GameList"/>
    /// </param>
    private IEnumerator UpdateStateRoutine(bool newLoading, bool isLoggedIn, string newErrorMessage, GameListMenuHandler.GameList gameList)
    {
        // A null error message is stored as empty. The list is rebuilt only when not loading and a
        // GameList is given. Otherwise, a logged-out user gets just the play buttons, and in any
        // other case the existing rows stay.
        errorMessage = newErrorMessage ?? string.Empty;
        loading = newLoading;
        currentGameList = gameList;

        if (loading)
        {
            // The load screen is hidden at the end only after a finished load on a device that has
            // the FrstPlayed key.
            GameHud.GetInstance.ShowLoadScreen(string.Empty);
        }

        // Set when any multiplayer section is built; it decides whether nonMultiButtons is shown.
        bool someMultiplayerStuffShowing = false;

        int gamesAdded = 0;

        if (!loading && currentGameList != null)
        {
            ClearList();
            AddPlayButtons();

            // Your Turn and the suggested-users section are exclusive: suggested users appear only
            // when there are no Your Turn games. Their Turn and Finished Games are added
            // independently afterward.
            if (currentGameList.YourTurnGames.Count > 0)
            {
                someMultiplayerStuffShowing = true;
                GameObject tab = AddTab("Your Turn");
                // Each tab and row is followed by a frame wait, so a long list is built over many
                // frames.
                yield return new WaitForEndOfFrame();

                int currentGame = 0;
                foreach (BSGame game in currentGameList.YourTurnGames)
                {
                    GUIGameDescription gd = AddGame(game, tab);
                    gamesAdded++;
                    currentGame++;

                    yield return new WaitForEndOfFrame();
                }

                // With any network reach, the tab's background grows 124 and yOffset drops a
                // further 65 before the 156-high More Games row, so this adds 221 to the section's
                // layout.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    GUISectionHeader secHead = tab.GetComponent<GUISectionHeader>();
                    if (secHead != null)
                        secHead.tabSprite.localScale += new Vector3(0, 124, 0);

                    yOffset -= 65;

                    AddMoreGames();

                }

                AddItem(spacer, tabSpace + 50);
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }
            else if (currentGameList.SuggestedUsersType != GameListMenuHandler.SuggestedUsersType.None)
            {

                someMultiplayerStuffShowing = true;
                GameObject tab;

                // NewGame titles the tab Suggested Games. Any other type other than None titles it
                // Invite Friends.
                if (currentGameList.SuggestedUsersType == GameListMenuHandler.SuggestedUsersType.NewGame)
                {
                    tab = AddTab("Suggested Games");
                }
                else
                {
                    tab = AddTab("Invite Friends");
                }
                yield return new WaitForEndOfFrame();

                int currentGame = 0;
                foreach (FacebookUser user in currentGameList.SuggestedUsers)
                {
                    Debug.Log("A. Adding suggested user: " + user.FacebookName);
                    GUIUserDescription gd = AddUser(user, tab);
                    // Suggested users count toward gamesAdded just like games.
                    gamesAdded++;
                    currentGame++;

                    yield return new WaitForEndOfFrame();
                }

                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    GUISectionHeader secHead = tab.GetComponent<GUISectionHeader>();
                    if (secHead != null)
                        secHead.tabSprite.localScale += new Vector3(0, 124, 0);
                    yOffset -= 65;

                    AddMoreGames();
                }

                AddItem(spacer, tabSpace + 50);
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }
            else if (currentGameList.MatchmakingUsers.Count > 0)
            {
            }

            if (currentGameList.TheirTurnGames.Count > 0)
            {
                someMultiplayerStuffShowing = true;
                GameObject tab = AddTab("Their Turn");
                yield return new WaitForEndOfFrame();

                int currentGame = 0;
                foreach (BSGame game in currentGameList.TheirTurnGames)
                {
                    GUIGameDescription gd = AddGame(game, tab);
                    gamesAdded++;
                    currentGame++;

                    yield return new WaitForEndOfFrame();
                }

                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    GUISectionHeader secHead = tab.GetComponent<GUISectionHeader>();

                    if (secHead != null)
                        secHead.tabSprite.localScale += new Vector3(0, 124, 0);

                    yOffset -= 65;

                    AddMoreGames();
                }

                AddItem(spacer, tabSpace + 50);
                yield return new WaitForEndOfFrame();
            }

            //If there are games the user can delete, display them separately
            if (currentGameList.GameOverGames.Count > 0)
            {
                someMultiplayerStuffShowing = true;
                GameObject tab = AddTab("Finished Games");
                yield return new WaitForEndOfFrame();

                int currentGame = 0;
                foreach (BSGame game in currentGameList.GameOverGames)
                {
                    GUIGameDescription gd = AddGame(game, tab);
                    gamesAdded++;
                    currentGame++;

                    yield return new WaitForEndOfFrame();
                }

                // Finished Games get a taller spacer (tabSpace + 147) and no More Games row.
                AddItem(spacer, tabSpace + 147);
                yield return new WaitForEndOfFrame();
            }

            // nonMultiButtons is hidden when any multiplayer section was built and shown
            // otherwise.
            if (someMultiplayerStuffShowing)
            {
                Debug.Log("multi stuff showing, hide nonmulti");
                nonMultiButtons.SetActive(false);
            }
            else
            {
                nonMultiButtons.SetActive(true);
            }


            // With more than four rows, play buttons are added after the sections as well as
            // before them.
            if (gamesAdded > 4)
            {
                AddPlayButtons();
            }
            yield return new WaitForEndOfFrame();
            // Three tabSpace spacers close the list.
            AddItem(spacer, tabSpace);
            yield return new WaitForEndOfFrame();
            AddItem(spacer, tabSpace);
            yield return new WaitForEndOfFrame();
            AddItem(spacer, tabSpace);
            yield return new WaitForEndOfFrame();
        }
        else if (!isLoggedIn)
        {
            //this is called when signing in or signing out
            ClearList();
            // Reached when logged out while loading or without a GameList. It waits a frame
            // between clearing and adding the play buttons.
            yield return new WaitForEndOfFrame();
            AddPlayButtons();
            yield return new WaitForEndOfFrame();
        }

        // Without the FrstPlayed key, the load screen stays up after this rebuild.
        if (!loading && KeychainPrefs.HasKey("FrstPlayed"))
        {
            GameHud.GetInstance.HideLoadScreen();
        }

        yield break;
    }

    public override void ToggleNotConnectedMessage(bool toggle)
    {
        notConnectedMessage.ControlVisible = toggle;
        // While the message shows, dragging is disabled and the list is cut down to the play
        // buttons. Hiding the message re-enables dragging but does not rebuild the rows.
        ScrollListPanel.GetComponent<UIDraggablePanel>().enabled = !toggle;
        if (toggle)
        {
            ClearList();
            AddPlayButtons();
        }
    }


    /// <summary>
    /// Continue to add the game to the list from the game anchor
    /// </summary>
    /// <param name="go">
    /// A <see cref="GameObject"/>
    /// </param>
    private void RepositionOnList(GameObject go, float height)
    {
        // The prefab's own local y is kept and yOffset is added to it, so a prefab's y acts as an
        // offset within its row.
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y + yOffset, go.transform.localPosition.z);

        yOffset -= height;
    }

    private void AddAd(string title)
    {
        Debug.Log("AddAd");
        // A 110-high row whose header title is set after the row is created.
        GameObject itemOb = AddItem(AdPrefab, 110);

        GUISectionHeader secHead = itemOb.GetComponent<GUISectionHeader>();

        secHead.SetTitle(title);
    }

    private void AddMoreGames()
    {
        GameObject itemOb = AddItem(MoreGamesPrefab, 156);

        // AppStoreLinkManager fills the new row's content.
        AppStoreLinkManager.GetInstance.prepareMoreGamesContainer(itemOb);
    }

    private GUIGameDescription AddGame(BSGame game, GameObject tab)
    {
        GameObject item = AddItem(GameButtonPrefab, 114);

        //Set the background height
        GUISectionHeader secHead = tab.GetComponent<GUISectionHeader>();
        // Each game row grows the section tab's background sprite by 114, the row height, so the
        // tab backs all of its rows.
        if (secHead != null)
            secHead.tabSprite.localScale += new Vector3(0, 114, 0);

        GUIGameDescription gameDesc = item.GetComponent<GUIGameDescription>();
        gameDesc.targetGameObject = gameObject;

        // InitData is told whether the cap still allows a portrait, and it returns the amount
        // added to portraitsDrawn.
        portraitsDrawn += gameDesc.InitData(game, (portraitsDrawn < maxPortraits));

        return gameDesc;
    }

    private GameObject AddItem(GameObject prefab, float height)
    {
        GameObject itemOb = NGUITools.AddChild(ScrollListPanel, prefab);

        RepositionOnList(itemOb, height);

        // Prefixes the name with the row index padded to five digits, such as 00003 - name, so
        // names sort in the order rows were added.
        itemOb.name = string.Format("{0:00000} - {1}", rowIndex, itemOb.name);
        rowIndex++;

        scrollListItems.Add(itemOb);

        return itemOb;
    }

    private void AddPlayButtons()
    {
    }


    /// <summary>
    /// Add the title 
    /// </summary>
    /// <param name="title">
    /// A <see cref="System.String"/>
    /// </param>
    private GameObject AddTab(string title)
    {
        // Tabs take 231 of list height. The rows that follow in the section stretch the tab's
        // sprite.
        GameObject itemOb = AddItem(TabPrefab, 231);
        GUISectionHeader secHead = itemOb.GetComponent<GUISectionHeader>();

        secHead.SetTitle(title);

        float smallTabOffset = secHead.Label.relativeSize.x * secHead.Label.transform.localScale.x;

        return itemOb;
    }


    private GUIUserDescription AddUser(FacebookUser user, GameObject tab)
    {
        GUIUserDescription gameUserDesc = CreateUserObject(tab);

        // The portrait flag is read before the count rises, and this count stops at maxPortraits.
        gameUserDesc.InitData(user, (portraitsDrawn < maxPortraits));

        if (portraitsDrawn < maxPortraits)
            portraitsDrawn++;

        return gameUserDesc;
    }

    private GUIUserDescription AddUser(BSUser user, GameObject tab)
    {
        GUIUserDescription gameUserDesc = CreateUserObject(tab);

        gameUserDesc.InitData(user.Name, user, (portraitsDrawn < maxPortraits));

        if (portraitsDrawn < maxPortraits)
            portraitsDrawn++;

        return gameUserDesc;
    }

    private GUIUserDescription CreateUserObject(GameObject tab)
    {
        // User rows take 120 of list height, while the tab's background grows 121.
        GameObject item = AddItem(UserButtonPrefab, 120);

        //Set the background height
        GUISectionHeader secHead = tab.GetComponent<GUISectionHeader>();

        if (secHead != null)
            secHead.tabSprite.localScale += new Vector3(0, 121, 0);


        // Clicking the row sends OnUserClicked to this menu, which reads the GUIUserDescription
        // from the clicked object.
        UIButtonMessage buttonMessage = item.GetComponent<UIButtonMessage>();
        buttonMessage.target = gameObject;
        buttonMessage.functionName = "OnUserClicked";

        GUIUserDescription userDesc = item.GetComponent<GUIUserDescription>();

        // Moves the row's box collider center to z -2 and keeps x and y. Rows without a
        // BoxCollider are left alone.
        BoxCollider collider = item.GetComponent<Collider>() as BoxCollider;
        if (collider != null)
        {
            Vector3 newCenter = collider.center;
            newCenter.z = -2;
            collider.center = newCenter;
        }
        return userDesc;
    }

    private void ClearList()
    {
        // Resets the portrait count, name index and layout offset, then destroys every tracked
        // row, so the next AddItem starts at the top.
        portraitsDrawn = 0;
        rowIndex = 0;
        yOffset = initYOffset;

        foreach (GameObject ob in scrollListItems)
        {
            Destroy(ob);
        }
        scrollListItems = new List<GameObject>();
    }

    public void OnAchieveClicked()
    {
    }

    public void OnCloseClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        Debug.Log("closing window");

        // Reactivates the menu handler object before hiding this view.
        gameMenuHandler.gameObject.active = true;

        Hide();
    }

    public void OnFeedbackClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        if (feedbackPanel)
        {
            feedbackPanel.Show();
        }
    }

    public void OnSpinnerClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.OpenSpinner();
    }

    public void OnGameClicked(BSGame game)
    {
        GameHud.GetInstance.PlayButtonSound();
        gameListMenuHandler.GameSelected(game);
    }

    /// <summary>
    /// Called when "forfeit" is clicked for a game
    /// </summary>
    /// <param name="game">
    /// A <see cref="BSGame"/>
    /// </param>
    public void OnGameForfeitClicked(BSGame game)
    {
        GameHud.GetInstance.PlayButtonSound();
        gameListMenuHandler.DeleteGame(game);
    }

    public void OnGameNotifyClicked(BSGame game)
    {
        StatsTracking.logEvent("nudgePressed");
        GameHud.GetInstance.PlayButtonSound();
        gameListMenuHandler.NotifyGame(game);
    }

    public void OnInviteClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        if (loginPanel)
        {
            loginPanel.Show();
        }
    }

    public void OnNewGameClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        gameListMenuHandler.NewGame();
    }

    public void OnPHOfferWallClicked()
    {
        OfferwallManager.Instance.ShowPHOfferWall();
    }

    public void OnLogoutClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        // Clears the rows and restores the play buttons before the handler is told to log out.
        ClearList();
        AddPlayButtons();
        gameListMenuHandler.Logout();
    }

    public void OnOptionsClicked()
    {
        StatsTracking.logEvent("optionsScreenOpened");
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.OpenOptions();
        optionsPanel.refreshPreferences();
    }

    public void OnPlayClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        // A locally cached game state is resumed. Without one, a fresh local game is set up.
        GameState gs = GameStateCache.ReadLocal();
        if (gs == null)
        {
            GameState.ResetForLocalPlay();
        }
        else
        {
            GameState.ResetCachedLocalGame(gs);
        }

        if (GameHud.GetInstance)
        {
            gameMenuHandler.gameObject.active = true;

            Hide();

            // Chains the screens: the versus menu, then from its callback the power-ups menu,
            // whose callback runs GameHud's play step.
            MenuManager.Instance.OpenVersusMenu(GameState.multiplayerSession.Game, GameState.instance,
                delegate
                {
                    MenuManager.Instance.OpenPowerUpsMenu(false,
                        delegate
                        {
                            GameHud.GetInstance.DoPlayButtonStuff();
                        }
                        , null);
                });
        }
    }

    public void OnRandomClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.StartMatchmaking();
    }

    public void OnRefreshClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        gameListMenuHandler.UserRequestedRefresh();
    }

    public void OnStatsClicked()
    {
        StatsTracking.logEvent("statsScreenOpened");
        GameHud.GetInstance.PlayButtonSound();

        Debug.Log("OnStatsClicked");
        MenuManager.Instance.OpenStats();
    }

    public void OnStoreClicked()
    {
        MenuManager.Instance.OpenStorePanel();
    }

    public void OnBoardStoreClicked()
    {
        MenuManager.Instance.OpenBoardStorePanel();
    }

    public void OnInAppClicked()
    {
        Debug.LogError("Open In App Clicked()");
        MenuManager.Instance.OpenInAppPanel();
    }

    public void OnUserClicked(GameObject buttonClicked)
    {
        // The event is logged before the button is checked. A Facebook user takes precedence over
        // a BSUser, and a button with neither does nothing further.
        StatsTracking.logEvent("suggestedGameStarted");
        GameHud.GetInstance.PlayButtonSound();

        GUIUserDescription userDesc = buttonClicked.GetComponent<GUIUserDescription>();

        if (userDesc != null && userDesc.fbUser != null)
        {
            gameListMenuHandler.UserSelected(userDesc.fbUser);
        }
        else if (userDesc != null && userDesc.user != null)
        {
            gameListMenuHandler.UserSelected(userDesc.user);
        }
    }
}

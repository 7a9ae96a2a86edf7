/*
 * Runs the game's menu navigation as a stack of IMenuHandler panels, where the top entry is the
 * visible menu and the entries below it are the back history. Assigning currentMenu deactivates
 * the old top, pops it if it does not opt into the stack, then pushes and activates the new menu
 * and syncs banner ads. Awake publishes the singleton and hooks user-manager events; each user
 * update sets currentLoginType and may run a one-shot onLogin callback, so actions that needed a
 * login (multiplayer, matchmaking, new game, invites) can resume. Game entry points empty the
 * stack and set isAiSelected or isPassAndPlaySelected, which StartGame reads and then clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuManager : MonoBehaviour, ISocialManagerObserver
{


    /// <summary>
    /// Records how the current user signed in; None makes the multiplayer entry points send the
    /// player to the login screen first.
    /// </summary>
    public enum LoginType {
        None,
        Email,
        Facebook,
        Guest
    }

    /// <summary>
    /// The top entry is the shown menu and the lower entries are what GoBack returns to. A handler
    /// whose AddToMenuStack is false is popped as soon as another menu replaces it, so it never
    /// becomes a back target.
    /// </summary>
    private Stack<IMenuHandler> menuStack = new Stack<IMenuHandler>();
    /// <summary>
    /// Set to None in Awake and changed afterwards only by UserUpdated.
    /// </summary>
    private LoginType currentLoginType;

    public FacebookInviteMenuHandler facebookInviteMenu;
    public FacebookLoginMenuHandler facebookLoginMenu;
    public FinishGameMenuHandler finishGameMenu;
    public GameListMenuHandler gameListMenu;
    public InterstitialMenuHandler interstitialMenu;
    public PullMessageMenuHandler pullMessageMenu;
    public InviteSendMenuHandler inviteSendMenu;
    public InviteListMenuHandler inviteListMenu;
    public LoadGameMenuHandler loadGameMenu;
    public LoginMenuHandler loginMenu;
    public ChooseGameHandler chooseGameTypeMenu;
    public PasswordMenuHandler passwordMenu;
    public MatchmakingMenuHandler matchmakingMenu;
    public PowerUpsMenuHandler powerUpsMenu;
    public SpinnerHandler spinnerMenu;
    public UpdateGameMenuHandler updateGameMenu;
    public VersusMenuHandler versusMenu;
    public WelcomeMenuHandler welcomeMenu;
    public AchievementMenuHandler achievementMenu;
    public LeaderboardMenuHandler leaderboardMenu;
    public VanillaMenuHandler optionsMenu;
    public VanillaMenuHandler statsMenu;
    public VanillaMenuHandler storeMenu;
    public VanillaMenuHandler boardStoreMenu;
    public VanillaMenuHandler inAppMenu;
    public VanillaMenuHandler offerwallPanel;
    public FacebookFriendsManager fbFriendsManager;
    public GuiMenuNetworkFailure networkFailurePopup;

    public bool isPassAndPlaySelected;
    public bool isAiSelected;
    public GameObject wordGameGroup;

    /// <summary>
    /// Assigned in Awake, so the most recently awakened MenuManager is the one Instance returns.
    /// </summary>
    private static MenuManager sharedInstance = null;

    /// <summary>
    /// Becomes true in OpenLoginMenu; after that, guests are no longer sent to the login screen
    /// before multiplayer actions.
    /// </summary>
    private bool showedLoginForGuest = false;
    /// <summary>
    /// One-shot continuation for an action that was waiting on a login. UserUpdated takes and
    /// clears it on every user update, but only invokes it after a non-refresh login.
    /// </summary>
    private Action onLogin;

    public static MenuManager Instance {
        get { return sharedInstance; }
    }

    public IMenuHandler currentMenu {
        get {
            // Returns null when the stack is empty, which callers such as IsShowing and
            // UpdateBanners treat as no menu shown.
            return menuStack.Count == 0 ? null : menuStack.Peek();
        }
        // Example: with [gameList], assigning pullMessageMenu (AddToMenuStack false) deactivates
        // gameList but keeps it, giving [gameList, pullMessage]. Assigning optionsMenu next
        // deactivates and pops pullMessage, giving [gameList, options]. Assigning null only
        // deactivates the old top, and pops it only if it did not opt into the stack.
        set {
            if (menuStack.Count > 0) {
                IMenuHandler oldTopItem = menuStack.Peek();
                oldTopItem.Deactivate();

                if (! oldTopItem.AddToMenuStack) {
                    menuStack.Pop();
                }
            }
            if (value != null) {
                menuStack.Push(value);
                value.Activate();
            }
            UpdateBanners();
        }
    }

    /// <summary>
    /// Only the top needs deactivating, because the setter already deactivated each lower entry
    /// when it was covered. The stack is cleared before the assignment so the setter finds it empty
    /// and does not deactivate that menu a second time. Passing null leaves no menu and hides
    /// banners.
    /// </summary>
    private void ResetMenuStack(IMenuHandler newBaseMenu = null) {
        if (menuStack.Count > 0) {
            menuStack.Peek().Deactivate();
        }
        menuStack.Clear();

        currentMenu = newBaseMenu;
    }

    public LoginType CurrentLoginType {
        get { return currentLoginType; }
    }

    /// <summary>
    /// The network-failure hook is assigned with = rather than +=, so it replaces any earlier
    /// handler; OnDestroy sets it back to null.
    /// </summary>
    void Awake() {
        sharedInstance = this;
        BSUserManager.OnCurrentUserUpdated += UserUpdated;
        BSUserManager.CanAuthenticate += CanAuthenticateUser;
        BSUserManager.OnRequestPassword += PasswordRequested;
        BSBaseService.OnNetworkFailureOccurred = OnNetworkError;
        
        currentLoginType = LoginType.None;
    }
    
    /// <summary>
    /// A missing "FrstPlayed" key marks the first launch.
    /// </summary>
    void Start() {
        SocialManager.instance.AddObserver(this);
            // Check if a single player game has been played
            // If not, launch a single player game
            // If already played, launch the menus
            if(!KeychainPrefs.HasKey("FrstPlayed"))
            {
                StartCoroutine(CheckFirstPlayForAIGame());
            }
            else
            {
                OpenGameList();
            }
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            GoBack();
        }
    }

    /// <summary>
    /// Polls Time.realtimeSinceStartup, so both waits ignore timeScale: 3 seconds on the load
    /// screen with menus closed, then the AI game starts, then 1 more second. The key is written
    /// last, so if the app stops before that point the next launch runs this sequence again.
    /// </summary>
    IEnumerator CheckFirstPlayForAIGame()
    {
        Debug.Log("Show Loading..");
        GameHud.GetInstance.ShowLoadScreen("First wet your feet with a single player game!");
        CloseMenus();
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - start < 3) {
            yield return null;
        }
        Debug.Log("Hide Loading..");
        GameHud.GetInstance.HideLoadScreen();

        StartAIGame();
        
        start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - start < 1) {
            yield return null;
        }
        KeychainPrefs.SetInt("FrstPlayed", 1);
    }

    void OnDestroy() {
        BSUserManager.OnCurrentUserUpdated -= UserUpdated;
        BSUserManager.CanAuthenticate -= CanAuthenticateUser;
        BSUserManager.OnRequestPassword -= PasswordRequested;
        BSBaseService.OnNetworkFailureOccurred = null;
        SocialManager.instance.RemoveObserver(this);
    }

    /// <summary>
    /// The button sound plays even when nothing changes. The bottom menu is never popped, and the
    /// top menu can refuse through CanUseBackButton. The setter is bypassed here, so the revealed
    /// menu is reactivated directly and banners are refreshed to match it.
    /// </summary>
    public void GoBack() {
        GameHud.GetInstance.PlayButtonSound();
        if (menuStack.Count <= 1)
            return;
        if (!menuStack.Peek().CanUseBackButton)
            return;

        IMenuHandler oldMenu = menuStack.Pop();
        oldMenu.Deactivate();

        IMenuHandler newTopMenu = menuStack.Peek();
        newTopMenu.Activate();
        UpdateBanners();
    }


    /// <summary>
    /// The pending callback is taken and cleared before any early return, so a waiting action is
    /// dropped if the update arrives during gameplay, as a refresh, or as a logout.
    /// </summary>
    private void UserUpdated(bool isLoggedIn, BSUser newUser, bool isRefresh) {
        Action callback = onLogin;
        onLogin = null;
        // While the GameMain object is active in the hierarchy, the menus are left untouched.
        if (GameMain.instance != null && GameMain.instance.gameObject.activeInHierarchy) {
            return;
        }

        // A refresh of a user who is already logged in changes neither the menus nor the login
        // type.
        if (isLoggedIn && isRefresh) {
            return;
        }
        
        // A logout sends the player to the welcome menu unless the login, welcome or password menu
        // is already on top, in which case that screen is left in place.
        if (!isLoggedIn && currentMenu != loginMenu && currentMenu != welcomeMenu && currentMenu != passwordMenu) {
            currentLoginType = LoginType.None;
            welcomeMenu.startLoginType = LoginType.None;
            currentMenu = welcomeMenu;            
        } else if (isLoggedIn) {
            
            // The lifetime games count is bucketed against the ranges list before it is sent with
            // the analytics event.
            int gamesPlayed = KeychainPrefs.GetInt("totalNumGamesPlayedForFlurryTracking");
            int[] ranges = new int[] {0,1,2,3,4,5,10,15,20,30,40,50};
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("gamesPlayedLifetime", StatsTracking.ToRange(gamesPlayed, ranges));
            
            // Facebook is checked first, then email, then guest. The upgraded flags read the
            // previous login type before it is overwritten. If none of the three matches, the
            // login type stays as it was but the game list is still shown.
            if(newUser.UserId != null && SocialManager.instance.IsConnectedToFB())  {
                parameters.Add("upgradedGuest", currentLoginType == LoginType.Guest ? "yes" : "no");
                parameters.Add("upgradedEmail", currentLoginType == LoginType.Email ? "yes" : "no");
                
                StatsTracking.logEvent("facebookConnect", parameters);
                
                currentLoginType = LoginType.Facebook;
                fbFriendsManager.UpdateFriends();
            } else if (newUser.Email != null) {
                parameters.Add("upgradedGuest", currentLoginType == LoginType.Guest ? "yes" : "no");
                StatsTracking.logEvent("emailConnect", parameters);
                
                currentLoginType = LoginType.Email;
                fbFriendsManager.Reset();
            } else if (newUser.UserUniq != null) {
                StatsTracking.logEvent("guestConnect", parameters );
                currentLoginType = LoginType.Guest;
                fbFriendsManager.Reset();
            }
            
            // The game list is pushed before the callback runs, so a resumed action can open its
            // menu on top of the game list.
            currentMenu = gameListMenu;

            if (callback != null) {
                callback();
            }
        }
    }

    /// <summary>
    /// For loginType 2, credentials come from the Facebook access token. If Facebook is not
    /// connected yet, a Facebook login is started and false is returned with null credentials. All
    /// other types return true with null credentials.
    /// </summary>
    private bool CanAuthenticateUser(int loginType, out BSCredentials credentials) {
        credentials = null;

        if (loginType == 2) {
            if (!SocialManager.instance.IsConnectedToFB()) {
                SocialManager.instance.DoFacebookLogin(null);
                return false;
            } 
            else {
                credentials = new BSFacebookCredentials(SocialManager.instance.GetFBAccessToken());
                return true;
            }
        }
        else {
            return true;
        }
    }

    /// <summary>
    /// The email and callback are stored before the push, because PasswordMenuHandler.Activate
    /// reads emailAddress.
    /// </summary>
    private void PasswordRequested(string userEmail, BSUserManager.PasswordResponseDelegate callback) {
        passwordMenu.emailAddress = userEmail;
        passwordMenu.passwordEnteredCallback = callback;
        currentMenu = passwordMenu;
    }

    /// <summary>
    /// Reuses the cached local game when one exists; otherwise it sets up a fresh local game.
    /// </summary>
    public void GoToPassAndPlay()
    {
        GameHud.GetInstance.HideLoadScreen();
        GameHud.GetInstance.PlayButtonSound();

        GameState localGame = GameStateCache.ReadLocal();
        if(localGame == null)
        {
            Debug.Log("GoToPassAndPlay(): cachedLocalGame is null");
            GameState.ResetForLocalPlay();
        }
        else
        {
            Debug.Log("GoToPassAndPlay(): cachedLocalGame is not null, reset cached");
            GameState.ResetCachedLocalGame(localGame);
        }
        if(GameHud.GetInstance) {
            GameHud.GetInstance.gameObject.active = true;
            GameHud.GetInstance.DoPlayButtonStuff();
        }
    }

    public void GoToAiGame()
    {            
        GameHud.GetInstance.HideLoadScreen();
        GameHud.GetInstance.PlayButtonSound();

        if(GameHud.GetInstance) {
            GameHud.GetInstance.gameObject.active = true;
            GameHud.GetInstance.DoPlayButtonStuff();
        }
    }

    /// <summary>
    /// Any network failure clears GameState and resets navigation so the game list is the only
    /// menu.
    /// </summary>
    private void OnNetworkError(BSBaseService service, BSError error, BSBaseService.NetworkFailureResponse callback) {
        OpenGameList();
    }

    /// <summary>
    /// Banners follow the top menu's ShowBanners flag, and they are hidden when no menu is shown.
    /// </summary>
    private void UpdateBanners() {
        bool showBanners = currentMenu != null && currentMenu.ShowBanners;
        if (showBanners) {
            BannerAdManager.Show();
        }
        else {
            BannerAdManager.Hide();
        }
    }

    public void LoggedIntoFacebook() {
        // SocialManager has issues if we immediately respond in the logged in callback
        StartCoroutine(PostLoggedIntoFacebook());
    }
    
    /// <summary>
    /// Waits one frame before pushing the Facebook login menu.
    /// </summary>
    private IEnumerator PostLoggedIntoFacebook() {
        yield return null;
        currentMenu = facebookLoginMenu;
    }
    
    /// <summary>
    /// Logging out here leads to a user update, which UserUpdated handles.
    /// </summary>
    public void LoggedOutOfFacebook() {
        BSUserManager.Instance.Logout();
    }

    public void FacebookDataRequestFailed(string error) {
        SocialManager.instance.DoFacebookLogout(null);
    }

    public bool IsShowing {
        get {
            return currentMenu != null;
        }
    }
    
    /// <summary>
    /// Resetting the stack makes the welcome menu the only entry, so GoBack does nothing there.
    /// </summary>
    public void OpenLoginMenu(LoginType startLoginType=LoginType.None, Action guestClickedCallback=null) {
        showedLoginForGuest = true;
        welcomeMenu.startLoginType = startLoginType;
        welcomeMenu.guestClickedCallback = guestClickedCallback;
        ResetMenuStack(welcomeMenu);
    }

    public void OpenEmailLoginMenu() {
        currentMenu = loginMenu;
    }

    /// <summary>
    /// onLogin is cleared first. An unprompted guest gets the login screen with this method as the
    /// guest-click callback; on that re-entry showedLoginForGuest is true, so the choose-game menu
    /// opens. With no login, this method waits in onLogin, and UserUpdated re-runs it after
    /// sign-in.
    /// </summary>
    public void OpenMultiplayerMenu() {
        onLogin = null;
        if (currentLoginType == LoginType.Guest && !showedLoginForGuest) {
            OpenLoginMenu(LoginType.None, OpenMultiplayerMenu);
        } 
        else if (currentLoginType == LoginType.None) {
            onLogin = OpenMultiplayerMenu;
            OpenLoginMenu();
        } 
        else {
            OpenChooseGameTypeMenu();
        }
    }

    public void OpenChooseGameTypeMenu() {
        GameHud.GetInstance.PlayButtonSound();
        currentMenu = chooseGameTypeMenu;
    }

    /// <summary>
    /// Clears GameState and makes the game list the only menu.
    /// </summary>
    public void OpenGameList() {
        GameState.Reset();
        ResetMenuStack(gameListMenu);
    }

    public void OpenSpinner() {
        GameHud.GetInstance.PlayButtonSound();
        currentMenu = spinnerMenu;
    }

    public void OpenAchievement() {
        currentMenu = achievementMenu;
    }

    public void OpenLeaderboard() {
        currentMenu = leaderboardMenu;
    }
    
    public void OpenOptions() {
        currentMenu = optionsMenu;
    }
    
    public void OpenStats() {
        currentMenu = statsMenu;
    }

    public void OpenStorePanel() {
        GameHud.GetInstance.PlayButtonSound();
        SwitchStorePanel(storeMenu);
    }

    public void OpenBoardStorePanel() {
        GameHud.GetInstance.PlayButtonSound();
        SwitchStorePanel(boardStoreMenu);
    }
    
    public void OpenInAppPanel() {
        GameHud.GetInstance.PlayButtonSound();
        // On the "Google" platform the in-app entry opens the offerwall instead of the in-app
        // store panel.
        if(GameConstants.app_platform == "Google") {
            currentMenu = offerwallPanel;
        } else {
            SwitchStorePanel(inAppMenu);
        }
    }

    public void OpenOfferwall() {
        GameHud.GetInstance.PlayButtonSound();
        currentMenu = offerwallPanel;
    }

    public void BuyBundle() {
        GameHud.GetInstance.PlayButtonSound();
        ProductBundle bundle = StoreManager.instance.GetBundleForKey("BeginnerBundle");
    }

    /// <summary>
    /// If a store panel is on top, it is popped first, so switching panels replaces it instead of
    /// stacking. Example: [gameList, store] then OpenBoardStorePanel gives [gameList, boardStore],
    /// and back returns to gameList.
    /// </summary>
    private void SwitchStorePanel(IMenuHandler newStorePanel) {
        if (menuStack.Count > 0) {
            if (currentMenu == storeMenu || currentMenu == boardStoreMenu || currentMenu == inAppMenu) {
                menuStack.Pop().Deactivate();
            }
        }
        
        currentMenu = newStorePanel;
    }

    /// <summary>
    /// Email and guest users get the general invite list, Facebook users get the Facebook invite
    /// menu, and with no login the welcome screen opens without setting onLogin.
    /// </summary>
    public void OpenInviteList(List<string> ignoredUserUUIDs, List<ulong> ignoredUserIds) {
        facebookInviteMenu.IgnoredFacebookIds = ignoredUserIds;
        if (currentLoginType == LoginType.Email || currentLoginType == LoginType.Guest) {
            currentMenu = inviteListMenu;
        } else if (currentLoginType == LoginType.Facebook) {
            currentMenu = facebookInviteMenu;
        } else {
            OpenLoginMenu(LoginType.None);
        }
    }
    
    public void OpenAllUsersInviteList() {
        currentMenu = inviteListMenu;
    }

    /// <summary>
    /// When no back action is given, the power-ups back button falls back to GoBack.
    /// </summary>
    public void OpenPowerUpsMenu(bool showCurrencyGUI, Action buttonAction, Action backButtonAction=null) {
        if (backButtonAction == null) {
            backButtonAction = delegate() { GoBack(); };
        }

        powerUpsMenu.buttonAction = buttonAction;
        powerUpsMenu.backButtonAction = backButtonAction;
        powerUpsMenu.showCurrencyGUI = showCurrencyGUI;
        currentMenu = powerUpsMenu;
    }

    /// <summary>
    /// Each versus overload sets either the user or the game and nulls the other. The shared
    /// handler keeps its fields between openings, so values from an earlier opening would otherwise
    /// remain.
    /// </summary>
    public void OpenVersusMenu(BSUser user, GameState gameState, Action buttonAction) {
        versusMenu.currentGame = null;
        versusMenu.currentUser = user;
        versusMenu.gameState = gameState;
        versusMenu.buttonAction = buttonAction;
        versusMenu.backAction = null;
        currentMenu = versusMenu;
    }

    public void OpenVersusMenu(BSGame game, GameState gameState, Action buttonAction) {
        versusMenu.currentGame = game;
        versusMenu.currentUser = null;
        versusMenu.gameState = gameState;
        versusMenu.buttonAction = buttonAction;
        versusMenu.backAction = null;
        currentMenu = versusMenu;
    }

    public void OpenVersusMenu(BSUser user, GameState gameState, Action buttonAction, Action backAction) {
        versusMenu.currentGame = null;
        versusMenu.currentUser = user;
        versusMenu.gameState = gameState;
        versusMenu.buttonAction = buttonAction;
        versusMenu.backAction = backAction;
        currentMenu = versusMenu;
    }
    
    public void OpenVersusMenu(BSGame game, GameState gameState, Action buttonAction, Action backAction) {
        versusMenu.currentGame = game;
        versusMenu.currentUser = null;
        versusMenu.gameState = gameState;
        versusMenu.buttonAction = buttonAction;
        versusMenu.backAction = backAction;
        currentMenu = versusMenu;
    }

    /// <summary>
    /// The guest-click path pushes matchmaking directly, while onLogin re-runs this method after a
    /// real sign-in. OpenLoginMenu sets showedLoginForGuest, so the guest prompt appears only once.
    /// </summary>
    public void StartMatchmaking() {
        if (currentLoginType == LoginType.Guest && !showedLoginForGuest) {
            onLogin = StartMatchmaking;
            OpenLoginMenu(LoginType.None, delegate { currentMenu = matchmakingMenu; });
        } else if (currentLoginType != LoginType.None) {
            currentMenu = matchmakingMenu;
        } else {
            onLogin = StartMatchmaking;
            OpenLoginMenu();
        }
    }

    /// <summary>
    /// Same gating as StartMatchmaking, but the game list starts the new game instead of opening a
    /// menu.
    /// </summary>
    public void StartNewGame() {
        if (currentLoginType == LoginType.Guest && !showedLoginForGuest) {
            showedLoginForGuest = true;
            onLogin = StartNewGame;
            OpenLoginMenu(LoginType.None, delegate { gameListMenu.NewGame(); });
        } else if (currentLoginType != LoginType.None) {
            gameListMenu.NewGame();
        } else {
            onLogin = StartNewGame;
            OpenLoginMenu();
        }
    }

    /// <summary>
    /// The partial user is built from the Facebook name and id. The onLogin closure captures fbUser
    /// and re-enters this overload, so the user is rebuilt after login.
    /// </summary>
    public void StartInvite(FacebookUser fbUser) {
        BSUser user = BSUser.PartialUser(null, fbUser.FacebookName, null, fbUser.FacebookId); 

        if (currentLoginType == LoginType.Guest && !showedLoginForGuest) {
            onLogin = delegate { StartInvite(fbUser); };
            OpenLoginMenu(LoginType.None, delegate { StartInviteInternal(user); });
        } else if (currentLoginType != LoginType.None) {
            StartInviteInternal(user);
        } else {
            onLogin = delegate { StartInvite(fbUser); };
            OpenLoginMenu();
        }
    }

    public void StartInvite(BSUser user) {
        if (currentLoginType == LoginType.Guest && !showedLoginForGuest) {
            onLogin = delegate { StartInvite(user); };
            OpenLoginMenu(LoginType.None, delegate { StartInviteInternal(user); });
        } else if (currentLoginType != LoginType.None) {
            StartInviteInternal(user);
        } else {
            onLogin = delegate { StartInvite(user); };
            OpenLoginMenu();
        }
    }
    
    /// <summary>
    /// Prepares the invite game state, starts play, and then empties the menu stack.
    /// </summary>
    private void StartInviteInternal(BSUser user) {
        GameState.ResetForInvite(user);
        GameHud.GetInstance.DoPlayButtonStuff();
        GameStarting();
    }

    /// <summary>
    /// The two SendInvite overloads set either an opponent or a challenge game and null the other.
    /// </summary>
    public void SendInvite(BSUser opponent, GameState gameState, Action<BSGame, GameState> finishedCallback) {
        inviteSendMenu.opponent = opponent;
        inviteSendMenu.challengeGame = null;
        inviteSendMenu.gameState = gameState;
        inviteSendMenu.finishedCallback = finishedCallback;
        currentMenu = inviteSendMenu;
    }

    public void SendInvite(BSGame challengeGame, GameState gameState, Action<BSGame, GameState> finishedCallback) {
        inviteSendMenu.opponent = null;
        inviteSendMenu.challengeGame = challengeGame;
        inviteSendMenu.gameState = gameState;
        inviteSendMenu.finishedCallback = finishedCallback;
        currentMenu = inviteSendMenu;
    }

    public void LoadGame(BSGame game) {
        loadGameMenu.selectedGame = game;
        currentMenu = loadGameMenu;
    }

    public void UpdateGame(BSGame game, GameState gameState, Action<BSGame, GameState> finishedCallback) {
        updateGameMenu.currentGame = game;
        updateGameMenu.gameState = gameState;
        updateGameMenu.finishedCallback = finishedCallback;
        currentMenu = updateGameMenu;
    }

    public void FinishGame(BSGame game, GameState gameState, bool runAds, Action finishedCallback) {
        finishGameMenu.currentGame = game;
        finishGameMenu.gameState = gameState;
        finishGameMenu.runAds = runAds;
        finishGameMenu.finishedCallback = finishedCallback;
        currentMenu = finishGameMenu;
    }

    /// <summary>
    /// This handler and the pull-message handler may report AddToMenuStack false
    /// (PullMessageMenuHandler does), in which case they are popped when the next menu replaces
    /// them.
    /// </summary>
    public void ShowInterstitial(Action finishedAction) {
        interstitialMenu.finishedAction = finishedAction;
        currentMenu = interstitialMenu;
    }

    public void ShowPullMessage(Action finishedAction) {
        pullMessageMenu.finishedAction = finishedAction;
        currentMenu = pullMessageMenu;
    }

    /// <summary>
    /// An empty stack also hides banners through the setter.
    /// </summary>
    public void GameStarting() {
        ResetMenuStack(null);
    }

    public void OpenMenus() {
        if (BSUserManager.Instance.LoggedIn) {
            OpenGameList();
        }
        else {
            OpenLoginMenu();
        }
    }

    public void CloseMenus() {
        ResetMenuStack(null);
    }

    /// <summary>
    /// These flags are read and then cleared by StartGame.
    /// </summary>
    public void StartAIGame()
    {
        isPassAndPlaySelected = false;
        isAiSelected = true;
        GoToAiGame();
    }

    public void StartPassAndPlayGame()
    {
        isPassAndPlaySelected = true;
        isAiSelected = false;
        GoToPassAndPlay();
    }
    
    /// <summary>
    /// Game modes are checked in priority order: pass-and-play, AI, an inviting multiplayer
    /// session, then the session's existing game. Both flags are cleared at the end of every
    /// branch, so the next call falls through to the multiplayer branches unless a flag is set
    /// again.
    /// </summary>
    public void StartGame()
    {
        wordGameGroup.SetActive(true);
        UIHandler.instance.ResetTowers();
        if(isPassAndPlaySelected)
        {
            Debug.LogError("Starting aPass and Play game - NOT IMPLEMENTE");
        }
        else if(isAiSelected)
        {
            Debug.Log("Starting AI game");
            GameMain.instance.StartPracticeGame(false);
        }
        else if(GameState.multiplayerSession.SessionState == MultiplayerSession.State.Inviting)
        {
            Debug.Log("Starting a versus INVITE  game");
            GameMain.instance.StartChallengeGame(false);
        }
        else
        {
            // A game that continues an existing match needs multiplayerSession.Game; when it is
            // null, an error is logged and no game starts.
            BSGame bsgame = GameState.multiplayerSession.Game; 
            if (bsgame != null) {
                //Determine whether it is us or opponent who played first
                bool isUserPlayingFirst = BSUserManager.Instance.CurrentUser.Uuid == bsgame.UuidOne; 
                int round = GameState.instance.GetCurrentRound()%2;

                GameMain.instance.StartChallengeGame(true);
            } else {
                Debug.LogError("EXPECTED A CURRENT BSGAME OBJECT BUT DOESN'T SEEM TO EXIST");
            }
        }
        isPassAndPlaySelected = false;
        isAiSelected = false;
    }
}

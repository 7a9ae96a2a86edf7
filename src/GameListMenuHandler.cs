/*
 * Drives the game list screen. It loads the user's games through the shared games manager, waits
 * briefly for Facebook friend data, splits the games into your-turn, their-turn and finished
 * groups, and passes these with loading and error state to the view. Activate subscribes to the
 * manager's static events and then either runs pull messaging or loads games, and Deactivate
 * unsubscribes and stops this object's coroutines. Every event and coroutine ends in RefreshView,
 * which rebuilds the GameList from currentGames and waitingOnFacebook. Games with a negative Turn
 * are hidden and deleted one after another in the background.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameListMenuHandler : MonoBehaviour, IMenuHandler
{
    /// <summary>
    /// This is how many real seconds WaitOnFacebook waits for the friends manager to finish
    /// updating before it shows the list anyway.
    /// </summary>
    private const float FACEBOOK_TIMEOUT = 2.0f;

    public GameListMenuView view;
    
    private string currentErrorMessage;
    private List<BSGame> currentGames;

    private bool waitingOnFacebook;
    /// <summary>
    /// Each WaitOnFacebook run increments this value. A run that finds a different id when it ends
    /// has been superseded and exits without changing state.
    /// </summary>
    private int waitOnFacebookId;

    public enum SuggestedUsersType
    {
        None,
        NewGame,
        Invite
    }
    
    /// <summary>
    /// The constructor stores the given lists by reference, so the view and the handler share the
    /// same list objects.
    /// </summary>
    public class GameList
    {
        private List<BSGame> yourTurnGames;
        private List<BSGame> theirTurnGames;
        private List<BSGame> gameOverGames;
        private List<FacebookUser> suggestedUsers;
		private SuggestedUsersType suggestedUsersType;
		private List<BSUser> matchmakingUsers;
        
        public GameList()
        {
            yourTurnGames = new List<BSGame>();
            theirTurnGames = new List<BSGame>();
            gameOverGames = new List<BSGame>();
            suggestedUsers = new List<FacebookUser>();
			suggestedUsersType = GameListMenuHandler.SuggestedUsersType.None;
			matchmakingUsers = new List<BSUser>();
        }
        
		public GameList(List<BSGame> yourTurnGames, List<BSGame> theirTurnGames,
		                List<BSGame> gameOverGames, List<FacebookUser> suggestedUsers,
		                SuggestedUsersType suggestedUsersType, List<BSUser> matchmakingUsers)
        {
            this.yourTurnGames = yourTurnGames;
            this.theirTurnGames = theirTurnGames;
            this.gameOverGames = gameOverGames;
            this.suggestedUsers = suggestedUsers;
            this.suggestedUsersType = suggestedUsersType;
			this.matchmakingUsers = matchmakingUsers;
        }
        
        public List<BSGame> YourTurnGames { get { return yourTurnGames; } }
        public List<BSGame> TheirTurnGames { get { return theirTurnGames; } }
        public List<BSGame> GameOverGames { get { return gameOverGames; } }
        public List<FacebookUser> SuggestedUsers { get { return suggestedUsers; } }
        public SuggestedUsersType SuggestedUsersType { get { return suggestedUsersType; } }
		public List<BSUser> MatchmakingUsers { get { return matchmakingUsers; } }
        
		/// <summary>
		/// The object initializer runs after the parameterless constructor, so every list except
		/// matchmaking users stays empty rather than null.
		/// </summary>
		public static GameList FromMatchmakingUsers(List<BSUser> users)
		{
			return new GameList {
				matchmakingUsers = users
			};
		}

        /// <summary>
        /// Finished games and matchmaking users are left out of this text.
        /// </summary>
        public override string ToString()
        {
            string str = "[GameListMenuHandler.GameList: \n";

            str += "yourTurnGames:\n";
            foreach(BSGame game in yourTurnGames)
            {
                str += "    " + game.ToString() + "\n";
            }
            
            str += "theirTurnGames:\n";
            foreach(BSGame game in theirTurnGames)
            {
                str += "    " + game.ToString() + "\n";
            }
            
            str += "suggestedUsers (" + suggestedUsersType + ":\n";
            foreach(FacebookUser user in suggestedUsers)
            {
                str += "    " + user.ToString() + "\n";
            }
            
            str += "]";
            
            return str;
        }
    }
    
    private bool currentlyShowing;
    
    private bool runPullMessageNextActivate;
    /// <summary>
    /// This holds the real time of the last pause and stays null until the app has been paused
    /// once.
    /// </summary>
    private float? exitTime = null;
    
    public bool ShowBanners { get { return true; } }
    public bool CanUseBackButton { get { return false; } }
    public bool AddToMenuStack { get { return true; } }
    
    private void Awake()
    {
        view.SetHandler(this);
        gameObject.SetActive(false);
		runPullMessageNextActivate = true;

    }

    /// <summary>
    /// Unity runs this as a coroutine on pause and on resume. A resume more than 900 seconds after
    /// the last pause is treated as a fresh launch.
    /// </summary>
    private System.Collections.IEnumerator OnApplicationPause(bool paused)
    {
        if (paused)
        {
            exitTime = Time.realtimeSinceStartup;
        }
        else if (!paused && exitTime != null && Mathf.Abs((float)(exitTime - Time.realtimeSinceStartup)) > 900)
        {
            OnResumeLaunch();
        }
        if(!paused && currentlyShowing)
        {
            // The reload waits three frames after resuming. The condition is checked again because
            // a Deactivate or another pause may have happened in the meantime.
            for(int i = 0; i < 3; i++)
            {
                yield return null;
            }
            if(currentlyShowing && gameObject.active && !paused)
            {
                LoadGames(false);
            }
        }
        // Pull messaging runs on every resume. RunPullMessaging clears runPullMessageNextActivate,
        // so when the list is hidden, the flag that OnResumeLaunch sets is cleared again in the
        // same call.
        if(!paused)
        {
            Debug.Log("GameListMenuHandler.OnApplicationPause() - just show pull messaging every time");
			RunPullMessaging();
        }
        else
        {
            Debug.Log("GameListMenuHandler.OnApplicationPause() - pausing");
        }
    }

    private void OnDestroy()
    {
    }

    void OnResumeLaunch()
    {
        Debug.Log("GameListMenuHandler.ResumeLaunch()");
        if(currentlyShowing)
        {
            Debug.Log("GameListMenuHandler.ResumeLaunch() - RunPullMessaging");
        }
        else
        {
            Debug.Log("GameListMenuHandler.ResumeLaunch() - RunPullMessaging Next time!");
            runPullMessageNextActivate = true;
        }
    }

    public void Activate()
    {
        // Observe unsubscribes before it subscribes, so repeated Activate calls never stack
        // duplicate handlers on the static events.
        ObserveGetGamesService();
        
        gameObject.active = true;
        currentlyShowing = true;
        
        currentGames = null;
        currentErrorMessage = null;
        view.Show();

        // When offline, the screen shows the notice and returns here. No load or pull messaging
        // happens until the next Activate.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            view.ToggleNotConnectedMessage(true);
            GameHud.GetInstance.HideLoadScreen();
            return;
        }
        else
        {
            view.ToggleNotConnectedMessage(false);
        }

        // Pull messaging replaces the load. Its callback reopens the game list through MenuManager
        // after RunPullMessaging has already cleared the flag.
        if(runPullMessageNextActivate)
        {
            RunPullMessaging();
        }
        else
        {
            LoadGames(false);
        }
    }
    
    public void Deactivate()
    {
        gameObject.active = false;
        currentlyShowing = false;
        
        UnobserveGetGamesService();
        
        waitingOnFacebook = false;
        
        // This stops WaitOnFacebook and any pending resume reload. RemoveGamesLoop runs on the
        // shared service object and keeps going.
        StopAllCoroutines();
        
        view.Hide();
    }
    
    private void RunPullMessaging()
    {
		Debug.LogWarning("GameListMenuHandler.RunPullMessaging()");
        runPullMessageNextActivate = false;

        MenuManager.Instance.ShowPullMessage(() => {
			MenuManager.Instance.OpenGameList();
		});
    }

    public void UserRequestedRefresh()
    {
        LoadGames(true);
    }
    
    /// <summary>
    /// This starts a fetch whose result arrives through GetGamesSuccess or GetGamesFailure, and it
    /// refreshes the view at once so the loading state appears.
    /// </summary>
    private void LoadGames(bool userRequested)
    {
        if(BSUserManager.Instance == null) return;
        
        // When logged out, the view is told it is neither loading nor logged in and gets whatever
        // BuildGameList returns.
        if(!BSUserManager.Instance.LoggedIn)
        {
            view.UpdateState(false, false, null, BuildGameList());
            return;
        }

        currentErrorMessage = null;
        currentGames = null;

        BSUser user = BSUserManager.Instance.CurrentUser;

        BSGamesManager.Instance.GetGames(userRequested);

        // The flag is reset before the optional wait, so a user without Facebook is never left
        // waiting because of an earlier load.
        waitingOnFacebook = false;
        if(user.IsFacebookUser())
        {
            StartCoroutine(WaitOnFacebook());
        }

        RefreshView();
    }

    public void Logout()
    {
        BSUserManager.Instance.Logout();
    }
    
    public void NewGame()
    {
        HashSet<string> emails = new HashSet<string>();
        HashSet<ulong> ids = new HashSet<ulong>();

        MenuManager.Instance.OpenInviteList(new List<string>(), new List<ulong>());
    }
    
    public void GameSelected(BSGame game)
    {
        LaunchGame(game);
    }

    public void NotifyGame(BSGame game)
    {
        BSNotifyGameService notifyGameService = gameObject.AddComponent<BSNotifyGameService>();
        
        notifyGameService.NotifyGame(BSUserManager.Instance.CurrentUser, game);
    }
    
    public void DeleteGame(BSGame game)
    {
        string title = "Confirm";
        string msg = null;
        // Finished games are removed and live ones forfeited. Both confirm through
        // MenuManager.FinishGame with no state and reopen the list afterwards.
        if(game.IsGameOver())
        {
            msg = "Are you sure you wish to remove this game?";
        }
        else
        {
            msg = "Are you sure you wish to forfeit this game?";
        }
        
        GameHud.GetInstance.dialog.ShowYesNo(title, msg, string.Empty, string.Empty,
            () => { MenuManager.Instance.FinishGame(game, null, false, () => MenuManager.Instance.OpenGameList()); },
            () => {}
        );
    }

    public void UserSelected(FacebookUser user)
    {
        MenuManager.Instance.StartInvite(user);
    }

    public void UserSelected(BSUser user)
    {
        MenuManager.Instance.StartInvite(user);
    }
    
    private void LaunchGame(BSGame game)
    {
        MenuManager.Instance.LoadGame(game);
    }
    
    private bool FacebookFriendHasApp(FacebookUser user)
    {
        FacebookFriendsManager manager = MenuManager.Instance.fbFriendsManager;
        
        if(manager.HasFriendsWithApp)
        {
            FacebookUser fUser = manager.FriendsWithApp.Find(friend => user.FacebookId == friend.FacebookId);
            if(fUser != null)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// While the Facebook wait is running this returns an empty list. Before any games arrive, or
    /// after a failed fetch, the list holds only matchmaking users.
    /// </summary>
    private GameList BuildGameList()
    {
        if(waitingOnFacebook)
        {
            return new GameList();
        }
        
        if(currentGames == null)
        {
			return GameList.FromMatchmakingUsers(BSGamesManager.Instance.MatchmakingUsers);
        }
        
        // Each group is sorted with the most recently updated game first. A game whose sublist is
        // none of the three appears in no group.
        List<BSGame> yourTurnGames = currentGames.FindAll(game => game.GetSublist() == BSGameExtensions.Sublist.YourTurn);
        List<BSGame> theirTurnGames = currentGames.FindAll(game => game.GetSublist() == BSGameExtensions.Sublist.TheirTurn);
        List<BSGame> gameOverGames = currentGames.FindAll(game => game.GetSublist() == BSGameExtensions.Sublist.GameOver);
        yourTurnGames.Sort(BSGameExtensions.SortByLastUpdatedDesc);
        theirTurnGames.Sort(BSGameExtensions.SortByLastUpdatedDesc);
        gameOverGames.Sort(BSGameExtensions.SortByLastUpdatedDesc);
        
        List<FacebookUser> suggestedUsers = null;
        SuggestedUsersType suggestedUsersType = SuggestedUsersType.None;
        bool haveSuggestions = false;
        
        if(MenuManager.Instance.CurrentLoginType == MenuManager.LoginType.Facebook)
        {
            FacebookFriendsManager manager = MenuManager.Instance.fbFriendsManager;
            bool isNewGame = false;
            haveSuggestions = manager.GetSuggestedGames(currentGames, out suggestedUsers, out isNewGame);
            
            if(haveSuggestions)
            {
                // isNewGame true maps to Invite and false maps to NewGame.
                suggestedUsersType = (isNewGame ? SuggestedUsersType.Invite : SuggestedUsersType.NewGame);
            }
        }
        
        List<BSUser> matchmakingUsers = new List<BSUser>();
        
		// Matchmaking users are offered only when there are no suggestions and no games are
		// waiting on the local user; otherwise the list is empty. Example: two their-turn games,
		// no your-turn games and no suggestions gives the manager's matchmaking users.
		if(!haveSuggestions && yourTurnGames.Count == 0)
        {
            suggestedUsers = new List<FacebookUser>();
            suggestedUsersType = SuggestedUsersType.None;
            matchmakingUsers = BSGamesManager.Instance.MatchmakingUsers;
        }
        
		return new GameList(yourTurnGames, theirTurnGames, gameOverGames, suggestedUsers,
		                    suggestedUsersType, matchmakingUsers);
    }
    
    private void RefreshView()
    {
        // The view shows loading while either the games fetch or the Facebook wait is still in
        // progress.
        view.UpdateState(BSGamesManager.Instance.IsLoading || waitingOnFacebook, BSUserManager.Instance.LoggedIn, currentErrorMessage, BuildGameList());
    }
    
    private IEnumerator WaitOnFacebook()
    {
        waitingOnFacebook = true;
        // This captures the run's id so that a later LoadGames can supersede it.
        int id = ++waitOnFacebookId;
        FacebookFriendsManager fbFriendsManager = MenuManager.Instance.fbFriendsManager;
        
        float startTime = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - startTime < FACEBOOK_TIMEOUT && fbFriendsManager.IsUpdating) yield return null;
        
        if(id != waitOnFacebookId) yield break;
        waitingOnFacebook = false;
        RefreshView();
    }
    
    private void ObserveGetGamesService()
    {
        UnobserveGetGamesService();
        
        BSGamesManager.OnGetGamesSuccess += GetGamesSuccess;
        BSGamesManager.OnGetGamesFailure += GetGamesFailure;
        BSGamesManager.OnMatchmakingUsersUpdated += RefreshView;
    }
    
    private void UnobserveGetGamesService()
    {
        BSGamesManager.OnGetGamesSuccess -= GetGamesSuccess;
        BSGamesManager.OnGetGamesFailure -= GetGamesFailure;
        BSGamesManager.OnMatchmakingUsersUpdated -= RefreshView;
    }
    
    private void GetGamesSuccess(List<BSGame> games)
    {
        if(games != null)
        {
            // Games with a negative Turn are hidden from the list at once and deleted on the
            // server in order. A null list leaves currentGames null, which gives the
            // matchmaking-only list.
            var removeGames = games.FindAll(game => game.Turn < 0);
            // The loop runs on the shared service object, so Deactivate's StopAllCoroutines does
            // not cut it short.
            ServiceGameObject.Script.StartCoroutine(RemoveGamesLoop(removeGames));
            games = games.FindAll(game => game.Turn >= 0);
        }
        
        currentGames = games;
        
        RefreshView();
    }

    private void GetGamesFailure(BSError error)
    {
        Debug.Log("Unable to load games: " + error);
        
        currentErrorMessage = error.Message;
        currentGames = null;
        
        // Only error code 500 also opens a dialog. Other errors reach the view only through
        // currentErrorMessage.
        if(error.ErrorCode == 500)
        {
            GameHud.GetInstance.dialog.ShowOk("Oops", "There was an unknown error. Please try again in a few moments.", string.Empty, () => {}, false, false, false);
        }
        
        RefreshView();
    }
    
    private static IEnumerator RemoveGamesLoop(List<BSGame> games)
    {
        foreach(var g in games)
        {
            // The loop stops if the user logs out while it is running.
            if(BSUserManager.Instance.CurrentUser == null) break;
            
            var deleteGameService = ServiceGameObject.GameObject.AddComponent<BSDeleteGameService>();
            bool? finished = null;
            deleteGameService.OnDeleteGameSuccess += uuid => {
                finished = true;
            };
            deleteGameService.OnDeleteGameFailure += error => {
                finished = false;
            };
            deleteGameService.DeleteGame(BSUserManager.Instance.CurrentUser, g);
            while (!finished.HasValue) yield return null;
            if (!finished.Value) break;
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;


public class BSGamesManager : MonoBehaviour {


    //Refresh games list after at least this long
    const float FULL_REFRESH_INTERVAL = 15*60; //15 min

    public delegate void GetGamesSuccessDelegate(List<BSGame> games);
    public delegate void GetGamesFailureDelegate(BSError error);

    public static GetGamesSuccessDelegate OnGetGamesSuccess = (List<BSGame> a)=>{};
    public static GetGamesFailureDelegate OnGetGamesFailure = (BSError a)=>{};
    public static System.Action OnMatchmakingUsersUpdated = () => {};

    private static BSGamesManager s_Instance;
    public static BSGamesManager Instance
    {
        get {return s_Instance;}
    }


    Dictionary<string, BSGame> currentGames;
    BSUser currentUser;

    System.DateTime? latestChangedDate = null;
    float? lastFullUpdate = null;
    bool userRequestedFullUpdateAvailable = false;

    public List<BSGame> CurrentGames
    {
        get{ 
            if(currentGames == null) return new List<BSGame>();
            return new List<BSGame>(currentGames.Values);
        }
    }



    public bool IsLoading
    {
        get
        {
            return getGamesService != null;
        }
    }

    BSGetGamesService getGamesService = null;
    BSGetMatchmakingUsersService getMatchmakingUsersService = null;

    #region Initialization

    // Awake() used instead of Start() since hub update will want this.
    protected void Awake ()
    {
        if (s_Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        s_Instance = this;

        BSUserManager.OnCurrentUserUpdated += OnCurrentUserUpdated;


    }

    protected void OnDestroy ()
    {
        CancelGetGames();
        if (getMatchmakingUsersService != null)
        {
            getMatchmakingUsersService.OnGetUsersSuccess -= GetMatchmakingUsersSuccess;
        }

        BSUserManager.OnCurrentUserUpdated -= OnCurrentUserUpdated;
    }


    protected void OnApplicationPause(bool paused)
    {
        //We were paused so force a full refresh of the game list when we come back.
        if(!paused)
        {
            userRequestedFullUpdateAvailable = true;
        }
    }
    #endregion

    #region Callback

    void OnCurrentUserUpdated(bool isLoggedIn, BSUser newUser, bool isRefresh)
    {
        //Logged out.
        if(newUser == null)
        {
            currentGames = null;
            currentUser = null;
            latestChangedDate = null;
            lastFullUpdate = null;
        }
        else if(currentUser == null || currentUser.Uuid != newUser.Uuid)
        {
            currentGames = null;
            currentUser = newUser;
            latestChangedDate = null;
            lastFullUpdate = null; 
        }
        return;
    }

    #endregion


    /// <summary>
    /// Immediately update a single game
    /// </summary>
    /// <param name="uuid">Game uuid</param>
    /// <param name="updatedGame">Updated game object to replace what's in memory, null to delete game</param>
    public static void GameChanged(string uuid, BSGame updatedGame)
    {
        if (s_Instance != null)
        {
            s_Instance.OnGameChanged(uuid, updatedGame);
        }
    }


    /// <summary>
    /// Immedately update in-memory copy of game with passed in object. Will not save to server
    /// </summary>
    /// <param name="uuid">Uuid.</param>
    /// <param name="updatedGame">Updated game object. Pass null to delete row.</param>
    public void OnGameChanged(string uuid, BSGame updatedGame)
    {
        if(currentGames == null)
        {
            Debug.LogError("Oops, OnGameChanged -> currentGames == null");
            return;
        }

        if(uuid != null && updatedGame != null)
        {
           currentGames[uuid] = updatedGame;
            return;
        }
        else if(uuid != null && currentGames.ContainsKey(uuid))
        {
            currentGames.Remove(uuid);
            return;
        }
    }

    bool ShouldDoIncrementalUpdate (bool userRequested)
    {
        //If user explicitly requested a full update while we are in focus, never send an incremental update
        if (userRequested && userRequestedFullUpdateAvailable)
        {
            return false;
        }
        //Otherwise as long as we have received a full manifest and there is a timestamp we can use to know what is latest we can do an incremental update.
        //This makes the user wait the longest they ever have to wait, but since the game only goes into the background on the login screen it's not a big deal
        if (!lastFullUpdate.HasValue || Mathf.Abs(Time.realtimeSinceStartup - lastFullUpdate.Value) > FULL_REFRESH_INTERVAL)
        {
            return false;
        }

        if (currentGames == null || !latestChangedDate.HasValue)
        {
            return false;
        }
        return true;
    }

    public void GetGames(bool userRequested = false)
    {
        if (getGamesService != null || BSUserManager.Instance.CurrentUser == null)
        {
            return;
        }
        DateTime? lastUpdated = null;

        //If requested by user flag is true, it was an explicit request to update the cached game list via the matchmaking tab.
        //UserRequestedFullUpdateAvailable just ensures we only enforce the full refresh fist at most once per focus
        if (ShouldDoIncrementalUpdate(userRequested))
        {
            lastUpdated = latestChangedDate.Value;
        }
        else if (userRequested)
        {
            userRequestedFullUpdateAvailable = false;
        }

        getGamesService = gameObject.AddComponent<BSGetGamesService>();
        getGamesService.OnGetGamesSuccess += GetGamesSuccess;
        getGamesService.OnGetGamesFailure += GetGamesFailure;
        getGamesService.GetGames(BSUserManager.Instance.CurrentUser, lastUpdated);
    }

    void CancelGetGames()
    {
        if (getGamesService != null)
        {
            getGamesService.OnGetGamesSuccess -= GetGamesSuccess;
            getGamesService.OnGetGamesFailure -= GetGamesFailure;
            getGamesService.Cancel();
        }
    }

    /// <summary>
    /// Gets the game with UUID.
    /// </summary>
    /// <returns>The game with UUID or null</returns>
    /// <param name="gameId">Game identifier.</param>
    public BSGame GetGameWithUUID(string gameId)
    {
        if(currentGames != null)
        {
            if(currentGames.ContainsKey(gameId))
                return currentGames[gameId];
            else
                return null;
        }

        return null;
    }

    void GetGamesSuccess (List<BSGame> games, bool isIncremental, DateTime? lastUpdated)
    {
        getGamesService = null;
        if (!isIncremental)
        {
            currentGames = new Dictionary<string, BSGame>(games.Count);
            for (int i = 0; i < games.Count; ++i)
            {
                currentGames[games[i].Uuid] = games[i];
            }
            lastFullUpdate = Time.realtimeSinceStartup;
        }
        else
        {
            for (int i = 0; i < games.Count; ++i)
            {
                OnGameChanged(games[i].Uuid, games[i]);
            }
        }
        if (lastUpdated.HasValue)
        {
            latestChangedDate = lastUpdated;
        }

        OnGetGamesSuccess(CurrentGames);
    }

    void GetGamesFailure (BSError error)
    {
        if (error.ErrorCode == 500)
        {
            //We got an unknown error with a requested game id (like if the server was wiped and the client still has some scheduled games in it's cache)
            //Clear non-complete games in the cache. Active short games will get replaced shortly by the server and completed games are still valid
            lastFullUpdate = null;
            latestChangedDate = null;
            currentGames = null;
        }

        getGamesService = null;
        OnGetGamesFailure(error);
    }



    public List<BSUser> MatchmakingUsers 
    {
        get
        {
            if (matchmakingUsers == null)
            {
                return new List<BSUser>();
            }

            string currentUserId = string.Empty;
            if (BSUserManager.Instance.CurrentUser != null)
            {
                currentUserId = BSUserManager.Instance.CurrentUser.Uuid;
            }

            var opponentIds = new HashSet<string>();
            if (currentGames != null)
            {
                foreach (var game in currentGames.Values)
                {
                    opponentIds.Add(game.OtherUuid);
                }
            }

            var result = new List<BSUser>();
            foreach (var user in matchmakingUsers)
            {
                if (user.Uuid == currentUserId)
                {
                    //Do not list self. Purely eye candy since server will give game creation error
                    continue;
                }
                else if (opponentIds.Contains(user.Uuid))
                {
                    //Skip showing player we already have a game with
                    continue;
                }
                else
                {
                    result.Add(user);
                }
            }
            return result;
        }
    }
    List<BSUser> matchmakingUsers;

    void GetMatchmakingUsersSuccess (List<BSUser> users)
    {
        matchmakingUsers = users;
        OnMatchmakingUsersUpdated();
    }
}

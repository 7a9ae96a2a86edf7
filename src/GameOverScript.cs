/*
 * Runs the end-of-round flow: ProcessGameOverResult first updates persistent counters and picks an
 * upsell item through UpdateGameOverStuff, then hands off to a local or an online handler
 * depending on the multiplayer session state. The local path saves or deletes the cached game and
 * chains the versus, power-ups and play menus. The online path grants bucks, then sends an invite,
 * uploads the turn or finishes the game, recording lifetime stats and a completed-game counter.
 * Only one static instance is kept, and InitGameOverScript (run from Start) must set the started
 * flag before UpdateGameOverStuff does any work.
 */
using UnityEngine;
using System;
using System.Linq;

public class GameOverScript : MonoBehaviour {

    public enum DeathType {
		None,
		Caught,
		Fence,
		Car,
		Flatbed,
		Hedge,
		KoiPond,
		Pool,
		Powerline,
		FallOffRoof,
		TreeBranch,
		Manhole,
		MovingTruck,
		Pit,
		SlideIntoWall,
		ToRoofSplat,
		SlideIntoTrench,
        ClothesLine,
        GnomeInvasion
	}
	
	private float distance;

    private float earnedRings;
    private int pogoGemBonus;

	private float roundScore;
	private float bestScore;
	
	private float fpsTotal;
	private float fpsCounts;

    /// <summary>
    /// Key for the stored count of finished online games; IncrementCrossAppEvent raises it by one.
    /// </summary>
    private const string Round3CompleteCountKey = "CrossAppEvent_Round3CompleteCount";
    private const int Round3sRequired = 10;

	public String caught;
	public String hedge;
	public String constructionPit;
	public String movingTruck;
	public String car;
	public String flatbed;
	
	private PlayerController player;
	
	public BadgeScript  storeBadge;
	
	private StoreManager storeManager;
	
	private RingCollect ringCollect;
	
	public ConsumableRinger ringer;
	
	public GameObject saleIcon;
	
    public Renderer buySomethingProdImg;
    public StorePopupManager storePopupManager;
	private StoreItem buySomethingProd;
    public CollectionWonScript collectionWonPanel;
    private bool hasBeenStarted = false;
    private Vector3 centeredUpsellPosition;
    public static GameOverScript instance;

    public ThrobbingIcon throbbableStartButton;
    public PanelTransitionUtil gameOverScoreTextPanel;
    public PanelTransitionUtil gameOverStatsTextPanel;
    public AudioClip stampSound;
    private SoundManager soundManager;
	
	private void Awake()
	{
		// Singleton guard: a second copy destroys its own GameObject and returns before it can
		// overwrite instance or the text colours.
		if(instance != null)
		{
			Destroy(gameObject);
			return;			
		}
		
		instance = this;
		gemTextColor = new Color( 49f/255f, 168f/255f, 1f, 1f );
		buckTextColor = new Color( 170f/255f, 1f, 85f/255f, 12f );
	}
	
	public void Start () {
        InitGameOverScript();
	}
	
	public bool aboutToShowOnGameOver = false;
	Color gemTextColor;
	Color buckTextColor;
    public SessionMButton sessionMButton;
	private bool initialized = false;
    public void InitGameOverScript()
    {
        // The initialized flag makes repeat calls no-ops, so Start and any outside caller can both
        // invoke this.
        if (!initialized)
        {
            initialized = true;
            soundManager = SoundManager.GetInstance;
            // UpdateGameOverStuff returns immediately until this flag is set.
            hasBeenStarted = true;
            GetStoreManager();
            player = PlayerController.GetInstance;
            ringCollect = RingCollect.GetInstance;
        }
    }

    /// <summary>
    /// Fetches StoreManager.instance lazily; Unity's overloaded bool check also refetches if the
    /// cached manager was destroyed.
    /// </summary>
    private StoreManager GetStoreManager(){
        if (!storeManager){
            storeManager = StoreManager.instance;
        }
        return storeManager;
    }

    [HideInInspector]
    public float playerOneScore;

//This gets called after each game.
//Update any game-related counters here.
	public void UpdateGameOverStuff() {
        // Skips all bookkeeping if InitGameOverScript never ran.
        if (!hasBeenStarted)
        {
            return;
        }
		// The finish count rises before the quit-from-pause check below, so runs quit from pause
		// are still counted.
		KeychainPrefs.SetInt("FinishCount", KeychainPrefs.GetInt("FinishCount", 0) + 1);
		
		// In case the player has bought things!  We'll update it here too...
		StoreManager.instance.UpdateConsumableValues();
		
		player = PlayerController.GetInstance;
		
        // The no-ads promo applies only when the remote setting equals 1; the fallback 0 leaves it
        // off.
        bool noAdActive = FetchSettings.GetInstance.GetSetting<int>(0, "showNoAds") == 1;
        // Quitting from pause stops here, so the no-ads counter does not advance and
        // buySomethingProd keeps its previous value.
        if (GameHud.GetInstance.quitFromPause)
        {
            return;
        }
		// Cleared each game; it stays null unless a random buyable is chosen below.
		buySomethingProd = null;
        //init NoAd display meta
        bool isNoAdsPurchased = InventoryManager.instance.IsNoAdsPurchased();

        // With buyable items, the no-ads counter competes with a random store item; without any,
        // only the counter runs.
        if (GetStoreManager().HowManyBuyable() > 0) {
			// Games between no-ads prompts, with 5 passed as the fallback value.
			int noAdsButtonFreq = FetchSettings.GetInstance.GetSetting<int>(5, "noAdsButtonFreq");

            if (saleIcon) {
                saleIcon.active = false;
            }
            if (!KeychainPrefs.HasKey("GamesSinceNoAds")) {
                KeychainPrefs.SetInt("GamesSinceNoAds", 0);
            }
            KeychainPrefs.SetInt( "GamesSinceNoAds", KeychainPrefs.GetInt("GamesSinceNoAds") + 1 );
			
			// Example with frequency 5: after the fifth increment the counter reads 5, so it
			// resets to 0 and no store item is picked this game; games one to four pick a random
			// buyable instead.
			if( noAdActive && KeychainPrefs.GetInt("GamesSinceNoAds") >= noAdsButtonFreq 
					&& !isNoAdsPurchased ) {
				
				KeychainPrefs.SetInt("GamesSinceNoAds", 0);

                //no ad level reached, show no ad... 
			} else {
                //show store item instead...
                StoreItem sItem = StoreManager.instance.GetRandomBuyable(true, true);
                // The sale icon mirrors the chosen item's isOnSale flag; if no item comes back,
                // the icon stays off as set above.
                if (sItem != null) {
                    if (sItem.isOnSale) {
                        if (saleIcon) {
                            saleIcon.active = true;
                        }
                    } else {
                        if (saleIcon) {
                            saleIcon.active = false;
                        }
                    }
                    buySomethingProd = sItem;
                }

            }
        } else {
            // Without buyables, the counter advances only while the promo is enabled and not yet
            // bought, and resets once it reaches the frequency.
            if (!isNoAdsPurchased && noAdActive) {
                int noAdsButtonFreq = FetchSettings.GetInstance.GetSetting<int>(5, "noAdsButtonFreq");
                if (!KeychainPrefs.HasKey("GamesSinceNoAds")) {
                    KeychainPrefs.SetInt("GamesSinceNoAds", 0);
                }
                KeychainPrefs.SetInt("GamesSinceNoAds", KeychainPrefs.GetInt("GamesSinceNoAds") + 1);
                
                if (noAdActive && KeychainPrefs.GetInt("GamesSinceNoAds") >= noAdsButtonFreq && !isNoAdsPurchased) {
                    if (saleIcon) {
                        saleIcon.active = false;
                    }
                    KeychainPrefs.SetInt("GamesSinceNoAds", 0);
                }

            }
        }
		
	}
	
	private string FormatTime(float newTime) {
		return FloatFormatter.FormatTime(newTime);	
	}
	
    public void ProcessGameOverResult(
        short score,
        bool isPlayer1,
        bool finished)
    {
		UpdateGameOverStuff();
		
		// -2 is Unity's SleepTimeout.SystemSetting, which returns screen dimming to the device
		// setting.
		Screen.sleepTimeout = -2;
        if (!GameHud.GetInstance.useNGUIMenu)
        {
            // Dismissing immediately before BringIn makes both panels start their entry
            // transitions from the dismissed position every time.
            gameOverScoreTextPanel.DismissRightDownImmediate();
            gameOverStatsTextPanel.DismissRightDownImmediate();
            gameOverScoreTextPanel.BringIn();
            gameOverStatsTextPanel.BringIn();
        }

        // Local sessions are settled on-device with a local cache; every other session state goes
        // through the online handler.
        if (GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local)
        {
            HandleLocalGameOver(score, isPlayer1, finished);
        }
        else
        {
            HandleMultiplayerGameOver(score, finished);
        }
    }

    private void HandleLocalGameOver(short score, bool isPlayer1, bool finished)
    {
        GameHud instance = GameHud.GetInstance;
        // moneyEarned is zeroed for local rounds; only the online handler adds bucks.
        instance.moneyEarned = 0;

        BSGame game = GameState.multiplayerSession.Game;
        GameState gameState = GameState.instance;
        Debug.Log("GameState.GetCurrentRound() says score is for player: " + (gameState.GetCurrentRound() == 2 ? Player.Two : Player.One));

        // Player one's turn always saves the state and chains versus, power-ups, then play; player
        // two does the same until round 3.
        if (isPlayer1)
        {
            // The first-turn time is stamped only in round 1.
            if (gameState.GetCurrentRound() == 1)
                StatsTracking.firstTurnRegistered = DateTime.Now;

            Debug.Log("Writing game state to local cache 1, raw bytes: " + gameState.GetByteData().Length);
            GameStateCache.WriteLocal(gameState);
            MenuManager.Instance.OpenVersusMenu(game, gameState, () =>
                MenuManager.Instance.OpenPowerUpsMenu(false, () =>
                    GameHud.GetInstance.DoPlayButtonStuff(), null));
        }
        else if (gameState.GetCurrentRound() < 3)
        {
            Debug.Log("Writing game state to local cache 2, raw bytes: " + gameState.GetByteData().Length);
            GameStateCache.WriteLocal(gameState);
            MenuManager.Instance.OpenVersusMenu(game, gameState, () =>
                MenuManager.Instance.OpenPowerUpsMenu(false, () =>
                    GameHud.GetInstance.DoPlayButtonStuff(), null));
        }
        else // game is finished
        {
            // delete local game cache
            GameStateCache.DeleteLocal();
            
            // Open final "game over" screen
            MenuManager.Instance.OpenVersusMenu(game, gameState, () =>
            {
                // Runs after the final versus screen closes: the state is reset and a fresh versus
                // screen opens on the new session game and state, starting the next local match.
                GameState.ResetForLocalPlay();
                MenuManager.Instance.OpenVersusMenu(GameState.multiplayerSession.Game, GameState.instance, () =>
                                   MenuManager.Instance.OpenPowerUpsMenu(false, () =>
                                        GameHud.GetInstance.DoPlayButtonStuff(), null)
                );
            });
        }
    }

    private void HandleMultiplayerGameOver(short score, bool finished)
    {
        GameHud instance = GameHud.GetInstance;

        // A negative moneyEarned grants 0; any other value is replaced by the moneyEarnedPerRound
        // setting (15 passed as fallback), so the amount held earlier in the round is not carried
        // over.
        if (instance.moneyEarned < 0)
            instance.moneyEarned = 0;
        else
            instance.moneyEarned = FetchSettings.GetInstance.GetSetting<int>(15, "moneyEarnedPerRound");
        InventoryManager.instance.AddItemCount(
            InventoryManager.ComsumableType.Bucks,
            instance.moneyEarned,
            InventoryManager.TransactionType.Earned);
        // updating LIFE bucks
        var _LifeCash = (int)KeychainPrefs.GetFloat(GuiMenuStats.LIFE_COINS_KEY);
        // The lifetime total is stored as a float but truncated to int before adding, e.g. 120.7
        // plus 15 is saved as 135.
        KeychainPrefs.SetFloat(GuiMenuStats.LIFE_COINS_KEY, _LifeCash + instance.moneyEarned);

        // Online games take the first-turn time from the game record rather than from the clock.
        if (GameState.multiplayerSession.Game != null)
            StatsTracking.firstTurnRegistered = GameState.multiplayerSession.Game.FirstTurnAt;

        // In the Inviting state the turn goes out through matchmaking or as an invite; other
        // states update or finish an existing game.
        if (GameState.multiplayerSession.SessionState == MultiplayerSession.State.Inviting)
        {
            // if we were matchmaking, send it
            if (GameState.multiplayerSession.IsMatchmaking)
            {
                Debug.Log("GameOverScript. IsMatchmaking");
                MenuManager.Instance.UpdateGame(
                    GameState.multiplayerSession.Game,
                    GameState.instance,
                    (game, gameState) => { });
            }

            // otherwise, send the invite
            else
            {
                Debug.Log("GameOverScript. is inviting, show ads?");
                // The returned game is stored in the session so later turns refer to it.
                var callback = new Action<BSGame, GameState>((game, gameState) =>
                {
                    Debug.Log("GameOverScript - SendInvite callback called, uuid = '" + game.Uuid + "'");
                    GameState.multiplayerSession.Game = game;
                });

                // A challenge game takes priority over the opponent as the invite target.
                if (GameState.multiplayerSession.ChallengeGame != null)
                    MenuManager.Instance.SendInvite(GameState.multiplayerSession.ChallengeGame, GameState.instance, callback);
                else
                    MenuManager.Instance.SendInvite(GameState.multiplayerSession.Opponent, GameState.instance, callback);
            }
        }
        else
        {
            BSGame game = GameState.multiplayerSession.Game;
            if (game != null)
            {
                // Minutes since the last turn, truncated to int and bucketed by the thresholds
                // below, e.g. 42.9 minutes is passed as 42.
                TimeSpan timeSpan = DateTime.Now - game.LastTurnAt;
                float minutes = (float) timeSpan.TotalMinutes;

                int[] ranges = new int[] { 5, 10, 15, 30, 60, 120, 360, 600 };
                StatsTracking.logEvent("responseTime", "time (mins)", StatsTracking.ToRange((int)minutes, ranges));
            }


            // False when there is no game, so the local user is then treated as player two in the
            // turn check below.
            bool isPlayerOne = game != null && game.UuidOne == BSUserManager.Instance.CurrentUser.Uuid;
            // A finished game records stats only when a game exists, raises the completed-game
            // counter, and hides the load screen once FinishGame calls back.
            if (finished)
            {
                Debug.Log("GameOverScript. finished");
                if (game != null)
                    RecordStats(isPlayerOne, game);
                IncrementCrossAppEvent();
                MenuManager.Instance.FinishGame(GameState.multiplayerSession.Game, GameState.instance, true, () =>
                {
                    DoAfterUploadGameState();
                });
            }
            else
            {
                Player whoJustPlayed = GameState.instance.GetTurn();
                // If GetTurn reports the local user's side, the state is only written to the local
                // cache; otherwise it is uploaded through UpdateGame and the load screen hides in
                // its callback.
                if ((isPlayerOne && whoJustPlayed == Player.One) ||
                    (!isPlayerOne && whoJustPlayed == Player.Two))
                {
                    Debug.Log("   GameOverScript. write to cache");
                    GameStateCache.Write(GameState.multiplayerSession.Game, GameState.instance);
                    DoAfterUploadGameState();
                }
                else
                {
                    Player otherPlayer = isPlayerOne ? Player.Two : Player.One;
                    if (finished)
                    {
                        RecordStats(isPlayerOne, game);
                        IncrementCrossAppEvent();
                    }
                    MenuManager.Instance.UpdateGame(
                        GameState.multiplayerSession.Game,
                        GameState.instance,
                        (updatedGame, gameState) =>
                        {
                            DoAfterUploadGameState();
                        });
                }
            }
        }
    }

    /// <summary>
    /// Shared completion step for the finish, cache and update paths; the matchmaking and invite
    /// paths do not call it.
    /// </summary>
    private void DoAfterUploadGameState()
    {
        GameHud.GetInstance.HideLoadScreen();
    }

    // isPlayerOne indicates whether the person playing
    // this game from the game over screen is player One.
    // currentGame is the game being played
	private void RecordStats(bool isPlayerOne, BSGame currentGame) {
	    // The lifetime best only rises, stored truncated to int, e.g. a total of 1234.8 over a
	    // stored 1200 saves 1234.
	    float score = GameState.instance.GetTotalScore(isPlayerOne ? Player.One : Player.Two);
        if (KeychainPrefs.GetInt(GuiMenuStats.LIFE_HIGHEST_SCORE_KEY, 0) < score)
            KeychainPrefs.SetInt(GuiMenuStats.LIFE_HIGHEST_SCORE_KEY, (int)score);

        string friends = KeychainPrefs.GetString(GuiMenuStats.FRIENDS_LIST, string.Empty);
        // RemoveEmptyEntries drops the empty first piece, since the first append turns an empty
        // list into ",uuid".
        string[] friendsArray = friends.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
		bool isFriends = false;
		string opponentUuid = isPlayerOne ? currentGame.UuidTwo : currentGame.UuidOne;
		
		// A linear membership scan; the list is appended to only when the opponent is missing, so
		// each uuid appears once and the friends-played count tracks distinct opponents.
		foreach (string s in friendsArray) {
			if (s == opponentUuid) {
				isFriends = true;
			}
		}

        if (!isFriends)
        {
            friends = friends + "," + opponentUuid;
            KeychainPrefs.SetString(GuiMenuStats.FRIENDS_LIST, friends);
            KeychainPrefs.SetInt(GuiMenuStats.LIFE_FRIENDS_PLAYED_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_FRIENDS_PLAYED_KEY, 0) + 1);
        }

        // Persists the best score and friend updates together.
        KeychainPrefs.Save(false);
	}
	
    private void IncrementCrossAppEvent()
    {
        // Starts from 0 when the key is absent, so the first call stores 1.
        int count = KeychainPrefs.GetInt(Round3CompleteCountKey, 0) + 1;
        KeychainPrefs.SetInt(Round3CompleteCountKey, count);
    }
}

/*
 * Drives one match from the player's side: a Start method sets the game type, points
 * currentGameMode at the AI or versus handler and starts it, and later card, hint and menu calls
 * all go through that handler and its leftPlayer. Hand-card actions run OnExecCard or DiscardCard,
 * which check CanHumanPlay before passing the index on; PreventPlay resets the card view when that
 * check fails. A repeating CheckToShowHelp, started in OnEnable, shows hints after a spell without
 * ReceivedInput. Leaving a match runs QuitMatch, where CloseGameScene clears the board while
 * DoBackMain saves state, picks the menu to return to by game type and result, and may show an
 * interstitial. Analytics events are sent when a game starts, continues and completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameMain : MonoBehaviour
{
	public GameObject center;
    public GameObject PassButtonRef;
	public GameObject ContinueButtonRef;
	public GameObject NewButtonRef;
	public GameObject QuitButton;
    public UICamera cam;
    public TextAsset customSerializedState;

    [HideInInspector]
	public bool awardGemsOnExtraTurn;
	[HideInInspector]
	public bool drawCardOnExtraTurn;
	private static GameMain Instance;
	
	public bool logGame = true;
	
	public GameStateManager manager;
	public static int MAX_HAND_SIZE = 5; //5 cards to a hand
	
	public bool gameFinished = true;
	
	public GuiMenuOKCancel dialog;
	public BannerMessage banner;
	public FancyTextEffect fancyTextEffect;
	
	public GameObject turnGlowLeft;
	public GameObject turnGlowRight;
	public PlayAnimationTriggered leftBookAnim;
	public PlayAnimationTriggered rightBookAnim;
	public PlayAnimationTriggered leftBookLevelDownAnim;
	public PlayAnimationTriggered rightBookLevelDownAnim;
	
	public int lastCardPlayedIndex;
	
	//HINT SYSTEM
	private float helpCheckInterval = 5;
	private float lastInputTime;
	private bool discarding = false;
	
	public GameObject matchObjects;
    [HideInInspector]
	public GameType currGameType;
	[HideInInspector]
	public NewAbstractGameHandler currentGameMode;
	[HideInInspector]
	public bool isPlaying = false;

    public GameObject waitingMessagePanel;
	
	/// <summary>
	/// Static accessor backed by Instance, which OnEnable sets to the enabled component;
	/// ShowWaiting and HideWaiting use it to reach waitingMessagePanel.
	/// </summary>
	public static GameMain instance
	{
		get
		{
			if (Instance == null)
				Instance = new GameMain();
			return Instance;
		}
	}
	
    /// <summary>
    /// Registers this component as the instance and starts the hint timer: CheckToShowHelp first
    /// runs helpCheckInterval seconds later, then every 4 seconds until OnDisable calls
    /// CancelInvoke.
    /// </summary>
    void OnEnable()
    {
        BannerAdManager.DisableOverride = true;
        Instance = this;
        QuitButton.SetActive(true);
        dialog.Hide();
        
        InvokeRepeating("CheckToShowHelp", helpCheckInterval, 4.0f);
    }


    void OnDisable()
    {        
        BannerAdManager.DisableOverride = false;
        
        waitingMessagePanel.SetActive(false);
        
        // Cancels every pending Invoke on this component, including the repeating CheckToShowHelp.
        CancelInvoke();
    }
    public static void ShowWaiting() {
        instance.waitingMessagePanel.SetActive(true);
    }
    
    public static void HideWaiting() {
        instance.waitingMessagePanel.SetActive(false);
    }
	
	#region Time Scaling
	
	/// <summary>
	/// DoBackMain calls this so that leaving a match always returns to a time scale of 1, whatever
	/// speed was set during play.
	/// </summary>
	private void ResetTimescale() {
        Time.timeScale = 1f;
    }
	
	public void SetSpeedToNormal() {
		GameSpeedController.Instance.UpdateInGameSpeed(1f, true);
	}
	
	public void SetSpeedToSuper() {
		GameSpeedController.Instance.UpdateInGameSpeed(4f, true);
	}
	
	#endregion
	
	#region GameModeChecks
    public void SetCurrentGameType(GameType t) {
        currGameType = t;
    }

    public GameType CurrentGameType() {
        return currGameType;
    }

    public bool IsArena()
    {
        return (currGameType == GameType.Arena);
    }
    
    public bool IsAdventure()
    {
        return (currGameType == GameType.Adventure);
    }

    public bool IsChallenge() {
        return (currGameType == GameType.Challenge);
    }
    
    public bool IsPractice() {
        return (currGameType == GameType.Practice);
    }
    
    /// <summary>
    /// Practice runs on AIHandler with the practice save key, then overrides the opponent's
    /// starting tower, wall, gems and magic from PracticeMatchSettings. isContinuedGame only
    /// chooses which analytics event is sent.
    /// </summary>
    public void StartPracticeGame(bool isContinuedGame = false) {
        isPlaying = true;
        gameFinished = false;
        currGameType = GameType.Practice;
        currentGameMode = AIHandler.instance;
        AIHandler.instance.StartAiGame(SinglePlayerConstants.PRACTICE_GAME_KEY, true);
        AIHandler.instance.SetAiOpponentValues(PracticeMatchSettings.instance.startingTower, PracticeMatchSettings.instance.startingWall, 
            PracticeMatchSettings.instance.startingGems, PracticeMatchSettings.instance.startingMagic, true);
        if(isContinuedGame)
        {
            SendGameContinuedFlurryEvent();
        }
        else
        {
            SendGameStartedFlurryEvent();
        }
    }
    
    /// <summary>
    /// Adventure and its practice variant both use the single-player save key; isPractice only
    /// changes currGameType, which later decides the return menu in DoBackMain.
    /// </summary>
    public void StartAdventureGame(bool isPractice = false)
    {
        isPlaying = true;
        gameFinished = false;
        if(isPractice)
        {
            currGameType = GameType.Practice;
        }
        else
        {
            currGameType = GameType.Adventure;
        }
        currentGameMode = AIHandler.instance;

        AIHandler.instance.StartAiGame(SinglePlayerConstants.SINGLE_PLAYER_GAME_KEY, false);
    }
    
    /// <summary>
    /// The opponent data goes straight to AIHandler under the arena save key.
    /// </summary>
    public void StartArenaGame(ArenaOpponentInformation data)
    {
        isPlaying = true;
        gameFinished = false;
        currGameType = GameType.Arena;
        currentGameMode = AIHandler.instance;
        CastleSceneController.instance.UpdateGameScene(0);
        AIHandler.instance.StartArenaGame(SinglePlayerConstants.ARENA_GAME_KEY, data);
    }

    /// <summary>
    /// Only Challenge uses VersusGameMode. ReceivedInput restarts the idle timer, so no hint
    /// appears straight after the match opens.
    /// </summary>
    public void StartChallengeGame(bool isContinuedGame) {
        isPlaying = true;
        ReceivedInput();
        gameFinished = false;
        currGameType = GameType.Challenge;
        currentGameMode = VersusGameMode.instance;
        currentGameMode.StartGame();
        CastleSceneController.instance.UpdateGameScene(0);

        if(isContinuedGame)
        {
            SendGameContinuedFlurryEvent();
        }
        else
        {
            Yerdy.LogFeatureUse("Multiplayer_Start");
            SendGameStartedFlurryEvent();
        }
    }
	#endregion
	
	#region Card Handling
	/// <summary>
	/// Card indexes here are zero-based positions in the human hand.
	/// </summary>
	public Card GetCardAtIndex(int i) {
		return currentGameMode.GetHumanCardAt(i);
	}
	
	public void OnExecCard(int card)
	{
        StartCoroutine(DoExec(card));
	}
    
    /// <summary>
    /// The card object's name holds a one-based slot number, and subtracting 1 gives the zero-based
    /// index DoExec expects: a card named "3" plays index 2. int.Parse throws if the name is not a
    /// number.
    /// </summary>
    public void OnExecCard(GameObject obj) {
        StartCoroutine(DoExec(int.Parse(obj.name) - 1));
    }
    
    //This is used for discarding the optional 5th Card
	public void DiscardCard(int card)
	{
        // Unlike OnExecCard(int), this takes a one-based slot; DoDiscard subtracts 1 before using
        // it.
        StartCoroutine(DoDiscard(card));
	}
	
	#endregion
	
	/// <summary>
	/// Single-player modes always allow the menu, and Challenge allows it only while no versus
	/// visuals are playing. Any other game type logs an error and still returns true.
	/// </summary>
	public bool CanAccessMenu() {
        if(IsArena() || IsAdventure() || IsPractice()) return true;
        if(IsChallenge()) return (!VersusGameMode.instance.visualsPlaying);
        Debug.LogError("SHOULD BE UNREACHABLE");
        return true;
    }
	
	/// <summary>
	/// currentGameMode must already be set by one of the Start methods.
	/// </summary>
	public bool CanPlay() {
        return currentGameMode.CanHumanPlay() && !gameFinished;
    }
	
	public bool PlayerTurn() {
		return currentGameMode.HumanTurn();
	}
	
	/// <summary>
	/// Converts the one-based slot to a zero-based index for both the refusal path and the discard,
	/// so slot 5 resets or discards hand index 4. The discard is logged only when the handler
	/// returns a card.
	/// </summary>
	private IEnumerator DoDiscard(int card)
	{
        if (!currentGameMode.CanHumanPlay()) {
            PreventPlay(card - 1);
            yield break;
        }

        Card c = currentGameMode.HumanDiscardedCard(card - 1);
        if (c != null) {
            LogCardAction("cardSacrificed", c.name);
        }
	}
	/// <summary>
	/// Takes a zero-based index. When the human may not play, PreventPlay snaps the card back and
	/// plays the error sound. Otherwise the handler plays the card, and the play is logged if a
	/// card is returned.
	/// </summary>
	private IEnumerator DoExec(int card)
	{
        if (!currentGameMode.CanHumanPlay()) {
            Debug.LogError("Execution: Human cannot play");
            PreventPlay(card);
            yield break;
        }
        
        Card cardPlayed = currentGameMode.HumanPlayedCard(card);
        if (cardPlayed != null) {
            LogCardAction("cardPlayed", cardPlayed.name);
        }
	}
	
	/// <summary>
	/// index must be a valid zero-based position in CardHandler.playerHandCards. The card view is
	/// reset and its sacrifice marker is hidden, so a rejected action leaves no marker on screen.
	/// </summary>
	public void PreventPlay(int index)
	{
		SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Error, SoundManager.SoundType.VO);

        CardHandler.instance.playerHandCards[index].gameObject.SendMessage("ResetCard");
        CardHandler.instance.playerHandCards[index].GetComponent<CardInfo>().sacrificeSprite.enabled = false;
	}

    /// <summary>
    /// These helpers treat the left player's hand as the human's. card indexes handCards directly,
    /// so an out-of-range index throws.
    /// </summary>
    public bool CardValid(int card) {
        return !(currentGameMode.leftPlayer.playerDeck.handCards[card] == null);
    }
	
    public bool CanAffordCard(int card) {
        return currentGameMode.leftPlayer.CanAfford(currentGameMode.leftPlayer.playerDeck.handCards[card]);
    }
    
    /// <summary>
    /// A null slot logs an error and shows "0" rather than throwing; otherwise the card's quntity
    /// is returned as text.
    /// </summary>
    public string GetCostString(int card)
	{
        if (currentGameMode.leftPlayer.playerDeck.handCards[card] == null) {
            Debug.LogError("CARD " + card + " IN PLAYERS HAND IS NULL!!");
            return "0";
        }
        
        return currentGameMode.leftPlayer.playerDeck.handCards[card].quntity.ToString();
	}

    /// <summary>
    /// Maps rarity to fixed text, from Common "1" up to Epic "4", so a Rare card shows "3". Any
    /// other rarity gives an empty string. Unlike GetCostString, a null card here throws.
    /// </summary>
    public string GetMagicRewardString(int card) {
        CardRarity rare = currentGameMode.leftPlayer.playerDeck.handCards[card].cardRarity;
        string retval = string.Empty;
        if(rare == CardRarity.Common) {
            retval = "1";
        }
        else if(rare == CardRarity.Uncommon) {
            retval = "2";
        }
        else if(rare == CardRarity.Rare) {
            retval = "3";
        }
        else if(rare == CardRarity.Epic) {
            retval = "4";
        }

        return retval;
    }
	
	//THIS ONLY WORKS FOR THE HUMAN
	private void CheckToShowHelp () {
        if(CardPopupMenu.instance == null || currentGameMode == null) return;
        
        //Shows if:
        //1. It has been helpCheckInterval seconds since the player last did something
        //2. The player needs to discard / play
        //3. There is NOTHING shown on screen (Card popup not set and we're not playing visuals)

        if(lastInputTime > Time.timeSinceLevelLoad - helpCheckInterval || !currentGameMode.CanHumanPlay() || CardPopupMenu.instance.IsVisible())  {
            // This is reached while idle time is under helpCheckInterval. With lastInputTime 10
            // and the level at 14 s, 10 > 9 holds and no hint shows. At 16 s, 10 > 11 fails and
            // the check continues.
            return;
        }
        
        if(NewVisualsCoordinator.instance != null && NewVisualsCoordinator.instance.isPlaying) return;

        if(UIHandler.instance.HelpVisible()) {
            lastInputTime = Time.timeSinceLevelLoad;
            UIHandler.instance.HideHelpEventually();
        }
        else if(currentGameMode.CanHumanPlay()) {
            bool hasAfford = false;
            // Only slots that hold a card are tested: with 3 cards in hand, slots 0 to 2. If none
            // of them is affordable, the player has to discard, so the forced-discard text
            // replaces the normal hint.
            for(int i = 0; i < 5; i++) {
                if(currentGameMode.leftPlayer.playerDeck.cardsInHand.Count >= (i+1) && currentGameMode.CanHumanAfforCard(currentGameMode.leftPlayer.playerDeck.handCards[i]))
                    hasAfford = true;
            }
            if(hasAfford) {
                UIHandler.instance.ShowHelp();
            }
            else {
                UIHandler.instance.ShowOverrideHelp("You Must Discard a Card, Drag Down to Discard.");
    
            }
        }
	}
	
	/// <summary>
	/// Called on player input; restarts the idle timer read by CheckToShowHelp and hides any help
	/// that is shown.
	/// </summary>
	public void ReceivedInput() {
        lastInputTime = Time.timeSinceLevelLoad;
        UIHandler.instance.HideHelp();
	}
	
	#region Back Button Events
	//GUI Events
	public void BackHit()
	{
		// Ignored while versus visuals play.
		if(!AcceptingMenuInput()) return;

        // The dialog text depends on the mode: forfeit for Arena and Adventure, cancel for a
        // Challenge still inviting with no new session id, and suspend otherwise, Practice
        // included. Every Yes leads to BackMainFromInGame.
        if(IsArena() || IsAdventure()) {
            dialog.ShowYesNo("Leave Game?", "Are you sure? Leaving will forfeit the match!", "Yes", "No", BackMainFromInGame, null);
        }
        else if(IsChallenge() && GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Inviting && VersusGameMode.instance.newMultiSessionUUID == null) {
            dialog.ShowYesNo("Cancel Game?", "Would you like to cancel this current game?", "Yes", "No", BackMainFromInGame, null);
        }
        else {   
            dialog.ShowYesNo("Suspend Game?", "Would you like to suspend the current game?", "Yes", "No", BackMainFromInGame, null);
        }
	}
	/// <summary>
	/// Used from the game-over screen. It logs the finish and goes straight to DoBackMain without
	/// running CloseGameScene.
	/// </summary>
	public void BackMainFromGameOver()
	{
        Yerdy.LogFeatureUse("Multiplayer Finish");
		StartCoroutine(DoBackMain());
	}

    /// <summary>
    /// Shows the load panel and waits half a second so the panel covers the screen. It then starts
    /// CloseGameScene and DoBackMain together. StartCoroutine does not wait, so board cleanup and
    /// menu routing overlap, and DoBackMain hides the panel only after about 1.6 seconds, past
    /// cleanup's 1 second wait.
    /// </summary>
    IEnumerator QuitMatch()
    {
        NewLoadPanel.instance.Show();
        yield return new WaitForSeconds(.5f);
        
        //Screen is wiped here
        StartCoroutine(CloseGameScene());
        
        StartCoroutine(DoBackMain());

    }

    /// <summary>
    /// Stops tweens, force-resets every hand card and the AI card, clears labels and returns cards
    /// before hiding the card game. Only with comingFromVictoryDefeat does it hide the load panel
    /// itself; otherwise it leaves the panel to the caller.
    /// </summary>
    public IEnumerator CloseGameScene(bool comingFromVictoryDefeat = false) {
        HideWaiting();
        
        TitleDropdown.instance.Hide();
        PersistentParticlePanel.instance.Hide();
        iTween.Stop();

		Debug.LogError("Force all card resets");
        foreach (CardInfo info in CardHandler.instance.playerHandCards) {
            info.gameObject.SendMessage("ForceReset");
        }
                
        AICardEffect.instance.ForceReset();
        CardHandler.instance.AICard.gameObject.SendMessage("ForceReset");

        UIHandler.instance.ResetLabels();
        CardHandler.instance.ReturnCards();
        CardGameManager.instance.Hide();

        yield return new WaitForSeconds(1.0f);

        if(comingFromVictoryDefeat) {
            NewLoadPanel.instance.Hide();
        }
    }

	/// <summary>
	/// Yes handler of the BackHit dialog. It logs the choice, then runs the same QuitMatch path as
	/// QuitAfterInvite.
	/// </summary>
	private void BackMainFromInGame()
	{		
		StatsTracking.logEvent("mainMenuButtonFromInGame");

        StartCoroutine(QuitMatch());
	}

    /// <summary>
    /// This is more of a 'back' function than a Quit... Cleans up the scene as usual and returns to main menu.. moreso for the analytics purpose of
    /// differentiating on why the player is quitting the match
    /// </summary>
    public void QuitAfterInvite()
    {
        StartCoroutine(QuitMatch());

    }

    private void ResetGameScene() {
	}
	
	/// <summary>
	/// Returns from a match to a menu chosen by currGameType and, for Adventure and Arena, by
	/// CurrentVictoryStatus. It then hides VictoryDefeat, may show an interstitial, and resets the
	/// status to NA a second later.
	/// </summary>
	private System.Collections.IEnumerator DoBackMain()
	{
        ResetGameScene();
        
        //Timescale is reset, quit is clicked available on win and loss
        ResetTimescale();

        NewLoadPanel.instance.Show();
        yield return new WaitForSeconds(0.1f);
        
        //If we are in a challenge game, and we have over 5 cards, and the game is not over..
        //Save our 5th card to be used when the game continues
        if(currGameType == GameType.Challenge && (currentGameMode.leftPlayer.playerDeck.cardsInHand.Count >= MAX_HAND_SIZE) 
            && (GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null && !BSGameExtensions.IsGameOver(GameState.multiplayerSession.Game)) ) {
            
            // Stores the name of hand index MAX_HAND_SIZE - 1, which is index 4, under the game's
            // Uuid plus "_savedCard". This happens only for an unfinished Challenge with a full
            // hand.
            KeychainPrefs.SetString(GameState.multiplayerSession.Game.Uuid + "_savedCard", 
                currentGameMode.leftPlayer.playerDeck.cardsInHand[MAX_HAND_SIZE - 1].name);
        }
        
        //Let VictoryDefeat animate out, then show the relevant window
        yield return new WaitForSeconds(.5f);
        if(currGameType == GameType.Practice) {
			NewMainMenu.instance.Show(false);
        }
		else if(currGameType == GameType.Adventure) 
		{    
            SessionMEvents.CompleteAdventureMatch();
			
			// A win also records the adventure win. A loss or NA refocuses the level selector on
			// the stored current level.
			if(SinglePlayerConstants.CurrentVictoryStatus == GameOverConditions.WIN) 
            {
                SessionMEvents.WinAdventureMatch();
                
                NewLevelSelectPanel.instance.Show();
			}
			else if(SinglePlayerConstants.CurrentVictoryStatus == GameOverConditions.LOSE)
			{
				NewLevelSelectPanel.instance.Show();
				NewLevelSelectPanel.instance.FocusLevel(KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL));
			}
            else if (SinglePlayerConstants.CurrentVictoryStatus == GameOverConditions.NA) {
                NewLevelSelectPanel.instance.Show();
				NewLevelSelectPanel.instance.FocusLevel(KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL));
            }
            else {
                NewLevelSelectPanel.instance.Show();
            }
		}
		else if(currGameType == GameType.Arena) 
		{
            SessionMEvents.CompleteArenaMatch();
            
			// WIN, LOSE and NA all reopen the arena panel with a fresh opponent search; only a
			// status outside these three falls back to the main menu.
			if(SinglePlayerConstants.CurrentVictoryStatus == GameOverConditions.WIN) 
            {
                SessionMEvents.WinArenaMatch();
					
                NewArenaPanel.instance.Show();
				NewArenaPanel.instance.FindOpponents();
			}
			else if(SinglePlayerConstants.CurrentVictoryStatus == GameOverConditions.LOSE) 
			{
				NewArenaPanel.instance.Show();
				NewArenaPanel.instance.FindOpponents();
			}
			else if(SinglePlayerConstants.CurrentVictoryStatus == GameOverConditions.NA) 
			{
				NewArenaPanel.instance.Show();
				NewArenaPanel.instance.FindOpponents();
			}
            else {
                Debug.Log("GameMain.DoBackMain - just show main menu");
                NewMainMenu.instance.Show(false);
            }
		}
        else if (currGameType == GameType.Challenge) {
            Debug.Log("GameMain - was challenge");
            // Challenge clears isPlaying here at once. The load-panel hide further down skips this
            // mode.
            isPlaying = false;

			NewAsyncGameMenu.instance.Show();
        }
        else {
            //Just go back to main menu
            Debug.Log("GameMain - not challenge, arena or adventure");
            NewMainMenu.instance.Show(false);
        }


		VictoryDefeat.instance.Hide();
        Debug.Log("Checking for interstitial");
		// May show an ad; see ShowInterstitial for the conditions.
		ShowInterstitial();
		
		
		yield return new WaitForSeconds(1.0f);
        // The status is cleared only after the menus have been chosen, so the routing above still
        // sees this match's result.
        SinglePlayerConstants.CurrentVictoryStatus = GameOverConditions.NA;
        // Non-challenge modes hide the load panel, then keep isPlaying true for one more second
        // before clearing it.
        if(currGameType != GameType.Challenge) {
            NewLoadPanel.instance.Hide();
            
            yield return new WaitForSeconds(1.0f);
            
            isPlaying = false;
        }
	}
	
	public void BackSmartDefeat()
	{
        StartCoroutine(DoBackSmartDefeat());
	}
	
	/// <summary>
	/// Used after a defeat to jump straight to the screen VictoryDefeat picked in
	/// smartDefeatTarget, with level select as the fallback. The load panel covers the switch: it
	/// is shown first and hidden 0.1 s after VictoryDefeat closes. There is an extra 0.5 s wait
	/// when both the main menu and level select exist.
	/// </summary>
	private System.Collections.IEnumerator DoBackSmartDefeat()
	{
        NewLoadPanel.instance.Show();
        
        yield return new WaitForSeconds(.4f);
		
        //we can assume arena/adventure
        ResetGameScene();
        
        if(NewMainMenu.instance != null && NewLevelSelectPanel.instance != null) {
            yield return new WaitForSeconds(0.5f);
        }
		
		SinglePlayerConstants.CurrentVictoryStatus = GameOverConditions.NA;
		switch(VictoryDefeat.instance.smartDefeatTarget)
		{
			case DefeatTarget.Store:
				NewStoreScreenPanel.Instance.Show();
				break;			
			case DefeatTarget.Forge:
				NewCatalogueViewer.Instance.Show();
				break;			
			case DefeatTarget.DeckEditor:
				NewDeckViewer.Instance.Show();
				break;			
			case DefeatTarget.Arena:
				NewArenaPanel.instance.Show();
				break;
			default:
				NewLevelSelectPanel.instance.Show();
				break;
		}

		VictoryDefeat.instance.Hide();
		
		yield return new WaitForSeconds(0.1f);
		NewLoadPanel.instance.Hide();
		
		SinglePlayerConstants.CurrentVictoryStatus = GameOverConditions.NA;
        
        isPlaying = false;
	}
	#endregion

	/// <summary>
	/// Skipped for NoAds buyers, when the last game had fewer than 6 rounds, or when total stars
	/// are below 6. A game of 8 rounds with only 4 stars still shows nothing. Otherwise an ad is
	/// shown only if one is ready.
	/// </summary>
	public void ShowInterstitial()
	{
        if(PlayerPrefs.GetInt(DataKeys.NOADS_PURCHASED, 0) == 1) {
            Debug.Log("Not showing interstitials because user bought NoAds");
            return;
        }
        
		int stars = NewLevelSelectPanel.instance.GetTotalStarCount();
		if((VictoryDefeat.instance != null && VictoryDefeat.instance.lastNumRounds < 6) || stars < 6)
		{
			Debug.Log ("Not showing interstitials because either last game didn't last 6 rounds (lasted " + VictoryDefeat.instance.lastNumRounds + ") or haven't unlocked 5 stars (stars = " + stars + ")");
			return;
		}
		
		if(TelmeTraManager.Instance.HasInterstitial())
		{
			Debug.Log ("Showing interstitial");
			TelmeTraManager.Instance.ShowInterstitial();
		}
		else
		{
			Debug.Log ("Not showing interstitials because none available");
		}
	}

    #region New Game

    //Starts a new game
    public void NewGame(GameObject o)
    {
        // Blocked in the same way as BackHit while versus visuals play. DoNewGame runs only on
        // Yes.
        if(!AcceptingMenuInput()) return;

        dialog.ShowYesNo("New Game?", "Are you sure you want to start a new game?", "Yes", "No", DoNewGame, null);
    }

	/// <summary>
	/// Unlike CanAccessMenu, any type other than the three single-player ones, including an unset
	/// one, defers to the versus visuals flag.
	/// </summary>
	public bool AcceptingMenuInput() {
        if(IsAdventure() || IsArena() || IsPractice()) {
            return true;
        }
		
        return !VersusGameMode.instance.visualsPlaying;
    }
	
	/// <summary>
	/// Deletes the mode's saved game before restarting, so the new match does not resume it.
	/// Adventure restarts the current level through the level selector, Arena returns to the arena
	/// panel, Challenge rematches the last opponent, and any other type restarts Practice.
	/// </summary>
	void DoNewGame()
	{
        if(IsAdventure()) {
            KeychainPrefs.DeleteKey(SinglePlayerConstants.SINGLE_PLAYER_GAME_KEY);
            NewLevelSelectPanel.instance.Show();
			NewLevelSelectPanel.instance.FocusLevel(KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL));
			NewLevelSelectPanel.instance.StartInspectedLevel();
        }
        else if(IsArena()) {
            KeychainPrefs.DeleteKey(SinglePlayerConstants.ARENA_GAME_KEY);
            NewArenaPanel.instance.Show();
        }
        else if(IsChallenge()) {
            // GameState.multiplayerSession and its Game must be set here. With the main menu
            // present, the rematch starts from the async game menu; otherwise the match is left
            // through DoBackMain and an invite is started.
            BSUser lastOpponent = GameState.multiplayerSession.Game.OtherUser;

            //In the event they are in game.. hard cut back to main screen
            if (NewMainMenu.instance != null)
            {
                NewAsyncGameMenu.instance.StartGameWithSpecificUser(lastOpponent);
            }
            else
            {
                StartCoroutine(DoBackMain());
                MenuManager.Instance.StartInvite(lastOpponent);
            }
        }
        else {
            KeychainPrefs.DeleteKey(SinglePlayerConstants.PRACTICE_GAME_KEY);
            instance.StartPracticeGame(false);
        }
	}
	#endregion
	
	/// <summary>
	/// Private overload that also records how the card was played.
	/// </summary>
	void LogCardAction(string eventName, string cardName, string playMethod)
	{
		Dictionary<string, string> details = new Dictionary<string, string>();
		details.Add("cardName", cardName);
		details.Add("playMethod", playMethod);
		StatsTracking.logEvent(eventName, details);
	}

    public void LogCardAction(string eventName, string cardName)
    {
        Dictionary<string, string> details = new Dictionary<string, string>();
        details.Add("cardName", cardName);
        
        StatsTracking.logEvent(eventName, details);
    }
    
    void SendGameStartedFlurryEvent()
    {
        Debug.LogError("SendGameStartedFlurryEvent");
        // Cancels any pending delayed continue event, so a started game is not also reported as
        // continued.
        CancelInvoke("SendGameContinuedFlurryEvent");
        
        // Challenge events are named by login type (fb, email or guest); with none of these
        // logins, nothing is sent. Practice sends one fixed event, and other modes send none.
        if(IsChallenge())
        {
            if( LoginManager.instance.IsLoggedInFb() ) StatsTracking.logEvent("facebookGameStarted");
            else if( LoginManager.instance.IsLoggedInEmail() ) StatsTracking.logEvent("emailGameStarted");
            else if( LoginManager.instance.IsLoggedInGuest() ) StatsTracking.logEvent("guestGameStarted");
        }
        else if(IsPractice())
        {
            StatsTracking.logEvent("practiceGameStarted");
        }
    }
    
    void SendGameContinuedFlurryEvent()
    {
		Debug.Log("SendGameContinuedFlurryEvent");
        
        // The round number is sent through StatsTracking.ToRange with these boundaries instead of
        // as the raw value.
        int[] roundRanges = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 15, 20, 25, 30, 40, 50 };
        if(IsChallenge())
        {
            if( LoginManager.instance.IsLoggedInFb() ) StatsTracking.logEvent("facebookGameContinued", "roundNumber", StatsTracking.ToRange(manager.round, roundRanges));
            else if( LoginManager.instance.IsLoggedInEmail() ) StatsTracking.logEvent("emailGameContinued", "roundNumber", StatsTracking.ToRange(manager.round, roundRanges));
            else if( LoginManager.instance.IsLoggedInGuest() ) StatsTracking.logEvent("guestGameContinued", "roundNumber", StatsTracking.ToRange(manager.round, roundRanges));
        }
        else if(IsPractice())
        {
            StatsTracking.logEvent("practiceGameContinued", "roundNumber", StatsTracking.ToRange(manager.round, roundRanges));
        }
    }
    
    public void SendGameCompleteFlurryEvent(bool victory, bool leftIsCurrentPlayer)
    {  
        Debug.LogError("SendGameCompleteFlurryEvent, victor = " + victory + ", leftIsCurrentPlayer: " + leftIsCurrentPlayer);
        // Turns victory into a result for the left player: it is true when victory and
        // leftIsCurrentPlayer agree. So victory true with leftIsCurrentPlayer false logs a loss.
        victory = victory == leftIsCurrentPlayer;
        
        int[] roundRanges = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 15, 20, 25, 30, 40, 50 };
        
        int[] towerRanges = new int[] { 0, 1, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };

        int[] wallRanges = new int[] { 0, 1, 5, 10, 15, 20, 25, 30};
        
        int[] gemsRanges = new int[] { 0, 1, 5, 10, 15, 20, 25, 30, 35, 40};

        int[] magicLevel = new int[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10};
        

        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("result", victory ? "victory" : "loss");
        eventParams.Add("roundNumber", StatsTracking.ToRange(manager.round, roundRanges));
        
        // The breakdown always uses the left player's tower, wall, gems and magic, each passed
        // through ToRange with its own boundary list.
        PlayerEntity self = currentGameMode.leftPlayer;

        
        Dictionary<string, string> victoryBreakdownParams = new Dictionary<string, string>();
        victoryBreakdownParams.Add("roundNumber", StatsTracking.ToRange(manager.round, roundRanges));
        victoryBreakdownParams.Add("castleHeight", 		StatsTracking.ToRange(self.tower, towerRanges));
        victoryBreakdownParams.Add("wallHeight", 		StatsTracking.ToRange(self.wall, wallRanges));
        victoryBreakdownParams.Add("gemAmount", 		StatsTracking.ToRange(self.gems, gemsRanges));
        victoryBreakdownParams.Add("magicLevel", 		StatsTracking.ToRange(self.magic, magicLevel));
        
        if(IsChallenge())
        {
            // An odd round counts as first turn: round 3 gives "yes" and round 4 gives "no".
            victoryBreakdownParams.Add("firstTurn", manager.round % 2 == 0 ? "no" : "yes");
            // Yes when wins are at least losses, so 5 wins and 5 losses counts as yes.
            victoryBreakdownParams.Add("hasWinningRatio", BSUserManager.Instance.CurrentUser.Wins >= BSUserManager.Instance.CurrentUser.Losses ? "yes" : "no");
            
            Debug.Log("FIRST TURN " + victoryBreakdownParams["firstTurn"] );
            
            if( LoginManager.instance.IsLoggedInFb() ) 
            {	
				StatsTracking.logEvent("facebookGameCompleted", eventParams);
                StatsTracking.logEvent(victory ? "facebookGameWin" : "facebookGameLoss", victoryBreakdownParams);
            }
            else if( LoginManager.instance.IsLoggedInEmail() ) 
            {
                StatsTracking.logEvent("emailGameCompleted", eventParams);
                StatsTracking.logEvent(victory ? "emailGameWin" : "emailGameLoss", victoryBreakdownParams);
            }
            else if( LoginManager.instance.IsLoggedInGuest() )
            {
                StatsTracking.logEvent("guestGameCompleted", eventParams);
                StatsTracking.logEvent(victory ? "guestGameWin" : "guestGameLoss", victoryBreakdownParams);
            }
        }
        else 
        {
            // Every non-challenge mode, Practice included, reports under the single-player event
            // names.
            StatsTracking.logEvent("singlePlayerGameCompleted", eventParams);
            StatsTracking.logEvent(victory ? "singlePlayerGameWin" : "singlePlayerGameLoss", victoryBreakdownParams);
        }
	}

    public void ShareResultOnFB()
    {
        
        Debug.Log("Share victory on Facebook");
		Yerdy.LogFeatureUse("Facebook Victory");

    }

    public void UnloadAllUsedCardTextures() {
    }

    IEnumerator UnloadCardTexRoutine() {
        // Clears manager.usedCardTextures and ends at once.
        manager.usedCardTextures.Clear();
        yield break;
    }
}

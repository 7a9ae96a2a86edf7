/*
 * Runs single-player matches against a computer opponent. It sets up both sides for challenge,
 * practice and arena games, drives the opponent's turns through coroutines, and records how each
 * match ends. Turns alternate through TransferControlToNextPlayer, which saves the match state and
 * then starts PlayRightTurnWhenReady or PlayLeftTurnWhenReady. The left side plays itself only
 * while a batch of AI-vs-AI test matches runs. Update maps keys to debug actions, one of which
 * starts such a batch; its counters are reset there and added to by IncrementTestValues each time
 * a match ends. HandleGameFinished either restarts the next test match or shows the result screen
 * and stores progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIHandler : NewAbstractGameHandler
{
    /// <summary>
    /// Set in Awake to the instance that woke most recently, giving other code a static handle to
    /// it.
    /// </summary>
    public static AIHandler instance;
    /// <summary>
    /// Strategy that picks a card on every automated turn; Awake sets it, and in test mode both
    /// sides use it.
    /// </summary>
    private AiRules aiToUse;
    /// <summary>
    /// Passed to ChooseCard only on the opponent's turns; SetAiOpponentValues sets it.
    /// </summary>
    private bool shouldDumbDown;
    /// <summary>
    /// True while a test batch runs: the left side plays itself, and a finished match restarts a
    /// new one instead of showing results.
    /// </summary>
    private bool enableAiVsAi;
    /// <summary>
    /// Set to 1 when a batch starts and raised after each finished match, so it stays one ahead of
    /// the number of matches recorded.
    /// </summary>
    private int testsDone;
    private int leftWins;
    private int rightWins;
    private int draws;
    private int maxRounds;
    /// <summary>
    /// Starts high so that the first recorded match with fewer than 1000 rounds replaces it; Update
    /// resets it to the same value.
    /// </summary>
    private int minRounds = 1000;
    private int totalRounds;
    public bool waitingForTutorial;

    /// <summary>
    /// Reset when a test batch starts and written to the log when it ends.
    /// </summary>
    [HideInInspector]
    public int leftBuildWins;
    [HideInInspector]
    public int leftDestroyWins;
    [HideInInspector]
    public int rightBuildWins;
    [HideInInspector]
    public int rightDestroyWins;

    private int adventureGameCounter;
    private int adventureLevelCounter;

    /// <summary>
    /// Index of the next tutorial dialog; PlayTutorialDialogSequence moves it from 0 up to 4, and
    /// at 4 it shows nothing more.
    /// </summary>
    private int dialogStep;

    public static int[] adventureGameCounts = new int[] {1, 5, 10, 15, 20, 30, 40, 50, 60, 70, 100, 200, 300, 400, 500};

    public static int[] adventureLevelCounts = new int[] {1, 2, 3, 4, 5, 6};

    /// <summary>
    /// Deck names given to LoadAiDefaults for the left and right sides and quoted in the test logs.
    /// </summary>
    public string LEFT_DECK = "default";

    public string AI_DECK = "default";

    [HideInInspector]
    public string aiGameModeKey;

    public string leftName = "Player 1";

    public string humanName = "Human";

    public string aiName = "Computer";

    private void Awake()
    {
        AIHandler.instance = this;
        aiToUse = new AiDiscardForMagic();
    }

    private void Update()
    {
        // The !enableAiVsAi check makes holding T start only one batch instead of restarting it
        // every frame.
        if (Input.GetKey(KeyCode.T) && !enableAiVsAi)
        {
            testsDone = 1;
            leftWins = 0;
            rightWins = 0;
            draws = 0;
            maxRounds = 0;
            minRounds = 1000;
            totalRounds = 0;
            leftBuildWins = 0;
            leftDestroyWins = 0;
            rightBuildWins = 0;
            rightDestroyWins = 0;
            enableAiVsAi = true;
            Debug.LogError("Running " + PracticeMatchSettings.instance.numberOfTestMatches + " tests with left deck \'" + LEFT_DECK + "\' and right deck \'" + AI_DECK + "\'");
            // Scaled time drives the turn delays, so a larger timescale from the settings speeds
            // the batch up.
            Time.timeScale = PracticeMatchSettings.instance.timescale;
            PracticeMatchSettings.instance.runningTests = true;
            // If the human may act now, the left side's automated turn starts at once; otherwise
            // it starts the next time control passes to the left.
            if (CanHumanPlay())
            {
                StartCoroutine(PlayLeftTurnWhenReady());
            }
        }

        // Speed mode skips the 1.5 second pause after the opponent picks a card; it is cleared
        // when a test batch finishes.
        if (Input.GetKey(KeyCode.H))
        {
            visuals.speedMode = true;
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            FakeWin(leftPlayer, rightPlayer);
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            FakeLose(leftPlayer, rightPlayer);
        }

        // Shows and refreshes the AI debug info on every frame the key is held.
        if (Input.GetKey(KeyCode.D) && PracticeMatchSettings.instance != null)
        {
            DebugAi();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            // R redraws the left hand and refreshes its card visuals; without a left deck it only
            // logs an error.
            if (leftPlayer != null && leftPlayer.playerDeck != null)
            {
                leftPlayer.playerDeck.ReDraw();
                NewVisualsCoordinator.instance.UpdateCardVisualStates(CardHandler.instance.playerHandCards, leftPlayer.playerDeck.handCards, leftPlayer, gameState);
            }
            else
            {
                Debug.LogError("ReDraw only supported in AI");
            }
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            // Y leaves the opponent with 1 gem, a tower of 10 and no wall, and gives the left
            // player 20 more gems.
            rightPlayer.gems = 1;
            rightPlayer.tower = 10;
            rightPlayer.wall = 0;
            leftPlayer.gems += 20;
        }

        if (Input.GetKeyDown(KeyCode.A))
        {
            // A redraws the opponent's hand and shows the new hand in the AI debug panel.
            rightPlayer.playerDeck.ReDraw();
            AIDebugVisuals.instance.UpdateInfo(rightPlayer.playerDeck);
        }
    }

    /// <summary>
    /// Ends the match as if the left player had won or lost, through the same finish path as a real
    /// game.
    /// </summary>
    public void Autowin()
    {
        HandleGameFinished(leftPlayer, rightPlayer, GameOverConditions.WIN);
    }

    public void Autolose()
    {
        HandleGameFinished(leftPlayer, rightPlayer, GameOverConditions.LOSE);
    }

    /// <summary>
    /// Turning it off only clears the flag; the info is redrawn only when turning it on.
    /// </summary>
    public void DebugAi(bool on = true)
    {
        PracticeMatchSettings.instance.showAiDebug = on;
        if (on)
        {
            visuals.UpdateDebugAiInfo(rightPlayer);
        }
    }

    /// <summary>
    /// Starting a game needs a data key, so this override only logs an error; each Start…Game
    /// method calls base.StartGame itself.
    /// </summary>
    public override void StartGame()
    {
        Debug.LogError("INVALID CALL, CALL StartAiGame(dataKey) INSTEAD!!!!");
    }

    /// <summary>
    /// Sets up a challenge match: the human is the left, local player and the opponent uses aiName
    /// as its id. On a fresh game outside test mode, it then pauses time and shows either the
    /// objective dialog or the tutorial.
    /// </summary>
    public void StartChallengeGame(string dataKey) 
    {
        this.aiGameModeKey = dataKey;
        Debug.LogError("AIHandler - StartChallengeGame started");
        base.StartGame();
        leftName = KeychainPrefs.GetString(SinglePlayerConstants.CURRENT_PLAYER_NAME);
        this.isFreshGame = true;
        this.gameState.LoadAiDefaults(this.LEFT_DECK, this.AI_DECK);

        this.uiHandler.player1Info.UpdateName(leftName);
        this.uiHandler.player2Info.UpdateName(aiName);

        this.leftPlayer = this.gameState.playerEntity1;
        this.leftPlayer.playerId = "Human";

        this.leftPlayer.isLocalHuman = true;
        this.leftPlayer.startOfTurnState.isLocalHuman = true;
        this.leftPlayer.startOfTurnState.playerId = "Human";

        this.rightPlayer = this.gameState.playerEntity2;
        this.rightPlayer.playerId = aiName;
        this.rightPlayer.startOfTurnState.playerId = aiName;

        // The division is done on integers before the float cast, so a round value of 5 gives 5 /
        // 2 = 2 and shows "Round: 2".
        this.uiHandler.roundCount.text = "Round: " + (float)(this.gameState.round / 2);

        this.visuals.UpdateCardVisualStates(CardHandler.instance.playerHandCards, this.leftPlayer.playerDeck.handCards, this.leftPlayer, this.gameState);
        this.visuals.PlayStartingVisuals(CardHandler.instance.playerHandCards, this.leftPlayer.playerDeck.handCards, this.leftPlayer, this.gameState, true);
        
        if (!isFreshGame)
        {
            StartCoroutine(DoOpponentReplay());
        }
        else
        {
            if (!enableAiVsAi)
            {
                Debug.Log("TIMESCALE SET TO 0");
                // Pauses time-scaled play until a dialog callback calls ResetTimescale.
                Time.timeScale = 0f;
                // A returning player gets the objective dialog, which states the tower target from
                // the win condition; a first-time player gets the tutorial sequence instead.
                if (KeychainPrefs.HasKey(DataKeys.FIRST_PLAY_EVER))
                {
                    dialog.ShowOk("OBJECTIVE", "Raise your Castle Power to " + gameState.winCond.Tower + ", or Destroy your Opponent's Castle to Win!", string.Empty, new GenericDialog.OnYesClicked(ResetTimescale), true, false, false);
                    dialog.OnYesClicked();
                }
                else
                {
                    StatsTracking.logEvent("newUserFirstPlay");
                    PlayTutorialDialogSequence();
                }
            }

            // Begins the left player's first round; in test mode the left turn is then played
            // automatically.
            StartOfRoundRefresh(leftPlayer, false);

            if (enableAiVsAi)
            {
                StartCoroutine(PlayLeftTurnWhenReady());
            }
        }
        GameSpeedController.Instance.SetInGameSpeed();
    }

    /// <summary>
    /// Entry point for practice matches; HandleGameFinished also calls it to start each further
    /// test match.
    /// </summary>
    public void StartAiGame(string dataKey, bool isPracticeGame)
    {
        // Registers the dropdown handler as the back-button action for the match.
        BackButtonManager.Instance.OnBackButtonPressed(DropdownMenu.instance.DropdownClicked);

        this.aiGameModeKey = dataKey;
        Debug.Log("AiGameMode StartGame");
        base.StartGame();

        this.isFreshGame = true;
        this.gameState.LoadAiDefaults(this.LEFT_DECK, this.AI_DECK);

        leftName = KeychainPrefs.GetString(SinglePlayerConstants.CURRENT_PLAYER_NAME);
        this.uiHandler.player1Info.UpdateName(leftName);
        this.uiHandler.player2Info.UpdateName(aiName);

        this.leftPlayer = this.gameState.playerEntity1;
        this.leftPlayer.playerId = "Human";

        this.leftPlayer.isLocalHuman = true;
        this.leftPlayer.startOfTurnState.isLocalHuman = true;
        this.leftPlayer.startOfTurnState.playerId = "Human";

        this.rightPlayer = this.gameState.playerEntity2;
        this.rightPlayer.playerId = "Computer";
        this.rightPlayer.startOfTurnState.playerId = "Computer";
        // These later assignments overwrite the two above, so the opponent's id ends up as aiName.
        this.rightPlayer.playerId = aiName;
        this.rightPlayer.startOfTurnState.playerId = aiName;
        

        this.uiHandler.roundCount.text = "Round: " + (float)(this.gameState.round / 2);

        this.visuals.UpdateCardVisualStates(CardHandler.instance.playerHandCards, this.leftPlayer.playerDeck.handCards, this.leftPlayer, this.gameState);
        this.visuals.PlayStartingVisuals(CardHandler.instance.playerHandCards, this.leftPlayer.playerDeck.handCards, this.leftPlayer, this.gameState, KeychainPrefs.HasKey(DataKeys.FIRST_PLAY_EVER));

        this.visuals.UpdateDebugAiInfo(this.rightPlayer);

        if (!isFreshGame)
        {
            StartCoroutine(DoOpponentReplay());
        }
        else
        {
            if (!enableAiVsAi)
            {
                Debug.Log("TIMESCALE SET TO 0");
                Time.timeScale = 0f;
                // Only a player without the FIRST_PLAY_EVER key gets the tutorial, scheduled
                // through Invoke with a 2.5 second delay.
                if (!KeychainPrefs.HasKey(DataKeys.FIRST_PLAY_EVER))
                {
                    StatsTracking.logEvent("newUserFirstPlay");
                    Invoke("PlayTutorialDialogSequence", 2.5f);
                }
            }

            // This entry point calls StartOfGameRefresh, where the challenge and arena setups call
            // StartOfRoundRefresh.
            StartOfGameRefresh(leftPlayer, false);

            if (enableAiVsAi)
            {
                StartCoroutine(PlayLeftTurnWhenReady());
            }
        }
        GameSpeedController.Instance.SetInGameSpeed();
    }

    /// <summary>
    /// Sets up an arena match: the opponent's deck and shown name come from info, and the right
    /// player is explicitly marked as not the local human. No objective or tutorial dialog is shown
    /// here.
    /// </summary>
    public void StartArenaGame(string dataKey, ArenaOpponentInformation info)
    {
        this.aiGameModeKey = dataKey;
        Debug.Log("ArenaGameMode StartGame");
        base.StartGame();
        this.isFreshGame = true;
        this.gameState.LoadArenaDefaults(this.LEFT_DECK, info.deck);

        this.uiHandler.player1Info.UpdateName(KeychainPrefs.GetString(SinglePlayerConstants.CURRENT_PLAYER_NAME, GameConstants.defaultPlayerName));
        this.uiHandler.player2Info.UpdateName(info.name);

        this.leftPlayer = this.gameState.playerEntity1;
        this.leftPlayer.playerId = humanName;

        this.leftPlayer.isLocalHuman = true;
        this.leftPlayer.startOfTurnState.isLocalHuman = true;
        this.leftPlayer.startOfTurnState.playerId = humanName;

        this.rightPlayer = this.gameState.playerEntity2;
        this.rightPlayer.playerId = aiName;
        this.rightPlayer.isLocalHuman = false;
        this.rightPlayer.startOfTurnState.isLocalHuman = false;
        this.rightPlayer.startOfTurnState.playerId = aiName;

        this.uiHandler.roundCount.text = "Round: " + (float)(this.gameState.round / 2);

        this.visuals.UpdateCardVisualStates(CardHandler.instance.playerHandCards, this.leftPlayer.playerDeck.handCards, this.leftPlayer, this.gameState);
        this.visuals.PlayStartingVisuals(CardHandler.instance.playerHandCards, this.leftPlayer.playerDeck.handCards, this.leftPlayer, this.gameState, true);
    
        if (!enableAiVsAi)
        {
            Debug.Log("TIMESCALE SET TO 0");
            Time.timeScale = 0f;
        }

        StartOfRoundRefresh(leftPlayer, false);

        if (enableAiVsAi)
        {
            StartCoroutine(PlayLeftTurnWhenReady());
        }
        GameSpeedController.Instance.SetInGameSpeed();
    }

    protected override void DoExtraRoundStartStuff(PlayerEntity currentPlayer)
    {

    }

    protected override IEnumerator PlayRightTurnWhenReady()
    {
        // Marks the opponent's turn in the shared constants before any early exit.
        SetCurrentPlayer(Turn.Player2);

        // Stops the coroutine if the match ended before this turn began.
        if (GameMain.instance.gameFinished)
        {
            Debug.LogError("Game finished, do not play right turn");
            yield break;
        }

        // wait until visualsPlaying is false
        while (visualsPlaying)
        {
            // Polls once per frame until the current animations finish.
            yield return null;
        }

        // Asks the strategy for a card, applying the dumb-down flag only on this side.
        AiAction action = aiToUse.ChooseCard(rightPlayer, leftPlayer, gameState, shouldDumbDown);
        // Shows the chosen card and whether it is being discarded before it takes effect.
        uiHandler.SetAICard(action.cardChosen, action.isDiscarding);
        visuals.ResetAiCard();
        if (!visuals.speedMode)
        {
            yield return new WaitForSeconds(1.5f); // give it a sec to look at the chosen card
        }

        // The action's flag decides whether the card is discarded or played.
        if (action.isDiscarding)
        {
            CardDiscarded(rightPlayer, leftPlayer, action.cardChosen, CardHandler.instance.AICard, uiHandler.player2Info, uiHandler.player1Info, -1);
        }
        else
        {
            CardPlayed(rightPlayer, leftPlayer, action.cardChosen, CardHandler.instance.AICard, uiHandler.player2Info, uiHandler.player1Info, -1);
        }
    }

    /// <summary>
    /// Has two paths: while a test batch still needs more matches, it records the result and starts
    /// another; otherwise it records the final match, shows the result screen and updates progress.
    /// </summary>
    protected override void HandleGameFinished(PlayerEntity prevPlayer, PlayerEntity nextPlayer, GameOverConditions gameOverState, bool fromReplay = false)
    {
        // With 3 test matches: after match 1 testsDone goes from 1 to 2 and a new match starts;
        // after match 2 it goes to 3; after match 3 the check 3 < 3 fails and the final branch
        // runs.
        if (enableAiVsAi && testsDone < PracticeMatchSettings.instance.numberOfTestMatches)
        {
            IncrementTestValues(prevPlayer, nextPlayer, gameOverState);
            // Deletes the saved state so that the next test match starts fresh.
            KeychainPrefs.DeleteKey(this.aiGameModeKey);
            StartAiGame(SinglePlayerConstants.PRACTICE_GAME_KEY, isPracticeGame: true);
        }
        else
        {
            if (enableAiVsAi)
            {
                enableAiVsAi = false;
                visuals.speedMode = false;
                IncrementTestValues(prevPlayer, nextPlayer, gameOverState);
                // The average uses integer division by the number of recorded matches; with 3
                // matches and 50 rounds in all it logs 50 / 3 = 16.
                Debug.LogError(PracticeMatchSettings.instance.numberOfTestMatches + " Tests results: left wins (\'" + LEFT_DECK + "\') = " + leftWins
                    + ", right wins (\'" + AI_DECK + "\') = " + rightWins
                    + ", draws = " + draws
                    + ", max rounds = " + maxRounds
                    + ", min rounds = " + minRounds
                    + ", avg rounds = " + totalRounds / (testsDone - 1));
                Debug.Log("Left Build Wins: " + leftBuildWins + ", Destroy Wins: " + leftDestroyWins);
                Debug.Log("Right Build Wins: " + rightBuildWins + ", Destroy Wins: " + rightDestroyWins);
            }

            // Saves the final state and sets PLAYED_A_MATCH on the first finished match only.
            KeychainPrefs.SetString(this.aiGameModeKey, gameState.GetString(gameState.bytesNew));
            if (!KeychainPrefs.HasKey(DataKeys.PLAYED_A_MATCH))
            {
                KeychainPrefs.SetInt(DataKeys.PLAYED_A_MATCH, 1);
            }

            SinglePlayerConstants.CurrentVictoryStatus = gameOverState;
            // prevPlayer is the side whose move ended the match, so the result is seen from the
            // left: the left wins when it ended with WIN, or when the right side ended with LOSE.
            if (prevPlayer == leftPlayer)
            {
                YerdyLogSingleWin(gameOverState == GameOverConditions.WIN);
                VictoryDefeat.instance.Show(gameOverState == GameOverConditions.WIN, true, string.Empty, gameState, false, false, false);
            }
            else
            {
                YerdyLogSingleWin(gameOverState == GameOverConditions.LOSE);
                VictoryDefeat.instance.Show(gameOverState == GameOverConditions.LOSE, true, string.Empty, gameState, false, false, false);
            }
            SetCurrentPlayer(Turn.NA);
            if (GameMain.instance.IsAdventure())
            {
                // Adventure progress uses the same rule to decide whether the left player won.
                if ((gameOverState == GameOverConditions.WIN && prevPlayer == leftPlayer) || (gameOverState == GameOverConditions.LOSE && prevPlayer == rightPlayer))
                {
                    NewWorldSelectPanel.instance.FinishedAdventureMatch(true);
                }
                else
                {
                    NewWorldSelectPanel.instance.FinishedAdventureMatch(false);
                }
                NewLevelSelectPanel.instance.gamesCompleted++;
            }
            KeychainPrefs.DeleteKey(this.aiGameModeKey);
            GameSpeedController.Instance.SetInMenuSpeed();
        }
    }

    private void YerdyLogSingleWin(bool victory)
    {
    }

    /// <summary>
    /// Overwrites the left player's four stats, then refreshes its panel and hand card visuals so
    /// that they match the new values.
    /// </summary>
    public void SetPlayerValues(int castle, int wall, int gems, int magic)
    {
        gameState.playerEntity1.tower = castle;
        gameState.playerEntity1.wall = wall;
        gameState.playerEntity1.gems = gems;
        gameState.playerEntity1.magic = magic;

        UIHandler.instance.player1Info.UpdateResources(gems);
        UIHandler.instance.player1Info.UpdateResourceRegeneration(magic);
        uiHandler.player1Info.SetPositions(castle, wall, false, gameState.winCond);
        visuals.UpdateCardVisualStates(CardHandler.instance.playerHandCards, this.leftPlayer.playerDeck.handCards, this.leftPlayer, this.gameState);
    }

    /// <summary>
    /// Does the same for the opponent, without card visuals, and also stores the dumb-down flag for
    /// its later turns.
    /// </summary>
    public void SetAiOpponentValues(int castle, int wall, int gems, int magic, bool dumbDown)
    {
        shouldDumbDown = dumbDown;
        gameState.playerEntity2.tower = castle;
        gameState.playerEntity2.wall = wall;
        gameState.playerEntity2.gems = gems;
        gameState.playerEntity2.magic = magic;

        UIHandler.instance.player2Info.UpdateResources(gems);
        UIHandler.instance.player2Info.UpdateResourceRegeneration(magic);
        uiHandler.player2Info.SetPositions(castle, wall, false, gameState.winCond);
    }

    /// <summary>
    /// Each adjust method changes one stat by one and sends all four current values to that side's
    /// panel; nothing limits the range, so a stat can drop below zero.
    /// </summary>
    public void EnemyTowerAdjustUp()
    {
        gameState.playerEntity2.tower += 1;
        var a = gameState.playerEntity2.tower;
        var b = gameState.playerEntity2.wall;
        var c = gameState.playerEntity2.gems;
        var d = gameState.playerEntity2.magic;

        UIHandler.instance.player2Info.UpdateResources(c);
        UIHandler.instance.player2Info.UpdateResourceRegeneration(d);
        uiHandler.player2Info.updatePositions(a, b, d, false, gameState.winCond, false);
    }

    public void EnemyTowerAdjustDown()
    {
        gameState.playerEntity2.tower -= 1;
        var a = gameState.playerEntity2.tower;
        var b = gameState.playerEntity2.wall;
        var c = gameState.playerEntity2.gems;
        var d = gameState.playerEntity2.magic;

        UIHandler.instance.player2Info.UpdateResources(c);
        UIHandler.instance.player2Info.UpdateResourceRegeneration(d);
        uiHandler.player2Info.updatePositions(a, b, d, false, gameState.winCond, false);
    }

    public void PlayerTowerAdjustUp()
    {
        gameState.playerEntity1.tower += 1;
        var a = gameState.playerEntity1.tower;
        var b = gameState.playerEntity1.wall;
        var c = gameState.playerEntity1.gems;
        var d = gameState.playerEntity1.magic;

        UIHandler.instance.player1Info.UpdateResources(c);
        UIHandler.instance.player1Info.UpdateResourceRegeneration(d);
        uiHandler.player1Info.updatePositions(a, b, d, false, gameState.winCond, false);
    }

    public void PlayerTowerAdjustDown()
    {
        gameState.playerEntity1.tower -= 1;
        var a = gameState.playerEntity1.tower;
        var b = gameState.playerEntity1.wall;
        var c = gameState.playerEntity1.gems;
        var d = gameState.playerEntity1.magic;

        UIHandler.instance.player1Info.UpdateResources(c);
        UIHandler.instance.player1Info.UpdateResourceRegeneration(d);
        uiHandler.player1Info.updatePositions(a, b, d, false, gameState.winCond, false);
    }

    public void EnemyWallAdjustUp()
    {
        gameState.playerEntity2.wall += 1;
        var a = gameState.playerEntity2.tower;
        var b = gameState.playerEntity2.wall;
        var c = gameState.playerEntity2.gems;
        var d = gameState.playerEntity2.magic;

        UIHandler.instance.player2Info.UpdateResources(c);
        UIHandler.instance.player2Info.UpdateResourceRegeneration(d);
        uiHandler.player2Info.updatePositions(a, b, d, false, gameState.winCond, false);
    }

    public void EnemyWallAdjustDown()
    {
        gameState.playerEntity2.wall -= 1;
        var a = gameState.playerEntity2.tower;
        var b = gameState.playerEntity2.wall;
        var c = gameState.playerEntity2.gems;
        var d = gameState.playerEntity2.magic;

        UIHandler.instance.player2Info.UpdateResources(c);
        UIHandler.instance.player2Info.UpdateResourceRegeneration(d);
        uiHandler.player2Info.updatePositions(a, b, d, false, gameState.winCond, false);
    }

    /// <summary>
    /// Records one finished match from the left's view: a TIE counts as a draw, a WIN counts for
    /// the side that ended the match, and a LOSE counts for the other side. Round extremes and
    /// totals are updated in every case.
    /// </summary>
    private void IncrementTestValues(PlayerEntity prevPlayer, PlayerEntity nextPlayer, GameOverConditions gameOverState)
    {
        if (gameOverState == GameOverConditions.TIE)
        {
            draws++;
        }
        else if (prevPlayer.isLocalHuman && gameOverState == GameOverConditions.WIN)
        {
            leftWins++;
            Debug.Log("test #" + testsDone + ", left wins:" + leftWins + ", rounds: " + gameState.round);
        }
        else if (!prevPlayer.isLocalHuman && gameOverState == GameOverConditions.WIN)
        {
            rightWins++;
            Debug.Log("test #" + testsDone + ", right wins:" + rightWins + ", rounds: " + gameState.round);
        }
        else if (prevPlayer.isLocalHuman && gameOverState == GameOverConditions.LOSE)
        {
            rightWins++;
            Debug.Log("test #" + testsDone + ", right wins (left loses):" + rightWins + ", rounds: " + gameState.round);
        }
        else if (!prevPlayer.isLocalHuman && gameOverState == GameOverConditions.LOSE)
        {
            leftWins++;
            Debug.Log("test #" + testsDone + ", left wins (right loses):" + leftWins + ", rounds: " + gameState.round);
        }
        else
        {
            // Reached only for an outcome other than TIE, WIN or LOSE; it logs both players for
            // inspection.
            Debug.LogError("strange win condition?! - " + gameOverState + ", prev player was left: " + (prevPlayer == leftPlayer) + ", prev player was right: " + (prevPlayer == rightPlayer));
            prevPlayer.Log();
            nextPlayer.Log();
        }

        if (gameState.round < minRounds)
        {
            minRounds = gameState.round;
        }

        if (gameState.round > maxRounds)
        {
            maxRounds = gameState.round;
        }

        // Counting the total and raising testsDone here keeps the average's divisor equal to the
        // number of matches recorded.
        totalRounds += gameState.round;
        testsDone++;
    }

    /// <summary>
    /// Saves the state before switching, so the stored match always holds the position at the start
    /// of a turn.
    /// </summary>
    protected override void TransferControlToNextPlayer(PlayerEntity nextPlayer)
    {
        KeychainPrefs.SetString(this.aiGameModeKey, gameState.GetString(gameState.bytesNew));

        currentPlayerEntity = nextPlayer;
        nextPlayer.ClearLastPlayed();

        SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/harp", SoundManager.SoundType.GUISounds);

        // Passes false on the first transfer of a fresh game, then clears the flag so that every
        // later transfer passes true.
        StartOfRoundRefresh(currentPlayerEntity, !isFreshGame);

        if (isFreshGame)
        {
            isFreshGame = false;
        }

        // Starts the coroutine for whichever side moves next; left turns return at once unless a
        // test batch runs.
        if (nextPlayer == rightPlayer)
        {
            StartCoroutine(PlayRightTurnWhenReady());
        }
        else
        {
            StartCoroutine(PlayLeftTurnWhenReady());
        }
    }

    protected override IEnumerator PlayLeftTurnWhenReady()
    {
        // Marks the left player's turn even when no automated move follows.
        SetCurrentPlayer(Turn.Player1);

        // The left side is only played automatically in AI vs AI tests.
        if (!enableAiVsAi)
        {
            yield break;
        }

        // wait until visualsPlaying is false
        while (visualsPlaying)
        {
            yield return null;
        }

        if (!enableAiVsAi)
        {
            yield return new WaitForSeconds(0.7f);
        }
        

        // The left side never uses the dumb-down setting.
        AiAction action = aiToUse.ChooseCard(leftPlayer, rightPlayer, gameState, false);
        // Finds the first hand card with the chosen name; if none matches, i ends equal to the
        // hand's count and that value is passed on.
        int i = 0;
        while (i < leftPlayer.playerDeck.cardsInHand.Count)
        {
            if (leftPlayer.playerDeck.cardsInHand[i].name == action.cardChosen.name)
            {
                break;
            }
            i++;
        }

        if (action.isDiscarding)
        {
            HumanDiscardedCard(i);
        }
        else
        {
            HumanPlayedCard(i);
        }
    }

    /// <summary>
    /// Each OK callback calls this method again, so the dialogs appear one after another; the last
    /// dialog's callback restores the time scale instead.
    /// </summary>
    private void PlayTutorialDialogSequence()
    {
        switch (dialogStep)
        {
            case 0:
                dialogStep = 1;
                // Storing the key on the first step means later games treat this player as a
                // returning one.
                KeychainPrefs.SetInt(DataKeys.FIRST_PLAY_EVER, 1);
                dialog.ShowOk("PLAYING CARDS", "Drag a card towards the center of the screen to play it. Tap a card to read its effects.", string.Empty, new GenericDialog.OnYesClicked(PlayTutorialDialogSequence), true, true, true);
                break;
            case 1:
                dialogStep = 2;
                dialog.ShowOk("MINE AND GEMS", "Cards cost Gems to play. You mine Gems each turn. Your Mine level shows how many you get per turn.", string.Empty, new GenericDialog.OnYesClicked(PlayTutorialDialogSequence), true, true, false);
                break;
            case 2:
                dialogStep = 3;
                dialog.ShowOk("SACRIFICING", "Drag cards into the whirlpool to sacrifice them. Sacrificing will boost your mine and end your turn.", string.Empty, new GenericDialog.OnYesClicked(PlayTutorialDialogSequence), true, true, false);
                break;
            case 3:
                dialogStep = 4;
                dialog.ShowOk("OBJECTIVE", "Destroy your Opponent's Castle to Win!", string.Empty, new GenericDialog.OnYesClicked(ResetTimescale), true, false, false);
                break;
        }
    }

    private void ResetTimescale()
    {
        Debug.Log("RESETING TIME SCALE");
        // Restores the in-game speed from the controller and ends the pause set when the match
        // started.
        Time.timeScale = GameSpeedController.Instance.GetInGameSpeed();
    }

    /// <summary>
    /// Stores whose turn it is in a static value that the turn coroutines and HandleGameFinished
    /// update.
    /// </summary>
    public void SetCurrentPlayer(Turn player)
    {
        SinglePlayerConstants.CurrentTurnPlayer = player;
    }
}

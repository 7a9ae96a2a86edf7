/*
 * Runs the end-of-match results screen. Show records match counters, grants coins, XP or medals
 * through GivePlayerRewards, and updates arena or adventure win counts and the arena leaderboard.
 * It then switches the victory or defeat visuals and, after an optional challenge-reward or prize
 * check, calls ContinueVDScreen. That starts the DisplayRewardsWithDelay coroutine, which animates
 * the turns, coins (CoinTweening), XP or medals, any level-up and the final row in sequence.
 * addedCoins and addedExp hold values from before the rewards were applied, so the animation can
 * count from the old totals to the new ones. isReviewingOldGame suppresses rewards and most
 * animation, and tweenSpeedModifier scales most of the waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VictoryDefeat : NewPanelParent
{
    /// <summary>
    /// Set in Awake, so it points to the most recently awoken instance.
    /// </summary>
    public static VictoryDefeat instance;
    /// <summary>
    /// Coin snapshot filled by GivePlayerRewards: the balance before the award plus the amount
    /// added.
    /// </summary>
    private VictoryDefeat.CurrencyInformation addedCoins;
    private VictoryDefeat.CurrencyInformation addedGems;
    /// <summary>
    /// XP and medal snapshot. GivePlayerRewards replaces the whole object, so anything written to
    /// it before that call is lost.
    /// </summary>
    private VictoryDefeat.ExpInformation addedExp;
    private string addedCard;
    public AudioSource experienceSound;
    public UILabel victorDefeatLabel;
    public UILabel numRoundsLabel;
    public UILabel xpEarnedLabel;
    public UILabel coinsEarnedLabel;
    public UILabel totalCoinsLabel;
    public UILabel p2WallLabel;
    public UILabel xpEarnedTitleLabel;
    public UILabel coinsTitleLabel;
    public UILabel p2CastleTitleLabel;
    public UILabel p2WallTitleLabel;
    public UILabel currentLevelLabel;
    public UILabel xpSliderLabel;
    public UISlider levelSlider;
    public LevelRewardDisplay nextLevelReward;
    public LevelRewardDisplay justAwardedReward;
    public SmartDefeatScreen smartDefeat;
    [HideInInspector]
    public int lastNumRounds = -1;
    public GameObject[] turnsObjects;
    public GameObject[] coinsObjects;
    public GameObject[] xpObjects;
    public GameObject[] nextLvlObjects;
    public GameObject gainedCoinsObject;
    public GameObject gainedXPObject;
    public LevelUpEffects levelUpObject;
    public LevelUpEffects rankUpObject;
    public UILabel plusIconCoins;
    public UILabel plusIconXP;
    public GameObject tryAgainBtn;
    public GameObject doneBtn;
    public GameObject rematchBtn;
    public DefeatTarget smartDefeatTarget;
    private float tryAgainOffDonePos;
    private float tryAgainOnDonePos = -93.84894f;
    /// <summary>
    /// Multiplies most coroutine waits. It is 1 normally and 0.2 after TweenBoost.
    /// </summary>
    private float tweenSpeedModifier = 1f;
    public GameObject[] defeatObjects;
    public GameObject[] victoryObjects;
    public UITexture defeatEnemySprite;
    public UITexture victoryEnemySprite;
    private bool acceptingTimeBoosts;
    private bool getChallengeReward;
    /// <summary>
    /// True when Show is called for an already completed game. Rewards become zero, counters are
    /// not updated and the reward animations are skipped.
    /// </summary>
    private bool isReviewingOldGame;
    /// <summary>
    /// Added as a component on the first arena victory only, so its success and failure handlers
    /// are subscribed once.
    /// </summary>
    private BSUpdateLeaderboardService leaderboardService;
    public GameObject medalsIcon;

    private void Awake()
    {
        VictoryDefeat.instance = this;
    }

    public void Show(bool victory, bool leftIsCurrentPlayer, string msg, GameStateManager manager, bool showTryAgain = true, bool wasChallenge = false, bool wasAlreadyCompleted = false)
    {
        // Restores normal animation speed, so a boost requested on an earlier showing does not
        // carry over.
        TweenReset();
        Debug.Log((object) ("Showing victory/defeat screen, was already completed: " + (object) wasAlreadyCompleted));
        isReviewingOldGame = wasAlreadyCompleted;
        BackButtonManager.Instance.OnBackButtonPressed(new System.Action(GameMain.instance.BackMainFromGameOver));
        // A reward is only asked for when the match was a challenge that had not already been
        // completed.
        getChallengeReward = SocialManager.instance.DoesReceiveChallengeReward(wasChallenge && !wasAlreadyCompleted);
        rematchBtn.SetActive(wasChallenge);
        StartCoroutine(GameMain.instance.CloseGameScene(true));
        gameObject.SetActive(true);
        // Only one argument is given, and this class's own Show needs at least four, so this
        // resolves to the inherited single-argument Show.
        Show(false);
        // Hides and rewinds every animated row, so DisplayRewardsWithDelay can reveal them one by
        // one.
        ResetTweens();
        CreateVictoryDefeatLabel(victory, leftIsCurrentPlayer, manager);
        // Built up front but only loaded in the defeat branch.
        string enemySpritePath = "Art/Islands/Enemies/" + NewLevelSelectPanel.instance.GetCurrentEnemySprite();
        if (!isReviewingOldGame)
        {
            // Shows the reward for the level after the current one as a preview. In arena the
            // medals display takes that slot later, so it is skipped here.
            LevelReward levelupRewardData = PlayerLevelManager.Instance.GetLevelupRewardData(PlayerLevelManager.Instance.GetCurrentLevel() + 1);
            if (!GameMain.instance.IsArena())
                nextLevelReward.SetupDisplay(levelupRewardData);
            // A lifetime game counter, bumped for every non-reviewed match, win or loss.
            int gamesPlayed = KeychainPrefs.GetInt("totalNumGamesPlayedForFlurryTracking");
            KeychainPrefs.SetInt("totalNumGamesPlayedForFlurryTracking", gamesPlayed + 1);
            if (GameMain.instance.IsAdventure())
            {
                SessionMEvents.CompleteAdventureMatch();
                if (victory)
                    EventsManager.instance.IncrementEvent(DataKeys.EVENT_BATTLE_ID);
            }
            else if (GameMain.instance.IsArena())
            {
                SessionMEvents.CompleteArenaMatch();
                EventsManager.instance.IncrementEvent(DataKeys.EVENT_ARENA_ID);
            }
        }
        // Must run before the next line, because it creates a fresh addedExp that would discard
        // medalsStartBalance if that were set first.
        GivePlayerRewards(victory);
        // Takes the start balance from the stored medal count. LeaderboardUpdated may overwrite it
        // later when the server answers.
        addedExp.medalsStartBalance = KeychainPrefs.GetInt(DataKeys.ARENA_MEDALS_KEY, 0);
        if (victory)
        {
            if (GameMain.instance.IsArena() && !isReviewingOldGame)
            {
                // Counts arena wins locally, independent of the leaderboard submission below.
                int arenaWins = KeychainPrefs.GetInt(SinglePlayerConstants.CURRENT_ARENA_WINS, 0);
                int newArenaWins = arenaWins + 1;
                KeychainPrefs.SetInt(SinglePlayerConstants.CURRENT_ARENA_WINS, newArenaWins);
                Debug.LogError((object) ("Arena wins now set to " + KeychainPrefs.GetInt(SinglePlayerConstants.CURRENT_ARENA_WINS, 0)));
                // The medal value of the beaten opponent, which is the amount reported to the
                // leaderboard.
                int opponentReward = KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_REWARD);
                Debug.LogError((object) ("Report rank increment of " + (object) opponentReward + " to leaderboard service"));
                // The rank win count is incremented before it is read on the next lines, so the
                // branch sees the count including this win.
                LeaderboardPanel.instance.IncrementArenaWinsForRank();
                if (leaderboardService == null)
                {
                    leaderboardService = gameObject.AddComponent<BSUpdateLeaderboardService>();
                    leaderboardService.OnUpdateLeaderboardSuccess += new BSUpdateLeaderboardService.UpdateLeaderboardSuccess(LeaderboardUpdated);
                    leaderboardService.OnUpdateLeaderboardFailure += new BSUpdateLeaderboardService.UpdateLeaderboardFailure(LeaderboardFailed);
                }
                int winsForRank = LeaderboardPanel.instance.NumberWinsForRank();
                // While the rank win count is below 3, rewards only accumulate locally in
                // "PreArnWins". At exactly 3, the accumulated total plus this reward is submitted.
                // Above 3, each win submits only its own reward. For example, rewards of 10 and 12
                // at counts 1 and 2 store 22, and a reward of 15 at count 3 sends 37.
                if (winsForRank < 3)
                {
                    int preArenaWins = KeychainPrefs.GetInt("PreArnWins", 0);
                    int totalWins = preArenaWins + opponentReward;
                    KeychainPrefs.SetInt("PreArnWins", totalWins);
                }
                else if (winsForRank == 3)
                {
                    int preArenaWins = KeychainPrefs.GetInt("PreArnWins", 0);
                    int totalWins = preArenaWins + opponentReward;
                    leaderboardService.UpdateLeaderboardData(BSUserManager.Instance.CurrentUser.Uuid, ArenaOpponentsManager.instance.lastValidationKey, totalWins);
                }
                else
                    leaderboardService.UpdateLeaderboardData(BSUserManager.Instance.CurrentUser.Uuid, ArenaOpponentsManager.instance.lastValidationKey, opponentReward);
            }
            else if (GameMain.instance.IsAdventure() && !isReviewingOldGame)
            {
                // Records that this win earned a new star, for a reward flow that reads
                // REWARD_EARNED.
                if (NewLevelSelectPanel.instance.IsNewStarWin())
                    KeychainPrefs.SetInt(DataKeys.REWARD_EARNED, 1);
                int adventureWins = KeychainPrefs.GetInt(SinglePlayerConstants.CURRENT_ADVENTURE_WINS, 0);
                int newAdventureWins = adventureWins + 1;
                KeychainPrefs.SetInt(SinglePlayerConstants.CURRENT_ADVENTURE_WINS, newAdventureWins);
            }
            foreach (GameObject go in defeatObjects)
                go.SetActive(false);
            foreach (GameObject go in victoryObjects)
                go.SetActive(true);
            SoundManager.GetInstance.PauseMusic();
            SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Victory, SoundManager.SoundType.VO);
            // Clears the defeat enemy picture so a texture from an earlier defeat is not kept.
            defeatEnemySprite.mainTexture = null;
        }
        else
        {
            foreach (GameObject go in defeatObjects)
                go.SetActive(true);
            foreach (GameObject go in victoryObjects)
                go.SetActive(false);
            SoundManager.GetInstance.PauseMusic();
            SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Defeat, SoundManager.SoundType.VO);
            // Loads the current enemy's picture from Resources and sizes the widget to the
            // texture.
            defeatEnemySprite.mainTexture = (Texture) (Texture2D) Resources.Load(enemySpritePath);
            defeatEnemySprite.MakePixelPerfect();
            victoryEnemySprite.mainTexture = null;
        }
        // Persists every counter and reward change above before the animation starts.
        KeychainPrefs.Save(false);
        // Picks what runs before the reward animation. A claimable challenge reward comes first,
        // otherwise an arena or adventure prize check. Each resumes through a callback to
        // ContinueVDScreen, and any other mode continues at once. If a callback never runs, the
        // animation never starts.
        if (getChallengeReward)
            SocialManager.instance.ClaimChallengeReward(new System.Action(() => {
                ContinueVDScreen(victory);
                return;
            }));
        else if (GameMain.instance.IsArena())
            EventPanel.CheckForPrizes(false, new System.Action(() => {
                ContinueVDScreen(victory);
                return;
            }), false);
        else if (GameMain.instance.IsAdventure())
            EventPanel.CheckForPrizes(false, new System.Action(() => {
                ContinueVDScreen(victory);
                return;
            }), false);
        else
            ContinueVDScreen(victory);
    }

    /// <summary>
    /// Success handler for the leaderboard submission. The response is parsed as a JSON object, and
    /// "NewScore" becomes the new stored medal count.
    /// </summary>
    private void LeaderboardUpdated(string jsonData)
    {
        Debug.LogError((object) ("Leaderboard successfully updated: " + jsonData));
        if (LeaderboardPanel.instance != null)
            LeaderboardPanel.instance.ResetLists();
        Dictionary<string, object> dictionary = (Dictionary<string, object>) MiniJSON.Json.Deserialize(jsonData);
        if (dictionary.ContainsKey("NewScore"))
        {
            object scoreValue;
            if (dictionary.TryGetValue("NewScore", out scoreValue))
            {
                // Parsed JSON numbers arrive as boxed numeric objects, so they are converted
                // through Int64 before narrowing to int.
                int newScore = (int) System.Convert.ToInt64(scoreValue);
                currentLevelLabel.text = "Medals ";
                // Derives the pre-match balance by subtracting this match's reward. For example,
                // NewScore 137 with a reward of 15 gives a start of 122. The medal labels are
                // rewritten directly, which can happen while the animation is already running.
                addedExp.medalsStartBalance = newScore - KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_REWARD);
                KeychainPrefs.SetInt(DataKeys.ARENA_MEDALS_KEY, newScore);
                xpSliderLabel.text = addedExp.medalsStartBalance.ToString();
                xpEarnedLabel.text = KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_REWARD).ToString();
                Debug.LogError((object) ("Leaderboard successfully updated, NewScore = " + (object) newScore));
            }
            else
                Debug.LogError((object) "Leaderboard successfully updated, couldn't parse NewScore = ");
        }
        else
            Debug.LogError((object) "Leaderboard successfully updated, but response didn't have expected key NewScore");
    }

    /// <summary>
    /// Failure is only logged. The locally stored medal count and counters stay as they are.
    /// </summary>
    private void LeaderboardFailed(BSError error)
    {
        Debug.LogError((object) ("Leaderboard update failed: " + error.ToString()));
    }

    /// <summary>
    /// Closes the results screen and starts a new game against the same opponent of the current
    /// multiplayer session.
    /// </summary>
    public void Rematch()
    {
        Debug.Log((object) ("Starting rematch with " + GameState.multiplayerSession.Game.OtherUser.Name));
        TitleDropdown.instance.Hide();
        smartDefeat.gameObject.SetActive(false);
        base.Hide();
        GameMain.instance.isPlaying = false;
        NewAsyncGameMenu.instance.StartGameWithSpecificUser(GameState.multiplayerSession.Game.OtherUser);
    }

    private void ContinueVDScreen(bool victory)
    {
        StartCoroutine(DisplayRewardsWithDelay(victory));
    }

    /// <summary>
    /// Rewinds each row's TweenPosition and deactivates it. Each gained object's child 0 carries
    /// the second tween, which later moves the gained label away, so it is rewound too.
    /// </summary>
    private void ResetTweens()
    {
        foreach (GameObject go in turnsObjects)
        {
            go.GetComponent<TweenPosition>().Reset();
            go.SetActive(false);
        }
        foreach (GameObject go in coinsObjects)
        {
            go.GetComponent<TweenPosition>().Reset();
            go.SetActive(false);
        }
        foreach (GameObject go in xpObjects)
        {
            go.GetComponent<TweenPosition>().Reset();
            go.SetActive(false);
        }
        foreach (GameObject go in nextLvlObjects)
        {
            go.GetComponent<TweenPosition>().Reset();
            go.SetActive(false);
        }
        this.gainedCoinsObject.transform.GetChild(0).gameObject.GetComponent<TweenPosition>().Reset();
        this.gainedCoinsObject.GetComponent<TweenPosition>().Reset();
        this.gainedCoinsObject.SetActive(false);
        this.gainedXPObject.transform.GetChild(0).gameObject.GetComponent<TweenPosition>().Reset();
        this.gainedXPObject.GetComponent<TweenPosition>().Reset();
        this.gainedXPObject.SetActive(false);
    }

    /// <summary>
    /// Restarts menu music, which Show paused before playing the victory or defeat voice sound.
    /// </summary>
    public void Hide()
    {
        Debug.Log((object) "HIDE VICTORY/DEFEAT");
        smartDefeat.gameObject.SetActive(false);
        SoundManager.GetInstance.PlayMenuMusic(false);
        base.Hide();
    }

    /// <summary>
    /// Only the round count is used here. It is shown and kept in lastNumRounds.
    /// </summary>
    private void CreateVictoryDefeatLabel(bool victory, bool leftIsCurrentPlayer, GameStateManager manager)
    {
        numRoundsLabel.text = manager.round.ToString((string) null);
        this.lastNumRounds = manager.round;
    }

    private void GivePlayerRewards(bool win)
    {
        // A win pays the stored coin and XP payouts. A loss replaces them with a fixed 5 coins and
        // 20 XP.
        int coinsReward = KeychainPrefs.GetInt("CASTLEWARS_CoinPayout");
        int xpReward = KeychainPrefs.GetInt("CASTLEWARS_XPPayout");
        int medalsReward = 0;
        if (!win)
        {
            coinsReward = 5;
            xpReward = 20;
        }
        // Arena pays medals instead of XP: the opponent's reward on a win, none on a loss. Coins
        // are still paid.
        if (GameMain.instance.IsArena())
        {
            medalsReward = win ? KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_REWARD) : 0;
            Debug.LogError((object) ("GivePlayerReward - " + medalsReward.ToString() + " medals!"));
            xpReward = 0;
        }
        // Reviewing an old game zeroes coins and XP. medalsReward is not changed here.
        if (this.isReviewingOldGame)
        {
            coinsReward = 0;
            xpReward = 0;
        }

        this.addedCoins = new VictoryDefeat.CurrencyInformation();
        this.addedCoins.type = CurrencyType.Coins;
        // The balance is read before AwardCurrency, so baseCurrency is the pre-award amount the
        // coin tween starts from.
        this.addedCoins.baseCurrency = InventoryManager.Instance.GetCurrencyCount(this.addedCoins.type);
        this.addedCoins.currencyAdded = coinsReward;
        InventoryManager.Instance.AwardCurrency(CurrencyType.Coins, InventoryManager.CurrencyAwardType.Earned, coinsReward);
        this.addedExp = new VictoryDefeat.ExpInformation();
        // Level, XP and the requirement are captured before GainExperience. didLevel then compares
        // the level before and after the gain. For example, level 4 with 80/100 XP and a gain of
        // 30 ends on level 5, so didLevel is true.
        this.addedExp.baseLevel = PlayerLevelManager.Instance.GetCurrentLevel();
        this.addedExp.baseXP = PlayerLevelManager.Instance.GetCurrentXP();
        this.addedExp.baseExpToLevel = PlayerLevelManager.Instance.GetRequiredXPtoLevelUp();
        this.addedExp.totalExpGained = xpReward;
        this.addedExp.medalsReward = medalsReward;
        PlayerLevelManager.Instance.GainExperience(xpReward);
        this.addedExp.didLevel = PlayerLevelManager.Instance.GetCurrentLevel() != this.addedExp.baseLevel;
    }

    /// <summary>
    /// Returns daily reward coins only when the arena-game flag key exists and the game is not a
    /// review. Deleting the key makes the check happen once.
    /// </summary>
    private int AwardDailyReward()
    {
        int result = 0;
        if (KeychainPrefs.HasKey(DataKeys.DAILYREWARD_GAMEWASARENAGAME_KEY) && !isReviewingOldGame)
        {
            Debug.Log("Had Key");
            result = DailyRewardPanel.Instance.CheckIfEarnedDailyReward();
            KeychainPrefs.DeleteKey(DataKeys.DAILYREWARD_GAMEWASARENAGAME_KEY);
        }
        else
        {
            // Clears the panel's showing flag, so the wait loop in DisplayRewardsWithDelay does
            // not block.
            DailyRewardPanel.Instance.showing = false;
        }
        return result;
    }

    private IEnumerator DisplayRewardsWithDelay(bool isVictory)
    {

        // Read after GainExperience, so this is the level after the reward, not
        // addedExp.baseLevel.
        int playerLevel = PlayerLevelManager.Instance.GetCurrentLevel();
        float delay = 1f;
        float sliderTweenSpeed = 1f;
        // A player at the level cap who did not level this match sees a full bar labelled MAX.
        if (!addedExp.didLevel && playerLevel == GameConstants.levelCap)
        {
            xpSliderLabel.text = "MAX";
            levelSlider.sliderValue = 1f;
        }
        else
        {
            xpSliderLabel.text = addedExp.baseXP + "/" + addedExp.baseExpToLevel;
            // The bar starts at the pre-reward fraction. For example, 30/120 gives 0.25.
            levelSlider.sliderValue = (float)addedExp.baseXP / (float)addedExp.baseExpToLevel;
        }
        // In arena the XP label and title are repurposed to show the medal balance.
        if (GameMain.instance.IsArena())
        {
            xpSliderLabel.text = addedExp.medalsStartBalance.ToString();
            currentLevelLabel.text = "Medals ";
        }
        else
        {
            currentLevelLabel.text = "Level " + addedExp.baseLevel;
        }

        int dailyCoins = AwardDailyReward();
        // Waits frame by frame until the daily reward panel is closed.
        while (DailyRewardPanel.Instance.showing)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f * tweenSpeedModifier);
        // Daily coins are added to the shown balance first, so the coin tween starts from base
        // plus daily.
        totalCoinsLabel.text = (addedCoins.baseCurrency + dailyCoins).ToString((string)null);
        foreach (GameObject go in turnsObjects)
        {
            go.SetActive(true);
            go.GetComponent<TweenPosition>().Play(true);
        }
        yield return new WaitForSeconds(0.3f * tweenSpeedModifier);
        SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Deselect, SoundManager.SoundType.VO);
        acceptingTimeBoosts = true;
        // The extra 1.5 scaled seconds of pause only happen when there are new rewards to show.
        if (!isReviewingOldGame)
        {
            yield return new WaitForSeconds(delay * tweenSpeedModifier);
            yield return new WaitForSeconds(0.5f * tweenSpeedModifier);
        }

        // Waits for the whole coin sequence to finish before the XP row starts.
        yield return StartCoroutine(CoinTweening(sliderTweenSpeed * tweenSpeedModifier, dailyCoins));

        // XP
        Debug.Log("START  XP TWEEN");
        foreach (GameObject go in xpObjects)
        {
            go.SetActive(true);
            go.GetComponent<TweenPosition>().Play(true);
        }
        // Arena hides the level bar and shows the medals icon in its place.
        if (GameMain.instance.IsArena())
        {
            levelSlider.gameObject.SetActive(false);
            medalsIcon.SetActive(true);
        }
        else
        {
            medalsIcon.SetActive(false);
        }

        yield return new WaitForSeconds(0.3f * tweenSpeedModifier);
        SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Deselect, SoundManager.SoundType.VO);

        // The XP, medal and level-up sequence and the end messages run only for a game that is not
        // being reviewed.
        if (!isReviewingOldGame)
        {
            bool levelledUp = false;
            // Stays null unless a level-up happens below. SetVictoryMessage receives it either
            // way.
            LevelReward lvlUpRwd = null;

            if (GameMain.instance.IsArena())
            {
                xpEarnedLabel.text = string.Empty + addedExp.medalsReward;
                xpEarnedLabel.gameObject.SetActive(true);
                // Arena shows a rank reward type in the next-reward slot instead of a level
                // reward.
                LevelReward lvlUpRwdRank = new LevelReward();
                lvlUpRwdRank.rewardType = RewardType.Rank1;
                nextLevelReward.SetupDisplay(lvlUpRwdRank);
                xpEarnedLabel.gameObject.SetActive(true);
                yield return new WaitForSeconds(1.4f * tweenSpeedModifier);
                gainedXPObject.SetActive(true);
                gainedXPObject.GetComponent<TweenPosition>().Play(true);
                SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Close, SoundManager.SoundType.VO);
                yield return new WaitForSeconds(1.5f * tweenSpeedModifier);
                plusIconXP.gameObject.SetActive(true);
                // Counts the balance up from the start value to start plus reward, while the
                // earned label counts down to 0, both over 0.3 s.
                TweenController.Instance.TweenLabelToValue(xpSliderLabel, addedExp.medalsStartBalance, addedExp.medalsStartBalance + addedExp.medalsReward, 0.3f, string.Empty);
                TweenController.Instance.TweenLabelToValue(xpEarnedLabel, addedExp.medalsReward, 0, 0.3f, string.Empty);
                yield return new WaitForSeconds(0.5f * tweenSpeedModifier);

                if (isVictory)
                {
                    // The rank-up effect only plays on an arena victory.
                    rankUpObject.gameObject.SetActive(true);
                    rankUpObject.PlayEffects();
                }

                plusIconXP.gameObject.SetActive(false);
                xpEarnedLabel.gameObject.SetActive(false);
                gainedXPObject.transform.GetChild(0).GetComponent<TweenPosition>().Play(true);
                SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Toss, SoundManager.SoundType.VO);
                yield return new WaitForSeconds(1.5f * tweenSpeedModifier);
            }
                
            else
            {
                // Adventure and other modes: animate XP into the level bar.
                xpEarnedLabel.text = string.Empty + addedExp.totalExpGained;
                xpEarnedLabel.gameObject.SetActive(true);
                yield return new WaitForSeconds(1.4f * tweenSpeedModifier);
                gainedXPObject.SetActive(true);
                gainedXPObject.GetComponent<TweenPosition>().Play(true);
                SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Close, SoundManager.SoundType.VO);
                yield return new WaitForSeconds(1.2f * tweenSpeedModifier);
                plusIconXP.gameObject.SetActive(true);
                Debug.Log("XP: " + addedExp.baseXP + " addedXP: " + addedExp.totalExpGained);
                yield return new WaitForSeconds(0.5f * tweenSpeedModifier);
                // Splits the gain into the part that fills the current level and any leftover. For
                // example, 80/100 with 50 gained gives needed 20, leftover 30, target 100,
                // firstPercent 0.4, secondPercent 0.6 and bar target 1. With 10/100 and 20 gained,
                // leftover is 0, the target is 30 and the bar target is 0.3.
                int currentXP = addedExp.baseXP;
                int gainedXP = addedExp.totalExpGained;
                int neededXP = addedExp.baseExpToLevel - currentXP;
                int leftOverXP = Mathf.Max(gainedXP - neededXP, 0);
                int targetXP = leftOverXP > 0 ? addedExp.baseExpToLevel : currentXP + gainedXP;
                // Capped at 1, so the first phase lasts at most one length of the experience sound
                // clip.
                float firstPercent = Mathf.Min(((float)neededXP / (float)gainedXP), 1f);
                float secondPercent = (float)leftOverXP / (float)gainedXP;
                float nextDuration = firstPercent * experienceSound.clip.length * tweenSpeedModifier;
                float targetSliderValue = leftOverXP > 0 ? 1f : (float)(currentXP + gainedXP) / (float)addedExp.baseExpToLevel;
                // No bar or label tween for a capped player who did not level.
                if (addedExp.didLevel || playerLevel != GameConstants.levelCap)
                {
                    TweenController.Instance.TweenLabelToValue(xpSliderLabel, currentXP, targetXP, nextDuration, "/" + addedExp.baseExpToLevel);
                    TweenController.Instance.TweenSliderToValue(levelSlider, targetSliderValue, nextDuration);
                    TweenController.Instance.TweenLabelToValue(xpEarnedLabel, gainedXP, leftOverXP, nextDuration);
                }
                // Matches the looping XP sound to the GUI volume. It is paused, not stopped, after
                // the first phase, so a level-up phase can resume it.
                experienceSound.volume = (SoundManager.GetInstance.GetGuiSoundVol());
                experienceSound.Play();
                yield return new WaitForSeconds(nextDuration);
                experienceSound.Pause();
                // No level boundary was reached, or the player was already capped: toss away the
                // earned label. Gaining exactly the needed amount (leftover 0) takes the level-up
                // branch.
                if (gainedXP < neededXP || (!addedExp.didLevel && playerLevel == GameConstants.levelCap))
                {
                    plusIconXP.gameObject.SetActive(false);
                    xpEarnedLabel.gameObject.SetActive(false);
                    gainedXPObject.transform.GetChild(0).GetComponent<TweenPosition>().Play(true);
                    SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Toss, SoundManager.SoundType.VO);
                    yield return new WaitForSeconds(1f * tweenSpeedModifier);
                }
                else
                { //  LEVEL UP
                    levelledUp = true;
                    // Keeps the reward for the level just reached, for the card check and the
                    // victory message. OnLevelUpReward then moves the display on to the following
                    // level.
                    lvlUpRwd = PlayerLevelManager.Instance.GetLevelupRewardData(playerLevel);
                    nextLevelReward.SetupDisplay(lvlUpRwd);
                    GameEvents.PlayerLeveledUp();
                    OnLevelUpReward();
                    SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_LevelUp, SoundManager.SoundType.VO);
                    levelUpObject.gameObject.SetActive(true);
                    levelUpObject.PlayEffects();
                    // This pause is not scaled by tweenSpeedModifier.
                    yield return new WaitForSeconds(1.5f);
                    // The bar resets to empty for the new level, or stays full when the new level
                    // is the cap.
                    if (playerLevel == GameConstants.levelCap)
                    {
                        levelSlider.sliderValue = 1f;
                    }
                    else
                    {
                        levelSlider.sliderValue = 0f;
                    }
                    // Rebases the snapshot on the new level, so the second phase counts from 0
                    // against its requirement. Only one level boundary is animated.
                    addedExp.baseLevel = playerLevel;
                    addedExp.baseXP = 0;
                    addedExp.baseExpToLevel = PlayerLevelManager.Instance.GetRequiredXPtoLevelUp();
                    nextDuration = secondPercent * experienceSound.clip.length * tweenSpeedModifier;
                    // For example, 30 leftover against a new requirement of 150 gives 0.2.
                    targetSliderValue = (float)leftOverXP / (float)addedExp.baseExpToLevel;
                    currentLevelLabel.text = "LEVEL " + playerLevel + "!";
                    // Enables the label's scale tween on the level-up text.
                    currentLevelLabel.gameObject.GetComponent<TweenScale>().enabled = true;
                    if (playerLevel == GameConstants.levelCap)
                    {
                        xpSliderLabel.text = "MAX";
                    }
                    else
                    {
                        xpSliderLabel.text = addedExp.baseXP + "/" + addedExp.baseExpToLevel;
                    }
                    // At the cap, the label stays on MAX and nothing is tweened.
                    if (playerLevel != GameConstants.levelCap)
                    {
                        TweenController.Instance.TweenLabelToValue(xpSliderLabel, 0, leftOverXP, nextDuration, "/" + addedExp.baseExpToLevel);
                        TweenController.Instance.TweenSliderToValue(levelSlider, targetSliderValue, nextDuration);
                        TweenController.Instance.TweenLabelToValue(xpEarnedLabel, leftOverXP, 0, nextDuration);
                    }
                    experienceSound.Play();
                    // Waits slightly longer than the second-phase tweens before stopping the
                    // sound.
                    yield return new WaitForSeconds(nextDuration + 0.1f);
                    experienceSound.Stop();
                    plusIconXP.gameObject.SetActive(false);
                    xpEarnedLabel.gameObject.SetActive(false);
                    gainedXPObject.transform.GetChild(0).GetComponent<TweenPosition>().Play(true);
                    SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Toss, SoundManager.SoundType.VO);
                    // A card reward triggers the level manager's visual card display.
                    if (lvlUpRwd.rewardType == RewardType.Card)
                    {
                        PlayerLevelManager.Instance.VisualyDisplayRewardCard();
                    }
                    yield return new WaitForSeconds(0.3f);
                }
            }

            // display retry survey
            if (!isVictory && !levelledUp && !GameConstants.MenuButtonLocked(ButtonTarget.Store))
            {
                smartDefeat.gameObject.SetActive(true);
                smartDefeat.SetDefeatMessage();
            }
            // display upsale survey
            else if (isVictory)
            {
                smartDefeat.gameObject.SetActive(true);
                smartDefeat.SetVictoryMessage(addedCoins, lvlUpRwd);
                // Refreshes the balance from the inventory, replacing the tweened text.
                totalCoinsLabel.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins).ToString((string)null);
            }
            yield return new WaitForSeconds(delay * 0.5f * tweenSpeedModifier);
        }
        // Last ones
        foreach (GameObject go in nextLvlObjects)
        {
            go.SetActive(true);
            go.GetComponent<TweenPosition>().Play(true);
        }
        yield return new WaitForSeconds(0.3f * tweenSpeedModifier);
        SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Deselect, SoundManager.SoundType.VO);
    }

    /// <summary>
    /// Shows the coin row. Unless reviewing, it then animates the earned coins into the total.
    /// </summary>
    private IEnumerator CoinTweening(float speed, int dailyReward)
    {
        // COIN TWEEN

        foreach (GameObject go in coinsObjects)
        {
            go.SetActive(true);
            go.GetComponent<TweenPosition>().Play(true);
        }
        yield return new WaitForSeconds(0.3f * tweenSpeedModifier);
        SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Deselect, SoundManager.SoundType.VO);

        if (!isReviewingOldGame)
        {
            float tweeningDelay = 0.75f;
            float coinSoundDelay = tweeningDelay * tweenSpeedModifier;

            coinsEarnedLabel.text = (string.Empty + addedCoins.currencyAdded);
            coinsEarnedLabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.2f * tweenSpeedModifier);
            gainedCoinsObject.SetActive(true);
            gainedCoinsObject.GetComponent<TweenPosition>().Play(true);
            SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Close, SoundManager.SoundType.VO);
            yield return new WaitForSeconds(1.2f * tweenSpeedModifier);
            plusIconCoins.gameObject.SetActive(true);
            yield return new WaitForSeconds(coinSoundDelay);
            SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Coins, SoundManager.SoundType.VO);
            // The incoming speed is replaced by a duration of one second per 20 coins, not scaled
            // by tweenSpeedModifier. For example, 40 coins give 2 s and 5 coins give 0.25 s.
            speed = ((float)addedCoins.currencyAdded / 20);
            // The total counts from base plus daily to base plus daily plus added, matching the
            // starting text set in DisplayRewardsWithDelay.
            TweenController.Instance.TweenLabelToValue(totalCoinsLabel, addedCoins.baseCurrency + dailyReward, addedCoins.currencyAdded + addedCoins.baseCurrency + dailyReward, speed);
            TweenController.Instance.TweenLabelToValue(coinsEarnedLabel, addedCoins.currencyAdded, 0, speed);
            yield return new WaitForSeconds(speed);
            coinsEarnedLabel.gameObject.SetActive(false);
            plusIconCoins.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f * tweenSpeedModifier);
            gainedCoinsObject.transform.GetChild(0).GetComponent<TweenPosition>().Play(true);
            SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Toss, SoundManager.SoundType.VO);
            yield return new WaitForSeconds(1f * tweenSpeedModifier);
        }

    }

    private IEnumerator ExperienceTweening(float speed)
    {
        yield return new WaitForSeconds(1f * tweenSpeedModifier);
    }

    /// <summary>
    /// Reads the level after the current one, so once GainExperience has applied it previews the
    /// next reward rather than the one just earned.
    /// </summary>
    private void OnLevelUpReward()
    {
        LevelReward levelupRewardData = PlayerLevelManager.Instance.GetLevelupRewardData(PlayerLevelManager.Instance.GetCurrentLevel() + 1);
        this.nextLevelReward.SetupDisplay(levelupRewardData);
    }

    /// <summary>
    /// Shortens every scaled wait five times. For example, 1.4 s becomes 0.28 s. Unscaled waits and
    /// the coin count duration keep their length.
    /// </summary>
    public void TweenBoost()
    {
        this.tweenSpeedModifier = 0.2f;
    }

    /// <summary>
    /// Called by Show, so each showing starts at normal speed.
    /// </summary>
    public void TweenReset()
    {
        this.tweenSpeedModifier = 1f;
    }

    /// <summary>
    /// Takes the same route back to the main menu as the back button registered in Show, and also
    /// hides the title dropdown.
    /// </summary>
    private void CloseVictoryDefeat()
    {
        TitleDropdown.instance.Hide();
        GameMain.instance.BackMainFromGameOver();
    }

    /// <summary>
    /// Values from before the reward, which the animation reads. DisplayRewardsWithDelay rewrites
    /// baseLevel, baseXP and baseExpToLevel after a level-up.
    /// </summary>
    private class ExpInformation
    {
        public int baseXP;
        public int baseLevel;
        public int baseExpToLevel;
        public int totalExpGained;
        public bool didLevel;
        public int medalsReward;
        public int medalsStartBalance;
    }

    /// <summary>
    /// Public because SetVictoryMessage receives an instance of it.
    /// </summary>
    public class CurrencyInformation
    {
        public CurrencyType type;
        public int baseCurrency;
        public int currencyAdded;
    }
}

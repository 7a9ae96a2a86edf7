/*
 * Fills in the popup shown after a match and handles its exits. SetDefeatMessage resets every
 * panel and lets DetermineDefeatMessage pick one of five suggestions from a rotation index kept in
 * KeychainPrefs. It then shows that suggestion and records its destination in
 * VictoryDefeat.instance.smartDefeatTarget. SetVictoryMessage shows a level-up reward if one is
 * passed, otherwise a store or deck editor hint, and hides the popup when nothing applies. The
 * isVictoryRwd and lvlUpRwd fields left by these setup methods decide what GoSmartDefeat and
 * DoFacebookShare do afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SmartDefeatScreen : MonoBehaviour
{
    public UILabel titleLabel;
    public UISlicedSprite titleBanner;

    public UILabel messageLabel;
    public UILabel nextButtonLabel;

    public GameObject storeMessage;
    public GameObject forgeMessage;
    public GameObject editorMessage;
    public GameObject arenaMessage;
    public GameObject difficultyMessage;

    public UISprite rewardSprite;
    public UITexture rewardTexture;
    public GameObject rewardMessage;
    public UILabel rewardLabel;

    public GameObject coinReward;
    public GameObject energyReward;
    public GameObject gemReward;

    public GameObject fbShareButton;
    LevelReward lvlUpRwd;

    public TweenPosition tweenPosition;
    public Transform doneButton;

    /// <summary>
    /// The done button sits at centerPosition when shown alone and moves to sidePosition when the
    /// share button is shown beside it.
    /// </summary>
    private Vector3 centerPosition = new Vector3(0, -360, -400);
    private Vector3 sidePosition = new Vector3(175, -360, -400);

    /// <summary>
    /// True only while a level-up reward is displayed, so GoSmartDefeat just closes instead of
    /// navigating.
    /// </summary>
    private bool isVictoryRwd;

    public void SetDefeatMessage()
    {
        isVictoryRwd = false;

        titleBanner.spriteName = "orange-button-red";
        titleLabel.text = "DEFEATED!";
        nextButtonLabel.text = "WOULD YOU LIKE TO GO THERE NOW?";

        doneButton.localPosition = centerPosition;

        // The tween is reset before the content changes and played at the end, so the popup
        // animates in again on each call.
        tweenPosition.Reset();

        fbShareButton.SetActive(false);

        storeMessage.SetActive(false);
        forgeMessage.SetActive(false);
        editorMessage.SetActive(false);
        arenaMessage.SetActive(false);
        rewardMessage.SetActive(false);
        difficultyMessage.SetActive(false);

        rewardLabel.text = string.Empty;

        //handle showing smart defeat message
        DefeatMessage msg = DetermineDefeatMessage();
        // Picking the message also writes the new rotation index, so every defeat advances the
        // rotation.
        string messageToShow = string.Empty;
        Debug.Log("Showing smart defeat message " + msg);
        if (msg == DefeatMessage.Store)
        {
            VictoryDefeat.instance.smartDefeatTarget = DefeatTarget.Store;
            storeMessage.SetActive(true);
            messageToShow = "VISIT THE STORE TO BUY MORE POWERFUL CARDS!";

        }
        else if (msg == DefeatMessage.ForgeCards)
        {
            VictoryDefeat.instance.smartDefeatTarget = DefeatTarget.Forge;
            forgeMessage.SetActive(true);
            messageToShow = "FORGE NEW CARDS AT THE CARD FORGE!";

        }
        else if (msg == DefeatMessage.CardCollection)
        {
            VictoryDefeat.instance.smartDefeatTarget = DefeatTarget.DeckEditor;
            editorMessage.SetActive(true);
            messageToShow = GameConstants.HasNewCards() ? "YOU HAVE NEW CARDS IN YOUR COLLECTION!" : "CUSTOMIZE YOUR DECK IN THE DECK EDITOR!";

        }
        else if (msg == DefeatMessage.FightArena)
        {
            VictoryDefeat.instance.smartDefeatTarget = DefeatTarget.Arena;
            arenaMessage.SetActive(true);
            messageToShow = "EARN MORE COINS IN THE ARENA!";
        }
        else if (msg == DefeatMessage.Difficulty)
        {
            // No destination is set here, so GoSmartDefeat only closes the popup for this
            // suggestion.
            VictoryDefeat.instance.smartDefeatTarget = DefeatTarget.None;
            difficultyMessage.SetActive(true);
            messageToShow = "HARDER THAN HE LOOKED?";
            nextButtonLabel.text = "TRY A LOWER DIFFICULTY NEXT TIME!";

        }

        messageLabel.text = messageToShow;
        tweenPosition.Play(true);
    }

    /// <summary>
    /// Advances the stored index by one, then applies each skip test once in the order written. A
    /// skipped entry moves one step on, and a later test can catch the moved value. A value
    /// produced by the Difficulty skip is stored without further checks.
    /// </summary>
    public DefeatMessage DetermineDefeatMessage()
    {
        DefeatMessage res = (DefeatMessage)KeychainPrefs.GetInt(DataKeys.PREVIOUS_SMART_MESSAGE, 0);
        res = CycleDefeatMessage(res);

        if (res == DefeatMessage.Store)
        {
            // if user has shop locked, skip
            if (GameConstants.MenuButtonLocked(ButtonTarget.Store))
                res = CycleDefeatMessage(res);
        }

        // Forge is kept when the collection has more than 30 cards or the dust count exceeds 25
        // (for example 40 cards with 10 dust), unless the deck editor button is locked.
        if (res == DefeatMessage.ForgeCards)
        {
            //if user has more than 30 cards in their collection, and more than enough dust
            if ((NewCatalogueViewer.Instance.GetTotalCardCount() <= 30 && InventoryManager.Instance.GetCurrencyCount(CurrencyType.EnchantDust) <= 25) || GameConstants.MenuButtonLocked(ButtonTarget.DeckEditor))
                res = CycleDefeatMessage(res);
        }

        if (res == DefeatMessage.CardCollection)
        {
            if (NewCatalogueViewer.Instance.GetTotalCardCount() <= 30 || GameConstants.MenuButtonLocked(ButtonTarget.DeckEditor))
                res = CycleDefeatMessage(res);
        }

        // Arena is skipped when there is no energy for a fight, when the current match is already
        // an arena match, or when the arena button is locked.
        if (res == DefeatMessage.FightArena)
        {
            if (!NewArenaPanel.instance.HasEnergyForFight() || GameMain.instance.IsArena() || GameConstants.MenuButtonLocked(ButtonTarget.Arena))
                res = CycleDefeatMessage(res);
        }

        // Difficulty is kept only in adventure mode with a stored opponent difficulty of 2 or
        // more.
        if (res == DefeatMessage.Difficulty)
        {
            if (!GameMain.instance.IsAdventure() || KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_DIFFICULTY, 0) <= 1)
                res = CycleDefeatMessage(res);
        }

        KeychainPrefs.SetInt(DataKeys.PREVIOUS_SMART_MESSAGE, (int)res);
        return res;
    }
    
    /// <summary>
    /// Wraps after five entries: index 4 becomes 5 % 5 = 0.
    /// </summary>
    private DefeatMessage CycleDefeatMessage(DefeatMessage msg)
    {
        return (DefeatMessage)((int)++msg % 5);
    }

    public int DetermineVictoryMessage()
    {
        // Reads the same key as the defeat rotation, so victory and defeat share one counter.
        int res = KeychainPrefs.GetInt(DataKeys.PREVIOUS_SMART_MESSAGE, 0);

        //if users don't have energy for arena, skip ahead
        if (!NewArenaPanel.instance.HasEnergyForFight() && res == 3)
            res++;

        // Results stay in 0 to 3. For example, 2 becomes 3, and 3 becomes 0, or 1 when the energy
        // check above first raised it to 4.
        res = ++res % 4; //once we reach 4, reset to 0

        KeychainPrefs.SetInt(DataKeys.PREVIOUS_SMART_MESSAGE, (int)res);
        return res;
    }

    public void SetVictoryMessage(VictoryDefeat.CurrencyInformation addedCoins, LevelReward lvlUpRewd)
    {
        lvlUpRwd = lvlUpRewd;
        // Cleared first so a non-reward victory or a card reward never leaves the flag set from an
        // earlier call.
        isVictoryRwd = false;

        titleBanner.spriteName = "orange-button";
        titleLabel.text = "VICTORY!";
        nextButtonLabel.text = "WOULD YOU LIKE TO GO THERE NOW?";

        doneButton.localPosition = centerPosition;

        tweenPosition.Reset();

        fbShareButton.SetActive(false);

        storeMessage.SetActive(false);
        forgeMessage.SetActive(false);
        editorMessage.SetActive(false);
        arenaMessage.SetActive(false);
        rewardMessage.SetActive(false);
        difficultyMessage.SetActive(false);

        coinReward.SetActive(false);
        energyReward.SetActive(false);
        gemReward.SetActive(false);
        rewardLabel.gameObject.SetActive(false);

        rewardLabel.text = string.Empty;

        // A reward takes precedence over every coin and new-card hint below, and this branch
        // always returns.
        if (lvlUpRwd != null && lvlUpRwd.rewardType != RewardType.Invalid)
        {
            fbShareButton.SetActive(true);
            doneButton.localPosition = sidePosition;

            string rewardId = lvlUpRwd.texID;
            string messageToShow = "CONGRATULATIONS! YOU'VE BEEN AWARDED ";

            switch (lvlUpRwd.rewardType)
            {
                case RewardType.Coins:
                    coinReward.SetActive(true);
                    rewardLabel.gameObject.SetActive(true);
                    rewardLabel.text = lvlUpRwd.rewardAmount + " COINS!";
                    break;
                case RewardType.Energy:
                    energyReward.SetActive(true);
                    messageToShow = "CONGRATULATIONS!\nENERGY CAP WAS INCREASED BY 2!";
                    break;
                case RewardType.Gems:
                    gemReward.SetActive(true);
                    rewardLabel.gameObject.SetActive(true);
                    // One gem reads "1 Crystal!", and any other amount uses the plural form.
                    rewardLabel.text = lvlUpRwd.rewardAmount + (lvlUpRwd.rewardAmount == 1 ? " Crystal!" : " Crystals!");
                    break;
                case RewardType.Card:
                    // A card reward hides the whole popup and returns before isVictoryRwd is set
                    // or the tween plays.
                    gameObject.SetActive(false);
                    return;
            }

            // Reward types not matched by the switch still reach here and show the opening
            // congratulations text with no label.
            nextButtonLabel.text = string.Empty;
            messageLabel.text = messageToShow;

            isVictoryRwd = true;
            rewardMessage.SetActive(true);

            tweenPosition.Play(true);
            return;
        }
        
        bool frstCross200 = false;
        int curCoins = InventoryManager.Instance.GetCurrencyCount(addedCoins.type);

        // True only on the victory that moves the count from below 200 to above it. With 230 now
        // and 50 added, the earlier count was 180, so it fires. With 250 and 50 added, the earlier
        // count was exactly 200, so it does not. The PlayerPrefs key limits this to once.
        if (curCoins > 200 && (curCoins - addedCoins.currencyAdded) < 200 && !PlayerPrefs.HasKey("FrstCross200"))
        {
            Debug.Log("User first breached 200 coin level ");
            frstCross200 = true;
            PlayerPrefs.SetInt("FrstCross200", 1);
        }


        string newCards = KeychainPrefs.GetString(DataKeys.NEW_CARDS_KEY, string.Empty);
        string[] splits = newCards.Split('|');
        List<string> newCardsList = new List<string>(splits);

        // Needs at least three '|'-separated entries. An empty stored string still splits into one
        // entry, so the count is never below 1.
        bool twoOrMoreNewCards = newCardsList.Count >= 3;

        Debug.Log("Number of new cards user has: " + newCardsList.Count);

        //things to show
        //store, deck editor, and default message
        if (frstCross200)
        {
            messageLabel.text = "CRAZY NEWS! YOU CAN NOW AFFORD A LARGE CARD PACK!";
            VictoryDefeat.instance.smartDefeatTarget = DefeatTarget.Store;
            storeMessage.SetActive(true);
        }
        else if (twoOrMoreNewCards)
        {
            messageLabel.text = "YOU HAVE A BUNCH OF NEW CARDS TO ADD TO YOUR DECK!";
            VictoryDefeat.instance.smartDefeatTarget = DefeatTarget.DeckEditor;
            editorMessage.SetActive(true);
        }
        else if (curCoins > 500)
        {
            Debug.Log("User has over 500 coin level ");
            messageLabel.text = "WHAT ARE YOU HOARDING COINS FOR? GO BUY SOME CARD PACKS!";
            VictoryDefeat.instance.smartDefeatTarget = DefeatTarget.Store;
            storeMessage.SetActive(true);
        }
        else
        {
            // With no hint to show, the popup is hidden without playing the tween.
            gameObject.SetActive(false);
            return;
        }

        tweenPosition.Play(true);
    }

    void CloseSmartDefeat()
    {
        gameObject.SetActive(false);
    }

    void GoSmartDefeat()
    {
        // Reward screens and suggestions with no destination just close. Otherwise GameMain
        // handles the navigation before the popup hides.
        if (isVictoryRwd || VictoryDefeat.instance.smartDefeatTarget == DefeatTarget.None)
        {
            gameObject.SetActive(false);
            return;
        }

		GameMain.instance.BackSmartDefeat ();
        gameObject.SetActive(false);
    }

    public void DoFacebookShare()
    {
        string worldName = NewLevelSelectPanel.instance.GetCurrentWorldName();
        string enemyName = NewLevelSelectPanel.instance.GetCurrentEnemyName();
        // Level 0 is sent when SetVictoryMessage stored no level-up reward.
        SocialManager.instance.DoFacebookShare(enemyName, worldName, lvlUpRwd == null ? 0 : lvlUpRwd.level, ShareCompleted);
    }

    private void ShareCompleted()
    {
        fbShareButton.SetActive(false);
    }
}

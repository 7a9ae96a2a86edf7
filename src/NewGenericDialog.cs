/*
 * Runs one reusable popup that can show four sub-panels: a generic message, an energy or rune
 * timer, an unlock announcement, or a game-save prompt. It then passes the player's answer back to
 * the caller. Each Show variant calls SetActivePanel to pick the visible sub-panel, fills the
 * labels, and stores either a target/function-name pair for SendMessage or yes/no delegates. It
 * then shows the panel and usually replays a tween. The click handlers release the back-button
 * hook, notify the SendMessage target and run HideMe before invoking the stored delegate, so that
 * delegate can open a follow-up dialog without being undone by the reset. While the energy
 * sub-panel is showing, Update rewrites the countdown text every frame.
 */
using System.Collections;
using UnityEngine;

public class NewGenericDialog : NewPanelParent
{
    /// <summary>
    /// Selects which child transform SetActivePanel enables; NONE disables all four.
    /// </summary>
    private enum ACTIVE_PANEL
    {
        NONE,
        ENERGY,
        GENERIC,
        UNLOCK,
        GAME_SAVE
    }

    /// <summary>
    /// Chooses what Update writes into the timer and title labels; None makes Update show "No
    /// Connection".
    /// </summary>
    public enum ENERGY_MESSAGE
    {
        None,
        Full,
        Next,
        Arena
    }

    public delegate void OnNoClickedDel();

    public delegate void OnYesClickedDel();

    /// <summary>
    /// Assigned in Awake only by the copy whose isStaticInstance is true, so other copies of this
    /// dialog can exist without replacing the shared reference.
    /// </summary>
    public static NewGenericDialog instance;

    public bool isStaticInstance;

    public TweenPosition positionTween;

    public UILabel titleLabel;

    public UILabel bodyLabel;

    public UILabel bodyLabelRightAligned;

    public UILabel yesLabel;

    public UILabel okLabel;

    public UIButton yesButton;

    public UIButton noButton;

    public UIButton okButton;

    public UISprite energySymbol;

    public GameObject adventureGroup;

    public GameObject arenaGroup;

    public UILabel energyTimer;

    public UILabel energyTitleLabel;

    public UILabel energyRefillTimeLabel;

    public UILabel energyCostLabel;

    public UILabel gameSaveTitleLabel;

    public UILabel gameSaveBodyLabel;

    public UITexture leftCharacter;

    public UITexture rightCharacter;

    public UISprite coin;

    public UISprite gem;

    public UISprite dust;

    public UISprite basicpack;

    public UISprite rarepack;

    public UIInput textInput;

    public GameObject blocker;

    public GameObject cardPrefab;

    public Transform energyMessage;

    public Transform genericMessage;

    public Transform unlockMessage;

    public Transform gameSaveMessage;

    public GameObject[] unlockMessages;

    public UILabel unlockLabel;

    public TweenPosition unlockMessageTween;

    public GameObject cancelBackgroundButton;

    public GameObject castleObject;

    public UITexture castleTexture;

    public GameObject avatarObject;

    public UITexture avatarTexture;

    public GameObject gameModeObject;

    public UITexture gameModeTexture;

    public UILabel questionLabel;

    public UILabel unlockTitleLabel;

    public GameObject weeklyPrizeParent;

    public UILabel weeklyRankLabel;

    public UILabel weeklyPrizeLabel;

    public UILabel prizeAmountLabel;

    public GameObject weeklyPrizeIcon;

    /// <summary>
    /// Together with target, this drives the SendMessage path. The click handlers call
    /// target.SendMessage(functionName, bool) with true for yes/ok and false for cancel. ShowYesNo,
    /// ShowOk and ShowCurrencyAward set target to null, which turns this path off.
    /// </summary>
    private string functionName;

    private GameObject target;

    private OnYesClickedDel yesClickDelegate;

    private OnNoClickedDel noClickDelegate;

    /// <summary>
    /// Set by the avatar, castle and game-mode unlock messages to the method YesToUnlock should
    /// run. HideMe and every Jump method set it back to null.
    /// </summary>
    private OnYesClickedDel unlockNavigation;

    /// <summary>
    /// When true, HideMe resets the content but skips Hide, so the panel stays up for the next
    /// message. Only ShowOk's leaveUp argument can set it to true.
    /// </summary>
    private bool otherDialogFollows;

    /// <summary>
    /// This flag and wasModeUnlock steer YesToUnlock. An island unlock with no navigation returns
    /// to world select; a mode unlock skips stopping level-select rewards.
    /// </summary>
    private bool wasIslandUnlock;

    private bool wasModeUnlock;

    private ENERGY_MESSAGE energyType;

    private ACTIVE_PANEL active_panel;

    private Vector3 avatarSize = new Vector3(322.4221f, 322.4221f, 1f);

    private Vector3 castleSize = new Vector3(318.2256f, 288.904f, 1f);

    /// <summary>
    /// Handle of the delayed cancel-button coroutine, kept so that HideMe and Hide can stop it
    /// before it fires.
    /// </summary>
    private Coroutine cancelButtonRoutine;

    private void Awake()
    {
        // instance is assigned before base.Awake runs.
        if (isStaticInstance)
        {
            instance = this;
        }
        base.Awake();
    }

    /// <summary>
    /// Uses the SendMessage path: the reply goes to newFunctionName on newTarget. This overload
    /// also turns the blocker on. It does not change button visibility or the delegates, so those
    /// keep whatever an earlier call left.
    /// </summary>
    public void Show(string title, string message, GameObject newTarget, string newFunctionName)
    {
        SetActivePanel(ACTIVE_PANEL.GENERIC);
        otherDialogFollows = false;
        target = newTarget;
        functionName = newFunctionName;
        if ((bool)(Object)titleLabel)
        {
            titleLabel.text = title;
        }
        if ((bool)(Object)bodyLabel)
        {
            bodyLabel.text = message;
        }
        blocker.SetActive(true);
        positionTween.Reset();
        Show();
        positionTween.Play(true);
    }

    private void Update()
    {
        // Polls every frame, but only while the panel is showing and the energy sub-panel is the
        // active one.
        if (isShowing && active_panel == ACTIVE_PANEL.ENERGY)
        {
            if (energyType == ENERGY_MESSAGE.Full)
            {
                energyTimer.text = SinglePlayerEnergyManager.Instance.GetTimeUntilFullEnergyRecharge();
            }
            else if (energyType == ENERGY_MESSAGE.Next)
            {
                energyTimer.text = SinglePlayerEnergyManager.Instance.GetTimeRemainingWordString();
                // The energy value is cast to int before it is concatenated into the title.
                energyTitleLabel.text = "YOU HAVE " + (int)SinglePlayerEnergyManager.Instance.CurrentEnergy + " ENERGY";
            }
            else if (energyType == ENERGY_MESSAGE.Arena)
            {
                energyTimer.text = ArenaEnergyManager.instance.GetTimeRemainingWordString();
                // The int cast is used only for the zero test. If the cast gives 0 the title reads
                // "OUT OF RUNES"; otherwise the uncast CurrentEnergy value is printed.
                energyTitleLabel.text = ((int)ArenaEnergyManager.instance.CurrentEnergy != 0) ? ("You have " + ArenaEnergyManager.instance.CurrentEnergy + " runes") : "OUT OF RUNES";
            }
            else
            {
                energyTimer.text = "No Connection";
            }
        }
    }

    public void CloseBlocker()
    {
        blocker.SetActive(false);
    }

    /// <summary>
    /// Registers OnCancelClicked with the back-button manager, so the hardware back key acts like
    /// pressing No. A null or empty yes text falls back to "yes". The yes and no buttons are shown
    /// and the ok button is hidden.
    /// </summary>
    public void ShowYesNo(string title, string body, string yes, string no, OnYesClickedDel yesDelegate, OnNoClickedDel noDelegate = null)
    {
        if (BackButtonManager.Instance != null)
        {
            BackButtonManager.Instance.OnPopupBackButtonPressed(OnCancelClicked);
        }
        SetActivePanel(ACTIVE_PANEL.GENERIC);
        otherDialogFollows = false;
        target = null;
        yesClickDelegate = yesDelegate;
        noClickDelegate = noDelegate;
        if ((bool)(Object)titleLabel)
        {
            titleLabel.text = title;
        }
        if ((bool)(Object)bodyLabel)
        {
            bodyLabel.text = body;
        }
        // Unlike the other generic variants, this one tolerates a missing positionTween.
        if (positionTween != null)
        {
            positionTween.Reset();
        }
        Show();
        if (positionTween != null)
        {
            positionTween.Play(true);
        }
        if ((bool)(Object)yesLabel)
        {
            yesLabel.text = ((yes == null || yes.Length == 0) ? "yes" : yes);
        }
        if ((bool)(Object)yesButton)
        {
            NGUITools.SetActive(yesButton.gameObject, true);
        }
        if ((bool)(Object)noButton)
        {
            NGUITools.SetActive(noButton.gameObject, true);
        }
        if ((bool)(Object)okButton)
        {
            NGUITools.SetActive(okButton.gameObject, false);
        }
    }

    /// <summary>
    /// Registers OnOkClicked for the back key, so backing out counts as accepting. Only the ok
    /// button stays visible. showCharacterSprites toggles both character textures on or off.
    /// showEnergy turns on the energy symbol, which HideMe and the click handlers switch off again.
    /// </summary>
    public void ShowOk(string title, string body, string yes, OnYesClickedDel yesDelegate = null, bool showCharacterSprites = false, bool leaveUp = false, bool showEnergy = false)
    {
        BackButtonManager.Instance.OnPopupBackButtonPressed(OnOkClicked);
        SetActivePanel(ACTIVE_PANEL.GENERIC);
        // With leaveUp set, the next HideMe keeps the panel and the character sprites on screen.
        otherDialogFollows = leaveUp;
        target = null;
        if (showCharacterSprites)
        {
            if (leftCharacter != null)
            {
                leftCharacter.enabled = true;
            }
            if (rightCharacter != null)
            {
                rightCharacter.enabled = true;
            }
        }
        else
        {
            if (leftCharacter != null)
            {
                leftCharacter.enabled = false;
            }
            if (rightCharacter != null)
            {
                rightCharacter.enabled = false;
            }
        }
        yesClickDelegate = yesDelegate;
        if ((bool)(Object)titleLabel)
        {
            titleLabel.text = title;
        }
        if ((bool)(Object)bodyLabel)
        {
            bodyLabel.text = body;
        }
        if ((bool)(Object)yesLabel)
        {
            yesLabel.text = ((yes == null || yes.Length == 0) ? "yes" : yes);
        }
        positionTween.Reset();
        Show();
        positionTween.Play(true);
        if ((bool)(Object)yesButton)
        {
            NGUITools.SetActive(yesButton.gameObject, false);
        }
        if ((bool)(Object)noButton)
        {
            NGUITools.SetActive(noButton.gameObject, false);
        }
        if ((bool)(Object)okButton)
        {
            NGUITools.SetActive(okButton.gameObject, true);
        }
        if (showEnergy)
        {
            NGUITools.SetActive(energySymbol.gameObject, true);
        }
    }

    /// <summary>
    /// Hides all three buttons, so the player cannot dismiss the message at first. After five
    /// seconds the coroutine enables cancelBackgroundButton as a way out. The back key is not
    /// registered here.
    /// </summary>
    public void ShowNoButtons(string title, string body)
    {
        SetActivePanel(ACTIVE_PANEL.GENERIC);
        otherDialogFollows = false;
        if ((bool)(Object)titleLabel)
        {
            titleLabel.text = title;
        }
        if ((bool)(Object)bodyLabel)
        {
            bodyLabel.text = body;
        }
        positionTween.Reset();
        Show();
        positionTween.Play(true);
        // The coroutine is started after Show. HideMe or Hide stops it if the dialog closes before
        // the five seconds pass.
        cancelButtonRoutine = StartCoroutine(waitToProvideCancelButton(5f));
        if ((bool)(Object)yesButton)
        {
            NGUITools.SetActive(yesButton.gameObject, false);
        }
        if ((bool)(Object)noButton)
        {
            NGUITools.SetActive(noButton.gameObject, false);
        }
        if ((bool)(Object)okButton)
        {
            NGUITools.SetActive(okButton.gameObject, false);
        }
    }

    /// <summary>
    /// The amount goes into the right-aligned label while the centred body is emptied; for example,
    /// amnt 50 gives "YOU HAVE RECEIVED 50". overrideText, when not null, replaces that text. At
    /// most one currency icon is enabled, and HideMe switches all of them off again. A type outside
    /// the five listed enables no icon.
    /// </summary>
    public void ShowCurrencyAward(string title, int amnt, CurrencyType type, OnYesClickedDel yesDelegate = null, string overrideText = null)
    {
        SetActivePanel(ACTIVE_PANEL.GENERIC);
        otherDialogFollows = false;
        target = null;
        yesClickDelegate = yesDelegate;
        titleLabel.text = title;
        bodyLabel.text = string.Empty;
        bodyLabelRightAligned.text = "YOU HAVE RECEIVED " + amnt;
        if (overrideText != null)
        {
            bodyLabelRightAligned.text = overrideText;
        }
        if (type == CurrencyType.Gems)
        {
            gem.gameObject.SetActive(true);
        }
        else if (type == CurrencyType.Coins)
        {
            coin.gameObject.SetActive(true);
        }
        else if (type == CurrencyType.EnchantDust)
        {
            dust.gameObject.SetActive(true);
        }
        else if (type == CurrencyType.BasicPack)
        {
            basicpack.gameObject.SetActive(true);
        }
        else if (type == CurrencyType.RarePack)
        {
            rarepack.gameObject.SetActive(true);
        }
        if ((bool)(Object)yesButton)
        {
            NGUITools.SetActive(yesButton.gameObject, false);
        }
        if ((bool)(Object)noButton)
        {
            NGUITools.SetActive(noButton.gameObject, false);
        }
        if ((bool)(Object)okButton)
        {
            NGUITools.SetActive(okButton.gameObject, true);
        }
        positionTween.Reset();
        Show();
        positionTween.Play(true);
    }

    /// <summary>
    /// Order of steps: close the popup in the back-button manager, send false to any SendMessage
    /// target, reset through HideMe, and only then run noClickDelegate. The delegate is not cleared
    /// afterwards.
    /// </summary>
    public void OnCancelClicked()
    {
        Debug.Log("NewGenericDialog:OnCancelClicked");
        if (BackButtonManager.Instance != null)
        {
            BackButtonManager.Instance.ManualPopupClose();
        }
        NGUITools.SetActive(energySymbol.gameObject, false);
        if ((bool)target)
        {
            target.SendMessage(functionName, false);
        }
        HideMe();
        if (noClickDelegate != null)
        {
            noClickDelegate();
        }
    }

    public void OnOkClicked()
    {
        // While BrinerexVideoManager.instance.watchingad is true the click is ignored, and the
        // dialog stays open.
        if (BrinerexVideoManager.instance.watchingad)
        {
            return;
        }
        if (BackButtonManager.Instance != null)
        {
            BackButtonManager.Instance.ManualPopupClose();
        }
        NGUITools.SetActive(energySymbol.gameObject, false);
        if ((bool)target)
        {
            target.SendMessage(functionName, true);
        }
        HideMe();
        if (yesClickDelegate != null)
        {
            yesClickDelegate();
        }
        else
        {
            Debug.Log("yes click delegate was null");
        }
    }

    /// <summary>
    /// Same sequence as OnOkClicked but without the ad guard, and a null yes delegate is skipped
    /// silently.
    /// </summary>
    public void OnYesClicked()
    {
        Debug.Log("Yes Start!");
        if (BackButtonManager.Instance != null)
        {
            BackButtonManager.Instance.ManualPopupClose();
        }
        NGUITools.SetActive(energySymbol.gameObject, false);
        if ((bool)target)
        {
            target.SendMessage(functionName, true);
        }
        HideMe();
        if (yesClickDelegate != null)
        {
            yesClickDelegate();
        }
    }

    /// <summary>
    /// Resets per-message visuals: unlock images, energy symbol, currency icons, the pending cancel
    /// coroutine and button, and the right-aligned body. It also tells NewLevelSelectPanel that
    /// rewards closed, when that panel exists. wasModeUnlock is left as it is.
    /// </summary>
    public void HideMe()
    {
        wasIslandUnlock = false;
        if (NewLevelSelectPanel.instance != null)
        {
            NewLevelSelectPanel.instance.RewardsClosed();
        }
        if (avatarObject != null)
        {
            avatarObject.SetActive(false);
        }
        if (castleObject != null)
        {
            castleObject.SetActive(false);
        }
        if (energySymbol != null)
        {
            NGUITools.SetActive(energySymbol.gameObject, false);
        }
        if (gem != null)
        {
            NGUITools.SetActive(gem.gameObject, false);
        }
        if (coin != null)
        {
            NGUITools.SetActive(coin.gameObject, false);
        }
        if (dust != null)
        {
            NGUITools.SetActive(dust.gameObject, false);
        }
        if (basicpack != null)
        {
            NGUITools.SetActive(basicpack.gameObject, false);
        }
        if (rarepack != null)
        {
            NGUITools.SetActive(rarepack.gameObject, false);
        }
        if (cancelButtonRoutine != null)
        {
            StopCoroutine(cancelButtonRoutine);
            cancelButtonRoutine = null;
        }
        if (cancelBackgroundButton != null)
        {
            NGUITools.SetActive(cancelBackgroundButton, false);
        }
        if (bodyLabelRightAligned != null)
        {
            bodyLabelRightAligned.text = string.Empty;
        }
        // Skipped when otherDialogFollows is true, which leaves the panel and the character
        // sprites up for the next message.
        if (!otherDialogFollows)
        {
            if (leftCharacter != null)
            {
                leftCharacter.enabled = false;
            }
            if (rightCharacter != null)
            {
                rightCharacter.enabled = false;
            }
            Hide();
        }
        unlockNavigation = null;
    }

    /// <summary>
    /// Stopping the coroutine here covers hides that bypass HideMe, so the delayed cancel button
    /// cannot appear over a later dialog.
    /// </summary>
    public override void Hide()
    {
        if (cancelButtonRoutine != null)
        {
            StopCoroutine(cancelButtonRoutine);
            cancelButtonRoutine = null;
        }
        base.Hide();
    }

    public void OnEnterName()
    {
        // Stores the text typed into textInput under the current-player-name key before closing.
        KeychainPrefs.SetString(SinglePlayerConstants.CURRENT_PLAYER_NAME, textInput.text);
        HideMe();
    }

    /// <summary>
    /// Titles and body are upper-cased. The yes/no delegates are stored for the click handlers, but
    /// no back-key hook or tween is set up. CloseBlocker then turns the input blocker off.
    /// </summary>
    public void ShowGameSaveMessage(string title, string message, OnYesClickedDel yesDelegate, OnNoClickedDel noDelegate)
    {
        gameSaveTitleLabel.text = title.ToUpper();
        gameSaveBodyLabel.text = message.ToUpper();
        otherDialogFollows = false;
        yesClickDelegate = yesDelegate;
        noClickDelegate = noDelegate;
        SetActivePanel(ACTIVE_PANEL.GAME_SAVE);
        Show();
        CloseBlocker();
    }

    public void ShowEnergyMessage(string title, string body, string cost, ENERGY_MESSAGE type)
    {
        // The back key maps straight to HideMe, so dismissing this way fires no delegate.
        BackButtonManager.Instance.OnPopupBackButtonPressed(HideMe);
        energyType = type;
        // For the Next and Arena types, Update overwrites this title every frame, so the title
        // argument only lasts for Full and None.
        energyTitleLabel.text = title.ToUpper();
        energyCostLabel.text = cost.ToUpper();
        energyRefillTimeLabel.text = body.ToUpper();
        SetActivePanel(ACTIVE_PANEL.ENERGY);
        // Exactly one of the two groups is visible: arenaGroup for Arena, adventureGroup for every
        // other type.
        adventureGroup.SetActive(type != ENERGY_MESSAGE.Arena);
        arenaGroup.SetActive(type == ENERGY_MESSAGE.Arena);
        Show();
    }

    /// <summary>
    /// world indexes the island before the one being announced. For example, world 0 reads the name
    /// from worldMarkers[1] and enables unlockMessages[1]. unlockNavigation is not set here, so
    /// YesToUnlock takes the island branch and opens world select.
    /// </summary>
    public void ShowUnlockMessage(int world)
    {
        BackButtonManager.Instance.OnPopupBackButtonPressed(OnCancelClicked);
        wasIslandUnlock = true;
        wasModeUnlock = false;
        SetActivePanel(ACTIVE_PANEL.UNLOCK);
        unlockTitleLabel.text = "Island Unlocked!";
        unlockLabel.text = "You have unlocked " + NewLevelSelectPanel.instance.worldMarkers[world + 1].islandName.text + "!";
        questionLabel.text = "Would you like to go there now?";
        avatarObject.SetActive(false);
        for (int i = 0; i < GameConstants.TotalNumberOfSinglePlayerWorlds; i++)
        {
            unlockMessages[i].SetActive(i == world + 1);
        }
        unlockMessageTween.Reset();
        Show();
        unlockMessageTween.Play(true);
    }

    public void ShowAvatarUnlockMessage(int world, int level, string enemyName)
    {
        unlockTitleLabel.text = "Avatar Unlocked!";
        unlockLabel.text = "You have unlocked " + enemyName + "'s Avatar!";
        questionLabel.text = "Go to your profile to choose a new avatar!";
        // Avatar keys are indexed as world * 5 + level; for example, world 2, level 3 uses key 13.
        string imageLocation = "Art/Avatars/" + SinglePlayerConstants.SINGLEPLAYER_AVATAR_KEYS[world * 5 + level];
        ShowAvatarUnlockMessage(imageLocation);
    }

    public void ShowCastleAvatarUnlockMessage(int world, string islandName, bool isBoss = false)
    {
        unlockTitleLabel.text = "Castle Unlocked!";
        unlockLabel.text = "You have unlocked " + islandName + "'s Castle!";
        questionLabel.text = "Go to the main menu to choose a new castle!";
        // A boss castle loads the same resource path with "Boss" appended.
        string imageLocation = "Art/Castles/" + SinglePlayerConstants.SINGLEPLAYER_ISLAND_KEYS[world];
        if (isBoss)
        {
            imageLocation += "Boss";
        }
        // Labels are written by the public callers first, because this overload does not touch
        // them.
        ShowAvatarUnlockMessage(imageLocation, true);
    }

    /// <summary>
    /// Clears all three unlock images and both unlock flags, then shows either the castle or the
    /// avatar texture loaded from Resources. Only the castle is resized pixel-perfect. Every island
    /// image is hidden, and unlockNavigation is set to the matching selection screen.
    /// </summary>
    private void ShowAvatarUnlockMessage(string image, bool isCastle = false)
    {
        BackButtonManager.Instance.OnPopupBackButtonPressed(OnCancelClicked);
        SetActivePanel(ACTIVE_PANEL.UNLOCK);
        avatarObject.SetActive(false);
        castleObject.SetActive(false);
        gameModeObject.SetActive(false);
        wasModeUnlock = false;
        wasIslandUnlock = false;
        if (isCastle)
        {
            castleObject.SetActive(true);
            castleTexture.mainTexture = (Texture2D)Resources.Load(image);
            castleTexture.MakePixelPerfect();
        }
        else
        {
            avatarObject.SetActive(true);
            avatarTexture.mainTexture = (Texture2D)Resources.Load(image);
        }
        for (int i = 0; i < GameConstants.TotalNumberOfSinglePlayerWorlds; i++)
        {
            unlockMessages[i].SetActive(false);
        }
        if (isCastle)
        {
            unlockNavigation = JumpToCastleSelect;
        }
        else
        {
            unlockNavigation = JumpToAvatarSelect;
        }
        unlockMessageTween.Reset();
        Show();
        unlockMessageTween.Play(true);
    }

    public void ShowGameModeUnlockMessage(ButtonTarget gameMode)
    {
        BackButtonManager.Instance.OnPopupBackButtonPressed(OnCancelClicked);
        wasModeUnlock = true;
        wasIslandUnlock = false;
        SetActivePanel(ACTIVE_PANEL.UNLOCK);
        avatarObject.SetActive(false);
        castleObject.SetActive(false);
        gameModeObject.SetActive(true);
        unlockTitleLabel.text = "New Game Mode!";
        unlockLabel.text = "You have unlocked " + GameConstants.MenuButtonLockedName(gameMode) + "!";
        questionLabel.text = "Go there now?";
        // A ButtonTarget not listed here leaves unlockNavigation and the icon texture unchanged.
        switch (gameMode)
        {
            case ButtonTarget.Adventure:
                unlockNavigation = JumpToAdventure;
                gameModeTexture.mainTexture = (Texture2D)Resources.Load("map_icon");
                gameModeTexture.MakePixelPerfect();
                break;
            case ButtonTarget.DeckEditor:
                unlockNavigation = JumpToEditor;
                gameModeTexture.mainTexture = (Texture2D)Resources.Load("DeckEditor_icon");
                gameModeTexture.MakePixelPerfect();
                break;
            case ButtonTarget.Arena:
                unlockNavigation = JumpToArena;
                gameModeTexture.mainTexture = (Texture2D)Resources.Load("ArenaMode_icon");
                gameModeTexture.MakePixelPerfect();
                break;
            case ButtonTarget.Forge:
                unlockNavigation = JumpToForge;
                gameModeTexture.mainTexture = (Texture2D)Resources.Load("CardForge_icon");
                gameModeTexture.MakePixelPerfect();
                break;
            case ButtonTarget.Store:
                unlockNavigation = JumpToStore;
                gameModeTexture.mainTexture = (Texture2D)Resources.Load("Store_icon");
                gameModeTexture.MakePixelPerfect();
                break;
            case ButtonTarget.Events:
                unlockNavigation = JumpToEvents;
                gameModeTexture.mainTexture = (Texture2D)Resources.Load("battle_event_icon");
                gameModeTexture.MakePixelPerfect();
                break;
        }
        // Cancelling this message calls NewMainMenu.instance.CheckGameModeUnlocks through
        // OnCancelClicked.
        noClickDelegate = NewMainMenu.instance.CheckGameModeUnlocks;
        unlockMessageTween.Reset();
        Show();
        unlockMessageTween.Play(true);
    }

    /// <summary>
    /// When a navigation is stored, it stops level-select rewards unless this was a mode unlock,
    /// runs the navigation, then hides. Without one, an island unlock swaps level select for world
    /// select. The flags are read before HideMe, because HideMe clears wasIslandUnlock.
    /// </summary>
    private void YesToUnlock()
    {
        if (unlockNavigation != null)
        {
            if (!wasModeUnlock)
            {
                NewLevelSelectPanel.instance.stopRewards = true;
            }
            unlockNavigation();
            HideMe();
        }
        else
        {
            if (wasIslandUnlock)
            {
                NewWorldSelectPanel.instance.Show();
                NewLevelSelectPanel.instance.Hide();
            }
            HideMe();
        }
    }

    /// <summary>
    /// Each Jump method opens its destination and clears unlockNavigation itself.
    /// </summary>
    private void JumpToAvatarSelect()
    {
        UserAvatarSelectionPanel.Instance.Show();
        NewLevelSelectPanel.instance.Hide();
        unlockNavigation = null;
    }

    private void JumpToCastleSelect()
    {
        UserCastleSelectionPanel.Instance.Show();
        NewLevelSelectPanel.instance.Hide();
        unlockNavigation = null;
    }

    private void JumpToAdventure()
    {
        NewMainMenu.instance.SinglePlayerPressed();
        unlockNavigation = null;
    }

    private void JumpToEditor()
    {
        NewMainMenu.instance.DeckViewerPressed();
        unlockNavigation = null;
    }

    private void JumpToArena()
    {
        NewMainMenu.instance.ArenaPressed();
        unlockNavigation = null;
    }

    private void JumpToForge()
    {
        NewMainMenu.instance.CatalogueViewerPressed();
        unlockNavigation = null;
    }

    private void JumpToStore()
    {
        NewMainMenu.instance.StoreButtonPressed();
        unlockNavigation = null;
    }

    private void JumpToEvents()
    {
        NewMainMenu.instance.EventsPressed();
        unlockNavigation = null;
    }

    /// <summary>
    /// Switches every sub-panel off, then either asks for confirmation or, when the gem count is
    /// below the refill cost, reports that there are not enough gems. A count equal to the cost is
    /// enough. EnergyPurchaseConfirmed runs if the player says yes.
    /// </summary>
    private void BuyGems()
    {
        SetActivePanel(ACTIVE_PANEL.NONE);
        if (InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems) >= GameConstants.energyRefillCost)
        {
            ShowYesNo("ENERGY REFILL", "ARE YOU SURE YOU WANT TO BUY AN ENERGY REFILL FOR " + GameConstants.energyRefillCost + " Gems?", string.Empty, string.Empty, EnergyPurchaseConfirmed, null);
        }
        else
        {
            ShowOk("NOT ENOUGH GEMS", "YOU DO NOT HAVE ENOUGH GEMS TO BUY AN ENERGY REFILL!", "OK");
        }
    }

    /// <summary>
    /// Rune counterpart of BuyGems, priced with runeRefillCost, and RunePurchaseConfirmed runs if
    /// the player says yes.
    /// </summary>
    private void BuyRunes()
    {
        SetActivePanel(ACTIVE_PANEL.NONE);
        if (InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems) >= GameConstants.runeRefillCost)
        {
            ShowYesNo("ENERGY REFILL", "ARE YOU SURE YOU WANT TO REFILL YOUR RUNES FOR " + GameConstants.runeRefillCost + " Gems?", string.Empty, string.Empty, RunePurchaseConfirmed, null);
        }
        else
        {
            ShowOk("NOT ENOUGH GEMS", "YOU DO NOT HAVE ENOUGH GEMS TO REFILL YOUR RUNES!", "OK");
        }
    }

    private void EnergyPurchaseConfirmed()
    {
        // The cost is passed negated; for example, a cost of 10 is passed as -10. This runs as the
        // yes delegate after HideMe, so the ShowOk below opens on an already reset dialog.
        InventoryManager.Instance.SpendCurrency("Energy Refill", CurrencyType.Gems, GameConstants.energyRefillCost * -1);
        ShowOk("PURCHASE COMPLETED!", "ENERGY REFILL AWARDED!", "Yay!");
        SinglePlayerEnergyManager.Instance.SetEnergyToMax();
    }

    private void RunePurchaseConfirmed()
    {
        // Logged under the same "Energy Refill" label as the energy purchase, then the arena runes
        // are set to maximum.
        InventoryManager.Instance.SpendCurrency("Energy Refill", CurrencyType.Gems, GameConstants.runeRefillCost * -1);
        ShowOk("PURCHASE COMPLETED!", "RUNES HAVE BEEN REFILLED!", "Yay!");
        ArenaEnergyManager.instance.SetEnergyToMax();
    }

    /// <summary>
    /// Waits the given seconds, then enables the background cancel button; started only by
    /// ShowNoButtons.
    /// </summary>
    private IEnumerator waitToProvideCancelButton(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        cancelBackgroundButton.SetActive(true);
    }

    /// <summary>
    /// Records the choice for Update and always hides the weekly prize group. It then enables the
    /// matching sub-panel and disables the other three, so NONE leaves all four off. Missing
    /// transforms are skipped.
    /// </summary>
    private void SetActivePanel(ACTIVE_PANEL target)
    {
        active_panel = target;
        bool flag = false;
        bool flag2 = false;
        bool flag3 = false;
        bool flag4 = false;
        if (weeklyPrizeParent != null)
        {
            weeklyPrizeParent.SetActive(false);
        }
        switch (target)
        {
            case ACTIVE_PANEL.ENERGY:
                flag = true;
                break;
            case ACTIVE_PANEL.GAME_SAVE:
                flag2 = true;
                break;
            case ACTIVE_PANEL.GENERIC:
                flag3 = true;
                break;
            case ACTIVE_PANEL.UNLOCK:
                flag4 = true;
                break;
        }
        if (energyMessage != null)
        {
            energyMessage.gameObject.SetActive(flag);
        }
        if (gameSaveMessage != null)
        {
            gameSaveMessage.gameObject.SetActive(flag2);
        }
        if (genericMessage != null)
        {
            genericMessage.gameObject.SetActive(flag3);
        }
        if (unlockMessage != null)
        {
            unlockMessage.gameObject.SetActive(flag4);
        }
    }
}

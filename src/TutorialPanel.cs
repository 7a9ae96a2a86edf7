/*
 * Runs a step-by-step tutorial popup whose progress survives restarts through KeychainPrefs keys.
 * MainSequence or ArenaSequence picks a sequence, subscribes Increment and NextMessage to the
 * MessageClosed delegate, and calls Show, which displays the message for the saved step. When the
 * player closes a message, CloseMessage first runs that message's close actions and then invokes
 * MessageClosed. Increment then advances and saves the step, and NextMessage shows the following
 * entry or hides the panel. Messages can point an arrow at a tutorial button pulled in front of
 * the popup, and main message 1 collects and stores the player's name.
 */
using UnityEngine;
using Ctx;

public class TutorialPanel : NewPanelParent {

    /// <summary>
    /// When set, MainSequence, ArenaSequence and the main and arena checks return early, and
    /// CheckForTutorialProgress instead marks both tutorials finished.
    /// </summary>
    public bool ignoreTutorial;

    /// <summary>
    /// Assigned in Awake, so the most recently awakened panel is the one other code reaches through
    /// it.
    /// </summary>
    public static TutorialPanel Instance;

    /// <summary>
    /// Chooses which message array Step reads and which branch SpecialActions takes; EndSequence
    /// and Skip reset it to None.
    /// </summary>
    public TutorialSequence currentTutorialSequence;
    /// <summary>
    /// Set by ShowMessage; NextMessage and Increment read its section and index, not
    /// currentTutorialSequence, to decide what comes next.
    /// </summary>
    public TutorialMessage currentlyShownMessage;

    public int currentArenaStep;
    /// <summary>
    /// Index into mainMessages used by Step and persisted under TUTORIAL_MAIN_STEP after each
    /// close; CloseMessage also treats the value 1 as "name prompt open".
    /// </summary>
    public int currentTutorialStep;
    public int currentMatchStep;

    public GameObject popupObject;
    public UILabel bodyLabel;
    public UILabel titleLabel;

    public GameObject okButton;
    public GameObject xButton;

    public UIInput nameInput;

    public Transform arrow;
    public TutorialButton[] tutorialButtons;

    /// <summary>
    /// Distance PullButton moves a button along negative local z. Only the fresh-start branches of
    /// MainSequence and ArenaSequence set it; otherwise it keeps its last value, which is 0 until
    /// first set.
    /// </summary>
    private float pullDistance;

    public delegate void OnMessageClose();
    /// <summary>
    /// Multicast callback invoked by CloseMessage; handlers run in subscription order, so Increment
    /// runs first, then NextMessage, then any button ReturnButton added by ShowMessage.
    /// </summary>
    public OnMessageClose MessageClosed;

    /// <summary>
    /// Each index argument must equal the entry's array position, because NextMessage fetches index
    /// + 1 while Step indexes with the step counter directly.
    /// </summary>
    public TutorialMessage[] mainMessages = new TutorialMessage[]{
        new TutorialMessage( 0,"Welcome to Mines & Magic!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage( 1,"What is your name?\n\n\n", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage( 2,"Lets try playing a match!", true, false, true, 100, TutorialSequence.Main),
    };

    /// <summary>
    /// Match messages are chained only through NextMessage, which walks to index + 1 while the
    /// shown message has a follow-up.
    /// </summary>
    public TutorialMessage[] matchMessages = new TutorialMessage[]{
        new TutorialMessage( 0,"GAYBOTS HAVE MANY FABULOUS WAYS OF DOING BATTLE.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 1,"EACH BOT HAS AN ATTACK AND A DEFENSE VALUE.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 2,"IF THEIR ATTACK IS HIGHER THAN THE OPPONENT'S DEFENCE, THEY DEAL DAMAGE!", false, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 3,"YOU CAN ONLY ATTACK WITH ONE CARD AT A TIME.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 4,"HOWEVER, TWO BOTS CAN COMBINE TO FORM A MORE POWERFUL BOT.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 5,"EVERY TIME YOU MAKE A COMBO, YOU WILL ACTIVATE YOUR SPECIAL ABILITY!", false, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 6,"WITH EACH SUCCESSIVE COMBO, YOUR SPECIAL ABILITY WILL GROW STRONGER.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 7,"BUT FAILING TO MAKE A COMBO WILL RESET YOUR POWER LEVEL...", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 8,"GAYBOTS CAN ONLY COMBINE IF THEY HAVE DONE THEIR RESEARCH, SO ALWAYS TRY TO LEARN NEW COMBOS!", false, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 9,"PRISM BOTS ARE MORE POWERFUL GAYBOTS, THAT HAVE CHOSEN TO STAY COMBINED.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 10,"THEY CANNOT MAKE COMBOS, BUT THEY CAN ACTIVATE YOUR SPECIAL ABILITY!", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage( 11,"WHEN YOUR OPPONENT IS KNOCKED OUT, YOU WILL FREE THEM FROM THE ROBOPHOBE VIRUS!", false, false, true, 100, TutorialSequence.Match),
    };

    private void Awake()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start () 
    {
    }

    public void Show()
    {
        // The base class shows the panel first, then Step puts up the message for the active
        // sequence's saved step.
        Show(false);
        Step();
    }

    public new void Hide()
    {
        base.Hide();
    }

    public void Skip()
    {
        // Writes every completion key at once so CheckForTutorialProgress and MainSequence treat
        // the tutorial as done on later launches.
        KeychainPrefs.SetInt(DataKeys.TUTORIAL_MAIN_STARTED, 1);
        KeychainPrefs.SetInt(DataKeys.TUTORIAL_MAIN_FINISHED, 1);
        KeychainPrefs.SetInt(DataKeys.FIRST_PLAY_EVER, 1);
        currentTutorialSequence = TutorialSequence.None;
        Hide();
    }

    //MAIN TUTORIAL
    public void MainSequence()
    {
        if (ignoreTutorial)
        {
            return;
        }

        // Progress keys are tested only by presence: STARTED is written with value 0, yet HasKey
        // still counts the tutorial as started.
        if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_MAIN_STARTED))
        {
            currentTutorialSequence = TutorialSequence.Main;
            currentTutorialStep = 0;
            // Increment is added before NextMessage so the step is counted and saved before the
            // next message is shown.
            MessageClosed += Increment;
            MessageClosed += NextMessage;
            pullDistance = 2000;
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_MAIN_STARTED,0);
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_MAIN_STEP,0);
            Show();
        }
        else if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_MAIN_FINISHED))
        {
            currentTutorialSequence = TutorialSequence.Main;
            // Removing before adding keeps each handler in the list once, even if this branch runs
            // repeatedly; removing a handler that is absent leaves the delegate unchanged.
            MessageClosed -= Increment;
            MessageClosed -= NextMessage;
            MessageClosed += Increment;
            MessageClosed += NextMessage;
            Show();
        }
    }

    public bool IsMainSequence()
    {
        if (ignoreTutorial)
        {
            return false;
        }

        return currentTutorialSequence == TutorialSequence.Main;
    }


    //ARENA TUTORIAL
    public void ArenaSequence()
    {
        if (ignoreTutorial)
        {
            return;
        }

        if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_ARENA_STARTED))
        {
            currentTutorialSequence = TutorialSequence.Arena;
            currentArenaStep = 0;
            MessageClosed += Increment;
            MessageClosed += NextMessage;
            pullDistance = 2000;
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_ARENA_STARTED,0);
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_ARENA_STEP,0);
            // Arena has no message array, so Step shows nothing and this call only opens the
            // panel.
            Show();
        }
        else if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_ARENA_FINISHED))
        {
            // Resuming the arena tutorial only reopens the panel; unlike the main branch, it does
            // not re-subscribe the close handlers.
            currentTutorialSequence = TutorialSequence.Arena;
            Show();
        }
    }

    public bool IsArenaSequence()
    {
        if (ignoreTutorial)
        {
            return false;
        }

        return currentTutorialSequence == TutorialSequence.Arena;
    }


    //MATCH TUTORIAL
    public void MatchSequence()
    {
    }

    public bool IsMatchSequence()
    {
        if (ignoreTutorial)
        {
            return false;
        }

        return (currentTutorialSequence == TutorialSequence.Match);
    }

    //STEP
    public void Step()
    {
        // Step reads the saved counters, while NextMessage follows the shown message's index; the
        // two must agree for resumed and chained messages to line up.
        switch(currentTutorialSequence)
        {
            case TutorialSequence.Arena:
                break;
            case TutorialSequence.Main:
                // Guards the array index: once the step reaches mainMessages.Length (3), nothing
                // is shown.
                if (currentTutorialStep < mainMessages.Length)
                {
                    ShowMessage(mainMessages[currentTutorialStep]);
                }
                break;
            case TutorialSequence.Match:
                if (currentMatchStep < matchMessages.Length)
                {
                    ShowMessage(matchMessages[currentMatchStep]);
                }
                break;
            default:
                break;
        }
    }

    public void ShowMessage(TutorialMessage message)
    {
        currentlyShownMessage = message;

        popupObject.SetActive(message.showDialog);
        // The OK button and the arrow are mutually exclusive; the button shows only when usesArrow
        // is false.
        okButton.gameObject.SetActive(!message.usesArrow);
        bodyLabel.text = message.body.ToUpper();
        
        if (message.usesArrow)
        {
            // The button is pulled forward, and its ReturnButton is queued on MessageClosed, so
            // closing this message runs it after Increment and NextMessage.
            PullButton(message.buttonKey);
            MessageClosed += tutorialButtons[message.buttonKey].ReturnButton;
        }
        else
        {
            HideArrow();
        }
        // Per-message setup, such as opening the name field for main message 1, runs after the
        // popup layout has been set.
        SpecialActions(message.index);
    }

    public void NextMessage()
    {
        // A message without a follow-up ends the chain here by hiding the panel, whatever entries
        // remain in the array.
        if (!currentlyShownMessage.hasFollowUp)
        {
            Hide();
            return;
        }

        switch(currentlyShownMessage.section)
        {
            case TutorialSequence.Arena:
                break;
            case TutorialSequence.Main:
                // Example: closing main message 1 shows mainMessages[2] when it has a follow-up;
                // closing message 2 fails 2 < 2 and hides the panel.
                if (currentlyShownMessage.index < mainMessages.Length -1)
                {
                    ShowMessage(mainMessages[currentlyShownMessage.index + 1]);
                }
                else
                {
                    Hide();
                }
                break;
            case TutorialSequence.Match:
                if (currentlyShownMessage.index < matchMessages.Length -1)
                {
                    ShowMessage(matchMessages[currentlyShownMessage.index + 1]);
                }
                else
                {
                    Hide();
                }
                break;
            default:
                break;
        }
    }

    public void Increment()
    {
        // Only the main sequence keeps a counter; arena and match closes change nothing here.
        switch(currentlyShownMessage.section)
        {
            case TutorialSequence.Arena:
                break;
            case TutorialSequence.Main:
                currentTutorialStep++;
                KeychainPrefs.SetInt(DataKeys.TUTORIAL_MAIN_STEP,currentTutorialStep);
                // Example: closing the third main message on a fresh run moves the step from 2 to
                // 3, which equals mainMessages.Length, so the finished flag is stored and the
                // handlers are detached.
                if (currentTutorialStep >= mainMessages.Length)
                {
                    KeychainPrefs.SetInt(DataKeys.TUTORIAL_MAIN_FINISHED,1);
                    EndSequence();
                }
                break;
            case TutorialSequence.Match:
                break;
            default:
                break;
        }
    }

    public void EndSequence()
    {
        currentTutorialSequence = TutorialSequence.None;
        // CloseMessage invokes the delegate instance it read before the call, so detaching
        // handlers here during Increment still lets NextMessage run for that same close.
        MessageClosed -= Increment;
        MessageClosed -= NextMessage;
    }



    public void PullButton(int buttonId)
    {
        Transform buttonTransform = tutorialButtons[buttonId].buttonTransform;
        // The button moves under the popup's parent, and the z shift then applies to its local
        // position in that new parent's space.
        buttonTransform.parent = popupObject.transform.parent;
        buttonTransform.localPosition += new Vector3(0,0,-pullDistance);
        // Deactivating and reactivating the object runs its disable and enable callbacks again
        // after the move.
        buttonTransform.gameObject.SetActive(false);
        buttonTransform.gameObject.SetActive(true);
        PositionArrow(buttonId);
    }

    public void PositionArrow(int buttonKey)
    {
        arrow.gameObject.SetActive(true);
        // The arrow goes to the world position of that button's arrowPosition marker, not to the
        // button itself.
        arrow.position = tutorialButtons[buttonKey].arrowPosition.position;
    }

    public void HideArrow()
    {
        arrow.gameObject.SetActive(false);
    }

    public void CloseMessage()
    {
        // While the name prompt is open (step 1), an invalid name blocks the close entirely;
        // IsValidName has already shown the error dialog and reset the field.
        if(currentTutorialStep == 1 && !IsValidName(nameInput.label.text))
        {
            return;
        }

        // Close actions run before MessageClosed, so message 1 saves the name before Increment
        // moves on, and message 2 starts the match before the chain ends.
        SpecialCloseActions(currentlyShownMessage.index);
        if (MessageClosed != null)
        {
            MessageClosed();
        }
    }

    public void CheckForTutorialProgress()
    {
        if (ignoreTutorial)
        {
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_MAIN_FINISHED,1);
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_ARENA_FINISHED,1);
            currentTutorialSequence = TutorialSequence.None;
            return;
        }

        // A started but unfinished main tutorial resumes through the checkpoint; otherwise
        // MainSequence starts it fresh if it never began and does nothing if it is finished.
        if (KeychainPrefs.HasKey(DataKeys.TUTORIAL_MAIN_STARTED) && !KeychainPrefs.HasKey(DataKeys.TUTORIAL_MAIN_FINISHED))
        {
            MainSequenceCheckpoint();
        }
        else
        {
            MainSequence();
        }
    }

    public void MainSequenceCheckpoint()
    {
        // Any saved step up to 2 restarts from the first message, because SkipToStep reaches
        // MainSequence's resume branch while STARTED exists and FINISHED does not; a step of 3 or
        // more marks the tutorial finished without showing anything.
        currentTutorialStep = KeychainPrefs.GetInt(DataKeys.TUTORIAL_MAIN_STEP);
        
        if (currentTutorialStep == mainMessages.Length)
        {
            // At step 3, the handlers are detached here, and the else branch below also stores the
            // finished flag.
            EndSequence();
        }

        if (currentTutorialStep <= 2)
        {
            SkipToStep(0);
        }
        
        else
        {
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_MAIN_FINISHED,1);
        }
    }

    private void SkipToStep(int step)
    {
        currentTutorialStep = step;
        MainSequence();
    }

    private void OnNameSubmit()
    {
        // Invalid input leaves the prompt open with the placeholder text restored.
        if(IsValidName(nameInput.label.text))
        {
            CloseMessage();
        }
        else
        {
            nameInput.label.text = "ENTER NAME";
        }
    }

    public bool IsValidName(string attemptedName)
    {
        // The attempt is upper-cased and compared exactly with each entry; this check runs before
        // the length check.
        foreach(string name in GameConstants.illegalNames)
        {
            if(attemptedName.ToUpper() == name)
            {
                NewGenericDialog.instance.ShowOk("Invalid Name","That name is not valid.",string.Empty,null);
                nameInput.label.text = "ENTER NAME";
                return false;
            }
        }

        // The length check runs before the first-character check, so attemptedName[0] is never
        // read from an empty string. Example: "BOB" fails here with length 3.
        if(attemptedName.Length < 4)
        {
            NewGenericDialog.instance.ShowOk("Too Short!","Name must be at least 4 characters long.",string.Empty,null);
            nameInput.label.text = "ENTER NAME";
            return false;
        }

        string space = " ";
        // Only a leading space is rejected; trailing spaces and other whitespace characters pass.
        if(attemptedName[0] == space[0])
        {
            NewGenericDialog.instance.ShowOk("Invalid Character!","Cannot start name with a space.",string.Empty,null);
            nameInput.label.text = "ENTER NAME";
            return false;
        }

        return true;
    }

    //SEQUENCE OPTIONS
    private void SpecialActions(int messageIndex)
    {
        // Branches on currentTutorialSequence rather than on the message's own section.
        switch(currentTutorialSequence)
        {
            case TutorialSequence.Arena:
                break;
            case TutorialSequence.Main:
                if (messageIndex == 1)
                {
                    // The field is reset to the placeholder each time message 1 is shown.
                    nameInput.text = "ENTER NAME";
                    nameInput.gameObject.SetActive(true);
                }
                break;
            case TutorialSequence.Match:
                break;
            default:
                break;
        }
    }

    private void SpecialCloseActions(int messageIndex)
    {
        switch(currentTutorialSequence)
        {
            case TutorialSequence.Arena:
                break;
            case TutorialSequence.Main:
                if (messageIndex == 1)
                {
                    // The name is saved upper-cased, while the greeting below uses the label text
                    // as typed; ShowMessage upper-cases the greeting anyway when message 2
                    // appears. Rewriting mainMessages[2] keeps the greeting for the life of this
                    // component.
                    string name = nameInput.label.text.ToUpper();
                    KeychainPrefs.SetString(SinglePlayerConstants.CURRENT_PLAYER_NAME,name);
                    NewMainMenu.instance.UpdateProfile();
                    nameInput.gameObject.SetActive(false);
                    mainMessages[2].body = "Greetings " + nameInput.label.text + "!\n\nLet's try playing a match!";
                }
                else if(messageIndex == 2)
                {
                    // Closing message 2 hands off to the tutorial match: this panel and the main
                    // menu are hidden, and the game coroutine is started on the main menu's
                    // component, so it belongs to that component rather than to this panel.
                    Hide();
                    GameEvents.PlayerLeveledUp();
                    NewMainMenu.instance.Hide();
                    NewMainMenu.instance.StartCoroutine(NewMainMenu.instance.StartTutorialGame());
                    KeychainPrefs.SetInt("ScndVst",1);
                }
                break;
            case TutorialSequence.Match:
                break;
            default:
                break;
        }
    }
}

/*
 * Drives an event panel in two sizes, small and full-screen, each registered per event key in
 * static dictionaries so the static entry points can find the right instance. ShowEventIfAvailable
 * fetches the relevant event from EventsManager and passes it to a panel's Show, which resets the
 * views and calls SetupEvent to fill labels, sliders and prize icons from the player's personal
 * count and from the worldwide count against the target. Personal milestones are four parallel
 * threshold, amount and type entries, and GetPrizeLevel records the reached ones in KeychainPrefs.
 * CheckForPrizes and then CheckGlobalReward show dialogs, award currency or packs, and run
 * onContinue at the end. Update ticks the countdown and asks for an event refresh once time runs
 * out.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EventPanel : NewPanelParent
{
    /// <summary>
    /// Reset and replayed forward on every Show, so the panel animates in each time it is shown or
    /// switched between global and personal.
    /// </summary>
    public TweenPosition eventsTween;
    /// <summary>
    /// Chooses which registry Awake adds this panel to, and switches SetupEvent, TimeLeftString and
    /// CloseRoutine between their full-screen and small-panel behaviour.
    /// </summary>
    public bool isFullScreen = false;
    public GameObject globalStuff;
    public GameObject personalStuff;
    public GameObject eventActiveView;
    public GameObject eventComingView;
    public GameObject eventOverView;

    public UIButton globalButton;
    public UIButton localButton;

    public UILabel timeLeftTitle;
    public UILabel timeLeftLabel;

    public UILabel eventLabel;
    public UILabel progressLabel;
    public UISlider progressSlider;
    public UILabel fullPersonalBody;

    public GameObject globalPrizeGroup;
    public GameObject globalFailGroup;

    public UILabel globalPrizeLabel;
    public UILabel globalTitleLabel;
    public UILabel globalProgressLabel;
    public UISlider globalProgressSlider;
    public UISlicedSprite globalProgressFill;
    public UISprite globalRewardSprite;
    public GameObject globalLockIcon;
    public GameObject[] globalLockIcons;

    public UILabel prize1Label;
    public GameObject prize1Sprite;
    public UILabel prize2Label;
    public GameObject prize2Sprite;
    public UILabel prize3Label;
    public GameObject prize3Sprite;
    public UILabel prize4Label;
    public GameObject prize4Sprite;

    public ParticleSystem[] fireworks;

    private BSEvent currentEvent;
    private EventStatus eventStatus;

    private bool isShowingGlobal = false;
    /// <summary>
    /// Set on the full-screen instance by CheckGlobalReward when a global win is found, and cleared
    /// after the fireworks play once in SetupEvent.
    /// </summary>
    private bool shouldShowFireworks = false;

    /// <summary>
    /// When set, Show and RefreshEvents return early unless this panel is showing or about to show.
    /// </summary>
    public NewPanelParent requiredToBeShowingPanel = null;
    /// <summary>
    /// Only the full-screen panel uses this in CloseRoutine, and only as a fallback when the event
    /// key is neither the dust nor the battle event.
    /// </summary>
    public NewPanelParent showWhenClosed = null;

    private TimeSpan remain;

    public delegate void GlobalVisited();
    /// <summary>
    /// Starts as an empty lambda, so callers can invoke it without a null check.
    /// </summary>
    public GlobalVisited OnGlobalVisited = () => {};

    /// <summary>
    /// Registry key for this panel. It is read in Awake, so it must be set before then, for example
    /// in the inspector.
    /// </summary>
    public string eventKey = DataKeys.EVENT_ARENA_ID;

    /// <summary>
    /// These three arrays are parallel: index i holds prize level i+1, as used by GetPrizeLevel and
    /// CheckForPrizes. Indices 0 to 3 are read directly, so each array needs at least four entries.
    /// </summary>
    public int[] prizeThresholds = { 5, 14, 28, 50 };
    public int[] prizeAmounts = { 100, 200, 100, 5 };
    public CurrencyType[] prizeTypes = { CurrencyType.Coins, CurrencyType.Coins, CurrencyType.EnchantDust, CurrencyType.Gems };

    /// <summary>
    /// Global reward, read from the small instance for the event key when CheckGlobalReward awards
    /// it.
    /// </summary>
    public CurrencyType globalPrizeType = CurrencyType.Gems;
    public int globalPrizeAmount = 15;

    string evtThreshParam = "PrsnlThresh"; // {eventUuid}"+evtThreshParam+{thresholdindex} = 1 for awarded thresholds
    string UNLOCKED_KEY_SUFFIX = "EvUnlckd"; // key string of {eventUuid}{UNLOCKED_KEY_SUFFIX}

    /// <summary>
    /// Shown only by UpdateGlobalUnlockedBadge, while the global view is reachable but has not been
    /// opened yet.
    /// </summary>
    public GameObject globalUnlockedBadge;

    /// <summary>
    /// Keeps TimeLeftString to one scheduled Refresh per Show. Update calls TimeLeftString every
    /// frame, so without it a refresh would be scheduled every frame once time runs out.
    /// </summary>
    bool switchInvoked = false;

    /// <summary>
    /// Label text as authored, captured in Awake before SetupEvent replaces "XXX" in it. Keeping
    /// the originals lets the placeholder be filled again on later shows.
    /// </summary>
    private string globalTitleTemplate = null;
    private string fullPersonalTemplate = null;

    /// <summary>
    /// Panels registered by event key, one dictionary per size. Awake fills them, and any path that
    /// reads thresholds or prizes uses instancesSmall.
    /// </summary>
    public static Dictionary<string, EventPanel> instancesSmall = new Dictionary<string, EventPanel>();
    public static Dictionary<string, EventPanel> instancesFull = new Dictionary<string, EventPanel>();

    /// <summary>
    /// Captures the templates first, then registers this panel. Awake runs before any Show can
    /// overwrite the label text.
    /// </summary>
    void Awake()
    {
        if (globalTitleLabel != null)
        {
            globalTitleTemplate = globalTitleLabel.text;
        }
        if (fullPersonalBody != null)
        {
            fullPersonalTemplate = fullPersonalBody.text;
        }

        Dictionary<string, EventPanel> instances = instancesSmall;
        if (isFullScreen)
        {
            instances = instancesFull;
        }

        // A second panel with the same key and size replaces the first, so the last one awakened
        // wins.
        if (instances.ContainsKey(eventKey))
        {
            Debug.LogWarning("Already had an event panel for eventkey " + eventKey);
            instances[eventKey] = this;
        }
        else
        {
            instances.Add(eventKey, this);
        }
    }

    /// <summary>
    /// Once events are loaded, each panel re-shows itself through RefreshEvents. It subscribes in
    /// Start because EventsManager.instance is used here.
    /// </summary>
    void Start()
    {
        EventsManager.instance.OnEventsLoaded += RefreshEvents;
    }

    /// <summary>
    /// Static entry point. It picks the registry by size, gets the current event for the key, then
    /// sets status and global mode on the panel before calling Show.
    /// </summary>
    public static void ShowEventIfAvailable(string eventKey, bool showFull = false, bool showGlobal = false) 
    {
        Dictionary<string, EventPanel> instances = instancesSmall;
        if (showFull)
        {
            instances = instancesFull;
        }

        BSEvent currEvent = EventsManager.instance.GetRelevantEvent(eventKey);
        if (currEvent != null)
        {
            if (showFull && showGlobal) // always recheck prizes when opening the fullscreen version
            {
                CheckForPrizes(true, null);
            }

            // For a future event, if the start time has already passed, for example 0 or -3
            // seconds left, the stale data is refreshed instead of showing a countdown.
            if (currEvent.status == EventStatus.Future)
            {
                TimeSpan remain = EventsManager.instance.ActualTimeLeft(currEvent.secondsToStart, currEvent.timeFetched);
                if (remain.TotalSeconds <= 0f)
                {
                    Debug.LogError("[EventPanel] - found future event that is already started!");

                    // refresh events here, and don't show this event
                    EventsManager.instance.RefreshEvents();
                    return;
                }
            }

            // Expects a panel of the requested size registered for this key; the dictionary
            // indexer throws otherwise.
            EventPanel panel = instances[eventKey];
            panel.eventStatus = currEvent.status;
            panel.isShowingGlobal = showGlobal;
            panel.Show(currEvent); 
        }
        else
        {
            Debug.LogError("[EventPanel] - no event found from the server");
        }
    }

    // if there was a prize, the callback will be invoked after the user has clicked Okay to the notif
    public static void CheckForPrizes(bool includeGlobal, Action onContinue, bool onlyRefreshIfReward = false)
    {
        // GetPlayerPrize returns the event key with a pending personal prize, or null, and sets
        // the 1-based level.
        int prizeLevel = -1;
        string pendingRwdEvntKey = EventsManager.instance.GetPlayerPrize(out prizeLevel);
        if (pendingRwdEvntKey != null)
        {
            // The level maps to index level-1. With the default arrays, level 2 gives
            // prizeAmounts[1] = 200 and prizeTypes[1] = Coins.
            int prizeAmt = instancesSmall[pendingRwdEvntKey].prizeAmounts[prizeLevel - 1];
            CurrencyType currType = instancesSmall[pendingRwdEvntKey].prizeTypes[prizeLevel - 1];
            Debug.LogError("[EventPanel] - found a pending prize for key " + pendingRwdEvntKey + " with prize level = " + prizeLevel + ", prize amt " + prizeAmt + " " + currType);
            // The award runs only in the dialog callback, after the player confirms. The callback
            // then marks the prize awarded, un-views the event, saves, and either goes on to the
            // global check or runs onContinue.
            ReallyGenericDialog.Show(DialogType.EventPrize, null, null, () =>               
                {
                    Debug.LogError("[EventPanel] - award prizE!!!!!!");

                    if (currType == CurrencyType.BasicPack)
                    {
                        NewPackRewardPanel.Instance.GiveAndShowRewardPacks(CardPackGenerator.PackType.BasicPack_4, prizeAmt);
                    }
                    else if (currType == CurrencyType.RarePack)
                    {
                        NewPackRewardPanel.Instance.GiveAndShowRewardPacks(CardPackGenerator.PackType.RarePack_4, prizeAmt);
                    }
                    else
                    {
                        InventoryManager.Instance.AwardCurrency(currType, InventoryManager.CurrencyAwardType.Earned, prizeAmt);
                    }
                    // Marking and saving right after the award keeps the same pending prize from
                    // being offered again.
                    EventsManager.instance.MarkPersonalPrizeAwarded();
                    EventsManager.instance.UnViewEvent(pendingRwdEvntKey);
                     
                    KeychainPrefs.Save();

                    if (includeGlobal)
                    {
                        CheckGlobalReward(onContinue);
                    }
                    else
                    {
                        if (onContinue != null)
                        {
                            onContinue();
                        }
                    }
                }
            );
            // Dialog content is filled after Show, through the EventPrizeDialog singleton.
            EventPrizeDialog.instance.Setup(currType, prizeAmt, prizeLevel);
        }
        else
        {
            // No personal prize pending. The global check still runs if requested. Otherwise
            // onContinue runs, unless onlyRefreshIfReward asks for it to run only when a reward
            // was shown.
            if (includeGlobal)
            {
                CheckGlobalReward(onContinue);
            } 
            else if (!onlyRefreshIfReward && onContinue != null)
            {
                onContinue();
            }
        }
    }

    /// <summary>
    /// Looks up the last event with an unviewed global result. Result 1 awards the global prize, 0
    /// shows a failure notice, and any other value or no event goes straight to onContinue.
    /// </summary>
    static void CheckGlobalReward(Action onContinue)
    {
        // then check for global reward
        int globalRes = -1;
        BSEvent lastEvent = EventsManager.instance.GetGlobalPendingPrizeEventUuid(out globalRes);
        if (lastEvent != null)
        {
            // Result 1: the global goal was reached. Amount and type come from the small instance,
            // and the full-screen instance is flagged for fireworks on its next SetupEvent.
            if (globalRes == 1)
            {
                Debug.LogError("[EventPanel] - event had result 1");
                int prizeAmt = instancesSmall[lastEvent.eventKey].globalPrizeAmount;
                CurrencyType currType = instancesSmall[lastEvent.eventKey].globalPrizeType;

                instancesFull[lastEvent.eventKey].shouldShowFireworks = true;

                string moreText = null;
                if (currType == CurrencyType.BasicPack)
                {
                    moreText = "You've received a basic pack!";
                }
                else if (currType == CurrencyType.RarePack)
                {
                    moreText = "You've received a rare pack!";
                }

                Debug.LogError("[EventPanel] - CheckGlobalReward found pending GLOBAL prize " + prizeAmt + " " + currType);
                // The reward is given only inside the dialog callback. The packs go to
                // NewPackRewardPanel; other types become currency awards.
                NewGenericDialog.instance.ShowCurrencyAward("Global Reward Unlocked!", prizeAmt, currType, () => 
                    { 
                        if (currType == CurrencyType.BasicPack)
                        {
                            NewPackRewardPanel.Instance.GiveAndShowRewardPacks(CardPackGenerator.PackType.BasicPack_4, prizeAmt);
                        }
                        else if (currType == CurrencyType.RarePack)
                        {
                            NewPackRewardPanel.Instance.GiveAndShowRewardPacks(CardPackGenerator.PackType.RarePack_4, prizeAmt);
                        }
                        else
                        {
                            // give the reward
                            InventoryManager.Instance.AwardCurrency(currType, InventoryManager.CurrencyAwardType.Earned, prizeAmt); 
                        }

                        // mark reward as consumed
                        Debug.LogError("[EventPanel] - CheckGlobalReward - mark global reward as consumed!");
                        // Marking the result viewed with success true keeps this global prize from
                        // being offered again on later checks.
                        EventsManager.instance.MarkGlobalEventResultViewed(lastEvent.eventKey, lastEvent.eventUuid, true);
                        // finish
                        KeychainPrefs.Save();
                        if (onContinue != null)
                        {
                            onContinue();
                        }

                        // Runs after onContinue so that listeners are told once the global result
                        // has been handled.
                        instancesFull[lastEvent.eventKey].OnGlobalVisited();                    
                    }
                , moreText);
            }
            else if (globalRes == 0)
            {
                Debug.LogError("[EventPanel] - event had result 0");
                // Result 0: the goal was missed. Unlike the success path, the result is marked
                // viewed and OnGlobalVisited fires right away, without waiting for the player to
                // press OK.
                NewGenericDialog.instance.ShowOk("Global Event Failed", "Global event goal was not reached, get more friends to help you next time!", "OK", () =>
                    { 
                        if (onContinue != null)
                        {
                            onContinue();
                        }
                    }
                , false, false, false);
                EventsManager.instance.MarkGlobalEventResultViewed(lastEvent.eventKey, lastEvent.eventUuid, false);

                instancesFull[lastEvent.eventKey].OnGlobalVisited();
            }
            else
            {
                // Any other result value shows nothing and only continues.
                Debug.LogError("[EventPanel] - event had result " + globalRes);
                if (onContinue != null)
                {
                    onContinue();
                }

            }
        }
        else
        {
            // No event has a pending global result.
            Debug.LogError("[EventPanel] - CheckGlobalReward - no global prize pending");

            // must not be any notification
            if (onContinue != null)
            {
                onContinue();
            }
        }
    }

    /// <summary>
    /// Static lookup that routes to the small panel registered for the key, since only
    /// instancesSmall is used here.
    /// </summary>
    public static int GetPrizeLevel(string evKey, string eventUuid, int amount)
    {
        return instancesSmall[evKey].GetPrizeLevel(eventUuid, amount);
    }

    /// <summary>
    /// Returns the lowest milestone that is reached but not yet recorded, records it in
    /// KeychainPrefs, and returns at most one level per call. Zero means none.
    /// </summary>
    int GetPrizeLevel(string eventUuid, int amount)
    {
        Debug.LogError("Event key: " + eventKey + ", amount of stuff: " + amount);
        // check if we've already found a prize for this event thing
        Debug.LogError("Threshold 1 already awarded: " + KeychainPrefs.GetInt(eventUuid + evtThreshParam + 1, 0));
        Debug.LogError("Threshold 2 already awarded: " + KeychainPrefs.GetInt(eventUuid + evtThreshParam + 2, 0));
        Debug.LogError("Threshold 3 already awarded: " + KeychainPrefs.GetInt(eventUuid + evtThreshParam + 3, 0));
        Debug.LogError("Threshold 4 already awarded: " + KeychainPrefs.GetInt(eventUuid + evtThreshParam + 4, 0));

        // Example with the default thresholds and an amount of 15 and no keys set: the first call
        // records level 1 and returns 1. A second call skips it because its key exists, finds 15
        // >= 14, and returns 2. A third call returns 0 because 15 < 28.
        if (!KeychainPrefs.HasKey(eventUuid + evtThreshParam + 1) && amount >= prizeThresholds[0])
        {
            KeychainPrefs.SetInt(eventUuid + evtThreshParam + 1, 1);
            return 1;
        }

        if (!KeychainPrefs.HasKey(eventUuid + evtThreshParam + 2) && amount >= prizeThresholds[1])
        {
            KeychainPrefs.SetInt(eventUuid + evtThreshParam + 2, 1);
            return 2;
        }

        if (!KeychainPrefs.HasKey(eventUuid + evtThreshParam + 3) && amount >= prizeThresholds[2])
        {
            KeychainPrefs.SetInt(eventUuid + evtThreshParam + 3, 1);
            return 3;
        }

        if (!KeychainPrefs.HasKey(eventUuid + evtThreshParam + 4) && amount >= prizeThresholds[3])
        {
            KeychainPrefs.SetInt(eventUuid + evtThreshParam + 4, 1);
            return 4;
        }

        return 0;
    }

    /// <summary>
    /// Returns the first threshold value, 5 with the defaults, not a level number.
    /// </summary>
    public static int GetFirstPrizeLevel(string evKey)
    {
        return instancesSmall[evKey].prizeThresholds[0];
    }

    /// <summary>
    /// Closes only the small panel for the key, and only if one is registered.
    /// </summary>
    public static void HideEvent(string eventKey)
    {
        Debug.LogError("[EventPanel] -  HideEvent " + eventKey);
        if (instancesSmall.ContainsKey(eventKey))
        {
            instancesSmall[eventKey].CloseEventPanel();
        }
    }

    /// <summary>
    /// Remembers the event and clears switchInvoked even when the early return below skips showing.
    /// The views are cleared, the panel is shown and tweened in, SetupEvent fills the content, and
    /// then the one view matching the event status is switched on.
    /// </summary>
    void Show(BSEvent currEvent)
    {
        Debug.LogError("Show Event " + currEvent.eventUuid);

        currentEvent = currEvent;
        switchInvoked = false;

        if (requiredToBeShowingPanel != null && !requiredToBeShowingPanel.isShowing && !requiredToBeShowingPanel.willShow)
        {
            return;
        }

        if (eventOverView != null)
        {
            eventOverView.SetActive(false);
        }
        if (eventActiveView != null)
        {
            eventActiveView.SetActive(false);
        }
        if (eventComingView != null)
        {
            eventComingView.SetActive(false);
        }

        // Registers CloseEventPanel as the handler for the back button while this popup is up.
        BackButtonManager.Instance.OnPopupBackButtonPressed(CloseEventPanel);

        eventsTween.Reset();
        Show(false);
        eventsTween.Play(true);

        // SetupEvent runs before the status switch, but it already reads currentEvent, which was
        // assigned above.
        SetupEvent();

        // Both ended states share eventOverView. SetupEvent shows the difference between them in
        // the global section.
        switch (currEvent.status)
        {
        case EventStatus.Active:
            if (eventActiveView != null)
            {
                eventActiveView.SetActive(true);
            }
            break;
        case EventStatus.EndedFailed:
            if (eventOverView != null)
            {
                eventOverView.SetActive(true);
            }
            break;
        case EventStatus.EndedSuccess:
            if (eventOverView != null)
            {
                eventOverView.SetActive(true);
            }
            break;
        case EventStatus.Future:
            if (eventComingView != null)
            {
                eventComingView.SetActive(true);
            }
            break;
        }
    }

    /// <summary>
    /// Handler for OnEventsLoaded. A full-screen panel re-shows only if it is already showing,
    /// while a small panel always re-shows with its current global mode.
    /// </summary>
    public void RefreshEvents()
    {
        if (requiredToBeShowingPanel != null && !requiredToBeShowingPanel.isShowing && !requiredToBeShowingPanel.willShow)
        {
            return;
        }

        if (isFullScreen && isShowing)
        {
            ShowEventIfAvailable(eventKey, isFullScreen, isShowingGlobal);
        }
        else if (!isFullScreen)
        {
            ShowEventIfAvailable(eventKey, isFullScreen, isShowingGlobal);
        }
    }

    /// <summary>
    /// Builds the whole panel from currentEvent. It sets the tab buttons, resets the prize icons
    /// and the global section to a locked look, and then applies the state that depends on status.
    /// With the default arrays, all personal thresholds come from the small panel for the event
    /// key, even on the full-screen panel.
    /// </summary>
    void SetupEvent()
    {
        // The player's own progress count for this event, used for the personal slider and the
        // milestones.
        int currProg = EventsManager.instance.GetPlayerCount(currentEvent);

        if (isFullScreen)
        {
            if (globalButton != null)
            {
                globalButton.gameObject.SetActive(true);
            }
            if (localButton != null)
            {
                localButton.gameObject.SetActive(true);
            }

            // The full-screen panel shows both tab buttons and disables the one for the side
            // already displayed.
            if (isShowingGlobal)
            {
                if (globalStuff != null)
                {
                    globalStuff.SetActive(true);
                }
                if (personalStuff != null)
                {
                    personalStuff.SetActive(false);
                }
                globalButton.isEnabled = false;
                localButton.isEnabled = true;
            }
            else
            {
                if (globalStuff != null)
                {
                    globalStuff.SetActive(false);
                }
                if (personalStuff != null)
                {
                    personalStuff.SetActive(true);
                }
                globalButton.isEnabled = true;
                localButton.isEnabled = false;
            }
        }
        else
        {
            // The small panel shows only the button that switches to the other side.
            if (isShowingGlobal)
            {
                // small panel, showing global stuff only
                if (globalButton != null)
                {
                    globalButton.gameObject.SetActive(false);
                }
                if (localButton != null)
                {
                    localButton.gameObject.SetActive(true);
                }
            }
            else
            {
                // small panel, showing personal stuff
                if (globalButton != null)
                {
                    globalButton.gameObject.SetActive(true);
                }
                if (localButton != null)
                {
                    localButton.gameObject.SetActive(false);
                }
            }
        }

        // Global lock icons disappear once the player reaches the first milestone. ShowGlobal uses
        // the same rule to allow the global view.
        bool hideLocks = EventsManager.instance.GetPlayerCount(currentEvent) >= instancesSmall[currentEvent.eventKey].prizeThresholds[0];
        foreach (GameObject go in globalLockIcons)
        {
            go.SetActive(!hideLocks);
        }

        // Every prize starts as a label. The milestone cascade below swaps in the sprite for each
        // reached threshold.
        prize1Label.gameObject.SetActive(true);
        prize1Sprite.gameObject.SetActive(false);
        prize2Label.gameObject.SetActive(true);
        prize2Sprite.gameObject.SetActive(false);
        prize3Label.gameObject.SetActive(true);
        prize3Sprite.gameObject.SetActive(false);
        prize4Label.gameObject.SetActive(true);
        prize4Sprite.gameObject.SetActive(false);

        // The personal slider is scaled to the last threshold. A count of 14 with a last threshold
        // of 50 gives 0.28, and counts above 50 give a value above 1.
        progressSlider.sliderValue = (float)currProg / instancesSmall[currentEvent.eventKey].prizeThresholds[3];

        if (globalPrizeLabel != null)
        {
            globalPrizeLabel.text = globalPrizeAmount.ToString();
        }

        // Default locked look for the global section. It is undone below when count reaches
        // target.
        if (globalProgressFill != null)
        {
            globalProgressFill.color = Color.red;
        }

        if (globalLockIcon != null)
        {
            globalLockIcon.SetActive(true);
        }

        if (globalRewardSprite != null)
        {
            globalRewardSprite.color = new Color(1f, 1f, 1f, 0.5f);
        }

        if (globalFailGroup != null)
        {
            globalFailGroup.SetActive(false);
        }
        
        if (globalPrizeGroup != null)
        {
            globalPrizeGroup.SetActive(true);
            
        }

        if (globalProgressSlider != null)
        {
            // The worldwide count divided by the target. A float cast keeps 300 / 1000 at 0.3
            // instead of integer 0.
            globalProgressSlider.sliderValue = (float)currentEvent.count / currentEvent.target;
        }

        if (globalProgressLabel != null)
        {
            globalProgressLabel.text = currentEvent.count + "\nworld wide";
        }

        if (currentEvent.count >= currentEvent.target)
        {
            if (globalProgressFill != null)
            {
                globalProgressFill.color = Color.green;
            }

            if (globalLockIcon != null)
            {
                globalLockIcon.SetActive(false);
            }

            if (globalRewardSprite != null)
            {
                globalRewardSprite.color = new Color(1f, 1f, 1f);
            }
        }

        // The active state fills "XXX" in both templates with the formatted target. When the goal
        // is met, the global title is overwritten.
        if (currentEvent.status == EventStatus.Active)
        {
            timeLeftTitle.text = "Time Remaining";
            
            if (fullPersonalBody != null)
            {
                string fp = fullPersonalTemplate;
                fp = fp.Replace("XXX", UtilScript.FormatNumber(currentEvent.target));
                fullPersonalBody.text = fp;
            }
            
            if (globalTitleLabel != null)
            {
                string gp = globalTitleTemplate;
                gp = gp.Replace("XXX", UtilScript.FormatNumber(currentEvent.target));
                globalTitleLabel.text = gp;
            }

            if (currentEvent.count >= currentEvent.target)
            {
                if (globalTitleLabel != null)
                {
                    globalTitleLabel.text = "Goal reached!";
                }                
            }

            // Only opening the full-screen panel counts as viewing the event.
            if (isFullScreen)
            {
                EventsManager.instance.UserViewedEvent(currentEvent);
            }
            // Each reached threshold swaps its prize to a sprite and moves the label to the next
            // threshold. With the defaults and a count of 20, prizes 1 and 2 show sprites and the
            // label reads "Next Reward: 20 / 28". A count of 50 or more ends at "DONE!".
            if (!isShowingGlobal)
            {
                progressLabel.text = "Next Reward: " + currProg + " / " + instancesSmall[currentEvent.eventKey].prizeThresholds[0];
                if (currProg >= instancesSmall[currentEvent.eventKey].prizeThresholds[0])
                {
                    prize1Label.gameObject.SetActive(false);
                    prize1Sprite.gameObject.SetActive(true);
                    if (!isShowingGlobal)
                    {
                        progressLabel.text = "Next Reward: " + currProg + " / " + instancesSmall[currentEvent.eventKey].prizeThresholds[1];
                    }
                }

                if (currProg >= instancesSmall[currentEvent.eventKey].prizeThresholds[1])
                {
                    prize2Label.gameObject.SetActive(false);
                    prize2Sprite.gameObject.SetActive(true);
                    if (!isShowingGlobal)
                    {
                        progressLabel.text = "Next Reward: " + currProg + " / " + instancesSmall[currentEvent.eventKey].prizeThresholds[2];
                    }
                }

                if (currProg >= instancesSmall[currentEvent.eventKey].prizeThresholds[2])
                {
                    prize3Label.gameObject.SetActive(false);
                    prize3Sprite.gameObject.SetActive(true);
                    if (!isShowingGlobal)
                    {
                        progressLabel.text = "Next Reward: " + currProg + " / " + instancesSmall[currentEvent.eventKey].prizeThresholds[3];
                    }
                }

                if (currProg >= instancesSmall[currentEvent.eventKey].prizeThresholds[3])
                {
                    prize4Label.gameObject.SetActive(false);
                    prize4Sprite.gameObject.SetActive(true);
                    if (!isShowingGlobal)
                    {
                        progressLabel.text = "DONE!";
                    }
                }
            }
            else
            {
                Debug.LogError("[EventPanel] - showing global active, flag as user viewed");
                // Records that the active global view was opened. UpdateGlobalUnlockedBadge then
                // hides the badge for this event.
                KeychainPrefs.SetInt(currentEvent.eventUuid + UNLOCKED_KEY_SUFFIX, 1);

                progressLabel.text = "Next Reward: " + currentEvent.count + " / " + currentEvent.target;
            }
        }
        else if (currentEvent.status == EventStatus.Future)
        {
            // A future event has no progress to show, so the progress texts and the global slider
            // are cleared. Only the countdown title changes.
            Debug.LogError("Is a future event, clear out progress");
            progressLabel.text = string.Empty;

            if (globalTitleLabel != null)
            {
                globalTitleLabel.text = "Details pending...";
            }

            if (globalProgressLabel != null)
            {
                globalProgressLabel.text = string.Empty;
            }

            if (globalProgressSlider != null)
            {
                globalProgressSlider.sliderValue = 0f;
            }

            if (isFullScreen)
            {
                timeLeftTitle.text = "New Event Starts In";
            }
            else
            {
                timeLeftTitle.text = "Starts In";
            }
        }
        else
        {
            // The remaining statuses are the two ended ones. Update stops refreshing the time for
            // them, so the zero-time text set here stays.
            if (isFullScreen)
            {
                timeLeftTitle.text = "Time Remaining";
                timeLeftLabel.text = "Time Remaining: 0 Days 0 Hours";
            }
            else
            {
                timeLeftTitle.text = "Time Remaining";
                timeLeftLabel.text = "0 D 0 H";
            }

            // Success and failure differ only on the full-screen global view: a grey fill and the
            // fail group, or the prize group and "Goal reached!".
            if (isFullScreen && isShowingGlobal)
            {
                if (currentEvent.status == EventStatus.EndedFailed)
                {
                    if (globalProgressFill != null)
                    {
                        globalProgressFill.color = Color.gray;
                    }
                    if (globalFailGroup != null)
                    {
                        globalFailGroup.SetActive(true);
                    }

                    if (globalPrizeGroup != null)
                    {
                        globalPrizeGroup.SetActive(false);
                    }

                    if (globalTitleLabel != null)
                    {
                        globalTitleLabel.text = "Goal not reached!";
                    }
                }
                else
                {
                    if (globalFailGroup != null)
                    {
                        globalFailGroup.SetActive(false);
                    }

                    if (globalPrizeGroup != null)
                    {
                        globalPrizeGroup.SetActive(true);
                    }

                    if (globalTitleLabel != null)
                    {
                        globalTitleLabel.text = "Goal reached!";
                    }
                }
            }
        }

        // Fireworks play once. The flag is cleared first, so later shows will not replay them.
        if (isFullScreen && shouldShowFireworks && fireworks != null && fireworks.Length > 0)
        {
            shouldShowFireworks = false;
            foreach (ParticleSystem system in fireworks)
            {
                if (system != null)
                {
                    system.Play();
                }
            }
        }

        // Showing the global side counts as a global visit on every setup, not only when a result
        // is handled.
        if (isShowingGlobal)
        {
            OnGlobalVisited();
        }

        UpdateGlobalUnlockedBadge();
    }

    /// <summary>
    /// Updates the countdown every frame while the panel is showing. Ended events are skipped so
    /// that their fixed text stays.
    /// </summary>
    void Update()
    {
        if (isShowing)
        {
            if (currentEvent != null && currentEvent.status != EventStatus.EndedFailed && currentEvent.status != EventStatus.EndedSuccess)
            {
                timeLeftLabel.text = TimeLeftString();
            }            
        }
    }

    /// <summary>
    /// Counts down to the start for future events and to the end otherwise. Full-screen text gets
    /// the title as a prefix, while the small panel gets the bare value.
    /// </summary>
    string TimeLeftString()
    {
        if (currentEvent.status == EventStatus.Future)
        {
            remain = EventsManager.instance.ActualTimeLeft(currentEvent.secondsToStart, currentEvent.timeFetched);
        }
        else
        {
            remain = EventsManager.instance.ActualTimeLeft(currentEvent.secondsRemaining, currentEvent.timeFetched);            
        }

        string pre = timeLeftTitle.text + ": ";
        if (!isFullScreen)
        {
            pre = string.Empty;
        }

        // More than 24 hours uses days and hours. For example, 2 days 1 hour reads "2 days, 1
        // hour" full-screen and "2 D 1 H" small.
        if (remain.TotalHours > 24)
        {
            if (isFullScreen)
            {
                return string.Format(pre + "{0:D1} day" + (remain.Days > 1 ? "s" : string.Empty) + ", {1:D1} hour" + (remain.Hours > 1 ? "s" : string.Empty) + string.Empty, remain.Days, remain.Hours);
            }
            else
            {
                return string.Format(pre + "{0:D1} D {1:D1} H", remain.Days, remain.Hours);
            }
        }
        else
        {
            // refresh events?
            if (remain.TotalSeconds < 1f && !switchInvoked)
            {
                // Under one second left, a single refresh is scheduled after a random 1.5 to 4
                // second delay.
                switchInvoked = true;
                // Invoke finds Refresh by its name as a string, so renaming that method would
                // silently stop the refresh.
                Invoke("Refresh", UnityEngine.Random.Range(1.5f, 4f)); 
            }

            // At zero or less the text stays at 0:00:00. Otherwise it is h:mm:ss, for example 1
            // hour 5 minutes 9 seconds reads "1:05:09".
            if (remain.TotalSeconds <= 0)
            {
                return string.Format(pre + "0:00:00");
            }
            else
            {
                return string.Format(pre + "{0:D1}:{1:D2}:{2:D2}", remain.Hours, remain.Minutes, remain.Seconds);
            }            
        }
    }

    /// <summary>
    /// Target of the Invoke in TimeLeftString. It asks EventsManager to reload this one event.
    /// </summary>
    void Refresh()
    {
        EventsManager.instance.RefreshEvent(currentEvent.eventUuid);
    }

    /// <summary>
    /// Switches to the global side only after the first milestone is reached; otherwise it explains
    /// the requirement and stays on the personal side. The full-screen panel checks for pending
    /// prizes first, then re-shows.
    /// </summary>
    public void ShowGlobal()
    {
        if (isShowingGlobal)
        {
            return;
        }

        // only let them go global if they've reached the first threshold
        if (EventsManager.instance.GetPlayerCount(currentEvent) < instancesSmall[currentEvent.eventKey].prizeThresholds[0])
        {
            Debug.LogError("[EventPanel] - " + currentEvent.eventUuid + " only had this count, not unlocking global: " + EventsManager.instance.GetPlayerCount(currentEvent));
            NewGenericDialog.instance.ShowOk("Unlock global event", "Reach the first milestone before you can join the community in a race for epic prizes!", "OK", null, false, false, false);
            return;
        }
        isShowingGlobal = true;

        if (isFullScreen)
        {
            CheckForPrizes(true, null);
        }

        Show(currentEvent);
    }

    /// <summary>
    /// Switches back to the personal side. It does nothing if that side is already shown.
    /// </summary>
    public void ShowLocal()
    {
        if (!isShowingGlobal)
        {
            return;
        }

        isShowingGlobal = false;
        Show(currentEvent);
    }

    /// <summary>
    /// Future events have no full-screen view, so the call is ignored for them.
    /// </summary>
    public void OpenFullScreen()
    {
        if (currentEvent.status != EventStatus.Future)
        {
            ShowEventIfAvailable(eventKey, true);
        }
    }

    /// <summary>
    /// StartCoroutine looks up CloseRoutine by name, so the method name and this string must match.
    /// </summary>
    public void CloseEventPanel()
    {
        StartCoroutine("CloseRoutine");
    }

    /// <summary>
    /// The full-screen panel first shows the screen behind it, then after 0.3 seconds reopens the
    /// small panel for the same event. Both sizes then hide this panel.
    /// </summary>
    private IEnumerator CloseRoutine()
    {
        if (isFullScreen)
        {
            // small icon only works after clicking off the full screen stuff and going back to main menu
            if (showWhenClosed != null)
            {
                // The main menu is hidden unless it is the screen to return to.
                if (showWhenClosed != NewMainMenu.instance && NewMainMenu.instance.isShowing)
                {
                    NewMainMenu.instance.Hide();
                }

                // The dust and battle events return to fixed screens, whatever showWhenClosed
                // holds.
                if (currentEvent.eventKey == DataKeys.EVENT_DUST_ID)
                {
                    NewCatalogueViewer.Instance.Show();
                }
                else if (currentEvent.eventKey == DataKeys.EVENT_BATTLE_ID)
                {
                    NewWorldSelectPanel.instance.Show();
                }
                else
                {
                    showWhenClosed.Show();
                }

                yield return new WaitForSeconds(0.3f);
            }
            // Reopens the small panel with default arguments, which means the personal view.
            ShowEventIfAvailable(currentEvent.eventKey);
        }

        Hide();
    }

    /// <summary>
    /// The badge shows only for an active event whose global view was not yet opened, once the
    /// player has reached the first milestone.
    /// </summary>
    void UpdateGlobalUnlockedBadge()
    {
        if (globalUnlockedBadge == null)
        {
            return;
        }

        globalUnlockedBadge.SetActive(false);
        if (currentEvent.status == EventStatus.Active && !KeychainPrefs.HasKey(currentEvent.eventUuid + UNLOCKED_KEY_SUFFIX) && EventsManager.instance.GetPlayerCount(currentEvent) >= instancesSmall[currentEvent.eventKey].prizeThresholds[0])
        {
            globalUnlockedBadge.SetActive(true);
        }
    }
}

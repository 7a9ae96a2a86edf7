/*
 * Runs a slot-machine style prize spinner. Prize assets are loaded once, and ParsePrizes
 * overwrites their weights, texts and the reward rates with server JSON. Each spin picks a
 * weighted prize and turns it into three reel outcomes that display it. Spin counts, free-spin
 * counts and the last-reward time live in KeychainPrefs, and GetSpinCount refreshes the cached
 * counters from there before reward and button decisions. Free spins accrue from network time on
 * three hourly tiers, and each tier can also build a local Android notification. Activate must set
 * the foreground flag before CalculateConsumables grants anything; a spin then runs StartSpin,
 * ReelSet.BeginSpin, FinishSpin and FinishSpinRoutine, which clears the spin guards.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;
using PropertyList;


public class SpinnerManager : MonoBehaviour
{
    #region fields

    /// <summary>
    /// Scene references set in the Inspector; StartSpin disables these buttons and EnableButtons
    /// re-enables them, with buyBucksButton and buyCurrencyButton checked for null so they may be
    /// left empty.
    /// </summary>
    public UIButton leaveButton;
    public UIButton spinButton;
    public UIButton noSpinButton;
    public UIButton buyBucksButton;
    public UIButton buyCurrencyButton;
    public UIButton prizeListingButton;
    public UIButton winAcceptanceButton;
    public ReelSet reelSet;
    public UILabel currencyCountLabel;
    public UILabel maxPrizeLabel;
    public UILabel freeSpinCountdownLabel;
    public UILabel spinsLeftLabel;
    public UILabel buySpinButtonLabel;
    /// <summary>
    /// Its VanillaMenuHandler becomes the current menu in ViewAvailablePrizes.
    /// </summary>
    public GameObject payoutDialog;
    public GameObject winDialog;
    /// <summary>
    /// Optional; hidden while the reels spin and shown again by ActivateSpinnerElements.
    /// </summary>
    public GameObject spinArrows;
    public UILabel prizeDescription;
    public ConsumableRinger ringer;
    /// <summary>
    /// Shown whenever network time comes back as DateTime.MinValue, hidden when a real time is
    /// available.
    /// </summary>
    public UILabel spinDisclaimerLabel;
    public SpinToWinLights spinToWinLights;
    /// <summary>
    /// PresentPrize plays the flare for value level 2 and the burst for level 3 and above.
    /// </summary>
    public ParticleSystem starFlareParticles;
    public ParticleSystem starBurstParticles;

    /// <summary>
    /// Set by Activate and cleared by Deactivate; while false, CalculateConsumables only reloads
    /// the counts.
    /// </summary>
    private bool		     isForeground;
    private FreeSpinEarnedDelegate  freeSpinEarnedDelegate;
    public delegate void SpinCountDelegate(int spinCount);
    private SpinCountDelegate	     spinCountDelegate;
    public  delegate void SpinerDeactivateDelegate();
    private SpinerDeactivateDelegate spinerDeactivateDelegate;

    /// <summary>
    /// Chosen by DeterminePrize and read by StartSpin, FinishSpinRoutine and PresentPrize; it is
    /// null until the first spin.
    /// </summary>
    private SpinPrize    	     winningPrize;
	
    /// <summary>
    /// Substituted on a non-first reel for multi-symbol wins, with a chance of 1 in the middle
    /// reel's symbol count.
    /// </summary>
    public ReelSymbol		     wildCard;
    /// <summary>
    /// Filled from the Prizes resources in Awake and then sorted; this order is the order
    /// DeterminePrize walks weights in.
    /// </summary>
    public List<SpinPrize>	     spinPrizes = new List<SpinPrize> ();

    /// <summary>
    /// Cached copies of stored values, refreshed by GetSpinCount; awards add to both spinCount and
    /// freeSpinCount.
    /// </summary>
    private int      freeSpinCount;
    private int      spinCount;
    private int      currencyCount;

    /// <summary>
    /// Threshold from 0 to 1 for a free-spin holder's roll; at 1.0 a roll in [0,1] never exceeds
    /// it, so consumables are always excluded.
    /// </summary>
    private double   trialProb = 1.0;

    // NOTIFICATIONS
    private int      freeSpinRate = 24;   // in hours
    private int      freeSpinAwarded = 1; // will award the user with this many consumables
    public delegate void FreeSpinEarnedDelegate();
    /// <summary>
    /// Do-not-disturb bounds from the server; only their time of day matters, since
    /// UpdateNotifications moves both onto each notification's date.
    /// </summary>
    private DateTime dndStart;
    private DateTime dndEnd;
    /// <summary>
    /// Cap tested before each reward: once freeSpinCount reaches it, RewardFreeSpin grants nothing
    /// and no notifications are built. A single award can still push the count past it.
    /// </summary>
    private int      maxFreeSpinsAwarded = 1;
    private string   notifyMessage = "You've earned a Free Spin";
    private string   maxPrizeDesc = "350 <";
    /// <summary>
    /// Server-set value exposed only through GetSpinlessPlays.
    /// </summary>
    private int 	 spinlessPlays = 3;
	/// <summary>
	/// Second and third reward tiers, every 5 and 14 days by default; all three tiers are replaced
	/// from the server meta.
	/// </summary>
	private int      freeSpinRate2 = 24*5;   // in hours
	private int      freeSpinAwarded2 = 3; // will award the user with this many consumables
    private string   notifyMessage2 = "You've earned three free spins";
	private int      freeSpinRate3 = 24*14;   // in hours
	private int      freeSpinAwarded3 = 5; // will award the user with this many consumables
    private string   notifyMessage3 = "You've earned five free spins";
    /// <summary>
    /// One pending notification per tier, built by UpdateNotifications and set to null before each
    /// rebuild; ScheduleNotifications reads exactly three entries.
    /// </summary>
    private List<AndroidNotification> localSpinNotifications;
    /// <summary>
    /// Blocks a second spin until FinishSpinRoutine clears it.
    /// </summary>
    private bool     isSpinning = false;
    private string   localized;

    /// <summary>
    /// The first instance to wake becomes the shared one; later instances leave it unchanged.
    /// </summary>
    private static SpinnerManager myInstance;

    private string localizedBucks = "<";
    // SPIN PRODUCT VARS
    private static String SPIN_COUNT_KEY = InventoryManager.ComsumableType.Spins.ToString();
    /// <summary>
    /// The balances are stored under the enum names of the consumable types, so other code reading
    /// those keys sees the same counts.
    /// </summary>
    private static String CURRENCY_COUNT_KEY = InventoryManager.ComsumableType.Bucks.ToString();
    private string spinProdKey = "Spin";
    /// <summary>
    /// Default price for the buy-spin label; ParsePrizes replaces it when meta contains spinPrice.
    /// </summary>
    private int spinPrice = 15;
    InventoryManager.ComsumableType spinCurrency = InventoryManager.ComsumableType.Bucks;

    /// <summary>
    /// Sum of every prize's stored win count at Awake. While it is below bigWinBlackOut, prizes of
    /// value level 2 or more cannot be drawn.
    /// </summary>
    [HideInInspector]
    public int totalSpins = 0;
    int bigWinBlackOut = 25;

    public AudioClip startSpinSound;
    public AudioClip spinLoopSound;
    /// <summary>
    /// Assigned by DeferLoopAudio and stopped in FinishSpinRoutine.
    /// </summary>
    AudioSource spinLoopSource;
    /// <summary>
    /// Counts spin and no-spin clicks since the last finished spin; only the first click of a cycle
    /// goes on.
    /// </summary>
    int  spinClickCounter = 0; // needed because dispatching gets messy in iOS
    #endregion

	/// <summary>
	/// Characteristic of the last weight-roll winner, so FREE_SPIN or MOUNT prizes cannot win twice
	/// in a row; featured wins leave it unchanged.
	/// </summary>
	SpinPrizeCharacteristic lastPrizeCharacteristic = new SpinPrizeCharacteristic();
	
    //============================================================================================//
    #region runtime methods

	// Static keys
	private const String FREE_SPIN_KEY = "SpinnerManager.freeSpinCount";
	/// <summary>
	/// Holds the last reward time, or the time of the last free spin used, written as a UTC string
	/// in "u" format.
	/// </summary>
	private const String LAST_REWARDED_KEY = "SpinnerManager.lastRewarded";
	private const String CONSECUTIVE_DAYS_KEY = "SpinnerManager.consecutiveDays";
	public static SpinnerManager GetInstance {
		get { return SpinnerManager.myInstance; }
	}
    void Awake()
    {
        if(myInstance == null)
        {
            myInstance = this;
        }
		// Every SpinPrize asset under a Resources Prizes folder is started, kept, and has its
		// stored win count added to totalSpins.
		UnityEngine.Object[] spinPrizeObjects = UnityEngine.Resources.LoadAll( "Prizes", typeof( SpinPrize ) );
		foreach( UnityEngine.Object spinPrizeObj in spinPrizeObjects )
		{
			SpinPrize spinPrizeSpinner = spinPrizeObj as SpinPrize;
			spinPrizeSpinner.Start();
			spinPrizes.Add( spinPrizeSpinner );
			totalSpins += KeychainPrefs.GetInt (spinPrizeSpinner.PrefsKey (), 0);
		}
        // Sorting uses SpinPrize's own comparison; the weighted draw depends on this order.
        spinPrizes.Sort();
        // initialize non-null
        Connect();
        // Back saves prefs and sets the buttons from the reloaded counts. Connect's
        // CalculateConsumables only reloads counts here because isForeground is still false.
        Back();

        // Refreshes the countdown every second, starting one second after Awake.
        InvokeRepeating("UpdateSpinCountDown", 1, 1);
    }

    // Use this for initialization
    void Start () 
    {
    }

    /// <summary>
    /// Runs on each Activate, so it shows whatever price and description ParsePrizes has set by
    /// then.
    /// </summary>
    private void InitSpinProduct()
    {
        if(maxPrizeLabel)
        {
            maxPrizeLabel.text = maxPrizeDesc;
        }
        // LOAD LOCALIZED DATA:
        buySpinButtonLabel.text = "SPIN FOR " + localizedBucks + spinPrice; 
        bigWinBlackOut = FetchSettings.GetInstance.GetSetting<int>(25, "bigWinBlackOut");
    }

    /// <summary>
    /// Unsubscribes ParsePrizes so FetchPrizes no longer calls into this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (FetchPrizes.GetInstance != null)
        {
            FetchPrizes.GetInstance.RemovePrizeDataDelegate(ParsePrizes);
        }
    }

    /// <summary>
    /// Registers ParsePrizes for prize data and then recomputes rewards; Awake calls it.
    /// </summary>
    public void Connect()
    {
        FetchPrizes.GetInstance.SetPrizeDataDelegate(ParsePrizes);
        CalculateConsumables();
    }

    /// <summary>
    /// The countdown is only worked out while its label is active and the player has no spins left.
    /// </summary>
    private void UpdateSpinCountDown()
    {
        if((! freeSpinCountdownLabel.gameObject.active) || spinCount > 0)
        {
            return;
        }
        DateTime lastDate = new DateTime();
        if( KeychainPrefs.HasKey( LAST_REWARDED_KEY ) ){
            lastDate = DateTime.Parse (KeychainPrefs.GetString (LAST_REWARDED_KEY));

            DateTime availableTime = lastDate.Add(new TimeSpan(freeSpinRate, 0, 0));
            // Truncate time to seconds because the requesting of the timer sometimes comes back with millseconds and fails the loss of spin test
            availableTime = new DateTime(availableTime.Ticks - (availableTime.Ticks % TimeSpan.TicksPerSecond), availableTime.Kind ); 
            DateTime today = FetchTime.GetInstance ().GetNtpTime();
            
            // network time not available
            if (DateTime.MinValue == today)
            {
                UpdateCountLabels();
            	freeSpinCountdownLabel.text = string.Empty;
                NGUITools.SetActive(spinDisclaimerLabel.gameObject, true);
                return;
            }
            NGUITools.SetActive(spinDisclaimerLabel.gameObject, false);

            today = new DateTime(today.Ticks - (today.Ticks % TimeSpan.TicksPerSecond), today.Kind );
            
            // Example: last reward at 10:00:00 yesterday, a 24-hour rate and network time
            // 09:30:00.4 today give 00:30:00, shown as "Next Free Spin in 00:30:00".
            TimeSpan ts = availableTime.Subtract (today);
            freeSpinCountdownLabel.text = "Next Free Spin in " + ts;
            // Negative means the spin is due, so rewards are recomputed. If that grants spins,
            // spinCount rises and later ticks return early; if the cap blocks the reward, this
            // repeats every second.
            if(ts.TotalSeconds < 0f)
            {
                CalculateConsumables();
				ringer.RingUpConsumable( 0, InventoryManager.ComsumableType.Coins );
            }
        } else {
			// Without a stored reward time there is no countdown to show.
			UpdateCountLabels();
        	freeSpinCountdownLabel.text = string.Empty;
        }
    }
    
    /// <summary>
    /// Grants free spins earned since the last reward time, rebuilds pending notifications and
    /// refreshes the buttons; outside the foreground it only reloads counts.
    /// </summary>
    public void CalculateConsumables()
    {
        GetSpinCount();

        if(! IsSpinnerForegroundPanel())
        {
            return;
        }

        DateTime today = FetchTime.GetInstance().GetNtpTime();
        
        // network time not available
        if (DateTime.MinValue != today)
        {
            NGUITools.SetActive(spinDisclaimerLabel.gameObject, false);
		    // A new DateTime equals DateTime.MinValue, so a missing key counts as never claimed.
		    DateTime lastRewarded = new DateTime();
		    if( KeychainPrefs.HasKey( LAST_REWARDED_KEY ) ){
		        lastRewarded = DateTime.Parse (KeychainPrefs.GetString (LAST_REWARDED_KEY));
		    }
		    // never claimed
		    if( DateTime.MinValue == lastRewarded )
		    {
                RewardFreeSpin(today, freeSpinAwarded);
		    }
		    // in case we've missed multiple rewards
		    else
		    {
                // Tiers are checked longest first, all against the same lastRewarded. Each tier
                // that has passed calls RewardFreeSpin, whose cap check refuses later tiers once
                // freeSpinCount reaches maxFreeSpinsAwarded.
                int[] rates = new int[]{freeSpinRate3, freeSpinRate2, freeSpinRate};
                int[] awards = new int[]{freeSpinAwarded3, freeSpinAwarded2, freeSpinAwarded};
                for(int i = 0; i < 3; i++)
                {
                    TimeSpan ts = new TimeSpan( rates[i], 0, 0 );
                    DateTime compareDate = today.Subtract( ts );
                    // Example with default tiers and cap 1: six days since the last reward fail
                    // the 336-hour tier and pass the 120-hour one, adding 3 spins; freeSpinCount
                    // is then 3, so the 24-hour tier is refused.
                    if( DateTime.Compare ( compareDate, lastRewarded ) >= 0 )
                    {
                        RewardFreeSpin(today, awards[i]);
                    }
                }
            }
            // Notifications are dropped and rebuilt from lastRewarded as read before any reward
            // here, but only while still under the cap.
            localSpinNotifications = null;
            if(notifyMessage != null && freeSpinCount < maxFreeSpinsAwarded)
            {
                // create and save local notifications if device allows it.
                UpdateNotifications(lastRewarded);
            }
		} else {
            NGUITools.SetActive(spinDisclaimerLabel.gameObject, true);
        }

        // Runs with or without network time, so labels and buttons match the reloaded counts.
        UpdateSpinButtons();
    }

    /// <summary>
    /// sets an anonymous delegate that is called when a spin is earned via successful consumables request.
    /// </summary>
    public void SetSpinEarnedDelegate( FreeSpinEarnedDelegate del ){
        // Delegates are combined, so subscribing the same handler twice makes it run twice per
        // reward.
        freeSpinEarnedDelegate += del;
    }
    /// <summary>
    /// clears a delegate that was subscribed.
    /// </summary>
    public void UnsetSpinEarnedDelegate( FreeSpinEarnedDelegate del ){
        freeSpinEarnedDelegate -= del;
    }


	/// <summary>
	/// Reloads counts so the cap check uses stored values, then stamps the reward time in UTC,
	/// persists both counters and saves before notifying subscribers.
	/// </summary>
	private void RewardFreeSpin(DateTime today, int amount)
	{
        GetSpinCount();
        if(freeSpinCount >= maxFreeSpinsAwarded)
        {
            return;
        }
		spinCount += amount;
        freeSpinCount += amount;
		KeychainPrefs.SetString( LAST_REWARDED_KEY, today.ToUniversalTime().ToString("u") );        
		KeychainPrefs.SetInt( SPIN_COUNT_KEY, spinCount );        
		KeychainPrefs.SetInt( FREE_SPIN_KEY, freeSpinCount );        
		KeychainPrefs.Save();
        if(freeSpinEarnedDelegate != null)
        {
            freeSpinEarnedDelegate();
        }
	}
    
    public int GetSpinlessPlays()
    {
        return this.spinlessPlays;
    }

    public bool HasFreeSpins()
    {
        return freeSpinCount > 0;
    }
    
    /// <summary>
    /// Reads the stored count directly, so it works without an instance and ignores unsaved changes
    /// to the cached field.
    /// </summary>
    public static bool HasFreeSpinsStatic()
    {
        return KeychainPrefs.GetInt( FREE_SPIN_KEY, 0 ) > 0;
    }

    /// <summary>
    /// Reloads all three cached counters from KeychainPrefs, each defaulting to 0 when absent.
    /// </summary>
    public int GetSpinCount()
    {
    	spinCount = KeychainPrefs.GetInt(SPIN_COUNT_KEY, 0);
		freeSpinCount = KeychainPrefs.GetInt(FREE_SPIN_KEY, 0);
    	currencyCount = KeychainPrefs.GetInt(CURRENCY_COUNT_KEY, 0);
        return spinCount;
    }

    /// <summary>
    /// Applies server prize JSON: a meta object holding rates, awards, probability, do-not-disturb
    /// times and localized messages, plus one object per prize keyed by its prizeTag.
    /// </summary>
    private void ParsePrizes(string dataString)
    {
        if(String.IsNullOrEmpty(dataString))
        {
            UtilScript.LogError("unable to extract prizing data from network");
            return;
        }

        Dictionary<string, object> dict = Json.Deserialize(dataString) as Dictionary<string, object>;
        
        if(dict == null)
        {
            UtilScript.LogError("Network prizes parsing error");
            return;
        }

        // Localized texts are looked up by the system language's enum name, with the "default"
        // entry used when that name is missing.
        string localCulture = Application.systemLanguage.ToString();

        Dictionary<string, object> meta = dict["meta"] as Dictionary<string, object>;
        // Keys read here by direct index must be present; spinPrice, maxFreeSpinsAwarded and
        // maxPrizeDesc are optional and keep their current values when absent.
        trialProb = (double)meta["trialProb"];
        freeSpinRate = System.Convert.ToInt32(meta["freeSpinRate"]);
        freeSpinAwarded = System.Convert.ToInt32(meta["freeSpinAwarded"]);
		freeSpinRate2 = System.Convert.ToInt32(meta["freeSpinRate2"]);
		freeSpinAwarded2 = System.Convert.ToInt32(meta["freeSpinAwarded2"]);
		freeSpinRate3 = System.Convert.ToInt32(meta["freeSpinRate3"]);
		freeSpinAwarded3 = System.Convert.ToInt32(meta["freeSpinAwarded3"]);
        if(meta.ContainsKey("spinPrice"))
        {
            spinPrice = System.Convert.ToInt32(meta["spinPrice"]);
        }
        if(meta.ContainsKey("maxFreeSpinsAwarded"))
        {
            maxFreeSpinsAwarded = System.Convert.ToInt32(meta["maxFreeSpinsAwarded"]);
        }
        dndStart = DateTime.Parse((string)meta["dndStart"]);
        dndEnd = DateTime.Parse((string)meta["dndEnd"]);
        if(meta.ContainsKey("maxPrizeDesc"))
        {
            maxPrizeDesc = System.Convert.ToString(meta["maxPrizeDesc"]);
        }
        Dictionary<string, object> notifyMessages = meta["notifyMessage"] as Dictionary<string, object>;

        if(notifyMessages.ContainsKey(localCulture))
        {
            notifyMessage = (string)notifyMessages[localCulture];
        }
        else
        {
            notifyMessage = (string)notifyMessages["default"];
        }
        
		Dictionary<string, object> notifyMessages2 = meta["notifyMessage2"] as Dictionary<string, object>;

		if(notifyMessages2.ContainsKey(localCulture))
		{
			notifyMessage2 = (string)notifyMessages2[localCulture];
		}
		else
		{
			notifyMessage2 = (string)notifyMessages2["default"];
		}
		Dictionary<string, object> notifyMessages3 = meta["notifyMessage3"] as Dictionary<string, object>;

		if(notifyMessages3.ContainsKey(localCulture))
		{
			notifyMessage3 = (string)notifyMessages3[localCulture];
		}
		else
		{
			notifyMessage3 = (string)notifyMessages3["default"];
		}
		
        spinlessPlays = System.Convert.ToInt32(meta["spinlessPlays"]);

        // A prize missing from the JSON keeps its asset values and is only logged. For a listed
        // prize each field changes only if its key exists, except descriptions, which must be
        // present.
        foreach(SpinPrize sp in spinPrizes)
        {
            if(! dict.ContainsKey(sp.prizeTag))
            {
                UtilScript.LogError("Network prizes missing entry for " + sp.prizeTag);
            }
            else
            {
                Dictionary<string, object> pMeta = dict[sp.prizeTag] as Dictionary<string, object>;
                if(pMeta.ContainsKey("available"))
                {
                    sp.available = (bool)pMeta["available"];
                }
                if(pMeta.ContainsKey("featured"))
                {
                    sp.featured = (bool)pMeta["featured"];
                }
                if(pMeta.ContainsKey("weight"))
                {
                    sp.weight = System.Convert.ToInt32(pMeta["weight"]);
                }
                // amount sets consumableCount, read through the SpinPrizeConsumable type.
                if(pMeta.ContainsKey("amount"))
                {
                    (sp as SpinPrizeConsumable).consumableCount = System.Convert.ToInt32(pMeta["amount"]);
                }
                Dictionary<string, object> pDescriptions = pMeta["descriptions"] as Dictionary<string, object>;

                if(pDescriptions.ContainsKey(localCulture))
                {
                    sp.description = (string)pDescriptions[localCulture];
                }
                else
                {
                    sp.description = (string)pDescriptions["default"];
                }
            }
        }
        // Recomputes rewards with the new rates and cap.
        CalculateConsumables();
    }

    /// <summary>
    /// UI entry point: after the first click, every click is ignored until FinishSpinRoutine resets
    /// the counter, and the spin is taken from the stored count.
    /// </summary>
    public void StartSpin()
    {
        spinClickCounter++;
        if(spinClickCounter > 1)
        {
            return; // kills the wait, since this thing is dispatching mulitple times in iOS
        }
        StartSpin(false);
    }

    /// <summary>
    /// Only counts the click; because the counter is shared, it also makes StartSpin ignore clicks
    /// until the counter is reset.
    /// </summary>
    public void StartNoSpin()
    {
        spinClickCounter++;
        if(spinClickCounter > 1)
        {
            return; // kills the wait, since this thing is dispatching mulitple times in iOS
        }
    }

    /// <summary>
    /// Locks the UI, picks the prize, builds three reel outcomes that show it, charges a spin
    /// unless it was bought on the fly, and starts the reels and audio.
    /// </summary>
    public void StartSpin(bool boughtOnTheFly)
    {
        if(isSpinning)
        {
            return;
        }
        isSpinning = true;
        
        spinButton.isEnabled = false;
        noSpinButton.isEnabled = false;
        leaveButton.isEnabled = false;
        if(null != buyBucksButton)
        {
            buyBucksButton.isEnabled = false;
        }
        if(null != buyCurrencyButton)
        {
            buyCurrencyButton.isEnabled = false;
        }
        prizeListingButton.isEnabled = false;

        // Must run before the outcomes are built, since they read winningPrize.
        DeterminePrize();
        
        //Arrow spinning causes problems in iOS.
        if(null != spinArrows)
        {
            NGUITools.SetActive(spinArrows, false);
        }

        // single out the winning prize; tell the reels
        List<ReelOutcome> outcomes = new List<ReelOutcome> (3);

        // A NOTHING prize gets three non-winning fillers: the first passes the prize's symbol name
        // to RandomFiller, and each later one passes the previous filler's name.
        if(winningPrize.prizeCharacteristic == SpinPrizeCharacteristic.NOTHING)
        {
            ReelOutcome previous = null;
            // We alternate fillers -- by repeating, we can in theory have three winning symbols.
            for(int i = 0; i < 3; i++)
            {
                if(i == 0)
                {
                    previous = new ReelOutcome(reelSet.midReel.RandomFiller(winningPrize.reelSymbol.name), false);
                }
                else
                {
                    previous = new ReelOutcome(reelSet.midReel.RandomFiller(previous.symbolName), false);
                }
                outcomes.Add(previous);
            }
        }
        else
        {
            for(int i = 0; i < 3 ; i++)
            {
                ReelOutcome ro;
                // The first symbolCountRequrement reels show the prize symbol. When the
                // requirement is above 1, a reel after the first becomes the wild card when
                // Random.Range(0, symbol count) returns 0, which is 1 in 8 with eight symbols.
                if(i < winningPrize.symbolCountRequrement)
                {
                    string symbolName = winningPrize.reelSymbol.name;
                    if(winningPrize.symbolCountRequrement == 1)
                    {
                        ro = new ReelOutcome(symbolName, true);
                    }
                    else if(i == 0 || UnityEngine.Random.Range(0, reelSet.midReel.symbols.Count) > 0)
                    {
                        // We don't have a WILD card:
                        ro = new ReelOutcome(symbolName, true);
                    }
                    else
                    {
                        // We have a wild card
                        ro = new ReelOutcome(wildCard.name, true); // Pick a new symbol
                    }
                }
                else
                {
                    // The remaining reels are non-winning fillers: a single-symbol prize passes
                    // its own name to RandomFiller, and larger prizes pass an empty name.
                    if(winningPrize.symbolCountRequrement == 1)
                    {
                        ro = new ReelOutcome(reelSet.midReel.RandomFiller(winningPrize.reelSymbol.name), false);
                    }
                    else
                    {// We just have filler symbols.
                        // Pass in an empty name into RandomFiller to ensure it's a filler. 
                        ro = new ReelOutcome(reelSet.midReel.RandomFiller(String.Empty), false);
                    }
                }
                outcomes.Add(ro);
            }
            // shuffle the outcomes
            for(int i = outcomes.Count; i > 1; i--)
            {
                // Fisher-Yates step: slot i-1 swaps with a random slot from 0 to i-1, since
                // Range's int maximum is exclusive. Requirement 2 gives prize, prize-or-wild,
                // filler before the shuffle.
                int replaceIndex = UnityEngine.Random.Range(0, i);
                ReelOutcome temp = outcomes[i-1];
                outcomes[i-1] = outcomes[replaceIndex];
                outcomes[replaceIndex] = temp;                    
            }
        }
        // A spin bought on the fly is not taken from the stored spin count.
        if(! boughtOnTheFly)
        {
            UseUpASpin();
        }
        reelSet.BeginSpin(outcomes);

        SoundManager.GetInstance.PlaySoundNoSource( startSpinSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, 1f, 0f );
        // The loop sound starts 0.1 s after the start sound ends, and FinishSpinRoutine stops it.
        Invoke("DeferLoopAudio", startSpinSound.length + 0.1f);
    }

    public void DeferLoopAudio(){
        spinLoopSource = SoundManager.GetInstance.PlaySoundLoopingNoSource(spinLoopSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, false);
    }


    /// <summary>
    /// Lights the winning symbols, then waits 0.1 s before awarding.
    /// </summary>
    public void FinishSpin()
    {
        reelSet.ActivateHighlights();
        Invoke("FinishSpinRoutine", 0.1f); // to let the last tic stop for a sec
    }

    /// <summary>
    /// Stops the source set by DeferLoopAudio, so that Invoke must already have fired. Clearing
    /// isSpinning and the click counter afterwards lets the next spin start.
    /// </summary>
    private void FinishSpinRoutine(){
        spinLoopSource.Stop();

        StartCoroutine(spinToWinLights.AwardPrize());
        winningPrize.Award();
        isSpinning = false;
        spinClickCounter = 0;
    }

    /// <summary>
    /// Works on the cached counts without reloading them; a spin used while free spins remain also
    /// lowers freeSpinCount.
    /// </summary>
    private void UseUpASpin()
    {
        spinCount--;
        if(HasFreeSpins())
        {
            freeSpinCount--;
            DateTime today = FetchTime.GetInstance().GetNtpTime();
            localSpinNotifications = null;
            
            if(DateTime.MinValue != today)
            {
                if(notifyMessage != null && freeSpinCount < maxFreeSpinsAwarded)
                {
                    // Using a free spin while under the cap restarts the reward clock at the
                    // current network time and rebuilds the notifications from it.
                    KeychainPrefs.SetString( LAST_REWARDED_KEY,  today.ToUniversalTime().ToString("u"));
                    UpdateNotifications(today);
                }
            }
        }
        // Persists both counters and refreshes the labels even without network time.
        KeychainPrefs.SetInt(SPIN_COUNT_KEY, spinCount);
        KeychainPrefs.SetInt(FREE_SPIN_KEY, freeSpinCount);
        KeychainPrefs.Save();
        UpdateCountLabels();
    }
    
    /// <summary>
    /// Shows one of the spin and no-spin buttons based on the reloaded count. The chosen one is
    /// activated and enabled only while this object is active, and the other is always hidden.
    /// </summary>
    private void UpdateSpinButtons()
    {
        GetSpinCount();
        UpdateCountLabels();
        if(spinCount > 0) {
            if(this.gameObject.active)
            {
                NGUITools.SetActive(spinButton.gameObject, true);
                spinButton.isEnabled = true;    
            }
            NGUITools.SetActive(noSpinButton.gameObject, false);
        } else {
            if(this.gameObject.active)
            {
                NGUITools.SetActive(noSpinButton.gameObject, true);
                noSpinButton.isEnabled = true;
            }
            NGUITools.SetActive(spinButton.gameObject, false);
        }
        
    }

    
    /// <summary>
    /// Restores every button StartSpin disabled.
    /// </summary>
    private void EnableButtons()
    {
        UpdateSpinButtons();
        // this is technically redundant.
        if(spinCount > 0) {
            spinButton.isEnabled = true;
        } else {
            noSpinButton.isEnabled = true;
        }
        leaveButton.isEnabled = true;
        if(null != buyBucksButton)
        {
            buyBucksButton.isEnabled = true;
        }
        if(null != buyCurrencyButton)
        {
            buyCurrencyButton.isEnabled = true;
        }
        prizeListingButton.isEnabled = true;
    }

    /// <summary>
    /// Zero or negative counts show as 0; 1 gives "1 SPIN LEFT" and 4 gives "4 SPINS LEFT".
    /// </summary>
    private void UpdateCountLabels()
    {
        if(0 >= spinCount)
        {
            spinsLeftLabel.text = "0 SPINS LEFT";
        } else if(spinCount == 1) {
            spinsLeftLabel.text = "1 SPIN LEFT";
        } else {
            spinsLeftLabel.text = spinCount.ToString() + " SPINS LEFT";
        }
        if(null != currencyCountLabel)
        {
            currencyCountLabel.text = currencyCount.ToString ();
        }
    }

    /// <summary>
    /// Builds, without scheduling, one notification per tier at lastRewarded plus that tier's
    /// hours, moved out of the do-not-disturb window; ScheduleNotifications submits them.
    /// </summary>
    private void UpdateNotifications(DateTime lastRewarded){
        localSpinNotifications = new List<AndroidNotification>();
        string[] messages = new string[]{notifyMessage, notifyMessage2, notifyMessage3};
        int[] rates = new int[]{freeSpinRate, freeSpinRate2, freeSpinRate3};
        int[] awards = new int[]{freeSpinAwarded, freeSpinAwarded2, freeSpinAwarded3};
        for(int i = 0; i < 3; i++)
        {
            
            DateTime nextDate = lastRewarded.AddHours(rates[i]);

            // Fix the time based off do not disturb period.
            dndStart = new DateTime(nextDate.Year, nextDate.Month, nextDate.Day, dndStart.Hour, dndStart.Minute, dndStart.Second);
            // Both bounds are placed on nextDate's day. A time before that day's dndEnd moves to
            // dndEnd, and one after dndStart moves to dndEnd on the next day; with 22:00 to 08:00,
            // 06:30 becomes 08:00 and 23:15 becomes 08:00 the next day.
            dndEnd = new DateTime(nextDate.Year, nextDate.Month, nextDate.Day, dndEnd.Hour, dndEnd.Minute, dndEnd.Second);
            if (DateTime.Compare (nextDate, dndEnd) < 0) {
                UtilScript.Log ("notification before dndEnd " + dndEnd);
                nextDate = dndEnd;
            } else if(DateTime.Compare (nextDate, dndStart) > 0) {
                UtilScript.Log ("notification after dndStart " + dndEnd);
                nextDate = dndEnd.AddDays(1);
            }
            if(Debug.isDebugBuild)
            {
                // Debug builds replace this with 0, 1 and 2 minutes after lastRewarded for the
                // three tiers.
                nextDate = lastRewarded.AddMinutes((double)i);
            }
            
            // canonical time
            nextDate = nextDate.ToUniversalTime();
            AndroidNotification message = new AndroidNotification();
            // All three notifications share id 1.
            message.notificationId = 1;
            message.title = "Snow Surfers!";
            message.tickerText = messages[i];
            message.notifyTime = (long)UtilScript.UnixTime(nextDate)*1000;
            message.alertBody = messages[i];
            localSpinNotifications.Add(message);
        }
    }

    /// <summary>
    /// Submits and commits the three built notifications, but only when they exist, network time is
    /// available and freeSpinCount is under the cap.
    /// </summary>
    private void ScheduleNotifications(){
        bool hadNetworkConnection = DateTime.MinValue != FetchTime.GetInstance().GetNtpTime();

        if(null != localSpinNotifications &&
           hadNetworkConnection &&
           freeSpinCount < maxFreeSpinsAwarded
        ){
            for(int i = 0; i < 3; i++)
            {
                AndroidNotification message = localSpinNotifications[i];
                AndroidNotificationBinding.AddNotification(message);
            }
            AndroidNotificationBinding.CommitNotifications();
        }
    }

    /// <summary>
    /// A player with free spins rolls once: a roll above trialProb draws from all prizes, otherwise
    /// consumables are excluded. A player without free spins always draws from all prizes; with
    /// trialProb 0.7, a roll of 0.85 allows consumables.
    /// </summary>
    private void DeterminePrize()
    {
        if(HasFreeSpins())
        {
            double probRoll = UnityEngine.Random.Range(0f, 1f);

            if(probRoll > trialProb)
            {
                DeterminePrize(true);
            }
            else
            {
                DeterminePrize(false);
            }
        }
        else
        {
            DeterminePrize(true);
        }
    }

    /// <summary>
    /// Filters out repeat FREE_SPIN or MOUNT wins, unavailable prizes, consumables when not
    /// allowed, and value level 2 and above during the blackout. It then draws by weight.
    /// </summary>
    private void DeterminePrize(bool isConsumables)
    {
        
        int totalWeight = 0;
        int handicap = Int32.MaxValue;
        List<SpinPrize> qualifyingPrizes = new List<SpinPrize>();
        foreach (SpinPrize prize in spinPrizes)
        {
            if( prize.prizeCharacteristic == SpinPrizeCharacteristic.FREE_SPIN &&
                lastPrizeCharacteristic == SpinPrizeCharacteristic.FREE_SPIN
            ){
                continue;
            }
            if( prize.prizeCharacteristic == SpinPrizeCharacteristic.MOUNT &&
                lastPrizeCharacteristic == SpinPrizeCharacteristic.MOUNT
            ){
                continue;
            }
            if(prize.Unavailable())
            {
                continue;
            }
            if((prize is SpinPrizeConsumable) && (! isConsumables))
            {
                continue;
            }
			if(totalSpins < bigWinBlackOut && prize.valueLevel >= 2)
			{
				continue;
			}
            qualifyingPrizes.Add(prize);
			totalWeight += prize.weight;
			// handicap ends as the lowest stored win count among qualifying prizes.
			int iCount = KeychainPrefs.GetInt(prize.PrefsKey (),0);
            if(iCount < handicap)
            {
                handicap = iCount;
            }
        }
        UtilScript.LogWarning("bigWinBlackOut : " + bigWinBlackOut + " totalSpins : " + totalSpins + "totalWeight :" + totalWeight);

        // Without consumables, only the least-won qualifiers stay in the pool and their weights
        // are summed again; win counts 0, 2 and 0 keep the first and third.
        if(! isConsumables)
        {
            totalWeight = 0;
            List<SpinPrize> treatPreferes = new List<SpinPrize>();
            foreach(SpinPrize prize in qualifyingPrizes)
            {
                int count = KeychainPrefs.GetInt(prize.PrefsKey(), 0);
                if(count == handicap)
                {
                    treatPreferes.Add(prize);
                    totalWeight += prize.weight;
                }
            }
            // Empty only when nothing qualified at all, since some qualifier always holds the
            // lowest count; the draw then repeats with consumables allowed.
            if(treatPreferes.Count == 0)
            {
                // No mounts or trophy's to be won, start over with consumables;
                DeterminePrize(true);
                return;
            }
            // replace what our source pool for winning treats from
            qualifyingPrizes = treatPreferes;
        }
        // Range with int bounds excludes totalWeight, so winner lies in 0 to totalWeight-1.
        int winner = UnityEngine.Random.Range(0, totalWeight);
        // now scale in weightmap to have desired odds.
        winningPrize = null;
        // A featured prize wins outright as soon as the walk reaches it. Otherwise weights are
        // subtracted in turn: with weights 5, 3 and 2 and winner 6, the first is skipped, leaving
        // 1, and the second wins.
        foreach (SpinPrize prize in qualifyingPrizes)
        {
            if (prize.featured)
            {
                winningPrize = prize;
                return;
            }
            // If every weight is 0 and none is featured, no prize matches and winningPrize stays
            // null.
            if (winner < prize.weight)
            {
                winningPrize = prize; // feed in treat
				lastPrizeCharacteristic = winningPrize.prizeCharacteristic;
                break;
            }
            winner -= prize.weight;
        }
    }

    /// <summary>
    /// Shows the win dialog with the given text and points the accept button at clickMethodName on
    /// clickBehaviourScript; the particle choice reads the current winningPrize.
    /// </summary>
    public void PresentPrize(string description, string buttonText, GameObject clickBehaviourScript, string clickMethodName)
    {
        prizeDescription.text = description;
        NGUITools.SetActive(winDialog, true);
        winAcceptanceButton.gameObject.GetComponentInChildren<UILabel>().text = buttonText;

        UIButtonMessage button = winAcceptanceButton.gameObject.GetComponent<UIButtonMessage>();
        button.target = clickBehaviourScript;
        button.functionName = clickMethodName;

        // Value level 3 and above plays the burst, level 2 the flare, and lower levels neither.
        if(winningPrize.valueLevel >= 3)
        {
            starBurstParticles.Clear();
            starBurstParticles.Play();
        }
        else if(winningPrize.valueLevel == 2)
        {
            starFlareParticles.Clear();
            starFlareParticles.Play();
        }
    }

    public void ViewAvailablePrizes()
    {
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.currentMenu = payoutDialog.GetComponent<VanillaMenuHandler>(); // payout basket current handler (checks if an assignment is made; hacky).
    }

    public void PrizeBack()
    {
        GameHud.GetInstance.PlayButtonSound();
        Back();
    }

    /// <summary>
    /// Saves prefs and restores the idle spinner UI; Awake also calls it.
    /// </summary>
    public void Back()
    {
        KeychainPrefs.Save();
        ActivateSpinnerElements();
    }

    private void ActivateSpinnerElements()
    {
        NGUITools.SetActive(winDialog, false);
        if(null != spinArrows)
        {
            NGUITools.SetActive(spinArrows, true);
        }
        EnableButtons();
        reelSet.DeactivateHighlights();
    }
    
    public bool IsSpinnerForegroundPanel(){
        return isForeground;
    }

    #endregion

    #region coroutines

    /// <summary>
    /// Order matters: InitSpinProduct reads the current price and settings, and isForeground is set
    /// before CalculateConsumables so that rewards can be granted.
    /// </summary>
    public void Activate(bool slide = true)
    {
        NGUITools.SetActive(this.gameObject, true);
        isForeground = true;
        InitSpinProduct();
        CalculateConsumables();

        ActivateSpinnerElements();

        StartCoroutine(spinToWinLights.Lights());
        StartCoroutine(spinToWinLights.Title());
        reelSet.LoadReels();

        // sounds -- this is here because spins are cross game boundaries
        SoundManager.GetInstance.MuteGameSound();
    }
    
    /// <summary>
    /// Calls the new delegate at once with the cached spinCount, then subscribes it for the call
    /// made in Deactivate.
    /// </summary>
    public void SetSpinCountDelegate( SpinCountDelegate del )
    {
        del(spinCount);
        spinCountDelegate += del;
    }
    
    public void UnsetSpinCountDelegate( SpinCountDelegate del )
    {
        spinCountDelegate -= del;
    }

    // leave button has its on method since it pops the menu stack as opposed to the deactive thing...
    public void Leave()
    {
        MenuManager.Instance.GoBack();
    }

    /// <summary>
    /// Clears the foreground flag first so later CalculateConsumables calls only reload counts,
    /// reports the spin count, then tears down in a coroutine.
    /// </summary>
    public void Deactivate(){
        isForeground = false;
        // delegates
        if(spinCountDelegate != null)
        {
            spinCountDelegate(spinCount);
        }
        this.StartCoroutine("DeactivateWithUnload");
    }
    
    public void SetSpinerDeactivateDelegate( SpinerDeactivateDelegate del ){
        spinerDeactivateDelegate += del;
    }
    
    public void UnsetSpinerDeactivateDelegate( SpinerDeactivateDelegate del ){
        spinerDeactivateDelegate -= del;
    }

    /// <summary>
    /// Unmutes, unloads the reels and notifies subscribers before hiding the object; Unity stops a
    /// component's coroutines when its GameObject is deactivated.
    /// </summary>
    private IEnumerator DeactivateWithUnload()
    {
        SoundManager.GetInstance.UnmuteGameSound();
        reelSet.UnLoadReels();
        
        if(spinerDeactivateDelegate != null)
        {
            spinerDeactivateDelegate();
        }
        NGUITools.SetActive(this.gameObject, false);
        yield return new WaitForSeconds(0.1f);
    }
    #endregion
}

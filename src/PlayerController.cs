/*
 * Drives the player's racer in a Unity track run. It loads the equipped character model, board
 * material, animations and voice clips, then moves the racer each physics step along moveDirection
 * at runSpeed, applying gravity, lane shifts, jumps, rail grinds and ramps. Collisions and
 * triggers lead either into stumble coroutines, which cut speed by a power of the current-to-start
 * speed ratio, or into pickups and boosts, which add to runSpeed for a timed window and take it
 * back afterwards. Distance builds up per step along the travel axis, is capped at trackLength,
 * and feeds daily counters, tombstone markers and the stored bests written at game over. Start
 * reads settings, caches the singletons, loads the model and then calls Init, which resets all run
 * state. Many coroutines are started by name so that StopCoroutine with the same string can cancel
 * or restart them, and flags such as alreadySlowed, megaCoinBoost and inGameBoost are shared
 * between those coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

/// <summary>
/// A single live instance is kept in the static myInstance. Awake destroys any later copy before it
/// can register, so GetInstance always returns the first controller that woke.
/// </summary>
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Actions held in queuedAction and lastTurn. None means nothing is pending; the grounded
    /// branch of UpdateCurrentSpeed consumes Jump and Slide.
    /// </summary>
    public enum Action
    {
        TurnLeft,
        TurnRight,
        Jump,
        Slide,
        None
    }

    public GameObject skybox;
    GameObject playerModel;
    private PlayerModelHooks playerModelHooks;
    Transform headTransform;
    public Transform trailPrefab;
    private Transform trailObject;
    [HideInInspector]
    public Transform boardTransform;
    public float startSpeed;
    [HideInInspector]
    public float startTime;
    [HideInInspector]
    public float raceTime;
    public float trackLength;
    public PowerupControl skateboardControl;
    public bool pauseShift;

    /// <summary>
    /// Character name read from the equipped item or picked at random. It builds the resource paths
    /// "SnowSurfers/&lt;name&gt;" and "Animations/&lt;name&gt;Animations", and its text picks the
    /// voice folder: Male, Female, or otherwise Yeti.
    /// </summary>
    public string currStreaker;

    /// <summary>
    /// Mirrors the skybox's active state so FixedUpdate calls SetActiveRecursively only when the
    /// state actually has to change.
    /// </summary>
    private bool skyboxActive = true;

    private TileGenerator tileGenerator;
    private ChaseMeter chaseMeter;
    private GameHud gameHud;
    private InputHandler inputHandler;
    private SoundManager soundManager;
    private PauseHandler pauseHandler;
    private CameraArm myCam;
    public bool isThirdPerson = true;

    [HideInInspector]
    public Vector3 moveDirection = Vector3.zero;
    /// <summary>
    /// Per-step movement cap used near turn tiles. Vector3.Min works per component, so a forward
    /// step of 3 units becomes 2.5 and the racer cannot overshoot the turn point in a single step.
    /// </summary>
    Vector3 maxMovement = new Vector3(2.5f, 2.5f, 2.5f);

    [HideInInspector]
    public int slideCount;
    [HideInInspector]
    public bool dead;
    private bool turningLeft;
    private bool turningRight;
    [HideInInspector]
    public bool tripping;
    private bool grinding;
    [HideInInspector]
    public bool restarting;
    private bool doingCarStumble;
    private bool megaCoinBoost;
    private float megaCoinStartTime;
    [HideInInspector]
    public bool anyPowerUpActive;
    [HideInInspector]
    public bool boosting;
    public ParticleEmitter boostFlames;
    public Transform modelOffset;
    Animation _animation;
    private int numTrickAnimations;
    private int numTumbleAnimations;
    private float topSpeed;

    public Vector3 lastTutorialPosition = new Vector3(0,-1.5f, 20);
    [HideInInspector]
    public float originalPosition;
    private float originalHeight;

    public int lastTutorialState = 1;
    [HideInInspector]
    public int vacuumMultiplier = 1;
    [HideInInspector]
    public float lastFloorTouched = GameValues.roadYardFloor;
    private float runSpeedIncrease;
    private float verticalSpeed;
    [HideInInspector]
    public float floor = GameValues.roadYardFloor;
    [HideInInspector]
    public bool grounded = true;
    private float prevAccel;
    private float sumAccel;
    /// <summary>
    /// Cash amounts per pickup. Index 0 is paid for WadOCash and index 1 for BucketOCash. Init
    /// fills in 10 and 100 when the fetched list is empty, so both indexes exist before any
    /// collision.
    /// </summary>
    private List<int> buckValues = new List<int>();

    /// <summary>
    /// Lateral lane offset, kept within -2 to 2, where 0 is the centre lane and ±2 are the sides.
    /// Swipes, tilt and RailTrip write it, and the GradualShift coroutine moves the body toward it.
    /// </summary>
    public float targetShift;
    private Vector3 tiltVelocity;
    private Vector3 beforeReset = Vector3.zero;
    [HideInInspector]
    public int sliding;
    private string introAnimationName = string.Empty;

    public SpeedGlow boostSpeedGlow;
    public float boostCamDistance;

    public ParticleSystem shieldParticles;
    public ParticleSystem speedBoostParticles;
    public ParticleSystem megaBoostParticles;
    public ParticleSystem[] magnetParticles;
    public ParticleSystem boltBusterParticles;
    public ParticleSystem megaCoinParticles;
    public ParticleSystem topSpeedParticles;
    public ParticleSystem boostParticles;
    public ParticleSystem snowConstantParticles;
    public ParticleSystem snowLandParticles;
    public ParticleSystem snowboardCarveParticles;
    public ParticleSystem dustParticle;
    public ParticleSystem starParticle;
    public ParticleSystem leaveParticle;
    public ParticleSystem runSmoke;
    public ParticleSystem coinParticle;
    public ParticleSystem waterParticle;
    public ParticleSystem woodParticle;
    public ParticleSystem envelopeParticle;
    public ParticleSystem mowerSparks1Particle;
    public ParticleSystem mowerSparks2Particle;
    /// <summary>
    /// When playEnvelope is set, FixedUpdate plays the envelope particles once Time.time passes
    /// this value, then re-arms it 5 to 15 seconds ahead.
    /// </summary>
    private float envelopeTimer = 0;
    private bool playEnvelope = false;
    [HideInInspector]
    public float lookBackTimer;
    private int slideTimer;
    /// <summary>
    /// Tilt tuning. A rise in x acceleration of more than 0.25 between two frames counts as a jump
    /// flick. Raw y tilt is multiplied by 15, anything within ±1.8 is treated as zero, and the
    /// result is smoothed at rate 5 per second.
    /// </summary>
    private float tiltJumpThreshold = 0.25f;
    private float tiltFilter = 5f;
    private float tiltAccelScale = 15f;
    private float maxScale = 1.8f;
    [HideInInspector]
    public bool usingTiltControls;
    /// <summary>
    /// Fields from here to the audio clips are mostly handles. The tilt and jump ones above are the
    /// only constants CheckTilt and UpdateCurrentSpeed read.
    /// </summary>
    private int framesToWaitBeforeJump = 5;
    private Vector3 originalPos;
    public RingCollect ringCollector;

    private bool censorOn;
    private Material origMaterial;
    public Material alphaMaterial;

    private Vector3 turnTileTracker = Vector3.zero;

    private int best;
    [HideInInspector]
    public int bestDist = 0;
    [HideInInspector]
    public int totalDist = 0;
    [HideInInspector]
    public bool lastRunShown;
    [HideInInspector]
    public int lastRunDist;
    [HideInInspector]
    public bool bestRunShown;
    [HideInInspector]
    public int bestRunDist;
    private float highScore = 0;
    private float runsSpeedTally;
    private int speedSamples;
    private int stumbleCount;
    private int boostCount;
    public int powerupCount;
    public int bucksCollected;
    public int spinsCollected;
    public bool won;
    public bool lost;
    private float startDistance;
    private float runDistance;
    private float dailyDistanceTracker;
    [HideInInspector]
    public bool connectedToNTP;

    private float dailyDistance = 0;
    [HideInInspector]
    public bool showFreeSpins;
    private float dailyDistanceSpins = 0;
    private float dailyDistanceTotal;

    public float gravity = 12.0f;
    public float jumpSpeed = 1.0f;
    [HideInInspector]
    public float runSpeed = 12.8f;
    [HideInInspector]
    public float tiltRate = 4f;
    [HideInInspector]
    public float maxSpeed = 25f;

    /// <summary>
    /// Pending action set by the QueueAction coroutine. It stays valid for about 0.5 s, so a swipe
    /// made just before landing still triggers the jump once the racer is grounded.
    /// </summary>
    [HideInInspector]
    public Action queuedAction;
    [HideInInspector]
    public Action lastTurn;
    /// <summary>
    /// Number of QueueAction coroutines still waiting. Only the last one to expire clears
    /// queuedAction, so an earlier timer cannot wipe a newer request.
    /// </summary>
    private int numActionsQueued;
    private Queue<float> slidingAverage = new Queue<float>();
    private Vector3 prevPosition;

    [HideInInspector]
    public int tutorialFails;
    [HideInInspector]
    public Transform masterJoint;
    public Transform blobShadowProjector;
    private Transform myTransform;
    private Transform lastHit;
    /// <summary>
    /// Movement vectors of the last three physics steps, newest first. FixedUpdate shifts them
    /// along every step before the move is applied.
    /// </summary>
    public Vector3 lastMovement1;
    public Vector3 lastMovement2;
    public Vector3 lastMovement3;

    public AudioClip[] treeHitSounds;
    public AudioClip[] iceHitSounds;
    public AudioClip[] snowHitSounds;
    public AudioClip garbage1;
    public AudioClip garbage2;
    public AudioClip garbage3;
    public AudioClip cardboard1;
    public AudioClip cardboard2;
    public AudioClip cardboard3;
    public AudioClip gameOverSound;
    public AudioClip winRoundSound;
    public AudioClip loseRoundSound;
    public AudioClip endRunSound;
    public AudioClip endFallSound;
    public AudioClip landSound;
    public AudioClip airSound;
    public AudioClip skateboardPickupSound;
    public AudioClip skateboardLoopSound;
    public AudioClip airLoopSound;
    public AudioClip grindLoopSound;
    public AudioClip[] fenceImpact;
    public AudioClip bucksSound;
    public AudioClip bucketOfBucksSound;
    public AudioClip freeSpinSound;
    public AudioClip megaCoinSound;
    public AudioClip checkpointSound;
    public AudioClip megaBoostSound;
    public AudioClip speedBoostSound;
    public AudioClip boostLoopSound;
    public AudioClip boltMagnetOnSound;
    public AudioClip boltMagnetOffSound;
    public AudioClip boltMagnetLoopSound;
    public AudioClip shieldOnSound;
    public AudioClip shieldOffSound;
    public AudioClip shieldLoopSound;
    public AudioClip regularBoltSound;
    public AudioClip uberBoltSound;
    private AudioSource skateboardLoop;
    private AudioSource airLoop;

    private List<AudioClip> damageVO;
    private List<AudioClip> jumpVO;
    private List<AudioClip> runAwayVO;
    private int lastRunAwayVO;
    private List<AudioClip> endSlideVO;
    private int lastSlideVO;
    private List<AudioClip> pelicanGrabVO;
    private int lastPelicanVO;
    private List<AudioClip> shadowGrabVO;
    private int lastShadowVO;
    private List<AudioClip> vacuumGrabVO;
    private int lastVacuumVO;
    private AudioClip bananaVO;
    private AudioClip manholeVO;
    private AudioClip cheerVO;
    private AudioClip groanVO;

    public PowerupControl currMount;
    public PowerupControl currPowerup;

    [HideInInspector]
    public bool tricycling;
    [HideInInspector]
    public bool usedTricycle;
    [HideInInspector]
    public bool mowing;
    [HideInInspector]
    public bool skateboarding;
    [HideInInspector]
    public bool usedSkateboard;
    private float skateboardStepTimer;
    [HideInInspector]
    public bool pogoing;
    [HideInInspector]
    public bool usedPogo;
    [HideInInspector]
    public bool vacuuming;
    [HideInInspector]
    public bool shadowing;
    [HideInInspector]
    public bool showShadowBridge;
    [HideInInspector]
    public bool jumping;
    [HideInInspector]
    public bool ramp;
    [HideInInspector]
    public bool isPlayingDeath;
    [HideInInspector]
    public bool dying;

    [HideInInspector]
    public bool playingOpenAnim;

    /// <summary>
    /// Gate that keeps overlapping hits from stacking slowdowns. StumbleAnimation sets it while the
    /// tumble or shield use is in progress and clears it after the blink sequence.
    /// PlayCarveAnimation and Trip also read it.
    /// </summary>
    private bool alreadySlowed;
    private int hitBanana;
    private int hitBeehive;
    [HideInInspector]
    public int hitGnomes;
    private int hitHydrant;
    private int resurrectionsUsed;
    private bool tripped;

    private bool run2500NoTrip;
    private bool run5000NoTrip;
    private bool usedPowerup;
    private bool run500NoGems;
    private bool run1000NoGems;

    private FBTombstoneTracker fbTombstoneTracker;

    private bool resurrecting;
    [HideInInspector]
    public ChaseMeterFaceGroup myFaceGroup;

    private Animation currentMountAnimations;
    private string currentMountType;
    private float turnDirection;

    private bool movedTowardsGround;
    public GameModeItem gameMode;
    private bool targetShiftRoutineBool = false;
    /// <summary>
    /// Counts physics steps between tombstone checks. Because of the post-increment comparison
    /// against 45, the check block runs on every 46th FixedUpdate.
    /// </summary>
    private float distanceUpdateCount = 0f;

    [HideInInspector]
    public GameOverScript.DeathType currentDeathType;

    private bool maxSpeedReported;

    public static PlayerController myInstance;

    [HideInInspector]
    public Tile lastTripTile;

    private bool needCamReset = false;
    private bool playingIntro = false;
    public Transform ghostLine;
    private Transform ghostLineObj;

    /// <summary>
    /// Race timing samples. playerData gets the elapsed time divided by 1.5 every 25 units of
    /// distance, and playerStumbleData gets the same measure at each stumble that costs speed.
    /// </summary>
    private List<float> playerData = null;

    private List<float> playerStumbleData = null;

    private float playerDataTracker;
    private GameObject toDelete;
    private float lastYAccel;
    private bool transitioningToRail;
    private AudioSource grindLoop;

    private int checkpointNum;
    [HideInInspector]
    public bool realGameOver = false;
    [HideInInspector]
    public bool isPlayerOne = false;
    /// <summary>
    /// These record which loops PauseLoopingSounds actually paused, so ResumeLoopingSounds restarts
    /// only those and does not revive a loop that was already stopped.
    /// </summary>
    private bool skateboardLoopPaused;
    private bool airLoopPaused;
    private bool grindLoopPaused;
    private bool magnetLoopPaused;
    private bool boostLoopPaused;
    private bool shieldLoopPaused;

    private bool atTopSpeed = false;
    /// <summary>
    /// Shield charges. While this is above zero, a stumble spends one charge through UseShield
    /// instead of slowing the racer.
    /// </summary>
    private int remainingShields = 0;
    /// <summary>
    /// True while an InGameBoost run is active. It stops a restarted boost from adding its speed a
    /// second time, and it tells the other boost routines not to pull the camera forward yet.
    /// </summary>
    private bool inGameBoost = false;
    private bool boltBoost = false;

    private AudioSource shieldLoop;
    private AudioSource boostLoop;
    private AudioSource magnetLoop;

    public UIWidgetHelper splitWidget;
    public UILabel splitLabel;


    /// <summary>
    /// Local pose of the trail object relative to the board transform, applied each time
    /// StartNewTrail parents a fresh trail to the board.
    /// </summary>
    private Vector3 trailStartPos = new Vector3(0.7f, 0f, 0f);
    private Quaternion trailStartRot = new Quaternion(0.5f, -0.5f, -0.5f, -0.5f);

    #region Environment Properties
    //Environment Values
    private float POWERUP_BOLT_BOOST_VALUE = 1.25f;
    /// <summary>
    /// Tuning defaults. GetGameSettings overwrites each of them from FetchSettings during Start,
    /// sometimes with an extra scale factor.
    /// </summary>
    private float POWERUP_MAGNET_LENGTH = 10f;
    private float POWERUP_START_BOOST = 5f;
    private float POWERUP_INGAME_BOOST_VALUE = 5f;
    private float POWERUP_INGAME_BOOST_LENGTH = 5f;

    /// <summary>
    /// GetRandomTrackLength picks from MIN to MAX in steps of INCREMENT.
    /// </summary>
    private float MIN_TRACK_LENGTH = 1200f;
    private float MAX_TRACK_LENGTH = 2200f;
    private float TRACK_LENGTH_INCREMENT = 100f;

    /// <summary>
    /// Stumble slowdown is REDUCTION times (runSpeed / startSpeed) raised to EXPONENT, so hits cost
    /// far more at high speed.
    /// </summary>
    private float LARGE_STUMBLE_SPEED_REDUCTION = 0.5f;
    private float SMALL_STUMBLE_SPEED_REDUCTION = 0.25f;
    private float STUMBLE_FORMULA_EXPONENT = 4f;
    /// <summary>
    /// IncreaseSpeed adds RUN_SPEED_INCREASE scaled by (startSpeed / runSpeed) squared until
    /// runSpeed passes RUN_SPEED_CAP. The rubber-band factor applies when the ghost line is more
    /// than DISTANCE_TO_RUBBER_BAND ahead.
    /// </summary>
    private float RUN_SPEED_INCREASE = 0.2f;
    private float RUN_SPEED_CAP = 30.2f;
    private float RUBBER_BAND_INCREASE = 1.5f;
    private float DISTANCE_TO_RUBBER_BAND = 25f;

    /// <summary>
    /// A mega coin adds BOOST_VALUE to runSpeed for BOOST_LENGTH times 1.5 seconds, and while it
    /// lasts stumble losses are multiplied by STUMBLE_REDUCTION.
    /// </summary>
    private float MEGA_COIN_BOOST_VALUE = 2.5f;
    private float MEGA_COIN_BOOST_LENGTH = 3f;
    private float MEGA_COIN_STUMBLE_REDUCTION = 0.5f;
    #endregion

    public float GetTopSpeed() {
        return topSpeed; 
    }
    public float GetVerticalSpeed() {
        return verticalSpeed;
    }
    /// <summary>
    /// The getter returns runDistance minus startDistance, but the setter writes runDistance
    /// directly. With startDistance 100, setting Distance to 150 then reading it gives 50.
    /// </summary>
    public float Distance
    {
        get
        {
            return runDistance - startDistance;
        }
        set
        {
            runDistance = value;
        }
    }

    public float StartDistance
    {
        get
        {
            return startDistance;
        }
        set
        {
            startDistance = value;
        }
    }

    public float RunDistance
    {
        get
        {
            return runDistance;
        }
        set
        {
            runDistance = value;
        }
    }

    public float DailyDistanceBux
    {
        get
        {
            return dailyDistance;
        }
        set
        {
            dailyDistance = value;
        }
    }

    public float DailyDistanceSpins
    {
        get
        {
            return dailyDistanceSpins;
        }
        set
        {
            dailyDistanceSpins = value;
        }
    }

    public float DailyDistanceTotal
    {
        get
        {
            return dailyDistanceTotal;
        }
        set
        {
            dailyDistanceTotal = value;
        }
    }

    public static PlayerController GetInstance
    {
        get
        {
            return myInstance;
        }
    }

    public Transform GetHeadTransform() {
        return headTransform;
    }

    /// <summary>
    /// Runs before Start. A second controller destroys its own GameObject and returns before
    /// touching myInstance. The first one also fixes the target frame rate at 60.
    /// </summary>
    void Awake() {
        if(myInstance != null) {
            Destroy(gameObject);
            return;
        }
        Application.targetFrameRate = 60;
        myInstance = this;
    }

    void LoadOptionalAnimations() {
    }

    /// <summary>
    /// Removes from the racer's Animation every clip that the last loaded mount Animation
    /// contributed, matching by clip name. It relies on currentMountAnimations from
    /// LoadMountAnimations.
    /// </summary>
    public void UnoadMountAnimations() {
        if(currentMountType != null) {
            UtilScript.Log("Unloading animations for " + currentMountType);
            foreach(AnimationState anim in currentMountAnimations) {
                if(_animation.GetClip(anim.clip.name)) {
                    _animation.RemoveClip(anim.clip);
                }
            }
        }
    }

    /// <summary>
    /// Loads the clip set for one of four mount types from Resources and adds each clip under its
    /// state name. Any other type leaves mountAnimations null, so no clips are added, but
    /// currentMountType is still recorded.
    /// </summary>
    public void LoadMountAnimations(PowerupManager.PowerupType mountType) {
        Animation mountAnimations = null;
        switch(mountType) {
            case PowerupManager.PowerupType.Mower:
                mountAnimations = (Animation)Resources.Load("Animations/Mower", typeof(Animation));
                break;
            case PowerupManager.PowerupType.Pogo:
                mountAnimations = (Animation)Resources.Load("Animations/Pogo", typeof(Animation));
                break;
            case PowerupManager.PowerupType.Skateboard:
                mountAnimations = (Animation)Resources.Load("Animations/Skateboard", typeof(Animation));
                break;
            case PowerupManager.PowerupType.Tricycle:
                mountAnimations = (Animation)Resources.Load("Animations/Tricycle", typeof(Animation));
                break;
        }

        if(mountAnimations != null) {
            UtilScript.Log("Loading animations for " + mountType.ToString());
            foreach(AnimationState anim in mountAnimations) {
                _animation.AddClip(anim.clip, anim.name);
            }
            currentMountAnimations = mountAnimations;
        }
        currentMountType = mountType.ToString();
    }

    /// <summary>
    /// Turns the camera off half a second after Start. BeforeIntro turns it back on.
    /// </summary>
    IEnumerator DelayedDisableCamera() {
        yield return new WaitForSeconds(0.5f);
        myCam.myCamera.GetComponent<Camera>().enabled = false;
    }

    /// <summary>
    /// Order matters here. GetGameSettings runs first so the tuning values are in place, and the
    /// singletons are cached before LoadStreaker and Init use them. LoadStreaker must come before
    /// Init because Init walks _animation and reads the player model's position.
    /// </summary>
    void Start()
    {
        GetGameSettings();
        currentDeathType = GameOverScript.DeathType.None;

        myTransform = transform;
        originalHeight = myTransform.position.y;
        inputHandler = InputHandler.instance;
        soundManager = SoundManager.GetInstance;
        pauseHandler = PauseHandler.GetInstance;
        tileGenerator = TileGenerator.GetInstance;
        chaseMeter = ChaseMeter.GetInstance;
        gameHud = GameHud.GetInstance;
        myCam = CameraArm.instance;

        LoadStreaker(false, true);
        LoadOptionalAnimations();

        Init();
        StartCoroutine("DelayedDisableCamera");
    }

    /// <summary>
    /// Builds the racer's clip set. Shared clips are added first, then character clips only under
    /// names not yet present, so a shared clip wins over a same-named character clip. Every clip is
    /// set to speed 0.666666 except the stumble and carve clips, which are reset to 1. The intro
    /// name becomes the last clip whose name contains "intro".
    /// </summary>
    void InitializeAnimations() {
        Debug.Log("Initializing animations for racer: " + currStreaker);
        _animation = playerModel.GetComponent<Animation>();
        //Load shared animations
        Animation sharedAnims = (Animation)Resources.Load("Animations/AllAnimations", typeof(Animation));
        foreach(AnimationState anim in sharedAnims) {
            if(_animation.GetClip(anim.name) == null) {
                _animation.AddClip(anim.clip, anim.name);
            }
        }

        //Load all player specific animations
        Animation playerAnims = (Animation)Resources.Load("Animations/" + currStreaker + "Animations", typeof(Animation));
        foreach(AnimationState anim in playerAnims) {
            if(_animation.GetClip(anim.name) == null) {
                _animation.AddClip(anim.clip, anim.name);
            }
        }

        foreach(AnimationState anim in _animation) {
            anim.speed = 0.666666f;
            if(anim.name.Contains("intro")) {
                introAnimationName = anim.name;
            }
        }

        _animation["stumbleLeft"].speed = 1f;
        _animation["stumbleRight"].speed = 1f;

        _animation["carveLeft"].speed = 1f;
        _animation["carveRight"].speed = 1f;

        // Only when an intro clip exists. The land-sound event fires at 75% of the clip, calling
        // IntroLandSound on PlayerAnimationEvents. The Array.Exists check stops the event being
        // added again, since the clip's event list persists across reloads.
        if(_animation[introAnimationName]) {
            if(playerModel.GetComponent<PlayerAnimationEvents>() == null) {
                PlayerAnimationEvents playerAnimations = playerModel.AddComponent<PlayerAnimationEvents>();
                playerAnimations.landSound = (AudioClip)Resources.Load("Sounds/Game/SndGame_Landing", typeof(AudioClip));
            }
            AnimationEvent animEvent = new AnimationEvent();
            animEvent.time = 0.75f * _animation[introAnimationName].length;
            animEvent.functionName = "IntroLandSound";
            if(!Array.Exists(_animation[introAnimationName].clip.events, e => e.functionName == "IntroLandSound")) {
                _animation[introAnimationName].clip.AddEvent(animEvent);
            }
        }
    }

    /// <summary>
    /// Replaces any previous model with a fresh instance of the chosen character, parented at the
    /// controller's origin. It then pulls board, joint and head transforms from PlayerModelHooks,
    /// applies the equipped board's material, and rebuilds animations and voice clips for the new
    /// character.
    /// </summary>
    public void LoadStreaker(bool forActualGame, bool useRandom)
    {
        if(playerModel) {
            Destroy(playerModel);
        }

        InitStreaker(useRandom);

        Debug.Log("Loading surfer: " + currStreaker);

        GameObject playerModelPrefab = (GameObject)Resources.Load("SnowSurfers/" + currStreaker);
        playerModel = (GameObject)Instantiate(playerModelPrefab);

        //Setup other variables
        playerModel.transform.parent = transform;
        playerModel.transform.localPosition = Vector3.zero;
        playerModel.transform.localRotation = Quaternion.identity;
        playerModelHooks = playerModel.GetComponent<PlayerModelHooks>();
        boardTransform = playerModelHooks.boardTransform;
        masterJoint = playerModelHooks.masterJoint;
        headTransform = playerModelHooks.head;

        // The material path is "SnowBoards/" plus the board's name plus "Material", so every board
        // item needs a matching material resource.
        BoardItem currBoard = (BoardItem)InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.Board);
        Material boardMaterial = (Material)Resources.Load("SnowBoards/" + currBoard.boardName + "Material", typeof(Material));

        playerModelHooks.boardMesh.GetComponent<Renderer>().sharedMaterial = boardMaterial;

        InitializeAnimations();

        modelOffset = playerModel.transform;

        LoadVO();

        if(!useRandom && InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.Fun) != null) {
            string productKey = InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.Fun).productKey;
        }
        modelOffset.localPosition = Vector3.zero;
    }

    public void UnloadHeadModes() {
    }

    public void PlayRunAnimation() {
        _animation.CrossFade("idle");
    }

    /// <summary>
    /// Lists are recreated on every call, so switching characters never mixes voice sets. Later
    /// code indexes jumpVO and damageVO with Random.Range(0, Count), which requires the Jump and
    /// Damage folders to hold at least one clip.
    /// </summary>
    public void LoadVO() {
        damageVO = new List<AudioClip>();
        endSlideVO = new List<AudioClip>();
        jumpVO = new List<AudioClip>();
        pelicanGrabVO = new List<AudioClip>();
        runAwayVO = new List<AudioClip>();
        shadowGrabVO = new List<AudioClip>();
        vacuumGrabVO = new List<AudioClip>();

        string playerSex = string.Empty;
        if(currStreaker.Contains("Male")) {
            playerSex = "Male";
        } else if(currStreaker.Contains("Female")) {
            playerSex = "Female";
        } else {
            playerSex = "Yeti";
        }

        // Each category loads every AudioClip under its folder, in whatever order Resources
        // returns them.
        UnityEngine.Object[] clips = Resources.LoadAll("Sounds/VO/Player/" + playerSex + "/Damage", typeof(AudioClip));
        for(int i = 0; i < clips.Length; i++) {
            damageVO.Add((AudioClip)clips[i]);
        }

        clips = Resources.LoadAll("Sounds/VO/Player/" + playerSex + "/EndSlide", typeof(AudioClip));
        for(int i = 0; i < clips.Length; i++) {
            endSlideVO.Add((AudioClip)clips[i]);
        }

        clips = Resources.LoadAll("Sounds/VO/Player/" + playerSex + "/Jump", typeof(AudioClip));
        for(int i = 0; i < clips.Length; i++) {
            jumpVO.Add((AudioClip)clips[i]);
        }

        clips = Resources.LoadAll("Sounds/VO/Player/" + playerSex + "/PelicanGrab", typeof(AudioClip));
        for(int i = 0; i < clips.Length; i++) {
            pelicanGrabVO.Add((AudioClip)clips[i]);
        }

        clips = Resources.LoadAll("Sounds/VO/Player/" + playerSex + "/RunAway", typeof(AudioClip));
        for(int i = 0; i < clips.Length; i++) {
            runAwayVO.Add((AudioClip)clips[i]);
        }

        clips = Resources.LoadAll("Sounds/VO/Player/" + playerSex + "/ShadowGrab", typeof(AudioClip));
        for(int i = 0; i < clips.Length; i++) {
            shadowGrabVO.Add((AudioClip)clips[i]);
        }

        clips = Resources.LoadAll("Sounds/VO/Player/" + playerSex + "/VacuumGrab", typeof(AudioClip));
        for(int i = 0; i < clips.Length; i++) {
            vacuumGrabVO.Add((AudioClip)clips[i]);
        }

        // Single clips for specific events. A missing file leaves the field null.
        bananaVO = (AudioClip)Resources.Load("Sounds/VO/Player/" + playerSex + "/Banana", typeof(AudioClip));
        manholeVO = (AudioClip)Resources.Load("Sounds/VO/Player/" + playerSex + "/Manhole", typeof(AudioClip));
        cheerVO = (AudioClip)Resources.Load("Sounds/VO/Player/" + playerSex + "/Cheer", typeof(AudioClip));
        groanVO = (AudioClip)Resources.Load("Sounds/VO/Player/" + playerSex + "/Groan", typeof(AudioClip));
    }

    /// <summary>
    /// Resets all per-run state and restarts the lane-shift coroutine. It stops every coroutine and
    /// clears the looping sound handles, so any boost, shield or stumble routine still in flight is
    /// abandoned without its closing steps.
    /// </summary>
    public void Init()
    {
        splitWidget.ActivateChildren(false);
        InitPOVAndControls();
        boostParticles.Stop();
        boostSpeedGlow.ToggleGlow(false);
        boostCamDistance = 0;

        skyboxActive = true;
        realGameOver = false;
        isPlayerOne = true;
        checkpointNum = 0;
        megaCoinBoost = false;
        atTopSpeed = false;
        inGameBoost = false;
        showFreeSpins = true;
        dailyDistanceTracker = 1f;
        // Loads or resets the daily distance counters before the run starts adding to them.
        GetDailyDistance();

        // Cash values come from remote settings, falling back to 10 and 100.
        buckValues = FetchSettings.GetInstance.GetListSetting<int>(new List<int>(), "BucksValues");
        if(buckValues.Count == 0) {
            UtilScript.LogError("Error fetching buck values, loading default values of 10 and 100");
            buckValues.Add(10);
            buckValues.Add(100);
        }

        spinsCollected = 0;
        // Previous-run and best distances from storage. FixedUpdate compares them against Distance
        // to decide when to show the "Last Run" and "Best Run" tombstones.
        lastRunDist = KeychainPrefs.GetInt("lastrundistance");
        bestRunDist = KeychainPrefs.GetInt("bestDistance");
        highScore = (int)KeychainPrefs.GetFloat("bestScore");
        BoxCollider myCollider = myTransform.GetComponent<BoxCollider>();
        myCollider.size = new Vector3(.6f, 1.54f, .76f);

        doingCarStumble = false;
        gameMode = (GameModeItem)InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.GameMode);
        runSpeedIncrease = 0.0005f;
        lookBackTimer = 0;
        maxSpeedReported = false;
        pauseShift = false;
        modelOffset.localPosition = Vector3.zero;
        modelOffset.localRotation = Quaternion.identity;

        blobShadowProjector.GetComponent<Renderer>().enabled = false;

        hitBanana = 0;
        hitBeehive = 0;
        hitGnomes = 0;
        hitHydrant = 0;

        tripped = false;
        run500NoGems = false;
        run2500NoTrip = false;
        run5000NoTrip = false;
        run1000NoGems = false;
        usedPowerup = false;

        resurrectionsUsed = 0;

        // Loop sources are nulled here, so IntroAnimation, SetStartVars and OnCollisionStay create
        // new ones when they next need them.
        ResetLoopingSounds();
        StopAllCoroutines();
        HideParticles();

        bestDist = KeychainPrefs.GetInt("bestDistance");
        totalDist = KeychainPrefs.GetInt("totalDistance");
        KeychainPrefs.SetFloat("currentScore", 0);
        KeychainPrefs.SetInt("currentRing", 0);

        myTransform = transform;
        originalPosition = playerModel.transform.position.z;

        if(_animation) {
            _animation.Stop();
        }
        // With identity rotation, TransformDirection(forward) gives world +Z, so every run starts
        // heading along +Z.
        myTransform.rotation = Quaternion.identity;
        moveDirection = transform.TransformDirection(Vector3.forward);

        GetComponent<Collider>().enabled = true;

        tileGenerator.startGame = false;

        tripping = false;
        boosting = false;
        shadowing = false;
        showShadowBridge = false;
        vacuuming = false;
        anyPowerUpActive = false;

        tricycling = false;
        mowing = false;
        skateboarding = true;
        pogoing = false;

        usedTricycle = false;
        usedPogo = false;
        usedSkateboard = false;

        if(chaseMeter)
            chaseMeter.gameOver = false;

        grounded = true;
        grinding = false;
        dying = false;
        ramp = false;
        isPlayingDeath = false;
        alreadySlowed = false;
        dead = false;

        queuedAction = Action.None;
        lastTurn = Action.None;
        lastHit = null;
        tiltVelocity = Vector3.zero;

        targetShift = 0f;
        // Speed starts at startSpeed, and the cap comes from the equipped game mode.
        runSpeed = startSpeed;
        maxSpeed = gameMode.GetSpeedMax();
        verticalSpeed = 0;
        runDistance = 0;

        sliding = 0;
        slideCount = 0;
        floor = GameValues.roadYardFloor;

        lost = false;
        won = false;

        StatsTracking.GetInstance.StartPlaySession();

        lastFloorTouched = GameValues.roadYardFloor;
        // Stopping by name and then starting by name guarantees exactly one GradualShift loop.
        // StopCoroutine(string) only affects routines started with a string.
        StopCoroutine("GradualShift");
        StartCoroutine("GradualShift");
    }

    /// <summary>
    /// Switches camera mode and re-times tricks. needCamReset makes the next landing or the end of
    /// a stumble call SetCamView again.
    /// </summary>
    public void SetFirstPersonView(bool enabled) {
        needCamReset = true;
        isThirdPerson = !enabled;
        SetCamView();
        SetAnimationSpeeds();
    }

    public void SetTiltControls(bool enabled) {
        usingTiltControls = enabled;
    }

    /// <summary>
    /// Reads the stored control and view toggles, where 1 means tilt or first person. Fog starts at
    /// 16 in third person and 26 in first person. It then counts clips named trick* and tumble*.
    /// SetAnimationSpeeds assumes those are numbered trick1..trickN and tumble1..tumbleN without
    /// gaps.
    /// </summary>
    public void InitPOVAndControls() {
        usingTiltControls = KeychainPrefs.GetInt("TiltToggleButton.TILT_KEY", 0) == 1;
        isThirdPerson = !(KeychainPrefs.GetInt("ViewToggleButton.VIEW_KEY", 0) == 1);

        RenderSettings.fogStartDistance = isThirdPerson ? 16f : 26f;

        //Initialize animations with correct speeds based on POV
        numTrickAnimations = 0;
        numTumbleAnimations = 0;
        foreach(AnimationState anim in _animation) {
            if(anim.name.StartsWith("trick")) {
                numTrickAnimations++;
            }
            if(anim.name.StartsWith("tumble")) {
                numTumbleAnimations++;
            }
        }


        SetAnimationSpeeds();
    }

    /// <summary>
    /// Third person plays tricks at 0.666666, tumbles at 0.75 and landing at 0.66666. First person
    /// speeds tricks to 1.5 and landing to 1.2, and leaves tumble speeds as they were.
    /// </summary>
    void SetAnimationSpeeds() {
        if(isThirdPerson) {
            for(int i = 1; i <= numTrickAnimations; i++) {
                _animation["trick" + i].speed = 0.666666f;
            }
            for(int i = 1; i <= numTumbleAnimations; i++) {
                _animation["tumble" + i].speed = 0.75f;
            }
            _animation["jumpLand"].speed = 0.66666f;
        } else {
            for(int i = 1; i <= numTrickAnimations; i++) {
                _animation["trick" + i].speed = 1.5f;
            }
            _animation["jumpLand"].speed = 1.2f;
        }
    }

    /// <summary>
    /// Prepares the intro. It re-enables the camera, drops any ghost line left from a previous
    /// race, resets the cash count and reloads the equipped character with useRandom false.
    /// BasedOnClipBounds culling lets the intro animate even before renderers are visible;
    /// ChangeCullingType switches it back.
    /// </summary>
    public void BeforeIntro() {
        myCam.myCamera.GetComponent<Camera>().enabled = true;

        if(ghostLineObj != null) {
            Destroy(ghostLineObj.gameObject);
            ghostLineObj = null;
        }

        _animation.cullingType = AnimationCullingType.BasedOnClipBounds;

        bucksCollected = 0;
        playingIntro = true;
        LoadStreaker(true, false);
        InitPOVAndControls();
    }

    /// <summary>
    /// The equipped streaker item wins. With none equipped, one of five fixed names is chosen at
    /// random; useRandom does not affect the choice.
    /// </summary>
    void InitStreaker(bool useRandom)
    {
        StreakerItem currStreakerItem = (StreakerItem)InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.Streaker);
        if(currStreakerItem != null)
        {
            currStreaker = currStreakerItem.streakerName;
        }
		else
		{
			string[] poss = {"FemaleA", "FemaleB", "MaleA", "MaleB", "Yeti"};
			currStreaker = poss[UnityEngine.Random.Range(0, poss.Length)];
		}
    }

    public void Renderers(bool turnOn)
    {
        playerModelHooks.Renderers(turnOn, isThirdPerson);
    }

    public void SetCamView() {
        myCam.SetLocalCameraPos(isThirdPerson);
        playerModelHooks.HeadRenderer(true, isThirdPerson);
    }

    /// <summary>
    /// Starts the intro pose and audio and returns how long the intro takes at its playback speed.
    /// For example, a 3 s clip at 0.666666 speed returns about 4.5 s. The skateboard loop source is
    /// created on first use and reused after that.
    /// </summary>
    public float IntroAnimation() {
        if(skateboardLoop == null) {
            skateboardLoop = soundManager.PlaySoundLoopingNoSource(skateboardLoopSound, SoundManager.SoundType.GameSounds);
        } else {
            ToggleIdleSound(true);
        }
        modelOffset.localRotation = Quaternion.Euler(0, 90, 0);
        LoseTrail();
        _animation[introAnimationName].speed = 0.666666f;
        _animation.CrossFade(introAnimationName);

        slideTimer = 0;

        StartCoroutine(ChangeCullingType());
        return _animation[introAnimationName].length / _animation[introAnimationName].speed;
    }

    IEnumerator ChangeCullingType() {
        yield return new WaitForSeconds(0.5f);
        _animation.cullingType = AnimationCullingType.BasedOnRenderers;
    }

    /// <summary>
    /// Ends the intro state, returns idle to normal speed, starts the run animation and attaches a
    /// fresh trail.
    /// </summary>
    public void RunAfterIntro() {
        ToggleIdleSound(true);
        playingIntro = false;
        _animation["idle"].speed = 1f;
        Running(true);
        StartNewTrail();
    }

    public void ToggleIdleSound(bool enabled) {
        if(skateboardLoop != null) {
            if(enabled) {
                skateboardLoop.Play();
            } else {
                skateboardLoop.Stop();
            }
        }
    }

    /// <summary>
    /// Returns Distance adjusted by how far the ghost line is ahead, or -1 when there is none. The
    /// gap is multiplied by its own size within -20 to 4, by 4 above that, and by 20 below. A ghost
    /// 3 units ahead adds 9, one 10 ahead adds 40, and one 30 behind subtracts 600.
    /// </summary>
    public float GetGhostLineDistance() {
        if(ghostLineObj != null) {
            float speedMultiplier = 10f;
            float rubberBandDistance = ghostLineObj.position.z - myTransform.position.z;
            if(rubberBandDistance > 4f) {
                speedMultiplier = 4f;
            } else if(rubberBandDistance < -20f) {
                speedMultiplier = 20f;
            } else {
                speedMultiplier = Mathf.Abs(rubberBandDistance);
            }
            return Distance + (rubberBandDistance * speedMultiplier);
        }
        return -1;
    }

    /// <summary>
    /// Unparents the current trail so it stays where it was left and fades out, then destroys it
    /// 1.5 s later.
    /// </summary>
    void LoseTrail()
    {
        if(trailObject != null)
        {
            trailObject.parent = null;
            toDelete = trailObject.gameObject;
            Destroy(toDelete, 1.5f);
        }
    }

    /// <summary>
    /// Detaches the old trail first, then spawns a new one on the board at trailStartPos and
    /// trailStartRot.
    /// </summary>
    void StartNewTrail() {
        LoseTrail();
        if(trailPrefab != null) {
            trailObject = (Transform)Instantiate(trailPrefab, boardTransform.position + trailStartPos, Quaternion.identity);
            trailObject.parent = boardTransform;
            trailObject.localPosition = trailStartPos;
            trailObject.localRotation = trailStartRot;
        }
    }

    /// <summary>
    /// Called when the race starts. It records startTime, loads tiles, sizes the HUD bar to
    /// trackLength plus 60 and spawns a ghost line only for list-driven races. The air loop is
    /// created and immediately stopped so later jumps can call airLoop.Play without a null check.
    /// </summary>
    public void SetStartVars()
    {
        _animation["idle"].speed = 1.25f;
        startTime = Time.time;
        topSpeed = startSpeed;
        tileGenerator.LoadTiles();
        if(gameHud.guiHud) {
            gameHud.guiHud.SetTotalDistance(trackLength + 60f);
        }
        if(tileGenerator.readTilesFromList)
        {
            ghostLineObj = (Transform)Instantiate(ghostLine, myTransform.position, Quaternion.identity);
            ghostLineObj.GetComponent<GhostLine>().StartLine(startTime);
        }
        playerData = new List<float>();
        playerStumbleData = new List<float>();
        playerDataTracker = 1;

        if(airLoop == null) {
            airLoop = soundManager.PlaySoundLoopingNoSource(airLoopSound, SoundManager.SoundType.GameSounds);
        }
        airLoop.Stop();
    }

    /// <summary>
    /// Returns a random length for the track
    /// </summary>
    private float GetRandomTrackLength()
    {
        // With the defaults, (2200 - 1200 + 1) / 100 truncates to 10. Range(0, 11) over ints gives
        // 0 to 10, so the result is one of 1200, 1300, …, 2200.
        int trackLengthRange = (int)(((MAX_TRACK_LENGTH - MIN_TRACK_LENGTH) + 1) / TRACK_LENGTH_INCREMENT);
        return MIN_TRACK_LENGTH + TRACK_LENGTH_INCREMENT * UnityEngine.Random.Range(0, trackLengthRange + 1);
    }

    /// <summary>
    /// Landing detection, run from FixedUpdate. The turning flags are cleared even while paused,
    /// because that check comes before the pause return.
    /// </summary>
    private void FormerlyKnownAsUpdate()
    {
        //If next tile doesn't turn and current tile doesn't turn either turn state is false
        if(tileGenerator.nextTile && !tileGenerator.currentTile.turn && !tileGenerator.nextTile.turn) {
            turningLeft = turningRight = false;
        }

        //Stop everything if we are paused
        if(pauseHandler.IsPaused || dying) {
            return;
        }

        if(tileGenerator == null) {
            tileGenerator = TileGenerator.GetInstance;
        }

        if(tileGenerator.currentTile == null) {
            UtilScript.Log("Current tile is null\n" + tileGenerator.PrintTileMap());
        }

        //Get Running Animation going
        if(!_animation.isPlaying && tileGenerator.startGame && !isPlayingDeath) {
            Running(true);
        }

        // Heights are compared in rounded tenths. With a floor of F, the racer counts as touching
        // down once y rounds to F - 1.5 or below. It then lands only while falling, which snaps y
        // to F - 1.5 and zeroes vertical speed.
        if(Mathf.RoundToInt(myTransform.position.y * 10f) <= (GetCurrentFloor() - 1.5f) * 10f) {
            if(verticalSpeed < 0) {
                airLoop.Stop();
                verticalSpeed = 0;
                jumping = false;
                lastFloorTouched = GetCurrentFloor();
                myTransform.position = new Vector3(myTransform.position.x, -1.5f + GetCurrentFloor(), myTransform.position.z);

                grounded = true;
                // In first person, landing after the first unit of distance re-seats the camera,
                // unless the racer is grinding.
                if(Distance > 1f && !grinding && !isThirdPerson)
                {
                    myCam.SetLocalCameraPos(isThirdPerson);
                }
                StartNewTrail();
                // Landing effects (loop, sound, snow, land animation) play only on the road/yard
                // floor, not when touching down on a rail.
                if(GetCurrentFloor() == GameValues.roadYardFloor) {
                    skateboardLoop.Play();
            
                    soundManager.PlaySoundNoSource(landSound, soundManager.GetSoundVol() * 0.5f);
                    snowLandParticles.Play();
                    snowConstantParticles.Play();
                    // The land animation is skipped during a tumble, a grind or in first person,
                    // where idle is faded in instead.
                    if(!IsPlayingTumble() && !_animation.IsPlaying("grind") && isThirdPerson) {
                        _animation.Play("jumpLand");
                    } else {
                        _animation.CrossFade("idle");
                    }

                    if(needCamReset) {
                        SetCamView();
                        needCamReset = false;
                    }
                }
            }
        } else {
            grounded = false;
        }

        if(!tileGenerator.startGame) {
            return;
        }
    }

    /// <summary>
    /// Input is read every rendered frame. Movement itself runs in FixedUpdate, so a swipe is never
    /// missed between physics steps.
    /// </summary>
    void Update()
    {
        if(playingOpenAnim) {
            return;
        }
        //Update smoothed movement direction
        if(!tileGenerator.startGame || pauseHandler.IsPaused || dying) {
            return;
        }

        UpdateSmoothedMovementDirection();
    }

    /// <summary>
    /// Plain forward motion with no gravity, lane logic or distance counting, used for the
    /// main-menu backdrop and for the end-of-race glide. It also adds to the speed tally used for
    /// the run average.
    /// </summary>
    void LoopingUpdate() {
        if(gameHud.inMainMenu) {
            return;
        }
        myTransform.rotation = Quaternion.LookRotation(moveDirection);
        Vector3 temp = new Vector3(0, verticalSpeed, runSpeed);
        temp *= Time.deltaTime;

        runsSpeedTally += runSpeed;
        speedSamples++;
        myTransform.Translate(temp);
    }

    void LateUpdate()
    {
        
    }

    /// <summary>
    /// Main physics step. In the menu only LoopingUpdate runs. During a race the order is landing
    /// check, distance counters, skybox, tilt, tombstones, then gravity, movement, distance and
    /// floor clamp.
    /// </summary>
    void FixedUpdate()
    {
        if(gameHud && gameHud.inMainMenu) {
            LoopingUpdate();
            return;
        }

        //Dont update position more often than frameRate of physics engine
        if(playingOpenAnim || !tileGenerator.startGame || pauseHandler.IsPaused || dying) {
            return;
        }

        if(Time.time > envelopeTimer && playEnvelope)
        {
            StartCoroutine(PlayParticleAndDie(envelopeParticle));
            envelopeTimer = Time.time + UnityEngine.Random.Range(5f, 15f);
        }

        FormerlyKnownAsUpdate();

        // Awards daily distance every 10 units. Setting the tracker to Distance + 1 stops it
        // firing again within the same 10-unit mark. At Distance 20.3, 10 is added and the tracker
        // becomes 21.3, so further steps at 20.x are ignored.
        if((int)Distance % 10 == 0
            && Distance > dailyDistanceTracker
            && !tileGenerator.tutorial
            )
        {
            dailyDistanceTracker = Distance + 1f;
            float multiplier = 0;
            DailyDistanceTotal += 10;
            DailyDistanceBux += 10 + 10 * (multiplier / 100);
            
            if(showFreeSpins)
            {
                DailyDistanceSpins += 10 + 10 * (multiplier / 100);
            }
        }

        // Records a timing sample every 25 units, using the same +1 guard as the daily counter.
        if((int)Distance % 25 == 0 && Distance > playerDataTracker) {
            playerDataTracker = Distance + 1f;
            playerData.Add(((Time.time - startTime) / 1.5f));

        }

        // In third person the skybox is active only for the first 10% and last 10% of the track.
        // With trackLength 2000 it switches off after 200 and back on after 1800.
        if(isThirdPerson)
        {
            if(Distance > trackLength * 0.9f)
            {
                if(!skyboxActive)
                {
                    skybox.SetActiveRecursively(true);
                    skyboxActive = true;
                }
            }
            else if(Distance > trackLength * 0.1f)
            {
                if(skyboxActive)
                {
                    skybox.SetActiveRecursively(false);
                    skyboxActive = false;
                }
            }
        }

        if(!isPlayingDeath)
        {
            CheckTilt();
        }

        // Tombstone priority on each check: a social tombstone for the current score first, then a
        // friend's score at this distance, then the previous run, then the best run. The last two
        // set their shown flag only when ShowTombstone reports success, so a failed attempt is
        // retried on a later check.
        if(distanceUpdateCount++ >= 45f)
        {
            gameHud.friendNameOnTombstone = false;
            distanceUpdateCount = 0;
            if(!tileGenerator.TombstonePending())
            {
                string friendsName;
                if(fbTombstoneTracker != null && fbTombstoneTracker.CheckTombstone((long)gameHud.currScore, out friendsName))
                {
                    gameHud.friendNameOnTombstone = true;
                    tileGenerator.ShowTombstone(friendsName);

                }
                else if(LeaderboardManager.GetInstance != null && ((friendsName = LeaderboardManager.GetInstance.CheckForFriendsScore(Distance)) != null))
                {
                    gameHud.friendNameOnTombstone = true;
                    tileGenerator.ShowTombstone(friendsName);
                }
                else if(!lastRunShown && Distance > lastRunDist && lastRunDist > 50 && lastRunDist != bestRunDist)
                {
                    if(tileGenerator.ShowTombstone("Last Run"))
                        lastRunShown = true;
                }
                else if(!bestRunShown && Distance > bestDist && bestRunDist > 50 && tileGenerator.ShowTombstone("Best Run"))
                {
                    bestRunShown = true;
                }
            }
        }

        if(!tileGenerator.tutorial)
        {
            // Run flags for milestones without gems or trips. Once set they stay true for the run;
            // Init clears them.
            if(Distance >= 500f && ringCollector.currRings == 0)
                run500NoGems = true;
            if(Distance >= 1000f && ringCollector.currRings == 0)
                run1000NoGems = true;
            if(Distance >= 2500f && !tripped)
                run2500NoTrip = true;
            if(Distance >= 5000f && !tripped)
                run5000NoTrip = true; 
        }

        // prevPosition is taken before any movement this step, so the distance delta below covers
        // exactly this step's move.
        prevPosition = myTransform.position;

        ApplyGravity();

        if(myTransform.rotation != Quaternion.LookRotation(moveDirection)) {
            myTransform.rotation = Quaternion.LookRotation(moveDirection);
        }

        // Velocity in the racer's local frame: y is vertical speed and z is forward speed.
        // Translate uses self space, so this follows the facing set from moveDirection just above.
        Vector3 temp = new Vector3(0, verticalSpeed, runSpeed);
        if(ramp) {
            // While on a ramp, the vertical part gains runSpeed times Mathf.Tan(32.2f), so the
            // climb grows with forward speed.
            temp = new Vector3(0, temp.y + (runSpeed * Mathf.Tan(32.2f)), temp.z);
        }
        // Multiply it by speed.
        temp *= Time.deltaTime;

        //If we are at a turn limit how far we move forward/backward so that we are sure to make the turn if we push a direction
        if(tileGenerator.currentTile.turn || (tileGenerator.nextTile != null && tileGenerator.nextTile.turn)) {
            temp = Vector3.Min(temp, maxMovement);
        }

        lastMovement3 = lastMovement2;
        lastMovement2 = lastMovement1;
        lastMovement1 = temp;

	if (!dying && !pauseHandler.IsPaused) {
	        myTransform.Translate(temp);
	}

        float thisFrameDistance = 0;
        //Handle Direction and Backwards/Forwards travel and distance calcualtion
        if(Mathf.Abs(moveDirection.x) == 1) {
            thisFrameDistance = Mathf.Abs(myTransform.position.x - prevPosition.x);
        } else {
            thisFrameDistance = Mathf.Abs(myTransform.position.z - prevPosition.z);
        }

        if(!gameHud.inMainMenu) {
            runDistance += thisFrameDistance;
        }
        // Distance can never exceed the track length, so progress readouts stop at the finish.
        if(runDistance > trackLength) {
            runDistance = trackLength;
        }

        // Keeps the racer from sinking below the current floor, except while resurrecting. While
        // boosting, this also counts as a landing, because the boosted floor sits 0.65 higher.
        if(myTransform.position.y < -1.5f + GetCurrentFloor() && !resurrecting) {
            myTransform.position = new Vector3(myTransform.position.x, -1.5f + GetCurrentFloor(),
                myTransform.position.z);
            if(boosting) {
                lastFloorTouched = GetCurrentFloor();
                verticalSpeed = 0;
            }
        }

        // A non-mount powerup on the current tile is pushed forward at 35% of runSpeed along the
        // racer's axes, so it stays ahead of the racer for a while.
        PowerupControl currPowerup = tileGenerator.currentTile.currentPowerUp;
        if(currPowerup != null && !currPowerup.isMount) {
            currPowerup.transform.Translate(new Vector3(0, 0, runSpeed * 0.35f * Time.deltaTime), myTransform);
        }
    }



    /// <summary>
    /// Reads this frame's input event. During a boost, left and right swipes drop the whole frame's
    /// handling, including jump queuing. Nothing is handled while the death animation plays.
    /// </summary>
    private void UpdateSmoothedMovementDirection()
    {
        InputHandler.InputEvent currentInputEvent = inputHandler.GetInputEvent();

        if(currentInputEvent == InputHandler.InputEvent.SwipeLeft || currentInputEvent == InputHandler.InputEvent.SwipeRight)
        {
            if(boosting)
                return;
        }

        if(isPlayingDeath)
            return;

        UpdateCurrentSpeed(currentInputEvent);
    }

    /**
    * Turn the streaker
    */
    void TurnStreaker(float direction) {
        if(isPlayingDeath) {
            UtilScript.LogError("HERP DERP BUG");
            return;
        }


        turnDirection = direction;
        myCam.Turn(direction);

        if(turnDirection == 1) {
            turningRight = false;
            StartCoroutine(LastTurn(Action.TurnRight));
        } else {
            turningLeft = false;
            StartCoroutine(LastTurn(Action.TurnLeft));
        }

        // User can only turn on the turning tile
        if(tileGenerator.currentTile.turn) {
            // Set this to true so we don't have 2 stepSounds play at the same time
            tileGenerator.currentTile.playerAlreadyTurned = true;
        }

        Vector3 tempMoveDirection = turnDirection * myTransform.right;
        if(tempMoveDirection != Vector3.zero) {
            moveDirection = tempMoveDirection.normalized;
        }
    }

    /// <summary>
    /// Handles input despite its name. A swipe up, or a tilt flick where x acceleration rises more
    /// than 0.25 since the last frame, queues a jump. Left and right swipes step targetShift
    /// between the three lanes. Queued actions are only carried out while grounded or on a ramp.
    /// </summary>
    private void UpdateCurrentSpeed(InputHandler.InputEvent inputEvent) {
        if(inputEvent == InputHandler.InputEvent.SwipeUp && !boosting) {
            StartCoroutine(QueueAction(Action.Jump));
        }
        if(usingTiltControls && lastYAccel != 0) {
            if(Input.acceleration.x - lastYAccel > tiltJumpThreshold) {
                StartCoroutine(QueueAction(Action.Jump));
            }
        }

        lastYAccel = Input.acceleration.x;

        //Swipe Left
        if(inputEvent == InputHandler.InputEvent.SwipeLeft) {
            // Lane logic going left: from the right lane (2) to centre, from centre to -2, and at
            // -2 a stumble against the edge instead. The carve animation plays only when a move is
            // actually possible.
            if(!tripping && !dying && !usingTiltControls) {
                //Request a left Turn
                lastTurn = Action.TurnLeft;

                //We are far enough away from the left side of the road, continue translating to the left
                if(grounded && targetShift > -1.99f) {
                    PlayCarveAnimation(true);
                }

                //If not at the center don't turn and enter shift mode
                if(targetShift > 0.1f) {
                    targetShift = 0f;
                } else if(targetShift > -1.99f) {
                    targetShift = -2f;
                } else {
                    StartCoroutine(StumbleAnimation(false, "stumbleLeft"));
                }

                // Swiping during the climb onto a rail cancels it and drops back to the road
                // floor.
                if(transitioningToRail) {
                    StopCoroutine("TransitionToRail");
                    verticalSpeed = 0;
                    floor = GameValues.roadYardFloor;
                }
                //If don't allow player to shift too far from the car pos value
                if(targetShift < -2f) {
                    targetShift = -2f;
                }
                if(targetShift > 2f) {
                    targetShift = 2f;
                }
            }
        }

        //Swipe Right
        if(inputEvent == InputHandler.InputEvent.SwipeRight && !tripping && !dying && !usingTiltControls) {
            //Request a right Turn
            lastTurn = Action.TurnRight;

            //We are far enough away from the right side of the road, continue translating to the right
            if(grounded && targetShift < 1.99f) {
                PlayCarveAnimation(false);
            }
            //If not at the center don't turn and enter shift mode
            if(targetShift < -0.1f) {
                targetShift = 0f;
            } else if(targetShift < 1.99f) {
                targetShift = 2f;
            } else {
                StartCoroutine(StumbleAnimation(false, "stumbleRight"));
            }

            if(transitioningToRail) {
                StopCoroutine("TransitionToRail");
                verticalSpeed = 0;
                floor = GameValues.roadYardFloor;
            }
            //If don't allow player to shfit too far from the center
            if(targetShift < -2f) {
                targetShift = -2f;
            }
            if(targetShift > 2f) {
                targetShift = 2f;
            }
        }

        //Handle Jumping
        if(grounded && myTransform.position.y <= 0f + floor || ramp) {
            //Jumping has the Highest Precedence over sliding
            if(queuedAction == Action.Jump) {
                jumping = true;
                skateboardLoop.Stop();
                airLoop.Play();
                snowConstantParticles.Stop();
                verticalSpeed = jumpSpeed;

                if(!IsPlayingTumble()) {
                    GetCurrentJumpAnim(true);
                }

                LoseTrail();
                slideTimer = 0;
                queuedAction = Action.None;
                if(sliding > 0) {
                    StopCoroutine("SkateboardStepAnimation");
                    StopCoroutine("Slide");
                    sliding = 0;
                }
                slideCount = 0;
                soundManager.PlaySoundNoSource(skateboardPickupSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, UnityEngine.Random.Range(0.9f, 1.1f));
                soundManager.PlaySoundNoSource(jumpVO[UnityEngine.Random.Range(0, jumpVO.Count)], soundManager.GetSoundVol(), SoundManager.SoundType.VO, UnityEngine.Random.Range(0.9f, 1.1f));
            } else if(queuedAction == Action.Slide) {
                // A slide is consumed even while boosting, but only starts the Slide routine when
                // not boosting.
                if(!boosting) {
                    slideCount++;
                    StopCoroutine("SkateboardStepAnimation");
                    StartCoroutine("Slide");
                }
                queuedAction = Action.None;
            }
        }
    }
    /// <summary>
    /// Queues an action for 0.5 s. Two swipes 0.3 s apart raise the count to 2. When the first
    /// expires the count is 2, so it leaves the second request in place; the second clears it at
    /// 0.8 s.
    /// </summary>
    private IEnumerator QueueAction(Action actionToQueue) {
        numActionsQueued++;
        queuedAction = actionToQueue;
        yield return new WaitForSeconds(0.5f);

        if(numActionsQueued == 1) {
            queuedAction = Action.None;
        }
        numActionsQueued--;
    }

    /// <summary>
    /// Remembers a turn for one second. Another LastTurn started meanwhile can be cleared early
    /// when the older one expires.
    /// </summary>
    private IEnumerator LastTurn(Action action) {
        lastTurn = action;
        yield return new WaitForSeconds(1f);
        lastTurn = Action.None;
    }

    private IEnumerator StartRunningAgain() {
        yield break;
    }

    private IEnumerator Slide() {
        if(sliding > 0) {
            yield break;
        }
    }

    /// <summary>
    /// Boosting raises the effective floor by 0.65, so the boosting racer rides higher above the
    /// surface.
    /// </summary>
    public float GetCurrentFloor() {
        if(boosting) {
            return floor + 0.65f;
        } else {
            return floor;
        }
    }

    /// <summary>
    /// Gravity only acts while airborne or rising, so a grounded racer keeps zero vertical speed.
    /// In FixedUpdate, Time.deltaTime is the fixed step; with gravity 12 and a 0.02 s step, speed
    /// drops by 0.24 per step.
    /// </summary>
    private void ApplyGravity()
    {
        if(!grounded || verticalSpeed > 0) {
            verticalSpeed -= gravity * Time.deltaTime;
        }

        if(boosting) {
            jumping = true;
        }
    }

    /// <summary>
    /// Turns device tilt into a lane offset. acceleration.y is negated in portrait, scaled by 15
    /// and given a ±1.8 dead zone (a reading of 0.2 in landscape gives 3.0, minus 1.8, so 1.2). It
    /// is then smoothed toward the previous value and clamped to ±2.
    /// </summary>
    private void CheckTilt() {
        if(tripping || dying || !usingTiltControls) {
            return;
        }

        float x = 0f;
        x = Input.acceleration.y * ((Screen.orientation == ScreenOrientation.Portrait ? -1 : 1));
        x *= tiltAccelScale;

        if(x > maxScale) {
            x = x - maxScale;
        } else if(x < -maxScale) {
            x = x + maxScale;
        } else {
            x = 0f;
        }

        float delta = Mathf.Lerp(prevAccel, x, tiltFilter * Time.deltaTime);
        targetShift = delta;
        prevAccel = delta;

        //If don't allow player to shfit too far from the center
        targetShift = Mathf.Clamp(targetShift, -2f, 2f);
    }

    /// <summary>
    /// Runs for the life of the run, once per frame end, moving the body sideways toward
    /// targetShift unless pauseShift is set. Tilt mode smooth-damps toward the tile centre plus the
    /// offset on the axis across the heading, with a shorter smoothing time at higher speed.
    /// </summary>
    IEnumerator GradualShift() {
        float myTargetShift = 0f;
        float startTime = 0f;
        float startPos = 0f;
        while(true) {
            if(!pauseShift) {
                if(usingTiltControls) {
                    //Tilt Control
                    float shiftSpeed = 1f * startSpeed / runSpeed;
                    if(Mathf.Abs(moveDirection.x) == 1) {
                        myTransform.position = Vector3.SmoothDamp(myTransform.position, new Vector3(myTransform.position.x, myTransform.position.y, tileGenerator.currentTileCenter.z + targetShift * -1f * moveDirection.x), ref tiltVelocity, shiftSpeed * Time.deltaTime);
                    } else {
                        myTransform.position = Vector3.SmoothDamp(myTransform.position, new Vector3(tileGenerator.currentTileCenter.x + targetShift * moveDirection.z, myTransform.position.y, myTransform.position.z), ref tiltVelocity, shiftSpeed * Time.deltaTime);
                    }
                } else {
                    // Swipe mode restarts the interpolation whenever targetShift changes. The
                    // fraction is elapsed / 1.5 × (runSpeed / startSpeed) × 5, so at start speed
                    // the move completes in 0.3 s and at double speed in 0.15 s. Only world x is
                    // moved here.
                    if(myTargetShift != targetShift) {
                        myTargetShift = targetShift;
                        startTime = Time.time;
                        startPos = myTransform.position.x;
                    }
                    Vector3 temp = myTransform.position;
                    temp.x = Mathf.Lerp(startPos, targetShift, ((Time.time - startTime) / 1.5f * (runSpeed / startSpeed) * 5f));
                    myTransform.position = temp;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Detaches the effect from its pickup and keeps it at the model's position plus offset every
    /// frame, facing opposite the racer. With followJump the height follows the racer's root
    /// instead of the model. When playback ends, it is reparented to the given parent at local zero
    /// and deactivated.
    /// </summary>
    private IEnumerator PlayParticlesFollowingStreaker(ParticleSystem particles, Transform parent, Vector3 offset, bool followJump) {
        if(particles != null) {
            Vector3 newPos = modelOffset.transform.position;
            newPos.x += offset.x;
            newPos.y += offset.y;
            newPos.z += offset.z;
            particles.transform.position = newPos;
            particles.transform.parent = null;

            particles.gameObject.SetActiveRecursively(true);

            particles.Play();

            while(particles.isPlaying) {
                newPos.y = modelOffset.transform.position.y + offset.y;
                newPos.x = modelOffset.transform.position.x + offset.x;
                newPos.z = modelOffset.transform.position.z + offset.z;
                if(followJump) {
                    newPos.y = myTransform.position.y + offset.y;
                }
                particles.transform.position = newPos;
                particles.transform.rotation = myTransform.transform.rotation * Quaternion.Euler(0, 180, 0);
                yield return null;
            }
            particles.transform.parent = parent;
            particles.transform.localPosition = Vector3.zero;
            particles.gameObject.SetActiveRecursively(false);
        } else {
            UtilScript.LogError("No particle effect, was expecting one");
        }
    }


    /// <summary>
    /// Returns at once if already slowed, or when mowing with mower upgrade level 2 or higher.
    /// Otherwise it marks the run as tripped.
    /// </summary>
    private IEnumerator Trip(bool leftTrip, bool ignoreTripCoroutine = false) {
        if(alreadySlowed) {
            yield break;
        }

        if(mowing && InventoryManager.instance.GetUpgradeValue(InventoryManager.UpgradeableType.MowerUpgrade) >= 2) {
            yield break;
        }

        tripped = true;
        alreadySlowed = true;
        alreadySlowed = false;
    }

    private IEnumerator WaitForTripping() {
        yield return new WaitForSeconds(0.4f);
        tripping = false;
    }

    /// <summary>
    /// Resolves one hit. Mower upgrades can ignore it. Any slide is cancelled. If already slowed,
    /// nothing more happens. Otherwise a shield charge is spent, or speed is lost and a tumble
    /// plays. A 2 s blink follows, and alreadySlowed is cleared at the very end.
    /// </summary>
    private IEnumerator StumbleAnimation(bool largeStumble, string animationToPlay = "") {
        // Mower doesn't slow down on small stumble, and only slows slightly for large
        if(mowing && !largeStumble && InventoryManager.instance.GetUpgradeValue(InventoryManager.UpgradeableType.MowerUpgrade) >= 1) {
            yield break;
        }
        if(mowing && largeStumble && InventoryManager.instance.GetUpgradeValue(InventoryManager.UpgradeableType.MowerUpgrade) >= 2) {
            yield break;
        }

        StopCoroutine("StartRunningAgain");
        StopCoroutine("Slide");
        sliding = 0;

        if(alreadySlowed) {
            yield break;
        }

        skateboardLoop.Stop();
        myCam.ScreenShake(largeStumble);

        if(remainingShields <= 0) {
            // Callers pass an empty name for a generic hit, which picks tumble1..tumbleN at
            // random.
            if(animationToPlay.Length < 2)
            {
                int rnd = UnityEngine.Random.Range(1, numTumbleAnimations + 1);
                animationToPlay = "tumble" + rnd;
            }

            playerStumbleData.Add((Time.time - startTime) / 1.5f);

            // Loss = reduction × (runSpeed / startSpeed)^4. With startSpeed 12.8 and runSpeed 19.2
            // the ratio is 1.5 and 1.5^4 = 5.0625, so a large hit (0.5) costs about 2.53 and a
            // small one (0.25) about 1.27. A mega coin boost halves that.
            float stumbleSpeedLossVal = 0;
            if(largeStumble) {
                stumbleSpeedLossVal = LARGE_STUMBLE_SPEED_REDUCTION * Mathf.Pow((runSpeed / startSpeed), STUMBLE_FORMULA_EXPONENT);
            } else {
                stumbleSpeedLossVal = SMALL_STUMBLE_SPEED_REDUCTION * Mathf.Pow((runSpeed / startSpeed), STUMBLE_FORMULA_EXPONENT);
            }

            if(megaCoinBoost) {
                stumbleSpeedLossVal *= MEGA_COIN_STUMBLE_REDUCTION;
            }

            runSpeed -= stumbleSpeedLossVal;

            StopTopSpeed();

            // Speed never drops below startSpeed, or below startSpeed plus the mega coin bonus
            // while that boost is active.
            if(runSpeed < startSpeed) {
                runSpeed = startSpeed;
            }

            if(megaCoinBoost && runSpeed < startSpeed + MEGA_COIN_BOOST_VALUE) {
                runSpeed = startSpeed + MEGA_COIN_BOOST_VALUE;
            }

            soundManager.PlaySoundNoSource(damageVO[UnityEngine.Random.Range(0, damageVO.Count)], soundManager.GetSoundVol(), SoundManager.SoundType.VO, UnityEngine.Random.Range(0.9f, 1.1f));
            if(largeStumble) {
                StartCoroutine(Trip(false));
            }

            alreadySlowed = true;
            tripped = true;
            stumbleCount++;
            Chaser.instance.Trip(largeStumble);

            if(isThirdPerson) {
                _animation.CrossFade(animationToPlay);
            }
            if(sliding > 0) {
                StopCoroutine("Slide");
                sliding = 0;
            }

            LoseTrail();

            // Waits for the tumble's real playback time, length divided by speed, before attaching
            // a new trail. This wait also happens in first person, where no tumble is shown.
            yield return new WaitForSeconds(_animation[animationToPlay].length / _animation[animationToPlay].speed);

            StartNewTrail();
        } else {
            alreadySlowed = true;
            UseShield();
            yield return new WaitForSeconds(1f);
        }

        if(needCamReset) {
            SetCamView();
            needCamReset = false;
        }

        // Ten toggles 0.2 s apart: even counts hide the model and odd counts show it, giving 2 s
        // of blinking before it is shown for good.
        int numBlinks = 0;
        while(numBlinks < 10) {
            Renderers(numBlinks % 2 == 0 ? false : true);
            yield return new WaitForSeconds(0.2f);
            numBlinks++;
        }
        Renderers(true);

        if(isPlayingDeath) {
            playerModelHooks.headRenderer.enabled = true;
        }

        alreadySlowed = false;
    }

    private string GetCurrentRunAnim() {
        string currentRunAnimation = "idle";
        return currentRunAnimation;
    }

    /// <summary>
    /// Starting the run animation needs zero vertical speed, so it never interrupts a jump. It also
    /// resumes the skateboard loop if it is not already playing.
    /// </summary>
    private void Running(bool start) {
        if(start && !isPlayingDeath && verticalSpeed == 0) {
            if(skateboardLoop != null && !skateboardLoop.isPlaying) {
                skateboardLoop.Play();
            }
            _animation.CrossFade(GetCurrentRunAnim());
        } else if(!start) {
            _animation.Stop(GetCurrentRunAnim());
        }
    }

    private string GetCurrentStumbleAnim(bool large) {
        if(large) {
            return "largeStumble";
        } else {
            return "smallStumble";
        }
    }

    // left: true = carving left, false = carving right
    private void PlayCarveAnimation(bool left) {
        string animName = left ? "carveLeft" : "carveRight";
        if(jumping
            || sliding != 0
            || alreadySlowed)
            return;

        if(_animation.IsPlaying(animName) && _animation[animName].time < _animation[animName].length * 0.5f)
            return;

        if(!grinding) {
            soundManager.PlaySoundNoSource(skateboardPickupSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, UnityEngine.Random.Range(0.9f, 1.1f));
        }
        snowboardCarveParticles.Play();
        if(isThirdPerson) {
            _animation.CrossFade(animName);
        }
    }

    /// <summary>
    /// Plain "jump" unless a trick is allowed. Tricks pick trick1..trickN, or in first person 1 to
    /// 3 clamped to the number available. The clip is not played while boosting, but the name is
    /// still returned.
    /// </summary>
    private  string GetCurrentJumpAnim(bool playAnimation, bool allowTrick = false)
    {
        string jumpAnim = "jump";
        if(allowTrick) {
            int animNum = UnityEngine.Random.Range(1, numTrickAnimations + 1);
            if(!isThirdPerson) {
                animNum = UnityEngine.Random.Range(1, 4);
                animNum = Mathf.Clamp(animNum, 1, numTrickAnimations);
            }
            jumpAnim = "trick" + animNum;
        }

        if(playAnimation && !boosting) {
            _animation.CrossFade(jumpAnim);
        }
        return jumpAnim;
    }

    /// <summary>
    /// Waits until the racer climbs above roof standing height, then stops the climb. The floor
    /// becomes the roof only if a rail contact set grinding meanwhile; otherwise it falls back to
    /// the road.
    /// </summary>
    IEnumerator TransitionToRail() {
        skateboardLoop.Stop();
        snowConstantParticles.Stop();
        transitioningToRail = true;
        while(Mathf.RoundToInt(myTransform.position.y * 10f) <= (GameValues.roofFloor - 1.5f) * 10f) {
            yield return new WaitForEndOfFrame();
        }
        transitioningToRail = false;
        verticalSpeed = 0;
        if(grinding) {
            floor = GameValues.roofFloor;
        } else {
            floor = GameValues.roadYardFloor;
        }
    }

    /// <summary>
    /// After rising above roof height, a queued or active jump turns into a trick with its own
    /// launch speed. Without one, the racer stops rising there.
    /// </summary>
    IEnumerator RampTakeoff() {
        skateboardLoop.Stop();

        while(Mathf.RoundToInt(myTransform.position.y * 10f) <= (GameValues.roofFloor - 1.5f) * 10f) {
            yield return new WaitForEndOfFrame();
        }

        if(queuedAction == Action.Jump || jumping) {
            StopCoroutine("StartRunningAgain");
            GetCurrentJumpAnim(true, true);
            soundManager.PlaySoundNoSource(skateboardPickupSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, UnityEngine.Random.Range(0.9f, 1.1f));
            if(!jumping) {
                soundManager.PlaySoundNoSource(jumpVO[UnityEngine.Random.Range(0, jumpVO.Count)], soundManager.GetSoundVol(), SoundManager.SoundType.VO, UnityEngine.Random.Range(0.9f, 1.1f));
            }
            verticalSpeed = Mathf.Tan(32.2f) * (startSpeed * 0.45f);
            airLoop.Play();
            snowConstantParticles.Stop();
        } else {
            verticalSpeed = 0;
        }
    }

    /// <summary>
    /// Sets tripping for the given time, which blocks lane swipes and rail grinding until it ends.
    /// </summary>
    private IEnumerator BlockShift(float time) {
        tripping = true;
        yield return new WaitForSeconds(time);
        tripping = false;
    }

    /// <summary>
    /// Knocks the racer off a rail it ran into from below. From a side lane it goes to centre; from
    /// centre it goes to the side matching its x sign. The stumble direction follows the last turn,
    /// and shifting is blocked for 0.4 s.
    /// </summary>
    private void RailTrip() {
        if(targetShift != 0) {
            targetShift = 0;
        } else if(myTransform.position.x < 0) {
            targetShift = -2f;
        } else {
            targetShift = 2f;
        }

        if(lastTurn == Action.TurnLeft)
            StartCoroutine(StumbleAnimation(false, "stumbleLeft"));
        else
            StartCoroutine(StumbleAnimation(false, "stumbleRight"));
        StartCoroutine(BlockShift(0.4f));
    }

    /// <summary>
    /// Any contact ending resets the floor to the road and ends grinding. The grind loop is paused,
    /// not stopped, so OnCollisionStay can resume it.
    /// </summary>
    void OnCollisionExit(Collision hit) {

        if(hit.collider && hit.collider.CompareTag("Ramp")) {
            ramp = false;
        }

        floor = GameValues.roadYardFloor;

        grinding = false;
        if(grindLoop != null) {
            grindLoop.Pause();
        }

    }

    /// <summary>
    /// Rail contact. Hitting a rail at road height (rounded y at or below road floor minus 1.4)
    /// trips the racer. Otherwise the first contact starts the grind loop and animation, and every
    /// contact keeps the floor at the roof and grinding true. In first person the camera is aimed
    /// ahead and down.
    /// </summary>
    void OnCollisionStay(Collision hit)
    {

        if(hit.gameObject.CompareTag("GrindRail"))
        {
            if(!tripping) {
                if(transitioningToRail) {
                    StopCoroutine("TransitionToRail");
                    verticalSpeed = 0;
                    transitioningToRail = false;
                }

                if(!grinding) {
                    if(Mathf.RoundToInt(myTransform.position.y * 10f) <= (GameValues.roadYardFloor - 1.4f) * 10f) {
                        RailTrip();
                        return;
                    } else {
                        if(grindLoop == null) {
                            grindLoop = soundManager.PlaySoundLoopingNoSource(grindLoopSound, SoundManager.SoundType.GameSounds);
                        } else {
                            if(!grindLoop.isPlaying) {
                                grindLoop.Play();
                            }
                        }
                        _animation.CrossFade("grind");
                        LoseTrail();
                    }
                }

                floor = GameValues.roofFloor;
                grinding = true;
                if(!isThirdPerson)
                    myCam.myCamera.LookAt(myTransform.position + new Vector3(0, -5f, 40f));
            }
        }
    }

    private IEnumerator HitCheckpoint()
    {
        soundManager.PlaySoundNoSource(checkpointSound, soundManager.GetSoundVol());
        gameHud.ShowCheckpointText();
        yield break;
    }

    /// <summary>
    /// Mega coin speed-up. The bonus is added only if no coin boost is active, so a restart
    /// re-times the boost without stacking. The end time counts from the latest start and includes
    /// the sound wait; with defaults it lasts 3 × 1.5 = 4.5 s. The bonus is then removed once.
    /// </summary>
    private IEnumerator MegaCoinRoutine() {
        if(!megaCoinBoost) {
            runSpeed += MEGA_COIN_BOOST_VALUE;
        }

        megaCoinStartTime = Time.time;
        megaCoinBoost = true;
        StopCoroutine("PushCamForward");
        StartCoroutine("PullCamBack");
        snowConstantParticles.Stop();
        boostParticles.Play();
        soundManager.PlaySoundNoSource(speedBoostSound, soundManager.GetSoundVol());
        yield return new WaitForSeconds(speedBoostSound.length * 1.5f);

        if(boostLoop == null) {
            boostLoop = soundManager.PlaySoundLoopingNoSource(boostLoopSound, SoundManager.SoundType.GameSounds);
        }
        boostLoop.Play();
        while(Time.time < megaCoinStartTime + MEGA_COIN_BOOST_LENGTH * 1.5f) {
            yield return new WaitForEndOfFrame();
        }
        boostLoop.Stop();
        boostParticles.Stop();

        // The camera returns forward only if an in-game boost is not still holding it back.
        if(!inGameBoost) {
            StartCoroutine("PushCamForward");
            snowConstantParticles.Play();
        }

        runSpeed -= MEGA_COIN_BOOST_VALUE;
        megaCoinBoost = false;
    }

    /// <summary>
    /// Moves boostCamDistance from its current value to 1 in 0.025 steps about every 0.025 s, so
    /// going from 0 takes roughly a second. PushCamForward is the reverse, and boost routines stop
    /// one before starting the other.
    /// </summary>
    private IEnumerator PullCamBack()
    {
        while(boostCamDistance < 1f)
        {
            boostCamDistance += 0.025f;
            yield return new WaitForSeconds(0.025f);
        }

        boostCamDistance = 1f;
        yield break;
    }

    private IEnumerator PushCamForward()
    {
        while(boostCamDistance > 0f)
        {
            boostCamDistance -= 0.025f;
            yield return new WaitForSeconds(0.025f);
        }
        boostCamDistance = 0f;
        yield break;
    }

    /// <summary>
    /// Checkpoints show HUD text with a sound. Mega coins hide their renderer and restart the coin
    /// boost by name, so touching a second coin extends the first boost instead of running two.
    /// </summary>
    void OnTriggerEnter(Collider hit)
    {
        
        if(hit.CompareTag("Checkpoint"))
        {
            StartCoroutine("HitCheckpoint");
        }

        if(hit.CompareTag("MegaCoin"))
        {
            soundManager.PlaySoundNoSource(megaCoinSound, soundManager.GetSoundVol());
            megaCoinParticles.Play();
            hit.GetComponent<Renderer>().enabled = false;

            StopCoroutine("MegaCoinRoutine");
            StartCoroutine("MegaCoinRoutine");
            boostCount++;
        }
    }

    /// <summary>
    /// Main collision handler. While dying, only StumbleCar contacts get through. Ramps and pickups
    /// return early, and the remaining obstacles cost speed through StumbleAnimation.
    /// </summary>
    void OnCollisionEnter(Collision hit)
    {
        Tile currentTile = tileGenerator.currentTile;
        GameObject objectHit = hit.gameObject;

        if(isPlayingDeath || dead || (dying && !objectHit.CompareTag("StumbleCar"))) {
            return;
        }

        if(objectHit.CompareTag("SnowTunnelTop")) {
            // Hitting a tunnel top while y rounds to 1.2 or higher gives a small upward speed of
            // 2.
            if(Mathf.RoundToInt(myTransform.position.y * 10f) >= 12f) {
                verticalSpeed = 2f;
            }
        }

        // Starting a rail from the ground launches upward at half the forward speed and begins
        // TransitionToRail by name, so a swipe can cancel it.
        if(objectHit.CompareTag("GrindStart") && !jumping) {
            verticalSpeed = runSpeed * 0.5f;
            grounded = false;
            LoseTrail();
            StartCoroutine("TransitionToRail");
        }

        // Finish line. Movement stops and raceTime is stored in the same divided-by-1.5 measure as
        // the samples. The end animation is "finish" by default, and victory or defeat in
        // list-driven races. The timeout uses the longer of the game-over sound and that clip,
        // times 1.5 plus 0.25 s.
        if(objectHit.CompareTag("FinishLine")) {
            isPlayingDeath = true;
            pauseShift = true;
            dying = true;
            raceTime = (Time.time - startTime) / 1.5f;
            string deathName = "finish";
            if(tileGenerator.readTilesFromList) {
                float racerTime = 0;
                Player loser = GameState.instance.GetTurn() == Player.One ? Player.Two : Player.One;
                //If the other player has a lower time then they win
                if(racerTime > raceTime) {
                    deathName = "victory";
                } else {
                    deathName = "defeat";
                }
            }
            StartCoroutine(GameOverTimeOut(Mathf.Max(gameOverSound.length, _animation[deathName].length) * 1.5f + 0.25f, deathName, true));
        }

        // A ramp sets a launch speed that grows with runSpeed and queues a jump unless one is
        // already in progress. RampTakeoff then decides the outcome once the racer is above roof
        // height.
        if(objectHit.CompareTag("Ramp")) {
            verticalSpeed = Mathf.Tan(32.2f) * (runSpeed * 0.4f);

            if(!jumping)
                StartCoroutine(QueueAction(Action.Jump));

            LoseTrail();
            StartCoroutine(RampTakeoff());
            return;
        }


        //Only Player can collect cash power-ups
        if(objectHit.CompareTag("Powerup")) {
            PowerupControl cashPowerup = objectHit.GetComponent<PowerupControl>();
            if(cashPowerup.powerupType == PowerupManager.PowerupType.BucketOCash) {
                cashPowerup.RemoveFromScene(tileGenerator.currentTile);
                bucksCollected += buckValues[1];
                soundManager.PlaySoundNoSource(bucketOfBucksSound, soundManager.GetSoundVol());
                KeychainPrefs.SetInt("totalBucksCollected", KeychainPrefs.GetInt("totalBucksCollected", 0) + buckValues[1]);
                StartCoroutine(PlayParticlesFollowingStreaker(cashPowerup.particleOnActivate, cashPowerup.gameObject.transform, cashPowerup.activatedParticleOffset, cashPowerup.particlesFollowJump));
            } else if(cashPowerup.powerupType == PowerupManager.PowerupType.WadOCash) {
                cashPowerup.RemoveFromScene(tileGenerator.currentTile);
                bucksCollected += buckValues[0];
                soundManager.PlaySoundNoSource(bucksSound, soundManager.GetSoundVol());
                KeychainPrefs.SetInt("totalBucksCollected", KeychainPrefs.GetInt("totalBucksCollected", 0) + buckValues[0]);
                StartCoroutine(PlayParticlesFollowingStreaker(cashPowerup.particleOnActivate, cashPowerup.gameObject.transform, cashPowerup.activatedParticleOffset, cashPowerup.particlesFollowJump));
            } else if(cashPowerup.powerupType == PowerupManager.PowerupType.FreeSpin) {
                cashPowerup.RemoveFromScene(tileGenerator.currentTile);
                spinsCollected++;
                soundManager.PlaySoundNoSource(freeSpinSound, soundManager.GetSoundVol());
                InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Spins, 1, InventoryManager.TransactionType.Earned);
                KeychainPrefs.SetInt("totalSpinsCollected", KeychainPrefs.GetInt("totalSpinsCollected", 0) + 1);
                StartCoroutine(PlayParticlesFollowingStreaker(cashPowerup.particleOnActivate, cashPowerup.gameObject.transform, cashPowerup.activatedParticleOffset, cashPowerup.particlesFollowJump));
            }
            return;
        }

        if(!isPlayingDeath) {

            // Moveable objects and barricades cause a large stumble, except on StumbleCenter tiles
            // where it is small. Impact sounds are skipped while any variant of the same family is
            // still playing, so one hit does not layer sounds.
            if(objectHit.CompareTag("Moveable") || objectHit.CompareTag("Barricade")) {
                lastHit = hit.transform;
                if(currentTile.currentType != Tile.TileType.StumbleCenter) {
                    StartCoroutine(StumbleAnimation(true));
                } else {
                    StartCoroutine(StumbleAnimation(false));
                }
                if(objectHit.CompareTag("Barricade")) {
                    if(!soundManager.IsPlaying(fenceImpact[0]) && !soundManager.IsPlaying(fenceImpact[1])) {
                        float rnd = UnityEngine.Random.value;
                        if(rnd < 0.5f) {
                            soundManager.PlaySoundNoSource(fenceImpact[0], soundManager.GetSoundVol());
                        } else {
                            soundManager.PlaySoundNoSource(fenceImpact[1], soundManager.GetSoundVol());
                        }
                    }
                } else {
                    if(!soundManager.IsPlaying(garbage1) && !soundManager.IsPlaying(garbage2) && !soundManager.IsPlaying(garbage3)) {
                        float rnd = UnityEngine.Random.value;
                        if(rnd < 0.33f) {
                            soundManager.PlaySoundNoSource(garbage1, soundManager.GetSoundVol());
                        } else if(rnd < 0.67f) {
                            soundManager.PlaySoundNoSource(garbage2, soundManager.GetSoundVol());
                        } else {
                            soundManager.PlaySoundNoSource(garbage3, soundManager.GetSoundVol());
                        }
                    }
                }
            }
            // Sliding on a tile with a slide collider passes through by disabling the obstacle's
            // collider. Otherwise Trees and Ice give large stumbles, Snow and Slalom small ones,
            // and StumbleBox is small only on StumbleSide tiles.
            if(objectHit.CompareTag("StumbleBox") || objectHit.CompareTag("Tree") || objectHit.CompareTag("Snow") || objectHit.CompareTag("Ice") || objectHit.CompareTag("Slalom")) {
                if(currentTile.slideCollider != null && sliding > 0) {
                    hit.collider.enabled = false;
                } else {
                    if(objectHit.CompareTag("StumbleBox") || objectHit.CompareTag("Slalom")) {
                        if(objectHit.CompareTag("Slalom")) {
                            StartCoroutine(StumbleAnimation(false));
                        } else if(currentTile.currentType == Tile.TileType.StumbleSide) {
                            StartCoroutine(StumbleAnimation(false));
                        } else {
                            StartCoroutine(StumbleAnimation(true));
                        }
                        if(!soundManager.IsPlaying(cardboard1) && !soundManager.IsPlaying(cardboard2) && !soundManager.IsPlaying(cardboard3)) {
                            float rnd = UnityEngine.Random.value;
                            if(rnd < 0.33f) {
                                soundManager.PlaySoundNoSource(cardboard1, soundManager.GetSoundVol());
                            } else if(rnd < 0.67f) {
                                soundManager.PlaySoundNoSource(cardboard2, soundManager.GetSoundVol());
                            } else {
                                soundManager.PlaySoundNoSource(cardboard3, soundManager.GetSoundVol());
                            }
                        }
                    } else if(objectHit.CompareTag("Tree")) {
                        StartCoroutine(StumbleAnimation(true));
                        soundManager.PlaySoundNoSource(treeHitSounds[UnityEngine.Random.Range(0, treeHitSounds.Length)], soundManager.GetSoundVol());
                    } else if(objectHit.CompareTag("Ice")) {
                        StartCoroutine(StumbleAnimation(true));
                        soundManager.PlaySoundNoSource(iceHitSounds[UnityEngine.Random.Range(0, iceHitSounds.Length)], soundManager.GetSoundVol());
                    } else if(objectHit.CompareTag("Snow")) {
                        StartCoroutine(StumbleAnimation(false));
                        soundManager.PlaySoundNoSource(snowHitSounds[UnityEngine.Random.Range(0, snowHitSounds.Length)], soundManager.GetSoundVol());
                    } else {
                        StartCoroutine(StumbleAnimation(false));
                    }
                }
            }
        }
    }

    IEnumerator RampDisable() {
        yield return new WaitForSeconds(0.8f);
    }

    /// <summary>
    /// Restarts a failed tutorial section at lastTutorialPosition facing +Z. It fully rebuilds the
    /// movement loops and restarts GradualShift. The GetInputEvent call discards any pending input
    /// event.
    /// </summary>
    public void TutorialReset() {
        tutorialFails++;
        pauseHandler.ResetCountdownText();
        verticalSpeed = 0;
        ringCollector.currRings = 0;
        queuedAction = Action.None;
        HideParticles();
        ResetLoopingSounds();
        skateboardLoop = soundManager.PlaySoundLoopingNoSource(skateboardLoopSound, SoundManager.SoundType.GameSounds);
        airLoop = soundManager.PlaySoundLoopingNoSource(airLoopSound, SoundManager.SoundType.GameSounds);
        airLoop.Stop();

        modelOffset.localPosition = Vector3.zero;

        pauseShift = false;
        targetShift = 0;
        inputHandler.GetInputEvent();
        _animation.Stop();
        Running(true);
        tileGenerator.startGame = true;


        myTransform.position = lastTutorialPosition;
        moveDirection = new Vector3(0, 0, 1);
        myCam.transform.rotation = Quaternion.identity;

        StopCoroutine("GradualShift");
        StartCoroutine("GradualShift");

        StartCoroutine(TutorialDelay());
    }

    /// <summary>
    /// After 0.2 s, clears death and slowdown flags, sets speed to a fixed 12.8 and moves
    /// runDistance back to startDistance, so Distance reads 0 again.
    /// </summary>
    private IEnumerator TutorialDelay() {
        yield return new WaitForSeconds(0.2f);

        runSpeed = 12.8f;
        dead = false;
        dying = false;
        isPlayingDeath = false;
        tripping = false;
        alreadySlowed = false;
        targetShift = 0;
        runDistance = startDistance;
        sliding = 0;

        Running(true);

        soundManager.SkipToMusicLoop();

        targetShift = 0;

        queuedAction = Action.None;
    }

    /// <summary>
    /// Ends the run once, since the dead flag blocks repeats. It clears all powerup and motion
    /// flags and stops every coroutine before handing off to GameOverForReals.
    /// </summary>
    public void GameOver(bool showRezPanel = true) {
        if(dead) {
            return;
        }

        shadowing = false;
        boosting = false;
        vacuuming = false;
        tricycling = false;
        mowing = false;
        skateboarding = false;
        pogoing = false;
        anyPowerUpActive = false;
        boostFlames.emit = false;

        isPlayingDeath = false;
        dead = true;
        pauseShift = false;
        jumping = false;
        StopAllCoroutines();

        modelOffset.transform.localPosition = Vector3.zero;

        myCam.StopShaking();

        GameOverForReals();
    }
    public int GetDistance() {
        return (int)(Distance);
    }

    /// <summary>
    /// Compares lifetime coins against the stat buckets and logs a level event only when the stored
    /// bucket floor is lower than the one reached. It then stores the new floor so the event is not
    /// logged again.
    /// </summary>
    public void CheckForNewLevelEvent()
    {
        int lifeTimeCoins = (int)KeychainPrefs.GetFloat(GuiMenuStats.LIFE_COINS_KEY);
        int currentLifeTimeBucketMin = KeychainPrefs.GetInt("lifeTimeRingRange", 0);
        int maxBucket = StatsTracking.ToNumericRangeBottom((int)lifeTimeCoins, StatsTracking.coinLevelBuckets);
        string eventLoggingName = StatsTracking.GetInstance.GetMinutesBucketAndStopPlaying();
        if(currentLifeTimeBucketMin < maxBucket)
        {
            UtilScript.Log("Reached next gem range, report stat: " + maxBucket);

            KeychainPrefs.SetInt("lifeTimeRingRange", maxBucket);
            StatsTracking.logEvent("Player Level: " + maxBucket, "Total Time", eventLoggingName);
        }
    }

    /// <summary>
    /// Post-run bookkeeping. It parks particles on the racer, hides the camera, drops the ghost
    /// line, resets list-driven tiles and stores the total and run distances. SetDistance runs
    /// before the HUD score is set. It then restarts menu music if enabled and passes the result to
    /// the HUD.
    /// </summary>
    public void GameOverForReals()
    {
        for(int i = 0; i < 2; i ++) {
            magnetParticles[i].Stop();
            magnetParticles[i].transform.parent = myTransform;
        }
        shieldParticles.transform.parent = myTransform;
        myCam.myCamera.GetComponent<Camera>().enabled = false;

        Profile.EndProfile("GhostLine StartLine");
        Profile.PrintResults();
        if(ghostLineObj != null) {
            Destroy(ghostLineObj.gameObject);
            ghostLineObj = null;
        }

        realGameOver = true;
        // A list-driven race marks this run as not player one.
        isPlayerOne = !tileGenerator.readTilesFromList;
        if(tileGenerator.readTilesFromList) {
            tileGenerator.ResetTileList();
        }

        KeychainPrefs.SetInt("totalDistance", totalDist + (int)Distance);
        KeychainPrefs.SetInt("runDistance", (int)Distance);

        List<int> runLength = new List<int>();

        SetDistance();

        Tile currentTile = tileGenerator.currentTile;
        PowerupManager.instance.ToggleAllParticles(false);
        //Gem Particle Manager clean-up
        GemParticleManager.instance.Reset();
        gameHud.ScoreSet();

        if(lastHit) {
            lastHit.name = currentTile.name;
        } else {
            lastHit = currentTile.transform;
        }

        if(soundManager.GetMusicOn() && soundManager.GetMusicVol() > 0f) {
            soundManager.PlaySoundLoopingNoSource(gameHud.menuLoop, SoundManager.SoundType.Music, true);
        }

        CheckForNewLevelEvent();
        int avgSpeed = (int)(2.237f * runsSpeedTally/speedSamples);
        stumbleCount = 0;
        boostCount = 0;
        runsSpeedTally = 0;
        speedSamples = 0;
        gameHud.GameOver(gameObject, (short)Distance, isPlayerOne, won || lost);
    }

    /// <summary>
    /// The last run distance is always stored, and the best only when exceeded. Daily counters are
    /// written only when ntpTime differs from DateTime.MinValue; otherwise only a log line is
    /// written.
    /// </summary>
    private void SetDistance() {
        KeychainPrefs.SetInt("lastrundistance", (int)Distance);
        if((int)Distance > bestDist) {
            KeychainPrefs.SetInt("bestDistance", (int)Distance);
        }
		
        System.DateTime ntpTime = System.DateTime.MinValue;
		if (ntpTime != System.DateTime.MinValue) {
			if(KeychainPrefs.HasKey("bucksTimer")) {
				KeychainPrefs.SetFloat("dailyRuns", DailyDistanceBux);
				KeychainPrefs.SetFloat("dailyRunsSpins", DailyDistanceSpins);
				KeychainPrefs.SetFloat("dailyRunsTotal", DailyDistanceTotal);
			} else {
	            DailyDistanceTotal = 0;
				KeychainPrefs.SetFloat("dailyRuns", 0);
				KeychainPrefs.SetFloat("dailyRunsSpins", 0);
	            KeychainPrefs.SetInt("hasSeenDailyForceToSpin", 0);
	            KeychainPrefs.SetInt("hasSeenDailyForceToStore", 0);
			}
        } else {
            UtilScript.Log("NTP Server unavailable, not incrementing distance.");
        }
    }

    /// <summary>
    /// This function gets the distance backup that was saved from the last time the game was played.
    /// </summary>
    private void GetDailyDistance()
    {
        // With a valid time, a stored timer older than 24 h resets the daily counters and starts a
        // new window from now. A recent one reloads the counters, and a missing one starts a
        // window. Without a valid time, connectedToNTP is false and nothing is loaded.
        System.DateTime ntpTime = System.DateTime.MinValue;

        if(ntpTime != System.DateTime.MinValue) {
            connectedToNTP = true;

            if(KeychainPrefs.HasKey("bucksTimer"))
            {
                String saveStr= KeychainPrefs.GetString("bucksTimer");
                if((ntpTime.CompareTo(System.DateTime.Parse(saveStr).Add(new System.TimeSpan(24, 0, 0))) > 0)) {
                    KeychainPrefs.SetString("bucksTimer", ntpTime.ToString());
                    KeychainPrefs.SetFloat("dailyRuns", 0);
                    KeychainPrefs.SetFloat("dailyRunsSpins", 0);
                    DailyDistanceBux = 0;
                    DailyDistanceSpins = 0;
                    DailyDistanceTotal = 0;
                    KeychainPrefs.SetInt("currentBucksMilestone", 0);
                } else {
                    DailyDistanceBux = KeychainPrefs.GetFloat("dailyRuns");
                    DailyDistanceSpins = KeychainPrefs.GetFloat("dailyRunsSpins");
                    DailyDistanceTotal = KeychainPrefs.GetFloat("dailyRunsTotal");
                }
            } else {
                KeychainPrefs.SetString("bucksTimer", ntpTime.ToString());
                DailyDistanceBux = 0;
                DailyDistanceSpins = 0;
                DailyDistanceTotal = 0;
                KeychainPrefs.SetInt("currentBucksMilestone", 0);
            }
        } else {
            connectedToNTP = false;
            UtilScript.Log("NTP Server unavailable, not grabbing distance.");
        }
    }

    //makes sure to kill anything on the player, sets to death animation 
    private void GameOverCleanupBeforeAnimation(bool disableShadow)
    {
        // Clears slide, boost visuals, shield, top-speed and magnet effects, then sets dying,
        // which stops FixedUpdate's movement.
        StopCoroutine("Slide");
        sliding = 0;
        blobShadowProjector.GetComponent<Renderer>().enabled = !disableShadow;
        boostParticles.Stop();
        boostCamDistance = 0;
        boostSpeedGlow.ToggleGlow(false);

        if(remainingShields > 0) {
            remainingShields = 0;
            TurnOffShield();
        }
        StopTopSpeed();
        speedBoostParticles.Stop();

        foreach(ParticleSystem p in magnetParticles) {
            p.Stop();
        }

        boltBusterParticles.Stop();
        dying = true;
        
    }

    //this needs to start animation and have a slight delay before cleanly transitioning 
    public IEnumerator GameOverTimeOut(float length, string endAnimation, bool disableShadow = false)
    {      
        // End-of-race sequence. The wait is stretched by 1.7 for "finish" and 1.2 otherwise. The
        // racer glides 5 units while its height blends linearly to floor minus 1.4, so it is
        // halfway down at 2.5 units. The end clip then plays, the trail is released halfway
        // through the wait, and GameOver runs at the end.
        Running(false);

        if(airLoop != null)
        {
            airLoop.Stop();
        }

        if(myTransform.position.y > GameValues.roadYardFloor - 1.5f) {
            StartNewTrail();
        }

        if(endAnimation == "finish") {
            length = length * 1.7f;
        } else {
            length = length * 1.2f;
        }

        GameOverCleanupBeforeAnimation(disableShadow);
        StartCoroutine(PlayEndSounds(endAnimation));

            //This is the end game animation, Play Animations and wait for the death animation to time out
            playerModelHooks.headRenderer.enabled = true;
            myCam.FinishLineCameraFinish();

            floor = GameValues.roadYardFloor;

            //Lets make it so the cam is stationary and the streaker moves instead
            float startEndAnimationDistance = myTransform.position.z;
            float endGameHeight = myTransform.position.y;
            Vector3 temp = Vector3.zero;
            while(myTransform.position.z < startEndAnimationDistance + 5f) {
                LoopingUpdate();
                temp = myTransform.position;
                temp.y = Mathf.Lerp(endGameHeight, GetCurrentFloor() - 1.4f, (myTransform.position.z - startEndAnimationDistance) / 5f);

                myTransform.position = temp;
                yield return new WaitForEndOfFrame();
            }

            _animation.CrossFade(endAnimation);
            
        yield return new WaitForSeconds(length * 0.5f);
        if(trailObject != null) {
            trailObject.parent = null;
        }
        yield return new WaitForSeconds(length * 0.5f);
        pauseShift = false;
        LoseTrail();
        GameOver();
    }

    // This Function Plays the Ending sound effect queue for both players
    private IEnumerator PlayEndSounds(string endAnimation)
    {
        //Stop all looping sounds that are unneeded for G/O queue
        ResetLoopingSounds();
        
        // Plays the end jingle. After its length times 1.5 plus 0.5 s, music pauses and a defeat,
        // victory or plain game-over cue follows based on the animation name, which also sets lost
        // or won. A defeat adds a fall sound 3.8 s later.
        soundManager.PlaySoundNoSource(endRunSound, soundManager.GetSoundVol(), SoundManager.SoundType.Music);

        yield return new WaitForSeconds(endRunSound.length * 1.5f + 0.5f);

        soundManager.PauseMusic();
        if(endAnimation.Contains("defeat")) // won = false; lost = true;
        {
            lost = true;
            soundManager.PlaySoundNoSource(groanVO, soundManager.GetSoundVol(), SoundManager.SoundType.VO);
            soundManager.PlaySoundNoSource(loseRoundSound, soundManager.GetSoundVol(), SoundManager.SoundType.Music);
        }
        else if(endAnimation.Contains("victory")) // won = true; lost = false;
        {
            won = true;
            soundManager.PlaySoundNoSource(cheerVO, soundManager.GetSoundVol(), SoundManager.SoundType.VO);
            soundManager.PlaySoundNoSource(winRoundSound, soundManager.GetSoundVol(), SoundManager.SoundType.Music);
        }
        else
        {
            soundManager.PlaySoundNoSource(gameOverSound, soundManager.GetSoundVol(), SoundManager.SoundType.Music);
        }

        yield return new WaitForSeconds(3.8f);

        if(endAnimation.Contains("defeat"))
        {
            soundManager.PlaySoundNoSource(endFallSound, soundManager.GetSoundVol());
        }
    }

    /// <summary>
    /// Plays a clip through the sound manager after a delay, at the current sound volume.
    /// </summary>
    private IEnumerator PlaySoundDelayed(AudioClip sound, float timeToWait,
                                         SoundManager.SoundType soundType) {
        yield return new WaitForSeconds(timeToWait);
        soundManager.PlaySoundNoSource(sound, soundManager.GetSoundVol(), soundType);
    }

    /// <summary>
    /// Decides the side of the road relative to the heading. For each of the four axis-aligned
    /// headings it compares the position on the cross axis with the tile centre. Any heading that
    /// is not exactly ±X or +Z is treated as -Z.
    /// </summary>
    private bool OnRightSide() {
        bool onRightSide = false;

        //Check Which side of road we are one
        if(moveDirection.x == 1) {
            onRightSide = myTransform.position.z < tileGenerator.currentTileCenter.z;
        } else if(moveDirection.x == -1) {
            onRightSide = myTransform.position.z > tileGenerator.currentTileCenter.z;
        } else if(moveDirection.z == 1) {
            onRightSide = myTransform.position.x > tileGenerator.currentTileCenter.x;
        } else {
            onRightSide = myTransform.position.x < tileGenerator.currentTileCenter.x;
        }
        return onRightSide;
    }

    /// <summary>
    /// Stops and forgets the skateboard, air and grind loops, leaving the magnet, boost and shield
    /// loops alone. Later users must create new sources with PlaySoundLoopingNoSource.
    /// </summary>
    private void ResetLoopingSounds() {
        if(skateboardLoop) {
            skateboardLoop.Stop();
        }
        skateboardLoop = null;

        if(airLoop) {
            airLoop.Stop();
        }
        airLoop = null;

        if(grindLoop) {
            grindLoop.Stop();
        }
        grindLoop = null;
    }

    /// <summary>
    /// Pauses each live, playing loop and records whether it did, so a loop that was stopped stays
    /// stopped on resume.
    /// </summary>
    public void PauseLoopingSounds() {
        if(skateboardLoop && skateboardLoop.isPlaying) {
            skateboardLoop.Pause();
            skateboardLoopPaused = true;
        } else {
            skateboardLoopPaused = false;
        }

        if(airLoop && airLoop.isPlaying) {
            airLoop.Pause();
            airLoopPaused = true;
        } else {
            airLoopPaused = false;
        }

        if(grindLoop && grindLoop.isPlaying) {
            grindLoop.Pause();
            grindLoopPaused = true;
        } else {
            grindLoopPaused = false;
        }

        if(magnetLoop && magnetLoop.isPlaying) {
            magnetLoop.Pause();
            magnetLoopPaused = true;
        } else {
            magnetLoopPaused = false;
        }

        if(boostLoop && boostLoop.isPlaying) {
            boostLoop.Pause();
            boostLoopPaused = true;
        } else {
            boostLoopPaused = false;
        }

        if(shieldLoop && shieldLoop.isPlaying) {
            shieldLoop.Pause();
            shieldLoopPaused = true;
        } else {
            shieldLoopPaused = false;
        }
    }

    public void ResumeLoopingSounds() {
        if(skateboardLoopPaused)
            skateboardLoop.Play();

        if(airLoopPaused)
            airLoop.Play();

        if(grindLoopPaused)
            grindLoop.Play();

        if(magnetLoopPaused)
            magnetLoop.Play();

        if(boostLoopPaused)
            boostLoop.Play();

        if(shieldLoopPaused)
            shieldLoop.Play();
    }

    private IEnumerator HideParticleEmitters() {
        yield break;
    }

    /// <summary>
    /// Deactivates the listed effect objects; PlayParticleAndDie reactivates them when they are
    /// needed.
    /// </summary>
    public void HideParticles() {
        StartCoroutine(HideParticleEmitters());
        dustParticle.gameObject.SetActiveRecursively(false);
        starParticle.gameObject.SetActiveRecursively(false);
        leaveParticle.gameObject.SetActiveRecursively(false);
        coinParticle.gameObject.SetActiveRecursively(false);
        waterParticle.gameObject.SetActiveRecursively(false);
        woodParticle.gameObject.SetActiveRecursively(false);
        runSmoke.gameObject.SetActiveRecursively(false);
        envelopeParticle.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Turns the system's built-in start delay into a coroutine wait, plays it for its duration,
    /// then deactivates it.
    /// </summary>
    IEnumerator PlayParticleAndDie(ParticleSystem pSystem) {
        //Store delay value to re-use it later, it's not going to be used here
        float delay = pSystem.startDelay;
        pSystem.startDelay = 0;

        pSystem.gameObject.SetActiveRecursively(true);

        yield return new WaitForSeconds(delay);

        pSystem.Play();
        yield return new WaitForSeconds(pSystem.duration);

        pSystem.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Emits a burst of emitCount particles, polls every 0.2 s until the system stops, then
    /// deactivates it.
    /// </summary>
    public IEnumerator PlayParticleAndDie(ParticleSystem pSystem, int emitCount) {
        pSystem.gameObject.SetActiveRecursively(true);
        pSystem.Emit(emitCount);
        while(pSystem.isPlaying) {
            yield return new WaitForSeconds(0.2f);
        }

        pSystem.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Picks a random index other than notThisOne by re-rolling. With length 3 and notThisOne 1 it
    /// returns 0 or 2. A length of 1 returns 0 at once, since re-rolling could never succeed.
    /// </summary>
    public int GetRandomVO(int arrayLength, int notThisOne) {
        if(arrayLength == 1) {
            return 0;
        }

        int rnd = UnityEngine.Random.Range(0, arrayLength);
        while(rnd == notThisOne) {
            rnd = UnityEngine.Random.Range(0, arrayLength);
        }

        return rnd;
    }

    /// <summary>
    /// Speed growth per call. Below the cap it adds 0.2 × (startSpeed / runSpeed)²: with start 12.8
    /// at runSpeed 25.6 that is 0.05. Above the cap it adds a flat 0.005 and starts the top-speed
    /// effect once. It is multiplied by 1.5 when the ghost is more than 25 units ahead and by 1.25
    /// with bolt boost. topSpeed tracks the highest value reached.
    /// </summary>
    public void IncreaseSpeed()
    {
        float increaseVal = 0f;
        if(runSpeed > RUN_SPEED_CAP)
        {
            increaseVal = 0.005f;
            if(!atTopSpeed) {
                HitTopSpeed();
            }
        } else {
            //Increase how fast we gain speed relative to how fast we are already going
            increaseVal = RUN_SPEED_INCREASE * Mathf.Pow((startSpeed / runSpeed), 2f);
        }
        
        //If the Debug Race was selected, then give a rubber band
        if(ghostLineObj != null)
        {
            if(ghostLineObj.position.z - myTransform.position.z > DISTANCE_TO_RUBBER_BAND)
            {
                increaseVal *= RUBBER_BAND_INCREASE;
            }
        }

        //If bolt boost is active, increase speed by constant boost value 
        if(boltBoost)
        {
            increaseVal *= POWERUP_BOLT_BOOST_VALUE;
        }

        runSpeed += increaseVal;
        if(runSpeed > topSpeed) {
            topSpeed = runSpeed;
        }
    }

    /// <summary>
    /// Grabs any values from FetchSettings, if there is no key here or FetchSettings returns nothing then 
    /// the default value will be used.
    /// </summary>
    private void GetGameSettings()
    {
        // Each value falls back to its default when the key is missing. Some are scaled after
        // fetching, so a rubberBandDistance of 100 becomes 25, and the magnet and in-game boost
        // lengths are multiplied by 1.5.
        FetchSettings fS = FetchSettings.GetInstance;

        //Just to make it easier to read and update game values
        MIN_TRACK_LENGTH = fS.GetSetting<float>(1200f, "minTrackLength");
        MAX_TRACK_LENGTH = fS.GetSetting<float>(2200f, "maxTrackLength");
        TRACK_LENGTH_INCREMENT = fS.GetSetting<float>(100f, "trackLengthIncrement");

        LARGE_STUMBLE_SPEED_REDUCTION = fS.GetSetting<float>(0.5f, "largeStumbleVal");
        SMALL_STUMBLE_SPEED_REDUCTION = fS.GetSetting<float>(0.25f, "smallStumbleVal");
        STUMBLE_FORMULA_EXPONENT = fS.GetSetting<float>(4f, "stumbleFormulaExponent");
        RUN_SPEED_INCREASE = fS.GetSetting<float>(0.2f, "runSpeedIncrease");
        RUN_SPEED_CAP = fS.GetSetting<float>(30.2f, "runSpeedCap");
        RUBBER_BAND_INCREASE = fS.GetSetting<float>(1.5f, "rubberBandIncrease");
        DISTANCE_TO_RUBBER_BAND = fS.GetSetting<float>(100f, "rubberBandDistance") * 0.25f;

        MEGA_COIN_BOOST_VALUE = fS.GetSetting<float>(2.5f, "megaCoinBoostVal");
        MEGA_COIN_BOOST_LENGTH = fS.GetSetting<float>(3f, "megaCoinBoostTime");
        MEGA_COIN_STUMBLE_REDUCTION = fS.GetSetting<float>(0.5f, "megaCoinStumbleReduction");

        POWERUP_MAGNET_LENGTH = fS.GetSetting<float>(10f, "powerupMagnetLength") * 1.5f;
        POWERUP_START_BOOST = fS.GetSetting<float>(5f, "powerupStartBoostValue");
        POWERUP_INGAME_BOOST_LENGTH = fS.GetSetting<float>(5f, "powerupIngameBoostLength") * 1.5f;
        POWERUP_INGAME_BOOST_VALUE = fS.GetSetting<float>(5f, "powerupIngameBoostValue");
        POWERUP_BOLT_BOOST_VALUE = fS.GetSetting<float>(1.25f, "powerupBoltBoostValue");

    }

    /// <summary>
    /// True while any numbered tumble clip is playing; landing and jump code use it to avoid
    /// cutting a tumble short.
    /// </summary>
    private bool IsPlayingTumble() {
        for(int i = 1; i <= numTumbleAnimations; i++) {
            if(_animation.IsPlaying("tumble" + i)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// atTopSpeed makes IncreaseSpeed start the effect only once. StopTopSpeed clears it, so a
    /// stumble lets it play again later.
    /// </summary>
    private void HitTopSpeed() {
        atTopSpeed = true;
        topSpeedParticles.Play();
    }

    private void StopTopSpeed() {
        atTopSpeed = false;
        topSpeedParticles.Stop();
    }

    /// <summary>
    /// Resets powerup visuals for a new run. Bolt texture and ring sounds follow boltBoost, and the
    /// shield is shown again if charges remain.
    /// </summary>
    public void SetPowerups() {
        boltBusterParticles.Stop();
        foreach(ParticleSystem p in magnetParticles) {
            p.Stop();
        }
        speedBoostParticles.Stop();
        megaBoostParticles.Stop();
        shieldParticles.Stop();

        gameHud.boltMaterial.mainTexture = (boltBoost) ? gameHud.uberBoltTexture : gameHud.regularBoltTexture;

        AudioClip coinSound = (boltBoost) ? uberBoltSound : regularBoltSound;
        foreach(AudioSource point in soundManager.ringAudioSources) {
            point.clip = coinSound;
        }

        if(remainingShields > 0) {
            TurnOnShield();
        }
    }

    /// <summary>
    /// Plays the shield-on sound, then the shield loop after its length times 1.5, reusing one loop
    /// source.
    /// </summary>
    private IEnumerator PlayShieldOnSounds() {
        soundManager.PlaySoundNoSource(shieldOnSound, soundManager.GetSoundVol());
        yield return new WaitForSeconds(shieldOnSound.length * 1.5f);

        if(shieldLoop == null) {
            shieldLoop = soundManager.PlaySoundLoopingNoSource(shieldLoopSound, SoundManager.SoundType.GameSounds);
        }
        shieldLoop.Play();
    }

    /// <summary>
    /// Adds the start boost to runSpeed. Unlike InGameBoost and MegaCoinRoutine, nothing here takes
    /// this amount back.
    /// </summary>
    private void UseStartGameBoost() {
        runSpeed += POWERUP_START_BOOST;
        StartCoroutine("MegaBoostParticles");
    }

    /// <summary>
    /// Start-boost visuals and sound. The camera comes forward after the sound wait plus 2.5 s, but
    /// only if no coin or in-game boost still needs it back. The start powerup is then deducted
    /// from the HUD.
    /// </summary>
    private IEnumerator MegaBoostParticles() {
        StopCoroutine("PushCamForward");
        StartCoroutine("PullCamBack");
        snowConstantParticles.Stop();
        megaBoostParticles.Play();
        soundManager.PlaySoundNoSource(megaBoostSound, soundManager.GetSoundVol());
        yield return new WaitForSeconds(megaBoostSound.length * 1.5f);

        if(boostLoop == null) {
            boostLoop = soundManager.PlaySoundLoopingNoSource(boostLoopSound, SoundManager.SoundType.GameSounds);
        }
        boostLoop.Play();

        yield return new WaitForSeconds(2.5f);
        boostLoop.Stop();
        megaBoostParticles.Stop();

        if(!megaCoinBoost && !inGameBoost) {
            StartCoroutine("PushCamForward");
            snowConstantParticles.Play();
        }

        gameHud.DecrementPowerup(PowerUps.ComboStart);
    }

    // restricted to powerup boosts
    public void UseInGameBoost() {
        StopCoroutine("InGameBoost");
        StartCoroutine("InGameBoost");
    }

    /// <summary>
    /// InGameBoost is a boost that is found on the track and used immediately
    /// </summary>
    private IEnumerator InGameBoost() {
        // Total boost time is POWERUP_INGAME_BOOST_LENGTH, because the second wait subtracts the
        // intro-sound wait. With defaults that is 5 × 1.5 = 7.5 s.
        if(!inGameBoost) {
            runSpeed += POWERUP_INGAME_BOOST_VALUE;
        }

        inGameBoost = true;
        StopCoroutine("PushCamForward");
        StartCoroutine("PullCamBack");
        speedBoostParticles.Play();
        snowConstantParticles.Stop();
        soundManager.PlaySoundNoSource(speedBoostSound, soundManager.GetSoundVol());
        yield return new WaitForSeconds(speedBoostSound.length * 1.5f);

        if(boostLoop == null) {
            boostLoop = soundManager.PlaySoundLoopingNoSource(boostLoopSound, SoundManager.SoundType.GameSounds);
        }
        boostLoop.Play();

        yield return new WaitForSeconds(POWERUP_INGAME_BOOST_LENGTH - speedBoostSound.length * 1.5f);
        boostLoop.Stop();

        runSpeed -= POWERUP_INGAME_BOOST_VALUE;
        inGameBoost = false;

        speedBoostParticles.Stop();

        if(!megaCoinBoost) {
            StartCoroutine("PushCamForward");
            snowConstantParticles.Play();
        }
    }

    /// <summary>
    /// Spends one shield charge and updates the HUD count. After the off sound, the shield is
    /// turned back on if charges remain.
    /// </summary>
    public void UseShield() {
        StartCoroutine("UseShieldRoutine");
    }

    private IEnumerator UseShieldRoutine() {
        gameHud.DecrementPowerup(PowerUps.TimeFreeze);
        remainingShields--;
        TurnOffShield();
        yield return new WaitForSeconds(shieldOffSound.length * 1.5f);
        if(remainingShields > 0) {
            TurnOnShield();
        }
    }

    /// <summary>
    /// Shows the shield attached to the master joint so it follows the model's animation.
    /// </summary>
    private void TurnOnShield() {
        shieldParticles.transform.parent = masterJoint;
        shieldParticles.transform.localPosition = new Vector3(-0.2f, 0, 0);
        shieldParticles.transform.localRotation = Quaternion.identity;
        shieldParticles.Play();
        StartCoroutine("PlayShieldOnSounds");
    }

    /// <summary>
    /// Hides the shield, parks it 100 units to the side under the racer, stops its loop and plays
    /// the off sound.
    /// </summary>
    private void TurnOffShield() {
        shieldParticles.Stop();
        shieldParticles.transform.parent = myTransform;
        shieldParticles.transform.localPosition = new Vector3(100f, 0f, 0f);
        if(shieldLoop != null) {
            shieldLoop.Stop();
        }
        soundManager.PlaySoundNoSource(shieldOffSound, soundManager.GetSoundVol());
    }

    public void UseMagnet() {
        StartCoroutine(ActivateMagnet());
    }

    /// <summary>
    /// Attaches one magnet effect to each of the model's two hands and sets vacuuming for the whole
    /// duration. With defaults that is 10 × 1.5 = 15 s, including the on-sound wait. The effects
    /// are then returned to the racer.
    /// </summary>
    private IEnumerator ActivateMagnet() {
        vacuuming = true;

        for(int i = 0; i < 2; i ++) {
            magnetParticles[i].transform.parent = playerModelHooks.hands[i];
            magnetParticles[i].transform.localPosition = Vector3.zero;
            magnetParticles[i].transform.localRotation = Quaternion.identity;

            magnetParticles[i].Play();
        }

        soundManager.PlaySoundNoSource(boltMagnetOnSound, soundManager.GetSoundVol());
        yield return new WaitForSeconds(boltMagnetOnSound.length * 1.5f);

        if(magnetLoop == null) {
            magnetLoop = soundManager.PlaySoundLoopingNoSource(boltMagnetLoopSound, SoundManager.SoundType.GameSounds);
        }
        magnetLoop.Play();

        yield return new WaitForSeconds(POWERUP_MAGNET_LENGTH - boltMagnetOnSound.length * 1.5f);
        soundManager.PlaySoundNoSource(boltMagnetOffSound, soundManager.GetSoundVol());
        
        magnetLoop.Stop();

        for(int i = 0; i < 2; i ++) {
            magnetParticles[i].Stop();
            magnetParticles[i].transform.parent = myTransform;
        }

        vacuuming = false;
    }

    /// <summary>
    /// Formats a split to three decimals. A negative split shows as "+ x s" in red and a positive
    /// one as "- x s" in green, so -0.25 gives "+ 0.250 s". The widget then shows for a few
    /// seconds.
    /// </summary>
    private void SetSplitTime(float curSplit) {
        //Handle the current split display
        string splitTime = Mathf.Abs(curSplit).ToString("0.000");
        if(curSplit < 0) {
            splitTime = "+ " + splitTime + " s";
            splitLabel.color = Color.red;
        } else {
            splitTime = "- " + splitTime + " s";
            splitLabel.color = Color.green;
        }

        if(splitLabel) {
            splitLabel.text = splitTime;
        }

        StartCoroutine("ActivateSplitWidget");
    }

    /// <summary>
    /// Shows the widget for 3 s, then fades the label's alpha over about 1.5 s, lerping from its
    /// current colour so the fade speeds up. It then hides the widget and restores alpha 1 for the
    /// next split.
    /// </summary>
    private IEnumerator ActivateSplitWidget() {
        splitWidget.ActivateChildren(true);
        yield return new WaitForSeconds(3f);

        float startTime = Time.time;
        Color targetColor = splitLabel.color;
        targetColor.a = 0f;
        while(Time.time < startTime + 1.5f) {
            yield return new WaitForEndOfFrame();
            splitLabel.color = Color.Lerp(splitLabel.color, targetColor, (Time.time - startTime) / 1.5f);
        }

        splitWidget.ActivateChildren(false);
        targetColor.a = 1f;
        splitLabel.color = targetColor;
    }
}

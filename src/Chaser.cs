/*
 * Keeps a single pursuer placed a variable distance behind the player, plays its animations,
 * footsteps and voice lines, and decides when it catches the player. Awake starts a 0.1 s
 * SlowUpdate that handles per-tile jumps and slides (CheckBelow) and distance pacing
 * (AdjustDistance). Update redraws the position every frame from followDistance. AdjustDistance
 * moves targetStep back up over time and eases followDistance toward targetFollow, and Trip pulls
 * targetStep down. When targetStep and followDistance both get low enough, the tackle runs.
 * funType, chosen in Init, decides which renderer set ActivateRenderers shows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Chaser : MonoBehaviour
{
    [HideInInspector] public bool makeInvisible;
    [HideInInspector] public string funType = "default";
    public GameHud gameHud;
    private PlayerController player;
    public GameOverScript gameoverScript;
    public Transform blobShadowProjector;
    private Transform myPlayerTransform;
    private PauseHandler pauseHandler;
    public ChaseMeter chaseMeter;
    public SkinnedMeshRenderer myRenderer;
    public SkinnedMeshRenderer myBunRenderer;
    public SkinnedMeshRenderer myPanRenderer;
    public MeshRenderer shadowRenderer;
    public Transform masterJoint;
    private SoundManager soundManager;
    private TileGenerator tileGenerator;
    private Tile currentTile;
    private Vector3 lastTile;
    public float runSpeed;
    public float gravity;
    private float currSpeed;
    private float verticalSpeed;
    private Vector3 moveDirection;
    private Transform myTransform;
    private Animation _animation;
    private string currName;
    public bool dead;
    public bool speaking;
    public bool tackle;
    bool jumping;
    [HideInInspector] public bool stumbleEnabled;


    /// <summary>
    /// Singleton handle; Awake destroys any later copy, so the first instance stays.
    /// </summary>
    public static Chaser instance;
    public GameObject faceGroupPrefab;
    public GameObject femaleFaceGroupPrefab;
    public GameObject faceGroupGnomePrefab;

    public float followDistance = 2f;
    public float tiltRate = 2.5f;
    
    /// <summary>
    /// Face group that shows the chaser's face on the chase meter; it is replaced by
    /// UpdateChaserFaces.
    /// </summary>
    ChaseMeterFaceGroup myFaceGroup;
    public ChaseMeterFaceGroup GetFaceGroup
    {
        get { return myFaceGroup; }
    }

    /// <summary>
    /// Pacing level: a lower value brings the chaser closer. Init sets it to 1, AdjustDistance
    /// raises it by one per interval up to 7, and Trip lowers it. targetFollow is always derived as
    /// targetStep * multiplier + 1.3.
    /// </summary>
    public float targetStep;
    /// <summary>
    /// Time of the last targetStep increase or trip; AdjustDistance measures the interval from
    /// here.
    /// </summary>
    float sinceLastDecrease = -1f;
    float timeBetweenDecrease = 5f;


    /// <summary>
    /// Distance that followDistance eases toward in AdjustDistance.
    /// </summary>
    float targetFollow;
    /// <summary>
    /// Scale from targetStep to distance: 0.75 after Init, 0.55 while not boosting, 2 while
    /// boosting; CalculateOffset checks it to detect the boost.
    /// </summary>
    float multiplier;

    [HideInInspector]
    public bool defaultChaser = true;
    public List<AudioClip> tauntSounds;
    /// <summary>
    /// Index of the previous taunt, passed back to GetRandomVO.
    /// </summary>
    int lastTaunt;

    public AudioClip[] footstepSound;
    private AudioClip breathSound;
    public AudioClip gnomeChaseSound;
    public AudioClip gnomeGiggleSound;
    public AudioClip growlSound;
    private bool renderersOn = false;

    public List<Renderer> gnomeRenderers;
    public List<Renderer> gnomeHerdRenderers;
    public List<GnomeHop> gnomeHopScripts;
    [HideInInspector] public bool gnomeHerd = false;

    /// <summary>
    /// Guards SetAnimationEvents; the events are added to the shared run clip, so adding them on
    /// every Init would double the footsteps.
    /// </summary>
    private bool eventsAdded = false;

    void Awake()
    {
        // The return comes before instance is assigned, so a destroyed duplicate never replaces
        // the existing chaser.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        _animation = GetComponent<Animation>();

        // The face group is created here, but it is only parented to the chase meter in Start,
        // once chaseMeter can be resolved.
        myFaceGroup = ((GameObject)Instantiate(faceGroupPrefab, Vector3.zero, Quaternion.identity)).GetComponent<ChaseMeterFaceGroup>();
        myFaceGroup.ActivateFace(ChaseMeterFaceGroup.Face.far);

        // SlowUpdate runs every 0.1 s, so AdjustDistance's per-tick steps apply ten times a second
        // and not once per frame.
        InvokeRepeating("SlowUpdate", 0.1f, 0.1f);
    }

    /// <summary>
    /// Rebuilds tauntSounds from Resources. Any streaker name containing "HotBlonde" selects the
    /// Female folder; every other name selects Male.
    /// </summary>
    public void LoadSounds(string currStreaker)
    {
        string sex = "Male";
        if (currStreaker.Contains("HotBlonde"))
            sex = "Female";

        tauntSounds = new List<AudioClip>();
        Object[] taunt = Resources.LoadAll("Sounds/VO/Chaser/" + sex + "/Taunt", typeof(AudioClip));
        for (int i = 0; i < taunt.Length; ++i)
        {
            tauntSounds.Add((AudioClip)taunt[i]);
        }
    }

    // Use this for initialization
    void Start()
    {
        player = PlayerController.GetInstance;
        tileGenerator = TileGenerator.GetInstance;

        myTransform = transform;

        if (chaseMeter == null)
        {
            chaseMeter = ChaseMeter.GetInstance;
        }

        pauseHandler = PauseHandler.GetInstance;

        soundManager = SoundManager.GetInstance;

        // GetChaseMeter falls back to the ChaseMeter singleton when no meter was assigned in the
        // inspector.
        myFaceGroup.transform.parent = GetChaseMeter().transform;

        Init();
    }

    void SetAnimationEvents()
    {
        if (eventsAdded) return;

        eventsAdded = true;
        AnimationEvent evt = new AnimationEvent();
        // Two Footstep events go at 25% and 75% of the run clip, giving two steps per cycle;
        // Footstep is called by these events and not from code.
        evt.time = 0.25f * _animation["run"].length;
        evt.functionName = "Footstep";
        _animation["run"].clip.AddEvent (evt);

        evt = new AnimationEvent();
        evt.time = 0.75f * _animation["run"].length;
        evt.functionName = "Footstep";
        _animation["run"].clip.AddEvent(evt);
    }

    ChaseMeter GetChaseMeter()
    {
        if (chaseMeter == null)
        {
            chaseMeter = ChaseMeter.GetInstance;
        }

        return chaseMeter;
    }

    public void Init()
    {
        SetAnimationEvents();
        myTransform = transform;

        currSpeed = runSpeed;
        dead = false;
        tackle = false;
        stumbleEnabled = false;

        if (_animation)
            _animation.Stop();

        // Fixed start pose behind the origin; moveDirection starts along +z to match.
        myTransform.position = new Vector3(0, -1.5f, -7.667566f);
        myTransform.rotation = Quaternion.identity;
        moveDirection = new Vector3(0, 0, 1);

        targetStep = 1f;

        sinceLastDecrease = Time.time;
        multiplier = .75f;
        // Example: targetStep 1 with multiplier 0.75 gives 1 * 0.75 + 1.3 = 2.05, and
        // followDistance snaps to that so there is no easing at the start.
        targetFollow = targetStep * multiplier + 1.3f;
        followDistance = targetFollow;

        // funType comes from the equipped Fun item's productKey: "gnomeHerd" and "gnomeChaser" are
        // kept, and anything else, or no item, falls back to "default".
        if (InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.Fun) != null)
        {
            string gnomeChaser = InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.Fun).productKey;
            if (gnomeChaser == "gnomeHerd" || gnomeChaser == "gnomeChaser")
            {
                if (gnomeChaser == "gnomeHerd")
                {
                    // Stopping before starting restarts each hop script from a fresh state when
                    // the herd is reused.
                    foreach (GnomeHop script in gnomeHopScripts)
                    {
                        script.StopHopping();
                        script.StartHopping();
                    }
                }
                funType = gnomeChaser;
            }
            else
            {
                funType = "default";
            }
        }
        else
        {
            funType = "default";
        }
    }

    /// <summary>
    /// Must run before updatePosition does its work, because it sets myPlayerTransform, which is
    /// read every frame once the game starts.
    /// </summary>
    public void SetStartVars()
    {
        myPlayerTransform = player.transform;
        LoadSounds(player.currStreaker);
    }


    /// <summary>
    /// Returns the real play time of the slowed intro; a 2 s clip at speed 0.7 takes about 2.86 s.
    /// </summary>
    public float IntroAnimation()
    {
        _animation["intro"].speed = .7f;
        _animation.Play("intro");
        return _animation["intro"].length / _animation["intro"].speed;
    }

    public void RunAfterIntro()
    {

        _animation["run"].speed = 1f;
        _animation.Stop();
        _animation.Play("run");
        StartCoroutine(DelaySayLine());
    }

    IEnumerator DelaySayLine()
    {
        yield return new WaitForSeconds(2f);
        // The delayed line is spoken only in the tutorial with the default chaser.
        if (tileGenerator.tutorial && defaultChaser)
            StartCoroutine(SayLine());
    }

    private void Footstep()
    {
        // The volume factor (8 - targetStep) / 7 fades with distance: targetStep 1 gives 1, 7
        // gives 1/7, and 0 gives 8/7.
        if (player.isPlayingDeath || dead || gnomeHerd)
            return;

        soundManager.PlaySoundNoSource(footstepSound[Random.Range(0, footstepSound.Length)], soundManager.GetSoundVol() * ((8f - targetStep) / 7f), SoundManager.SoundType.GameSounds, 1f, 0f);
    }


    public void ResetLoopingSounds()
    {
    }

    public void TackleAnimation()
    {
        // A tackle is refused while a turn tile is next or the current turn has not been taken
        // yet, so the catch never starts mid-turn.
        if (tackle || tileGenerator.nextTile.turn || ( tileGenerator.currentTile.turn && !tileGenerator.currentTile.playerAlreadyTurned))
            return;

        tackle = true;
        followDistance = 1.5f;
        // Clearing startGame halts the run; LineUpTackle waits on this flag before ending the
        // game.
        tileGenerator.startGame = false;
        _animation.Stop();
        _animation.Play("tackle");
        shadowRenderer.enabled = false;
        StartCoroutine(LineUpTackle());
        
    }

   

    IEnumerator DeactivateBox()
    {
        yield return new WaitForSeconds(.75f);
    }

    IEnumerator LineUpTackle()
    {
        // These stop only because Jump and Slide start their routines by string name.
        StopCoroutine("JumpRoutine");
        StopCoroutine("SlideRoutine");

        //leave it till we are over the floor
        myTransform.position = new Vector3(myTransform.position.x, player.lastFloorTouched - 1.5f, myTransform.position.z);
        // Polls until startGame is false.
        while (tileGenerator.startGame)
            yield return new WaitForSeconds(.01f);

        yield return new WaitForSeconds(.5f);

        // In the tutorial a catch is not fatal: the chase resumes at targetStep 2 and the player
        // is reset. Otherwise the death type depends on whether the gnome herd was showing.
        if (tileGenerator.tutorial)
        {
            tileGenerator.startGame = true;
            tackle = false;
            stumbleEnabled = false;
            shadowRenderer.enabled = true;
            followDistance = 2f;
            targetStep = 2f;
            _animation.CrossFade("run");
            player.TutorialReset();
        }
        else if (gnomeHerd)
        {
            player.currentDeathType = GameOverScript.DeathType.GnomeInvasion;
            player.GameOver(true);
        }
        else
        {
            player.currentDeathType = GameOverScript.DeathType.Caught;
            player.GameOver(true);
        }
    }

    void Update()
    {
        updatePosition();
    }

    void SlowUpdate()
    {
        // While the player is dying, followDistance is set to the far value for targetStep 7, e.g.
        // 7 * 0.55 + 1.3 = 5.15, even if the game has stopped.
        if (player.dying || player.dead || player.isPlayingDeath)
            followDistance = 7 * multiplier + 1.3f;
        if (!tileGenerator.startGame && !player.dying && !player.dead && !player.isPlayingDeath)
            return;

        if (pauseHandler.IsPaused)
            return;

        CheckBelow();
        AdjustDistance();
    }

    void updatePosition() {

        if (!tileGenerator.startGame && !player.dying && !player.dead && !player.isPlayingDeath)
            return;

        if (pauseHandler.IsPaused)
            return;

        // The blob shadow stays on the floor of the current tile set under the master joint, so it
        // stays put while the body jumps.
        float shadowFloor = tileGenerator.currentTile.myTileSet == TileGenerator.TileSet.Roof ? GameValues.roofFloor : GameValues.roadYardFloor;
        blobShadowProjector.transform.position = new Vector3(masterJoint.position.x, shadowFloor - 1.49f, masterJoint.position.z);

        Vector3 newPosition;

        // The jump height is kept only while JumpRoutine runs and the chaser is above the base
        // height; otherwise it is pinned 1.5 below the player's current floor.
        if (myTransform.position.y < -1.5 || !jumping) {
            newPosition = new Vector3(myPlayerTransform.position.x, -1.5f + player.GetCurrentFloor(), myPlayerTransform.position.z);
        } else {
            newPosition = new Vector3(myPlayerTransform.position.x, myTransform.position.y, myPlayerTransform.position.z);
        }

        // During a tackle this overrides the 1.5 set in TackleAnimation on every frame.
        if (tackle) followDistance = 2.5f;

        // The chaser stands followDistance + 1 units behind the player along the player's forward;
        // with followDistance 2.05 that is 3.05 units.
        myTransform.position = newPosition + myPlayerTransform.forward * (-followDistance) - myPlayerTransform.forward;
        myTransform.rotation = myPlayerTransform.rotation;
    }

    void Jump() {
        // No jump happens from targetStep 5 upward.
        if (targetStep < 5f)
            StartCoroutine("JumpRoutine");
    }

    void Slide() {
        StartCoroutine("SlideRoutine");
    }

    /// <summary>
    /// Rises toward 3 units up, moving at most 0.25 per 0.01 s tick, for the first half of the jump
    /// clip. It then heads back down toward 3 units below the peak until 80% of the clip. While
    /// jumping is set, updatePosition keeps this height.
    /// </summary>
    IEnumerator JumpRoutine() {
        jumping = true;
        _animation.Stop();
        _animation.Play("jump");
        verticalSpeed = 0.25f;
        float startTime = Time.time;

        Vector3 targetPos = myTransform.position + new Vector3(0, 3f, 0);
        Vector3 temp = Vector3.zero;
        while (Time.time - startTime < _animation["jump"].length * 0.5f * Time.timeScale) {
            yield return new WaitForSeconds(.01f);
            temp = Vector3.MoveTowards(transform.position, targetPos, verticalSpeed);
            myTransform.position = new Vector3(transform.position.x, temp.y, transform.position.z);
        }

        targetPos = myTransform.position - new Vector3(0, 3f, 0);
        while (Time.time - startTime < _animation["jump"].length * 0.8f * Time.timeScale)
        {
            yield return new WaitForSeconds(.01f);
            temp = Vector3.MoveTowards(transform.position, targetPos, verticalSpeed);
            myTransform.position = new Vector3(transform.position.x, temp.y, transform.position.z);
        }

        _animation.Play("run");
        jumping = false;
    }

    IEnumerator SlideRoutine() {
        _animation.Stop();
        _animation.Play("slide");
        yield return new WaitForSeconds(_animation["slide"].length);
        _animation.Play("run");
    }

    /// <summary>
    /// TurnRoutine measures against the currentTile field that CheckBelow keeps up to date.
    /// </summary>
    void Turn(Tile currentTile) {
        StartCoroutine(TurnRoutine());
    }

    IEnumerator TurnRoutine() {
        float distance = 5;
        int turn = 0;

        // Loops until the chaser is within 1.5 units of the tile centre along its heading; it
        // stops early if there is no tile.
        while (distance>1.5f) {
            if (currentTile == null) yield break;
            if (Mathf.Abs(moveDirection.x) == 1) distance = (currentTile.transform.position.x - myTransform.position.x) * moveDirection.x;
            if (Mathf.Abs(moveDirection.z) == 1) distance = (currentTile.transform.position.z - myTransform.position.z) * moveDirection.z;
            yield return new WaitForSeconds(.01f);
        }

        if (player.lastTurn==PlayerController.Action.TurnLeft) turn = -1;
        if (player.lastTurn==PlayerController.Action.TurnRight) turn = 1;

        if (turn != 0) {
            // Rotates the heading 90 degrees: (0,0,1) with a right turn (1) becomes (1,0,0), and
            // with a left turn (-1) becomes (-1,0,0).
            moveDirection = new Vector3(turn * moveDirection.z, 0, -(turn * moveDirection.x));
        }
    }

    void CheckBelow() {
        // Skipped during a tackle so the catch is not cut off by a jump or slide.
        if (tackle) return;

        if (currentTile == null) {
            currentTile = tileGenerator.currentTile;
        }

        //only perform below checks once per tile!
        if (tileGenerator.currentTile.transform.position != currentTile.transform.position) {
            currentTile = tileGenerator.currentTile;
        } else {
            return;
        }

        if (currentTile.currentType == Tile.TileType.SlideAvoidDeath) {
            Slide();
        } else if (currentTile.currentType == Tile.TileType.JumpAvoidDeath || currentTile.currentType == Tile.TileType.JumpLeanAvoidDeath || currentTile.currentType == Tile.TileType.JumpSlideAvoidDeath) {
            Jump();
        }
    }

    public bool IsMoving()
    {
        return currSpeed > 0;
    }

    void ApplyGravity() {
        verticalSpeed -= gravity * Time.deltaTime;
    }

    public IEnumerator SayLine()
    {
        // The step is truncated to an int to pick the clip: above 0 growls, -1 to 0 taunts, -2 and
        // below growl again; gnome modes always giggle.
        int myTargetStep = (int)targetStep;
        // speaking is set while a line plays, so overlapping lines are dropped.
        if (speaking || player.dead) yield break;

        AudioClip clip;
        if (defaultChaser)
        {
            if (myTargetStep > 0)
            {
                clip = growlSound;
            }
            else if (myTargetStep > -2)
            {
                // The taunt index comes from the player's GetRandomVO, given the taunt count minus
                // 5 and the previous index.
                lastTaunt = player.GetRandomVO(tauntSounds.Count - 5, lastTaunt);
                clip = tauntSounds[lastTaunt];
            }
            else
            {
                clip = growlSound;
            }
        }
        else
        {
            clip = gnomeGiggleSound;
        }

        float pitch = 1f;
        if (!defaultChaser && !gnomeHerd)
        {
            pitch = .3f;
        }

        float soundMultiplier = 1f;
        // Lines from further away (targetStep above 2) play at half volume.
        if (targetStep > 2f)
        {
            soundMultiplier = .5f;
        }

        if (tileGenerator.tutorial && defaultChaser)
        {
            lastTaunt = player.GetRandomVO(tauntSounds.Count - 5, lastTaunt);
            clip = tauntSounds[lastTaunt];
        }

        SoundManager.GetInstance.PlaySoundNoSource(clip, soundManager.GetSoundVol() * soundMultiplier, SoundManager.SoundType.VO, pitch, 0);

        speaking = true;
        // speaking stays set for the clip length plus 0.5 s.
        yield return new WaitForSeconds(clip.length * Time.timeScale + .5f);

        speaking = false;

        // After the line, lookBackTimer is set by distance: -100 above step 2, -200 for steps 1
        // and 2, and -1000 otherwise or in the tutorial.
        if (myTargetStep > 2)
        {
            player.lookBackTimer = -100f;
        }
        else if (myTargetStep > 0)
        {
            player.lookBackTimer = -200f;
        }
        else
        {
            player.lookBackTimer = -1000f;
        }

        if (tileGenerator.tutorial && defaultChaser)
            player.lookBackTimer = -1000f;
    }

    /// <summary>
    /// Restarts the chase far back, at targetStep 6 and distance 4.
    /// </summary>
    public void Resurrect()
    {
        dead = false;
        stumbleEnabled = false;

        tackle = false;
        followDistance = 4f;
        targetStep = 6f;
        _animation.CrossFade("run");
        shadowRenderer.enabled = true;
    }

    public void GameOver()
    {
        // During a tackle the chaser stays visible for the catch.
        if (!tackle)
        {
            ActivateRenderers(false);
        }
    }

    void AdjustDistance()
    {
        // Every timeBetweenDecrease seconds (5 normally, 1 while boosting) targetStep rises by one
        // until it reaches 7.
        if (Time.time - sinceLastDecrease > timeBetweenDecrease)
        {
            if (targetStep < 7)
            {
                sinceLastDecrease = Time.time;
                ++targetStep;
                targetFollow = targetStep * multiplier + 1.3f;
            }
        }

        // The catch needs both a step of 0 or below and a followDistance of 0.5 or less.
        if (targetStep <= 0 && followDistance <= .5f)
        {
            TackleAnimation();
        }
        else if (targetStep <= 5)
        { //set chasers visibility based on his proximity. to avoid rendering a far away enemy all the time.
            if (!renderersOn && !CameraArm.instance.dropCamera)
            {
                ActivateRenderers(true);
            }
            else if (CameraArm.instance.dropCamera && renderersOn)
            {
                ActivateRenderers(false);
            }
        }
        else if (targetStep == 6)
        {
            if (renderersOn)
                ActivateRenderers(false);
            speaking = false;
        }
        else if (targetStep > 7)
        {
            targetStep = 7;
            targetFollow = targetStep * multiplier + 1.3f;
        }

        // Trip has an effect only after the chaser has fallen back past step 4.
        if (targetStep>4)
            stumbleEnabled = true;

        if (!player.boosting)
        {
            timeBetweenDecrease = 5f;
            multiplier = .55f;

            // Easing per tick: while the player dies, followDistance grows by 0.8 up to the
            // target. It grows by 0.05 when more than 0.05 short, shrinks by 0.4 when more than
            // 0.4 over, and otherwise snaps to the target. Example: at 2.0 against a target of
            // 2.95 it takes 19 ticks of 0.05, scaled by timeStepMultiplier.
            float dif = followDistance - targetFollow;
            if ((player.dying || player.dead || player.isPlayingDeath) && followDistance<targetFollow)
            {
                followDistance += .8f * GameValues.timeStepMultiplier;
            }
            else if (dif < -.05f)
            {
                followDistance += .05f * GameValues.timeStepMultiplier;
            }
            else if (dif > .4f)
            {
                followDistance -= .4f * GameValues.timeStepMultiplier;
            }
            else
            {
                followDistance = targetFollow;
            }
        }
        else
        {
            timeBetweenDecrease = 1f;
            multiplier = 2f;
            // While boosting, followDistance moves 0.0386 per tick either way and never snaps, so
            // it can settle within 0.0386 of the target.
            float prerenderScale = 0.0386f;
            float dif = followDistance - targetFollow;
            if (dif < -prerenderScale)
            {
                followDistance += prerenderScale * GameValues.timeStepMultiplier;
            }
            else if (dif > prerenderScale)
            {
                followDistance -= prerenderScale * GameValues.timeStepMultiplier;
            }
        }

        // Rounded to three decimals, which keeps CalculateOffset's rounding stable.
        followDistance = Mathf.Round(followDistance * 1000) / 1000f;
    }

    public void Trip(bool bigTrip)
    {
        // One trip per tile: lastTripTile blocks repeats on the same tile.
        if (!stumbleEnabled || tileGenerator.currentTile == player.lastTripTile)
            return;

        player.lastTripTile = tileGenerator.currentTile;

        // Resetting the timer delays the next step increase by a full interval.
        sinceLastDecrease = Time.time;
        if (bigTrip)
        {
            // A big trip drops 3 steps and caps the result at 2, then always speaks: 6 becomes 3,
            // then 2.
            targetStep -= 3;
            if (targetStep > 2)
            {
                targetStep = 2;
            }
            targetFollow = targetStep * multiplier + 1.3f;

            StartCoroutine(SayLine());
        }
        else
        {
            // A small trip drops 1 step. It speaks only when the cap at 2 applies: 6 becomes 5,
            // then 2 with a line, and 2 becomes 1 with no line.
            targetStep -= 1;

            if (targetStep > 2)
            {
                targetStep = 2;
                StartCoroutine(SayLine());
            }

            targetFollow = targetStep * multiplier + 1.3f;
        }
    }

    public float CalculateOffset()
    {
        // A multiplier of exactly 2 means boosting. Non-boost example: 2.95 / (4.5 * 0.55) = 1.192
        // after rounding to three decimals.
        if (multiplier == 2f)
            return Mathf.Round((1000 * followDistance) / (1.7f * multiplier))/ 1000f;
        else
            return Mathf.Round((1000 * followDistance) / (4.5f * multiplier)) / 1000f;
    }

    public void UpdateChaserFaces(bool female)
    {
        // The old face group is destroyed first. The gnome branch keeps the current material, and
        // every branch shows the far face under the chase meter.
        Destroy(myFaceGroup.gameObject);

        if (female)
        {
            myBunRenderer.gameObject.active = true;
            myPanRenderer.gameObject.active = true;
            myRenderer.material = Resources.Load("Chasers/Female/chaserMaterial") as Material;
            myFaceGroup = ((GameObject)Instantiate(femaleFaceGroupPrefab, Vector3.zero, Quaternion.identity)).GetComponent<ChaseMeterFaceGroup>();
        }
        else if (defaultChaser)
        {
            myBunRenderer.gameObject.active = false;
            myPanRenderer.gameObject.active = false;
            myRenderer.material = Resources.Load("Chasers/Male/chaserMaterial") as Material;
            myFaceGroup = ((GameObject)Instantiate(faceGroupPrefab, Vector3.zero, Quaternion.identity)).GetComponent<ChaseMeterFaceGroup>();
        }
        else
        {
            myBunRenderer.gameObject.active = false;
            myPanRenderer.gameObject.active = false;
            myFaceGroup = ((GameObject)Instantiate(faceGroupGnomePrefab, Vector3.zero, Quaternion.identity)).GetComponent<ChaseMeterFaceGroup>();
        }

        myFaceGroup.ActivateFace(ChaseMeterFaceGroup.Face.far);
        myFaceGroup.transform.parent = GetChaseMeter().transform;
    }

    public void ActivateRenderers(bool enable)
    {
        if (enable)
        {
            renderersOn = true;
        }
        else
        {
            renderersOn = false;
        }

        // defaultChaser and gnomeHerd are cleared and then set again from funType, so they reflect
        // the most recent call.
        defaultChaser = false;
        gnomeHerd = false;
        shadowRenderer.enabled = enable;

        if (funType == "gnomeChaser")
        {
            foreach (Renderer rend in gnomeRenderers)
            {
                rend.enabled = enable;
            }

            foreach (Renderer rend in gnomeHerdRenderers)
            {
                rend.enabled = false;
            }

            myRenderer.enabled = false;
            myPanRenderer.enabled = false;
            myBunRenderer.enabled = false;
        }
        else if (funType == "gnomeHerd")
        {
            // Hopping is started on both show and hide calls.
            gnomeHerd = true;
            
            foreach (GnomeHop script in gnomeHopScripts)
            {
                script.StartHopping();
            }

            foreach (Renderer rend in gnomeHerdRenderers)
            {
                rend.enabled = enable;
            }

            foreach (Renderer rend in gnomeRenderers)
            {
                rend.enabled = false;
            }

            myRenderer.enabled = false;
            myPanRenderer.enabled = false;
            myBunRenderer.enabled = false;
        }
        else
        {
            defaultChaser = true;
            
            foreach (Renderer rend in gnomeRenderers)
            {
                rend.enabled = false;
            }

            foreach (Renderer rend in gnomeHerdRenderers)
            {
                rend.enabled = false;
            }

            myRenderer.enabled = enable;
            // The extra bun and pan renderers are switched only for a streaker name containing
            // "HotBlonde".
            if (player.currStreaker.Contains("HotBlonde"))
            {
                myBunRenderer.enabled = enable;
                myPanRenderer.enabled = enable;
            }
        }
    }

    /// <summary>
    /// Switches the body material to the named mobile unlit shader; the pan renderer is switched
    /// only when the bun renderer exists.
    /// </summary>
    public void MakeShittyShader() {
        myRenderer.material.shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
        if (myBunRenderer)
        {
            myBunRenderer.material.shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
            myPanRenderer.material.shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
        }
    }
}

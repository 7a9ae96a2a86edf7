/*
 * Moves the game between the main menu and play and runs the intro cutscene between them.
 * BackToMenu places the player, and any current mount, at menu positions. PlayAnimationRoutine
 * switches the music, then runs a first-person or third-person sequence of camera moves and
 * Time.timeScale changes, chosen by the player's isThirdPerson setting. It then hands control to
 * the player, chaser and HUD. While the routine runs, the shared playing flag makes Update drive
 * the blob shadow. Restart reinitializes the subsystems for a new run.
 */
using System;
using UnityEngine;
using System.Collections;

public class OpeningAnimation : MonoBehaviour
{
    public AudioClip[] snowMusic;

    private PlayerController playerScript;
    private TileGenerator tileGeneratorScript;
    public GameHud gameHud;
    private RingCollect ringCollect;
    private PauseHandler pauseHandler;
    private Transform player;
    private CameraArm camArm;
    public Transform mainCam;
    public Transform mainCamPos;
    public CameraArm cameraArm;

    //Intro animation
    public Vector3 originalPosition = new Vector3(-6.740494f, 6.15772f, 3.342785f);
    Quaternion originalRotation = Quaternion.Euler(new Vector3(20, 150, 0));

    Vector3 streakerMenuPosition = new Vector3(0, -1.4f, 1f);
    Vector3 streakerStartPosition = new Vector3(0, -1.4f, -5); //Hide streaker in the first person pos before start

    private SoundManager soundManager;
    private bool playing;
    public bool atMenu = true;
    public bool inIntro  = false;
    bool thirdPerson; // Player pref isThirdPerson

    public void Start()
    {
        // BackToMenu runs before the cached fields are set, which works because it reads the
        // singletons directly through GetInstance.
        BackToMenu();
        playerScript = PlayerController.GetInstance;
        tileGeneratorScript = TileGenerator.GetInstance;
        ringCollect = RingCollect.GetInstance;
        player = playerScript.gameObject.transform;
        soundManager = SoundManager.GetInstance;
        pauseHandler = PauseHandler.GetInstance;
        // Found by scene search, separately from the inspector-assigned cameraArm; only Restart
        // uses it, to stop camera shake.
        camArm = (CameraArm)FindObjectOfType(typeof(CameraArm));
    }

    public void BackToMenu()
    {
        atMenu = true;
        mainCam.parent = null;
        
        PlayerController.GetInstance.PlayRunAnimation();
        PlayerController.GetInstance.Renderers(true);
        PlayerController.GetInstance.transform.position = streakerMenuPosition;
        
        PowerupControl mountControl = PowerupManager.instance.GetCurrentMount();
        if (mountControl != null)
        {
            mountControl.Renderers(true);
            // A Pogo mount sits level with the second tile, 12 units ahead of it; any other mount
            // is placed 1 unit higher.
            float height = (mountControl.powerupType == PowerupManager.PowerupType.Pogo) ? 0 : 1f;
            mountControl.transform.position = TileGenerator.GetInstance.secondTileLocation.position + new Vector3(0, height, 12f);
        }
    }

    public void StartGame()
    {
        atMenu = false;
        // Hides the player and moves it from the menu spot (z 1) back to z -5.
        cameraArm.SetCameraPositionRotation();
        PlayerController.GetInstance.Renderers(false);
        PlayerController.GetInstance.transform.position = streakerStartPosition;
    }

    /// <summary>
    /// Called from Restart; falls back to Camera.main when no camera was assigned.
    /// </summary>
    public void Init()
    {
        if (mainCam == null)
        {
            mainCam = Camera.main.transform;
        }
        cameraArm.transform.rotation = Quaternion.identity;
    }

    public void PlayAnimation()
    {
        StartCoroutine(PlayAnimationRoutine());
    }

    public IEnumerator PlayAnimationRoutine()
    {
        BendShaderManager.instance.Start();

        mainCam.GetComponent<Camera>().fieldOfView = 90;
        inIntro = true;

        gameHud.inMainMenu = false;
        mainCam.parent = null;

        StartGame();

        //switch track
        soundManager.StopMusic();
        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        // Length-1; snowMusic must hold at least one clip.
        soundManager.PlayMusicLoop(snowMusic[UnityEngine.Random.Range(0, snowMusic.Length)]);
        PowerupManager.instance.InitMountAndPowerups(false);

        // This local shadows the cached field and is read from the player transform's own
        // component.
        PlayerController playerScript = player.GetComponent<PlayerController>();
        playerScript.playingOpenAnim = true;
        playerScript.BeforeIntro();

        thirdPerson = playerScript.isThirdPerson;

        if (mainCam == null)
        {
            mainCam = Camera.main.transform;
        }
        if (!thirdPerson)
        {
            playerScript.SetCamView();
            mainCam.LookAt(player);
        }

        //Animations needs some time to initilize bones locations

        if (thirdPerson)
        {
            // Third person only: 50 waits of 0.02 s, about one second of scaled time, before the
            // intro animation starts.
            for (int i = 0; i < 50; ++i)
            {
                yield return new WaitForSeconds(.02f);
            }
        }

        playing = true;

        // The returned duration sets how long every later phase lasts.
        float timeToWait = playerScript.IntroAnimation();
        playerScript.Renderers(true);
        playerScript.Renderers(true);

        if (!thirdPerson)
        {
            playerScript.ToggleIdleSound(false);

            float startTime = Time.time;
            while (Time.time < startTime + .1f)
            {
                yield return new WaitForEndOfFrame();
                mainCam.LookAt(player.position + new Vector3(0, 0, 40));
            
            }
            mainCam.LookAt(player);

            // Near-zero time scale freezes the scene for a pause.
            Time.timeScale = .00001f;

            // Real time is used because Time.time barely advances at this scale; the freeze lasts
            // 2 real seconds.
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < 2f)
            {
                yield return new WaitForEndOfFrame();
            
            }
            Time.timeScale = 1.5f;

            playerScript.ToggleIdleSound(true);
        
            startTime = Time.time;

            while (Time.time < startTime + .7f)
            {
                yield return new WaitForEndOfFrame();
                mainCam.LookAt(player.position + new Vector3(0, 0, 40));
            }

            playerScript.ToggleIdleSound(false);

            soundManager.PlaySoundNoSource(playerScript.skateboardPickupSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, UnityEngine.Random.Range(.9f, 1.1f));
        
            startTime = Time.time;
            // Counted from here, after the earlier phases; for example, timeToWait 3 gives 2.1 s
            // of game time looking ahead and slightly down.
            while (Time.time < startTime + timeToWait - .9f)
            {
                yield return new WaitForEndOfFrame();
                mainCam.LookAt(player.position + new Vector3(0, -5, 40));
            }

        }
        else //thirdperson
        {
            // Phases are fractions of timeToWait from this start. With timeToWait 2, the pickup
            // sound plays at 0.6 s and slow motion begins at 0.9 s. From 1.0 s the speed recovers
            // and the camera pulls in, and the loop ends at 1.85 s.
            float startTime = Time.time;

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            while (Time.time - startTime < (timeToWait * .3f))
            {
                yield return new WaitForEndOfFrame();
            }

            playerScript.ToggleIdleSound(false);
            soundManager.PlaySoundNoSource(playerScript.skateboardPickupSound, soundManager.GetSoundVol(), SoundManager.SoundType.GameSounds, UnityEngine.Random.Range(.9f, 1.1f));

            while (Time.time - startTime < (timeToWait * .4f))
            {
                yield return new WaitForEndOfFrame();
            }

            bool didSlowDown = false;
            while (Time.time - startTime < (timeToWait - .15f))
            {
                mainCam.LookAt(playerScript.GetHeadTransform()); // Look at head     

                if (Time.time - startTime > (timeToWait * .45f) && !didSlowDown)
                {
                    didSlowDown = true;
                    Time.timeScale = .15f;
                }
                if (Time.time - startTime > (timeToWait * .5f))
                {
                    if (Time.timeScale < 1.5f)
                    {
                        // Adds 0.05 each frame, so from 0.15 it needs about 27 frames to reach
                        // 1.5.
                        Time.timeScale += .05f;
                    }
                    //Pull cam closer
                    mainCam.position = Vector3.MoveTowards(mainCam.position, player.position + new Vector3(0, 2.935f, -1.917f), .12f * (Time.timeScale / 1.5f));
                }
                else if (Time.time - startTime > (timeToWait * .45f))
                {
                    // The step is 0.04 per frame at the slowed scale of 0.15 and grows in
                    // proportion if the scale rises.
                    mainCam.position = Vector3.MoveTowards(mainCam.position, playerScript.GetHeadTransform().position, .04f * (Time.timeScale / .15f));
                }

                yield return new WaitForEndOfFrame();
            }

        }
        playerScript.RunAfterIntro();
        Chaser.instance.RunAfterIntro();

        Quaternion origRot = mainCam.rotation;
        Quaternion targetRot = Quaternion.identity;
        targetRot.eulerAngles = new Vector3(35, 0, 0);

        float originalTime = Time.timeScale;
        
        for (int i = 0; i < 160; ++i)
        {
            if (i < 61)
            {
                // Over iterations 0 to 60 the scale climbs from half to all of originalTime, for
                // example from 0.75 to 1.5, and then holds.
                Time.timeScale = (originalTime / 2) + ((((float)i) / 120f) * originalTime);
            }

            if (thirdPerson)
            {
                mainCam.position = Vector3.MoveTowards(mainCam.position, player.position + new Vector3(0, 2.935f, -1.917f), .127f);
                // The camera pitch eases toward 35 degrees over all 160 iterations.
                Quaternion temp = Quaternion.Lerp(origRot, targetRot, (float)i / 160f);
                mainCam.rotation = temp;
            }

            // 160 steps of 0.09 carry the player 14.4 units forward. Yielding only on even
            // iterations gives two steps per wait.
            player.Translate(0, 0, .09f);
            if (i % 2 == 0)
            {
                yield return new WaitForSeconds(.01f);
            }
        }
        if (thirdPerson)
        {
            // Snaps the camera to its gameplay pose and reattaches it to the arm so it follows
            // during play.
            mainCam.position = mainCamPos.position;
            mainCam.rotation = mainCamPos.rotation;
            mainCam.parent = cameraArm.transform;
        }

        // Only x and z follow the player; the arm keeps its own height.
        cameraArm.transform.position = new Vector3(player.position.x, cameraArm.transform.position.y, player.position.z);

        // From here the routine restores gameplay state: normal speed, HUD start, tutorial
        // position and cleared rings.
        playerScript.SetStartVars();
        Chaser.instance.SetStartVars();
        playerScript.dead = false;
        Time.timeScale = 1.5f;
        StartCoroutine(gameHud.FinishStarting());
        playing = false;
        playerScript.playingOpenAnim = false;
        playerScript.lastTutorialPosition = new Vector3(0f, -1.5f, 20f);
        playerScript.lastTutorialState = 1;
        playerScript.SetCamView();
        player.GetComponent<InputHandler>().CancelInputFromIntro();
        gameHud.runStartTime = Time.realtimeSinceStartup;
        ringCollect.currRings = 0;
        inIntro = false;
        cameraArm.SetInitialCameraPos();
    }
    void Update()
    {
        if (playing)
        {
            // The shadow follows the master joint's x and z; its height is -1 when the joint is
            // behind z -6.4 and -1.45 otherwise.
            float blobShadowProjectorY = playerScript.masterJoint.position.z < -6.4f ? -1f : -1.45f;
            playerScript.blobShadowProjector.position = new Vector3(playerScript.masterJoint.position.x, blobShadowProjectorY, playerScript.masterJoint.position.z);
            playerScript.blobShadowProjector.GetComponent<Renderer>().enabled = true;
        }
    }


    IEnumerator FinishCameraZoom()
    {
        for (int i = 0; i < 100; ++i)
        {
            if (thirdPerson)
            {
                // 100 steps of 1/60 move the camera about 1.67 units forward over roughly 2
                // seconds.
                mainCam.Translate((1f / 60f) * Vector3.forward);
            }
            yield return new WaitForSeconds(.02f);
        }
    }

    public void Restart(bool cleanSounds = true, bool resetCam = true)
    {
        camArm.StopShaking();
        tileGeneratorScript.Init();
        playerScript.Init();
        Chaser.instance.Init();
        gameHud.Init();
        playerScript.ringCollector.Init();
        // This component's own Init runs after the player, chaser and HUD resets, then the pause
        // handler resets.
        Init();
        pauseHandler.Init();

        if (cleanSounds)
            soundManager.CleanAllSources();

        // The shadow stays hidden until Update enables it again while playing is set.
        playerScript.blobShadowProjector.GetComponent<Renderer>().enabled = false;
    }
}

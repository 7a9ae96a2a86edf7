/*
 * Pauses and resumes gameplay by setting Time.timeScale and switching the PauseMenuView panels.
 * The component persists across scene loads and exposes itself through GetInstance. Pausing saves
 * the current time scale and sets it to zero. Resuming plays a 3-2-1 countdown in real time and
 * then ramps the scale back over ten steps. Player, tile generator and HUD references are fetched
 * in Init, and StopTime fetches them again if the player is missing.
 */
using UnityEngine;
using System.Collections;

public class PauseHandler : MonoBehaviour
{
	public delegate void PauseDelegate(bool isPaused);
	public static event PauseDelegate onPaused;
	
	private static PauseHandler myInstance;
	private bool isPaused;
    public PauseMenuView pauseMenuView;
	public PauseMenuView tutorialMenuView;
    private float baseTimeScale;
    private GameHud gameHud;
	private TileGenerator tileGenerator;
	private PlayerController player;
	public OpeningAnimation openingAnimation;
	public UnityEngine.AudioClip countdownSound;
	
	public static PauseHandler GetInstance
	{
		get
		{
			return myInstance;
		}
	}
	
	public bool IsPaused
	{
		get
		{
			return isPaused;
		}
	}
	
	void Awake()
	{
		baseTimeScale = 1.5f;
		myInstance = this;
		// Keeping the object across scene loads lets the static instance stay valid.
		DontDestroyOnLoad(gameObject);
	}
	
	void Start()
	{
		Init();
	}
	
	public void Init()
	{
        isPaused = false;
		player = PlayerController.GetInstance;
        tileGenerator = TileGenerator.GetInstance;
        gameHud = GameHud.GetInstance;
	}
	
	public void TutorialPause()
	{
		player.PauseLoopingSounds();
		pauseMenuView.ShowPauseButton(false);
        tutorialMenuView.ShowPause();

        StopTime(false);
        isPaused = true;
	}
	
	public void Pause()
	{
		player.PauseLoopingSounds();
		pauseMenuView.ShowPauseButton(false);
        pauseMenuView.ShowPause();

        StopTime();
        isPaused = true;
    }
	
	public void ShowPause(bool show)
	{
		if(show){
			pauseMenuView.ShowPause();
		} else {
			pauseMenuView.HidePause();
		}
	}
	
	public void UnPause()
    {
        pauseMenuView.HidePause();
        tutorialMenuView.HidePause();
		
		StartTime();
	}
	
	void OnApplicationPause(bool pause)
	{
		// When no TutorialTriggers object is registered in ObjectFinder, any focus change reloads
		// the LoadGame scene.
		if(!ObjectFinder.mapping.ContainsKey(ObjectFinder.ObjectName.TutorialTriggers)){
			Application.LoadLevel("LoadGame");
		}
		
		if(pause){
			if(player && player.isPlayingDeath){
				return;
			}
			
			// The pause menu opens only if time is running, the view allows pausing and the intro
			// is not playing; a death animation skips all of it.
			if(Time.timeScale != 0){
				if(pauseMenuView.CanPause() && openingAnimation.inIntro == false){
					Pause();
				}
			}
			
			if(player){
				player.PauseLoopingSounds();
			}
		} else if(player){
			player.PauseLoopingSounds();
		}
	}
    public void StopTime(bool keepGui = false)
    {
        // The saved scale is at least 1.5: a scale of 2.0 is kept, but 1.2 is stored as 1.5.
        timeScaleBeforePause = 1.5f;
        if (Time.timeScale> 1.5f)
            timeScaleBeforePause = Time.timeScale;
        Debug.LogError("TIMESCALE SET TO 0");
        Time.timeScale = 0;
        if(player == null) {
            Init();
        }
		
		if(tileGenerator.startGame == false){
			pauseMenuView.ShowPauseButton(false);
		}
    }

    public void StartTime()
    {
		PauseHandler.GetInstance.StartCoroutine(UnPauseRoutine());
    }
	
	float countdownTime = 0;
	float timeScaleBeforePause = 0f;


	public void DoCountdown(float time)
	{
		// The total is split into thirds, so 3 seconds shows each number for 1 scaled second.
		countdownTime = time;
		// The coroutine is started by name so that ResetCountdownText can stop it by the same
		// name.
		StartCoroutine("DoCountdownRoutine");
	}
	
	private IEnumerator DoCountdownRoutine()
	{
		pauseMenuView.ShowCountDownText("3");
		yield return new WaitForSeconds(countdownTime/3);
		pauseMenuView.ShowCountDownText("2");
		yield return new WaitForSeconds(countdownTime/3);
		pauseMenuView.ShowCountDownText("1");
		yield return new WaitForSeconds(countdownTime/3);
		pauseMenuView.ShowCountDownText(string.Empty);
	}

	public void ResetCountdownText()
	{
		StopCoroutine("DoCountdownRoutine");
		pauseMenuView.ShowCountDownText(string.Empty);
	}
	
	IEnumerator UnPauseRoutine()
	{
		// Each digit lasts 0.75 s of real time, 2.25 s in all. Real time is used because timeScale
		// is still zero, and scaled waits would never finish.
		for (int x = 3; x > 0; x--)
		{
			SoundManager.GetInstance.PlaySoundNoSource(countdownSound, SoundManager.GetInstance.GetSoundVol(), SoundManager.SoundType.GUISounds, 1f, 0f);
			float countdownEndTime = Time.realtimeSinceStartup + 0.75f;
			while (Time.realtimeSinceStartup < countdownEndTime)
			{
				pauseMenuView.ShowCountDownText(x.ToString());
				yield return new WaitForEndOfFrame();
			}
		}
		
		pauseMenuView.ShowCountDownText(string.Empty);
		pauseMenuView.ShowPauseButton(false);
		
		player.ResumeLoopingSounds();
		

		if (tileGenerator.startGame)
		{
			gameHud.hudScreen.SetActiveRecursively(true);
			pauseMenuView.ShowPauseButton(false);
		}
		
		isPaused = false;
	
		// With a saved scale of 1.5, the scale rises 0.15, 0.3 and so on up to 1.5. Each wait is
		// 0.1 times the current scale in scaled seconds, which is about 0.1 s of real time per
		// step.
		for (int x = 1; x < 11; x++)
		{
			Time.timeScale = timeScaleBeforePause * x / 10;
			yield return new WaitForSeconds(0.1f * Time.timeScale);
		}
		
		Time.timeScale = timeScaleBeforePause;
		
		// The pause button comes back only if the player is neither dying nor dead.
		if(!player.isPlayingDeath && !player.dead)
		{
			pauseMenuView.ShowPauseButton(true);
		}
	}
}

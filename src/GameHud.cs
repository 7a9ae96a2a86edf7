using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class GameHud : MonoBehaviour{

	
	
	public const string LaunchCountKey = "LaunchCountForAds";
	
	private const string GamesPlayedKey = "GamesPlayed";
	public enum Panels{GUIPanel, LoadingPanel, MenuPanel, OptionsPanel, StatsPanel, OldGameOverPanel, PausePanel, ChooseMountPanel, ResurrectPanel}
	public Renderer blackBackground;
	public enum ChaseFaceType { male, female, gnome }	
	protected Panels lastOpen;
	
	//hooks to dialogs
	public GenericDialog dialog;
	public OfferwallDialog offerwallDialog;
	
	public Material boltMaterial;
	public Texture2D regularBoltTexture;
	public Texture2D uberBoltTexture;
	
	//powerups
	public PowerUpButtonHookups[] powerupButtons;
	
	public GUIMenuPowerUps powerUpsMenu;
	
	public OpeningAnimation openingAnimation;
	
	
	protected SoundManager soundManager;
	
	protected StoreManager storeManager;
	
	protected int mostRings;
	protected bool mostRingsBool;
	protected float ringMeterOffset;
	public int multiplier;
	
	protected int gameCount;
	
	public GameObject startArea;
	
	public float currScore;
	protected float tempVal;
	protected float bonus;
	
	protected bool guiHidden;
	
	public AudioClip menuLoop;
	public AudioClip buttonSound;
	public AudioClip buySound;
	
	public Camera guiCamera;
	public AudioClip bonusSound;
	
	public StorePopupManager storePopup;
	
	public StorePopupManager inAppStorePopup;
	
	
	
	public FBLeaderboard fbLeaderboardPanel;
	
	public GameOverScript gameOverScript;
	
	public GameObject collectionWonPanel;
	
	public GuiMenuLoading loadingPanel;
	
	protected float distance;
	protected float earnedRings;
	
	protected float untilDistanceDismiss;
	
	
	public GameOverAdRunner adRunner;
	private bool adsDismissToMenu = false;
	
	public GameObject adLoadingOverlay;
	public Renderer adImage;
	
	[HideInInspector]
	public float runStartTime = 0.0f;
	
	private bool lastRunShown    = false;
	private int lastRunDist = 0;
	private bool bestRunShown    = false;
	private int bestRunDist = 0;
	
	
	private bool ringMeterEmptying;
	private float ringsToAdd;
	
	public GameObject loadIcon;
	[HideInInspector]
	public bool loadScreenIsUp = false;
	
	private int gamesPlayed;
	
	[HideInInspector]
	public bool quitFromPause;
	
	static GameHud myInstance;
	
	float? exitTime;
	
	public bool friendNameOnTombstone;
	
	GameObject mainGameObject;
	
	public RenderTexture gameViewTexture;
	
	public GameObject hudScreen;
	public GuiHudHandler guiHud; //new gameplay screen
	
	public GameObject multiplayerMenus;
	
	public bool useNGUIMenu = false;
	
	public static GameHud GetInstance
	{
		get { return myInstance; }
	}

	void Awake()
	{
		if(myInstance != null)
		{
			Destroy(gameObject);
			return;
			
		}
			
		myInstance = this;
		UnityEngine.Object hudAsset = null;
		
		hudAsset = Resources.Load("Prefabs/HudFull", typeof(InGameHUD));
		
		Input.multiTouchEnabled = false;
		
		gamesPlayed	= KeychainPrefs.GetInt(GamesPlayedKey, 0);
		
		
		quitFromPause = true;
		
		moneyEarned = 0;
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	
	
	void Start()
	{
		
		if (useNGUIMenu)
		{
			if (KeychainPrefs.HasKey("FrstPlayed"))
			{
				loadingPanel.Hide();
			}
		}
		
		if(guiHud)
		{
			guiHud.SetTotalDistance(2060f);
		}
		
		gameCount = KeychainPrefs.GetInt("gameCount");
		
		soundManager = SoundManager.GetInstance;
		
		storeManager = StoreManager.instance;
		
		if (startArea  != null)
		{
			StartCoroutine("StartButton");
			
		}
		
		Init(); 
		
		Invoke("HandleLaunch", 0.1f);
	}
	
	
	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			exitTime = Time.realtimeSinceStartup;
		}
		else //not paused
		{
			if (exitTime != null && Mathf.Abs((float)exitTime - Time.realtimeSinceStartup) > 900f)
			{
				HandleLaunch();
			}
		}
	}
	
	
	IEnumerator UnloadDelay()
	{
		yield return new WaitForSeconds(0.1f);
		PowerupManager.instance.UnloadMount();
	}
	
	
	
	void OnDestroy()
	{
	}
	
	public void Init()
	{
		KeychainPrefs.SetInt("multiplier", 10);
		
		multiplier = KeychainPrefs.GetInt("multiplier");
		mostRings = KeychainPrefs.GetInt("roundRings");
		
		currScore = 0;
		
		bonus = 0;
		ringMeterOffset = 0;
		
		ringMeterEmptying = false;
		
		bonusValue = 600;
	}//Init
	
	
	
	#region Menu Buttons
	
	protected static void QuitSnowSurfers()
	{
		Application.Quit();
	}//QuitSnowSurfers
	
	#endregion
	
	
	#region Getters and Setters
	
	public void SetSplitTime(float splitVal)
	{
		guiHud.SetSplit(splitVal);
	}//SetSplitTime
	
	protected int Digits(float argument)
	{
		if (argument <= 9f)
			return 1;
		else
			if (argument <= 99f)
				return 2;
			else
				if (argument <= 999f)
					return 3;
				else
					if (argument <= 9999f)
						return 4;
					else
						if (argument <= 99999f)
							return 5;
						else
							if (argument <= 999999f)
								return 6;
							else
								if (argument <= 9999999f)
									return 7;
								else
									if (argument <= 99999999f)
										return 8;
									else
										if (argument <= 999999999f)
											return 9;
										else
											if (argument <= 9999999999f)
												return 10;
											else
												if (argument <= 99999999999f)
													return 11;
												else
													return -1;
	}

	
	#endregion
	
	public void GameOver(GameObject mainGameplayObject, short score, bool isPlayerOne, bool finished)
	{
		mainGameObject = mainGameplayObject;
		Debug.Log("GameHud.GameOver(): score = " + score + ", is player one = " + isPlayerOne);
		
		runsThisSession++;
		
		gameOverScript.aboutToShowOnGameOver = true;
		gameOverScript.ProcessGameOverResult(score, isPlayerOne, finished);
		
		CheckForNewUserLevelEvent();
	}
	
	public void AfterGameOverGoToMenu() {
		mainGameObject.SetActiveRecursively(false);
		MenuManager.Instance.OpenGameList();
		HideLoadScreen();
	}
	
	public void CheckForNewUserLevelEvent()
	{
		int coinLevel = (int)KeychainPrefs.GetFloat(GuiMenuStats.LIFE_COINS_KEY);
		int lastRange = KeychainPrefs.GetInt("lifeTimeRingRange", 0);
		int rangeBottom = StatsTracking.ToNumericRangeBottom(coinLevel, StatsTracking.coinLevelBuckets);
		string minuteBucket = StatsTracking.GetInstance.GetMinutesBucketAndStopPlaying();
		
		if (lastRange < rangeBottom)
		{
			UtilScript.Log("Reached next gem range, report stat: " + rangeBottom);
			KeychainPrefs.SetInt("lifeTimeRingRange", rangeBottom);
			StatsTracking.logEvent("Player Level: " + rangeBottom, "Total Time", minuteBucket);
		}
	}
	
	public long GetScore()
	{
		return (long)currScore;
	}
	
	public void ScoreSet()
	{
		KeychainPrefs.SetFloat("currentScore", currScore);
		UpdateRings();
	}
	
	public void ShowCollectionWon() {
		collectionWonPanel.SetActiveRecursively(true);
	}
	
	void UpdateAdPlacement()
	{
		string placement = FetchSettings.GetInstance.GetSetting<string>("After", "adsShownWhen");
		
		if (placement == "After")
		{
			GameValues.adsPlacement = GameValues.GameOverAdsPlacement.After;
		}
		else if (placement == "Before")
		{
			GameValues.adsPlacement = GameValues.GameOverAdsPlacement.Before;
		}
		else
		{
			GameValues.adsPlacement = GameValues.GameOverAdsPlacement.Never;
		}
	}
	
	public void GoToMainMenu(bool playMusic=true) {
		
		blackBackground.enabled=true;
		
		soundManager.UnmuteGameSound();
		PlayButtonSound();
		UtilScript.Log("Go to main menu");
		inMainMenu = true;
		Time.timeScale = 1;
		
	}//GoToMainMenu
	
	public void ResetStoreCheckCount() {
		KeychainPrefs.SetInt("RunsSinceStore", 0);
	}
	
	public void TiltOn() {
		DoPlayButtonStuff();
	}//TiltOn
	
	IEnumerator SillyMessage() {
		yield return new WaitForEndOfFrame();
		dialog.ShowOk("Error",
						"You can't use tilt controls in the editor silly",
						string.Empty,
						DoPlayButtonStuff,
		              	false,false,false);
	}
	
	
	public void TiltOff() {
		DoPlayButtonStuff();
	}//TiltOff
	
	public void DoPlayButtonStuff(){
		SetPowerupButtons(powerUpsMenu.GetPickedPowerUps());
		PlayButtonSound();
		SoundManager.GetInstance.UnmuteGameSound();
		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.GameStarting();
		}
		
		gameCount++;
		
		StartCoroutine("StartButton");
	}//DoPlayButtonStuff
	
	
	IEnumerator StartButton() {
		
		quitFromPause = false;
		blackBackground.enabled=true;
		
		ThrobbingIcon.StopAllThrobs();
		ShowLoadScreen();
		yield return new WaitForSeconds(1.0f);
		
		blackBackground.enabled=false;
		
		Resources.UnloadUnusedAssets();
		
		GameModeItem gameMode = (GameModeItem) InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.GameMode);
		
		KeychainPrefs.SetInt("gameCount", gameCount);	
		
		//resetPreviousRun
		lastRunShown = false;
		bestRunShown = false;
		
		// an AI card match leaves the runner at its menu: no run beside the cards
		inMainMenu = MenuManager.Instance.isAiSelected;
		
		yield return new WaitForSeconds(0.1f);
		
		UpdateAdPlacement();
		
		if(openingAnimation && !inMainMenu){
			openingAnimation.Restart();
			openingAnimation.PlayAnimation();
		}
		
		MenuManager.Instance.StartGame();
			
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		HideLoadScreen();
	}//StartButton
	
	public void PlayButtonSound()
	{
		if(soundManager != null && buttonSound != null)
		{
			soundManager.PlaySoundNoSource(buttonSound, soundManager.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, 1, 0);
		}
	}//PlaySound
	
	public void PlayBuySound()
	{
		if(soundManager != null && buySound != null)
		{
			soundManager.PlaySoundNoSource(buySound, soundManager.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, 1, 0);
		}
	}//PlaySound
	
	public void ShowCheckpointText() {
		if (useNGUIMenu){
			guiHud.ShowCheckpointText();
		}
	}
	
	private void DoRetry(){
		DoPlayButtonStuff();
	}//DoRetry
	
	
	
	#region Boss Data Functions
	public void UpdateRings(){
	}
	#endregion
	
	public IEnumerator FinishStarting() {
		
		GameModeItem gameMode = (GameModeItem) InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.GameMode);
		 
		Time.timeScale = 1;
		guiHud.SetSplit(0);
		
		modeMultiplier = gameMode.GetMultiplier();
		bonusValue = 600;
		
		KeychainPrefs.SetInt("currentRing", 0);
		TileGenerator.GetInstance.startGame = true;
		yield break;
		
		
	}//FinishStarting
	
	
	bool EnoughLaunchesForAds() {
		string type = Yerdy.IsPremiumUser() ? "Paying" : "Regular";
		int requiredLaunches =
			FetchSettings.GetInstance.GetSetting<int>(3,
														"AdProfiles",
														type,
														"launchesBeforeAds");
		
		int myLaunches = KeychainPrefs.GetInt(LaunchCountKey, 0);
		
		KeychainPrefs.Save(false);
		
		return myLaunches > requiredLaunches;
	}
	
	// Time since last one.
	float? lastAdView = null;
	bool EnoughTimeBetweenAds() {
		// No ad seen yet, so no waiting is needed.
		if (lastAdView == null) {
			return true;
		}
		
		string type = Yerdy.IsPremiumUser() ? "Paying" : "Regular";
		float minTime =
			FetchSettings.GetInstance.GetSetting<float>(60,
														"AdProfiles",
														type,
														"timeBetweenAds");
		
		return Mathf.Abs(Time.realtimeSinceStartup - (float)lastAdView) > minTime;
	}
	
	// Player hasn't played long enough to warrent an AD.
	int runsThisSession = 0;
	bool EnoughSessionRunsForAds() {
		string type = Yerdy.IsPremiumUser() ? "Paying" : "Regular";
		int requiredRuns =
			FetchSettings.GetInstance.GetSetting<int>(1,
														"AdProfiles",
														type,
														"runsBeforeAds");
		
		return runsThisSession > requiredRuns;
	}
	
	bool HasPlayedRecently() {
		string type = Yerdy.IsPremiumUser() ? "Paying" : "Regular";
		float minTime =
			FetchSettings.GetInstance.GetSetting<float>(30,
														"AdProfiles",
														type,
														"mininumRunTimeForAds");
		
		if (Mathf.Abs(Time.realtimeSinceStartup - runStartTime) < minTime) return false;
		
		return true;
	}
		
	public bool ShouldShowGameOverAdAfterGameOver() {
		
		return GameValues.adsPlacement == GameValues.GameOverAdsPlacement.After &&
				EnoughTimeBetweenAds() &&
				EnoughSessionRunsForAds() &&
				EnoughLaunchesForAds() && 
				!InventoryManager.instance.IsNoAdsPurchased() && 
				HasPlayedRecently();
	}
	
	
	public bool ShouldShowGameOverAdBeforeGameOver() {
		
		UtilScript.Log("Should show ads after game over?");
		UtilScript.Log("  placement set to Before: " + (GameValues.adsPlacement == GameValues.GameOverAdsPlacement.Before));
		UtilScript.Log("  enough time between ads: " + EnoughTimeBetweenAds());
		UtilScript.Log("  EnoughSessionRunsForAds: " + EnoughSessionRunsForAds());
		UtilScript.Log("  EnoughLaunchesForAds: " + EnoughLaunchesForAds());
		UtilScript.Log("  !InventoryManager.instance.IsNoAdsPurchased: " + !InventoryManager.instance.IsNoAdsPurchased());
		UtilScript.Log("  HasPlayedRecently: " + HasPlayedRecently());
		
		return GameValues.adsPlacement == GameValues.GameOverAdsPlacement.Before &&
				EnoughTimeBetweenAds() &&
				EnoughSessionRunsForAds() &&
				EnoughLaunchesForAds() &&
				!InventoryManager.instance.IsNoAdsPurchased() && 
				HasPlayedRecently();
	}
	
	
	void ViewedAd() {
		lastAdView = Time.realtimeSinceStartup;
	}
	
	
	public void ShowLoadScreen(string msg = "") {
		loadScreenIsUp = true;
		
		if (useNGUIMenu)
		{
			loadingPanel.UpdateMessage(msg);
			loadingPanel.Show();
		}
	}
	
	public void HideLoadScreen() {
		if(useNGUIMenu){
			loadingPanel.Hide();
		}
		loadScreenIsUp = false;
	}

	void HandleLaunch() {
		int launches = KeychainPrefs.GetInt(LaunchCountKey, 0);
		launches++;
		KeychainPrefs.SetInt(LaunchCountKey, launches);
		
		runsThisSession = 0;
	}
	
	
	public void ShowLoadIcon() {
		
		if(loadIcon)
			{ loadIcon.active = true; }
	}
	
	public void HideLoadIcon() {
		
		if(loadIcon)
			{ loadIcon.active = false; }
	}
	
	
	public void FBLeaderboardActivate(long? score=null) {
		StartCoroutine(FBLeaderboardRoutine(score));
	}
	
	
	
	IEnumerator FBLeaderboardRoutine(long? score) {
		ShowLoadScreen();
		yield return new WaitForSeconds(0.1f);
		HideLoadScreen();
	}
	
	#region Powerups
	public void SetPowerupButtons (PowerUps[] powerupArray)
	{
		numFreeWords = 0;
		numTimeFreeze = 0;
		comboBonus = false;
		comboStart = false;
		List<PowerUps> powerupList = new List<PowerUps>();
		
		if (powerupArray != null)
		{
			foreach (PowerUps pu in powerupArray)
			{
				powerupList.Add(pu);	
			}
		}
		
		int i;
		
		for (i = 0; i < powerupButtons.Length; i ++)
		{
			powerupButtons[i].widgetHelper.ControlVisible = true;
			powerupButtons[i].widgetHelper.ActivateChildren(true);
			powerupButtons[i].iconHelper.icon.color = Color.white;
			powerupButtons[i].iconHelper.frame.color = Color.white;
		}
		
		i = 0;
		
		if (powerupList.Contains(PowerUps.FreeWord))
		{
			numFreeWords ++;
			powerupButtons[i].IsPassivePowerUp(false);
			powerupButtons[i].iconHelper.SetIcon(PowerUps.FreeWord);
			powerupButtons[i].buttonControl.target = gameObject;
			powerupButtons[i].buttonControl.functionName = "UseFreeWord";
			powerupButtons[i].label.text = "1";
			powerupButtons[i].SetType(PowerUps.FreeWord);
			i++;
			powerupList.Remove(PowerUps.FreeWord);
		}
		
		if (powerupList.Contains(PowerUps.FreeWord))
		{
			numFreeWords ++;
			powerupButtons[i-1].label.text = "2";
			powerupList.Remove(PowerUps.FreeWord);
		}
		
		if (powerupList.Contains(PowerUps.FreeWord))
		{
			numFreeWords ++;
			powerupButtons[i-1].label.text = "3";
			powerupList.Remove(PowerUps.FreeWord);
		}
		if (powerupList.Contains(PowerUps.Hint))
		{
			powerupButtons[i].IsPassivePowerUp(false);
			powerupButtons[i].iconHelper.SetIcon(PowerUps.Hint);
			powerupButtons[i].buttonControl.target = gameObject;
			powerupButtons[i].buttonControl.functionName = "UseHint";
			powerupButtons[i].label.text = "1";
			powerupButtons[i].SetType(PowerUps.Hint);
			i++;
			powerupList.Remove(PowerUps.Hint);
		}
		if (powerupList.Contains(PowerUps.Hint))
		{
			powerupButtons[i-1].label.text = "2";
			powerupList.Remove(PowerUps.Hint);
		}
		if (powerupList.Contains(PowerUps.Hint))
		{
			powerupButtons[i-1].label.text = "3";
			powerupList.Remove(PowerUps.Hint);
		}
		if (powerupList.Contains(PowerUps.TimeFreeze))
		{
			powerupButtons[i].IsPassivePowerUp(false);
			powerupButtons[i].iconHelper.SetIcon(PowerUps.TimeFreeze);
			powerupButtons[i].buttonControl.target = gameObject;
			powerupButtons[i].buttonControl.functionName = "UseTimeFreeze";
			powerupButtons[i].label.text = "1";
			powerupButtons[i].SetType(PowerUps.TimeFreeze);
			i++;
			numTimeFreeze ++;
			powerupList.Remove(PowerUps.TimeFreeze);
		}
		if (powerupList.Contains(PowerUps.TimeFreeze))
		{
			numTimeFreeze ++;
			powerupButtons[i-1].label.text = "2";
			powerupList.Remove(PowerUps.TimeFreeze);
		}
		if (powerupList.Contains(PowerUps.TimeFreeze))
		{
			numTimeFreeze ++;
			powerupButtons[i-1].label.text = "3";
			powerupList.Remove(PowerUps.TimeFreeze);
		}
		if (powerupList.Contains(PowerUps.ComboStart))
		{
			powerupButtons[i].IsPassivePowerUp(true);
			comboStart = true;
			powerupButtons[i].iconHelper.SetIcon(PowerUps.ComboStart);
			powerupButtons[i].buttonControl.target = gameObject;
			powerupButtons[i].buttonControl.functionName = "";
			powerupButtons[i].label.text = "";
			powerupButtons[i].badgeWidgetHelper.ControlVisible = false;
			powerupButtons[i].SetType(PowerUps.ComboStart);
			i++;
			powerupList.Remove(PowerUps.ComboStart);
		}
		if (powerupList.Contains(PowerUps.ComboBonus))
		{
			powerupButtons[i].IsPassivePowerUp(true);
			comboBonus = true;
			powerupButtons[i].iconHelper.SetIcon(PowerUps.ComboBonus);
			powerupButtons[i].buttonControl.target = gameObject;
			powerupButtons[i].buttonControl.functionName = "";
			powerupButtons[i].label.text = "";
			powerupButtons[i].badgeWidgetHelper.ControlVisible = false;
			powerupButtons[i].SetType(PowerUps.ComboBonus);
			i++;
			powerupList.Remove(PowerUps.ComboBonus);
		}
		
		if(i>0)
			{ SetActivePowerupButtonPosition(i); }
		
		for (int j = i; j < powerupButtons.Length; j++)
		{
			powerupButtons[j].label.text = "";
			powerupButtons[j].badgeWidgetHelper.ControlVisible = false;
			powerupButtons[j].widgetHelper.ControlVisible = false;
			powerupButtons[j].widgetHelper.ActivateChildren(false);
			powerupButtons[j].buttonControl.functionName = "";
			#if UNITY_EDITOR
			Debug.Log("EmptyPowerupIndex: " + j);
			#endif
		}
	}
	
	void SetActivePowerupButtonPosition(int numSelected)
	{
		if(numSelected == 3)
		{
			powerupButtons[0].transform.localPosition = new Vector3(-100, 9, 0);
			powerupButtons[1].transform.localPosition = new Vector3(0, 9, 0);
			powerupButtons[2].transform.localPosition = new Vector3(100, 9, 0);
		}
		else if (numSelected == 2 )
		{
			powerupButtons[0].transform.localPosition = new Vector3(-50, 9, 0);
			powerupButtons[1].transform.localPosition = new Vector3(50, 9, 0);
		}
		else if (numSelected == 1)
		{
			powerupButtons[0].transform.localPosition = new Vector3(0, 9, 0);
			powerupButtons[1].transform.localPosition = new Vector3(0, 9, 0);
			powerupButtons[2].transform.localPosition = new Vector3(0, 9, 0);
		}
	}
	
	public bool CheckComboBonus()
	{
		return comboBonus;	
	}
	
	public bool CheckComboStart()
	{
		return comboStart;	
	}
	
	public bool CheckTimeFreeze ()
	{
		return (numTimeFreeze > 0);
	}
	
	public bool CheckFreeWords ()
	{
		return (numFreeWords > 0);
	}
	
	
	public void UseFreeWord ()
	{

	}
	
	public void UseTimeFreeze()
	{
	}
	
	public void UseHint()
	{
	}
	
	int numFreeWords, numTimeFreeze;
	
	bool comboBonus, comboStart;
	
	public void DecrementPowerup(PowerUps type)
	{
		foreach(PowerUpButtonHookups puh in powerupButtons)
		{
			if (puh.GetType() == type)
			{
				int quant = 0;
				if (!int.TryParse(puh.label.text, out quant))
				{
					quant = 0;
				}
				if (quant > 1)
				{
					puh.label.text = (quant - 1).ToString();
				}
				else
				{
					puh.iconHelper.icon.color = Color.grey;
					puh.iconHelper.frame.color = Color.grey;
					puh.label.text = "";
					puh.badgeWidgetHelper.ControlVisible = false;
					puh.buttonControl.functionName = "";
					puh.ToggleFeedback(false);
				}
			}
		}
	}
	
	
	
	public void HidePowerupButtons()
	{
		for (int i = 0; i < powerupButtons.Length; i++)
		{
			powerupButtons[i].label.text = "";
			powerupButtons[i].badgeWidgetHelper.ControlVisible = false;
			powerupButtons[i].widgetHelper.ControlVisible = false;
			powerupButtons[i].widgetHelper.ActivateChildren(false);
			powerupButtons[i].buttonControl.functionName = "";
			#if UNITY_EDITOR
			Debug.Log("EmptyPowerupIndex: " + i);
			#endif
		}
	}
	
	#endregion
	
	
	
	private int bonusValue = 600; //for screen bonus
	
	public float modeMultiplier = 1;
	
	public int moneyEarned;
	
	[HideInInspector]
	public bool inMainMenu = true;
}

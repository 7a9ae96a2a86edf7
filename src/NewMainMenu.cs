/*
 * The main menu panel: it routes the player to every other screen and keeps its own badges, labels
 * and tower display up to date. Start subscribes to login, Facebook login and fetched-games events
 * (OnDestroy removes them), shows the menu, drops the buttons in one by one and branches on
 * FIRST_PLAY_KEY: a first launch writes a default name and avatar and starts the tutorial, while a
 * later launch repairs a missing name and may grant a one-time special card. Each Show refreshes
 * the badges, profile, castle, pull messages and unlock notices. Most button handlers ignore
 * presses while a video ad plays and answer a locked button with a level message before hiding
 * this panel for their target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewMainMenu : NewPanelParent {
	public static NewMainMenu instance;

	public GameObject PHOfferwallPrefab;

	public GuiOfferwallButton offerwallButton;

	public GameObject bundleButton;

	public UILabel bundleLabel;

	public GameObject sessionMButton;

	public GameObject sessionMBadge;

	public UILabel sessionMLabel;

	public GameObject newCardBadge;

	public GameObject newAvatarBadge;

	public GameObject newCastleBadge;

	public GameObject blocker;

	public GameObject achievementsButton;

	public GameObject[] menuButtons;

	public GameObject friendWaitingButton;

	public ProfileHUDPanel profile;

	public TowerDisplay towerDisplay;

	public UILabel energyLabel;

	public UILabel timeLeftLabel;

	public Transform towerPosition;

	public EventsBadge eventsBadge;

	/// <summary>
	/// True until MenuButtonDrop has revealed every button; while it is true, Show skips the
	/// friend-game prompt, because MenuButtonDrop makes that prompt itself once it finishes.
	/// </summary>
	private bool menuNeedsSetup = true;

	private bool runPullMessageNextActivate = true;

	/// <summary>
	/// Set by AddressBundles; while true, Update rewrites the bundle countdown label every frame.
	/// </summary>
	private bool showingBundle;

	/// <summary>
	/// Castle atlas name of the tower now built under towerPosition; it starts null, so the first
	/// UpdateCastle always builds one.
	/// </summary>
	private string towerName;

	private int lastBadgeCount;

	public GameObject weeklyRewardBadge;

	public GameObject arenaNewBadge;

	/// <summary>
	/// Only the presence of this key matters: Start and CheckSequence treat it as the mark of an
	/// earlier launch.
	/// </summary>
	public static string FIRST_PLAY_KEY = "FrstPlayed";

	/// <summary>
	/// CheckDeckEncryption runs before the instance is registered and before base.Awake, so the
	/// DeckEditor encryption flags are set as early as this panel wakes.
	/// </summary>
	private void Awake() {
		CheckDeckEncryption();
		instance = this;
		base.Awake();
	}

	private void Start() {
		LoginManager.OnUserLoggedIn += OnLoggedIn;
		SocialManager.OnFbLoginSucceeded += OnFbLoggedIn;
		BSGamesManager.OnGetGamesSuccess += GetGamesSuccess;
		Input.multiTouchEnabled = false;
		Show();
		StartCoroutine(MenuButtonDrop());
		// Returning player: a missing name is replaced by the default name and avatar instead of
		// being left empty.
		if (KeychainPrefs.HasKey(FIRST_PLAY_KEY)) {
			KeychainPrefs.SetInt("ScndVst", 1);
			if (!KeychainPrefs.HasKey(SinglePlayerConstants.CURRENT_PLAYER_NAME)) {
				Debug.LogError("Avatar and name were unset?! grabbing defaults");
				KeychainPrefs.SetString(SinglePlayerConstants.CURRENT_PLAYER_NAME, GameConstants.defaultPlayerName);
				KeychainPrefs.SetString(SinglePlayerConstants.CURRENT_PLAYER_AVATAR, GameConstants.defaultPlayerAvatar);
				KeychainPrefs.SetString(DataKeys.USER_AVATARID_KEY, GameConstants.defaultPlayerAvatar);
			}
			// The special card is granted at most once, and only while gifting is enabled; it goes
			// into the "collection" deck, which is saved before the dialog shows, and the key
			// written afterwards blocks a repeat.
			if (!KeychainPrefs.HasKey(SinglePlayerConstants.SINGLEPLAYER_AWARDEDSPECIALCARD) && GiftManager.instance.giftingEnabled) {
				string text = GiftManager.instance.selectSpecialCard();
				DeckEditor.LoadDeck("collection");
				DeckEditor.AddCardToDeck(text);
				DeckEditor.SaveDeckChanges();
				NewGenericDialog.instance.ShowOk("New Card", "The card:\n" + text + "\nHas been added to your collection!", "Continue");
				KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_AWARDEDSPECIALCARD, 1);
			}
		}
		else {
			// First launch: setting the special-card key here means a new player never gets that
			// grant on later launches.
			KeychainPrefs.SetInt(FIRST_PLAY_KEY, 1);
			KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_AWARDEDSPECIALCARD, 1);
			DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
			DeckEditor.CheckforUnDiscoveredCards();
			KeychainPrefs.SetString(SinglePlayerConstants.CURRENT_PLAYER_NAME, GameConstants.defaultPlayerName);
			KeychainPrefs.SetString(SinglePlayerConstants.CURRENT_PLAYER_AVATAR, GameConstants.defaultPlayerAvatar);
			KeychainPrefs.SetString(DataKeys.USER_AVATARID_KEY, GameConstants.defaultPlayerAvatar);
			TutorialPanel.Instance.MainSequence();
		}
		UseFadeTransition = true;
	}

	/// <summary>
	/// The three events are static, so without these removals they would keep calling into a
	/// destroyed panel.
	/// </summary>
	private void OnDestroy() {
		LoginManager.OnUserLoggedIn -= OnLoggedIn;
		SocialManager.OnFbLoginSucceeded -= OnFbLoggedIn;
		BSGamesManager.OnGetGamesSuccess -= GetGamesSuccess;
	}

	/// <summary>
	/// Only games in the YourTurn sublist count; FindAll returns a new list, so the caller's list
	/// is left as it was. Example: three games with one waiting on this player shows the
	/// friend-waiting button.
	/// </summary>
	private void GetGamesSuccess(List<BSGame> games) {
		games = games.FindAll((BSGame game) => game.GetSublist() == BSGameExtensions.Sublist.YourTurn);
		if (games.Count > 0) {
			instance.friendWaitingButton.SetActive(true);
		}
		else {
			instance.friendWaitingButton.SetActive(false);
		}
	}

	/// <summary>
	/// Energy is truncated for display, so 4.7 shows as 4; the achievements button follows cloud
	/// authentication every frame.
	/// </summary>
	private void Update() {
		if (energyLabel != null) {
			energyLabel.text = ((int)SinglePlayerEnergyManager.Instance.CurrentEnergy).ToString();
		}
		if (timeLeftLabel != null) {
			timeLeftLabel.text = SinglePlayerEnergyManager.Instance.GetTimeRemainingString();
		}
		if (showingBundle) {
			bundleLabel.text = BundleTracker.instance.GetTimeRemainingString();
		}
		achievementsButton.SetActive(CloudSaveManager.isAuthenticated);
	}

	/// <summary>
	/// delayClouds only picks the cloud delay, 0.2 s instead of 0.05 s; pull messages are checked
	/// after one second and only when IsNetworkAvail is true.
	/// </summary>
	public void Show(bool delayClouds = false) {
		if (SoundManager.GetInstance != null) {
			SoundManager.GetInstance.PlayMenuMusic();
		}
		if (instance.IsNetworkAvail()) {
			StartCoroutine(CheckPullMessagesAfterWait(1f));
		}
		else {
			Debug.Log("NewMainMenu - can't show pull, network not avail");
		}
		CheckForFriendGamePending();
		AddressSessionM();
		AddressBundles();
		UpdateNewCardBadge();
		UpdateNewAvatarBadges();
		UpdateProfile();
		UpdateCastle();
		if (delayClouds) {
			Invoke("ShowClouds", 0.2f);
		}
		else {
			Invoke("ShowClouds", 0.05f);
		}
		offerwallButton.Refresh();
		BackButtonManager.Instance.OnBackButtonPressed(PromptQuitGame);
		ProfileHUDPanel.Instance.SetupProfileHUD();
		base.Show();
		// During the first button drop this prompt is left to MenuButtonDrop, so it is not made
		// twice.
		if (!menuNeedsSetup) {
			FacebookOpponentsPanel.instance.PromptToPlayNewFriend(delegate {
				StartCoroutine("LaunchFriendGame");
			});
		}
		// Runs after base.Show; it tests isShowing before popping its weekly-ranking dialog.
		CheckForLeaderboardReward();
		// The arena's new badge goes away once the arena has been visited, or while the arena is
		// still locked.
		if (KeychainPrefs.HasKey(DataKeys.ARENA_HAS_VISITED_KEY) || GameConstants.MenuButtonLocked(ButtonTarget.Arena)) {
			arenaNewBadge.SetActive(false);
		}
		CheckGameModeUnlocks();
	}

	/// <summary>
	/// False when the device reports no reachability at all; otherwise the answer is
	/// BSBaseService.networkAvailable.
	/// </summary>
	public bool IsNetworkAvail() {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.Log("IsNetworkAvail() - internet not reachable");
			return false;
		}
		Debug.Log("IsNetworkAvail() - BSBaseService.networkAvailable = " + BSBaseService.networkAvailable);
		return BSBaseService.networkAvailable;
	}

	public void PlayAd() {
		if (BrinerexVideoManager.instance != null) {
			BrinerexVideoManager.instance.ShowVideo();
		}
	}

	public void CloseBlocker() {
		blocker.SetActive(false);
	}

	/// <summary>
	/// Only Facebook and email users ask for their games; the reply arrives through
	/// OnGetGamesSuccess and GetGamesSuccess.
	/// </summary>
	private void CheckForFriendGamePending() {
		if (BSUserManager.Instance.CurrentUser != null && (BSUserExtensions.IsFacebookUser(BSUserManager.Instance.CurrentUser) || BSUserExtensions.IsEmailUser(BSUserManager.Instance.CurrentUser))) {
			BSGamesManager.Instance.GetGames(true);
		}
	}

	/// <summary>
	/// The clouds are hidden before the world-select panel takes over.
	/// </summary>
	public void SinglePlayerPressed() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		if (GameConstants.MenuButtonLocked(ButtonTarget.Adventure)) {
			LockedMessage(ButtonTarget.Adventure);
			return;
		}
		ToggleClouds(false);
		Hide();
		NewWorldSelectPanel.instance.Show();
	}

	public void ArenaPressed() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		if (GameConstants.MenuButtonLocked(ButtonTarget.Arena)) {
			LockedMessage(ButtonTarget.Arena);
			return;
		}
		ToggleClouds(false);
		Hide();
		NewArenaPanel.instance.Show();
	}

	public void CatalogueViewerPressed() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		if (GameConstants.MenuButtonLocked(ButtonTarget.Forge)) {
			LockedMessage(ButtonTarget.Forge);
			return;
		}
		ToggleClouds(false);
		StartCoroutine("ShowCatalogueViewer");
	}

	/// <summary>
	/// Time.timeScale is set to 1 because WaitForSeconds counts scaled time and would never end at
	/// a scale of 0. The viewer is shown before this panel hides, so the screen behind the loading
	/// panel is never empty.
	/// </summary>
	private IEnumerator ShowCatalogueViewer() {
		NewLoadPanel.instance.Show();
		Time.timeScale = 1f;
		yield return new WaitForSeconds(1f);
		NewCatalogueViewer.Instance.Show();
		Hide();
	}

	public void DeckViewerPressed() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		if (GameConstants.MenuButtonLocked(ButtonTarget.DeckEditor)) {
			LockedMessage(ButtonTarget.DeckEditor);
			return;
		}
		StartCoroutine("ShowDeckViewer");
	}

	/// <summary>
	/// Same steps as ShowCatalogueViewer, ending in the deck viewer.
	/// </summary>
	private IEnumerator ShowDeckViewer() {
		NewLoadPanel.instance.Show();
		Time.timeScale = 1f;
		yield return new WaitForSeconds(1f);
		NewDeckViewer.Instance.Show();
		Hide();
	}

	public void StoreButtonPressed() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		if (GameConstants.MenuButtonLocked(ButtonTarget.Store)) {
			LockedMessage(ButtonTarget.Store);
			return;
		}
		StartCoroutine("ShowStoreViewer");
	}

	/// <summary>
	/// Same steps as ShowCatalogueViewer, ending in the store.
	/// </summary>
	private IEnumerator ShowStoreViewer() {
		NewLoadPanel.instance.Show();
		Time.timeScale = 1f;
		yield return new WaitForSeconds(1f);
		NewStoreScreenPanel.Instance.Show();
		Hide();
	}

	public void OnProfileClicked() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		Hide();
		NewProfilePanel.instance.Show();
	}

	public void OnCastleSelectClicked() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		Hide();
		UserCastleSelectionPanel.Instance.Show();
	}

	public void OnAchievementsClicked() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		if (CloudSaveManager.isAuthenticated) {
			GameServicesManager.Instance.showAchievementsUI();
		}
	}

	public void LeaderboardPressed() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		if (GameConstants.MenuButtonLocked(ButtonTarget.Leaderboard)) {
			LockedMessage(ButtonTarget.Leaderboard);
			return;
		}
		StatsTracking.logEvent("leaderboardOpened");
		Hide();
		LeaderboardPanel.instance.ShowFromMain();
	}

	/// <summary>
	/// Stops the badge's pulsing tween and resets its scale to 0.6 before hiding it, and records
	/// the unclaimed-achievement count at the moment of the click.
	/// </summary>
	public void OnSessionMClicked() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		sessionMBadge.GetComponent<TweenScale>().enabled = false;
		sessionMBadge.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
		lastBadgeCount = SessionM.GetInstance().GetUnclaimedAchievementCount();
		sessionMBadge.SetActive(false);
		SessionMHandler.Instance.OpenPortal();
	}

	public void OnOptionsClicked() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		StatsTracking.logEvent("optionsScreenOpened");
		Hide();
		NewOptionsPanel.instance.Show();
	}

	public void OnStatsClicked() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		StatsTracking.logEvent("statsScreenOpened");
		Hide();
		NewStatsPanel.instance.Show();
	}

	public void PendingFriendGamePressed() {
		if (BrinerexVideoManager.instance.watchingad) {
			return;
		}
		Hide();
		NewAsyncGameMenu.instance.Show();
	}

	public void EventsPressed() {
		if (!BrinerexVideoManager.instance.watchingad) {
			eventsBadge.Clicked();
		}
	}

	/// <summary>
	/// The text joins the button's name with its required level, e.g. a name X and a level N give
	/// "X will be unlocked at level N!".
	/// </summary>
	public void LockedMessage(ButtonTarget target) {
		NewGenericDialog.instance.ShowOk("Locked", GameConstants.MenuButtonLockedName(target) + " will be unlocked at level " + GameConstants.MenuButtonRequiredLevel(target) + "!", "Ok");
	}

	/// <summary>
	/// With the leaderboard locked the weekly badge stays off. A waiting weekly award on a showing
	/// menu with network lights the badge and offers a dialog whose confirm opens the leaderboard;
	/// otherwise the badge stays lit until the leaderboard has been shown.
	/// </summary>
	public void CheckForLeaderboardReward() {
		if (GameConstants.MenuButtonLocked(ButtonTarget.Leaderboard)) {
			weeklyRewardBadge.SetActive(false);
			return;
		}
		if (isShowing && instance.IsNetworkAvail() && WeeklyRewardPanel.instance.IsWeeklyAwardWaiting()) {
			weeklyRewardBadge.SetActive(true);
			NewGenericDialog.instance.ShowYesNo(WeeklyRewardPanel.WEEKLY_STRING + " Rankings reset!", "Visit the Leaderboard to see your ranking!", "Ok", string.Empty, delegate {
				LeaderboardPressed();
			});
		}
		else {
			weeklyRewardBadge.SetActive(!LeaderboardPanel.instance.HasShownLeaderboard());
		}
	}

	/// <summary>
	/// The new-card badge shows only when there are new cards and the deck editor is unlocked.
	/// </summary>
	public void UpdateNewCardBadge() {
		if (newCardBadge != null) {
			if (GameConstants.HasNewCards() && !GameConstants.MenuButtonLocked(ButtonTarget.DeckEditor)) {
				newCardBadge.SetActive(true);
			}
			else {
				newCardBadge.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each badge follows whether its waiting key exists; a missing badge reference is skipped.
	/// </summary>
	public void UpdateNewAvatarBadges() {
		if (newAvatarBadge != null) {
			if (KeychainPrefs.HasKey(DataKeys.NEW_AVATAR_WAITING)) {
				newAvatarBadge.SetActive(true);
			}
			else {
				newAvatarBadge.SetActive(false);
			}
		}
		if (newCastleBadge != null) {
			if (KeychainPrefs.HasKey(DataKeys.NEW_CASTLE_WAITING)) {
				newCastleBadge.SetActive(true);
			}
			else {
				newCastleBadge.SetActive(false);
			}
		}
	}

	public void CheckGameModeUnlocks() {
		StartCoroutine(CheckSequence());
	}

	/// <summary>
	/// After two frames it announces at most one newly unlocked mode per call, checked in the order
	/// adventure, store, deck editor, forge, arena, events, and writes that mode's key so each
	/// announcement happens once. Example: with store and forge both newly unlocked, one Show
	/// announces the store and the next Show announces the forge.
	/// </summary>
	private IEnumerator CheckSequence() {
		bool hasPlayed = KeychainPrefs.HasKey(FIRST_PLAY_KEY);
		if (hasPlayed) {
			KeychainPrefs.SetInt("ScndVst", 1);
		}
		yield return null;
		yield return null;
		if (hasPlayed) {
			if (!GameConstants.MenuButtonLocked(ButtonTarget.Adventure) && !KeychainPrefs.HasKey("gm_adv")) {
				NewGenericDialog.instance.ShowGameModeUnlockMessage(ButtonTarget.Adventure);
				KeychainPrefs.SetInt("gm_adv", 1);
				Debug.LogError("Should show unlock message adventure");
			}
			else if (!GameConstants.MenuButtonLocked(ButtonTarget.Store) && !KeychainPrefs.HasKey("gm_sto")) {
				NewGenericDialog.instance.ShowGameModeUnlockMessage(ButtonTarget.Store);
				KeychainPrefs.SetInt("gm_sto", 1);
			}
			else if (!GameConstants.MenuButtonLocked(ButtonTarget.DeckEditor) && !KeychainPrefs.HasKey("gm_dck")) {
				NewGenericDialog.instance.ShowGameModeUnlockMessage(ButtonTarget.DeckEditor);
				KeychainPrefs.SetInt("gm_dck", 1);
			}
			else if (!GameConstants.MenuButtonLocked(ButtonTarget.Forge) && !KeychainPrefs.HasKey("gm_frg")) {
				NewGenericDialog.instance.ShowGameModeUnlockMessage(ButtonTarget.Forge);
				KeychainPrefs.SetInt("gm_frg", 1);
			}
			else if (!GameConstants.MenuButtonLocked(ButtonTarget.Arena) && !KeychainPrefs.HasKey("gm_are")) {
				NewGenericDialog.instance.ShowGameModeUnlockMessage(ButtonTarget.Arena);
				KeychainPrefs.SetInt("gm_are", 1);
			}
			else if (!GameConstants.MenuButtonLocked(ButtonTarget.Events) && !KeychainPrefs.HasKey("gm_eve")) {
				NewGenericDialog.instance.ShowGameModeUnlockMessage(ButtonTarget.Events);
				KeychainPrefs.SetInt("gm_eve", 1);
			}
		}
	}

	/// <summary>
	/// Button k (counting from 0) appears 2 + 0.25k seconds after the start; with six buttons the
	/// last appears at 3.25 s and the setup flag clears at 3.5 s, and only then does the friend
	/// prompt run.
	/// </summary>
	private IEnumerator MenuButtonDrop() {
		if (!menuNeedsSetup) {
			yield break;
		}
		yield return new WaitForSeconds(2f);
		GameObject[] array = menuButtons;
		foreach (GameObject gameObject in array) {
			gameObject.SetActive(true);
			yield return new WaitForSeconds(0.25f);
		}
		menuNeedsSetup = false;
		FacebookOpponentsPanel.instance.PromptToPlayNewFriend(delegate {
			StartCoroutine("LaunchFriendGame");
		});
	}

	/// <summary>
	/// Leaves the loading panel up and hides this menu after 0.3 s.
	/// </summary>
	private IEnumerator LaunchFriendGame() {
		NewLoadPanel.instance.Show();
		Time.timeScale = 1f;
		yield return new WaitForSeconds(0.3f);
		Hide();
	}

	private void ShowClouds() {
		ToggleClouds(true);
	}

	/// <summary>
	/// Clouds are the persistent particle panel shown at medium density.
	/// </summary>
	private void ToggleClouds(bool shouldShow) {
		if (shouldShow) {
			PersistentParticlePanel.instance.Show(PersistentParticlePanel.ParticleDensity.MED);
		}
		else {
			PersistentParticlePanel.instance.Hide();
		}
	}

	/// <summary>
	/// Ignored while an ad plays; only the dialog's confirm quits the application.
	/// </summary>
	private void PromptQuitGame() {
		if (!BrinerexVideoManager.instance.watchingad) {
			NewGenericDialog.instance.ShowYesNo("QUIT GAME", "WOULD YOU LIKE TO QUIT THE GAME?", string.Empty, string.Empty, QuitGame);
		}
	}

	private void QuitGame() {
		Application.Quit();
	}

	public void UpdateProfile() {
		profile.SetupProfileHUD();
	}

	/// <summary>
	/// The tower is rebuilt only when the saved atlas name differs from towerName. A missing key is
	/// first written as "Basic" so later reads agree, the old tower is destroyed, and the new
	/// prefab is loaded by appending the atlas name to Prefab_Tower. It is then parented under
	/// towerPosition with zero offset and unit scale, with its three mines and mine rubble turned
	/// off.
	/// </summary>
	public void UpdateCastle() {
		if (towerName != KeychainPrefs.GetString(DataKeys.USER_CASTLEATLAS, "Basic")) {
			if (!KeychainPrefs.HasKey(DataKeys.USER_CASTLEATLAS)) {
				KeychainPrefs.SetString(DataKeys.USER_CASTLEATLAS, "Basic");
			}
			if (towerDisplay != null) {
				UnityEngine.Object.Destroy(towerDisplay.gameObject);
			}
			towerName = KeychainPrefs.GetString(DataKeys.USER_CASTLEATLAS, "Basic");
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load(ResourceKeys.Prefab_Tower + towerName), Vector3.zero, Quaternion.identity) as GameObject;
			gameObject.transform.parent = towerPosition;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
			towerDisplay = gameObject.GetComponent<TowerDisplay>();
			towerDisplay.mine1.SetActive(false);
			towerDisplay.mine2.SetActive(false);
			towerDisplay.mine3.SetActive(false);
			towerDisplay.mineRubble.SetActive(false);
		}
	}

	private void ShowEnergyExplanation() {
		NewLevelSelectPanel.instance.ShowEnergyExplanation();
	}

	/// <summary>
	/// Does nothing, the stored key included, when no badge is assigned.
	/// </summary>
	public void UnsetHasNewCard() {
		if (newCardBadge != null) {
			newCardBadge.SetActive(false);
			KeychainPrefs.DeleteKey("HasNewCard");
		}
	}

	/// <summary>
	/// Runs as a coroutine started by a caller: one second of loading panel, then the towers are
	/// reset before the practice game starts, and this panel hides before the loading panel does.
	/// </summary>
	public IEnumerator StartPractice() {
		NewLoadPanel.instance.Show();
		yield return new WaitForSeconds(1f);
		SoundManager.GetInstance.UnmuteGameSound();
		CardGameManager.instance.Show(false);
		UIHandler.instance.ResetTowers();
		GameMain.instance.StartPracticeGame();
		Hide();
		NewLoadPanel.instance.Hide();
	}

	/// <summary>
	/// The menu hides after the level-select panel has moved into the game, then the loading panel
	/// clears 0.1 s later.
	/// </summary>
	public IEnumerator StartTutorialGame() {
		NewLoadPanel.instance.Show();
		yield return new WaitForSeconds(1f);
		NewLevelSelectPanel.instance.ShowIntoGame();
		Hide();
		yield return new WaitForSeconds(0.1f);
		NewLoadPanel.instance.Hide();
	}

	/// <summary>
	/// Enabling the menu again re-checks the bundle button and restarts the menu music.
	/// </summary>
	private void OnEnable() {
		AddressBundles();
		SoundManager.GetInstance.PlayMenuMusic();
	}

	/// <summary>
	/// A Facebook user who is not yet connected is logged into Facebook; pull messages are checked
	/// after 0.1 s, and pending friend games and the leaderboard rank are fetched.
	/// </summary>
	private void OnLoggedIn() {
		if (BSUserExtensions.IsFacebookUser(BSUserManager.Instance.CurrentUser) && !SocialManager.instance.IsConnectedToFB()) {
			SocialManager.instance.DoFacebookLogin();
		}
		StartCoroutine(CheckPullMessagesAfterWait(0.1f));
		CheckForFriendGamePending();
		LeaderboardPanel.instance.FetchLeaderboardAndRank();
	}

	private void OnFbLoggedIn() {
		Debug.Log("NewMainMenu - OnLoggedIn FB, is connected to fb? " + SocialManager.instance.IsConnectedToFB());
	}

	public void ToggleSessionM(bool activate) {
		sessionMButton.SetActive(false);
	}

	private void AddressSessionM() {
		sessionMButton.SetActive(false);
	}

	/// <summary>
	/// showingBundle and the button's state come from one value, so the countdown runs only while
	/// the button shows; with no BundleTracker both are off.
	/// </summary>
	public void AddressBundles() {
		bool bundleAvailable = (showingBundle = BundleTracker.instance != null && BundleTracker.instance.BundleAvailable());
		bundleButton.SetActive(bundleAvailable);
	}

	public void BundleButtonHit() {
		StoreButtonPressed();
	}

	public void OnPHOfferWallClicked() {
		OfferwallManager.Instance.ShowPHOfferWall();
	}

	/// <summary>
	/// A wait of zero skips the delay; pull messaging runs only when both YerdyHandler checks pass,
	/// and it runs as a coroutine on this panel.
	/// </summary>
	private IEnumerator CheckPullMessagesAfterWait(float waitTime) {
		if (waitTime != 0f) {
			yield return new WaitForSeconds(waitTime);
		}
		Debug.Log("Should check pull messages? " + YerdyHandler.Instance.ShouldCheckPullMessaging());
		Debug.Log("Should run pull messages? " + YerdyHandler.Instance.ShouldRunPullMessaging());
		if (YerdyHandler.Instance.ShouldCheckPullMessaging() && YerdyHandler.Instance.ShouldRunPullMessaging()) {
			StartCoroutine(YerdyHandler.Instance.RunPullMessaging());
		}
	}

	private void RunPullMessaging() {
		Debug.LogWarning("NewMainMenu.RunPullMessaging()");
		runPullMessageNextActivate = false;
		NewPullMessageHandler.instance.ShowMessage();
	}

	/// <summary>
	/// When game services replaced the decks, both encryption marks are written first, and only if
	/// encryption is in use; the PlayerPrefs keys then set the DeckEditor flags, which this method
	/// only ever sets to true.
	/// </summary>
	private void CheckDeckEncryption() {
		Debug.Log("ENCRYPTION - checking deck encryption status");
		if (GameServicesManager.Instance != null && GameServicesManager.Instance.didReplaceDecks) {
			MarkDeckEncrypted();
			MarkCollectionEncrypted();
		}
		if (PlayerPrefs.HasKey("DisEnc")) {
			DeckEditor.userDeckEncrypted = true;
		}
		if (PlayerPrefs.HasKey("CisEnc")) {
			DeckEditor.userCollectionEncrypted = true;
		}
	}

	/// <summary>
	/// Skipped unless DeckEditor uses encryption; PlayerPrefs is saved at once so the mark is on
	/// disk without waiting for a later save.
	/// </summary>
	public void MarkDeckEncrypted() {
		if (DeckEditor.useEncryption) {
			PlayerPrefs.SetInt("DisEnc", 1);
			DeckEditor.userDeckEncrypted = true;
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Same steps as MarkDeckEncrypted, for the card collection, under its own key.
	/// </summary>
	public void MarkCollectionEncrypted() {
		if (DeckEditor.useEncryption) {
			PlayerPrefs.SetInt("CisEnc", 1);
			DeckEditor.userCollectionEncrypted = true;
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// These debug actions fill single-player energy, grant 100 free coins, gems or enchant dust,
	/// or unlock or clear single-player progress through the level-select panel.
	/// </summary>
	public void DebugEnergy() {
		SinglePlayerEnergyManager.Instance.SetEnergyToMax();
	}

	public void DebugCoins() {
		InventoryManager.Instance.AwardCurrency(CurrencyType.Coins, InventoryManager.CurrencyAwardType.Free, 100);
	}

	public void DebugGems() {
		InventoryManager.Instance.AwardCurrency(CurrencyType.Gems, InventoryManager.CurrencyAwardType.Free, 100);
	}

	public void DebugDust() {
		InventoryManager.Instance.AwardCurrency(CurrencyType.EnchantDust, InventoryManager.CurrencyAwardType.Free, 100);
	}

	public void DebugUnlock() {
		NewLevelSelectPanel.instance.DebugUnlockNextWorld();
	}

	public void DebugClear() {
		NewLevelSelectPanel.instance.DebugClearSinglePlayer();
	}
}

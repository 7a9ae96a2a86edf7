/*
 * Connects to Google Play Games, signs the player in, opens one named cloud save and keeps it in
 * step with local data. Start initialises the platform and calls Authenticate. The first
 * successful sign-in opens the save and compares its played time with the locally stored session
 * time. A newer server copy leads to a prompt that either downloads it into the decks and
 * KeychainPrefs or keeps the local data. Later SaveGame calls bundle prefs bytes and both decks
 * into a GameSaveObject and commit them, either delayed or at once. The three waiting flags, read
 * through ShouldYield, tell callers to hold off while any of this is in progress.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

/***
 * GameServicesManager
 *   Handle any setup and negotiation regarding Cloud Saving
 */
public class GameServicesManager : MonoBehaviour {
	/// <summary>
	/// Name of the single cloud save slot that every open and commit uses.
	/// </summary>
	static readonly string SAVE_NAME = "CastleWarsGameSave";
	/// <summary>
	/// _waitingForAuth and _waitingForGameSave start true, so ShouldYield reports true from the
	/// first frame until sign-in and the save check finish or give up.
	/// </summary>
	private bool _waitingForAuth = true;
	private bool _waitingForAppRestart = false;
	private bool _waitingForGameSave = true;

	private ISavedGameMetadata _openGame;
	/// <summary>
	/// False while a commit is in flight, and from the moment DelayedSave fires; the public
	/// SaveGame drops requests while it is false, and OnSavedGameWritten sets it back.
	/// </summary>
	private bool _saveIsInteruptable = true;

	private bool _blockSave = true;
	/// <summary>
	/// Set once the player has settled local versus cloud data; until then the public SaveGame
	/// returns early, so no commit happens before that choice.
	/// </summary>
	private bool _ranCloudSyncOnce = false;

	/// <summary>
	/// Counts failed sign-in callbacks in the current Authenticate round; two failures end the
	/// round.
	/// </summary>
	private int _authFailureCount = 0;

	public NewGenericDialog _dialog;

	/// <summary>
	/// Set by nowNeedsRestart; a successful cloud download then reloads scene 0 and clears it.
	/// </summary>
	private bool _restartNeeded;
	/// <summary>
	/// Set after a downloaded save has replaced both decks.
	/// </summary>
	public bool didReplaceDecks = false;

	public static GameServicesManager Instance { get; private set; }
	/// <summary>
	/// KeychainPrefs key whose positive value makes a login-time Authenticate skip sign-in; Logout
	/// and repeated failures set it, and a successful sign-in deletes it.
	/// </summary>
	static readonly string OPT_OUT = "OptOutOfGooglePlayGameServices";

	/// <summary>
	/// set up a callback for our play services
	/// only a singleton is needed
	/// </summary>
	void Awake() {
		// Only the first instance survives; later copies destroy their own object, and
		// DontDestroyOnLoad keeps the survivor across scene loads such as the reload to scene 0.
		if ( Instance != null ) {
			GameObject.Destroy(gameObject);
			return;
		}
		Instance = this;
		GameObject.DontDestroyOnLoad(this.gameObject);
	}
	
	/// <summary>
	/// attempt to authenticate with google plat
	/// </summary>
	void Start() {
		// Saved-game support is enabled here because every later open, read and commit goes
		// through PlayGamesPlatform.Instance.SavedGame.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();
		PlayGamesPlatform.InitializeInstance(config);

		// recommended for debugging:
		PlayGamesPlatform.DebugLogEnabled = true;
		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();

		// isLogin true lets a stored opt-out skip sign-in at startup.
		Authenticate(true);
	}

	/// <summary>
	/// Storing the opt-out makes the next startup's Authenticate(true) stay signed out; nothing
	/// happens when no one is signed in.
	/// </summary>
	public void Logout() {
		if (isAuthenticated) {
			PlayGamesPlatform.Instance.SignOut();
			KeychainPrefs.SetInt(OPT_OUT, 1);
		}
	}
	
	public bool isAuthenticated {
		get { return PlayGamesPlatform.Instance.localUser.authenticated; }
	}

	/// <summary>
	/// Starts two sign-in attempts, interactive and silent, each reporting to the success or
	/// failure handler. With opt-out at login, or an existing sign-in, both wait flags clear at
	/// once and no save is opened on that path. The failure count resets so that only this round's
	/// two callbacks decide the outcome.
	/// </summary>
	public void Authenticate(bool isLogin = false) {
		_authFailureCount = 0;
		if ((isLogin && KeychainPrefs.GetInt(OPT_OUT, 0) > 0) || isAuthenticated) {
			_waitingForAuth = false;
			_waitingForGameSave = false;
		} else {
			_waitingForGameSave = true;
			_waitingForAuth = true;
			
			PlayGamesPlatform.Instance.Authenticate((secondarySuccess) => {
				if (secondarySuccess) {
					onAuthenticationSuccess("Loud Authentication");
				} else {
					onAuthenticationFailure("Loud Authentication");
				}
			}, false);
			PlayGamesPlatform.Instance.Authenticate((success) => {
				if (success) {
					onAuthenticationSuccess("Silent Authentication");
				} else {
					onAuthenticationFailure("Silent Authentication");
				}
			}, true);
		}
	}
	
	public void nowNeedsRestart() {
		_restartNeeded = true;
	}

	/// <summary>
	/// Only the first success in a round acts, because it clears _waitingForAuth and any later
	/// success callback returns early; success clears the opt-out and opens the cloud save.
	/// </summary>
	void onAuthenticationSuccess(string source) {
		if (!_waitingForAuth) {
			return;
		}
		KeychainPrefs.DeleteKey(OPT_OUT);
		trace(source, "Success");
		_waitingForAuth = false;
		OpenSavedGame();
	}

	/// <summary>
	/// The round is abandoned only when both attempts fail: at a count of 2 the wait flags clear
	/// and opt-out is stored. One failure followed by a success still proceeds normally.
	/// </summary>
	void onAuthenticationFailure(string source) {
		_authFailureCount++;
		if (_authFailureCount >= 2) {
			_waitingForAuth = false;
			_waitingForGameSave = false;
			KeychainPrefs.SetInt(OPT_OUT, 1);
		}
		trace(source, "Failure", true);
	}

	/// <summary>
	/// Shows the platform picker with one entry, no create option and deletion allowed; the result
	/// goes to OnSavedGameSelected.
	/// </summary>
	private void ShowSelectUI() {
		uint maxNumToDisplay = 1;
		bool allowCreateNew = false; // do not allow creation - will happen on first save attempt
		bool allowDelete = true;

		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ShowSelectSavedGameUI("Select saved game",
	                                      maxNumToDisplay,
	                                      allowCreateNew, 
	                                      allowDelete,
	                                      OnSavedGameSelected);
	}

	/// <summary>
	/// Any status ends the save-check wait; nothing else is done with the selection.
	/// </summary>
	public void OnSavedGameSelected(SelectUIStatus status, ISavedGameMetadata game) {
		// we are finished with this check flow (UI calls this if the player signed in with Secondary)
		_waitingForGameSave = false;
		if (status == SelectUIStatus.SavedGameSelected) {
		} else {
			_waitingForGameSave = false;
		}
	}
	
	private void OpenSavedGame() {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		// Opens the named save; when versions conflict, the library keeps the one with the longest
		// played time, and a cached copy may be used instead of a network fetch.
		savedGameClient.OpenWithAutomaticConflictResolution(SAVE_NAME,
		                                                    // CACHE COULD BE MORE DANGEROUS FOR CONTINUITY GOING FORWARD            
		                                                    DataSource.ReadCacheOrNetwork,
		                                                    ConflictResolutionStrategy.UseLongestPlaytime,
		                                                    OnSavedGameOpened);
	}

	/// <summary>
	/// On success the handle is kept for later commits, and played times are compared only on the
	/// first open. Example: local totalSessionTime 3600 s against server time 1 h 30 m means the
	/// server is greater, so the prompt appears and the wait stays set; an equal or smaller server
	/// time marks the sync done without asking. A failed open clears the wait but leaves the sync
	/// undone, so SaveGame keeps returning early.
	/// </summary>
	private void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			trace("OnSavedGameOpened", "Success");
			_openGame = game;
			if (!_ranCloudSyncOnce) {
				trace("OnSavedGameOpened", "Checking Playtimes", true);

				TimeSpan localTime = TimeSpan.FromSeconds(KeychainPrefs.GetFloat("totalSessionTime", 0));
				TimeSpan serverTime = game.TotalTimePlayed;
				if (serverTime > localTime) {
					trace("OnSavedGameOpened", "Playtimes need feedback", true);
					showPrimaryCloudPrompt(game);
				} else {
					trace("OnSavedGameOpened", "Playtimes are OK", true);
					_waitingForGameSave = false;
					_ranCloudSyncOnce = true;
				}
			} else {
				trace("OnSavedGameOpened", "Already Ran Cloud Sync", true);
				_waitingForGameSave = false;
			}
		} else {
			_waitingForGameSave = false;
			trace("OnSavedGameOpened", "Failed to open cloud save", true);
		}
	}

	/// <summary>
	/// Keeps ShouldYield true until the player chooses. The first button downloads the cloud copy;
	/// the second leads to a warning instead of overwriting at once. isRetry swaps the body after
	/// an unreadable download. NewGenericDialog.instance is used when present, otherwise the
	/// _dialog field, which must then be assigned.
	/// </summary>
	private void showPrimaryCloudPrompt(ISavedGameMetadata game, bool isRetry = false) {
		_waitingForGameSave = true;
		_waitingForAppRestart = false;
		string left = "Use Server";
		string right = "Use Local";
		string header = string.Empty;
		string body = "A newer save data has been found in the server";
		if (isRetry) {
			body = "Failed to update";
		}
		if (NewGenericDialog.instance != null) {
			NewGenericDialog.instance.ShowGameSaveMessage(
				header,
				body,
				() => {
					onDownloadCloudSaveClick(game);
				},
				() => {
					showSecondaryCloudPrompt(game);
				}
			);
		} 
		else {
			_dialog.ShowYesNo(
				header, 
				body,
				left, 
				right,
				() => {
					// Yes
					onDownloadCloudSaveClick(game);
				},
				() => {
					// No
					showSecondaryCloudPrompt(game);
				}
			);
		}
	}

	/// <summary>
	/// Second step of the keep-local choice: the first button still downloads, the second commits
	/// to the local data.
	/// </summary>
	private void showSecondaryCloudPrompt(ISavedGameMetadata game) {
		string left = "Use Server";
		string right = "Use Local";
		string header = "Warning";
		string body = "You will lose the version saved on the cloud";
		if (NewGenericDialog.instance != null) {
			NewGenericDialog.instance.ShowGameSaveMessage(
				header,
				body,
				() => {
					onDownloadCloudSaveClick(game);
				},
				() => {
					onOverwriteCloudSaveClick(game);
				}
			);
		} 
		else {
			_dialog.ShowYesNo(
				header, 
				body,
				left, 
				right,
				() => {
					// Yes
					onDownloadCloudSaveClick(game);
				},
				() => {
					// No
					onOverwriteCloudSaveClick(game);
				}
			);
		}
	}

	/// <summary>
	/// Sets the restart wait so callers keep yielding until OnSavedGameDataRead has applied or
	/// rejected the data.
	/// </summary>
	void onDownloadCloudSaveClick(ISavedGameMetadata game) {
		_waitingForAppRestart = true;
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
	}

	/// <summary>
	/// The sync is marked done before saving, because the public SaveGame ignores calls until
	/// _ranCloudSyncOnce is true; the prefs are then flushed and the save-check wait ends.
	/// </summary>
	void onOverwriteCloudSaveClick(ISavedGameMetadata game) {
		_ranCloudSyncOnce = true;
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		KeychainPrefs.Save(true);
		_waitingForGameSave = false;
	}

	private void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data) {
		if (status == SavedGameRequestStatus.Success) {
			Debug.LogError("[GameServicesManager] Success reading cloud save game");
			GameSaveObject gso;
			try {
				// Data that fails to deserialize re-shows the prompt with the retry text, leaving
				// decks and prefs untouched so the player can download again or keep local data.
				gso = GameSaveObject.fromBytes(data);
			} catch (Exception e) {
				Debug.LogError("[GameServicesManager] Could not read cloud save game: " + e.Message);
				_waitingForAppRestart = false;
				showPrimaryCloudPrompt(_openGame, true);
				return;
			}
			DeckEditor.ReplaceDeck(gso.mainDeck);
			DeckEditor.ReplaceDeck(gso.collectionDeck);
			DeckEditor.userDeckEncrypted = true;
			DeckEditor.userCollectionEncrypted = true;
			didReplaceDecks = true;

			// The cloud prefs replace the local cache and are mirrored into PlayerPrefs; that call
			// also saves.
			KeychainPrefs.WriteFromCloud(gso.rawKeychain);

			trace("OnSavedGameDataRead", "Success");
			KeychainPrefs.Save(true);
			_ranCloudSyncOnce = true;
			_waitingForGameSave = false;
			// Reloads the first scene only when nowNeedsRestart was called earlier, then clears
			// the request.
			if(_restartNeeded){
				SceneManager.LoadScene(0);
				_restartNeeded = false;
			}
			_waitingForAppRestart = false;
		} else {
			// A failed read sets the wait again and reopens the save, so the open callback repeats
			// its check.
			Debug.LogError("[GameServicesManager] Error reading cloud save game");
			_waitingForGameSave = true;
			_waitingForAppRestart = false;
			OpenSavedGame();
			trace("OnSavedGameDataRead", "Failure", true);
		}
	}

	/// <summary>
	/// After 10 seconds the commit runs only if the save handle is still open; interruption is
	/// switched off first, so SaveGame calls that arrive during the commit are dropped.
	/// </summary>
	private IEnumerator DelayedSave(GameSaveObject saveObj) {
		// wait for 10 seconds for the Game to settle
		yield return new WaitForSeconds(10);
		if (_openGame != null && _openGame.IsOpen) {
			_saveIsInteruptable = false;
			SaveGame(saveObj);
		}
	}

	/// <summary>
	/// Bundles prefs bytes and the current persisted decks into a GameSaveObject. Nothing happens
	/// before sign-in, before the sync decision, or while a commit is running. fromPause commits at
	/// once; otherwise any pending delayed save is cancelled and restarted, so calls 3 seconds
	/// apart lead to one commit 10 seconds after the last. The save-check wait clears on every path
	/// past the two early returns.
	/// </summary>
	public void SaveGame(byte[] savedData, TimeSpan totalPlayTime, bool fromPause) {
		if (!isAuthenticated) {
			return;
		}
		if (!_ranCloudSyncOnce) {
			return;
		}
		if (_openGame != null && _openGame.IsOpen && _saveIsInteruptable) {
			Debug.LogError("[GameServicesManager] - SaveGame");
			RawDeck collectionDeck = DeckEditor.FetchPersistantDeck(GameConstants.MainUserCollectionName);
			RawDeck mainDeck = DeckEditor.FetchPersistantDeck(GameConstants.MainUserDeckName);
			if (collectionDeck == null) {
				Debug.LogError("[GameServicesManager] - SaveGame - collection deck is null");
			} else {
				Debug.LogError("[GameServicesManager] - SaveGame - collection deck not null");
			}
			if (mainDeck == null) {
				Debug.LogError("[GameServicesManager] - SaveGame - main deck is null");
			} else {
				Debug.LogError("[GameServicesManager] - SaveGame - main deck not null");
			}
			GameSaveObject gso = new GameSaveObject(savedData, mainDeck, collectionDeck, totalPlayTime);
			// StopCoroutine by name stops only coroutines that were started by name, which is why
			// StartCoroutine below uses the string form.
			StopCoroutine("DelayedSave");
			if (!fromPause) {
				StartCoroutine("DelayedSave", gso);
				trace("Public SaveGame", "(Re)+Queued Delayed Save Game");
			} else {
				trace("Public SaveGame", "Starting Immediate Save");
				SaveGame(gso);
			}
		} else {
			if (_openGame == null) { trace("Public SaveGame", "Game Save Is null", true); }
			if (_openGame != null && !_openGame.IsOpen) { trace("Public SaveGame", "Game Save Is not opened", true); }
			if (!_saveIsInteruptable) { trace("Public SaveGame", "Game Save Is not interuptable right now", true); }
		}
		_waitingForGameSave = false;
	}

	/// <summary>
	/// Commits the bundle with the updated played time and a timestamped description; prefs and
	/// decks travel in the binary body, the played time only in metadata. Interruption stays off
	/// until OnSavedGameWritten, or is turned back on at once when no open handle exists.
	/// </summary>
	private void SaveGame(GameSaveObject gso) {
		if (!isAuthenticated) {
			return;
		}
		_saveIsInteruptable = false;
		ISavedGameMetadata game = _openGame;
		if (game != null && game.IsOpen) {
			TimeSpan totalPlayTime = gso.totalPlayTime;

			SavedGameMetadataUpdate.Builder builder;
			builder = new SavedGameMetadataUpdate.Builder();
			builder = builder.WithUpdatedPlayedTime(totalPlayTime)
				.WithUpdatedDescription("Game Save: " + DateTime.Now);
			SavedGameMetadataUpdate updatedMetadata = builder.Build();

			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.CommitUpdate(game, updatedMetadata, gso.toBytes(), OnSavedGameWritten);
		} else {
			_saveIsInteruptable = true;
			if (game == null) { trace("Private SaveGame", "Game Save Is null", true); }
			if (game != null && !game.IsOpen) { trace("Private SaveGame", "Game Save Is not opened", true); }
		}
	}

	/// <summary>
	/// Re-enables saving on either result, ends the restart wait, and reopens the save if the
	/// handle is gone or closed so that later commits have one.
	/// </summary>
	public void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game) {
		_saveIsInteruptable = true;
		if (status == SavedGameRequestStatus.Success) {
			trace("OnSavedGameWritten", "Success");
		} else {
			trace("OnSavedGameWritten", "Failure", true);
		}
		_waitingForAppRestart = false;
		if (_openGame == null || !_openGame.IsOpen) {
			OpenSavedGame();
		}
	}

	private void trace(string category, string status, bool isError = false) {
	}

	private int yieldCount;
	/// <summary>
	/// True while any of the three wait flags is set. Each read is counted; every 1001st read
	/// resets the counter and traces the active flags.
	/// </summary>
	public bool ShouldYield {
		get {
			yieldCount++;
			if (yieldCount > 1000) {
				yieldCount = 0;
				if (_waitingForAuth) { trace("Force Yield", "Waiting for auth"); }
				if (_waitingForGameSave) { trace("Force Yield", "Waiting for game save"); }
				if (_waitingForAppRestart) { trace("Force Yield", "Waiting for app restart"); }
			}
			return _waitingForAuth || _waitingForGameSave || _waitingForAppRestart;
		}
	}
	/// <summary>
	/// Each Description holds the string passed as the achievement ID when progress is reported.
	/// </summary>
	public enum GOOGLE_ACHIEVEMENTS {
		[Description("ACHIEVEMENT_ID_ADVENTURE_WIN_1")]
		ADVENTURE_WIN_1,
		[Description("ACHIEVEMENT_ID_ADVENTURE_WIN_5")]
		ADVENTURE_WIN_5,
		[Description("ACHIEVEMENT_ID_ADVENTURE_WIN_10")]
		ADVENTURE_WIN_10,
		[Description("ACHIEVEMENT_ID_ARENA_WIN_1")]
		ARENA_WIN_1,
		[Description("ACHIEVEMENT_ID_ARENA_WIN_5")]
		ARENA_WIN_5,
		[Description("ACHIEVEMENT_ID_ARENA_WIN_10")]
		ARENA_WIN_10
	}

	public void showAchievementsUI() {
		PlayGamesPlatform.Instance.ShowAchievementsUI();
	}

	/// <summary>
	/// Progress is clamped to 0–100 before reporting, so 140 reports 100 and -5 reports 0; no
	/// completion callback is passed.
	/// </summary>
	public void setAchievementProgress(GOOGLE_ACHIEVEMENTS achievement, float progress) {
		progress = Math.Min(progress, 100f);
		progress = Math.Max(progress, 0f);
		string achievementId = GetDescriptionFromEnumValue(achievement);
		PlayGamesPlatform.Instance.ReportProgress(achievementId, progress, null);
	}

	/// <summary>
	/// Reads the DescriptionAttribute from the enum field by reflection; a field without one
	/// returns the value's own name, and SingleOrDefault throws if a field carries more than one.
	/// </summary>
	private string GetDescriptionFromEnumValue(Enum value) {
		DescriptionAttribute attribute = value.GetType()
			.GetField(value.ToString())
				.GetCustomAttributes(typeof(DescriptionAttribute), false)
				.SingleOrDefault() as DescriptionAttribute;
		return attribute == null ? value.ToString() : attribute.Description;
	}

	/// <summary>
	/// BinaryFormatter payload for the cloud body. totalPlayTime is NonSerialized, so an instance
	/// built by fromBytes has TimeSpan.Zero there.
	/// </summary>
	[Serializable]
	class GameSaveObject {
		public byte[] rawKeychain;
		public RawDeck mainDeck;
		public RawDeck collectionDeck;
		[NonSerialized]
		public TimeSpan totalPlayTime; // we shouldn't have to save this as it should be in metadata
		public GameSaveObject(byte[] aKeychainPrefs, RawDeck aMainDeck, RawDeck aCollectionDeck, TimeSpan aTime) {
			rawKeychain = aKeychainPrefs;
			mainDeck = aMainDeck;
			collectionDeck = aCollectionDeck;
			totalPlayTime = aTime;
		}

		/// <summary>
		/// Copies the bytes into a stream, rewinds to the start and deserializes; null or malformed
		/// data throws, and OnSavedGameDataRead catches that.
		/// </summary>
		public static GameSaveObject fromBytes(byte[] cloudData)
		{
			BinaryFormatter bf = new BinaryFormatter();
			using (var ms = new MemoryStream()) { 
				ms.Write(cloudData, 0, cloudData.Length);                                                
				ms.Seek(0, SeekOrigin.Begin);
				GameSaveObject newGso = (GameSaveObject)bf.Deserialize(ms);
				return newGso;
			}
		}
		
		public byte[] toBytes() {
			byte[] returnPayload = null;
			BinaryFormatter bf = new BinaryFormatter();
			using (var ms = new MemoryStream()) {
				bf.Serialize(ms, this);
				returnPayload = ms.ToArray();
			}
			return returnPayload;
		}
	}
}

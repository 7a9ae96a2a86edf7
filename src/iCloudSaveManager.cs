/*
 * Keeps one persistent manager for cloud saves and tracks the sync flow with flags. Authenticate
 * checks isTokenValid, which as shown returns false, so it only clears the wait flags. The prompt
 * methods chain dialogs: "Use Server" reads the save, and "Use Local" leads to a warning whose
 * second "Use Local" saves KeychainPrefs over the cloud copy. Public SaveGame proceeds only after
 * a sync has run, then debounces through DelayedSave or writes at once from pause.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;

using System.Runtime.Serialization.Formatters.Binary;

public class iCloudSaveManager : MonoBehaviour
{
    /// <summary>
    /// Packed by BinaryFormatter into a Base64 string. totalPlayTime is NonSerialized, so encoded()
    /// leaves it out and decode returns it as a zero TimeSpan.
    /// </summary>
    [Serializable]
    class ICloudGameSaveObject // game data class used for saves
    {
        public byte[] rawKeychain;
        public RawDeck mainDeck;
        public RawDeck collectionDeck;

        [NonSerialized] public TimeSpan totalPlayTime;

        #region save / load

        public ICloudGameSaveObject(byte[] aKeychainPrefs, RawDeck aMainDeck, RawDeck aCollectionDeck, TimeSpan aTime)
        {
            this.rawKeychain = aKeychainPrefs;
            this.mainDeck = aMainDeck;
            this.collectionDeck = aCollectionDeck;

            this.totalPlayTime = aTime;
        }

        public static ICloudGameSaveObject decode(string cloudDataString)
        {
            byte[] dataBytes = Convert.FromBase64String(cloudDataString);
            var bf = new BinaryFormatter ();

            using(var ms = new MemoryStream())
            {
                ms.Write(dataBytes, 0, dataBytes.Length);
                // Writing leaves the stream position at the end, so the stream is rewound before
                // Deserialize reads from the start.
                ms.Seek(0, SeekOrigin.Begin);

                var resultSaveObject = (ICloudGameSaveObject) bf.Deserialize(ms);

                return resultSaveObject;
            }
        }

        public string encoded()
        {
            byte[] encodedData = null;

            var bf = new BinaryFormatter ();
            using(var ms = new MemoryStream())
            {
                bf.Serialize(ms, this);
                encodedData = ms.ToArray();
            }

            if(encodedData != null)
            {
                var base64String = Convert.ToBase64String(encodedData);
                return base64String;
            }

            return null;
        }

        #endregion
    }
    const string KEY_PLAYTIME = "iCloud_Playtime";
    const string KEY_GAMESTATE = "iCloud_Gamestate";

    #region Singleton getter
    public static iCloudSaveManager Instance { get; private set; }
    #endregion

    #region Cloud sync state

    /// <summary>
    /// _ranCloudSyncOnce gates SaveGame and UbiquityTokenChanged. Only the two prompt outcomes set
    /// it, and only UbiquityTokenChanged clears it.
    /// </summary>
    bool _waitingForAppRestart = false;
    bool _ranCloudSyncOnce = false;
    bool _restartNeeded = false;
    #endregion

    public NewGenericDialog _dialog;

    int yieldCount;

    #region overriding MonoBehaviour

    bool _waitingForAuth = true;
    bool _waitingForGameSave = true;
    bool _saveIsInteruptable = true;

    void Awake()
    {
        // Set before the duplicate check, so it takes effect even when this copy is then
        // destroyed.
        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // The surviving instance persists across scene loads and keeps its sync flags.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
    }
    #endregion


    #region Authentication + Autodownload/Restore

    public void Authenticate()
    {
        if(!isTokenValid)
        {
            trace("Auth", "Invalid Auth", true);
            _waitingForAuth = false;
            _waitingForGameSave = false;

        }
        else
        {
            trace("Auth", "IsValidAuthentication", false);

            _waitingForAuth = false;
            OpenSavedGame();
        }
    }

    public bool isTokenValid
    {
        get
        {
            return false;
        }
    }

    public void nowNeedsRestart()
    {
        _restartNeeded = true;
    }

    public void UbiquityTokenChanged()
    {
        // Only a sync that has already run is redone: the flag is cleared and the save is opened
        // again.
        if(_ranCloudSyncOnce)
        {
            _ranCloudSyncOnce = false;

            OpenSavedGame();
        }
    }

    // "saved Game Open" happens when we either:  (a) log in, (b) merge a conflicting situation, or (c) accept a cloud version
    void OpenSavedGame()
    {
        trace("OnSavedGameOpened", "Already Ran Cloud Sync", true);
        _waitingForGameSave = false;
    }

    void showPrimaryCloudPrompt(bool isRetry = false)
    {
        _waitingForGameSave = true;
        _waitingForAppRestart = false;

        var yesString = "Use Server";
        var noString = "Use Local";
        var titleString = string.Empty;
        var messageString = isRetry ? "Failed to update" : "A newer save data has been found in the server";

        if(isRetry) { messageString = "Failed to update"; }

        // NewGenericDialog.instance is used when present. The _dialog field is the fallback, with
        // the same yes and no handlers.
        if(NewGenericDialog.instance != null)
        {
            NewGenericDialog.instance.ShowGameSaveMessage (titleString, messageString, () => {
                onDownloadCloudSaveClick();
            }, () => {
                showSecondaryCloudPrompt();
            });
        }
        else
        {
            _dialog.ShowYesNo(titleString, messageString, yesString, noString, () => {
                onDownloadCloudSaveClick();
            }, () => {
                showSecondaryCloudPrompt();
            });
        }
    }

    void showSecondaryCloudPrompt()
    {
        var yesString = "Use Server";
        var noString = "Use Local";
        var titleString = "Warning";
        var messageString = "You will lose the version saved on the cloud";

        if(NewGenericDialog.instance != null)
        {
            NewGenericDialog.instance.ShowGameSaveMessage (titleString, messageString, () => {
                onDownloadCloudSaveClick();
            }, () => {
                onOverwriteCloudSaveClick();
            });
        }

        else
        {
            _dialog.ShowYesNo(titleString, messageString, yesString, noString, () => {
                onDownloadCloudSaveClick();
            }, () => {
                onOverwriteCloudSaveClick();
            });
        }
    }

    void onDownloadCloudSaveClick()
    {
        _waitingForAppRestart = true;

        ReadSavedGameData();
    }

    void onOverwriteCloudSaveClick()
    {
        _ranCloudSyncOnce = true;
        // Keeping the local data saves KeychainPrefs with true and counts a sync as run, which
        // lets SaveGame proceed.
        KeychainPrefs.Save(true);

        _waitingForGameSave = false;
    }

    void ReadSavedGameData()
    {
        _ranCloudSyncOnce = true;
        _waitingForGameSave = false;
        _waitingForAppRestart = false;
    }
    #endregion


    #region Saving

    public void SaveGame(byte[] savedData, TimeSpan totalPlayTime, bool fromPause)
    {
        if(!isTokenValid)
            return;

        if(!_ranCloudSyncOnce)
            return;

        if(_saveIsInteruptable )
        {
            var cloudMainDeck = DeckEditor.FetchPersistantDeck(GameConstants.MainUserCollectionName);
            var cloudCollectionDeck = DeckEditor.FetchPersistantDeck(GameConstants.MainUserDeckName);
            ICloudGameSaveObject serverSaveObj = new ICloudGameSaveObject(savedData, cloudCollectionDeck, cloudMainDeck, totalPlayTime);

            //we are briefly interuptable after a scene reset...  For example, if the app gets reopened a ton of times...
            StopCoroutine("DelayedSave");
            if(!fromPause)
            {
                // DelayedSave is stopped by name first, so each call restarts the ten-second wait.
                // Calls at 0 s and 4 s give one save at about 14 s, using the second call's data.
                StartCoroutine("DelayedSave", serverSaveObj);
                trace("Public SaveGame", "(Re)+Queued Delayed Save Game", false); 
            }
            else
            {
                trace("Public SaveGame", "Starting Immediate Save", false); 
                // Saves from pause skip the delay and are written at once.
                SaveGame(serverSaveObj);
            }
        }
        else
        {
            trace("Public SaveGame", "Game Save Is not interuptable right now", true);
        }

        _waitingForGameSave = false;
    }

    IEnumerator DelayedSave(ICloudGameSaveObject saveObj) {
        yield return new WaitForSeconds(10);
        _saveIsInteruptable = false;
        SaveGame(saveObj);
    }

    void SaveGame(ICloudGameSaveObject gso)
    {
        if(!isTokenValid) return;

        _saveIsInteruptable = false;
        // Only the play time reaches P31Prefs, as seconds converted to float (1 h 30 min becomes
        // 5400). synchronize is called right after.
        P31Prefs.setFloat(KEY_PLAYTIME, Convert.ToSingle(gso.totalPlayTime.TotalSeconds));
        P31Prefs.synchronize();

        _saveIsInteruptable = true;
        trace("OnSavedGameWritten", "Success", false);
        _waitingForAppRestart = false;
    }

    void trace(string category, string status, bool isError)
    {
        // Messages look like "[ICSM]::[Auth]==Invalid Auth". Errors go to Debug.LogError and
        // everything else goes to Debug.Log.
        string message = "[ICSM]::[" + category + "]==" + status;

        if(isError)
        {
            Debug.LogError(message);
        }
        else
        {
            Debug.Log(message);
        }
    }

    #endregion

    public bool ShouldYield {
        get {
            return true;
        }
    }
}

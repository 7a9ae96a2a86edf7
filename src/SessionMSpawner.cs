/*
 * Keeps one persistent object that listens for settings changes. The first time the settings
 * switch the SessionM cloud on, it instantiates the SessionMHandler prefab from Resources, and hasSpawned
 * stops later settings events from spawning another copy.
 */
using UnityEngine;

public class SessionMSpawner : MonoBehaviour
{
    public static SessionMSpawner instance;
    private bool hasSpawned = false;

    void Awake()
    {
        if (instance != null)
        {
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        FetchSettings.SettingsChangedEvent += Init;
    }

    void OnDisable()
    {
        FetchSettings.SettingsChangedEvent -= Init;
    }

    void Init()
    {
        Debug.LogError("SessionM cloud enabled? " + SessionMHandler.IsCloudEnabled());
        if (SessionMHandler.IsCloudEnabled() && !hasSpawned)
        {
            Debug.LogError("Spawning session M object");
            hasSpawned = true;
            var sm = Instantiate(Resources.Load("SessionMHandler")) as GameObject;
        }
    }
}

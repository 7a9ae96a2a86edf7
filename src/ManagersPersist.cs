/*
 * Keeps the first copy alive across scene loads and destroys any later copy's whole object, so
 * only one set exists.
 */
using UnityEngine;

// We only need one instance of these after Awake
public class ManagersPersist : MonoBehaviour {
    static ManagersPersist _instance = null;
    void Awake()
    {
        if (_instance != null) {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(this);
    }
}

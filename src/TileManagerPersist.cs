/*
 * Keeps the first instance alive across scene loads and destroys the whole game object of any
 * later copy.
 */
using UnityEngine;

public class TileManagerPersist : MonoBehaviour
{
    private static TileManagerPersist _instance = null;

	// Use this for initialization
	void Awake ()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(this);
	}
	
}

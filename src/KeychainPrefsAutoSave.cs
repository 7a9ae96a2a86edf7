/*
 * Keeps one persistent object that flushes KeychainPrefs, cloud step included, whenever the app is
 * paused.
 */
using UnityEngine;

public class KeychainPrefsAutoSave : MonoBehaviour {

	public static KeychainPrefsAutoSave Instance { get; private set; }

	void Awake() {
		if ( Instance != null ) {
			GameObject.Destroy(gameObject);
			return;
		}
		Instance = this;
		GameObject.DontDestroyOnLoad(this.gameObject);
	}

	void OnApplicationPause(bool paused) {
		if (paused) {
			KeychainPrefs.Save(true);
		}
	}
}

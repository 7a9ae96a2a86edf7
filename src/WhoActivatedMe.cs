/*
 * Logs, as errors, each time this object is enabled or disabled.
 */
using UnityEngine;

public class WhoActivatedMe : MonoBehaviour {
	void OnEnable() {
		Debug.LogError(name+": enabled!");
	}

	void OnDisable() {
		Debug.LogError(name+": disabled!");
	}
}

/*
 * Returns to the LoadGame scene on any pause or resume while no FetchPrices instance exists.
 */
using UnityEngine;

public class StartInInitScene : MonoBehaviour {
	void OnApplicationPause(bool pause) {
		if (FetchPrices.GetInstance == null) {
			Application.LoadLevel("LoadGame");
		}
	}
}

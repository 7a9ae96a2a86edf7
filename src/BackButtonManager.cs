/*
 * Routes the Escape key, which is the Android back button, to registered actions. The object
 * survives scene loads.
 */
using UnityEngine;

public class BackButtonManager : MonoBehaviour {

	//generically handle android back buttons

	public static BackButtonManager Instance;

	System.Action backButtonDel;
	System.Action popupBackButtonDel;

	bool followUp = false;

	// Use this for initialization
	void Awake () {
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update () {

		if (Input.GetKeyUp(KeyCode.Escape)) {

			// A popup action takes priority and runs once. It is cleared before running, so it can
			// register a follow-up popup action that will not be wiped.
			if(popupBackButtonDel != null) {
				System.Action del = popupBackButtonDel;
				popupBackButtonDel = null;
				del();
				return;
			}

			// The main action stays set and runs on every press that no popup action claims.
			if(backButtonDel != null) {
				backButtonDel();
			}
			
		}

	}

	public void OnBackButtonPressed(System.Action del) {
		UtilScript.Log ("Back Button Del Set");
		backButtonDel = del;
	}

	public void OnPopupBackButtonPressed(System.Action del) {
		Debug.Log ("Popup Back Button Del Set");
		popupBackButtonDel = del;
	}

	public void OnPopupBackButtonFollowUp(System.Action del) {
		Debug.Log ("Popup Back Button Del Set");
		popupBackButtonDel = del;
	}

	public void ManualPopupClose() {
		popupBackButtonDel = null;
	}
}

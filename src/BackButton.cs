/*
 * Unity component whose GoBack call is passed straight to MenuManager.Instance.GoBack.
 */
using UnityEngine;

public class BackButton : MonoBehaviour {
	
	public void GoBack() {
		MenuManager.Instance.GoBack();
	}
}

/*
 * Shows the tutorial popup through the pause menu's show and hide. It asks for tilt or swipe
 * controls. Either choice sets the player's controls, stores 1 or 0 under the key string that
 * TiltToggleButton reads, saves it and unpauses. While shown, a coroutine steps the phone tilt and
 * the finger position through four paired frames every half second of real time, so it keeps
 * running while the game is paused.
 */
using UnityEngine;
using System.Collections;

public class GuiTutorialPopup : GuiPauseMenu {

	void Start () {
		// The message comes from settings, with this built-in text as the default.
		messageText = FetchSettings.GetInstance.GetSetting<string>("Welcome to Snow Racer Friends!\n\nWould you like to use tilt controls or swipe controls?", new string[]{"tutorialMessageText"});
		tutorialMessage.text = messageText;
	}
	
	public Transform tiltPhoneSprite;
	public Transform fingerSprite;
	public UILabel tutorialMessage;
	
	private string messageText;
	
	/// <summary>
	/// Paired by index with fingerPosArray, so both arrays must have the same length.
	/// </summary>
	private int[] phoneAngleArray = new int[] {
		0,-20,0,20
	};
	
	private int[] fingerPosArray = new int[] {
		100,120,100,80
	};

	public void ClickedTilt()
	{
		GameHud.GetInstance.PlayButtonSound ();
		PlayerController.GetInstance.SetTiltControls (true);
		KeychainPrefs.SetInt("TiltToggleButton.TILT_KEY", 1);
		KeychainPrefs.Save (false);
		PauseHandler.GetInstance.UnPause ();
	}
	
	public void ClickedSwipe()
	{
		GameHud.GetInstance.PlayButtonSound ();
		PlayerController.GetInstance.SetTiltControls (false);
		KeychainPrefs.SetInt("TiltToggleButton.TILT_KEY", 0);
		KeychainPrefs.Save (false);
		PauseHandler.GetInstance.UnPause ();
	}
	
	public override void ShowPause()
	{
		base.ShowPause();
		// Started by name so that HidePause can stop it by the same name.
		StartCoroutine ("ButtonAnimations");
	}
	
	public override void HidePause () {
		StopCoroutine ("ButtonAnimations");
		base.HidePause();
	}
	
	IEnumerator ButtonAnimations() {
		int index = 0;
		float startTime = 0;
		for(;;) {
			startTime = Time.realtimeSinceStartup; 
			Quaternion tempRot = tiltPhoneSprite.localRotation;
			tempRot.eulerAngles = new Vector3(tempRot.eulerAngles.x, tempRot.eulerAngles.y, phoneAngleArray[index]);
			tiltPhoneSprite.localRotation = tempRot;

			Vector3 tempPos = fingerSprite.localPosition;
			tempPos.x = fingerPosArray[index];
			fingerSprite.localPosition = tempPos;
			
			index++;
			if(index >= fingerPosArray.Length) {
				index = 0;
			}
	
			// Real time and end-of-frame waits keep advancing even when the time scale is 0.
			while(Time.realtimeSinceStartup < startTime + 0.5f) {
				yield return new WaitForEndOfFrame();
			}
		}
	}
}

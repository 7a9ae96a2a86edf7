/*
 * Stores which power-up the button holds and styles the button as passive or active. A passive
 * button loops its frame sprite and gets no press feedback; an active button gets a fixed frame, a
 * gray tint and a 1.05 scale when pressed.
 */
using UnityEngine;
using System.Collections;

public class PowerUpButtonHookups : MonoBehaviour {
	
	public UIButtonMessage buttonControl;
	public UIWidgetHelper widgetHelper;
	public GUIIconHelper iconHelper;
	public UILabel label;
	public UIWidgetHelper badgeWidgetHelper;
	
	private PowerUps currType;
	
	public void SetType(PowerUps type){
		currType = type;
	}
	public PowerUps GetType(){
		return currType;
	}
	
	public void IsPassivePowerUp(bool isPassive){
		
		// Stops any earlier frame loop, so two loops never write the sprite at once.
		StopAllCoroutines();
		
		if(isPassive){
			StartCoroutine("PassiveFrameAnimation");
		} else {
			iconHelper.frame.spriteName = "powerup_button";
		}
		ToggleFeedback(!isPassive);
	}
	
	IEnumerator PassiveFrameAnimation() {
		int index = 1;
		for(;;) {
			// Names run "_01" to "_04" and then wrap back to "_01", one every 0.15 seconds.
			iconHelper.frame.spriteName = "powerup_button_passive_0" + index;
			index++;
			if(index > 4) {
				index = 1;
			}
			yield return new WaitForSeconds(0.15f);
		}
	}
	
	public void ToggleFeedback(bool enabled){
		if(enabled){
			GetComponent<UIButton>().pressed = Color.gray;
			GetComponent<UIButtonScale>().pressed = new Vector3(1.05f,1.05f,1.05f);	
		} else {
			GetComponent<UIButton>().pressed = Color.white;
			GetComponent<UIButtonScale>().pressed = new Vector3(1f,1f,1f);	
		}
	}
}

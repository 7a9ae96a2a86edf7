/*
 * Stores the player's in-game speed choice in KeychainPrefs and turns it into the static
 * speedModifier, while Time.timeScale stays 1 in menus and in play. Awake seeds a missing or zero
 * setting to 1.
 */
using UnityEngine;
using UnityEngine;

public class GameSpeedController : MonoBehaviour
{
	public static GameSpeedController Instance;
	
	void Awake(){
		Instance = this;
		
		if( GetInGameSpeed() == 0f){
			UpdateInGameSpeed(1f);	
		}
	}
	
	// Use this for initialization
	void Start () {
		SetInMenuSpeed();	
	}
	
	public static float speedModifier = 1f;
	
	public void SetInGameSpeed(){
		Debug.Log("Set To INGAME speed");	
		
		// Any stored speed above 1.01 counts as fast, so a stored 1 gives a modifier of 1.0 and a
		// stored 1.5 gives 0.3.
		if(KeychainPrefs.GetFloat(DataKeys.INGAMESPEED_KEY) > 1.01f){
			speedModifier = 0.3f;
		}else{
			speedModifier = 1.0f;	
		}
		
		Time.timeScale = 1;
	}
	
	public void SetInMenuSpeed(){
		Debug.Log("Set To MENU speed");
		Time.timeScale = 1;
	}
	
	public float GetInGameSpeed(){
		return KeychainPrefs.GetFloat(DataKeys.INGAMESPEED_KEY, 0);
	}
	
	public void UpdateInGameSpeed(float speed, bool applySpeedChange = false){
		KeychainPrefs.SetFloat(DataKeys.INGAMESPEED_KEY, speed);
		Debug.Log("Game speed: " + speed);
		if(applySpeedChange)
			SetInGameSpeed();
	}
	
	public bool IsFastSpeed(){
		return KeychainPrefs.GetFloat(DataKeys.INGAMESPEED_KEY) > 1.01f;
	}
}

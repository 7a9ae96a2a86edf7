/*
 * Slide-down in-game menu that toggles when the dropdown is pressed, hides itself after a delay,
 * closes on taps outside its area and sets the game speed. Showing starts CheckForTap and
 * AutoHide. Hide plays the tween backward, and HideDelayed sets isHidden only once the tween's
 * duration has passed. The coroutines are started and stopped by name strings so StopCoroutine can
 * cancel them, which means renaming them breaks the cancelling.
 */
using UnityEngine;
using System.Collections;

public class DropdownMenu : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the most recently awakened menu wins.
	/// </summary>
	public static DropdownMenu instance;
	
	public TweenPosition	menuTween;
	public Transform		chevronSprite;
	public Transform		newButton;
	public Transform		mainMenuButton;
	private Vector3			mainMenuButtonOrigPos;
	public GameObject		levelLock;
	
	public UISlicedSprite	normalButton;
	public UISlicedSprite	superButton;
	
	/// <summary>
	/// Logs every change, which helps trace the show and hide state.
	/// </summary>
	private bool isHidden {
		get {
			return _isHidden;
		} set {
			Debug.Log("isHidden set to "+value);
			_isHidden = value;
		}
	}
	private bool _isHidden;
	
	
	void Awake () {
		instance = this;
		mainMenuButtonOrigPos = mainMenuButton.localPosition;
	}
		
	void OnEnable () {
		menuTween.Reset();	//needed or OnFinished is called a lot
		transform.localPosition = menuTween.from;
		isHidden = true;	//Set here so it doesn't call coroutine
		chevronSprite.localRotation = Quaternion.identity;
		
		FixedupButtonsAndPositioning();
		
		UpdateSpeedButtons();
	}
	
	/// <summary>
	/// Challenge games move the main menu button to x 0 and hide the new-game button; other games
	/// restore both.
	/// </summary>
	private void FixedupButtonsAndPositioning()
	{
		//NOT MAIN MENU => IS AI
		if (GameMain.instance != null && GameMain.instance.IsChallenge() == true)
		{
			Vector3 newPos = mainMenuButtonOrigPos;
			newPos.x = 0f;	//Move over half as much
			mainMenuButton.localPosition = newPos;
			
			newButton.gameObject.SetActive(false);
		}
		else
		{
			newButton.gameObject.SetActive(true);
			mainMenuButton.localPosition = mainMenuButtonOrigPos;	//Fix it
		}
	}
	
	IEnumerator AutoHide () {
		// The delay is 3 s scaled by GetInGameSpeed, e.g. a value of 4 gives 12 s.
		yield return new WaitForSeconds(3f * GameSpeedController.Instance.GetInGameSpeed());
		Hide();
	}
	
	public void DropdownClicked () 
	{
		// While the menu is open, the back button goes to GameMain.BackHit; Hide sets it back to
		// DropdownClicked.
		BackButtonManager.Instance.OnBackButtonPressed(GameMain.instance.BackHit);		
		
		FixedupButtonsAndPositioning();
		
		// The lock shows below level 5, matching ExplainWhySpeedIsLocked.
		if( PlayerLevelManager.Instance.GetCurrentLevel() < 5) {
			levelLock.SetActive(true);
		} else {
			levelLock.SetActive(false);
		}
		
		//Can't access while game is showing/hiding things
		if (!GameMain.instance.CanAccessMenu()) {
			return;
		}
		
		// Ignores presses while the slide tween runs, so isHidden can't flip against what is on
		// screen.
		if (menuTween.enabled) {
			return;
		}
		
		if (isHidden)
		{
			StopCoroutine("AutoHide");	//Stop auto hide	
			StopCoroutine("HideDelayed");	//Stop auto show
			Debug.Log("Is hidden, so now show");
			transform.localPosition = menuTween.from;
			menuTween.method = UITweener.Method.BounceIn;
			menuTween.ResetAsForward();
			UITweener.Begin<TweenPosition>( menuTween.gameObject, menuTween.duration );
			chevronSprite.localRotation = Quaternion.Euler(0f, 0f, 180f);
		
			isHidden = false;
			
			StartCoroutine("CheckForTap");
			StartCoroutine("AutoHide");
		}
		else 
		{
			StopCoroutine("AutoHide");	//Stop auto hide
			
			Debug.Log("Is not hidden, so now hide");
			Hide();
		}
	}
	
	/// <summary>
	/// Moves nothing if the menu is already hidden, but always re-registers the back handler.
	/// </summary>
	public void Hide() 
	{
		if (!isHidden)
		{
			transform.localPosition = menuTween.to;
			menuTween.method = UITweener.Method.BounceOut;
			menuTween.Play(false);
			chevronSprite.localRotation = Quaternion.identity;
			
			StopCoroutine("CheckForTap");
			
			StartCoroutine("HideDelayed");
		}
		
		BackButtonManager.Instance.OnBackButtonPressed(DropdownClicked);		
	}
	
	public void ExplainWhySpeedIsLocked() 
	{
		NewGenericDialog.instance.ShowOk("Locked", "You need to reach level 5 to unlock Speed Mode", "okay", null, false, false, false);		
	}
	
	public void SetSpeedToNormal() {
		GameSpeedController.Instance.UpdateInGameSpeed(1f, true);
		UpdateSpeedButtons();
	}
	public void SetSpeedToSuper() {
		GameSpeedController.Instance.UpdateInGameSpeed(4f, true);
		UpdateSpeedButtons();
	}
	
	/// <summary>
	/// Any stored speed above 1 counts as super, e.g. the 4 used by SetSpeedToSuper.
	/// </summary>
	public bool IsSuperSpeed() {
		float speedVal = KeychainPrefs.GetFloat(DataKeys.INGAMESPEED_KEY);
		if(speedVal > 1) {
			return true;
		}
		
		return false;
		
	}
	
	/// <summary>
	/// The button for the active speed is greyed.
	/// </summary>
	public void UpdateSpeedButtons() {
		if( IsSuperSpeed() ) {
			superButton.color = Color.grey;
			normalButton.color = Color.white;
		} else {
			superButton.color = Color.white;
			normalButton.color = Color.grey;
		}
	}
	
	IEnumerator HideDelayed() {
		yield return new WaitForSeconds(menuTween.duration);
		isHidden = true;
	}
	
	/// <summary>
	/// First waits until the touch that opened the menu ends, or no touches remain, then three more
	/// frames, so that tap can't close the menu. After that, each frame checks the held mouse
	/// button or the first touch, and calls DropdownClicked, which hides the menu, on the first hit
	/// outside the menu area.
	/// </summary>
	IEnumerator CheckForTap() 
	{
		while (true)
		{
			if (Input.touches.Length == 0)
			{
				break;
			}
			else if (Input.touches[0].phase == TouchPhase.Ended)
			{
				break;
			}	
			
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		while (true)
		{
			//Check for end to grab
			if (Input.GetMouseButton(0))
			{
				//Check if in range and then set a flag saying so
				if (CheckTapLocation(Input.mousePosition))
				{
					DropdownClicked();
					break;
				}
			}
			else if (Input.touches.Length > 0)
			{
				if (CheckTapLocation(Input.touches[0].position))
				{
					DropdownClicked();
					break;
				}
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Returns true for taps outside the menu zone: at or below 70% of viewport height (measured
	/// from the bottom), or at or beyond 0.35 and 0.65 across. For example, (0.5, 0.9) returns
	/// false and (0.2, 0.9) returns true.
	/// </summary>
	private bool CheckTapLocation(Vector3 tapPos)
	{
		//Take tap position and check against shape
		Vector3 viewPos = Camera.main.ScreenToViewportPoint(tapPos);
			
		//Check if outside of valid location, if not don't activate as a tap
		//Seems the zone is at least 150/720 or 20.83% of the screen so add some buffer
		if (viewPos.y <= 0.7f)
		{
			return true;
		}
		
		//0.35 to 0.65
		if (viewPos.x <= 0.35f || viewPos.x >= 0.65f)
		{
			return true;
		}
		
		return false;
	}
}

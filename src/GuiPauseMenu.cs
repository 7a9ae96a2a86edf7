/*
 * Runs the pause menu view. On each enable it shows the player's distance and elapsed time and
 * hides the countdown digits. ShowCountDownText shows at most one of the three digit widgets.
 * CanPause refuses while the load screen or main menu is up. Restart and Quit open okCancelPanel,
 * passing this game object and the name of the method to call on confirmation. The HUD reference
 * is fetched again whenever it is missing, because it may be needed before Start has run.
 */
using UnityEngine;


public class GuiPauseMenu : PauseMenuView {
	
	public UIWidgetHelper countdown3;
	public UIWidgetHelper countdown2;
	public UIWidgetHelper countdown1;
	
	public UILabel timeLabel;
	public UILabel distanceLabel;
	public GuiMenuOKCancel okCancelPanel;
	public UIButton hudPauseButton;
	
	public UICheckbox firstPersonCheckBox;
	public UICheckbox tiltControlsCheckBox;
	
	public float time = 0.0f;
	public float distance = 0.0f;
	
	/// <summary>
	/// Start assigns the singleton here, replacing any handler passed earlier through SetHandler.
	/// </summary>
	private PauseHandler pauseHandler;
	private PlayerController player;
	
	private GameHud gameHud;
	
	// Use this for initialization
	void Start () {
		
		player = PlayerController.GetInstance;
		pauseHandler = PauseHandler.GetInstance;
		gameHud = GameHud.GetInstance;
		
		countdown1.ControlVisible = false;
		countdown2.ControlVisible = false;
		countdown3.ControlVisible = false;
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	protected override void  OnEnable(){
		
	    base.OnEnable();
		
		// OnEnable runs before Start on first activation, so the player reference may still be
		// unset here.
		if (player == null) {
			player = PlayerController.GetInstance;
		}
		
		if (player) {
			SetDistance(player.Distance);
			// Elapsed time is measured from the player's startTime in scaled game time.
			SetTime(Time.time - player.startTime);
		}
		
		countdown1.ControlVisible = false;
		countdown2.ControlVisible = false;
		countdown3.ControlVisible = false;
		
	}
	
	public void SetTime(float newTime) {
		time = newTime;
		
		if(timeLabel){
			timeLabel.text = GuiHudHandler.FormatTime (time);
		}
	}

	public void SetDistance(float newDistance) {
		distance = newDistance;

		if(distanceLabel){
			// Distance is truncated, not rounded: 123.9 is shown as " 123<".
			distanceLabel.text = " " + ((int)distance) + "<";
		}
	}
	
	public override bool CanPause () {
		if(!gameHud){
			gameHud = GameHud.GetInstance;	
		}
		
		if (gameHud) {
			// Pausing is refused while the load screen or main menu is up, and also when no HUD
			// exists.
			return !gameHud.loadScreenIsUp && !gameHud.inMainMenu;
		}
		
		return false;
	}
	
	public override void SetHandler(PauseHandler newHandler){
		pauseHandler = newHandler;
	}
	
	public override void ShowPause(){
		if(!gameHud){
			gameHud = GameHud.GetInstance;	
		}
		
		Show ();
	}
	
	public override void ShowPauseButton(bool show) {
		if(hudPauseButton){
			hudPauseButton.gameObject.SetActive (show);
		}
	}
	
	public override void ShowCountDownText(string newText){
		// Only the exact strings "1", "2" and "3" show a digit; any other text, empty included,
		// hides all three.
		if("1" == newText){
			countdown1.ControlVisible = true;
			countdown2.ControlVisible = false;
			countdown3.ControlVisible = false;
		} else if ("2" == newText) {
			countdown1.ControlVisible = false;
			countdown2.ControlVisible = true;
			countdown3.ControlVisible = false;
		} else if ("3" == newText) {
			countdown1.ControlVisible = false;
			countdown2.ControlVisible = false;
			countdown3.ControlVisible = true;
		} else {
			countdown1.ControlVisible = false;
			countdown2.ControlVisible = false;
			countdown3.ControlVisible = false;
		}
	}
	
	public override void HidePause(){
		Hide (); 
	}
	
	
	public void OnContinueClicked () {
		GameHud.GetInstance.PlayButtonSound ();
		Debug.Log ("GuiPauseMenu: OnContinueClicked");
		
		// The game is resumed before the menu is hidden.
		pauseHandler.UnPause ();
		Hide();
	}
	
	public void OnRestartClicked () {
		Debug.Log ("GuiPauseMenu: OnRestartClicked");
		
		if(okCancelPanel){
			okCancelPanel.Show ("Restart", "Restart Game ?", this.gameObject, "OnRestartOk");
		}
	}
	
	public void OnQuitClicked () {
		Debug.Log ("GuiPauseMenu: OnQuitClicked");
		
		if(okCancelPanel){
			okCancelPanel.Show ("Quit", "Quit Game ?", this.gameObject, "OnQuitOk");
		}
	}
}

/*
 * Shows the welcome and login view. The login buttons play the click sound and call the handler
 * stored by SetHandler. UpdateState turns the handler's loading flag and error message into the
 * shared load screen and an error dialog.
 */
using UnityEngine;

public class GuiMenuWelcome : WelcomeMenuView {
	public GuiMainMenu mainMenuPanel;
	public GuiMenuOK okPanel;
	public GuiMenuWaiting waitingPanel;
	
	public GameObject EZGUIcamera;
	
	private WelcomeMenuHandler welcomeMenuHandler;
	private string errorMessage;
	
	/// <summary>
	/// Tracks whether this view put up the load screen, so it hides only a load screen it showed.
	/// </summary>
	private bool loading = false;
	
	private GameHud gameHud;
	
	// Use this for initialization
	void Start () {
		// The click handlers use this cached HUD, so Start must have run before a button is
		// pressed.
		if (!gameHud) {
			gameHud = GameHud.GetInstance;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	protected override void  OnEnable(){
	    base.OnEnable();
	}
	
	public void Show() {
		Debug.Log ("Showing GuiMenuLogin");
		base.Show ();
	}

	public override void SetHandler(WelcomeMenuHandler handler){
		welcomeMenuHandler = handler;
	}
	
	public override void UpdateState(bool newLoading, string newErrorMessage){
		// A null message is treated as empty, meaning no error.
		errorMessage = newErrorMessage == null ? string.Empty : newErrorMessage;
		
		if (errorMessage != string.Empty) {
			// The load screen is taken down before the error dialog is shown.
			if (loading) {
				GameHud.GetInstance.HideLoadScreen();
				loading = false;
			}
			// Very simple update Check
			if (errorMessage.ToLower().Contains("update")){
				okPanel.ShowOk("Error!", errorMessage, "Update", delegate() {
					
					string url = FetchSettings.GetInstance.GetSetting<string>(string.Empty, new string[] {
						"StoreURLs",GameConstants.app_platform
					});
				    Application.OpenURL(url);
				}, false, false, false);
				
			} else {
				okPanel.Show ("Error!", errorMessage);
			}
		} else if (newLoading || loading) {
			if(loading && !newLoading){
				GameHud.GetInstance.HideLoadScreen();
			}
			
			if(newLoading){
				GameHud.GetInstance.ShowLoadScreen(string.Empty);
			}
			loading = newLoading;
		}
	}
	
	public void OnEmailClicked() {
		gameHud.PlayButtonSound ();
		welcomeMenuHandler.DoEmailLogin();
	}

	public void OnFacebookClicked() {
		gameHud.PlayButtonSound ();
		welcomeMenuHandler.DoFacebookLogin();
	}

	public void OnGuestClicked() {
		gameHud.PlayButtonSound ();
		welcomeMenuHandler.DoGuestLogin();
	}
	
	public void OnCloseClicked() {
		gameHud.PlayButtonSound ();
		welcomeMenuHandler.ExitForPassNPlay();
	}
	
}

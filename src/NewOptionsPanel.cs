/*
 * Runs the options screen, copying stored preferences (sound and music volume, local
 * notifications, game speed) into its widgets and writing player changes back through
 * KeychainPrefs, SoundManager and GameSpeedController. Show subscribes to the Facebook-login and
 * user-login events and registers the back-button handler, while Hide and OnDestroy unsubscribe
 * them. RefreshLogin sets _isLogoutMode, and FacebookButtonClicked reads it to choose between
 * logout and login. Closing logs the bucketed volumes to StatsTracking and returns to the main
 * menu. The handlers that react to asynchronous events check the inherited willShow flag, so they
 * do nothing while the panel is hidden.
 */
using UnityEngine;
using BsgCore.Data;
using System.Collections.Generic;

public class NewOptionsPanel : NewPanelParent
{
    
	/// <summary>
	/// Set in Awake, so it holds the most recently awakened panel.
	/// </summary>
	public static NewOptionsPanel instance;
    public UILabel cloudWidgetLabel;
    public UILabel fbButtonLabel;
    public GameObject cloudWidget;
    public UnityEngine.GameObject accountWidget;
	public UICheckbox notificationCheckBox;
	public UICheckbox gameSpeedCheckBox;
	public UIFixedSpriteScrollBar soundSlider;
	public UIFixedSpriteScrollBar musicSlider;

    public GameObject LevelLock;
    public GameObject LogoutButton;

    private bool _isLogoutMode;

    private void Awake()
    {
        instance = this;
        // The logout button starts hidden, and Start turns it back on only in debug builds.
        LogoutButton.SetActive(false);
    }

    void Start()
    {
        if (Debug.isDebugBuild)
        {
            LogoutButton.SetActive(true);
        }
    }


	/// <summary>
	/// The events are subscribed before the refresh, so a login that completes while the panel is
	/// open still updates the labels. Show(false) runs before RefreshLogin because RefreshLogin
	/// returns early unless willShow is set, and the base Show sets it first.
	/// </summary>
	public void Show(){

        SocialManager.OnFbLoginSucceeded += OnFbLoggedIn;
        LoginManager.OnUserLoggedIn += RefreshLogin;
        BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);

        GameEvents.ScreenVisited("Options");
		Show(false);

		this.RefreshPreferences();
        this.RefreshLogin();

	}
    void OnDestroy()
    {
        SocialManager.OnFbLoginSucceeded -= OnFbLoggedIn;
        LoginManager.OnUserLoggedIn -= RefreshLogin;
    }

    public void Hide()
    {

        SocialManager.OnFbLoginSucceeded -= OnFbLoggedIn;
        LoginManager.OnUserLoggedIn -= RefreshLogin;

        base.Hide();
	}
	

	/// <summary>
	/// Each volume defaults to 1 when its key has never been stored. The notification box is
	/// unchecked only when "LocalNotify" exists and equals 0, so a missing key counts as enabled.
	/// </summary>
	public void RefreshPreferences(){
		
		if(soundSlider){
			soundSlider.scrollValue = KeychainPrefs.GetFloat(SoundManager.SOUND_PARAM,1f);
		}

		if(musicSlider){
			musicSlider.scrollValue = KeychainPrefs.GetFloat(SoundManager.MUSIC_PARAM,1f);
		}
		
		if(notificationCheckBox){
			if(KeychainPrefs.HasKey("LocalNotify") && KeychainPrefs.GetInt("LocalNotify") == 0 ){
                notificationCheckBox.isChecked = false;
            }else{
                notificationCheckBox.isChecked = true;
            }
        }
		
		if(notificationCheckBox){
            // Sends the resulting state as an OnActivate message, as OnNotificationClicked does.
            // DontRequireReceiver means nothing fails when no component handles the message.
            notificationCheckBox.SendMessage("OnActivate",notificationCheckBox.isChecked, SendMessageOptions.DontRequireReceiver);
		}
		
		if(gameSpeedCheckBox){
			// Checked means a speed of 1 or less. OnGameSpeedChecked maps checked to 1 and
			// unchecked to 4, so the box and the speed agree in both directions.
			gameSpeedCheckBox.isChecked =  GameSpeedController.Instance.GetInGameSpeed() <= 1f ;
		}

        if(LevelLock)
        {
            // The lock overlay stays visible below level 5, which is the threshold stated in
            // ExplainWhySpeedIsLocked.
            LevelLock.SetActive(PlayerLevelManager.Instance.GetCurrentLevel() < 5);
        }

	}

    /// <summary>
    /// Runs every frame while willShow is set, so the cloud label follows
    /// CloudSaveManager.isAuthenticated even when authentication finishes after CloudButtonClicked
    /// returns.
    /// </summary>
    void Update()
    {
        if(!willShow)
        {
            return;
        }
        cloudWidget.SetActive(true);

        if (!CloudSaveManager.isAuthenticated)
        {
            cloudWidgetLabel.text = "CONNECT TO GOOGLE+";
        }
        else
        {
            cloudWidgetLabel.text = "LOGOUT FROM GOOGLE+";
        }
    }

    public void RefreshLogin()
    {
        if (!willShow)
        {
            return;
        }

        Debug.Log("NewOptionsPanel - refreshing options panel");
        // Cleared on every call. It becomes true again only with network access, a non-null
        // current user and a Facebook connection reported by SocialManager.
        _isLogoutMode = false;
        
        if (!NewMainMenu.instance.IsNetworkAvail())
        {
            // With no network the whole account widget is hidden, so the Facebook button cannot be
            // reached.
            accountWidget.SetActive(false);
        }
        else
        {
            accountWidget.SetActive(true);
            fbButtonLabel.text = "CONNECT TO FACEBOOK";
            
            if (BSUserManager.Instance.CurrentUser != null)
            {
                Debug.Log("Current user not null, check if they're a facebook user: " + BSUserManager.Instance.CurrentUser.IsFacebookUser() + 
                    ", and socialManager is connected: " + SocialManager.instance.IsConnectedToFB());
                if (SocialManager.instance.IsConnectedToFB())
                {
                    fbButtonLabel.text = "LOGOUT FROM FACEBOOK";
                    _isLogoutMode = true;
                }
            }
            else
            {
                Debug.Log("Current user still reporting as null, FB login will still show!");
            }
        }
    }



    public void OnCloseClicked()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string> ();
        // Each volume is reduced to a band label before logging. For example, a music volume of 35
        // is sent as "30-40".
        parameters.Add("musicVolume", VolumeBucket(SoundManager.GetInstance.GetMusicVol()));
        parameters.Add("sfxVolume", VolumeBucket(SoundManager.GetInstance.GetGuiSoundVol()));
        StatsTracking.logEvent ("optionsScreen", parameters);
        NewMainMenu.instance.Show(false);
        this.Hide();
    }
	
	public void OnNotificationClicked(bool isChecked){
        // Stored as 1 or 0, and 0 is the only value RefreshPreferences treats as disabled.
        KeychainPrefs.SetInt("LocalNotify", isChecked ? 1 : 0);

        notificationCheckBox.SendMessage ("OnActivate", isChecked, SendMessageOptions.DontRequireReceiver);
    }

    public void ExplainWhySpeedIsLocked()
    {
        NewGenericDialog.instance.ShowOk("Locked", "You need to reach level 5 to unlock Speed Mode", "okay", null);
    }

    public void OnGameSpeedChecked(bool isChecked)
    {   
        // Checked selects speed 1 and unchecked selects speed 4, which matches the test in
        // RefreshPreferences.
        GameSpeedController.Instance.UpdateInGameSpeed(isChecked ? 1f : 4f, false);
		gameSpeedCheckBox.SendMessage ("OnActivate", isChecked, SendMessageOptions.DontRequireReceiver);
	}
	
	public void OnSoundScrollBarChange(float NewValue ){
		// The slider position is multiplied by the manager's volumeScalingFactor before it is
		// applied.
		SoundManager.GetInstance.SetSoundVol(NewValue * SoundManager.GetInstance.volumeScalingFactor);
	}
	
	public void OnMusicScrollBarChange(float NewValue ){
		SoundManager.GetInstance.SetMusicVol(NewValue* SoundManager.GetInstance.volumeScalingFactor);
	}
	
	public void SliderSound(){
		
	}


    /// <summary>
    /// Toggles cloud authentication. The label text is not set here; Update picks up the new state.
    /// </summary>
    public void CloudButtonClicked()
    {
        cloudWidget.SetActive(true);

        if (!CloudSaveManager.isAuthenticated)
        {
            CloudSaveManager.Authenticate();
        }
        else
        {
            CloudSaveManager.Logout();
        }
    }

    public void FacebookButtonClicked()
    {
        if (!NewMainMenu.instance.IsNetworkAvail())
        {
            NewGenericDialog.instance.ShowOk("Not Connected", "You need internet to connect to facebook.", "OK", null);
        }
        else
        {            

            // Uses the mode from the last RefreshLogin call, so the choice follows what the button
            // label showed.
            if (_isLogoutMode)
            {
               OnLogoutClicked();
            }
            else
            {
                Debug.Log("NewOptionsPanel - user null and/or not already facebook user, call NewFacebookHandler.LoginToFacebook");
                SocialManager.instance.DoFacebookLogin();
            }
        }
    }

    /// <summary>
    /// Called through SocialManager.OnFbLoginSucceeded and ignored while the panel is hidden.
    /// Facebook data is fetched only when there is no current user or the current user is not yet a
    /// Facebook user.
    /// </summary>
    private void OnFbLoggedIn()
    {
        if (!willShow)
        {
            return;
        }
        Debug.Log("NewOptionsPanel - facebook login succeeded, check if we need to create/link to BSUser account");
        if (BSUserManager.Instance.CurrentUser == null || !BSUserManager.Instance.CurrentUser.IsFacebookUser())
        {
            Debug.Log("NewOptionsPanel - OnFbLoggedIn, BSUser not already fb user, call NewFacebookHandler.instance.LoginToFacebook");
            NewFacebookHandler.instance.GetFacebookData();
        }
        else
        {
            Debug.Log("NewOptionsPanel - OnFbLoggedIn, but BSUser already fb user");
        }
    }

    /// <summary>
    /// Does nothing when offline. Facebook is disconnected only when SocialManager reports a
    /// connection, but the BSUser logout, the confirmation dialog and the return to the main menu
    /// happen in every online case.
    /// </summary>
    public void OnLogoutClicked()
    {
        if(!NewMainMenu.instance.IsNetworkAvail())
        {
            return;
        }
        RefreshLogin();

        if (SocialManager.instance.IsConnectedToFB())
        {
            SocialManager.instance.DoFacebookLogout();
        }

        BSUserManager.Instance.Logout();
        
        NewGenericDialog.instance.ShowOk("Success", "You have been logged out.", "OK", null);
        Hide();
        NewMainMenu.instance.Show(false);
    }

    public void OnLogout()
    {

        Debug.Log("============= NewOptionsPanel - OnLogout");
    }

    /// <summary>
    /// Each band includes its lower bound and excludes its upper bound. For example, 9.9 gives
    /// "1-10" and 10 gives "10-20". Values from 0.1 up to 10 share "1-10", and anything at or above
    /// 90, including values over 100, gives "90-100".
    /// </summary>
    private string VolumeBucket(float volumeValue)
    {
        if(volumeValue < .1f)
        {
            return "0";
        }
        else if(volumeValue < 10f)
        {
            return "1-10";
        }
        else if(volumeValue < 20f)
        {
            return "10-20";
        }
        else if(volumeValue < 30f)
        {
            return "20-30";
        }
        else if(volumeValue < 40f)
        {
            return "30-40";
        }
        else if(volumeValue < 50f)
        {
            return "40-50";
        }
        else if(volumeValue < 60f)
        {
            return "50-60";
        }
        else if(volumeValue < 70f)
        {
            return "60-70";
        }
        else if(volumeValue < 80f)
        {
            return "70-80";
        }
        else if(volumeValue < 90f)
        {
            return "80-90";
        }
        else
        {
            return "90-100";
        }
    }
}

/*
 * Runs the options screen. On each enable it restores the sound and music sliders from
 * KeychainPrefs, and each slider change is sent scaled to SoundManager and saved unscaled back to
 * KeychainPrefs. It also shows or hides the music credits popup and an account widget, and handles
 * Facebook login and logout. Start copies two entries of the "default" scenario list into input
 * fields, and UpdateWin parses them back into that list. Closing logs the current volumes as
 * bucket strings and returns through MenuManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiMenuOptions : UIPanelHelper {
    public UICheckbox notificationCheckBox;
    public UIFixedSpriteScrollBar soundSlider;
    public UIFixedSpriteScrollBar musicSlider;
    public UIWidgetHelper musicCreditsPopup;
    public UIWidgetHelper accountWidget;

    public UIInput resourceInput;
    public UIInput towerInput;

    private SoundManager soundManager;

	// Use this for initialization
	void Start () {
        // Cached here; OnCloseClicked and both slider callbacks use it and depend on Start having
        // run.
        soundManager = SoundManager.GetInstance;

        List<int> listWinValues = GameScenarioManager.GetValuesForScenario("default");

                    // The scenario list needs at least 21 entries, or indexing throws.
                    resourceInput.text  =  listWinValues[20].ToString();
                    towerInput.text = listWinValues[18].ToString();
	}

    void UpdateWin()
    {
        List<int> listWinValues = GameScenarioManager.GetValuesForScenario("default");

        // int.Parse throws FormatException if an input field holds anything that is not a whole
        // number.
        listWinValues[20] = int.Parse(resourceInput.text);
        listWinValues[18] = int.Parse(towerInput.text);
    }

    public void refreshPreferences()
    {
        if (soundSlider && KeychainPrefs.HasKey(SoundManager.SOUND_PARAM))
            soundSlider.scrollValue = KeychainPrefs.GetFloat(SoundManager.SOUND_PARAM);

        if (musicSlider && KeychainPrefs.HasKey(SoundManager.MUSIC_PARAM))
            musicSlider.scrollValue = KeychainPrefs.GetFloat(SoundManager.MUSIC_PARAM);

        // Resends the checkbox's current state as OnActivate; DontRequireReceiver avoids an error
        // when nothing handles it.
        if (notificationCheckBox)
            notificationCheckBox.SendMessage("OnActivate", notificationCheckBox.isChecked, SendMessageOptions.DontRequireReceiver);
    }
	
	// Update is called once per frame
	void Update () {
	}

    protected override void OnEnable() {
		base.OnEnable();
        // A key that was never saved leaves its slider at its current value.
        if (soundSlider && KeychainPrefs.HasKey(SoundManager.SOUND_PARAM))
		    soundSlider.scrollValue = KeychainPrefs.GetFloat(SoundManager.SOUND_PARAM);

        if (musicSlider && KeychainPrefs.HasKey(SoundManager.MUSIC_PARAM))
		    musicSlider.scrollValue = KeychainPrefs.GetFloat(SoundManager.MUSIC_PARAM);

        musicCreditsPopup.ControlVisible = false;
        musicCreditsPopup.ActivateChildren(false);

        // Stays false when there is no current user, so the account widget is shown to everyone
        // not signed in through Facebook, including users with no account.
        var userIsLoggedIn = false;
        if (BSUserManager.Instance.CurrentUser  != null)
            userIsLoggedIn = BSUserManager.Instance.CurrentUser.IsFacebookUser();

        accountWidget.ControlVisible = !userIsLoggedIn;
        accountWidget.ActivateChildren(!userIsLoggedIn);
    }


	// handle close clicked
	public void OnCloseClicked() {

        Dictionary<string, string> options = new Dictionary<string, string>();
        // The values logged here come from SoundManager, which holds the slider value times
        // volumeScalingFactor.
        options.Add("musicVolume", VolumeBucket(soundManager.GetMusicVol()));
        options.Add("sfxVolume", VolumeBucket(soundManager.GetGuiSoundVol()));
        StatsTracking.logEvent("optionsScreen", options);

		MenuManager.Instance.GoBack();
	}

    public void OnNotificationClicked(bool isChecked)
    {
		GameHud.GetInstance.PlayButtonSound();

        notificationCheckBox.SendMessage("OnActivate", isChecked, SendMessageOptions.DontRequireReceiver);
    }

    public void OnSoundScrollBarChange(float NewValue)
    {
        // The saved value is the raw slider position, so reloading restores the slider; for
        // example, with a scaling factor of 100, a slider at 0.5 sets volume 50 and saves 0.5.
        soundManager.SetSoundVol(NewValue * soundManager.volumeScalingFactor);
        KeychainPrefs.SetFloat(SoundManager.SOUND_PARAM, NewValue);
    }

    public void OnMusicScrollBarChange(float NewValue)
    {
        soundManager.SetMusicVol(NewValue * soundManager.volumeScalingFactor);
        KeychainPrefs.SetFloat(SoundManager.MUSIC_PARAM, NewValue);
    }

    public void OnFacebookLogin()
    {
		GameHud.GetInstance.PlayButtonSound();
        BSUserManager.Instance.Logout();
        MenuManager.Instance.OpenLoginMenu(MenuManager.LoginType.Facebook, null);
    }

    public void MusicCreditsClicked()
    {
		GameHud.GetInstance.PlayButtonSound();

        musicCreditsPopup.ControlVisible = true;
        musicCreditsPopup.ActivateChildren(true);
    }

    public void CloseMusicCredits()
    {
		GameHud.GetInstance.PlayButtonSound();

        musicCreditsPopup.ControlVisible = false;
        musicCreditsPopup.ActivateChildren(false);
    }

    public void OnLogoutClicked()
    {
		// When offline, logout does nothing, not even the button sound.
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;
			
		GameHud.GetInstance.PlayButtonSound();

		// if have FB come out, perform logout action
        if(SocialManager.instance.IsConnectedToFB())
		    SocialManager.instance.DoFacebookLogout(null);

        BSUserManager.Instance.Logout();

        GameHud.GetInstance.dialog.ShowOk("Success", "You have been logged out.", "OKAY", null);
    }

    /// <summary>
    /// Ranges are half-open with the lower bound included: 0.05 gives "0", 0.5 gives "1-10",
    /// exactly 10 gives "10-20", and 90 or anything above, including values over 100, gives
    /// "90-100".
    /// </summary>
    private string VolumeBucket(float volumeValue)
    {
        if (volumeValue < 0.1f)
            return "0";

        else if (volumeValue < 10f)
            return "1-10";

        else if (volumeValue < 20f)
            return "10-20";

        else if (volumeValue < 30f)
            return "20-30";

        else if (volumeValue < 40f)
            return "30-40";

        else if (volumeValue < 50f)
            return "40-50";

        else if (volumeValue < 60f)
            return "50-60";

        else if (volumeValue < 70f)
            return "60-70";

        else if (volumeValue < 80f)
            return "70-80";

        else if (volumeValue < 90f)
            return "80-90";

        else
            return "90-100";
    }
}

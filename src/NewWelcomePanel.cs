/*
 * Entry panel offering email, Facebook and guest sign-in. Show and Hide subscribe and unsubscribe
 * the user-manager events that drive UpdateState, which toggles the shared load panel or shows an
 * error. Facebook login either uses an existing connection or subscribes handlers that remove
 * themselves after the first result. A logged-in update or Facebook success closes the login
 * panels and opens the async game menu. Guest entry runs guestClickedCallback when set, otherwise
 * it registers a guest.
 */
using UnityEngine;
using System;
public class NewWelcomePanel : NewPanelParent {

	public static NewWelcomePanel instance;
	public System.Action guestClickedCallback;
	string errorMessage;
	bool loading;
	public GameObject guestButton;

	public UISlicedSprite panelBg;
	/// <summary>
	/// Captured in Awake so Show can restore the background after shrinking it.
	/// </summary>
	Vector3 origPanelBgSize;

	protected void Awake () {
		instance = this;
		base.Awake();
		origPanelBgSize = panelBg.transform.localScale;
	}

	public void NoShowFbLogin()
	{
		// Debug builds show this panel with the guest button hidden. Other builds go straight to
		// Facebook login, subscribing only user-updated and login-error without Show.
		if(Debug.isDebugBuild)
		{
			Show(true);
		}
		else
		{
			BSUserManager.OnCurrentUserUpdated += UserUpdated;
			BSUserManager.OnLoginError += LoginError;
			OnFacebookClicked();
		}
	}

	public void Show(bool hideGuest = false)
	{
		if(hideGuest)
		{
			guestButton.SetActive(false);
			// Lowers the background's y scale by 200 while the guest button is hidden, e.g. 600
			// becomes 400.
			panelBg.transform.localScale = origPanelBgSize + new Vector3(0, -200, 0);
		}
		else
		{
			guestButton.SetActive(true);
			panelBg.transform.localScale = origPanelBgSize;
		}
		UpdateState(BSUserManager.Instance.IsWorking, null);
		// Each Show adds these handlers again, so Show must be paired with Hide.
		BSUserManager.OnCurrentUserUpdated += UserUpdated;
		BSUserManager.OnLoginError += LoginError;
		BSUserManager.OnWorkingStatusChanged += WorkingStatusChanged;
		base.Show(false);
	}
	public void Hide()
	{
		BSUserManager.OnCurrentUserUpdated -= UserUpdated;
		BSUserManager.OnLoginError -= LoginError;
		BSUserManager.OnWorkingStatusChanged -= WorkingStatusChanged;
		base.Hide();
	}
	public void UpdateState(bool newLoading, string newErrorMessage)
	{
		Debug.Log("NewWelcomePanel - UpdateState called with error message: " + newErrorMessage);
		errorMessage = newErrorMessage ?? string.Empty;
		if(errorMessage != string.Empty)
		{
			// Any error containing "update", in any case, gets an Update button instead of OK.
			if(errorMessage.ToLower().Contains("update"))
			{
				NewGenericDialog.instance.ShowOk("Error!", errorMessage, "Update", 
					delegate{
						// Store URL read from fetched settings under StoreURLs and the app
						// platform, defaulting to an empty string.
						string url = FetchSettings.GetInstance.GetSetting<string>(string.Empty, new string[]{"StoreURLs", GameConstants.app_platform});
						Application.OpenURL(url);
					});
			}
			else
			{
				NewGenericDialog.instance.ShowOk("Error!", errorMessage, "OK");	
			}
		}
		else if(newLoading || loading)
		{
			if(loading && !newLoading)
			{
				NewLoadPanel.instance.Hide();
			}
			if(newLoading)
			{
				NewLoadPanel.instance.Show();
			}
			loading = newLoading;
		}
	}

	public void OnEmailClicked()
	{
		Hide();
		NewLoginPanel.instance.Show();
	}

	public void OnFacebookClicked()
	{
		Debug.Log ("=================== NewWelcomePanel - OnFacebookClicked");
		if (SocialManager.instance.IsConnectedToFB ()) {
			Debug.Log ("=================== NewWelcomePanel - already connected to FB, connect to vs service");
			// On this path no Facebook success or failure handlers are subscribed.
			NewFacebookHandler.instance.GetFacebookData ();
		} else {
			Debug.Log ("=================== NewWelcomePanel - attempt login to FB");
			SocialManager.OnFbLoginSucceeded += OnFbLogin;
			SocialManager.OnFbLoginFailed += OnFbLoginFail;
			SocialManager.instance.DoFacebookLogin (null);
		}
	}

	void OnFbLogin(){
		Debug.Log ("=================== NewWelcomePanel - FB login succeeded, connect to VS service");
		// Both handlers are removed first so each login attempt is handled once.
		SocialManager.OnFbLoginSucceeded -= OnFbLogin;
		SocialManager.OnFbLoginFailed -= OnFbLoginFail;
		
		NewFacebookHandler.instance.GetFacebookData();
		
		NewLoginPanel.instance.Hide();
		NewArenaPanel.instance.Hide ();
		Hide();
		
		NewAsyncGameMenu.instance.Show ();
		
		NewLoadPanel.Off ();
	}

	void OnFbLoginFail(){
		Debug.Log ("=================== NewWelcomePanel - login failed");
		SocialManager.OnFbLoginSucceeded -= OnFbLogin;
		SocialManager.OnFbLoginFailed -= OnFbLoginFail;

		NewGenericDialog.instance.ShowOk ("Login Failed", "Facebook login failed, please try again. If problem persists, check your Settings->Facebook to see if Mines & Magic is enabled", "OK");
		NewLoginPanel.instance.Hide();
		Hide();
		// A failed Facebook login returns to the arena panel and turns the load panel off.
		NewArenaPanel.instance.Show ();
		NewLoadPanel.Off ();
	}

	public void OnGuestClicked()
	{
		if(guestClickedCallback != null)
		{
			guestClickedCallback();
		}
		else
		{
			Hide();
			BSUserManager.Instance.DoGuestRegister();
			// The main menu opens right after the guest registration call, without waiting for a
			// user update.
			NewMainMenu.instance.Show(false);
		}
	}

	public void Close()
	{
		NewArenaPanel.instance.Show();
		Hide();
	}

	void UserUpdated(bool isLoggedIn, BSUser user, bool isRefresh)
	{
		if(!isLoggedIn)
		{
			UpdateState(BSUserManager.Instance.IsWorking, null);
		}
		else
		{
			NewLoginPanel.instance.Hide();
			Hide();
			NewAsyncGameMenu.instance.Show ();
			NewLoadPanel.Off ();
		}
	}
	void LoginError(BSError error)
	{
		// Code 403 gets a fixed wording; every other code shows the server message.
		errorMessage = (error.ErrorCode == 403)? "Failed to login, please try again.": error.Message;
		UpdateState(BSUserManager.Instance.IsWorking, errorMessage);
	}

	void WorkingStatusChanged(bool isWorking)
	{
		UpdateState(BSUserManager.Instance.IsWorking, null);
	}
	
}

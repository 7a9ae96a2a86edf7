/*
 * Lets the player start an asynchronous challenge against a friend by email address, or switch to
 * random matchmaking. StartGame checks the address, stores a short opponent name and resets the
 * game state for an invite before starting the challenge on the async game menu. While a
 * user-lookup service is held, RefreshView keeps the loading overlay on, and the lookup callbacks
 * either start the challenge or offer an email invite through the device's mail client.
 */
using UnityEngine;

public class NewEmailInvitePanel : NewPanelParent
{
	public static NewEmailInvitePanel instance;
	
	public UIInput emailInput;
	public UILabel playerLabel;
	
	private bool loading;
	
	private BSGetUserService getUserService;
	
	private string currentEmail;
	
	private void Awake()
	{
		instance = this;
	}

	public void Show(NewPanelParent fromPanel)
	{
		base.Show(fromPanel);
		string playerName = "Player 1";
		if (BSUserManager.Instance.CurrentUser != null)
		{
			playerName = BSUserManager.Instance.CurrentUser.Name;
		}
		playerLabel.text = playerName;
	}

	public void UpdateState(bool newLoading)
	{
		loading = newLoading;
		if (loading)
		{
			NewLoadPanel.On("Loading...");
		}
		else
		{
			NewLoadPanel.Off();
		}
	}
	
	public void OnStartGameClicked()
	{
		StartGame(emailInput.text);
	}
	
	public void OnRandomGameClicked()
	{
		StartRandom();
	}
	
	public void StartGame(string userEmail)
	{
		currentEmail = null;
		if (!EmailValidator.Validate(userEmail))
		{
			NewGenericDialog.instance.ShowOk("Invalid Email", "Please enter a valid email address.", string.Empty, delegate
			{
				return;
			});
			return;
		}
		string myEmail = BSUserManager.Instance.CurrentUser != null ? BSUserManager.Instance.CurrentUser.UserUniq : null;
		// This compares the address with the signed-in user's unique identifier. With no signed-in
		// user myEmail is null, so the check passes for any non-null address.
		if (myEmail == userEmail)
		{
			NewGenericDialog.instance.ShowOk("Sorry", "Sorry, you cannot challenge yourself.", string.Empty, delegate
			{
				return;
			});
			return;
		}
		StatsTracking.logEvent("emailFriendGameStarted");
		BSUser user = BSUser.PartialUser(null, null, userEmail, null);
		// The opponent name is the part before '@', cut to at most 13 characters. For an address
		// whose '@' is at index 15, only the first 13 characters are stored; an address starting
		// with '@' stores no name.
		int index = userEmail.IndexOf("@");
		if (index > 0)
		{
			if (index > 13)
			{
				index = 13;
			}
			KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_NAME, userEmail.Substring(0, index));
		}
		GameState.ResetForInvite(user);
		StartCoroutine(NewAsyncGameMenu.instance.StartChallenge(false));
	}

	public void StartRandom()
	{
		Hide();
		NewMatchMakingHandler.instance.StartMatchmaking();
	}
	
	public void SendEmailInvite(string email)
	{
		string address = string.Empty;
		if (email != null)
		{
			// EscapeURL encodes spaces as '+', which a mailto link would show literally, so each
			// '+' is rewritten as %20.
			address = WWW.EscapeURL(email).Replace("+", "%20");
		}
		string subject = WWW.EscapeURL("Snow Surfers Beta Invite").Replace("+", "%20");
		string body = WWW.EscapeURL("Check out the Snow Surfer's beta! Android download link: http://beta-download.example/android").Replace("+", "%20");
		string mailto = string.Format("mailto:{0}?subject={1}&body={2}", address, subject, body);
		Application.OpenURL(mailto);
	}
	
	private void RefreshView()
	{
		// The overlay stays on for as long as a lookup service is held; both callbacks null the
		// field before calling this.
		UpdateState(getUserService != null);
	}
	
	private void ObserveGetUserService()
	{
		if (!getUserService)
		{
			return;
		}
		getUserService.OnGetUserSuccess = new BSGetUserService.GetUserSuccess(GetUserSuccess);
		getUserService.OnGetUserFailure = new BSGetUserService.GetUserFailure(GetUserFailure);
	}
	
	private void UnobserveGetUserService()
	{
		if (!getUserService)
		{
			return;
		}
		// Removing a newly created delegate works because delegates compare equal by target and
		// method, so this takes off the handler added in ObserveGetUserService.
		getUserService.OnGetUserSuccess = (BSGetUserService.GetUserSuccess)System.Delegate.Remove(getUserService.OnGetUserSuccess, new BSGetUserService.GetUserSuccess(GetUserSuccess));
		getUserService.OnGetUserFailure = (BSGetUserService.GetUserFailure)System.Delegate.Remove(getUserService.OnGetUserFailure, new BSGetUserService.GetUserFailure(GetUserFailure));
	}
	
	private void GetUserSuccess(BSUser user)
	{
		getUserService = null;
		RefreshView();
		GameState.ResetForInvite(user);
		StartCoroutine(NewAsyncGameMenu.instance.StartChallenge(false));
	}
	
	private void GetUserFailure(BSError error)
	{
		// An unknown user (application error with code 400) gets a yes/no prompt whose yes sends
		// an invite to currentEmail; any other error only shows a message.
		if (IsUnknownUserError(error))
		{
			NewGenericDialog.instance.ShowYesNo("User Not Found", GetErrorMessage(error), string.Empty, string.Empty, delegate
			{
				SendEmailInvite(currentEmail);
			}, delegate
			{
				return;
			});
		}
		else
		{
			NewGenericDialog.instance.ShowOk("Error", GetErrorMessage(error), string.Empty, delegate
			{
				return;
			});
		}
		getUserService = null;
		RefreshView();
	}

	bool IsUnknownUserError(BSError error)
	{
		return error.Type == BSError.ErrorType.Application && error.ErrorCode == 400;
	}

	string GetErrorMessage(BSError error)
	{
		if (error.Type == BSError.ErrorType.Connection)
		{
			return "Unable to connect to server, please check your connection and try again.";
		}
		if (IsUnknownUserError(error))
		{
			return "User not found, would you like to email them an invite?";
		}
		return "An unknown error has occurred, please try again in a few minutes.";
	}

	public void GoBack()
	{
		Hide();
		NewAsyncGameMenu.instance.Show();
	}
}

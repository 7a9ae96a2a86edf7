using UnityEngine;
/// <summary>
/// Password panel for an already known email. Login passes the lowercased password to
/// passwordEnteredCallback. Forgot adds a password-reset service component. Show subscribes to
/// user-manager events and Hide removes them, also cancelling and detaching a pending reset. Every
/// event funnels into UpdateState, where loading is true while the user manager works or a reset is
/// pending. A logged-in update closes this panel and the arena panel and opens the async game menu.
/// </summary>
public class NewPasswordPanel : NewPanelParent{

	public static NewPasswordPanel instance;
	public UILabel emailLabel;
	public UIInput passwordInput;
	string errorMessage;
	/// <summary>
	/// Last loading state pushed to the load panel, so the panel is shown or hidden only on a
	/// change.
	/// </summary>
	bool loading;

	BSResetPasswordService passwordResetService;

	public string emailAddress;
	public BSUserManager.PasswordResponseDelegate passwordEnteredCallback;
	
	void Awake () {
		instance = this;
		base.Awake();
	}
	public void Show()
	{
		base.Show(false);
		passwordInput.text = string.Empty;
		errorMessage = null;
		UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, null);
		// Each Show adds these handlers again, so every Show needs a matching Hide or handlers
		// stack.
		BSUserManager.OnCurrentUserUpdated += UserUpdated;
		BSUserManager.OnLoginError += LoginError;
		BSUserManager.OnWorkingStatusChanged += WorkingStatusChanged;
	}
	public void Hide()
	{
		base.Hide();
		BSUserManager.OnCurrentUserUpdated -= UserUpdated;
		BSUserManager.OnLoginError -= LoginError;
		BSUserManager.OnWorkingStatusChanged -= WorkingStatusChanged;
		if(passwordResetService != null)
		{
			passwordResetService.OnResetPasswordSuccess -= ResetPasswordSuccess;
			passwordResetService.OnResetPasswordFailure -= ResetPasswordFailure;
			passwordResetService.Cancel();
			passwordResetService = null;
		}
	}
	public void UpdateState(string userEmail, bool newLoading, string newErrorMessage)
	{
		emailLabel.text = userEmail ?? string.Empty;
		errorMessage = newErrorMessage ?? string.Empty;
		// An error takes priority, so loading keeps its previous value for this call.
		if(errorMessage != string.Empty)
		{
			NewGenericDialog.instance.ShowOk("Error!",errorMessage, "OK");
		}
		else if(newLoading || loading)
		{
			// For example, loading true and newLoading false hides the load panel, and newLoading
			// true shows it.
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
	public void OnCancelClicked()
	{
		NewLoadPanel.Off ();
		NewArenaPanel.instance.Show();
		Hide();
	}
	public void OnLoginClicked()
	{
		if(string.IsNullOrEmpty(passwordInput.text))
		{
			NewGenericDialog.instance.ShowOk("Oops", "Please enter your password.", string.Empty, delegate{return;});
		}
		else
		{
			errorMessage = null;
			// The callback only ever receives the lowercased text.
			passwordEnteredCallback(passwordInput.text.ToLower());
		}
	}
	public void OnForgotClicked()
	{
		// Needs an email, and allows only one reset at a time.
		if(string.IsNullOrEmpty(emailAddress) || passwordResetService != null)
		{
			return;
		}
		passwordResetService = gameObject.AddComponent<BSResetPasswordService>();
		passwordResetService.OnResetPasswordSuccess += ResetPasswordSuccess;
		passwordResetService.OnResetPasswordFailure += ResetPasswordFailure;
		passwordResetService.ResetPassword(emailAddress);
		// passwordResetService is now non-null, so loading is true until the success or failure
		// handler clears it.
		UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, null);
	}
	void UserUpdated(bool isLoggedIn, BSUser user, bool isRefresh)
	{
		// The load panel is hidden on every user update, before the login check.
		NewLoadPanel.instance.Hide();
		if(!isLoggedIn)
		{
			Debug.Log("NewPasswordPanel - user not logged in, update state");
			UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, null);
		}
		else
		{
			Debug.Log("NewPasswordPanel - user IS logged in, go to main menu");
			Hide();
			NewArenaPanel.instance.Hide();
			NewAsyncGameMenu.instance.Show();
		}
	}
	void LoginError(BSError error)
	{
		// Code 403 gets a fixed wording; every other code shows the server message.
		errorMessage = (error.ErrorCode == 403)? "Incorrect password. Please try again.": error.Message;
		UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, errorMessage);
	}
	void WorkingStatusChanged(bool isWorking)
	{
		UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, null);
	}
	void ResetPasswordSuccess()
	{
		NewGenericDialog.instance.ShowOk("Email Sent", "An email has been sent to "+emailAddress+" with instructions to reset your password.", string.Empty, delegate{return;});
		// Cleared before UpdateState so the pending-reset part of loading drops to false.
		passwordResetService = null;
		UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, null);
	}
	void ResetPasswordFailure(BSError error)
	{
		NewGenericDialog.instance.ShowOk("Error", "Failed to reset password. Please check your internet connection and try again in a few minutes", string.Empty, delegate{return;});
		passwordResetService = null;
		UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, null);
	}
}

/*
 * Lets a player sign in by email or Facebook, then moves to the async game menu once a user is
 * logged in. Show subscribes four BSUserManager events and Hide removes them, so results only
 * arrive while the panel is open. UpdateState mirrors the manager's working flag onto the shared
 * load panel.
 */
using com.garlero.social;
using UnityEngine;

public class NewLoginPanel : NewPanelParent
{
	public static NewLoginPanel instance;
	public UIInput emailInput;
    public UIInput nameInput;
	private string email;
    private string errorMessage;
    /// <summary>
    /// Last working flag seen by UpdateState, so the load panel is toggled only when the flag
    /// changes.
    /// </summary>
    private bool loading;

    private void Awake()
    {
        NewLoginPanel.instance = this;
        base.Awake();
    }

    /// <summary>
    /// With a non-empty error, nothing else happens and loading is not updated. Otherwise, for
    /// example, loading true and newLoading false hides the load panel and stores false, while both
    /// false does nothing.
    /// </summary>
    public void UpdateState(bool newLoading, string newErrorMessage)
	{
		this.errorMessage = (newErrorMessage ?? string.Empty);
		if (this.errorMessage != string.Empty)
		{
		}
		else if (newLoading || this.loading)
		{
			if (this.loading && !newLoading)
			{
				NewLoadPanel.instance.Hide();
			}
			if (newLoading)
			{
				NewLoadPanel.instance.Show();
			}
			this.loading = newLoading;
		}
	}

	/// <summary>
	/// A null argument leaves its field's current text unchanged.
	/// </summary>
	public void PrefillInput(string email, string name)
	{
		if (email != null)
		{
			this.emailInput.text = email;
		}
		if (name != null)
		{
            this.nameInput.text = name;
		}
	}

	public void OnCloseClicked()
	{
        NewLoadPanel.Off();
        NewArenaPanel.instance.Show();
        NewAsyncGameMenu.instance.Hide();
		this.Hide();
	}

    public void OnLoginClicked()
	{
        DoLogin(emailInput.text, nameInput.text);
	}

	public void OnFacebookClicked()
	{
        DoFacebookLogin();
    }

	public void Show()
	{
		this.UpdateState(BSUserManager.Instance.IsWorking, null);
		BSUserManager.OnCurrentUserUpdated += UserUpdated;
		BSUserManager.OnLoginError += LoginError;
		BSUserManager.OnWorkingStatusChanged += WorkingStatusChanged;
        Debug.LogError("NewLoginPanel - Registering OnRequestPassword listener");
        BSUserManager.OnRequestPassword += PasswordRequested;
		string text;
		string text2;
		string text3;
		// Prefills only when a cached email exists and contains "@"; the third out value fills the
		// name field, and the second is not used here.
		if (BSUserManager.Instance.TryGetCachedEmailPassword(out text, out text2, out text3) && text != null && text.Contains("@"))
		{
			this.PrefillInput(text, text3);
		}
        Show(false);
    }

	public void Hide()
	{
		BSUserManager.OnCurrentUserUpdated -= UserUpdated;
		BSUserManager.OnLoginError -= LoginError;
		BSUserManager.OnWorkingStatusChanged -= WorkingStatusChanged;
		BSUserManager.OnRequestPassword -= PasswordRequested;
		base.Hide();
	}

	public void DoLogin(string email, string userName)
	{
        if (!EmailValidator.Validate(email))
		{
            NewGenericDialog.instance.ShowOk("Invalid Email", "Please enter a valid email address.", string.Empty, delegate
			{
			}, false, false, false);
			return;
		}
        // A blank name is sent to DoRegister as null.
        if(string.IsNullOrEmpty(userName))
        {
            userName = null;
        }
        
        // The outcome comes back through the events subscribed in Show, not from this call.
        BSUserManager.Instance.DoRegister(email, userName, null);

        // Logged as soon as the request starts, before any result is known.
        StatsTracking.logEvent("Email Connected");
        StatsTracking.CommitLogTransaction();
    }

    public void DoFacebookLogin()
    {
        // Hidden again by LoginError or by UserUpdated when the user is logged in.
        NewLoadPanel.On("Contacting Facebook...");

        SocialManager.instance.DoFacebookLogin(null);

        StatsTracking.logEvent("Facebook Connected");
        StatsTracking.CommitLogTransaction();
    }

    public void Close()
	{
        NewArenaPanel.instance.Show();
        this.Hide();
    }

	private void UserUpdated(bool isLoggedIn, BSUser user, bool isRefresh)
	{
		if (!isLoggedIn)
		{
            Debug.Log("NewLoginPanel - user NOT logged in, go to main menu");
            this.UpdateState(BSUserManager.Instance.IsWorking, this.errorMessage);
		}
		else
		{
			Debug.Log("NewLoginPanel - user IS logged in, go to main menu");

			// Hide unsubscribes this panel before the game menu refreshes and shows.
			NewLoadPanel.Off();
            this.Hide();
            NewArenaPanel.instance.Hide();

			NewAsyncGameMenu.instance.OnRefreshClicked();
			NewAsyncGameMenu.instance.Show();
		}
	}

	private void LoginError(BSError error)
	{
        NewLoadPanel.Off();
        // Setting errorMessage makes UpdateState leave loading alone; clearing it afterwards lets
        // later working-status changes update the state again.
        this.errorMessage = error.Message;
		this.UpdateState(BSUserManager.Instance.IsWorking, this.errorMessage);
		this.errorMessage = null;
        // An application error with code 400 gets the invalid-email dialog; any other error shows
        // its message or a fallback text.
        if (error.Type == BSError.ErrorType.Application && error.ErrorCode == 400)
		{
            NewGenericDialog.instance.ShowOk("Invalid Email", "Please enter a valid email address.", string.Empty, delegate
			{
			}, false, false, false);
			return;
		}
		else
		{
            NewGenericDialog.instance.ShowOk("Error", error.Message ?? "An unknown error has occurred, please try again in a few minutes.", string.Empty, delegate
			{
			}, false, false, false);
		}
	}

	private void WorkingStatusChanged(bool isWorking)
	{
		this.UpdateState(BSUserManager.Instance.IsWorking, this.errorMessage);
	}

	private void PasswordRequested(string userEmail, BSUserManager.PasswordResponseDelegate callback)
	{
        Debug.LogError("NewLoginPanel - received OnRequestPassword call");
        NewPasswordPanel.instance.emailAddress = userEmail;
        NewPasswordPanel.instance.passwordEnteredCallback = callback;
        NewPasswordPanel.instance.Show();
        // Hide removes every handler, this one included, while the password panel holds the
        // callback.
        Hide();
    }
}

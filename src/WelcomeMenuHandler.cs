/*
 * Login screen handler. Activate clears any earlier error, shows the view with the user manager's
 * busy flag, subscribes to its user, login-error and working-status events, and may start Facebook
 * or email login at once depending on startLoginType. Deactivate hides the view and unsubscribes,
 * so each Activate must be matched by one Deactivate or the handlers are attached more than once.
 * Every event refreshes the view with the current busy flag and the last stored error message.
 */
using UnityEngine;

public abstract class WelcomeMenuView : UIPanelHelper
{
	public abstract void SetHandler(WelcomeMenuHandler handler);
	
	public abstract void UpdateState(bool loading, string errorMessage);
}
	

public class WelcomeMenuHandler : MonoBehaviour, IMenuHandler 
{
	public WelcomeMenuView view;
	public MenuManager.LoginType startLoginType;

	
	public System.Action guestClickedCallback = null;
	private string currentErrorMessage = null;
	private bool loading = false;
	
	#region IMenuHandler
	public bool ShowBanners { get { return false; } }
	public bool CanUseBackButton { get { return false; } }
	public bool AddToMenuStack { get { return true; } }
	#endregion

	void Awake()
	{
		view.SetHandler(this);
		gameObject.SetActive(false);
	}
	
	public void Activate()
	{
		Debug.Log("Show Welcome menu");
		currentErrorMessage = null;
		view.UpdateState(BSUserManager.Instance.IsWorking, null);
		view.Show();
		
		BSUserManager.OnCurrentUserUpdated += UserUpdated;
		BSUserManager.OnLoginError += LoginError;
		BSUserManager.OnWorkingStatusChanged += WorkingStatusChanged;
				
		if (startLoginType == MenuManager.LoginType.Facebook)
			DoFacebookLogin();
		else if (startLoginType == MenuManager.LoginType.Email)
			DoEmailLogin();
	}
	
	public void Deactivate()
	{
		view.Hide();
		
		BSUserManager.OnCurrentUserUpdated -= UserUpdated;
		BSUserManager.OnLoginError -= LoginError;
		BSUserManager.OnWorkingStatusChanged -= WorkingStatusChanged;
	}
	
	// Actions
	public void DoFacebookLogin()
	{
		// When Facebook is already connected, the login request is skipped and the menu manager is
		// told directly.
		if(SocialManager.instance.IsConnectedToFB())
			MenuManager.Instance.LoggedIntoFacebook();
		else
			SocialManager.instance.DoFacebookLogin(null);
	}

	public void DoEmailLogin()
	{
		MenuManager.Instance.OpenEmailLoginMenu();
	}


	public void DoGuestLogin()
	{
		// A set guestClickedCallback replaces the default guest registration entirely.
		if (guestClickedCallback != null)
			guestClickedCallback();
		else
			BSUserManager.Instance.DoGuestRegister();
	}

	public void ExitForPassNPlay() {
		MenuManager.Instance.OpenGameList();
	}

	private void UserUpdated(bool isLoggedIn, BSUser user, bool isRefresh)
	{
		// Only logged-out updates refresh the view; a successful login changes nothing here.
		if (!isLoggedIn)
			view.UpdateState(BSUserManager.Instance.IsWorking, currentErrorMessage);
	}
	
	private void LoginError(BSError error)
	{
		// Error code 403 gets a generic retry message; any other code shows the error's own text,
		// e.g. a 500 shows error.Message unchanged.
		currentErrorMessage = (error.ErrorCode == 403) ? "Failed to login, please try again." : error.Message;
		view.UpdateState(BSUserManager.Instance.IsWorking, currentErrorMessage);
	}
	
	private void WorkingStatusChanged(bool isWorking)
	{
		view.UpdateState(BSUserManager.Instance.IsWorking, currentErrorMessage);
	}

}

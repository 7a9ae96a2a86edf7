/*
 * Drives the login screen: LoginMenuView is the abstract view contract, and LoginMenuHandler
 * connects it to BSUserManager. Activate subscribes to the manager's static user, login-error and
 * working-status events, and Deactivate removes the same three; the two must stay balanced, or
 * handlers would fire while the screen is hidden or run twice. Email login validates the address
 * before registering, and Facebook login goes through SocialManager. Each manager event refreshes
 * the view with the working flag and the latest error.
 */
using UnityEngine;

public abstract class LoginMenuView : UIPanelHelper {
	
	public abstract void SetHandler(LoginMenuHandler handler);
	public abstract void UpdateState(bool loading, string errorMessage);
	public abstract void PrefillInput(string email, string name);
}

public class LoginMenuHandler : MonoBehaviour, IMenuHandler {
	public LoginMenuView view;
	
	private string currentErrorMessage;
	private bool loading;
	
	public bool ShowBanners {
		get { return false; }
	}

	public bool CanUseBackButton {
		// Back is blocked while BSUserManager is busy with a request.
		get { return !BSUserManager.Instance.IsWorking; }
	}
	
	public bool AddToMenuStack {
		get { return true; }
	}
	
	private void Awake()
	{
		// SetHandler runs in Awake, before the object is deactivated, so the view holds this
		// handler before any Activate.
		view.SetHandler(this);
		gameObject.SetActive(false);
	}
	
	public void Activate()
	{
		// Reset state
		currentErrorMessage = null;
		view.UpdateState(BSUserManager.Instance.IsWorking, null);
		
		// Show view
		view.Show();
		
		// Listen for login
		BSUserManager.OnCurrentUserUpdated += UserUpdated;
		BSUserManager.OnLoginError += LoginError;
		BSUserManager.OnWorkingStatusChanged += WorkingStatusChanged;

		// Prefill with cached email and name if available
		string email, password, name;
		// Only email and name reach the view; the cached password is read but not shown.
		if(BSUserManager.Instance.TryGetCachedEmailPassword(out email, out password, out name)) {
			view.PrefillInput(email, name);
		}
	}
	
	public void Deactivate()
	{
		// Hide view
		view.Hide();

		// Remove handlers
		BSUserManager.OnCurrentUserUpdated -= UserUpdated;
		BSUserManager.OnLoginError -= LoginError;
		BSUserManager.OnWorkingStatusChanged -= WorkingStatusChanged;
	}
	
	public void DoLogin(string email, string userName)
	{
		if(!EmailValidator.Validate(email))
		{
			GameHud.GetInstance.dialog.ShowOk(
				"Invalid Email",
				"Please enter a valid email address.",
				string.Empty,
				() => {},
				false, 
				false, 
				false);
			return;			
		}
		
		// An empty name becomes null, so DoRegister gets no name instead of an empty string.
		if(string.IsNullOrEmpty(userName)) {
			userName = null;
		}
		
		currentErrorMessage = null;
		BSUserManager.Instance.DoRegister(email, userName, (BSCredentials)null);
		
		// The event is logged as soon as the register request starts, before its result is known.
		StatsTracking.logEvent( "Email Connected" );
		StatsTracking.CommitLogTransaction();
	}
	
	public void DoFacebookLogin()
	{
		SocialManager.instance.DoFacebookLogin( null );
		
		StatsTracking.logEvent( "Facebook Connected" );
		StatsTracking.CommitLogTransaction();
	}
	
	public void ExitForPassNPlay()
	{
		MenuManager.Instance.GoBack();		
	}
	
	private void UserUpdated(bool isLoggedIn, BSUser user, bool isRefresh)
	{
		// Only a logged-out update refreshes the view here; a successful login changes nothing in
		// this handler.
		if(!isLoggedIn) {
			view.UpdateState(BSUserManager.Instance.IsWorking, currentErrorMessage);
		}
	}
	
	private void LoginError(BSError error)
	{
		currentErrorMessage = error.Message;
		view.UpdateState(BSUserManager.Instance.IsWorking, currentErrorMessage);
		
		// An application error with code 400 is treated as a bad email; any other error shows its
		// own message, or a generic one when Message is null.
		if(error.Type == BSError.ErrorType.Application && error.ErrorCode == 400) {
			GameHud.GetInstance.dialog.ShowOk(
				"Invalid Email",
				"Please enter a valid email address.",
				string.Empty,
				() => {},
				false, 
				false, 
				false);
		}
		else {
			GameHud.GetInstance.dialog.ShowOk(
				"Error",
				error.Message ?? "An unknown error has occurred, please try again in a few minutes.",
				string.Empty,
				() => {},
				false, 
				false, 
				false);			
		}
	}
	
	private void WorkingStatusChanged(bool isWorking)
	{
		view.UpdateState(BSUserManager.Instance.IsWorking, currentErrorMessage);
	}
}

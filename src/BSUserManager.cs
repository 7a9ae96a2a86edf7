/*
 * Runs the account lifecycle as one persistent component. Guest, email and social registration all
 * hand off to login. Login success or failure then updates the cached uuid, login type, password
 * and last email credentials kept in KeychainPrefs. Only one create service and one update service
 * are tracked at a time; each callback nulls its field and fires OnWorkingStatusChanged. Outside
 * code can supply credentials through CanAuthenticate and OnRequestPassword, and learns results
 * through the other static delegates. A register that fails because the user exists is retried as
 * a login with the same details, and ratings recorded after login are averaged, sent with the next
 * login, then cleared.
 */
using System;
using System.Collections;
using UnityEngine;

public class BSUserManager : MonoBehaviour
{
	/*
	 * PlayerPrefs keys
	 */
	private const string USER_PLAYER_PREFS_KEY = "BSCurrentUserUuid";
	/// <summary>
	/// Holds the hashed password that goes with the cached uuid; WriteCachedUuid always writes or
	/// removes it together with the uuid.
	/// </summary>
	private const string PASSWORD_PREFS_KEY = "BSCurrentPassword";
	private const string TOKEN_PLAYER_PREFS_KEY = "BSLastKnownToken";
	/// <summary>
	/// The last email credentials use separate keys from the uuid ones, so Logout removes the uuid
	/// but leaves these for TryGetCachedEmailPassword.
	/// </summary>
	private const string LAST_EMAIL_KEY = "BSLastEmail";
	private const string LAST_EMAIL_PASSWORD_KEY = "BSLastEmailPassword";
	private const string LAST_EMAIL_NAME_KEY = "BSLastEmailName";
	/// <summary>
	/// Average and count are a pair; if either key is missing, RecordRating and GetRating treat it
	/// as no ratings yet.
	/// </summary>
	private const string USER_RATING_AVERAGE_KEY = "BSUserRatingAverage";
	private const string USER_RATING_COUNT_KEY = "BSUserRatingCount";

	/*
	 * Login type constants
	 */
	private const string LOGIN_TYPE_PLAYER_PREFS_KEY = "BSLoginType";
	/// <summary>
	/// Stored under LOGIN_TYPE_PLAYER_PREFS_KEY and passed to CanAuthenticate; NONE is the fallback
	/// when nothing is cached.
	/// </summary>
	public const int LOGIN_TYPE_NONE = 0;
	public const int LOGIN_TYPE_USER_UNIQ = 1;
	public const int LOGIN_TYPE_USER_ID = 2;

	/*
	 * Delegates
	 */
	public delegate void PasswordResponseDelegate(string enteredPassword);
	public delegate void PasswordRequestDelegate(string userUniq, PasswordResponseDelegate responseDelegate);
	/// <summary>
	/// Every delegate here starts as a no-op lambda, so it can be invoked without a null check;
	/// DoLogin passes the email as the first argument.
	/// </summary>
	public static PasswordRequestDelegate OnRequestPassword = (password, responseDelegate) => {};

	public delegate void CurrentUserUpdated(bool isLoggedIn, BSUser newUser, bool isRefresh);
	public static CurrentUserUpdated OnCurrentUserUpdated = (isLoggedIn, user, isRefresh) => {};

	public delegate void S3PolicyUpdated(string jsonData);
	public static S3PolicyUpdated OnS3PolicyUpdate = (jsonData) => {};

	public delegate void LoginError(BSError error);
	public static LoginError OnLoginError = (error) => {};

	public delegate void WorkingStatusChanged(bool isWorking);
	public static WorkingStatusChanged OnWorkingStatusChanged = (isWorking) => {};

	// Can hook this up before login, it will intercept login requests
	// and allow us to provide some details.
	public delegate bool CanAuthenticateDelegate(int loginType, out BSCredentials credentials);
	/// <summary>
	/// Has no default, so DoLogin skips the external step entirely while it is null.
	/// </summary>
	public static CanAuthenticateDelegate CanAuthenticate;

	/*
	 * Singleton-y thing
	 */
	private static BSUserManager s_Instance = null;
	/// <summary>
	/// Set by the first instance's Awake; any later copy destroys its own game object.
	/// </summary>
	public static BSUserManager Instance { get { return s_Instance; } }

	/*
	 * User singletons
	 */
	private BSUser _CurrentUser = null;
	public BSUser CurrentUser { get { return _CurrentUser; } }

	private BSUser _TempUser = null;
	public BSUser TempUser { get { return _TempUser; } }

	private string _CurrentUserSecret = null;
	public string CurrentUserSecret { get { return _CurrentUserSecret; } }

	public bool LoggedIn { get { return _CurrentUser != null; } }
	public bool TempLoggedIn { get { return _TempUser != null; } }

	/// <summary>
	/// Only the two tracked fields count, so the services added by SubmitUserNameChange and
	/// DoUserUpdate never make this true.
	/// </summary>
	public bool IsWorking {
		get {
			return _CreateUserService != null || _UpdateUserService != null;
		}
	}

	/*
	 * Services
	 */
	private BSCreateUserService _CreateUserService = null;
	private BSUpdateUserService _UpdateUserService = null;

	/*
	 * Class data
	 */
	private BSUserDetails _LastAttemptedRegisterUserDetails = null;
	/// <summary>
	/// Hashed password of the login in flight; it reaches the cache only from LoginSuccessful.
	/// </summary>
	private string _LastAttemptedPassword = null;
	private bool _LastLoginIsRefresh = false;
	/// <summary>
	/// Lets DoLogin try the cached email password once; after that, a login without credentials
	/// goes to OnRequestPassword until a register method resets it.
	/// </summary>
	private bool _RegisterTriedCachedPassword = false;

	private void Awake() {
		if (s_Instance != null) {
			Destroy(gameObject);
		} else {
			DontDestroyOnLoad(gameObject);
			s_Instance = this;
		}
	}

	private void Start() {
		UpdateToken();
	}

	/// <summary>
	/// The new component is always added, so callers never get back the service that was just
	/// cancelled.
	/// </summary>
	public T CreateService<T>() where T : BSBaseService {
		T service = GetComponent<T>();
		if (service != null) {
			service.Cancel();
		}
		return gameObject.AddComponent<T>();
	}

	private void NotifyWorkingStatusChange() {
		OnWorkingStatusChanged(IsWorking);
	}

	/*
	 * UUID Caching
	 */
	private void WriteCachedUuid(string uuid, int loginType, string cachedPassword=null) {
		if (uuid != null) {
			KeychainPrefs.SetString(USER_PLAYER_PREFS_KEY, uuid);
			KeychainPrefs.SetInt(LOGIN_TYPE_PLAYER_PREFS_KEY, loginType);

			if (cachedPassword != null) {
				KeychainPrefs.SetString(PASSWORD_PREFS_KEY, cachedPassword);
			} else {
				KeychainPrefs.DeleteKey(PASSWORD_PREFS_KEY);
			}
		} else {
			KeychainPrefs.DeleteKey(USER_PLAYER_PREFS_KEY);
			KeychainPrefs.DeleteKey(LOGIN_TYPE_PLAYER_PREFS_KEY);
			KeychainPrefs.DeleteKey(PASSWORD_PREFS_KEY);
		}

		KeychainPrefs.Save(false);
	}

	/// <summary>
	/// Clearing removes email and password but leaves the name key; TryGetCachedEmailPassword reads
	/// the name with an empty default.
	/// </summary>
	private void WriteCachedEmailPassword(string email, string password, string name) {
		if (email == null || password == null) {
			KeychainPrefs.DeleteKey(LAST_EMAIL_KEY);
			KeychainPrefs.DeleteKey(LAST_EMAIL_PASSWORD_KEY);
		} else {
			KeychainPrefs.SetString(LAST_EMAIL_KEY, email);
			KeychainPrefs.SetString(LAST_EMAIL_PASSWORD_KEY, password);
			KeychainPrefs.SetString(LAST_EMAIL_NAME_KEY, name ?? string.Empty);
		}
	}

	/// <summary>
	/// Returns false, with all outputs null, unless both the email and password keys exist.
	/// </summary>
	public bool TryGetCachedEmailPassword(out string email, out string password, out string name) {
		email = null;
		password = null;
		name = null;

		if (!KeychainPrefs.HasKey(LAST_EMAIL_KEY) || !KeychainPrefs.HasKey(LAST_EMAIL_PASSWORD_KEY)) {
			return false;
		}

		email = KeychainPrefs.GetString(LAST_EMAIL_KEY);
		password = KeychainPrefs.GetString(LAST_EMAIL_PASSWORD_KEY);
		name = KeychainPrefs.GetString(LAST_EMAIL_NAME_KEY, string.Empty);

		return true;
	}

	/*
	 * Login flow
	 */
	public void DoCachedLogin(bool isRefresh) {
		if (KeychainPrefs.HasKey(USER_PLAYER_PREFS_KEY)) {
			string cachedPassword = KeychainPrefs.GetString(PASSWORD_PREFS_KEY, null);

			BSCredentials credentials = null;
			if (!string.IsNullOrEmpty(cachedPassword)) {
				credentials = new BSPasswordCredentials(cachedPassword);
			}

			// Set before DoLogin so the eventual success or failure callback reports the refresh
			// flag.
			_LastLoginIsRefresh = isRefresh;
			DoLogin(KeychainPrefs.GetString(USER_PLAYER_PREFS_KEY),
			        null,
			        credentials);
		}
	}

	public void AutoLogin() {
		// Without network nothing happens, not even a logged-out notification.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}

		if (KeychainPrefs.HasKey(USER_PLAYER_PREFS_KEY)) {
			DoCachedLogin(false);
		} else {
			DoGuestRegister();
		}
	}

	/// <summary>
	/// Works in three stages: optional external authentication, obtaining a password when no
	/// credentials exist, then sending the login request with token and rating.
	/// </summary>
	public void DoLogin(string userUuid, BSUserDetails userDetails=null, BSCredentials credentials=null) {
		// Authenticate against an external platform, if possible
		if (CanAuthenticate != null) {
			// Start from the cached login type; this is only used for automatic login,
			// in the event that we may have multiple login methods cached.
			int loginType = KeychainPrefs.GetInt(LOGIN_TYPE_PLAYER_PREFS_KEY, LOGIN_TYPE_NONE);

			// if we're not using cache, check based on user details
			if (userDetails != null) {
				// Explicit details override the cached login type, and a UserId takes precedence
				// over a UserUniq.
				if (userDetails.UserId.HasValue) {
					loginType = LOGIN_TYPE_USER_ID;
				} else if (userDetails.UserUniq != null) {
					loginType = LOGIN_TYPE_USER_UNIQ;
				}
			}

			BSCredentials tryCredentials;
			// CanAuthenticate Delegates will return true when we need to pause execution
			// so that they can take control of the app and present a login dialog,
			// and also when a delegate is successful. Failures return false directly so
			// we don't loop.
			bool canAuthenticate = CanAuthenticate(loginType, out tryCredentials);
			// Returning false ends the attempt with no callback, so neither OnCurrentUserUpdated
			// nor OnLoginError fires.
			if (!canAuthenticate) {
				return;
			}

			// Credentials from the delegate replace the caller's only when they are non-null.
			if (tryCredentials != null) {
				credentials = tryCredentials;
			}
		}

		// Request password if we don't have one already
		// And if we have an email
		if (credentials == null) {
			// Only UserUniq serves as the email here, so a login with null details and no
			// credentials always ends as a clean logout.
			string email = (userDetails == null ? null : userDetails.UserUniq);
			if (String.IsNullOrEmpty(email)) {
				// Clean log out
				OnCurrentUserUpdated(false, null, _LastLoginIsRefresh);
				return;
			}

			string lastEmail, lastEmailPassword, lastEmailName;
			// If we just tried registering and failed, and have a cached password,
			// then use that password, under the assumption that it was previously
			// registered with an email service and that our registration failed because
			// it already exists.  This will be overridden if we have some other login workflow.
			if (!_RegisterTriedCachedPassword &&
			    TryGetCachedEmailPassword(out lastEmail, out lastEmailPassword, out lastEmailName) &&
			    lastEmail.ToLower() == email.ToLower()) {
				_RegisterTriedCachedPassword = true;
				DoLogin(userUuid, userDetails, new BSPasswordCredentials(lastEmailPassword));
				return;
			}
			// The answer re-enters DoLogin with credentials built by CreateFromRawPassword, so
			// CanAuthenticate runs again on that pass.
			OnRequestPassword(email, (password) => {
				DoLogin(userUuid, userDetails, BSPasswordCredentials.CreateFromRawPassword(password));
			});
			return;
		}

		// Reset so a non-password credential never caches the previous attempt's password.
		_LastAttemptedPassword = null;

		var passwordCredentials = credentials as BSPasswordCredentials;
		if (passwordCredentials != null) {
			_LastAttemptedPassword = passwordCredentials.HashedPassword;
		}

		// Create the login service
		_UpdateUserService = CreateService<BSUpdateUserService>();
		_UpdateUserService.OnUpdateUserSuccess += LoginSuccessful;
		_UpdateUserService.OnUpdateUserFailure += LoginFailed;

		// The cached token wins. Without one, a token is fetched only when the platform string
		// matches; otherwise the token is null.
		string token = null;
		if (KeychainPrefs.HasKey(TOKEN_PLAYER_PREFS_KEY))
		{
			token = KeychainPrefs.GetString(TOKEN_PLAYER_PREFS_KEY);
		}
		else if (GamePlatform.app_platform == "Google")
		{
			token = AndroidUtils.GetCGMToken();
		}

		Debug.Log("BSUserManager.DoLogin - Login User...");
		// GetRating is null when nothing was recorded; ratings are cleared only after success, so
		// a failed login keeps them for the next try.
		_UpdateUserService.LoginUser(userUuid, userDetails, token, credentials, GetRating());
		NotifyWorkingStatusChange();
	}

	private void LoginSuccessful(BSUser user, string secret, string jsonData) {
		Debug.Log("BSUserManager.LoginSuccessful...");

		// Record cached uuid
		int loginType = (user.UserId.HasValue ? LOGIN_TYPE_USER_ID : LOGIN_TYPE_USER_UNIQ);
		WriteCachedUuid(user.Uuid, loginType, _LastAttemptedPassword);
		// Email credentials are cached only for password logins on accounts with a UserUniq. The
		// name requested at registration is preferred over the server's.
		if (_LastAttemptedPassword != null && user.UserUniq != null) {
			string lastAttemptedName = string.Empty;
			if (_LastAttemptedRegisterUserDetails != null && !string.IsNullOrEmpty(_LastAttemptedRegisterUserDetails.Name)) {
				lastAttemptedName = _LastAttemptedRegisterUserDetails.Name;
			} else if (!string.IsNullOrEmpty(user.Name)) {
				lastAttemptedName = user.Name;
			}
			WriteCachedEmailPassword(user.UserUniq, _LastAttemptedPassword, lastAttemptedName);
		}

		// Record login data
		_CurrentUser = user;
		_CurrentUserSecret = secret;

		// Clear service
		_UpdateUserService = null;
		NotifyWorkingStatusChange();
		// Listeners hear about the login before SyncUserName runs and before the register details
		// are cleared, which SyncUserName still needs.
		OnCurrentUserUpdated(true, user, _LastLoginIsRefresh);
		SyncUserName(user);

		_LastLoginIsRefresh = false;
		_LastAttemptedRegisterUserDetails = null;

		// Cleared here because this login already carried the average.
		ResetRating();
	}

	private void LoginFailed(BSError error) {
		Debug.LogError("Failed logging in: " + error);

		// Clear current user
		_CurrentUser = null;
		_CurrentUserSecret = null;

		// Clear service
		_UpdateUserService = null;
		NotifyWorkingStatusChange();
		OnCurrentUserUpdated(false, null, _LastLoginIsRefresh);
		_LastLoginIsRefresh = false;
		_LastAttemptedRegisterUserDetails = null;

		// If this is an auth error, clear the cached email username to allow
		// the user to retry with alternative credentials.
		if (error.ErrorCode == 401 || error.ErrorCode == 403) {
			WriteCachedEmailPassword(null, null, null);
		}

		// if we get "User does not exist" back from login, clear the cached uuid and password
		// that way we will re-register as a guest
		if (!string.IsNullOrEmpty(error.Message) && error.Message.Contains("User does not exist")) {
			KeychainPrefs.DeleteKey(USER_PLAYER_PREFS_KEY);
			KeychainPrefs.DeleteKey(LOGIN_TYPE_PLAYER_PREFS_KEY);
			KeychainPrefs.DeleteKey(PASSWORD_PREFS_KEY);
		}

		OnLoginError(error);
	}

	public void UserInfoUpdated(BSUser newUser) {
		if (newUser == null) {
			return;
		}
		// Ignores users with another uuid, so a late response for a different account never
		// replaces the current one.
		if (CurrentUser != null && CurrentUser.Uuid == newUser.Uuid) {
			_CurrentUser = newUser;
		}
	}

	private void SyncUserName(BSUser user) {
		// If we just registered a new user, need to sync the user info
		if (_LastAttemptedRegisterUserDetails == null) {
			return;
		}

		bool isTempUser = user.UserUniq != null && _LastAttemptedRegisterUserDetails.UserUniq != null;
		bool changeIdIntended = _LastAttemptedRegisterUserDetails.UserId.HasValue;
		if (!isTempUser || changeIdIntended) {
			// This is the result of a successful registration,
			// we do not need to update the info
			return;
		}

		if (user.UserUniq != _LastAttemptedRegisterUserDetails.UserUniq) {
			return;
		}

		// Check if there's a change to be made
		bool hasName = !string.IsNullOrEmpty(_LastAttemptedRegisterUserDetails.Name);
		if (!hasName) {
			// Nothing to change
			return;
		}

		if (_LastAttemptedRegisterUserDetails.Name == user.Name) {
			// No change needed
			return;
		}

		StartCoroutine(SubmitUserNameChange(user.Uuid, _LastAttemptedRegisterUserDetails.Name));
	}

	private IEnumerator SubmitUserNameChange(string uuid, string name) {
		// Waits a frame before adding its own update service; that service is untracked and only
		// feeds UserInfoUpdated.
		yield return null;

		BSUpdateUserService updateUserService = gameObject.AddComponent<BSUpdateUserService>();
		updateUserService.OnUpdateUserSuccess += (updatedUser, ignoreMe3, ignoreMe4) => {
			UserInfoUpdated(updatedUser);
		};
		updateUserService.OnUpdateUserFailure += (error) => {
			Debug.Log("Error updating user: " + error);
		};

		BSUserDetails newDetails = new BSUserDetails();
		newDetails.Name = name;
		updateUserService.UpdateUser(uuid, newDetails);
	}

	public void Logout() {
		// Removes the cached uuid, login type and password plus ratings and the current user; the
		// last email credentials stay cached.
		WriteCachedUuid(null, LOGIN_TYPE_NONE, null);
		ResetRating();
		_CurrentUser = null;
		_CurrentUserSecret = null;
		_LastLoginIsRefresh = false;
		OnCurrentUserUpdated(false, null, _LastLoginIsRefresh);
	}

	public void DoGuestRegister() {
		// Resetting the flag gives a later login one more chance to use the cached email password.
		_LastAttemptedRegisterUserDetails = null;
		_LastLoginIsRefresh = false;
		_RegisterTriedCachedPassword = false;

		// Create the registration service
		_CreateUserService = CreateService<BSCreateUserService>();
		_CreateUserService.OnCreateUserSuccess += RegisterSuccessful;
		_CreateUserService.OnCreateUserFailure += RegisterFailed;

		BSUserDetails details = new BSUserDetails();
		// A fresh random Guid string serves as UserUniq, and no credentials are sent.
		details.UserUniq = System.Guid.NewGuid().ToString();
		_LastAttemptedRegisterUserDetails = details;

		_CreateUserService.CreateUser(details, null, false);
		NotifyWorkingStatusChange();
	}

	public void DoRegister(string email, string name, BSCredentials credentials=null) {
		_LastAttemptedRegisterUserDetails = null;
		_LastLoginIsRefresh = false;
		_RegisterTriedCachedPassword = false;

		// Create the registration service
		_CreateUserService = CreateService<BSCreateUserService>();
		_CreateUserService.OnCreateUserSuccess += RegisterSuccessful;
		_CreateUserService.OnCreateUserFailure += RegisterFailed;

		BSUserDetails details = new BSUserDetails();
		details.Name = name;
		details.Email = email;
		// With no credentials, or credentials that require it, the email becomes UserUniq;
		// otherwise UserUniq is left null.
		if (credentials != null) {
			if (credentials.RequiresUserUniq) {
				details.UserUniq = email;
			} else {
				details.UserUniq = null;
			}
		} else {
			details.UserUniq = email;
		}
		_LastAttemptedRegisterUserDetails = details;

		_CreateUserService.CreateUser(details, credentials, false);
		NotifyWorkingStatusChange();
	}

	/// <summary>
	/// If someone is already logged in, the current account is updated instead of a new one
	/// created.
	/// </summary>
	public void DoRegister(ulong userId, string email, string name, BSCredentials credentials=null) {
		Debug.Log ("DoRegister for FB with fb userid = " + userId + " and email " + email);
		// Take this as our base details registration 
		BSUserDetails details = new BSUserDetails();
		details.UserId = userId;
		details.Email = email;
		details.Name = name;
		if (credentials == null || credentials.RequiresUserUniq) {
			details.UserUniq = email;
		} else {
			details.UserUniq = null;
		}
		
		_LastAttemptedRegisterUserDetails = details;

		// If logged in and registering:
		if (CurrentUser != null) {
			// We do a user update
			DoUserUpdate(details, credentials);
			return;
		}

		// Otherwise, create the registration service
		_CreateUserService = CreateService<BSCreateUserService>();
		_CreateUserService.OnCreateUserSuccess += RegisterSuccessful;
		_CreateUserService.OnCreateUserFailure += RegisterFailed;

		// Reset only on the create path; the update path above leaves the flag as it was.
		_RegisterTriedCachedPassword = false;

		_CreateUserService.CreateUser(details, credentials, false);
		NotifyWorkingStatusChange();
	}

	/// <summary>
	/// Uses its own untracked service, so IsWorking stays false. Success notifies listeners with
	/// isRefresh false.
	/// </summary>
	private void DoUserUpdate(BSUserDetails details, BSCredentials credentials) {
		Debug.Log("DoUserUpdate, details has UserId: " + details.UserId + ", email: " + details.Email);
		string myUuid = CurrentUser.Uuid;

		// Create the user update service
		BSUpdateUserService updateUserService = gameObject.AddComponent<BSUpdateUserService>();
		updateUserService.OnUpdateUserSuccess += (updatedUser, ignoreMe3, ignoreMe4) => {
			Debug.Log ("Succeeded updating user, uuid: " + updatedUser.Uuid + ", fb id: " + updatedUser.UserId + ", email: " + updatedUser.Email);
			if (updatedUser.UserId.HasValue) {
				KeychainPrefs.SetInt(LOGIN_TYPE_PLAYER_PREFS_KEY, LOGIN_TYPE_USER_ID);
			}
			Debug.Log("Succeeded updating user, call OnCurrentUserUpdate()");
			UserInfoUpdated(updatedUser);
			OnCurrentUserUpdated(true, updatedUser, false);
		};
		updateUserService.OnUpdateUserFailure += (error) => {
			Debug.Log("Error updating user: " + error);
			
			bool isUserExists = IsUserExistsError(error);
			// If last attempted was register, and the user exists,
			// then the register actually succeeded
			// so we should continue login.
			if (_LastAttemptedRegisterUserDetails != null && isUserExists) {
				StartCoroutine(LoginAfterFailedRegister(null, _LastAttemptedRegisterUserDetails));
				return;
			}
			
			_LastAttemptedRegisterUserDetails = null;
			OnLoginError(error);
		};

		// Make the request
		updateUserService.UpdateUser(myUuid, details);
	}


	private void RegisterSuccessful(BSUser user, string hashedPassword) {
		// Clean up the login service
		_CreateUserService = null;
		NotifyWorkingStatusChange();

		// Proceed to login
		BSCredentials credentials = hashedPassword != null ? new BSPasswordCredentials(hashedPassword) : null;

		DoLogin(user.Uuid, null, credentials);
	}

	private void RegisterFailed(BSError error) {
		Debug.LogError("Failed registering user: " + error);

		_CreateUserService = null;
		NotifyWorkingStatusChange();

		bool isUserExists = IsUserExistsError(error);

		// If last attempted was register, and the user exists,
		// then the register actually succeeded
		// so we should continue login.
		if (_LastAttemptedRegisterUserDetails != null && isUserExists) {
			StartCoroutine(LoginAfterFailedRegister(null, _LastAttemptedRegisterUserDetails));
			return;
		}

		_LastAttemptedRegisterUserDetails = null;
		OnLoginError(error);
	}

	private IEnumerator LoginAfterFailedRegister(string uuid, BSUserDetails details) {
		// The one-frame wait lets DoLogin start after the failing service's callback has returned;
		// the uuid passed is null.
		yield return null;

		DoLogin(uuid, details, null);
	}

	private bool IsUserExistsError(BSError error) {
		// "User already exists" will come back as a 400 invalid request error,
		// so we need to sniff the message
		bool isUserExists = error.Type == BSError.ErrorType.Application && error.ErrorCode == 400;
		if (!isUserExists) {
			return false;
		}

		if (string.IsNullOrEmpty(error.Message)) {
			return false;
		}
		string message = error.Message.ToLower();
		int userIdx = message.IndexOf("user");
		int existsIdx = message.IndexOf("exists");
		if (userIdx >= 0 && existsIdx >= 0) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Example: average 4.0 over 2 ratings plus a new 1.0 gives a total of 9.0 over 3, so an
	/// average of 3.0.
	/// </summary>
	public void RecordRating(float rating) {
		if (!LoggedIn) {
			// Can't record rating before logging in
			return;
		}
		// If either key is missing, the new rating starts a fresh pair with count 1.
		if (!KeychainPrefs.HasKey(USER_RATING_COUNT_KEY) || !KeychainPrefs.HasKey(USER_RATING_AVERAGE_KEY)) {
			KeychainPrefs.SetFloat(USER_RATING_AVERAGE_KEY, rating);
			KeychainPrefs.SetInt(USER_RATING_COUNT_KEY, 1);
		} else {
			float existingAverageRating = KeychainPrefs.GetFloat(USER_RATING_AVERAGE_KEY);
			int existingCountRating = KeychainPrefs.GetInt(USER_RATING_COUNT_KEY);
			float newTotal = existingAverageRating * existingCountRating + rating;
			int newCount = existingCountRating + 1;
			float newAverage = newTotal / newCount;
			KeychainPrefs.SetFloat(USER_RATING_AVERAGE_KEY, newAverage);
			KeychainPrefs.SetInt(USER_RATING_COUNT_KEY, newCount);
		}
	}

	private void ResetRating() {
		KeychainPrefs.DeleteKey(USER_RATING_AVERAGE_KEY);
		KeychainPrefs.DeleteKey(USER_RATING_COUNT_KEY);
	}

	/// <summary>
	/// Only the average is sent; the count stays local.
	/// </summary>
	private float? GetRating() {
		if (KeychainPrefs.HasKey(USER_RATING_COUNT_KEY) && KeychainPrefs.HasKey(USER_RATING_AVERAGE_KEY)) {
			return KeychainPrefs.GetFloat(USER_RATING_AVERAGE_KEY);
		} else {
			return null;
		}
	}

	private void UpdateToken()
	{
	}
}

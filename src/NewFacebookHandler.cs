/*
 * Connects Facebook sign-in to the game's user service. Awake hooks the static BSUserManager
 * authentication and login-error events, and OnDestroy unhooks them so a destroyed handler is not
 * called. CanAuthenticateUser either supplies Facebook credentials or starts a Facebook login.
 * GetFacebookData later fetches the profile through a graph request whose callback,
 * FacebookDataHandler, checks the fields and registers the user. Failed profile fetches log out of
 * Facebook and show a dialog that returns to the main menu, and the loading overlay is hidden on
 * each outcome.
 */
using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewFacebookHandler : MonoBehaviour
{
	public static NewFacebookHandler instance;
	
	/// <summary>
	/// Set while a graph request is pending so that repeated GetFacebookData calls start only one
	/// request; cleared when FacebookDataHandler runs.
	/// </summary>
	private bool doingGraphRequest;

	private void Awake()
	{
		instance = this;
		BSUserManager.CanAuthenticate += CanAuthenticateUser;
		BSUserManager.OnLoginError += LoginError;
	}

	void Start ()
	{
	}

	public void OnDestroy()
	{
		BSUserManager.CanAuthenticate -= CanAuthenticateUser;
		BSUserManager.OnLoginError -= LoginError;
	}

	public void GetFacebookData()
	{

		Debug.Log("=================== NewFacebookHandler - LoginToFacebook - attempt to fetch fb data, access token is " + (string.IsNullOrEmpty(Facebook.instance.accessToken) ? "missing" : "present"));

		StartCoroutine(DoGraphRequestDelayed());
	}

	private IEnumerator DoGraphRequestDelayed()
	{

		if (doingGraphRequest)
			yield break;

		doingGraphRequest = true;

		yield return null;

		Debug.Log("=================== NewFacebookHandler - DoGraphRequestDelayed - access token after a frame is " + (string.IsNullOrEmpty(Facebook.instance.accessToken) ? "missing" : "present"));

		// Waits twelve frames in total before the request, and logs whether the access token is
		// present before and after the wait.
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		Debug.Log("=================== NewFacebookHandler - DoGraphRequestDelayed - access token after bunch of frames is " + (string.IsNullOrEmpty(Facebook.instance.accessToken) ? "missing" : "present"));

		string token = null;

		
		// This token is used only for the log line below; the request itself goes through
		// Facebook.instance.
		token = FacebookAndroid.getAccessToken();
		
		Debug.Log("=================== NewFacebookHandler - DoGraphRequestDelayed - token from FacebookAndroid = " + (string.IsNullOrEmpty(token) ? "missing" : "present"));

		Facebook.instance.graphRequest("me?fields=id,first_name,last_name,email", FacebookDataHandler);

		Debug.Log("Done with graph request");
	}

	bool CanAuthenticateUser(int loginType, out BSCredentials credentials)
	{
		credentials = null;
		
		Debug.Log("=================== NewFacebookHandler - CanAuthenticateUser ");
		
		// Handle Facebook credentials specifically
		if (loginType == (int) BSConstants.LoginType.Facebook)
		{
			// Without a Facebook connection this starts the login and returns false, so
			// authentication does not go ahead yet. Other login types return true with null
			// credentials.
			if (!SocialManager.instance.IsConnectedToFB())
			{
				Debug.Log("=================== NewFacebookHandler - CanAuthenticateUser - not connected, do SocialManager login");
				SocialManager.instance.DoFacebookLogin(null);
				return false;
			}

			Debug.Log("=================== NewFacebookHandler - CanAuthenticateUser - already connected, pass back access token");
			
			LoginManager.instance.SetLoggedInAsFacebook();
			credentials = new BSFacebookCredentials(SocialManager.instance.GetFBAccessToken());
			
			return true;
		}
		// Delegate login otherwise
		return true;
	}
	
	private void LoginError(BSError error)
	{
		HandleError(error);
	}
	
	private void HandleError(BSError error)
	{
		Debug.Log("=================== NewFacebookHandler - HandleError: " + error.Message);

		string message = error.Message;
		
		// If the error specifies "update" then direct to the store
		if (!string.IsNullOrEmpty(error.Message) && error.Message.ToLower().Contains("update"))
		{
			NewGenericDialog.instance.ShowOk("Error!", message, "Update", delegate
			                                 {
				string storeURL = FetchSettings.GetInstance.GetSetting<string>(string.Empty, new string[] { "StoreURLs", GameConstants.app_platform });
				Application.OpenURL(storeURL);
				NewMainMenu.instance.Show(false);
			});
		}
		NewLoadPanel.Off();
	}
	
	private void FacebookDataHandler(string error, object result)
	{
		// Cleared first so that every outcome, success or failure, allows a new request.
		doingGraphRequest = false;

		if (error != null)
		{
			Debug.Log("=================== NewFacebookHandler - FacebookDataHandler - fb data request failed: " + error);
			
			SocialManager.instance.DoFacebookLogout(null);
			
			NewGenericDialog.instance.ShowOk("Error (1)", "There was an error logging in to Facebook, please try again in a few minutes.", string.Empty, delegate
			                                 {
				NewMainMenu.instance.Show(false);
			});
		}
		else
		{
			Debug.Log("=================== NewFacebookHandler - FacebookDataHandler - fb data request succeeded ");
			
			System.Collections.IDictionary data = (System.Collections.IDictionary)result;
			
			if (data.Contains("id") && data.Contains("first_name") && data.Contains("last_name"))
			{
				string id = (string)data["id"];
				string firstName = (string)data["first_name"];
				string lastName = (string)data["last_name"];

				// Email is optional and stays null when the profile lacks it.
				string email = null;
				if (data.Contains("email"))
				{
					email = (string)data["email"];
				}
				
				ulong userId;
				// The id must parse as an unsigned 64-bit number and both names must be non-empty.
				// Otherwise this path hides the overlay itself and returns before the shared call
				// at the end.
				if (!ulong.TryParse(id, out userId) || string.IsNullOrEmpty(firstName) || string.IsNullOrEmpty(lastName))
				{
					SocialManager.instance.DoFacebookLogout(null);
					
					NewGenericDialog.instance.ShowOk("Error (2)", "There was an error connecting to Facebook, please try again in a few minutes.", string.Empty, delegate
					                                 {
						NewMainMenu.instance.Show(false);
					});
					
					NewLoadPanel.Off();
					
					return;
				}

				// The display name is the first name plus the last initial: 'First' and 'Last'
				// give 'First L.'.
				string name = string.Format("{0} {1}.", firstName, lastName[0]);

				// Login to service
				string token = SocialManager.instance.GetFBAccessToken();
				BSFacebookCredentials credentials = new BSFacebookCredentials(token);

				Debug.Log("=================== NewFacebookHandler - FacebookDataHandler - success, login to VS service with credentials with access token: " + (string.IsNullOrEmpty(token) ? "missing" : "present"));

				BSUserManager.Instance.DoRegister(userId, email, name, credentials);
			}
			else
			{
				Debug.Log("=================== NewFacebookHandler - FacebookDataHandler - fb data request succeeded, but didn't find what we wanted " + data.ToStringFull());
				SocialManager.instance.DoFacebookLogout(null);
				
				NewGenericDialog.instance.ShowOk("Error (3)", "There was an error retrieving user info from Facebook, please try again in a few minutes.", string.Empty, delegate
				                                 {
					NewMainMenu.instance.Show(false);
				});
			}
		}
		NewLoadPanel.Off();
	}
}

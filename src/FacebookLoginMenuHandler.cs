/*
 * Drives the Facebook login screen. Activate shows the loading view, asks the Facebook Graph "me"
 * endpoint for id, names and email, and subscribes to BSUserManager login errors, which Deactivate
 * unsubscribes from. FacebookDataHandler checks and parses the reply, then registers through
 * BSUserManager with a Facebook access token credential. A failed request or a bad reply goes to
 * MenuManager.FacebookDataRequestFailed, and login errors show a dialog that returns to the login
 * menu.
 */
using UnityEngine;
using System.Collections;
using System;

public class FacebookLoginMenuHandler : MonoBehaviour, IMenuHandler {
	public GenericLoadingMenuView view;
	
	#region IMenuHandler implementation
	public bool ShowBanners {
		get { return true; }
	}
	
	public bool CanUseBackButton {
		get { return false; }
	}
	
	public bool AddToMenuStack {
		get { return false; }
	}
	#endregion

	private void Awake()
	{
		gameObject.SetActive(false);
	}
	
	public void Activate()
	{
		gameObject.active = true;
		
		view.UpdateMessage("");
		view.Show();
		
		// Send FB request for user details
		Prime31.Facebook.instance.graphRequest("me?fields=id,first_name,last_name,email", delegate(string error, object result) {
			FacebookDataHandler(error, result);
		});

		// Balanced by the removal in Deactivate.
		BSUserManager.OnLoginError += LoginError;
	}

	public void Deactivate()
	{
		BSUserManager.OnLoginError -= LoginError;
		gameObject.active = false;
		view.Hide();
	}

	private void LoginError(BSError error) {
		view.Hide();
		HandleError(error);
	}

	/// <summary>
	/// A message containing "update" in any case gets an Update button that opens the platform
	/// store URL from settings. Any other error shows a generic message. Both paths reopen the
	/// login menu.
	/// </summary>
	private void HandleError(BSError error) {
		GenericDialog dialog = GameHud.GetInstance.dialog;
        string msg = error.Message;
        
		if (!String.IsNullOrEmpty(error.Message) && error.Message.ToLower ().Contains ("update")) {
			dialog.ShowOk("Error!",
			              msg,
			              "Update",
			              () => {
				// Reads StoreURLs for the current platform and falls back to an empty string.
				string storeURL = FetchSettings.GetInstance.GetSetting<string>(String.Empty, "StoreURLs", GameConstants.app_platform);
				
				Application.OpenURL(storeURL);
				MenuManager.Instance.OpenLoginMenu(MenuManager.LoginType.None, null);
			});
		} else {
			dialog.ShowOk("Error (0)",
			              "There was an error logging in,   please try again in a few minutes.",
			              string.Empty,
			              () => {
				MenuManager.Instance.OpenLoginMenu(MenuManager.LoginType.None, null);
			});
		}
	}

	private void FacebookDataHandler(string error, object result) {
		if(error != null) {
			MenuManager.Instance.FacebookDataRequestFailed(error);
			Debug.Log("=================== FacebookLoginMenuHandler - FacebookDataHandler - fb data request failed: " + error);
			return;
		}
		
		// The Graph result is treated as a Hashtable; id, first_name and last_name are required,
		// and email is optional.
		Hashtable data = (Hashtable) result;
		if(data.ContainsKey("id") && data.ContainsKey("first_name") && data.ContainsKey("last_name")) {
			string idString = (string) data["id"];
			string first = (string) data["first_name"];
			string last = (string) data["last_name"];
			
			string email = null;
			if(data.ContainsKey("email")) {
				email = (string)data["email"];
			}
			
			// Continue
			ulong id;
			// Fails if the id is not a valid unsigned number or if either name is null or empty.
			if(!ulong.TryParse(idString, out id) || String.IsNullOrEmpty(first) || String.IsNullOrEmpty(last)) {
				MenuManager.Instance.FacebookDataRequestFailed("Failed to parse user info");
				return;
			}
			
			// Shows the first name plus the last initial, so "Ann" and "Lee" become "Ann L.".
			string displayName = string.Format("{0} {1}.", first, last[0]);
			
			string accessToken = SocialManager.instance.GetFBAccessToken();
			BSFacebookCredentials credential = new BSFacebookCredentials(accessToken);
			
			Debug.Log("=================== FacebookLoginMenuHandler - FacebookDataHandler - login with credentials with access token");
			// The email may be null when Facebook did not return one.
			BSUserManager.Instance.DoRegister(id, email, displayName, credential);
			
		} else {
			Debug.Log("=================== FacebookLoginMenuHandler - FacebookDataHandler - fb data request succeeded, but didn't find what we wanted " + data.ToStringFull());
			MenuManager.Instance.FacebookDataRequestFailed("User info request failed");
			return;
		}
	}

}

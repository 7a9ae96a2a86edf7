// Stand-in for Prime31's FacebookAndroid: sign-in for the user that GAME_FACEBOOK_USER names, reported through FacebookManager's events.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class FacebookAndroid
	{
		public static void init(bool printDebugOutput)
		{
			Debug.Log("FacebookAndroid: init");
		}

		public static bool isSessionValid()
		{
			return FacebookGraph.AccessToken != null;
		}

		public static string getAccessToken()
		{
			return FacebookGraph.AccessToken;
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			// The permissions are only logged: none are requested or checked, unlike Facebook's
			// login.
			Debug.Log("FacebookAndroid: login with read permissions " + string.Join(",", permissions));
			SdkDispatch.Later(() =>
			{
				string error = FacebookGraph.Login();
				if (error == null)
				{
					FacebookManager.RaiseSessionOpened();
				}
				else
				{
					FacebookManager.RaiseLoginFailed(new P31Error(error));
				}
			});
		}

		public static void logout()
		{
			Debug.Log("FacebookAndroid: logout");
			FacebookGraph.Logout();
		}

		public static void showFacebookShareDialog(Dictionary<string, object> parameters)
		{
			// No dialog appears; Compose records the share at once whenever signed in.
			FacebookGraph.Compose("share", parameters);
		}
	}

	public static class FacebookCombo
	{
		public static void showDialog(string dialogType, Dictionary<string, object> parameters)
		{
			FacebookGraph.Compose(dialogType, parameters);
		}
	}

	public static class FacebookManager
	{
		public static event System.Action sessionOpenedEvent;
		public static event System.Action<P31Error> loginFailedEvent;
		public static event System.Action<bool> facebookComposerCompletedEvent;

		internal static void RaiseSessionOpened()
		{
			if (sessionOpenedEvent != null)
			{
				sessionOpenedEvent();
			}
		}

		internal static void RaiseLoginFailed(P31Error error)
		{
			if (loginFailedEvent != null)
			{
				loginFailedEvent(error);
			}
		}

		internal static void RaiseComposerCompleted(bool success)
		{
			if (facebookComposerCompletedEvent != null)
			{
				facebookComposerCompletedEvent(success);
			}
		}
	}

	public class P31Error
	{
		public string message { get; private set; }

		internal P31Error(string message)
		{
			this.message = message;
		}

		public override string ToString()
		{
			return message;
		}
	}
}

/*
 * Tracks how the current user is signed in (none, email, Facebook or guest) by handling
 * user-update events from BSUserManager, logs a stats event for each new login and then raises the
 * static OnUserLoggedIn callback. Awake makes the first instance the shared one and subscribes it
 * to those events, and Start then requests an automatic login. Each frame, Update reloads the
 * first scene while Space is held and, until a saved flag records the like as done, shows the like
 * button only for a Facebook login. Other objects read the resulting login type through the
 * IsLoggedIn queries.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;


public class LoginManager : MonoBehaviour
{
	public static LoginManager instance;
	
	private enum LoginType
    {
        None = 0,
        Email = 1,
        Facebook = 2,
        Guest = 3,
    }

    private LoginType currentLoginType;

    public delegate void UserLoggedIn();

	public bool FBLikeTriggered;

    /// <summary>
    /// Starts as an empty delegate, so the call at the end of UserUpdated works even when nothing
    /// has subscribed.
    /// </summary>
    public static UserLoggedIn OnUserLoggedIn = delegate
    {
    };

	
	// Use this for initialization
	void Awake()
	{  
	    // Only the first instance becomes the shared one and subscribes to user updates.
	    if(instance != null) 
		{
			return;
		}
		
        instance = this;
        BSUserManager.OnCurrentUserUpdated += UserUpdated;
    }

    void Start()
    {
        BSUserManager.Instance.AutoLogin();
    }

	// Update is called once per frame
	public void Update()
	{
        RestartGame();
		// GetInt gives 0 when the key was never saved, so button toggling runs until the flag is
		// stored as 1.
		int fblikefinished = PlayerPrefs.GetInt("FBLikeTriggered");
        if (fblikefinished == 1)
        {
            return;
        }

        if (fblikefinished != 1)
		{
			if (!IsLoggedInFb())
			{
				if(FbLikeButton.Instance.gameObject == null)
				{
					return;
				}
                FbLikeButton.Instance.gameObject.SetActive(false);
			}
			else
			{
                FbLikeButton.Instance.gameObject.SetActive(true);
			}
		}
	}

    void RestartGame()
    {
        if(Input.GetKey(KeyCode.Space))
        {
            // GetKey is true on every frame the key is held, and index 0 is the first scene in the
            // build list.
            SceneManager.LoadScene(0);
        }
    }

	public bool IsLoggedIn()
    {
        return currentLoginType != LoginType.None;
    }

    public bool IsLoggedInFb()
    {
        return currentLoginType == LoginType.Facebook;
    }

    public bool IsLoggedInEmail()
    {
        return currentLoginType == LoginType.Email;
    }

    public bool IsLoggedInGuest()
    {
        return currentLoginType == LoginType.Guest;
    }

    public void SetLoggedInAsFacebook()
    {
        currentLoginType = LoginType.Facebook;
    }

    /// <summary>
    /// The login type is chosen by checking Facebook, then email, then a unique guest id. A user
    /// with an email and a Facebook connection therefore counts as Facebook. If no branch matches,
    /// the type stays as it was, but OnUserLoggedIn is still raised.
    /// </summary>
    private void UserUpdated(bool isLoggedIn, BSUser newUser, bool isRefresh)
    {
        Debug.Log("LoginManager - UserUpdated, isLogged in status: "
            + isLoggedIn + ", is new user null: " + (newUser == null) +
            ", isRefresh: " + isRefresh);

        // if it's a refresh, it means we've already been in
        if (isLoggedIn && isRefresh)
        {
            Debug.Log("LoginManager - UserUpdated - logged in on refresh, so was previously logged in");
            return;
        }

        if (!isLoggedIn)
        {
            // not a login event, we're not currently in any login related screen, set to NONE
            Debug.Log("LoginManager - UserUpdated - not a login event, not currently in any login related screen, set login type to NONE");
            currentLoginType = LoginType.None;
        }
        else
        {
            int totalNumGamesPlayedForFlurryTracking = KeychainPrefs.GetInt("totalNumGamesPlayedForFlurryTracking", 0);
            // These bucket bounds are passed to StatsTracking.ToRange together with the lifetime
            // game count.
            int[] range = new int[] { 0, 1, 2, 3, 4, 5, 10, 15, 20, 30, 40, 50 };

            Dictionary<string, string> metaData = new Dictionary<string, string>();
            metaData.Add("gamesPlayedLifetime", StatsTracking.ToRange(totalNumGamesPlayedForFlurryTracking, range));

            // logged in facebook
            if (newUser.UserId.HasValue && SocialManager.instance.IsConnectedToFB())
            {
                Debug.Log("LoginManager - UserUpdated - logged in with facebook");
                // The upgrade flags read currentLoginType before it is overwritten below, so they
                // describe the previous login type.
                metaData.Add("upgradedGuest", currentLoginType == LoginType.Guest ? "yes" : "no");
                metaData.Add("upgradedEmail", currentLoginType == LoginType.Email ? "yes" : "no");
                StatsTracking.logEvent("facebookConnect", metaData);

                currentLoginType = LoginType.Facebook;


                if(FacebookFriendsManager.instance)
                {
                    FacebookFriendsManager.instance.UpdateFriends();
                }
            }
            // logged in with email
            else if (newUser.Email != null)
            {
                Debug.Log("LoginManager - UserUpdated - logged in with email");
                metaData.Add("upgradedGuest", currentLoginType == LoginType.Guest ? "yes" : "no");
                StatsTracking.logEvent("emailConnect", metaData);

                currentLoginType = LoginType.Email;

                if(FacebookFriendsManager.instance)
                {
                    // An email login has no Facebook connection, so the friends data is reset
                    // rather than refreshed.
                    FacebookFriendsManager.instance.Reset();
                }
            }
            // guest login - no email, no FB connected
            else if (newUser.UserUniq != null)
            {
                Debug.Log("LoginManager - UserUpdated - logged in as guest");
                StatsTracking.logEvent("guestConnect", metaData);

                currentLoginType = LoginType.Guest;
                if(FacebookFriendsManager.instance)
                {
                    FacebookFriendsManager.instance.Reset();
                }
            }

            OnUserLoggedIn();
        }
    }
}

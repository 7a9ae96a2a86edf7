/*
 * Singleton MonoBehaviour that wraps the Prime31 Facebook plugin for login, profile lookup, page
 * likes, level-progress posts and friend invites, plus a one-time card-pack reward after a set
 * number of games. Plugin events wired in Awake drive the flow. A successful login notifies
 * delegates and observers, marks the first-ever connection in KeychainPrefs, then resumes whatever
 * the player asked for before logging in: a pending share post or a deferred like. Two seconds
 * later it reads the player's profile and, when the game account has no user id yet, registers it
 * with the Facebook id, a short display name and the access token. Pending share and invite
 * callbacks wait in fields until the plugin reports the composer closed, while the reward keeps a
 * play count and a received flag in KeychainPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class SocialManager : MonoBehaviour
{

	/// <summary>
	/// Only the presence of this key matters: DoesReceiveChallengeReward checks HasKey, and
	/// ClaimChallengeReward writes it after granting the pack.
	/// </summary>
	private const string fbRwdReceivedKey = "fbRwdRecvd";

	/// <summary>
	/// Key for the count of completed games, raised by DoesReceiveChallengeReward when it is asked
	/// to increment.
	/// </summary>
	private const string fbPlaysKey = "fbPlsCmp";

    /// <summary>
    /// Games needed before the reward: with 2, the first counted game gives a count of 1 and no
    /// reward, and the second gives 2 and qualifies.
    /// </summary>
    private const int fbPlays2Reward = 2;

    public FBConnectScreen fbConnectScreen;
	public static SocialManager instance;
	/// <summary>
	/// A set, so registering the same observer twice still notifies it only once per login or
	/// logout.
	/// </summary>
	private HashSet<ISocialManagerObserver>	observers;
	
	public FbConnectSuccess onFbConnect;
	public FbLogoutSuccess onFbLogout;
    
    private string cwUrl;
    /// <summary>
    /// Page id used for the like check (me/likes/&lt;id&gt;), the like POST (&lt;id&gt;/likes) and
    /// the page URL opened in the browser.
    /// </summary>
    private string cwAppPageFbId = "000000000000000";

    
    /// <summary>
    /// Non-null means a post is waiting; facebookLogin opens the share dialog when it finds a
    /// message here, and DoFacebookLogin overwrites it on every call.
    /// </summary>
    private string useShareMessage;
    /// <summary>
    /// Held until the composer reports completion; facebookComposerCompleted runs it only on
    /// success and clears it either way.
    /// </summary>
    private Action onShareSuccessAction;
    /// <summary>
    /// Held the same way, but facebookComposerCompleted runs and clears it whether or not the
    /// composer succeeded.
    /// </summary>
    private Action onInviteSuccessAction;
	
	private NewGenericDialog dialog {
		get { return NewGenericDialog.instance; }
	}
	
	void Awake(){
		// Keeps a single instance: a later copy destroys its own object and returns before
		// subscribing, so plugin events reach only one set of handlers.
		if( instance != null ){
			Destroy( gameObject );
			return;
		}
		
		instance = this;
		observers = new HashSet<ISocialManagerObserver>();	

        FacebookManager.sessionOpenedEvent += facebookLogin;
        FacebookManager.loginFailedEvent += loginFailedEvent;
        FacebookManager.facebookComposerCompletedEvent += facebookComposerCompleted;
	}
	
	/// <summary>
	/// These static delegates start as empty lambdas, so they can be invoked without a null check.
	/// </summary>
	public static FbLoginSucceeded OnFbLoginSucceeded = () => { };
	public static FbLoginFailed OnFbLoginFailed = () => {	};
	public static FbFirstLogin OnFirstFbLogin = () => {};

    // Use this for initialization
    void Start()
    {
        FacebookAndroid.init(false);

        // The game link used in post text and as the share link comes from remote settings,
        // falling back to GameConstants.CW_URL.
        cwUrl = FetchSettings.GetInstance.GetSetting<string>(GameConstants.CW_URL, "socialDetails", "cwUrl");
    }

    [HideInInspector]
    public bool isCheckingLike = false;
    /// <summary>
    /// Asks the graph API whether the player likes the page and reports through IsLikedAction,
    /// which may be null. Only a response whose "data" array has a first entry with a "name" counts
    /// as liked; an error, an empty array or any other shape reports false.
    /// </summary>
    public void CheckLike(Action<bool> IsLikedAction = null)
    {
        isCheckingLike = true;
        Debug.Log("[SocialManager][FACEBOOK LIKE] - Check like using facebook graph url: /me/likes/" + cwAppPageFbId);
        Facebook.instance.graphRequest("me/likes/" + cwAppPageFbId, HTTPVerb.GET, (error, obj) =>
        {
            if (obj != null)
            {
                Prime31.Utils.logObject(obj);
            }
            if (error != null)
            {
                Debug.Log("[SocialManager][FACEBOOK LIKE] - Error checking like:" + error);
                if (IsLikedAction != null)
                {
                    IsLikedAction(false);
                }
                isCheckingLike = false;
                return;
            }
            else
            {
                JsonObject testjson = (JsonObject)obj;
                if (testjson.ContainsKey("data"))
                {
                    JsonArray dataArray = (JsonArray)testjson["data"];
                    if (dataArray.Count > 0)
                    {
                        JsonObject data = (JsonObject)dataArray[0];
                        if (data.ContainsKey("name"))
                        {
                            string liked = (string) data["name"];
                            Debug.Log("[SocialManager][FACEBOOK LIKE] - Facebook like check returned app name: " + liked + ", consider like a success");
                            if (IsLikedAction != null)
                            {
                                IsLikedAction(true);
                            }
                            isCheckingLike = false;
                            return;
                        }
                    }
                }
            }
            Debug.Log("[SocialManager][FACEBOOK LIKE] - facebook 'like' check finished but returned no or unexpected data, treat 'like' as unsuccessful");
            if (IsLikedAction != null)
            {
                IsLikedAction(false);
            }

            isCheckingLike = false;
        });
    }

    /// <summary>
    /// Holds a like request made while logged out; facebookLogin retries it through TryDoLikeAgain
    /// once the session opens.
    /// </summary>
    private Action<bool> DoIsLikedAction = null;
    private bool wasToUseUrl;
    private void TryDoLikeAgain()
    {
        Debug.Log("[SocialManager][FACEBOOK LIKE] - Perform a facebook like, post login");
        DoLike(DoIsLikedAction, wasToUseUrl);
    }

    /// <summary>
    /// Likes the page either by opening its page in the browser (useUrl) or by POSTing to
    /// &lt;id&gt;/likes and reporting the outcome to IsLikedAction. When logged out it stores the
    /// request and starts login instead; DoLike clears the stored request first thing, so the retry
    /// after login runs once.
    /// </summary>
    public void DoLike(Action<bool> IsLikedAction, bool useUrl = false)
    {
        DoIsLikedAction = null; 
        if(!IsConnectedToFB()){
            DoIsLikedAction = IsLikedAction;
            wasToUseUrl = useUrl;
            Debug.Log("[SocialManager][FACEBOOK LIKE] - not connected to facebook, login now!");
            // Calling without a message also clears any pending share message.
            DoFacebookLogin();
            return;
        }
        if (useUrl)
        {
            Debug.Log("[SocialManager][FACEBOOK LIKE] - Perform a facebook LIKE using url http://www.facebook.com/castlewarsgame");
            // This path never calls IsLikedAction, so the caller gets no result for a browser
            // like.
            Application.OpenURL("http://www.facebook.com/" + cwAppPageFbId);
            FbLikeButton.Instance.DisableFBButton();
        }
        else
        {
            Debug.Log("[SocialManager][FACEBOOK LIKE] - Perform a facebook LIKE POSTing graph request: " + cwAppPageFbId + "/likes");
            Facebook.instance.graphRequest(cwAppPageFbId + "/likes", HTTPVerb.POST, (error, obj) =>
            {

                if (obj != null)
                {
                    Debug.Log("[SocialManager][FACEBOOK LIKE]result of like action: ");
                    Prime31.Utils.logObject(obj);
                }

                if (error != null)
                {
                    Debug.Log("[SocialManager][FACEBOOK LIKE]Error liking:" + error);
                    IsLikedAction(false);
                    return;
                }
                else
                {
                    Debug.Log("[SocialManager][FACEBOOK LIKE]like finished: ");
                    IsLikedAction(true);
                }
            });
            // The button is disabled as soon as the request is sent, before the response arrives
            // and whatever its outcome.
            FbLikeButton.Instance.DisableFBButton();
        }
    }

	public void AddObserver( ISocialManagerObserver observer ){
		observers.Add(observer);
	}
	
	public void RemoveObserver( ISocialManagerObserver observer ){
		observers.Remove(observer);
	}

    /// <summary>
    /// Reward amount from remote settings, 50 when the setting is absent.
    /// </summary>
    public int GetFbReward()
    {
        return FetchSettings.GetInstance.GetSetting<int>(50, "socialDetails", "facebookReward");
    }
	
	/// <summary>
	/// True only after a first login has stored a non-zero flag; a missing key and a stored 0 both
	/// mean never connected.
	/// </summary>
	public bool EverConnectedToFB(){
		return KeychainPrefs.HasKey(GameConstants.EVER_FB_CONNECT_PARAM) && KeychainPrefs.GetInt(GameConstants.EVER_FB_CONNECT_PARAM) != 0;
	}
	
	public bool IsConnectedToFB(){	
        return FacebookAndroid.isSessionValid();
	}

    public string GetFBAccessToken()
    {
        return FacebookAndroid.getAccessToken();
    }
    
    [HideInInspector]
    public bool debugConnectedFb = false;
	
	/// <summary>
	/// Handles the plugin's session-opened event in a fixed order: connect delegate and observers,
	/// the first-login flag, any pending share post, the delayed profile fetch, the static success
	/// delegate and finally a deferred like.
	/// </summary>
	private void facebookLogin() {
        Debug.Log("[SocialManager] - Facebook login succeeded, post message = " + useShareMessage);

		if( onFbConnect != null ) 
			onFbConnect();

		
		foreach( ISocialManagerObserver observer in observers ){
			observer.LoggedIntoFacebook();
		}
		
		if( !EverConnectedToFB() ){
            Debug.Log("[SocialManager] - Fb connected for first time!! ");
			OnFirstFbLogin();

            // Saving right away means OnFirstFbLogin fires only on the first login for this
            // keychain, even if the app quits soon after.
            KeychainPrefs.SetInt(GameConstants.EVER_FB_CONNECT_PARAM, 1);

            KeychainPrefs.Save(false);
        }

        var at = GetFBAccessToken();
        
        if (useShareMessage != null)
        {
            Debug.Log("[SocialManager] - share message pending, show fb post dialog now ");
            ShowFacebookPostDialog();
        }
        else
        {
            Debug.Log("[SocialManager] - NO share message pending");
        }
        
        Debug.Log("[SocialManager] - Got token, wait to call graph: " + at);
        StartCoroutine(GetGraphData());
        Debug.Log("[SocialManager] - call OnFbLoginSucceeded callbacks ");
        OnFbLoginSucceeded();
        
        if (DoIsLikedAction != null)
        {
            TryDoLikeAgain();
        }
	}

    /// <summary>
    /// Waits two seconds after login before requesting the player's own profile ("me");
    /// fetchFbDataHandler handles the reply.
    /// </summary>
    private IEnumerator GetGraphData()
    {
        yield return new WaitForSeconds(2.0f);
        Debug.Log("[SocialManager] - Performing facebook graph request...");
        Facebook.instance.graphRequest("me", fetchFbDataHandler);
        Debug.Log("[SocialManager] - Done with facebook graph request...");
    }
	
	/// <summary>
	/// Reads gender and age from the profile, refreshes the options panel, and links the profile to
	/// a game account that has no user id yet.
	/// </summary>
	private void fetchFbDataHandler( string error, object result ) {
        Debug.Log("[SocialManager] - Facebook graph request came back");
        if( error != null ) {
            Debug.Log("[SocialManager] - fetchFbDataHandler - log error");
			Debug.LogError( error );
			return;
		} else {
            Debug.Log("[SocialManager] - fetchFbDataHandler - log result");
			Prime31.Utils.logObject( result );
		}
		
		var data = (IDictionary)result;
		string gender = null;
		int? age = null;
        
        Debug.Log("[SocialManager] - fetchFbDataHandler - get gender");
		if( data.Contains( "gender" ) ){
			var strGen = (string)data["gender"];
			// Only "male" and "female" map to "m" and "f"; any other value leaves gender null.
			if( strGen == "male" ) {
				gender = "m";
			} else if ( strGen == "female" ) {
				gender = "f";
			}
		}

        Debug.Log("[SocialManager] - fetchFbDataHandler - get bday");
        if (data.Contains("birthday"))
		{
			var bday = (string)data["birthday"];
			var now = DateTime.Now;
			var fbBirthday = UtilScript.ParseFBDate(bday);
			if( fbBirthday != null ){
				// Whole years: the year difference, less one if this year's birthday is still
				// ahead.
				age = now.Year - fbBirthday.Value.Year;
				if( now < fbBirthday.Value.AddYears(age.Value) ) age--;
				
				// Just make sure the age is reasonable
				if( age.Value <= 0 || age.Value > 150 ){
					age = null;
				}
			}
		}

        Debug.Log("[SocialManager] - fetchFbDataHandler - attach to bsuser");
        NewOptionsPanel.instance.RefreshLogin();

        if (BSUserManager.Instance.CurrentUser != null)
        {
            Debug.Log("BS user ID = " + BSUserManager.Instance.CurrentUser.UserId);
            // Registration happens only for an account without a user id; an account that already
            // has one is left as it is.
            if (!BSUserManager.Instance.CurrentUser.UserId.HasValue)
            {
                Debug.Log("[SocialManager] - BSUser doesn't have fb id associated with it, get fb data and associate now if possible");
                if (data.Contains("id") && data.Contains("first_name") && data.Contains("last_name"))
                {
                    string fbId = (string)data["id"];
                    string firstName = (string)data["first_name"];
                    string lastName = (string)data["last_name"];
                    string email = null;
                    if (data.Contains("email"))
                        email = (string)data["email"];

                    ulong result_fbId;
                    // The id must parse as an unsigned number and both names must be non-empty,
                    // otherwise nothing is registered.
                    if (ulong.TryParse(fbId, out result_fbId)
                        && !string.IsNullOrEmpty(firstName) && !string.IsNullOrEmpty(lastName))
                    {

                        // Display name is the first name plus the last initial and a period:
                        // "Alex" and "Smith" give "Alex S.".
                        string name = string.Format("{0} {1}.", firstName, lastName[0]);

                        // Get Credentials to re-register                    
                        string token = GetFBAccessToken();

                        // Create the credentials object to recreate the user with
                        BSFacebookCredentials creds = new BSFacebookCredentials(token);

                        Debug.Log("[SocialManager] - FacebookDataHandler - update bs user with fb details");
                        // The numeric id, the optional email, the short name and the current token
                        // go together; email stays null when the profile lacks it.
                        BSUserManager.Instance.DoRegister(result_fbId, email, name, creds);
                    }
                    else
                    {
                        Debug.Log("[SocialManager] -  FacebookDataHandler - Failed to parse user info, can't update BSUser ");
                    }
                }
                else
                {
                    if (BSUserManager.Instance.CurrentUser != null)
                    {
                        if (BSUserManager.Instance.CurrentUser.UserId.HasValue)
                        {
                            Debug.Log("[SocialManager] - FacebookDataHandler - fb data request succeeded, but didn't find what we wanted " + data.ToStringFull());
                        }
                    }
                    
                }
            }
        }
    }

	/// <summary>
	/// Builds the level post and keeps onShare. When logged out it logs in carrying the message, so
	/// facebookLogin opens the post dialog once the session opens; otherwise it opens the dialog
	/// right away.
	/// </summary>
	public void DoFacebookShare( string enemy, string world, int level, Action onShare = null ){
        useShareMessage = GetPostMessage(enemy, world, level);
        onShareSuccessAction = onShare;
		if( !IsConnectedToFB() ){
            Debug.Log("[SocialManager] - Facebook session not valid, prompt login with permissions");
            DoFacebookLogin(useShareMessage);
        }
        else{
            Debug.Log("[SocialManager] - Facebook session valid, doing post");
            ShowFacebookPostDialog();
		}
	}
	
	private string GetPostMessage( string enemy, string world, int level ) {
		return
			"I kicked " + enemy + "'s butt in " + world + " and reached level " + level +"! Check it out at " + cwUrl
			;
	}

	private string GetPostImageUrl()
	{
		return FetchSettings.GetInstance.GetSetting<string>(GameConstants.CW_FB_ICON_URL, "socialDetails", "cwFbIconUrl");
	}

	private string GetURLSuffix() {
		return string.Empty;
	}

	/// <summary>
	/// Uses the pending message as the description, cwUrl as the link and the configured icon as
	/// the picture.
	/// </summary>
	private void ShowFacebookPostDialog() {
        Debug.Log("[SocialManager] - ShowFacebookPostDialog");

        var dict = new Dictionary<string, object>();
        dict["description"] = useShareMessage;
        dict["link"] = cwUrl;
        dict["picture"] = GetPostImageUrl();

        FacebookAndroid.showFacebookShareDialog(dict);
	}

    /// <summary>
    /// Opens a request dialog for inviting friends; without a valid session it only logs an error.
    /// Without friendId the player chooses recipients; with one, "to" holds its decimal string.
    /// </summary>
    public void DoFacebookInvite(ulong? friendId = null)
    {
        if (!IsConnectedToFB())
        {
            Debug.LogError("Trying to invite on FB without logging in!");
            return;
        }
		string inviteMessage = "You've been challenged to a game in Mines & Magic!";
		// The text comes from the InviteMessage setting, with the literal above as its default.
		string message = FetchSettings.GetInstance.GetSetting<string>(inviteMessage, "InviteMessage");
        string title = "apprequests";
        Dictionary<string, object> requestDictionary = new Dictionary<string, object>();
        requestDictionary["message"] = message;
        requestDictionary["title"] = "Invite Friend";
        // Limits the friend selector to people who don't use the app yet.
        requestDictionary["filters"] = "app_non_users";
        if (friendId != null)
        {
            requestDictionary["to"] = ((ulong)friendId).ToString();
        }
        FacebookCombo.showDialog(title, requestDictionary);
    }

    /// <summary>
    /// Same dialog as DoFacebookInvite, but "to" takes a token string and onInvite is kept for
    /// facebookComposerCompleted; when logged out it returns before storing onInvite.
    /// </summary>
    public void DoFacebookInviteWithToken(string friendInviteToken = null, Action onInvite = null)
    {
        if (!IsConnectedToFB())
        {
            Debug.LogError("Trying to invite on FB without logging in!");
            return;
        }
        onInviteSuccessAction = onInvite;
        string inviteMessage = "Come challenge me to a game in Mines & Magic!";
		string message = FetchSettings.GetInstance.GetSetting<string>(inviteMessage, "InviteMessage");
        string title = "apprequests";
        Dictionary<string, object> requestDictionary = new Dictionary<string, object>();
        requestDictionary["message"] = message;
        requestDictionary["title"] = "Invite Friend";
        requestDictionary["filters"] = "app_non_users";
        if (friendInviteToken != null)
        {
            requestDictionary["to"] = friendInviteToken;
        }
        FacebookCombo.showDialog(title, requestDictionary);
    }

    
	
	/// <summary>
	/// Starts login with read permissions only when no valid session exists. With a session it just
	/// records usrShareMsg, which replaces any earlier pending message, even with null.
	/// </summary>
	public void DoFacebookLogin( string usrShareMsg = null ){
        
        Debug.Log("[SocialManager] - DoFacebookLogin, usrShareMsg: " + usrShareMsg);
        
        useShareMessage = usrShareMsg;
        Debug.Log("Connected to FB? "+IsConnectedToFB());
		if( !IsConnectedToFB() ) {
            // Frees unused assets and runs a garbage collection before handing over to the login
            // flow.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
			
			// user_likes covers the me/likes read in CheckLike, and email feeds registration when
			// the profile includes it.
			string[] fbConnectPerms = new string[]{
				"public_profile",
				"email",
                "user_likes",
                "user_friends"
			};

			FacebookAndroid.loginWithReadPermissions(fbConnectPerms);
		}
	}
	
	/// <summary>
	/// Stores logoutDel, replacing any earlier delegate, then asks the plugin to log out.
	/// </summary>
	public void DoFacebookLogout( FbLogoutSuccess logoutDel = null ){
		onFbLogout = logoutDel;
		FacebookAndroid.logout();
	}
	
	private void facebookDialogCompleted( string withUrl ) {
        Debug.Log("[SocialManager] - facebookDialogCompleted - "+withUrl);
		
		if( onFbConnect != null )
			onFbConnect();
        
        if (onShareSuccessAction != null)
        {
            onShareSuccessAction();
            onShareSuccessAction = null;
        }

        if (onInviteSuccessAction != null)
        {
            onInviteSuccessAction();
            onInviteSuccessAction = null;
        }
	}
    
    /// <summary>
    /// The share callback runs only when success is true, while the invite callback runs on any
    /// completion; each is cleared on any completion, so it fires at most once.
    /// </summary>
    private void facebookComposerCompleted(bool success)
    {
        Debug.Log("[SocialManager] - facebookComposerCompleted - success: " + success);
        if (onShareSuccessAction != null)
        {
            if (success) onShareSuccessAction();
            onShareSuccessAction = null;
        }
        if (onInviteSuccessAction != null)
        {
            onInviteSuccessAction();
            onInviteSuccessAction = null;
        }
    }
	
	private void facebookDialogDidntComplete( P31Error error ) {
        Debug.Log("[SocialManager] - facebookDialogDidntComplete: " + error.message);
        onShareSuccessAction = null;
        onInviteSuccessAction = null;

    }

    /// <summary>
    /// Shows an OK dialog, then fires the static failure delegate; pending like or share requests
    /// stay stored.
    /// </summary>
    private void loginFailedEvent(P31Error error)
    {
        Debug.Log("[SocialManager] - Facebook login failed: " + error.message);
        dialog.ShowOk("Unavailable", "Could not reach facebook at this time. If problem persists, check your Settings->Facebook to see if Mines & Magic is enabled.", "Ok", null);
        OnFbLoginFailed();
    }

    private void loggedOutEvent()
    {
		if( onFbLogout != null ) 
			onFbLogout();
		
		foreach( ISocialManagerObserver observer in observers ){
			observer.LoggedOutOfFacebook();
		}
	}
	
	/// <summary>
	/// Call this when the user has completed a game. Optionally records the game and reports whether the play count has reached the reward threshold.
	/// </summary>
	/// <returns><c>true</c>, if user achieved reward, <c>false</c> otherwise.</returns>
	public bool DoesReceiveChallengeReward(bool incrementGameCount){
		// Once the received flag exists this returns false, whatever the count.
		if( !KeychainPrefs.HasKey(fbRwdReceivedKey) ){
			var playCount = KeychainPrefs.GetInt(fbPlaysKey, 0);
			// With incrementGameCount the new count is stored before the comparison, so a call
			// that reaches 2 both records the game and returns true.
			if( incrementGameCount ){
				playCount++;
				KeychainPrefs.SetInt(fbPlaysKey, playCount);
			}
			
			if( playCount >= fbPlays2Reward ){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Grants a RarePack_4: the cards go into the "collection" deck and are saved before the reward
	/// panel shows them with a quantity of 1 each, and onComplete is handed to the panel. The
	/// received flag is set last, which stops DoesReceiveChallengeReward from returning true again.
	/// </summary>
	public void ClaimChallengeReward( Action onComplete ){
		var generateCards = CardPackGenerator.Instance.GeneratePack(CardPackGenerator.PackType.RarePack_4);
        DeckEditor.LoadDeck("collection");
        for ( var i = 0; i < generateCards.Length; i++ )
        {
            DeckEditor.AddCardToDeck(generateCards[i].name);
        }
        DeckEditor.SaveDeckChanges();
		var quantities = new int[ generateCards.Length ];
		for( var i = 0; i < quantities.Length; i++) quantities[i] = 1;
		NewPackRewardPanel.Instance.RewardPack( "New Cards!", generateCards, quantities, CardPackGenerator.PackType.RarePack_4, PurchaseMethod.Awarded, onComplete );
        KeychainPrefs.SetInt(fbRwdReceivedKey, 1);
	}
	
	/// <summary>
	/// Checks only the count, not whether the reward was claimed, so it stays true after claiming.
	/// </summary>
	public bool HasCompletedFbGamesForReward(){
		return KeychainPrefs.GetInt( fbPlaysKey, 0 ) >= fbPlays2Reward;
	}
	

    	/// <summary>
    	/// Parameterless callback types for the connect, logout, login-success, login-failure and
    	/// first-login hooks above.
    	/// </summary>
    	public delegate void FbConnectSuccess();	
	public delegate void FbLogoutSuccess();
	public delegate void FbLoginSucceeded();
	public delegate void FbLoginFailed();
	public delegate void FbFirstLogin();
}

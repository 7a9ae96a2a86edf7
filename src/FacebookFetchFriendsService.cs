/*
 * Fetches the signed-in user's friends and own profile through two separate Facebook graph
 * requests and passes the results to listeners through the public delegate fields. Responses
 * arrive as nested dictionaries and lists. ProcessFriendsWithApp and ProcessMe check the top-level
 * shape, and ParseUsers and ParseUser turn each entry into a FacebookUser, dropping entries they
 * cannot read. Each request reports through its own callback, so FailedWithError can be raised
 * once per request in a single FetchFriends call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookFetchFriendsService : MonoBehaviour {

	public delegate void FetchedFriendsWithAppDelegate(List<FacebookUser> friendsWithApp);
	public delegate void FetchedFriendsWOAppDelegate(List<FacebookUser> friendsWithoutApp);
	public delegate void FetchedLocalUserDelegate(FacebookLocalUser me);
	
	/// <summary>
	/// The delegates start as empty lambdas, so they can be invoked without a null check when no
	/// listener is attached.
	/// </summary>
	public FetchedFriendsWithAppDelegate FetchedFriendsWithApp = (List<FacebookUser> a) => {};
	public FetchedFriendsWOAppDelegate FetchedFriendsNoApp = (List<FacebookUser> a) => {};
	public FetchedLocalUserDelegate FetchedLocalUser = (FacebookLocalUser a) => {};
    public Action<String> FailedWithError = (String a) => {};
	
	public void FetchFriends() {
		Debug.Log("[FacebookFetchFriendsService] - Fetching facebook friends");
		
		// Retrieve logged in user friends
		Dictionary<string,object> parameters = new Dictionary<string, object>();
        // picture.width(100) asks for a 100-pixel-wide picture URL, and limit caps the response at
        // 50 friends; no further pages are requested.
        parameters.Add("fields", "id,picture.width(100),name"); //larger photos
		parameters.Add("limit", "50");
        Prime31.Facebook.instance.graphRequest("v2.3/me/friends", Prime31.HTTPVerb.GET, parameters, (error, response) => {
			if (error == null) {
				// Parse out friends with the app
				if (!ProcessFriendsWithApp(response)) { FailedWithError("Failed to parse fb friends response"); Debug.Log("[FacebookFetchFriendsService] - failed to parse fb friends response"); };
			} else {
				Debug.Log("[FacebookFetchFriendsService] - fb friends failed with error: "+error);
                FailedWithError(error);
			}
		});
		
		// Retrieve logged in user
		Dictionary<string,object> params2 = new Dictionary<string, object>();
		params2.Add("fields", "id,picture.width(100),name,email"); //larger photos
        Debug.Log("Call fb me request: ");
        // Issued right after the friends request without waiting for it, so the two results are
        // independent.
        Prime31.Facebook.instance.graphRequest("me", Prime31.HTTPVerb.GET, params2, (error, response) => {
			if (error == null) {
				// Process self
				if (!ProcessMe(response)) { FailedWithError("Failed to parse fb me response"); Debug.Log("[FacebookFetchFriendsService] - failed to parse fb me response"); };
			} else {
				Debug.Log("[FacebookFetchFriendsService] - fb me failed with error: "+error);
                FailedWithError(error);
			}
		});
	}
	
	// Returns true if successful
	private bool ProcessFriendsWithApp(object response) {
        Debug.Log("Log fb friends with app request response: ");
        Prime31.Utils.logObject(response);
        // The friends payload must be a dictionary whose "data" key holds the list of users.
        if (response == null || !(response is IDictionary)) {
            Debug.Log("Failed parsing FB friends list -> response == null || !(response is IDictionary)");
            return false;
        }
        IDictionary root = (IDictionary) response;
        if (!root.Contains("data") || !(root["data"] is IList)) {
            Debug.Log("Failed parsing FB friends list -> !root.ContainsKey(data) || !(root[data] is IList)");
            return false;
        }
        // Bad entries are dropped inside ParseUsers, so the list can be shorter than "data", or
        // empty, and is still reported as success.
        List<FacebookUser> list = ParseUsers((IList)root["data"]);
        Debug.Log("friends with app: " + list.Count);
        FetchedFriendsWithApp(list);
        return true;
    }
	
	// Returns true if successful
	private bool ProcessMe(object response) {
        Debug.Log("Log fb me request response: ");
        Prime31.Utils.logObject(response);
        if (response == null || !(response is IDictionary)) {
            Debug.Log("Failed parsing ProcessMe FB me request -> response == null || !(response is IDictionary)");
            return false;
        }
		IDictionary root = (IDictionary) response;
        // ParseLocalUser can return null, for an empty dictionary or an unreadable user; listeners
        // then receive null while this still returns true.
        FacebookLocalUser me = ParseLocalUser(root);
        FetchedLocalUser(me);
        Debug.Log("fb me request completed, my email: "+(me != null ? me.Email : null));
        return true;
    }
	
	private List<FacebookUser> ParseUsers(IList rawUsers) {
		List<FacebookUser> users = new List<FacebookUser>();
		foreach (object rawUser in rawUsers) {
	        // Entries that are not dictionaries are skipped.
	        if (rawUser is IDictionary) {
					FacebookUser user = ParseUser((IDictionary)rawUser);
					if (user != null) { users.Add(user); } // Ignore null users
			}
		}
		return users;
	}

	private FacebookUser ParseUser(IDictionary userHashtable) {
		// All three keys are required; a missing one drops only this user, not the whole batch.
		if (!userHashtable.Contains("id") || !userHashtable.Contains("name") || !userHashtable.Contains("picture")) {
			return null;
		}
		long fbId = 0;
	    string friendsUuid = null;
	    string name = null;
		string pictureUrl = null;
		
		// Get Paramaters
		object rawFbId = userHashtable["id"];
		// Numeric ids are converted to long, and the user is dropped if the conversion returns
		// null.
		if (NumberConverter.IsNumeric(rawFbId.GetType())) {
			object longFbId = NumberConverter.Convert(rawFbId, typeof(long));
			if (longFbId != null) {
				fbId = (long)longFbId;
			} else {
				return null;
			}
	    } else if (rawFbId is string) {
				// A string id that parses as a long is used as the numeric id. Any other string is
				// kept as FacebookInviteToken with fbId left at 0. An id of any other type leaves
				// both at their defaults.
				friendsUuid = (string)rawFbId;
				long val = 0;
				if (long.TryParse(friendsUuid, out val)) { // Deal with this deprecated format
					fbId = val;
					friendsUuid = null;
				} else {
					// Must be a fb invite token OR user has not authenticated your app
				}
		}
		object rawName = userHashtable["name"];
		if (rawName is string) {
			name = (string)rawName;
		} else {
			return null;
		}
		object rawPicture = userHashtable["picture"];
		if (rawPicture is IDictionary) {
			IDictionary picMap = (IDictionary)rawPicture;
			// The picture URL is read from the nested path picture.data.url.
			IDictionary dataMap = (IDictionary)picMap["data"];
			pictureUrl = (string)dataMap["url"];
		} else {
			return null;
		}
		
		// Return user
		return new FacebookUser((ulong)fbId, name, pictureUrl) {
			FacebookInviteToken = friendsUuid
		};
	}
	
	// Used for current logged in user
	private FacebookLocalUser ParseLocalUser(IDictionary rawData) {
		// An empty response is treated as no profile.
		if (rawData.Count == 0) {
			return null;
		}
		FacebookUser user = ParseUser(rawData);
		if (user != null)
		{
			// Email is optional: if it is absent or not a string, the local user is still built
			// with a null email.
			if(rawData.Contains("email"))
            {
                object rawEmail = rawData["email"];
                if(rawEmail is string)
                {
				    return new FacebookLocalUser(user, (string)rawEmail);
                }
            }
            return new FacebookLocalUser(user, null);
		}
		return null;
	}
}

/*
 * Logs a user in or updates a user's details with PUT requests to /user paths. Configure turns the
 * secret off, LoginUser keeps it off and UpdateUser turns it on, so the flag follows whichever
 * call ran last. Both replies go through OnData, which parses the user, takes any new secret from
 * the X-Secret header and passes the user, the secret and the raw JSON to OnUpdateUserSuccess.
 */
using System.Text;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using BSAmazonUtils;

public class BSUpdateUserService : BSPutService
{
    public delegate void UpdateUserSuccess(BSUser user, string secret, string json);
    public UpdateUserSuccess OnUpdateUserSuccess = (BSUser user, string secret, string json) => {
    };

    public delegate void UpdateUserFailure(BSError error);
    public UpdateUserFailure OnUpdateUserFailure = (BSError error) => {
	};

    public BSUpdateUserService()
	{
	}

    protected override void Configure()
    {
        this.addSecret = false;
        this.reauthenticateOnSecretError = false;
        this.expectingJSON = true;
    }

    private bool UsingSecret
    {
        set
        {
            this.addSecret = value;
        }
    }

    //persistentData/user/{uuid}:
    public void LoginUser(string uuid, BSUserDetails details, string tokenOrNull, BSCredentials credentials, float? rating)
	{
        // This is set on every call because both methods share the one addSecret flag.
        UsingSecret = false;

        Dictionary<string, object> jsonData = new Dictionary<string, object>();

        // The platform constant picks the token key: the two iOS values send APNToken and "Google"
        // sends GCMToken. Any other platform sends no token, even when one is given.
        if (((string)GameConstants.app_platform == "iOS-Free" || (string)GameConstants.app_platform == "iOS-Payed"))
        {
            if (tokenOrNull != null)
            {
                jsonData["APNToken"] = tokenOrNull;
            }
        }

        if (("Google" == (string)GameConstants.app_platform))
        {
            if (tokenOrNull != null)
            {
                jsonData["GCMToken"] = tokenOrNull;
            }
        }

        if (rating != null)
        {
            jsonData["Rating"] = (float)rating;
        }

        string userInfo = null;
        // UserId is used instead of UserUniq when both are set.
        if (details != null)
        {
            if (details.UserId != null)
            {
                userInfo = "UserId=" + EscapeURIPathComponent(((ulong)details.UserId).ToString());
            }
            else if (details.UserUniq != null)
            {
                userInfo = "UserUniq=" + EscapeURIPathComponent(details.UserUniq);
            }
        }

        Dictionary<string, string> headers = null;
        if (credentials != null)
        {
            headers = credentials.GetHeaders();
        }

        string subpath = "/user";
        // A uuid selects /user/{uuid} and the details query is dropped. Without a uuid the path is
        // /user?UserId=… or /user?UserUniq=…, or plain /user when the details give neither.
        if (uuid != null)
        {
            subpath = "/user/" + EscapeURIPathComponent(uuid);
        }
        else
        {
            if (userInfo != null)
            {
                subpath = "/user?" + userInfo;
            }

        }


        ExecuteServiceCall(subpath, jsonData, headers);
	}

    //persistentData/user/{uuid}:
    public void UpdateUser(string uuid, BSUserDetails details)
    {
        UsingSecret = true;

        Dictionary<string, object> jsonData = new Dictionary<string, object>();
        // details must not be null here; only its non-null fields reach the body.
        details.AddToJSON(jsonData);

        Debug.Log("BSUpdateUserService: execute service call");
        ExecuteServiceCall("/user/" + EscapeURIPathComponent(uuid), jsonData);
    }
	protected override void OnData(byte[] data)
	{
		string json = System.Text.Encoding.UTF8.GetString(data);
		BSUser user = new BSUser(json);

		string newSecret = request.response.headers.Get("X-Secret");
        // An empty header becomes null, so callers get null whenever no new secret came back.
        if (string.IsNullOrEmpty(newSecret)) {
            newSecret = null;
        }

        OnUpdateUserSuccess(user, newSecret, json);

        Debug.Log("BSUpdateUserService - update user success: " + json);
        base.OnData(data);
	}
	
	protected override void OnFailed(BSError error)
	{
        Debug.Log("BSUpdateUserService - update user failed: " + error.Message);
        OnUpdateUserFailure(error);
	}
}

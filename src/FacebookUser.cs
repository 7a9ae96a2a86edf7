/*
 * Holds a Facebook friend's id, name, profile picture URL and an optional invite token, and orders
 * users by name through IComparable. It also generates random mock lists for testing.
 */
using System.Collections.Generic;
using UnityEngine;

using P31RestKit;

public class FacebookUser : System.IComparable
{
    private ulong facebookId;
	private string facebookName;
	private string facebookProfilePicURL;
    private string inviteToken; // only applies to non-app users
    
    public FacebookUser(ulong fbId, string fbName, string fbPicURL)
	{
        this.facebookId = fbId;
		this.facebookName = fbName;
		this.facebookProfilePicURL = fbPicURL; //pic URL needs to be in the form: https://graph.facebook.com/$FACEBOOK_ID/picture?type=large
    }
    
    public string FacebookInviteToken
    {
        get {
            return inviteToken;
        }
        set {
            inviteToken = value;
        }
    }
    
    /// <summary>
    /// Writable, so mock non-app users can be given id 0.
    /// </summary>
    public ulong FacebookId
    {
        get {
            return facebookId;
        }
        set{
            facebookId = value;
        }
    }
    
    public string FacebookName
	{
		get {
			return facebookName;
		}
	}
	
	public string FacebookProfilePicURL
	{
		get {
			return facebookProfilePicURL;
		}
	}
	
	public override string ToString ()
	{
        return string.Format ("[FacebookUser {0} - {1}]", facebookId, facebookName);
    }

	/// <summary>
	/// Makes 30 to 59 users, since the integer Range excludes its maximum. All share one id and get
	/// a random lowercase first letter, then are sorted by name. Non-app mocks get id 0 and a
	/// placeholder token.
	/// </summary>
	public static List<FacebookUser> GetMockUsers(bool makeNonApp = false) {
		List<FacebookUser> returnValue = new List<FacebookUser>();
		int count = UnityEngine.Random.Range(30, 60);
		for(int i = 0; i < count; i++) {
			FacebookUser newUser = new FacebookUser(123456789, GetLetter() + "Sample Player", "https://graph.facebook.com/123456789/picture?type=large");
			if(makeNonApp) {
				newUser.FacebookId = 0;
                newUser.inviteToken = "this-is-a-fake-token";
            }
            returnValue.Add(newUser);
        }
        returnValue.Sort();

        return returnValue;
    }

    public static List<FacebookUser> GetEmptyUsers()
    {
        return new List<FacebookUser>();
    }

	/// <summary>
	/// Scales Random.value by 25, floors it and offsets it from 'a' (97). For example, 0.5 gives
	/// 12.5, then 12, then 'm'.
	/// </summary>
	public static char GetLetter() {
		var r = UnityEngine.Random.value;
		var standardized = r*25;
		var ascii = Mathf.FloorToInt(standardized);
		char letter = (char) (ascii + 97);
		return letter;
	}

    #region IComparable implementation
    public int CompareTo (object otherObj)
    {
		// A non-FacebookUser argument throws InvalidCastException, and null throws when its name
		// is read.
		FacebookUser sortingObj = (FacebookUser) otherObj;
        return this.facebookName.CompareTo(sortingObj.facebookName);
    }

    #endregion

    
}

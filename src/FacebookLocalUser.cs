/*
 * A FacebookUser that also carries an email. The second constructor copies id, name and picture
 * URL from another user, but not its invite token.
 */
using UnityEngine;

using P31RestKit;

public class FacebookLocalUser : FacebookUser
{
    private string email;

	public FacebookLocalUser(ulong fbId, string fbName, string fbPicURL, string fbEmail) : base(fbId, fbName, fbPicURL)
	{
        this.email = fbEmail;
    }

    public FacebookLocalUser(FacebookUser user, string fbEmail) : base(user.FacebookId, user.FacebookName, user.FacebookProfilePicURL)
    {
        this.email = fbEmail;
    }
    
    public string Email {
		get {
			return email;
		}
	}
}

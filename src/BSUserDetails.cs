/*
 * Carries optional user fields to send. AddToJSON writes only the fields that are non-null, so
 * unset fields are left out of the request body instead of being sent as null.
 */
using System.Collections.Generic;
using UnityEngine;

public class BSUserDetails
{

    public string Name;
    public string Email;
	public string UserUniq;
	public ulong? UserId;
	
	public BSUserDetails()
	{
	}

    public void AddToJSON(Dictionary<string, object> jsonDict)
    {
        if (Name != null)
        {
            jsonDict["Name"] = Name;
        }

        if (UserUniq != null)
        {
            jsonDict["UserUniq"] = UserUniq;
        }

        if (UserId != null)
        {
            jsonDict["UserId"] = UserId;
        }

        if (Email != null)
        {
            jsonDict["Email"] = Email;
        }
    }
}

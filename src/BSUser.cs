/*
 * Holds a user record parsed from a JSON object, or a partial one that PartialUser builds from the
 * fields a game keeps about its opponent. ParseDict sets a field only when its key is present, so
 * missing keys leave the defaults: null strings and id, zero counts and DateTime.MinValue. Apart
 * from ClearUserId, nothing changes a user after construction.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class BSUser
{
    private string _Uuid;
    private string _Name;
    private string _UserUniq;
    private string _Email;
    private ulong? _UserId;
    private DateTime _LastLoginAt;
    private DateTime _FirstLoginAt;
	private int _Wins;
	private int _Losses;

    private BSUser()
	{
	}
	
	public BSUser(Dictionary<string, object> obj)
	{
        ParseDict(obj);
	}
	
	public BSUser(string json)
	{
        Dictionary<string, object> obj = (Dictionary<string, object>)Json.Deserialize(json);
        ParseDict(obj);
	}

    /// <summary>
    /// Used by BSGame.OtherUser; Email, the counts and the dates stay at their defaults.
    /// </summary>
    public static BSUser PartialUser(string uuid, string name, string userUniq, ulong? userId)
    {
        BSUser user = new BSUser();
        user._Uuid = uuid;
        user._Name = name;
        user._UserUniq = userUniq;
        user._UserId = userId;
        return user;
    }

    public string Uuid
    {
        get
        {
            return _Uuid;
        }
    }

    public string Name
    {
        get
        {
            return _Name;
        }
    }

    public string UserUniq
    {
        get
        {
            return _UserUniq;
        }
    }

    public string Email
    {
        get
        {
            return _Email;
        }
    }

    public ulong? UserId
    {
        get
        {
            return _UserId;
        }
    }

    public DateTime LastLoginAt
    {
        get
        {
            return _LastLoginAt;
        }
    }

    public DateTime FirstLoginAt
    {
        get
        {
            return _FirstLoginAt;
        }
    }

    public int Wins {
		get {
			return _Wins;
		}
	} 
	
	public int Losses {
		get {
			return _Losses;
		}
	}

    private void ParseDict(Dictionary<string, object> obj)
    {
        object uuidObj;
        if (obj.TryGetValue("Uuid", out uuidObj))
        {
            _Uuid = (uuidObj as string);
        }

        object nameObj;
        if (obj.TryGetValue("Name", out nameObj))
        {
            _Name = (nameObj as string);
        }

        object userUniqObj;
        if (obj.TryGetValue("UserUniq", out userUniqObj))
        {
            _UserUniq = (userUniqObj as string);
        }

        object emailObj;
        if (obj.TryGetValue("Email", out emailObj))
        {
            _Email = (emailObj as string);
        }

        object winsObj;
        if (obj.TryGetValue("Wins", out winsObj))
        {
            // Counts go through ToString and ulong.TryParse, so both numbers and numeric strings
            // are accepted. Negative, fractional or non-numeric text leaves the field unchanged,
            // and a JSON null throws on ToString.
            string winsString = winsObj.ToString();
            ulong gamesWon;
            if (ulong.TryParse(winsString, out gamesWon))
            {
                _Wins = (int)gamesWon;
            }
        }

        object lossesObj;
        // Losses are read from the key "Loses", not "Losses".
        if (obj.TryGetValue("Loses", out lossesObj))
        {
            string lossesString = lossesObj.ToString();
            ulong gamesLost;
            if (ulong.TryParse(lossesString, out gamesLost))
            {
                _Losses = (int)gamesLost;
            }
        }
		
        object userIdObj;
        if (obj.TryGetValue("UserId", out userIdObj))
        {
            // This is parsed the same way as the counts. It is the only nullable number, so a
            // failed parse keeps it null on a new user.
            string userIdString = userIdObj.ToString();
            ulong userId;
            if (ulong.TryParse(userIdString, out userId))
            {
                _UserId = userId;
            }
        }

        object lastLoginAtObj;
        DateTime lastLoginAtDate;
        // As in BSGame, date text that won't parse is ignored, but a value that is not a string
        // makes the cast throw.
        if (obj.TryGetValue("LastLoginAt", out lastLoginAtObj) && DateTime.TryParse((string)lastLoginAtObj, out lastLoginAtDate))
        {
            _LastLoginAt = lastLoginAtDate;
        }

        object firstLoginAtObj;
        DateTime firstLoginAtDate;
        if (obj.TryGetValue("FirstLoginAt", out firstLoginAtObj) && DateTime.TryParse((string)firstLoginAtObj, out firstLoginAtDate))
        {
            _FirstLoginAt = firstLoginAtDate;
        }


    }

    /// <summary>
    /// Clears only the numeric id; UserUniq and the other fields are kept.
    /// </summary>
    public void ClearUserId()
    {
        _UserId = null;
    }

	public override string ToString ()
	{
		// Email, Wins and Losses are not part of this text.
		return string.Format ("[BSUser: Uuid={0}, Name={1}, UserUniq={2}, UserId={3}, LastLoginAt={4}, FirstLoginAt={5}]", Uuid, Name, UserUniq, UserId, LastLoginAt, FirstLoginAt);
	}
	
}

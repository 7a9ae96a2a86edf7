/*
 * Holds one game's state as read from a JSON object whose keys match the field names. Every
 * constructor goes through ParseDict, which assigns a field only when its key is present. That
 * lets the copy constructor clone a game and then lay a partial dictionary of changes over it.
 * Apart from RandomGame, ChallengeGame and tempMarkedFinished, nothing changes after construction,
 * so a changed game is a new instance, as BSNotifyGameService does when it clears Notify.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class BSGame
{
    private DateTime _FirstTurnAt;
    private DateTime _LastTurnAt;
    private string _UuidChallenge;
    private string _OtherName;
    private string _OtherUserUniq;
    private ulong? _OtherUserId;
    private string _OtherUuid;
    private string _Status;
    private long _Turn;
    private bool _Notify;
    private bool _Random;
    private string _Url;
    private string _ShortData;
    private string _Uuid;
    private string _UuidOne;
    private string _UuidTwo;
    private string _UuidTurn;
    /// <summary>
    /// Neither parser reads this and the copy constructor does not copy it, so a copy always starts
    /// with false.
    /// </summary>
    public bool tempMarkedFinished = false;

    /// <summary>
    /// The copy constructor shares this reference with the original instead of copying the linked
    /// game.
    /// </summary>
    public BSGame ChallengeGame = null;



    private BSGame()
	{
	}
	
	public BSGame(Dictionary<string, object> obj)
	{
        ParseDict(obj);
	}
	
	public BSGame(string json)
	{
        // The result of Json.Deserialize is cast straight to a dictionary, so JSON whose root is
        // not an object throws InvalidCastException here.
        Dictionary<string, object> obj = (Dictionary<string, object>)Json.Deserialize(json);
        ParseDict(obj);
	}

    /// <summary>
    /// Copies every parsed field from original and then applies changes through ParseDict, so keys
    /// missing from changes keep the original's values. For example, changes of {"Notify": false}
    /// give an identical game with only Notify cleared.
    /// </summary>
    public BSGame(BSGame original, Dictionary<string, object> changes=null)
    {
        _FirstTurnAt = original.FirstTurnAt;
        _LastTurnAt = original.LastTurnAt;
        _UuidChallenge = original.UuidChallenge;
        _OtherName = original.OtherName;
        _OtherUserUniq = original.OtherUserUniq;
        // A null OtherUserId is left at the field default, which is also null.
        if (original.OtherUserId != null)
        {
            _OtherUserId = original.OtherUserId.Value;
        }
        _OtherUuid = original.OtherUuid;
        _Status = original.Status;
        _Turn = original.Turn;
        _Notify = original.Notify;
        _Random = original.RandomGame;
        _Url = original.Url;
        _ShortData = original.ShortData;
        _Uuid = original.Uuid;
        _UuidOne = original.UuidOne;
        _UuidTwo = original.UuidTwo;
        _UuidTurn = original.UuidTurn;

        this.ChallengeGame = original.ChallengeGame;


        if (changes != null)
        {
            ParseDict(changes);
        }
    }


	public DateTime FirstTurnAt
    {
        get
        {
            return _FirstTurnAt;
        }
    }

    public DateTime LastTurnAt
    {
        get
        {
            return _LastTurnAt;
        }
    }

    public string UuidChallenge
    {
        get
        {
            return _UuidChallenge;
        }
    }

    public string OtherName
    {
        get
        {
            return _OtherName;
        }
    }

    public string OtherUserUniq
    {
        get
        {
            return _OtherUserUniq;
        }
    }

    public ulong? OtherUserId
    {
        get
        {
            return _OtherUserId;
        }
    }

	public string OtherUuid
    {
        get
        {
            return _OtherUuid;
        }
    }

    public string Status
    {
        get
        {
            return _Status;
        }
    }

	public long Turn
    {
        get
        {
            return _Turn;
        }
    }

    public bool Notify
    {
        get
        {
            return _Notify;
        }
    }

    public bool RandomGame
    {
        set
        {
            _Random = value;
        }
        get
        {
            return _Random;
        }
    }

    public string Url
    {
        get
        {
            return _Url;
        }
    }

    public string ShortData {
		get {
			return _ShortData;
		}
	}

    public string Uuid
    {
        get
        {
            return _Uuid;
        }
    }

	public string UuidOne
    {
        get
        {
            return _UuidOne;
        }
    }

	public string UuidTwo
    {
        get
        {
            return _UuidTwo;
        }
    }

	public string UuidTurn
    {
        get
        {
            return _UuidTurn;
        }
    }

    public BSUser OtherUser
    {
        get
        {
            // Builds a new partial BSUser on every read from the four stored opponent fields; the
            // user's other fields stay at their defaults.
            return BSUser.PartialUser(_OtherUuid, _OtherName, _OtherUserUniq, _OtherUserId);
        }
    }

    /// <summary>
    /// A missing key leaves the current value untouched. A key that is present with a null value
    /// clears the string fields read with "as".
    /// </summary>
    private void ParseDict(Dictionary<string, object> obj)
    {
        object firstTurnAtObj;
        DateTime firstTurnAtDate;
        // The text is parsed with DateTime.TryParse under the current culture, and text that won't
        // parse leaves the field unchanged. A value that is not a string makes the (string) cast
        // throw.
        if (obj.TryGetValue("FirstTurnAt", out firstTurnAtObj) && DateTime.TryParse((string)firstTurnAtObj, out firstTurnAtDate))
        {
            _FirstTurnAt = firstTurnAtDate;
        }

        object lastTurnAtObj;
        DateTime lastTurnAtDate;
        if (obj.TryGetValue("LastTurnAt", out lastTurnAtObj) && DateTime.TryParse((string)lastTurnAtObj, out lastTurnAtDate))
        {
            _LastTurnAt = lastTurnAtDate;
        }

        object uuidChallengeObj;
        if (obj.TryGetValue("UuidChallenge", out uuidChallengeObj))
        {
            // This uses a hard cast, unlike the other strings, so a value that is not a string
            // throws instead of becoming null.
            _UuidChallenge = (string)uuidChallengeObj;
        }

        object otherNameObj;
        if (obj.TryGetValue("OtherName", out otherNameObj))
        {
            _OtherName = (otherNameObj as string);
        }

        object otherUserUniqObj;
        if (obj.TryGetValue("OtherUserUniq", out otherUserUniqObj))
        {
            _OtherUserUniq = (otherUserUniqObj as string);
        }

        object otherUserIdObj;
        if (obj.TryGetValue("OtherUserId", out otherUserIdObj))
        {
            // Convert accepts the numeric types the JSON parser produces and numeric strings, and
            // it turns a null value into 0. A negative number throws OverflowException.
            _OtherUserId = Convert.ToUInt64(otherUserIdObj);
        }

        object otherUuidObj;
        if (obj.TryGetValue("OtherUuid", out otherUuidObj))
        {
            _OtherUuid = (otherUuidObj as string);
        }

        object statusObj;
        if (obj.TryGetValue("Status", out statusObj))
        {
            _Status = (statusObj as string);
        }

        object turnObj;
        if (obj.TryGetValue("Turn", out turnObj))
        {
            // Uses the same conversion as OtherUserId, but signed.
            _Turn = Convert.ToInt64(turnObj);
        }

        object notifyObj;
        // Only a real boolean is taken; any other value, including the string "true", leaves
        // Notify as it was.
        if (obj.TryGetValue("Notify", out notifyObj) && notifyObj is bool)
        {
            _Notify = (bool)notifyObj;
        }

		object randomObj;
		if (obj.TryGetValue("Random", out randomObj) && randomObj is bool)
		{
			_Random = (bool)randomObj;
		}

        object urlObj;
        if (obj.TryGetValue("Url", out urlObj))
        {
            _Url = (urlObj as string);
        }

		object shortDataObj;
		if (obj.TryGetValue("ShortData", out shortDataObj))
		{
			_ShortData = (shortDataObj as string);
		}

        object uuidObj;
        if (obj.TryGetValue("Uuid", out uuidObj))
        {
            _Uuid = (uuidObj as string);
        }

		object uuidOneObj;
		if (obj.TryGetValue("UuidOne", out uuidOneObj))
		{
			_UuidOne = (uuidOneObj as string);
		}

		object uuidTwoObj;
		if (obj.TryGetValue("UuidTwo", out uuidTwoObj))
		{
			_UuidTwo = (uuidTwoObj as string);
		}

		object uuidTurnObj;
		if (obj.TryGetValue("UuidTurn", out uuidTurnObj))
		{
			_UuidTurn = (uuidTurnObj as string);
		}
    }
}

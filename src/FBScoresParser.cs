/*
 * Turns a multi-query FQL response into a ranked list of friend scores plus the current player.
 * ParseFQLResponse clears the previous results, checks that the response holds a data list, and
 * groups its rows into named result sets. It then requires friends, scores and user sets to be
 * present. Friends are parsed first into parsedValues keyed by id, and scores are attached only to
 * ids already present there. The entries are then sorted into scoreList, and the current player is
 * taken from the user set; each call discards the results of the one before.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class FBScoresParser
{
    // parsed values, keyed by user id
    Dictionary<string, FBScore> parsedValues;

    public List<FBScore> scoreList;
    public FBPlayer currentPlayer;

    /// <summary>
    /// Returns false as soon as the shape is wrong. Because BuildScoreList always assigns
    /// scoreList, the final result depends on whether a current player could be parsed.
    /// </summary>
    public bool ParseFQLResponse(object response)
    {
        Reset();

        if (response == null || !(response is IDictionary))
        {
            return false;
        }

        IDictionary responseDict = (IDictionary)response;

        if (!responseDict.Contains("data") || !(responseDict["data"] is IList))
        {
            return false;
        }

        IList dataArray = (IList)responseDict["data"];

        Dictionary<string, IList> resultSets = ParseResultSets(dataArray);

        if (!resultSets.ContainsKey("scores") || !resultSets.ContainsKey("friends") || !resultSets.ContainsKey("user"))
        {
            return false;
        }

        // Friends must be parsed before scores, since ParseScores only updates entries that
        // already exist in parsedValues.
        ParseFriends(resultSets["friends"]);  // Fill in the parsedValues data structure with friends
        ParseScores(resultSets["scores"]);    // Fill in parsedValues with scores of Users
        BuildScoreList(); // Transform parsedValues into a list of FBScores that can be sorted

        ParseCurrentPlayer(resultSets["user"]);

        return (scoreList != null && currentPlayer != null);
    }

    void Reset()
    {
        parsedValues = new Dictionary<string, FBScore>();
        scoreList = null;
        currentPlayer = null;
    }

    /// <summary>
    /// Maps each row's name to its fql_result_set list. Rows that are not dictionaries or lack
    /// either field are skipped, and a later row with the same name replaces an earlier one.
    /// </summary>
    Dictionary<string, IList> ParseResultSets(IList dataArray)
    {
        Dictionary<string, IList> resultSets = new Dictionary<string, IList>();

        foreach (object row in dataArray)
        {
            IDictionary rowAsDict = row as IDictionary;
            if (rowAsDict == null)
            {
                continue;
            }

            string name = null;
            IList fqlResultSet = null;

            if (rowAsDict.Contains("name") && rowAsDict["name"] is string)
            {
                name = (string)rowAsDict["name"];
            }

            if (rowAsDict.Contains("fql_result_set") && rowAsDict["fql_result_set"] is IList)
            {
                fqlResultSet = (IList)rowAsDict["fql_result_set"];
            }

            if (name != null && fqlResultSet != null)
            {
                resultSets[name] = fqlResultSet;
            }
        }

        return resultSets;
    }

    /// <summary>
    /// Each friend gets an FBScore with no score yet. A friend without a usable id and name is
    /// skipped, and a repeated id replaces the earlier entry.
    /// </summary>
    void ParseFriends(IList friendsArray)
    {
        foreach (object friend in friendsArray)
        {
            IDictionary friendHashtable = friend as IDictionary;
            if (friendHashtable == null)
            {
                continue;
            }

            // friendPlayer is a representation of the user, as a FBPlayer
            FBPlayer friendPlayer = ParseUser(friendHashtable);
            if (friendPlayer == null)
            {
                continue;
            }

            FBScore friendscore = new FBScore();
            friendscore.player = friendPlayer;

            parsedValues[friendPlayer.facebookId] = friendscore;
        }
    }

    /// <summary>
    /// Takes the first entry that parses as a user; if none does, currentPlayer stays null and
    /// ParseFQLResponse returns false.
    /// </summary>
    void ParseCurrentPlayer(IList userArray)
    {
        foreach (object user in userArray)
        {
            IDictionary userHashtable = user as IDictionary;
            if (userHashtable == null)
            {
                continue;
            }

            FBPlayer player = ParseUser(userHashtable);
            if (player == null)
            {
                continue;
            }

            currentPlayer = player;

            break;
        }
    }

    /// <summary>
    /// Requires a numeric uid and a string name and otherwise returns null; pic_square is optional.
    /// The id is converted to long and then to text, so a uid of 42 becomes the key "42", which
    /// must match the score rows' user_id strings.
    /// </summary>
    FBPlayer ParseUser(IDictionary userHashtable)
    {
        long? id = null;
        string name = null;
        string profilePicUrl = null;

        if (userHashtable.Contains("uid"))
        {
            object idAsValue = userHashtable["uid"];
            if (NumberConverter.IsNumeric(idAsValue.GetType()))
            {
                object data2 = NumberConverter.Convert(idAsValue, typeof(long));
                if (data2 != null)
                {
                    id = (long)data2;
                }
            }
        }

        if (userHashtable.Contains("name") && userHashtable["name"] is string)
        {
            name = (string)userHashtable["name"];
        }

        if (userHashtable.Contains("pic_square") && userHashtable["pic_square"] is string)
        {
            profilePicUrl = (string)userHashtable["pic_square"];
        }

        if (id.HasValue && name != null)
        {
            string facebookId = id.Value.ToString();
            return new FBPlayer
            {
                facebookId = facebookId,
                name = name,
                profilePicUrl = profilePicUrl
            };
        }

        return null;
    }

    void ParseScores(IList scoresArray)
    {
        // scores loop
        foreach (object score in scoresArray)
        {
            IDictionary scoreHashtable = score as IDictionary;
            if (scoreHashtable == null)
            {
                continue;
            }

            // userId = data.user_id
            string userId = null;
            // A row counts only if user_id is a string and value is numeric. Rows for ids not
            // among the parsed friends are ignored, and a later row for the same id overwrites the
            // score.
            long? scoreValue = null;

            // user_id
            if (scoreHashtable.Contains("user_id") && scoreHashtable["user_id"] is string)
            {
                userId = (string)scoreHashtable["user_id"];
            }

            // scoreValue = data.value
            if (scoreHashtable.Contains("value"))
            {
                object scoreAsValue = scoreHashtable["value"];
                if (NumberConverter.IsNumeric(scoreAsValue.GetType()))
                {
                    object data2 = NumberConverter.Convert(scoreAsValue, typeof(long));
                    if (data2 != null)
                    {
                        scoreValue = (long)data2;
                    }
                }
            }

            FBScore currentScore;
            if (
                scoreValue.HasValue &&
                userId != null &&
                parsedValues.TryGetValue(userId, out currentScore)
            )
            {
                currentScore.score = scoreValue;
            }
        }
    }

    List<FBScore> BuildScoreList()
    {
        scoreList = new List<FBScore>(parsedValues.Values);
        scoreList.Sort(delegate(FBScore x, FBScore y)
        {
            // Sorts from highest to lowest score, treating a missing score as 0: scores 50, none
            // and 120 come out as 120, 50, none. List.Sort is not stable, so the order among equal
            // scores is not fixed.
            return y.score.GetValueOrDefault().CompareTo(x.score.GetValueOrDefault());
        });

        return scoreList;
    }
}

/*
 * Tracks the player's Facebook score and friends' scores through Prime31 graph requests.
 * RefreshScore, run at start, on resume and on connect, fetches "me/scores" into currentScore and
 * runs an FQL multi-query whose parsed results fill friendsScores and currentPlayer. ReportScore
 * posts only scores above the known one, and when none is known yet it defers the post to the
 * refresh callback. The cached lists feed a sorted leaderboard and a tombstone tracker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using PlayerPrefs = KeychainPrefs;
using P31RestKit;

public class FBScoreManager : MonoBehaviour
{
	/// <summary>
	/// Three named FQL queries in one request: friends' scores, friends who use the app, and the
	/// current user.
	/// </summary>
	private const string FriendsScoresFQL = "{\"scores\" : \"SELECT user_id,value FROM score WHERE user_id IN (SELECT uid2 FROM friend WHERE uid1 = me())\", \"friends\" : \"SELECT uid, name, pic_square FROM user WHERE is_app_user AND uid IN (SELECT uid2 FROM friend WHERE uid1 = me())\",\"user\" : \"SELECT uid, name, pic_square FROM user WHERE uid = me()\"}";
	
	private SocialManager socialManager;
	
	/// <summary>
	/// Null until a score fetch succeeds; a player with no score on Facebook is stored as 0.
	/// </summary>
	private long? currentScore = null;
	private List<FBScore> friendsScores = null;
	private FBPlayer currentPlayer = null;
	
	void Awake()
	{
		socialManager = GetComponent<SocialManager>();
	}

	// Use this for initialization
	void Start ()
	{
		RefreshScore();
	}
	
	void OnApplicationPause( bool paused ) {
		if(!paused) {
			RefreshScore();
		}
	}
	
	bool FacebookAvailable ()
	{
		return socialManager.IsConnectedToFB() && Application.internetReachability != NetworkReachability.NotReachable;
	}
	
	public void ConnectedToFacebook()
	{
		RefreshScore(); 
	}
	
	/// <summary>
	/// Returns true only when a POST is sent right away. With currentScore 500, a score of 700 is
	/// posted, while 400 returns false; with no known score, it refreshes first and returns false.
	/// </summary>
	public bool ReportScore(long score)
	{
		if(!FacebookAvailable()) {
			return false;
		}
		
		if(currentScore == null)
		{	
			RefreshScore(score);
		}
		else if(score > currentScore)
		{
			DoReportScore(score);
			return true;
		}
		
		return false;
	}
	
	private void RefreshScore(long? scoreToReport=null) { 
			
		if(!FacebookAvailable()) {
			return;
		}
		
		Prime31.Facebook.instance.graphRequest("me/scores", (string error, object response) =>
		{
			long newScore;
			if(string.IsNullOrEmpty(error) && ParseScore(response, out newScore))
			{
				currentScore = newScore;
				
				// Calling ReportScore again now that currentScore is set lets the deferred score
				// be posted only if it beats the fetched one.
				if(scoreToReport != null && scoreToReport>currentScore)
				{
					ReportScore((long) scoreToReport);
				}	
			}
			else
			{
				Debug.Log("[FB] error getting score: Failed to parse score:" + error);
			}
		});
		
		Dictionary<string, object> queryArgs = new Dictionary<string, object>{{ "q", FriendsScoresFQL }};
		Prime31.Facebook.instance.graphRequest("fql", Prime31.HTTPVerb.GET, queryArgs, (string error, object response) => 
		{	
			if(error == null)
			{		
				FBScoresParser parser = new FBScoresParser();
				if(parser.ParseFQLResponse(response))
				{
					friendsScores = parser.scoreList;
					currentPlayer = parser.currentPlayer;
				}
			}
			else
			{
				Debug.Log("[FB] Scores error: "+error);
			}
		});
	}
	
	/// <summary>
	/// Returns false only for a response that is not a dictionary with a "data" list. An empty
	/// list, a missing "score" or an unconvertible value all return true with value 0.
	/// </summary>
	bool ParseScore(object response, out long value)
	{
		value = 0;
		
		if(response == null)
		{
			Debug.LogError("FBScoreManager.ParseScore - response is null");
			return false;
		}
		
		if(response is IDictionary == false)
		{
			Debug.LogError("FBScoreManager.ParseScore - response is not IDictionary");
			return false;
		}
		
		IDictionary responseDictionary = (IDictionary)response;
	
		//Response doesn't have any
		if(responseDictionary.Contains("data") == false || responseDictionary["data"] is IList == false)
		{
			Debug.LogError("FBScoreManager.ParseScore - response doesn't have data root");
			return false;
		}
		
		//No score reported
		//Yes, Facebook actually puts a empty array in data when there are no scores,
		//not a dictionary that contains an empty data array.
		if(((IList)responseDictionary["data"]).Count == 0)
		{
			return true;
		}
		
		IList resultList = (IList)responseDictionary["data"];
		IDictionary result = (IDictionary)resultList[0];
		
		if(result.Contains("score") == false)
		{
			//This should actually never happen, given we handled the special case above
			//where data contained an empty list
			return true;
		}
		
		object scoreObject = NumberConverter.Convert(result["score"], typeof(long));
		
		if(scoreObject == null)
		{
			return true;
		}
		
		value = (long)scoreObject;
		
		return true;
	}
		
	void DoReportScore(long score)
	{
		Dictionary<string, object> args = new Dictionary<string, object>{{ "score", score.ToString() }};
		Prime31.Facebook.instance.graphRequest("me/scores", Prime31.HTTPVerb.POST, args, (string error, object response) =>
		{
			if(error == null && response is bool && (bool)response)
			{
				// The known score is raised only when Facebook answers with true; a false answer
				// with no error changes nothing and is not logged.
				currentScore = score;
			}
			else if(error != null)
			{
				UtilScript.Log("[FB] Score report failed: " + error);
			}
		});
	}
	
	public List<FBScore> BuildPresentableScoreList()
	{
		if(this.currentScore == null)
		{
			UtilScript.Log("SocialManager.BuildPresentableScoreList - currentScore has no value!");
			return null;
		}
		else
		{
			UtilScript.Log("SocialManager.BuildPresentableScoreList - currentScore has value: " + this.currentScore);
		}
		
		return BuildPresentableScoreList((long)currentScore);
	}
	
	/// <summary>
	/// Copies the friends' scores, adds the player with newScore, and raises it to the current run
	/// distance when that is larger. The list is sorted high to low, with a missing score counted
	/// as 0. With friends at 300 and 900, newScore 500 and distance 650, the order is 900, 650,
	/// 300.
	/// </summary>
	public List<FBScore> BuildPresentableScoreList(long newScore)
	{
		if(!socialManager.IsConnectedToFB() || friendsScores == null || currentPlayer == null)
		{
			UtilScript.Log("SocialManager.BuildPresentableScoreList - not connected!");
			return null;
		}
		
		List<FBScore> presentableScores = new List<FBScore>(friendsScores);
		
		FBScore currentScore = new FBScore();
		currentScore.player = currentPlayer;
		currentScore.score = newScore;
		
		//Compare to their current high score
		if(currentScore.score!=null && PlayerController.GetInstance.Distance>currentScore.score) {
			currentScore.score = (long)PlayerController.GetInstance.Distance;
		}
		
		presentableScores.Add(currentScore);
		
		presentableScores.Sort(delegate(FBScore x, FBScore y)
		{
			return y.score.GetValueOrDefault().CompareTo(x.score.GetValueOrDefault());
		});
		
		return presentableScores;
	}
	
	public FBTombstoneTracker BuildTombstoneTracker()
	{
		if(!socialManager.IsConnectedToFB() || friendsScores == null || currentPlayer == null)
		{
			return null;
		}
		
		return new FBTombstoneTracker(friendsScores);
	}
}

public class FBPlayer
{
	public string name;
	public string facebookId;
	public string profilePicUrl;
		
	public override string ToString ()
	{
		return "[FBPlayer "+name+" ("+facebookId+") - " + profilePicUrl + " ]";
	}
}

public class FBScore
{	
	public FBPlayer player;
	public long? score;
	
	/// <summary>
	/// The player object is created up front, so a new score entry never has a null player.
	/// </summary>
	public FBScore()
	{
		player = new FBPlayer();
	}
		
	public override string ToString ()
	{
		if(score!=null)
		{
			return "[FBScore Player: "+player+" Score: "+score+" points]";
		}
		else
		{
			return "[FBScore Player: "+player+" ]";
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

public class StatsTracking : MonoBehaviour 
{
	private List<string> runningEvents = new List<string>();
	
	
	public const string TOTAL_SESSION_TIME = "totalSessionTime";
	private bool playing = false;
	private float sessionStart;
	public static System.DateTime firstTurnRegistered;
	
	
	// Bucket arrays should contain an entry for each range. For example, for a delimiters array of [2, 5], there should be three buckets: 0-1, 2-4, >5.
	public static int sessionCount = 0;
	public static int coinCount = 0;
	public static float totalSessionTime = 0;
	
	public static int[] coinLevelBuckets = new int[] { 50, 100, 150, 200, 250, 500, 1000, 1500, 2000, 2500, 3000, 4000, 5000, 7500, 10000 };
	public static int[] playTimeMinuteBuckets = new int[] { 0, 1, 2, 3, 4, 6, 8, 10, 15, 20, 25, 30, 40, 50, 60, 90, 120, 180, 240, 300, 360, 480, 600 };
	public static int[] gamesPlayedBuckets = new int[] { 0, 1, 2, 3, 4, 5, 6, 11, 16, 21, 31 };
	public static int[] totalCoinsBuckets = new int[] { 15, 30, 45, 60, 75, 90, 105, 120, 135, 150, 165, 180, 195, 210, 225, 240 };
	public static int[] energyEarnedBuckets = new int[] { 0, 3, 6, 9 };
	public static int[] energyRegeneratedBuckets = new int[] { 0, 1, 3, 5, 8, 10 };
	public static int[] singlePlayerGamesFinishedBuckets = new int[] { 0, 1, 3, 5, 7, 10, 15, 20, 30 };
	public static int[] energySpentBuckets = new int[] { 0, 1, 3, 5, 7, 10, 15, 20, 30 };
	public static int[] matchesBucket = new int[] { 1, 2, 3, 4, 5, 6, 11, 21, 31, 41, 51, 101, 501 };
	public static int[] splitTimesBucket = new int[] { 0, 1, 3, 4, 5, 10, 15, 20, 25, 30 };
	public static int[] completeTimesBucket = new int[] { 0, 11, 21, 31, 61, 121, 181, 241, 361, 721, 1081, 1441, 2881, 4321, 5761, 7201, 8641, 10081, 20161 };
	
	private static bool startedFlurry = false;
	
	private static StatsTracking myInstance;								// keeps a reference to this script -- used for coroutines	
	public static StatsTracking GetInstance
	{
		get { return myInstance; }
	}
	
	void Awake()
	{
		if (myInstance != null) 
		{
			DestroyObject (gameObject);
			return;
		} 
		
		myInstance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// make sure not to share the same instance between different editor stopPlay/Play runs
        myInstance = this;

		initSession();
	}




	void OnApplicationPause (bool isPaused)
	{
		if (isPaused) 
		{
            if (playing)
            {
                float sessionTime = Time.time - sessionStart;		
                float cumulativeSessionTime = KeychainPrefs.GetFloat(TOTAL_SESSION_TIME);
                KeychainPrefs.SetFloat(TOTAL_SESSION_TIME, cumulativeSessionTime + sessionTime);
            }
            
			RecordSessionStats ();
			foreach(string eventName in runningEvents)
			{
				endTimedEventConcurrent(eventName);
			}
			runningEvents.Clear();
			CommitLogTransaction ();
			FlurryAndroid.onEndSession();
		} 
        else
        {
            if (playing)
            {
                StartPlaySession();
            }
			sessionCount = 0;
			coinCount = 0;
		}
	}
	
	public void StartPlaySession()
	{
		sessionStart = Time.time;
		playing = true;
	}
	
	public string GetMinutesBucketAndStopPlaying()
	{
		float sessionTime = Time.time - sessionStart;		
		float cumulativeSessionTime = KeychainPrefs.GetFloat(TOTAL_SESSION_TIME);
		float result = cumulativeSessionTime + sessionTime;
		
		KeychainPrefs.SetFloat(TOTAL_SESSION_TIME, result);
		playing = false;
		
		return ToRange ((int)result / 60, playTimeMinuteBuckets);
	}
	
	public  float CurrentTotalRunningTime
	{
		get
		{
			float sessionTime = Time.time - sessionStart;		
			float cumulativeSessionTime = KeychainPrefs.GetFloat(TOTAL_SESSION_TIME);
			return sessionTime + cumulativeSessionTime;
		}
	}
	
	public void RecordSessionStats ()
	{
		StatsTracking.logEvent("Session Ended", 
		                       new String[] {"Games Played", "Currency Generated", "Energy Earned", "Energy Regenerated", "Energy Spent", "Singleplayer Games Completed"}, 
		                       new String[] {ToRange (sessionCount, gamesPlayedBuckets), 
											 ToRange (coinCount, totalCoinsBuckets), 
											 ToRange (Mathf.FloorToInt(SinglePlayerEnergyManager.Instance.totalEarnedEnergy), energyEarnedBuckets),
											 ToRange (Mathf.FloorToInt(SinglePlayerEnergyManager.Instance.totalRegeneratedEnergy), energyRegeneratedBuckets),
											 ToRange (Mathf.FloorToInt(SinglePlayerEnergyManager.Instance.totalSpentEnergy), energySpentBuckets),
											 ToRange (NewLevelSelectPanel.instance.gamesCompleted, singlePlayerGamesFinishedBuckets)});
		CommitLogTransaction ();
	}
	
	// ========================
	// Flurry abstractions
	// ========================
	public void initSession()
	{
		if (!startedFlurry) 
		{				
			#if !UNITY_ANDROID
			if (GameConstants.app_platform == "iOS-Payed")
			{
						FlurryHelper.initSession();
					}
					else
					{
						FlurryHelper.initSession();
					}
			#else
			FlurryHelper.initSession();
			#endif
			

			startedFlurry = true;
		}
	}

	public static void logEvent(string eventName)
	{
		FlurryHelper.logEvent(eventName);
	}
	
	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		if (GameValues.isHackedDevice) return;
		
		if (parameters.Count > 0)
		{
			FlurryHelper.logEvent(eventName, parameters);
		}
		else
		{
			FlurryHelper.logEvent(eventName);
		}
		
	}
	
	public static void CommitLogTransaction()
	{
	}
	
	public static void logEvent(string eventName, string parameterName, string parameterValue)
	{
		if (GameValues.isHackedDevice) return;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		if (parameterName != null)
		{
			parameters.Add(parameterName, parameterValue);
		}
		logEvent(eventName, parameters);
	}

	public static void logEvent(string eventName, string[] parameterNames, string[] parameterValues)
	{
		if (GameValues.isHackedDevice) return;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		if (parameterNames != null)
		{
			int i = 0;
			foreach(string param in parameterNames)
			{
				parameters.Add(param, parameterValues[i++]);
			}
		}
		logEvent(eventName, parameters);
	}
	
	public static void startTimedEvent(string eventName)
	{
		Debug.Log ("startTimedEvent(" + eventName + ")");
		if (GameValues.isHackedDevice) return;
		myInstance.runningEvents.Add(eventName);
	}
	
	public static void endTimedEvent(string eventName)
	{
		Debug.Log ("endTimedEvent(" + eventName + ")");
		if (GameValues.isHackedDevice) return;
		myInstance.runningEvents.Remove(eventName);
		FlurryAndroid.endTimedEvent(eventName);
	}
	
	public static void endTimedEventConcurrent(string eventName)
	{
		if (GameValues.isHackedDevice) return;
		
		FlurryAndroid.endTimedEvent(eventName);
	}
	
	public static void LogSingleRunStats(int stumbles, int boosts, int powerups, int averageSpeed)
	{
		// Collect & log extra stats
		String sessionType;
		MultiplayerSession session = GameState.multiplayerSession;
		if (session.IsMatchmaking)
		{
			sessionType = "Random";
		}
		else if (GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local)
		{
			sessionType = "PassNPlay";
		}
		else
		{
			sessionType = "Friend";
		}
		
		Dictionary<String, String> parameters = new Dictionary<String, String>();
		StatsTracking.logEvent(sessionType + " Game Round Completed", parameters);
		StatsTracking.CommitLogTransaction();
	}
	
	protected static void LogStartMatch (string sessionType)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		int count = KeychainPrefs.GetInt("StatsTracking.matchesStarted" + sessionType, 0) + 1;
		KeychainPrefs.SetInt("StatsTracking.matchesStarted" + sessionType, count);
		parameters["matches started"] = ToRange(count, matchesBucket);
		
		var finishedGames = KeychainPrefs.GetInt("StatsTracking.matchesFinished" + sessionType, 0) + 1;
		parameters["matches finished"] = ToRange(finishedGames, matchesBucket);
		
		logEvent(sessionType + " Match Started", parameters);
	}
	protected static void LogEndMatch(string sessionType, int completeMinutes, float splitTime)
	{
		var matches_finished = KeychainPrefs.GetInt("StatsTracking.matchesFinished" + sessionType, 0) + 1;
		KeychainPrefs.SetInt("StatsTracking.matchesFinished" + sessionType, matches_finished);
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters["game completion time"] = ToRange(completeMinutes, completeTimesBucket);
		parameters["split time"] = ToRange((int)Math.Floor(splitTime), splitTimesBucket);
		logEvent(sessionType + " Match Completed", parameters);
	}
	
	// ========================
	// Utilities
	// ========================
	public static string ToRange(int i, int[] rangeDelimits)
	{
		for(int j = 0; j < rangeDelimits.Length; ++j)
		{
			if (i < rangeDelimits[j] && j == 0)
            {
                if (rangeDelimits[j] <= 1)
                {
                    return "0";
                }
                else
                {
				    return "0-" + (rangeDelimits[j] - 1).ToString();
                }
			}
			else if (j == rangeDelimits.Length - 1 && i >= rangeDelimits[j])
			{
				return rangeDelimits[rangeDelimits.Length - 1] +  "+";
			}
			else if (i < rangeDelimits[j])
			{
				if (rangeDelimits[j-1] == rangeDelimits[j] - 1)
				{
					return rangeDelimits[j-1].ToString();
				}
				else
				{
					return rangeDelimits[j-1] + "-" + (rangeDelimits[j] - 1).ToString();
				}
			}
		}
		return string.Empty;	// should never get here
	}
	
	public static int ToNumericRangeBottom(int i, int[] rangeDelimits)
	{
		for(int j = 0; j < rangeDelimits.Length; ++j)
		{
			if (i < rangeDelimits[j] && j == 0)
			{
				
				return 0;
			}
			else if (j == rangeDelimits.Length - 1 && i >= rangeDelimits[j])
			{
				
				return rangeDelimits[rangeDelimits.Length - 1];
			}
			else if (i < rangeDelimits[j])
			{
				
				return rangeDelimits[j-1];
			}
		}
		return 0;	// should never get here
	}
		
	static string ToRange (double i, double[] rangeDelimits)
	{
		for(int j = 0; j < rangeDelimits.Length; ++j)
		{
			if (i < rangeDelimits[j] && j == 0)
			{
				return "0-" + rangeDelimits[j];
			}
			else if (j == rangeDelimits.Length - 1)
			{
				return ">" + rangeDelimits[rangeDelimits.Length - 1];
			}
			else if (i < rangeDelimits[j])
			{
				return rangeDelimits[j-1] + "-" + rangeDelimits[j];
			}
		}
		return string.Empty;	// should never get here
	}
	
	static string IntArrayToString(int[] ints)
	{
		string[] sints = new string[ints.Length];
		for (int i = 0; i < ints.Length; i++)
		{
			sints[i] = ints[i].ToString();
		}
		return string.Join(",", sints);
	}
}

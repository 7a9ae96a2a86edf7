/*
 * The runner's friends leaderboard. Activate shows the leaderboard view with the Facebook friends'
 * scores and the player's own; Deactivate hides it. During a run CheckForFriendsScore answers the
 * name of a friend whose best distance the runner has just passed, once per friend and run; a
 * distance below the last one asked about starts a new run.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour
{
	private static LeaderboardManager myInstance;
	public static LeaderboardManager GetInstance
	{
		get { return myInstance; }
	}

	public FBLeaderboard leaderboardView;

	private FBTombstoneTracker runTracker;
	private float lastDistance = 0f;

	private void Awake()
	{
		myInstance = this;
	}

	private FBScoreManager ScoreManager()
	{
		return FindObjectOfType(typeof(FBScoreManager)) as FBScoreManager;
	}

	public void Activate()
	{
		if (leaderboardView == null)
		{
			return;
		}
		leaderboardView.gameObject.SetActive(true);
		FBScoreManager scoreManager = ScoreManager();
		List<FBScore> scores = scoreManager != null ? scoreManager.BuildPresentableScoreList() : null;
		if (scores != null)
		{
			leaderboardView.Activate(scores);
		}
		else
		{
			leaderboardView.Activate();
		}
	}

	public void Deactivate()
	{
		if (leaderboardView != null)
		{
			leaderboardView.gameObject.SetActive(false);
		}
	}

	public string CheckForFriendsScore(float distance)
	{
		if (runTracker == null || distance < lastDistance)
		{
			FBScoreManager scoreManager = ScoreManager();
			runTracker = scoreManager != null ? scoreManager.BuildTombstoneTracker() : null;
		}
		lastDistance = distance;
		if (runTracker == null)
		{
			return null;
		}
		string friendName;
		return runTracker.CheckTombstone((long)distance, out friendName) ? friendName : null;
	}
}

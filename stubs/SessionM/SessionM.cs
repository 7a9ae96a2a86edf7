// Stand-in for the SessionM SDK: the session starts on this device, actions are logged, and the portal and activities have no content (no fill).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum SessionState
{
	Stopped,
	Starting,
	Started
}

public enum ActivityType
{
	ACHIEVEMENT,
	PORTAL
}

public enum UserAction
{
	AchievementViewAction,
	AchievementEngagedAction,
	AchievementDismissedAction
}

public interface IAchievementData
{
	string GetName();
}

public interface ISessionM
{
	void PresentActivity(ActivityType type);
}

public interface ISessionMCallback
{
	void NotifySessionStateChanged(ISessionM sessionM, SessionState state);
	void NotifySessionError(ISessionM sessionM, int code, string description);
	void NotifyActivityPresented(ISessionM sessionM, ActivityType type);
	void NotifyActivityDismissed(ISessionM sessionM, ActivityType type);
	void NotifyActivityUnavailable(ISessionM sessionM, ActivityType type);
	void NotifyUserInfoChanged(ISessionM sessionM, IDictionary<string, object> info);
	void NotifyUnclaimedAchievementDataUpdated(ISessionM sessionM, IAchievementData achievementData);
	void NotifyUserAction(ISessionM sessionM, UserAction userAction, IDictionary<string, object> data);
}

public static class SessionMEventListener
{
#pragma warning disable 0067
	public static event Action<int, string> NotifySessionError;
#pragma warning restore 0067
	public static event Action<SessionState> NotifySessionStateChanged;

	internal static void StateChanged(SessionState state)
	{
		if (NotifySessionStateChanged != null)
		{
			NotifySessionStateChanged(state);
		}
	}
}

public class SessionM : ISessionM
{
	static SessionM shared;
	ISessionMCallback callback;
	SessionState state = SessionState.Stopped;

	public static SessionM GetInstance()
	{
		if (shared == null)
		{
			shared = new SessionM();
		}
		return shared;
	}

	public void SetCallback(ISessionMCallback sessionMCallback)
	{
		callback = sessionMCallback;
		if (state == SessionState.Stopped)
		{
			state = SessionState.Started;
			SdkDispatch.Later(() =>
			{
				Debug.Log("SessionM: session started");
				if (callback != null)
				{
					callback.NotifySessionStateChanged(this, state);
				}
				SessionMEventListener.StateChanged(state);
			});
		}
	}

	public void LogAction(string action)
	{
		// Only logs, unlike SessionM, which records the action toward its achievements.
		Debug.Log("SessionM: action " + action);
	}

	public void ShowPortal()
	{
		PresentActivity(ActivityType.PORTAL);
	}

	public void PresentActivity(ActivityType type)
	{
		Debug.Log("SessionM: no " + type + " content to present");
		SdkDispatch.Later(() =>
		{
			if (callback != null)
			{
				callback.NotifyActivityUnavailable(this, type);
			}
		});
	}

	public int GetUnclaimedAchievementCount()
	{
		// Always 0 here, since no achievement is ever earned.
		return 0;
	}
}

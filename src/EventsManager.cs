/*
 * Tracks timed server events for the current user, keeping the latest copy of each in eventDict by
 * uuid and deriving a status from its countdowns. Awake publishes the singleton and loads the
 * uuids of events the player has contributed to; Start wires the get and post services, so both
 * fetches and increment posts end in GotEventsSuccess. Each finished event gets a numeric result
 * code stored under its uuid plus a suffix, and that code decides whether a global prize is
 * pending, viewed or settled. The player's own count per event and any unclaimed personal prize
 * also live in the prefs store, while analytics calls record prizes and progression.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventsManager : MonoBehaviour
{
	public delegate void EventsLoaded();

	/// <summary>
	/// Assigned in Awake; GetRelevantEvent and GetEventWithGlobalPrizePending also read through it
	/// rather than through this.
	/// </summary>
	public static EventsManager instance;

	public BSGetEventService eventGetService;

	public BSPostEventService eventPostService;

	/// <summary>
	/// Set when a received event has both countdowns at -1; GetRelevantEvent falls back to it until
	/// 8 days past its end date. Kept in memory only.
	/// </summary>
	private BSEvent lastCompletedEvent;

	/// <summary>
	/// Starts as an empty lambda so invoking it needs no subscriber.
	/// </summary>
	public EventsManager.EventsLoaded OnEventsLoaded = () => { };

	/// <summary>
	/// Latest server copy per uuid; entries are replaced on each fetch and never removed here.
	/// </summary>
	public Dictionary<string, BSEvent> eventDict = new Dictionary<string, BSEvent>();

	private List<BSEvent> currentEvents = new List<BSEvent>();

	private string EVENTS_DONE_CACHE_KEY = "CmpltdEvCache";

	private string EVENTS_CACHE_KEY = "EvEntsCache";

	/// <summary>
	/// Uuids of events the player incremented, in insertion order; CheckForFinishedEvents and
	/// GetGlobalPendingPrizeEventUuid walk it in that order.
	/// </summary>
	private List<string> cachedEventsList = new List<string>();

	/// <summary>
	/// Appended to an event uuid to key its result code: 0 failed, 1 succeeded, 2 or 3 viewed
	/// without or with reward, 5 or 6 for 0 or 1 when the player missed the first prize level.
	/// Codes below 2 mean a global prize is still pending.
	/// </summary>
	private string EVENTS_PROCESSED_SUFFIX_KEY = "dOne";

	private string EVENTS_VIEWED_KEY = "nEwEvntAvail";

	/// <summary>
	/// Holds "eventKey:prizeLevel" for the latest personal prize not yet marked awarded.
	/// </summary>
	private string EVENT_LOCAL_PRIZE_KEY = "EvLcl";

	/// <summary>
	/// Counter of finished global events used for progression logging; absent until the first
	/// LogGlobalPrize.
	/// </summary>
	private string GlblEventKey = "GlblEvtCmplt";

	private string GlblEventYerdyKey = "EventParticipation";

	public EventsManager()
	{
	}

	private void Awake()
	{
		EventsManager.instance = this;
		// Loading here, before Start sends any request, fills the cache before the first result
		// can be handled.
		this.ReadCachedEvents();
	}

	public void Start()
	{
		// Reuses an assigned service or adds one to the same GameObject.
		if (this.eventGetService == null)
		{
			this.eventGetService = base.gameObject.AddComponent<BSGetEventService>();
		}
		this.eventGetService.OnGetEventsSuccess += new BSGetEventService.GetEventsSuccess(this.GotEventsSuccess);
		this.eventGetService.OnGetEventsFailure += new BSGetEventService.GetEventsFailure(this.GotEventsFailure);
		// The get handlers are subscribed before this first request is sent.
		this.RefreshEvents();
		if (this.eventPostService == null)
		{
			this.eventPostService = base.gameObject.AddComponent<BSPostEventService>();
		}
		// Post success goes to the same handler, so the reply to an increment is merged like a
		// fetched event list.
		this.eventPostService.OnEventPostSuccess += new BSPostEventService.NotifyEventPostSuccess(this.GotEventsSuccess);
		this.eventPostService.OnEventPostFailure += new BSPostEventService.NotifyEventPostFailure(this.PostEventFailure);
	}

	public void RefreshEvents()
	{
		// Passes no uuid, unlike RefreshEvent, which asks for one event.
		this.eventGetService.GetEvents(BSUserManager.Instance.CurrentUser, null);
	}

	public void RefreshEvent(string uuid)
	{
		this.eventGetService.GetEvents(BSUserManager.Instance.CurrentUser, uuid);
	}

	/// <summary>
	/// Merges each received event into eventDict, overwriting older copies, and assigns its status
	/// from the countdowns, then decides which follow-up runs and finally raises OnEventsLoaded.
	/// </summary>
	private void GotEventsSuccess(List<BSEvent> events)
	{
		Debug.LogError("[EventsManager] - GotEventsSuccess, received this many events: " + events.Count);
		string str = null;
		foreach (BSEvent bSEvent in events)
		{
			Debug.LogError("[EventsManager] - received event " + bSEvent.ToString());
			if (!this.eventDict.ContainsKey(bSEvent.eventUuid))
			{
				this.eventDict.Add(bSEvent.eventUuid, bSEvent);
			}
			else
			{
				this.eventDict[bSEvent.eventUuid] = bSEvent;
			}
			// Both countdowns at -1 mark an ended event; e.g. count 80 and target 100 gives
			// EndedFailed. Only the last ended event in the list is kept in str for handling after
			// the loop.
			if (bSEvent.secondsRemaining == -1 && bSEvent.secondsToStart == -1)
			{
				Debug.LogError("[EventsManager] -         no seconds remaining or to start, must be finished event");
				bSEvent.status = (bSEvent.count < bSEvent.target ? EventStatus.EndedFailed : EventStatus.EndedSuccess);
				str = bSEvent.eventUuid;
				this.lastCompletedEvent = bSEvent;
			}
			else if (bSEvent.secondsRemaining > -1)
			{
				Debug.LogError("[EventsManager] -         has seconds remaining must be active");
				bSEvent.status = EventStatus.Active;
				// An active event that already reached its target is handled at once, inside the
				// loop.
				if (bSEvent.count >= bSEvent.target)
				{
					this.HandleFinishedEvent(bSEvent.eventUuid);
				}
			}
			else if (bSEvent.secondsToStart > -1)
			{
				Debug.LogError("[EventsManager] -         has seconds to start must be future");
				bSEvent.status = EventStatus.Future;
			}
		}
		// An ended event takes priority; otherwise a non-empty reply or a request without a uuid
		// triggers a scan of the cache, and an empty reply to a single-uuid request drops that
		// uuid from the in-memory cache.
		if (str != null)
		{
			this.HandleFinishedEvent(str);
		}
		else if (events.Count != 0 || this.eventGetService.lastEventUUID == null)
		{
			this.CheckForFinishedEvents();
		}
		else
		{
			this.RemoveCachedEvent(this.eventGetService.lastEventUUID);
		}
		if (this.OnEventsLoaded != null)
		{
			this.OnEventsLoaded();
		}
	}

	private void GotEventsFailure(BSError error)
	{
		Debug.LogError("[EventsManager] - GotEventsFailure: " + error.Message);
	}

	/// <summary>
	/// Writes the result code only on the first call, 0 or 1 by count against target. Later calls
	/// only move 0 to 5 or 1 to 6 when the player count is below the first prize level; codes 2 and
	/// 3 are left alone. E.g. stored 1, player count 3, first level 5 gives 6, so the prize stops
	/// being pending. The uuid must be in eventDict, or the indexer throws.
	/// </summary>
	private void HandleFinishedEvent(string eventUuid)
	{
		BSEvent item = this.eventDict[eventUuid];
		bool playerCount = this.GetPlayerCount(this.eventDict[eventUuid]) >= EventPanel.GetFirstPrizeLevel(this.eventDict[eventUuid].eventKey);
		Debug.LogError(string.Concat(new string[] { "[EventPanel] - HandleFinishedEvent, event is completed: ", item.eventKey, ", uuid: ", eventUuid, ", player qualified ", playerCount.ToString() }));
		if (KeychainPrefs.HasKey(string.Concat(eventUuid, this.EVENTS_PROCESSED_SUFFIX_KEY)))
		{
			int _int = KeychainPrefs.GetInt(string.Concat(eventUuid, this.EVENTS_PROCESSED_SUFFIX_KEY));
			Debug.LogError(string.Concat(new object[] { "[EventPanel] - HandleFinishedEvent - already have processed this finished event (", eventUuid, ") with result: ", _int, ", player qualified ", playerCount }));
			if (_int == 0 && !playerCount)
			{
				KeychainPrefs.SetInt(string.Concat(eventUuid, this.EVENTS_PROCESSED_SUFFIX_KEY), 5);
			}
			if (_int == 1 && !playerCount)
			{
				KeychainPrefs.SetInt(string.Concat(eventUuid, this.EVENTS_PROCESSED_SUFFIX_KEY), 6);
			}
		}
		else if (item.count < item.target)
		{
			Debug.LogError("[EventPanel] - HandleFinishedEvent - set game processed as completed with failure!");
			KeychainPrefs.SetInt(string.Concat(eventUuid, this.EVENTS_PROCESSED_SUFFIX_KEY), 0);
		}
		else
		{
			Debug.LogError("[EventPanel] - HandleFinishedEvent - set game processed as completed with success!");
			KeychainPrefs.SetInt(string.Concat(eventUuid, this.EVENTS_PROCESSED_SUFFIX_KEY), 1);
		}
	}

	/// <summary>
	/// Walks cached uuids in order and acts on the first one that needs attention, then returns, so
	/// at most one event is handled or one request sent per call.
	/// </summary>
	private void CheckForFinishedEvents()
	{
		string str = null;
		foreach (string str1 in this.cachedEventsList)
		{
			if (this.eventDict.ContainsKey(str1))
			{
				// Still running only if both the stored countdown and the real-time remainder are
				// positive; e.g. 600 s fetched 700 s ago gives -100, so it is reported.
				if (this.eventDict[str1].secondsRemaining > 0 && this.ActualSecondsLeft(this.eventDict[str1].secondsRemaining, this.eventDict[str1].timeFetched) > 0)
				{
					continue;
				}
				Debug.LogError(string.Concat("[EventsManager] - CheckForFinishedEvents - event ", str1, " reporting completion"));
				this.HandleFinishedEvent(str1);
				return;
			}
			else
			{
				// Unknown uuids whose code is 2 or more are remembered; the last such one in list
				// order wins.
				if (KeychainPrefs.HasKey(string.Concat(str1, this.EVENTS_PROCESSED_SUFFIX_KEY)) && KeychainPrefs.GetInt(string.Concat(str1, this.EVENTS_PROCESSED_SUFFIX_KEY)) >= 2)
				{
					str = str1;
				}
				else
				{
					Debug.LogError(string.Concat("[EventsManager] - CheckForFinishedEvents - cached event ", str1, " is not in dict and not processed, call server for result"));
					this.eventGetService.GetEvents(BSUserManager.Instance.CurrentUser, str1);
					return;
				}
			}
		}
		// Only when nothing is loaded at all is the remembered settled event fetched, so its
		// details can be shown again.
		if (str != null && this.eventDict.Count == 0)
		{
			Debug.LogError(string.Concat("[EventsManager] - get server details for last finished game: ", str));
			this.eventGetService.GetEvents(BSUserManager.Instance.CurrentUser, str);
		}
	}

	/// <summary>
	/// Picks, in order: a pending global prize, an active event, the soonest upcoming event (only
	/// when a key is given), then the last completed event if it ended under 8 days ago. A null key
	/// matches any event.
	/// </summary>
	public BSEvent GetRelevantEvent(string key = null)
	{
		BSEvent activeEvent = null;
		int num = -1;
		BSEvent globalPendingPrizeEventUuid = EventsManager.instance.GetGlobalPendingPrizeEventUuid(out num);
		if (globalPendingPrizeEventUuid != null && (key == null || globalPendingPrizeEventUuid.eventKey == key))
		{
			return globalPendingPrizeEventUuid;
		}
		if (activeEvent == null)
		{
			BSEvent active = this.GetActiveEvent(key, true);
			if (active != null)
			{
				Debug.LogError(string.Concat("[EventsManager] - found active event: ", active.eventUuid));
				activeEvent = active;
			}
		}
		if (activeEvent == null && key != null)
		{
			activeEvent = this.GetNextEvent(key);
			if (activeEvent != null)
			{
				Debug.LogError(string.Concat("[EventsManager] - found next event:", activeEvent.eventUuid));
			}
		}
		if (activeEvent == null)
		{
			BSEvent bSEvent = this.lastCompletedEvent;
			if (bSEvent != null && (key == null || bSEvent.eventKey == key) && (DateTime.Now - bSEvent.endDate).TotalDays < 8)
			{
				activeEvent = bSEvent;
			}
		}
		return activeEvent;
	}

	/// <summary>
	/// Returns the first match in dictionary enumeration order, which is unspecified. Without the
	/// real-time check the stored secondsRemaining must be above 0; with it the adjusted remainder
	/// may be 0, and future events, whose stored value is -1 or less, stay negative and are
	/// skipped.
	/// </summary>
	public BSEvent GetActiveEvent(string key, bool checkRealTime = true)
	{
		if (!checkRealTime)
		{
			foreach (KeyValuePair<string, BSEvent> keyValuePair in this.eventDict)
			{
				if ((key != null && !(keyValuePair.Value.eventKey == key)) || keyValuePair.Value.secondsRemaining <= 0)
				{
					continue;
				}
				return keyValuePair.Value;
			}
		}
		else
		{
			foreach (KeyValuePair<string, BSEvent> keyValuePair1 in this.eventDict)
			{
				if ((key != null && !(keyValuePair1.Value.eventKey == key)) || this.ActualSecondsLeft(keyValuePair1.Value.secondsRemaining, keyValuePair1.Value.timeFetched) < 0)
				{
					continue;
				}
				return keyValuePair1.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Chooses the smallest positive stored secondsToStart for the key, not adjusted for elapsed
	/// time; e.g. 1200 and 300 yield the 300 event.
	/// </summary>
	public BSEvent GetNextEvent(string key)
	{
		BSEvent bSEvent = null;
		foreach (KeyValuePair<string, BSEvent> keyValuePair in this.eventDict)
		{
			if (!(keyValuePair.Value.eventKey == key) || keyValuePair.Value.secondsToStart <= 0)
			{
				continue;
			}
			if (bSEvent == null)
			{
				bSEvent = keyValuePair.Value;
			}
			else if (bSEvent.secondsToStart > keyValuePair.Value.secondsToStart)
			{
				bSEvent = keyValuePair.Value;
			}
		}
		return bSEvent;
	}

	/// <summary>
	/// The cast truncates toward zero, so a remainder of -0.5 s reads as 0.
	/// </summary>
	public int ActualSecondsLeft(int seconds, DateTime fetchTime)
	{
		return (int)this.ActualTimeLeft(seconds, fetchTime).TotalSeconds;
	}

	/// <summary>
	/// Fetched countdown minus time since fetch; e.g. 3600 s fetched 600 s ago leaves 3000 s, and
	/// the result turns negative once past.
	/// </summary>
	public TimeSpan ActualTimeLeft(int seconds, DateTime fetchTime)
	{
		return TimeSpan.FromSeconds((double)seconds).Subtract(DateTime.Now - fetchTime);
	}

	/// <summary>
	/// Needs an event active in real time, else returns 0 and posts nothing. Adds the uuid to the
	/// persisted cache, adds amount to the stored player count, lets EventPanel derive a prize
	/// level from the new total, and posts the same amount to the server. E.g. stored 4 and amount
	/// 2 returns 6.
	/// </summary>
	public int IncrementEvent(string eventKey, int amount = 1)
	{
		BSEvent activeEvent = this.GetActiveEvent(eventKey, true);
		if (activeEvent == null)
		{
			Debug.LogError(string.Concat("[EventsManager] - !!!!! no active event with key ", eventKey, " to increment?!"));
			return 0;
		}
		if (!this.cachedEventsList.Contains(activeEvent.eventUuid))
		{
			this.cachedEventsList.Add(activeEvent.eventUuid);
			this.WriteCachedEvents();
		}
		if (!KeychainPrefs.HasKey(activeEvent.eventUuid))
		{
			KeychainPrefs.SetInt(activeEvent.eventUuid, amount);
		}
		else
		{
			KeychainPrefs.SetInt(activeEvent.eventUuid, KeychainPrefs.GetInt(activeEvent.eventUuid) + amount);
		}
		int _int = KeychainPrefs.GetInt(activeEvent.eventUuid);
		int prizeLevel = EventPanel.GetPrizeLevel(eventKey, activeEvent.eventUuid, _int);
		if (prizeLevel > 0)
		{
			Debug.LogError(string.Concat(new object[] { "[EventsManager] - !!!!!! saving prize level: ", prizeLevel, " for key ", eventKey }));
			// A newer positive level overwrites any unclaimed personal prize.
			KeychainPrefs.SetString(this.EVENT_LOCAL_PRIZE_KEY, string.Concat(eventKey, ":", prizeLevel));
			this.LogLocalPrize(eventKey, prizeLevel);
		}
		else
		{
			Debug.LogError("[EventsManager] - no prize threshold crossed...");
		}
		this.eventPostService.IncrementEvent(BSUserManager.Instance.CurrentUser, eventKey, amount);
		return _int;
	}

	/// <summary>
	/// The arena event logs under the plain name and others get a key suffix. Before any global
	/// event has finished, level 1 starts the progression and other levels log a step; after
	/// exactly one, steps carry a "2" suffix; later, nothing is logged.
	/// </summary>
	private void LogLocalPrize(string eventKey, int prizeLevel)
	{
		Yerdy.LogFeatureUse("LocalEventPrize");
		Dictionary<string, string> strs = new Dictionary<string, string>()
		{
			{ "PrizeLevelUnlocked", prizeLevel.ToString() }
		};
		Yerdy.LogEvent("EventLocalPrize", strs);
		if (!(eventKey != DataKeys.EVENT_ARENA_ID))
		{
			StatsTracking.logEvent("EventLocalPrize", strs);
		}
		else
		{
			StatsTracking.logEvent(string.Concat("EventLocalPrize_", eventKey), strs);
		}
		if (!KeychainPrefs.HasKey(this.GlblEventKey))
		{
			if (prizeLevel != 1)
			{
				Yerdy.LogPlayerProgression(this.GlblEventYerdyKey, string.Concat(prizeLevel, "_PersonalEventPrize"));
			}
			else
			{
				Yerdy.StartPlayerProgression(this.GlblEventYerdyKey, string.Concat(prizeLevel, "_PersonalEventPrize"));
			}
		}
		else if (KeychainPrefs.GetInt(this.GlblEventKey) == 1)
		{
			Yerdy.LogPlayerProgression(this.GlblEventYerdyKey, string.Concat(prizeLevel, "_PersonalEventPrize2"));
		}
	}

	/// <summary>
	/// The counter is set to 1 on the first call and then incremented while it is 5 or less, so it
	/// stops at 6 and further calls only log the events. Each step label uses the value read before
	/// incrementing.
	/// </summary>
	private void LogGlobalPrize(string eventKey, bool won)
	{
		Dictionary<string, string> strs = new Dictionary<string, string>()
		{
			{ "EventSuccess", won.ToString() }
		};
		Yerdy.LogEvent("EventGlobalPrize", strs);
		if (!(eventKey != DataKeys.EVENT_ARENA_ID))
		{
			StatsTracking.logEvent("EventGlobalPrize", strs);
		}
		else
		{
			StatsTracking.logEvent(string.Concat("EventGlobalPrize", eventKey), strs);
		}
		if (!KeychainPrefs.HasKey(this.GlblEventKey))
		{
			Yerdy.LogPlayerProgression(this.GlblEventYerdyKey, "1_GlobalEventFinished");
			KeychainPrefs.SetInt(this.GlblEventKey, 1);
		}
		else if (KeychainPrefs.GetInt(this.GlblEventKey) <= 5)
		{
			Yerdy.LogPlayerProgression(this.GlblEventYerdyKey, string.Concat(KeychainPrefs.GetInt(this.GlblEventKey), "_GlobalEventsFinished"));
			KeychainPrefs.SetInt(this.GlblEventKey, KeychainPrefs.GetInt(this.GlblEventKey) + 1);
		}
	}

	/// <summary>
	/// The player's own count is stored under the bare uuid; 0 when absent.
	/// </summary>
	public int GetPlayerCount(BSEvent ev)
	{
		if (!KeychainPrefs.HasKey(ev.eventUuid))
		{
			return 0;
		}
		return KeychainPrefs.GetInt(ev.eventUuid);
	}

	private void PostEventFailure(BSError error)
	{
		Debug.LogError("[EventPanel] - PostEventFailure: " + error.Message);
	}

	/// <summary>
	/// Returns the first cached event whose code is below 2, that is loaded in eventDict, and whose
	/// player count reaches the first prize level. result holds the code of the last candidate
	/// checked, even when null is returned. Checks on the fixed uuid prefix only gate logging.
	/// </summary>
	public BSEvent GetGlobalPendingPrizeEventUuid(out int result)
	{
		result = -1;
		foreach (string str in this.cachedEventsList)
		{
			if (KeychainPrefs.HasKey(string.Concat(str, this.EVENTS_PROCESSED_SUFFIX_KEY)) && KeychainPrefs.GetInt(string.Concat(str, this.EVENTS_PROCESSED_SUFFIX_KEY)) < 2)
			{
				result = KeychainPrefs.GetInt(string.Concat(str, this.EVENTS_PROCESSED_SUFFIX_KEY));
				if (!this.eventDict.ContainsKey(str))
				{
					if (!str.StartsWith("fffe3552"))
					{
						continue;
					}
					Debug.LogError(string.Concat(" processed event uuid: ", str, " not in dictionary"));
				}
				else
				{
					if (this.GetPlayerCount(this.eventDict[str]) < EventPanel.GetFirstPrizeLevel(this.eventDict[str].eventKey))
					{
						if (!str.StartsWith("fffe3552"))
						{
							continue;
						}
						Debug.LogError(string.Concat(new object[] { " processed event uuid: ", str, " player count was ", this.GetPlayerCount(this.eventDict[str]) }));
						continue;
					}
					if (str.StartsWith("fffe3552"))
					{
						Debug.LogError(string.Concat(" returning pending event uuid: ", str, " "));
					}
					return this.eventDict[str];
				}
			}
			else if (!KeychainPrefs.HasKey(string.Concat(str, this.EVENTS_PROCESSED_SUFFIX_KEY)))
			{
				if (str.StartsWith("fffe3552"))
				{
					Debug.LogError(string.Concat("No processed event uuid: ", str));
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Considers only the event GetGlobalPendingPrizeEventUuid returns; it must match key, carry
	/// code 0 or 1 and still qualify under the first prize level for key, otherwise null.
	/// </summary>
	public BSEvent GetEventWithGlobalPrizePending(string key)
	{
		int num = -1;
		BSEvent globalPendingPrizeEventUuid = EventsManager.instance.GetGlobalPendingPrizeEventUuid(out num);
		if (globalPendingPrizeEventUuid != null)
		{
			Debug.Log("[EventsManager] - global prize found, result: " + num);
		}
		if (globalPendingPrizeEventUuid != null && globalPendingPrizeEventUuid.eventKey == key && (num == 0 || num == 1))
		{
			bool playerUnlocked = this.GetPlayerCount(globalPendingPrizeEventUuid) >= EventPanel.GetFirstPrizeLevel(key);
			Debug.Log("[EventsManager] - global pending prize found, player unlocked? " + playerUnlocked);
			if (this.GetPlayerCount(globalPendingPrizeEventUuid) >= EventPanel.GetFirstPrizeLevel(key))
			{
				return globalPendingPrizeEventUuid;
			}
		}
		Debug.Log("[EventsManager] - NO global pending prize found");
		return null;
	}

	/// <summary>
	/// Codes 2 and 3 are no longer below 2, so the event stops being pending.
	/// </summary>
	public void MarkGlobalEventResultViewed(string eventKey, string uuid, bool rewarded = true)
	{
		if (rewarded)
		{
			KeychainPrefs.SetInt(string.Concat(uuid, this.EVENTS_PROCESSED_SUFFIX_KEY), 3);
		}
		else
		{
			KeychainPrefs.SetInt(string.Concat(uuid, this.EVENTS_PROCESSED_SUFFIX_KEY), 2);
		}
		this.LogGlobalPrize(eventKey, rewarded);
	}

	/// <summary>
	/// Splits the stored "key:level" on ':'; returns null and level 0 when nothing is stored.
	/// </summary>
	public string GetPlayerPrize(out int prizeLevel)
	{
		if (!KeychainPrefs.HasKey(this.EVENT_LOCAL_PRIZE_KEY))
		{
			prizeLevel = 0;
			return null;
		}
		string[] strArrays = KeychainPrefs.GetString(this.EVENT_LOCAL_PRIZE_KEY).Split(new char[] { ':' });
		prizeLevel = int.Parse(strArrays[1]);
		return strArrays[0];
	}

	/// <summary>
	/// After this GetPlayerPrize returns null until IncrementEvent crosses another threshold.
	/// </summary>
	public void MarkPersonalPrizeAwarded()
	{
		KeychainPrefs.DeleteKey(this.EVENT_LOCAL_PRIZE_KEY);
	}

	/// <summary>
	/// Viewed uuids are stored comma-joined; duplicates are not added.
	/// </summary>
	public void UserViewedEvent(BSEvent ev)
	{
		List<string> strs = this.ReadViewedEvents();
		if (!strs.Contains(ev.eventUuid))
		{
			strs.Add(ev.eventUuid);
		}
		KeychainPrefs.SetString(this.EVENTS_VIEWED_KEY, string.Join(",", strs.ToArray()));
		KeychainPrefs.Save(false);
	}

	/// <summary>
	/// Uses the stored countdown, not real time, to find the event to un-mark; does nothing when
	/// none is active.
	/// </summary>
	public void UnViewEvent(string evKey)
	{
		BSEvent activeEvent = this.GetActiveEvent(evKey, false);
		if (activeEvent == null)
		{
			return;
		}
		List<string> strs = this.ReadViewedEvents();
		if (strs.Contains(activeEvent.eventUuid))
		{
			strs.Remove(activeEvent.eventUuid);
		}
		KeychainPrefs.SetString(this.EVENTS_VIEWED_KEY, string.Join(",", strs.ToArray()));
		KeychainPrefs.Save(false);
	}

	private List<string> ReadViewedEvents()
	{
		// RemoveEmptyEntries turns a missing or empty value into an empty list.
		string[] strArrays = KeychainPrefs.GetString(this.EVENTS_VIEWED_KEY, string.Empty).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
		List<string> strs = new List<string>();
		strs.AddRange(strArrays);
		return strs;
	}

	public bool HasUserViewed(BSEvent ev)
	{
		return this.ReadViewedEvents().Contains(ev.eventUuid);
	}

	private void ReadCachedEvents()
	{
		string[] strArrays = KeychainPrefs.GetString(this.EVENTS_CACHE_KEY, string.Empty).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
		this.cachedEventsList.AddRange(strArrays);
	}

	/// <summary>
	/// Changes only the in-memory list; the stored copy changes on the next WriteCachedEvents.
	/// </summary>
	private void RemoveCachedEvent(string evUuid)
	{
		if (this.cachedEventsList.Contains(evUuid))
		{
			Debug.Log("[EventsManager] ------------ Removing invalid event uuid from cache: " + evUuid);
			this.cachedEventsList.Remove(evUuid);
		}
		else
		{
			Debug.Log(string.Concat(new string[] { "[EventsManager] ------------ Removing invalid event uuid ", evUuid, " failed, didn't exist in cache" }));
		}
	}

	/// <summary>
	/// Comma-joined, matching the split in ReadCachedEvents.
	/// </summary>
	private void WriteCachedEvents()
	{
		KeychainPrefs.SetString(this.EVENTS_CACHE_KEY, string.Join(",", this.cachedEventsList.ToArray()));
	}
}

/*
 * Shows a one-time splash for the currently relevant event once events have loaded. CheckEvents
 * returns early while the tutorial step is below 1. Otherwise it activates the child object that
 * matches the event key, opens the EventNew dialog and stores a flag keyed by the event uuid, so
 * the same event is not shown again.
 */
using UnityEngine;

public class EventNewDialog : MonoBehaviour {
	public static EventNewDialog instance = null;

    public GameObject dustEventObject;
	public GameObject arenaEventObject;
	public GameObject battleRoyalEventObject;

	static ReallyGenericDialog.OnCancelClickedDel akd;

    void Awake()
	{
		instance = this;
        dustEventObject.SetActive(false);
        arenaEventObject.SetActive(false);
        battleRoyalEventObject.SetActive(false);
	}

	/// <summary>
	/// The prefix is joined with an event uuid to form the seen flag; a stored value other than 0
	/// means that event was already shown.
	/// </summary>
	private static string HAS_SEEN_KEY_PREFIX = "HsSeenEv";

	void Start()
	{
		// Runs CheckEvents each time events finish loading, so the seen flag is what keeps the
		// splash from repeating.
		EventsManager.instance.OnEventsLoaded += CheckEvents;
	}

	public void CheckEvents()
	{
		if (KeychainPrefs.GetInt(DataKeys.TUTORIAL_MAIN_STEP, 0) < 1)
		{
			Debug.LogError("[EventNewDialog] tutorial not done, don't show event splash");
			return;
		}
		Debug.LogError("[EventNewDialog] showing since tutorial step at: "+KeychainPrefs.GetInt(DataKeys.TUTORIAL_MAIN_STEP, 0));

		Debug.LogError("[EventNewDialog] CheckEvents");
		BSEvent ev = EventsManager.instance.GetRelevantEvent(null);

		if (ev == null || ev.status != EventStatus.Active || KeychainPrefs.GetInt(HAS_SEEN_KEY_PREFIX+ev.eventUuid, 0) != 0)
		{
			Debug.LogError("[EventNewDialog] no new event to show");
		}
		else
		{
			Debug.LogError("[EventNewDialog] found new event to show: "+ev);

            // An event key that matches none of the three ids activates no child object, but the
            // dialog still opens and the event is still marked as seen.
            if (ev.eventKey == DataKeys.EVENT_DUST_ID)
            {
                dustEventObject.SetActive(true);
            }
			else if (ev.eventKey == DataKeys.EVENT_ARENA_ID)
			{
				arenaEventObject.SetActive(true);
			}
			else if (ev.eventKey == DataKeys.EVENT_BATTLE_ID)
			{
                battleRoyalEventObject.SetActive(true);
			}

			ReallyGenericDialog.Show (DialogType.EventNew, null, null, () => {} );

			KeychainPrefs.SetInt(HAS_SEEN_KEY_PREFIX+ev.eventUuid, 1);
		}
	}
}

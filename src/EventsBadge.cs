/*
 * Shows or hides a badge from the state of the game's events and opens the matching event panel
 * when clicked. Awake hides the badge and both textures. Start subscribes CheckEvents to the
 * manager's loaded event and, when it can, to the panel's visited event, then checks at once.
 * OnEnable checks again. CheckEvents picks currEvent by badgeType and keeps it for Clicked to
 * open.
 */
using UnityEngine;

public class EventsBadge : MonoBehaviour
{
    public GameObject badgeVisuals;

    public EventBadgeType badgeType;

    /// <summary>
    /// Only the typed badges use this key; the Any type ignores it.
    /// </summary>
    public string eventKey = DataKeys.EVENT_ARENA_ID; 

    // for things like finished tournaments, disable the badge if the user has viewed it
    public bool disableIfSeen = true;

    /// <summary>
    /// Kept from the last CheckEvents; a locked-menu check leaves it as it was.
    /// </summary>
    private BSEvent currEvent = null; // event to open

    public GameObject genericTexture;

    public GameObject dustSpecificTexture;


    void Awake()
    {
        badgeVisuals.SetActive(false);
        if (dustSpecificTexture != null)
        {
            dustSpecificTexture.SetActive(false);
        }
        if (genericTexture != null)
        {
            genericTexture.SetActive(false);
        }
    }

    void Start()
    {
        EventsManager.instance.OnEventsLoaded += CheckEvents;
        CheckEvents();

        // we track changes to the badge of these events
        if (badgeType != EventBadgeType.Any && eventKey != null && !string.IsNullOrEmpty(eventKey))
        {
            // The subscription is made only if that panel is registered by the time Start runs.
            if (EventPanel.instancesFull.ContainsKey(eventKey))
            {
                // for any event panel, let's track its visited values. 
                EventPanel.instancesFull[eventKey].OnGlobalVisited += CheckEvents;
            }
        }
    }

    void OnEnable()
    {
        CheckEvents();
    }

    void CheckEvents()
    {
        // OnEnable can run before Start and before the manager exists, so the check is skipped
        // then.
        if (EventsManager.instance == null)
            return;

        // While the events menu is locked, the badge stays hidden whatever the events are.
        if(GameConstants.MenuButtonLocked(ButtonTarget.Events))
        {
            badgeVisuals.SetActive(false);
            return;
        }

        // This optional TweenScale pulses the badge only while the user hasn't viewed the chosen
        // event.
        TweenScale scaleOnAvailable = GetComponent<TweenScale>();
        // Any shows the badge for whichever event the manager calls relevant, with no key.
        if (badgeType == EventBadgeType.Any)
        {
            currEvent = EventsManager.instance.GetRelevantEvent();

            // no available events.
            badgeVisuals.SetActive(currEvent != null);

            if (currEvent != null && scaleOnAvailable != null)
            {
                if (EventsManager.instance.HasUserViewed(currEvent) == false)
                {
                    scaleOnAvailable.enabled = true;
                    scaleOnAvailable.Play(true);
                }
                else
                {
                    scaleOnAvailable.enabled = false;
                }
            }
            
            //This ensures that the dust event has a custom texture that doesn't interfere with people seeing the arena badge
            if (currEvent != null && currEvent.eventKey == DataKeys.EVENT_DUST_ID)
            {
                //This ensures that if the texture has been set that, it will show another texture. If not, nothing will change
                if (dustSpecificTexture != null)
                {
                    // The dust event shows the dust texture when one is assigned; otherwise it
                    // falls back to the generic texture.
                    dustSpecificTexture.SetActive(true);
                    if (genericTexture != null)
                    {
                        genericTexture.SetActive(false);
                    }
                }
                else if (genericTexture != null)
                {
                    genericTexture.SetActive(true);
                }
            }
            else
            {
                // With no event or a non-dust event, the generic texture is shown, though the
                // badge itself is off when there is no event.
                if (dustSpecificTexture != null)
                {
                    dustSpecificTexture.SetActive(false);
                }
                if (genericTexture != null)
                {
                    genericTexture.SetActive(true);
                }
            }
            
        }
        else if (badgeType == EventBadgeType.EventActive)
        {
            // With disableIfSeen, an active event's badge shows only until the user views it.
            currEvent = EventsManager.instance.GetActiveEvent(eventKey);

            if (currEvent != null)
            {
                if (disableIfSeen)
                    badgeVisuals.SetActive(EventsManager.instance.HasUserViewed(currEvent) == false);
                else
                    badgeVisuals.SetActive(true); // yay!
            }
            else
            {
                badgeVisuals.SetActive(false); // no active event or no badge for event
            }
        }
        else if (badgeType == EventBadgeType.EventAvailable)
        {
            // An available event always shows the badge; being viewed only stops the pulse.
            currEvent = EventsManager.instance.GetRelevantEvent(eventKey);
            if (currEvent != null)
            {
                badgeVisuals.SetActive(true);
                if (scaleOnAvailable != null)
                {
                    if (EventsManager.instance.HasUserViewed(currEvent) == false)
                    {
                        scaleOnAvailable.enabled = true;
                        scaleOnAvailable.Play(true);
                    }
                    else
                    {
                        scaleOnAvailable.enabled = false;
                    }
                }
            }
            else
            {
                badgeVisuals.SetActive(false);
            }
        }
        else if (badgeType == EventBadgeType.EventFinished)
        {
            // A finished event shows the badge while a global prize is pending for it.
            currEvent = EventsManager.instance.GetEventWithGlobalPrizePending(eventKey);
            badgeVisuals.SetActive(currEvent != null);
        }
    }

    public void Clicked()
    {
        // A click does nothing when the last check found no event.
        if (currEvent != null)
        {
            EventPanel.ShowEventIfAvailable(currEvent.eventKey);
        }
    }

    /// <summary>
    /// Static, so any caller can open the arena panel without a badge.
    /// </summary>
    public static void NavigateToEvent()
    {
        string key = DataKeys.EVENT_ARENA_ID;
        EventPanel.ShowEventIfAvailable(key);
    }
}

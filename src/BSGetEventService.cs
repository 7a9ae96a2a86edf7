/*
 * Fetches community events, optionally for one user and one event, and reports them as BSEvent
 * lists. GetEvents allows only one request at a time through the alreadyGettingEvent flag. OnData
 * and OnFailed both clear that flag before calling back, so a callback can start the next request.
 * OnData expects a JSON array of event objects and passes every entry to BSEvent's constructor
 * before the base class notifies listeners.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using DateTime = System.DateTime;
using UnityEngine;

public class BSGetEventService : BSGetService {

  public delegate void GetEventsSuccess(List<BSEvent> events);
  public delegate void GetEventsFailure(BSError error);

  public GetEventsSuccess OnGetEventsSuccess = delegate(List<BSEvent> events) { };
  public GetEventsFailure OnGetEventsFailure = delegate(BSError error) { };

  [HideInInspector]
  public string lastEventUUID = null;

  /// <summary>
  /// Set when a request starts; a second GetEvents call while it is set logs an error and returns
  /// without sending.
  /// </summary>
  bool alreadyGettingEvent = false;

  public BSGetEventService() { }

  protected override void Configure() {
    addSecret = true;
    reauthenticateOnSecretError = true;
    expectingJSON = true;
  }

  public void GetEvents(BSUser user, string eventUuid = null) {

    if (alreadyGettingEvent)
    {
      Debug.LogError("[BSGetEventService] busy with request already");
      return;
    }

    // Recorded even when null, so it always reflects the most recent accepted request.
    lastEventUUID = eventUuid;

    alreadyGettingEvent = true;

    // Without a user the route is /event, and with one it is /user/{uuid}/event; a non-empty
    // eventUuid adds a query, e.g. /user/u1/event?uuid=e9.
    string route = "/event";
    if(user != null){
      route = "/user/" + EscapeURIPathComponent(user.Uuid) + "/event";
    }
    if( !string.IsNullOrEmpty( eventUuid ) ){
      route += "?uuid=" + EscapeURIPathComponent( eventUuid );
    }

    Dictionary<string, string> parameters = new Dictionary<string, string>();
    ExecuteServiceCall(route, parameters);
  }

  IEnumerator TestEvent(){
    yield return new WaitForSeconds( 0.3f );
    
    List<BSEvent> events = new List<BSEvent>();
    BSEvent ev = new BSEvent();
    ev.count = 5;
    ev.target = 100;
    ev.endDate = DateTime.Now.AddDays(2);
    ev.secondsToStart = 0;
    ev.secondsRemaining = 10000;
    ev.eventUuid = "q23e2edw4dw3dwq3d";
    ev.eventKey = "battleroyal";
    ev.status = EventStatus.Active;
    ev.timeFetched = DateTime.Now;

    events.Add( ev );

    alreadyGettingEvent = false;    
    OnGetEventsSuccess(events);
  }

  protected override void OnData(byte[] data) {
    string json = System.Text.Encoding.UTF8.GetString(data);

    List<BSEvent> events = new List<BSEvent>();
    List<object> eventList = (List<object>) Json.Deserialize(json);
    foreach (object obj in eventList) {
      // A direct cast: a non-object entry throws here instead of being skipped.
      Dictionary<string, object> values = (Dictionary<string, object>) obj;
      events.Add(new BSEvent(values));
    }
    alreadyGettingEvent = false;
    OnGetEventsSuccess(events);

    // notify listeners
    base.OnData(data);
  }

  protected override void OnFailed(BSError error) {
    alreadyGettingEvent = false; 
    OnGetEventsFailure(error);
  }
}

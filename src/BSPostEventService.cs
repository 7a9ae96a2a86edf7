/*
 * Reports progress on a community event for a user and receives the updated events back.
 * IncrementEvent posts the event key and the increment to the user's event route. OnData decodes
 * the JSON array reply into BSEvent objects, calls OnEventPostSuccess, then lets the base class
 * notify listeners. Failures are logged and forwarded to OnEventPostFailure.
 */
using System.Collections.Generic;

public class BSPostEventService : BSPostService
{
  public delegate void NotifyEventPostSuccess(List<BSEvent> events);
  public delegate void NotifyEventPostFailure(BSError error);

  public NotifyEventPostSuccess OnEventPostSuccess = delegate(List<BSEvent> events) { };
  public NotifyEventPostFailure OnEventPostFailure = delegate(BSError error) { };

  public BSPostEventService() { }

  protected override void Configure()
  {
    addSecret = true;
    reauthenticateOnSecretError = true;
  }

  /// <summary>
  /// count defaults to 1; with a null user the method logs and returns without sending anything.
  /// </summary>
  public void IncrementEvent(BSUser currentUser, string eventKey, int count = 1)
  {
    Dictionary<string, object> parameters = new Dictionary<string, object>();
    parameters.Add("Action", "Update");
    parameters.Add("EventKey", eventKey);
    parameters.Add("Increment", count);
    UnityEngine.Debug.Log("Start");
    if (null == currentUser) return;
    UnityEngine.Debug.Log("/user/" + EscapeURIPathComponent(currentUser.Uuid) + "/event");
    string route = "/user/" + EscapeURIPathComponent(currentUser.Uuid) + "/event";
    ExecuteServiceCall(route, parameters, null);
  }


  protected override  void OnData(byte[] data)
  {
    UnityEngine.Debug.Log("[BSPostEventService] event increment succeeded");
    string json = System.Text.Encoding.UTF8.GetString(data);

    List<BSEvent> events = new List<BSEvent>();
    List<object> eventList = (List<object> )MiniJSON.Json.Deserialize(json);

    foreach (object obj in eventList)
    {
      // Each entry must be a JSON object; the direct cast throws on anything else.
      Dictionary<string, object> values = (Dictionary<string, object>) obj;
      events.Add(new BSEvent(values));
    }
    OnEventPostSuccess(events);

    // notify listeners
    base.OnData(data);
  }

  protected override void OnFailed(BSError error)
  {
    UnityEngine.Debug.Log("[BSPostEventService] event increment failed: " + error.Message);
    OnEventPostFailure(error);
  }
}

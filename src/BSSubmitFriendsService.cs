/*
 * Uploads a user's friend ids to the backend in one post and reports only success or failure. The
 * reply body is never read, and the base class still notifies listeners after the success
 * callback.
 */
using System.Collections.Generic;
using RestKit;

public class BSSubmitFriendsService : BSPostService
{

  public delegate void NotifySubmitSuccess();
  public delegate void NotifySubmitFailure(BSError error);

  public NotifySubmitSuccess OnNotifySubmitSuccess = delegate() { };
  public NotifySubmitFailure OnNotifySubmitFailure = delegate(BSError error) { };

  BSGame notifyingGame;

  public BSSubmitFriendsService() { }

  protected override void Configure()
  {
    addSecret = true;
    reauthenticateOnSecretError = true;
  }


  public void SubmitFriends(BSUser currentUser, List<string> friendsIdList)
  {
    Dictionary<string, object> parameters = new Dictionary<string, object>();
    // Ids go as one comma-separated string: ["a","b","c"] becomes "a,b,c" and an empty list
    // becomes an empty string; friendsIdList and currentUser must not be null.
    parameters.Add("ids", string.Join(",", friendsIdList.ToArray()));

    string route = "/user/" + EscapeURIPathComponent(currentUser.Uuid) + "/friendids";
    ExecuteServiceCall(route, parameters, null);
  }


  protected override  void OnData(byte[] data)
  {
    UnityEngine.Debug.Log("friends submit succeeded");
    OnNotifySubmitSuccess();

    // notify listeners
    base.OnData(data);
  }

  protected override void OnFailed(BSError error)
  {
    UnityEngine.Debug.Log("friends submit failed: " + error.Message);
    OnNotifySubmitFailure(error);
  }
}

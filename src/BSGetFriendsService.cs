/*
 * Fetches a user's friends from the backend and passes them to OnGetFriendsSuccess as BSUser
 * objects, or any error to OnGetFriendsFailure. GetFriendsForUser sends the request. OnData
 * decodes the JSON array reply, skipping entries that are not objects, then calls the success
 * callback before the base class notifies its listeners.
 */
using System.Collections.Generic;
using MiniJSON;

public class BSGetFriendsService : BSGetService {

  public delegate void GetFriendsSuccess(List<BSUser> friends);
  public delegate void GetFriendsFailure(BSError error);

  public GetFriendsSuccess OnGetFriendsSuccess = delegate(List<BSUser> friends) { };
  public GetFriendsFailure OnGetFriendsFailure = delegate(BSError error) { };

  public BSGetFriendsService() { }

  protected override void Configure() {
    addSecret = true;
    reauthenticateOnSecretError = true;
    expectingJSON = true;
  }

  public void GetFriendsForUser( BSUser user) {
    // user must not be null; its Uuid is escaped before it is placed in the path.
    string route = "/user/" + EscapeURIPathComponent(user.Uuid) + "/friends";
    ExecuteServiceCall(route);
  }

  protected override void OnData(byte[] data) {
    string json = System.Text.Encoding.UTF8.GetString(data);

    List<object> users = (List<object>)Json.Deserialize(json);
    List<BSUser> output = new List<BSUser>( users.Count );

    foreach( object obj in users){
      Dictionary<string, object> values = obj as Dictionary<string, object>;
      if(values != null){
        output.Add( new BSUser( values ) );
      }
    }

    OnGetFriendsSuccess(output);

    // notify friends service listeners to re-get data
    base.OnData(data);
  }

  protected override void OnFailed(BSError error) {
    OnGetFriendsFailure(error);
  }
}

/*
 * Posts a score increment, with a validation key, to a user's leaderboard and hands the raw reply
 * text to OnUpdateLeaderboardSuccess without parsing it; failures go to
 * OnUpdateLeaderboardFailure. Configure leaves addSecret off, and UpdateLeaderboardData turns it
 * on through UsingSecret before each call.
 */
using System.Collections.Generic;
using System.Text;
using RestKit;
using MiniJSON;
public class BSUpdateLeaderboardService : BSPostService {

  public delegate void UpdateLeaderboardSuccess(string jsonData);
  public delegate void UpdateLeaderboardFailure(BSError error);
  public UpdateLeaderboardSuccess OnUpdateLeaderboardSuccess = delegate(string result) { };
  public UpdateLeaderboardFailure OnUpdateLeaderboardFailure = delegate(BSError error) { };

  private bool UsingSecret{
    set{
      addSecret = value;
    }
  }

  public BSUpdateLeaderboardService() { }

  protected override void Configure() {
    addSecret = false;
    reauthenticateOnSecretError = true;
    expectingJSON = true;
  }

  public void UpdateLeaderboardData(string uuid, string validatingKey, int increment){
    UsingSecret = true;
    Dictionary<string, object> parameters = new Dictionary<string, object>();
    parameters.Add("uuid", uuid);
    parameters.Add("ValidationKey", validatingKey);
    parameters.Add("Increment", increment);
    string route = "/user/" + EscapeURIPathComponent(uuid) + "/leaderboard";
    // uuid appears both as a body parameter and, escaped, in the route; increment is sent as an
    // int.
    ExecuteServiceCall(route, parameters, null);
  }

  protected override  void OnData(byte[] data) {
    string json = System.Text.Encoding.UTF8.GetString(data);
    // The reply is decoded as UTF-8, and the base class is notified after the callback.
    OnUpdateLeaderboardSuccess(json);
    base.OnData(data);
  }

  protected override void OnFailed(BSError error) {
    OnUpdateLeaderboardFailure(error);
  }
}

/*
 * Fetches skill ratings from the backend, either for one user or the game's top list, and hands
 * them to callbacks. Both request methods send a route through the inherited ExecuteServiceCall.
 * OnData turns the JSON array reply into BSRank objects sorted by rank, highest first, calls
 * OnGetEloSuccess, and then lets the base class notify its listeners; failures go to
 * OnGetEloFailure.
 */
using System.Collections.Generic;
using MiniJSON;

public class BSGetEloService : BSGetService {

  public delegate void GetEloSuccess(List<BSRank> ranks);
  public delegate void GetEloFailure(BSError error);

  /// <summary>
  /// Both callbacks start as empty delegates, so they can be invoked before anyone subscribes.
  /// </summary>
  public GetEloSuccess OnGetEloSuccess = delegate(List<BSRank> ranks) { };
  public GetEloFailure OnGetEloFailure = delegate(BSError error) { };



  public BSGetEloService() { }

  protected override void Configure() {
    addSecret = true;
    reauthenticateOnSecretError = true;
    expectingJSON = true;
  }

  public void GetEloForUser( BSUser user) {
    string route = "/user/" + EscapeURIPathComponent(user.Uuid) + "/elo";
    ExecuteServiceCall(route);
  }

  public void GetTopEloForGame( ) {
    string route = "/elo";
    ExecuteServiceCall(route);
  }

  protected override void OnData(byte[] data) {
    string json = System.Text.Encoding.UTF8.GetString(data);

    // The reply must be a JSON array; entries that are not objects are skipped.
    List<object> ranks = (List<object>)Json.Deserialize(json);
    List<BSRank> output = new List<BSRank>( ranks.Count );

    foreach( object obj in ranks){
      Dictionary<string, object> values = obj as Dictionary<string, object>;
      if(values != null){
        output.Add( new BSRank( values ) );
      }
    }
    // Descending order: ranks 1200, 1500, 1350 end up as 1500, 1350, 1200.
    output.Sort( delegate(BSRank x, BSRank y) {
      return y.rank.CompareTo(x.rank);
    });

    OnGetEloSuccess(output);

    // notify listeners
    base.OnData(data);
  }

  protected override void OnFailed(BSError error) {
    OnGetEloFailure(error);
  }
}

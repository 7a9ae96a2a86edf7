/*
 * Fetches leaderboards and turns their entries into BSRank rows. BSGetLeaderboardService picks a
 * route according to the request method. OnData then reads a JSON object carrying the time left,
 * the player's rank, an optional arena award rank and the entry list. When the award rank is
 * present, it is saved and arena wins are reset before any callback runs. The rows are then sorted
 * by rank, lowest first, and passed to OnGetLeaderboardSuccess with the player's rank and the time
 * left.
 */
using System.Collections.Generic;
using MiniJSON;

public class BSRank {
  public int rank;
  public string name;
  public int points;
  public bool isLocal;

  /// <summary>
  /// Absent keys leave rank and points at 0 and name null; IsPlayer is used only when it is a JSON
  /// boolean.
  /// </summary>
  public BSRank(Dictionary<string, object> obj)
  {
    object nameObj;
    if (obj.TryGetValue("Name", out nameObj))
    {
      name = nameObj as string;
    }

    object rankObj;
    if( obj.TryGetValue("Rank", out rankObj) ){
      rank = (int)System.Convert.ToUInt64(rankObj);
    }

    object pointsObj;
    if( obj.TryGetValue("Points", out pointsObj) ){
      points = (int)System.Convert.ToUInt64(pointsObj);
    }

    object localObj;
    if( obj.TryGetValue("IsPlayer", out localObj) && localObj is bool ){
      isLocal = (bool)localObj;
    }
  }
}

public class BSGetLeaderboardService : BSGetService {

  public delegate void GetLeaderboardSuccess(List<BSRank> ranks, int myRank, int secondsRemaining);
  public delegate void GetLeaderboardFailure(BSError error);

  public GetLeaderboardSuccess OnGetLeaderboardSuccess = delegate(List<BSRank> ranks, int myRank, int secondsRemaining) { };
  public GetLeaderboardFailure OnGetLeaderboardFailure = delegate(BSError error) { };

  public BSGetLeaderboardService() { }

  protected override void Configure() {
    addSecret = true;
    reauthenticateOnSecretError = true;
    expectingJSON = true;
  }

  /// <summary>
  /// Sends AroundMe=1; GetTopLeaderboardForGame uses the same route with AroundMe=0, or
  /// /leaderboard with no arguments when there is no user.
  /// </summary>
  public void GetLeaderboardForUser( BSUser user) {
    string route = "/user/" + EscapeURIPathComponent(user.Uuid) + "/leaderboard";
    Dictionary<string, string> args = new Dictionary<string, string>();
    args.Add("AroundMe", "1");
    ExecuteServiceCall(route, args);
  }

  public void GetTopLeaderboardForGame( BSUser user) {
    if (user != null)
    {
      string route = "/user/" + EscapeURIPathComponent(user.Uuid) + "/leaderboard";
      Dictionary<string, string> args = new Dictionary<string, string>();
      args.Add("AroundMe", "0");
      ExecuteServiceCall(route, args);
    }
    else
    {
      string route = "/leaderboard";
      ExecuteServiceCall(route);
    }
  }

  protected override void OnData(byte[] data) {
    string json = System.Text.Encoding.UTF8.GetString(data);

    // Defaults used when the reply lacks a key: myRank -1, arenaAwardRank -1, secondsRemaining
    // 1000.
    int myRank = -1;
    int arenaAwardRank = -1;
    int secondsRemaining = 1000;

    Dictionary<string, object> jsonDic = (Dictionary<string, object>)Json.Deserialize(json);

    object secRemainingObj;
    if( jsonDic.TryGetValue("SecondsRemaining", out secRemainingObj) ){
      secondsRemaining = (int)System.Convert.ToUInt64(secRemainingObj);
    }

    object arenaAwardObj;
    if( jsonDic.TryGetValue("ArenaAwardRank", out arenaAwardObj) ){
      arenaAwardRank = (int)System.Convert.ToUInt64(arenaAwardObj);

      // The rank is stored first and ARENA_LAST_RANK_AWARDED_KEY is reset to 0; only then is the
      // panel told to reset arena wins. LeaderboardPanel.instance must be set whenever a reply
      // carries this key.
      KeychainPrefs.SetInt( DataKeys.ARENA_LAST_RANK_KEY, arenaAwardRank );
      KeychainPrefs.SetInt( DataKeys.ARENA_LAST_RANK_AWARDED_KEY, 0 );

      LeaderboardPanel.instance.ResetArenaWinsForRank();
    }

    object rankObj;
    if( jsonDic.TryGetValue("MyRank", out rankObj) ){
      myRank = (int)System.Convert.ToUInt64(rankObj);
    }
    UnityEngine.Debug.LogError("MyRank found to be: " + myRank);

    // The List key is required, and a reply without it throws KeyNotFoundException; non-object
    // entries are skipped.
    List<object> ranks = (List<object>)jsonDic["List"];
    List<BSRank> output = new List<BSRank>( ranks.Count );

    foreach( object obj in ranks){
      Dictionary<string, object> values = obj as Dictionary<string, object>;
      if(values != null){
        output.Add( new BSRank( values ) );
      }
    }

    // Ascending order: ranks 3, 1, 2 become 1, 2, 3, the opposite of the ordering in
    // BSGetEloService.
    output.Sort( delegate(BSRank x, BSRank y) {
      return x.rank.CompareTo(y.rank);
    });

    OnGetLeaderboardSuccess(output, myRank, secondsRemaining );

    // notify listeners
    base.OnData(data);
  }

  protected override void OnFailed(BSError error) {
    OnGetLeaderboardFailure(error);
  }
}

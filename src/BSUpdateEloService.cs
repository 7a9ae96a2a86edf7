/*
 * Posts a match result against an opponent and returns both players' updated ratings.
 * UpdateEloData turns on the secret flag and sends both uuids and the result. OnData decodes the
 * reply object into an EloResponse, calls OnUpdateEloSuccess, and then lets the base class notify
 * its listeners.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RestKit;
using MiniJSON;

public class EloResponse
{
  public int myRank;
  public string myName;
  public int myPointChange;

  public int theirRank;
  public string theirName;
  public int theirPointChange;

  /// <summary>
  /// Expects User and Opponent objects whose Name, EloRaing and EloRatingDiff values are JSON
  /// strings. A missing key, or a number where a string is expected, throws, and int.Parse rejects
  /// non-integer text.
  /// </summary>
  public EloResponse( Dictionary<string,System.Object> obj ){

    Dictionary<string, object> user = (Dictionary<string, object>)obj[ "User" ];

    myName = (string)user[ "Name" ];
    myRank = (int)int.Parse((string)user[ "EloRaing" ]);
    myPointChange = (int)int.Parse((string)user[ "EloRatingDiff" ]);    

    Dictionary<string, object> opponent = (Dictionary<string, object>)obj[ "Opponent" ];
  
    theirName = (string)opponent[ "Name" ];
    theirRank = (int)int.Parse((string)opponent[ "EloRaing" ]);
    theirPointChange = (int)int.Parse((string)opponent[ "EloRatingDiff" ]);
  }
}

public class BSUpdateEloService : BSPostService {

  public delegate void UpdateEloSuccess(EloResponse result);
  public delegate void UpdateEloFailure(BSError error);
  public UpdateEloSuccess OnUpdateEloSuccess = delegate(EloResponse result) { };
  public UpdateEloFailure OnUpdateEloFailure = delegate(BSError error) { };

  /// <summary>
  /// Write-only wrapper over the inherited addSecret flag.
  /// </summary>
  private bool UsingSecret{
    set{
      addSecret = value;
    }
  }

  public BSUpdateEloService() { }

  protected override void Configure() {
    // Starts false; UpdateEloData sets it true before every call.
    addSecret = false;
    reauthenticateOnSecretError = true;
    expectingJSON = true;
  }

  public void UpdateEloData(BSArenaUserInfo info, string opponentUUID, EloResult result){
    UsingSecret = true;
    Dictionary<string, object> parameters = new Dictionary<string, object>();
    parameters.Add("uuid", info.Uuid);
    parameters.Add("OpponentUUID", opponentUUID); 
    // The result is sent as the text its ToString returns.
    parameters.Add("Result", result.ToString());
    string route = "/user/" + EscapeURIPathComponent(info.Uuid) + "/elo";
    ExecuteServiceCall(route, parameters, null);
  }

  protected override  void OnData(byte[] data) {
    string json = System.Text.Encoding.UTF8.GetString(data);
    Dictionary<string, object> jsonDic = (Dictionary<string, object>)Json.Deserialize(json);

    EloResponse response = new EloResponse(jsonDic);
    OnUpdateEloSuccess(response);
    base.OnData(data);
  }

  protected override void OnFailed(BSError error) {
    OnUpdateEloFailure(error);
  }
}

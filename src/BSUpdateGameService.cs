/*
 * Uploads a game's packed data with a PUT that carries the secret and reports the server's version
 * of the game. UpdateGame builds the body, and OnData parses the JSON reply into a new BSGame and
 * passes it to OnUpdateGameSuccess, whose default forwards it to BSGamesManager.GameChanged.
 */
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using UnityEngine;

public class BSUpdateGameService : BSPutService
{
    public delegate void UpdateGameSuccess(BSGame game);
    public UpdateGameSuccess OnUpdateGameSuccess = (BSGame game) => {
        BSGamesManager.GameChanged(game.Uuid, game);
    };

    public delegate void UpdateGameFailure(BSError error);
    public UpdateGameFailure OnUpdateGameFailure = (BSError error) => {
	};

    protected override void Configure()
    {
        this.addSecret = true;
        this.reauthenticateOnSecretError = true;
        this.expectingJSON = true;
    }
	
    //persistentData/user/{uuid}/game/{uuid}:
	public void UpdateGame(BSUser user, BSGame game, byte[] gameData, string newStatus=null, string newShortData=null)
	{
        // BSUtil.PackData turns the raw bytes into the string sent as Data, and its length is
        // logged on every call.
        string packedData = BSUtil.PackData(gameData);
        Debug.Log("Game Data size: " + packedData.Length.ToString());

        Dictionary<string, object> jsonData = new Dictionary<string, object>();
        jsonData["Data"] = packedData;
        // Status and ShortData go into the body only when given; null leaves the key out.
        if (newStatus != null)
        {
            jsonData["Status"] = newStatus;
        }
        if (newShortData != null)
        {
            jsonData["ShortData"] = newShortData;
        }

		string subpath = "/user/"+EscapeURIPathComponent(user.Uuid)+"/game/"+EscapeURIPathComponent(game.Uuid);

		ExecuteServiceCall (subpath, jsonData);
	}

	protected override void OnData(byte[] data)
	{
		string json = System.Text.Encoding.UTF8.GetString(data);
		
		// The game is built from the reply alone and is not merged with the game passed to
		// UpdateGame.
		BSGame game = new BSGame(json);
		OnUpdateGameSuccess(game);
        base.OnData(data);
	}
	
	protected override void OnFailed(BSError error)
	{
		OnUpdateGameFailure(error);
	}
}

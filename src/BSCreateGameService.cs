/*
 * Asks the server to create a game between two users and reports the returned game through
 * replaceable success and failure delegates. Configure enables the secret header, one
 * reauthentication retry on 401 or 403, and JSON checking; after CreateGame starts the call, the
 * base class calls OnData or OnFailed.
 */
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using UnityEngine;

public class BSCreateGameService : BSPostService
{
    public BSCreateGameService()
    {
    }

    public delegate void CreateGameSuccess(BSGame game);
    /// <summary>
    /// Replacing this delegate also drops the default GameChanged notification, so a replacement
    /// should call it if the game list must stay current.
    /// </summary>
    public CreateGameSuccess OnCreateGameSuccess = 
        (BSGame game) => { BSGamesManager.GameChanged(game.Uuid, game); };
    public delegate void CreateGameFailure(BSError error);
    public CreateGameFailure OnCreateGameFailure = 
        (BSError error) => { };

    protected override void Configure()
    {
        addSecret = true;
        reauthenticateOnSecretError = true;

        expectingJSON = true;
    }

    public void CreateGame(BSUser playerOne, BSUser playerTwo, BSGame challengeGame, byte[] gameData, string shortData = null)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        // Only the first non-null identifier is sent, checked as Uuid, then UserId, then UserUniq;
        // if all three are null, no opponent key is sent.
        if (playerTwo.Uuid != null)
        {
            parameters["Uuid"] = playerTwo.Uuid;
        }
        else if (playerTwo.UserId != null)
        {
            parameters["UserId"] = playerTwo.UserId.Value;
        }
        else if (playerTwo.UserUniq != null)
        {
            parameters["UserUniq"] = playerTwo.UserUniq;
        }

        
        string gameDataString = BSUtil.PackData(gameData);
        parameters["Data"] = gameDataString;

        Debug.Log("Game data size: " + gameDataString.Length);


        if (challengeGame != null)
        {
            parameters["UuidChallenge"] = challengeGame.Uuid;
        }

        if (shortData != null)
        {
            parameters["ShortData"] = shortData;
        }

        string subpath = "/user/" + EscapeURIPathComponent(playerOne.Uuid) + "/game";
        ExecuteServiceCall(subpath, parameters);
    }

    protected override void OnData(byte[] data)
    {
        string text = Encoding.UTF8.GetString(data);

        BSGame game = new BSGame(text);

        OnCreateGameSuccess(game);
        base.OnData(data);
    }

        protected override void OnFailed(BSError error)
    {
        OnCreateGameFailure(error);
    }
}

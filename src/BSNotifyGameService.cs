/*
 * Posts to a game's notify path with no body. On success it reports a copy of the game with Notify
 * cleared, and the default success handler passes that copy to BSGamesManager.GameChanged.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class BSNotifyGameService : BSPostService
{
    public delegate void NotifyGameSuccess(BSGame game);
    public NotifyGameSuccess OnNotifyGameSuccess = (BSGame game) => {
        BSGamesManager.GameChanged(game.Uuid, game);
    };


    public delegate void NotifyGameFailure(BSError error);
    public NotifyGameFailure OnNotifyGameFailure = (BSError error) => {
		};

    private BSGame notifyingGame;

    protected override void Configure()
    {
        this.addSecret = true;
        this.reauthenticateOnSecretError = true;
    }

    //persistentData/user/{uuid}/game/{uuid}/notify:
    public void NotifyGame(BSUser currentUser, BSGame game)
    {
        string subpath = "/user/" + EscapeURIPathComponent(currentUser.Uuid) + "/game/" + EscapeURIPathComponent(game.Uuid) + "/notify";

        // Kept for OnData. A second NotifyGame on the same instance before the first reply arrives
        // replaces the game that gets reported.
        notifyingGame = game;

        ExecuteServiceCall(subpath, null);
    }

    protected override void OnData(byte[] data)
    {
        // The response body is not parsed here; the local copy is the result.
        Dictionary<string, object> gameUpdate = new Dictionary<string, object>();
        gameUpdate["Notify"] = false;
        BSGame game = new BSGame(notifyingGame, gameUpdate);
        OnNotifyGameSuccess(game);

        base.OnData(data);
    }

    protected override void OnFailed(BSError error)
    {
        OnNotifyGameFailure(error);
    }
}

/*
 * Contract for the game list panel: it receives its handler once, then each refreshed state and
 * the offline notice.
 */
using UnityEngine;

public abstract class GameListMenuView : UIPanelHelper
{
    public abstract void SetHandler(GameListMenuHandler handler);
    public abstract void UpdateState(bool loading, bool loggedIn, string errorMessage, GameListMenuHandler.GameList gameList);
	public abstract void ToggleNotConnectedMessage(bool toggle);
}

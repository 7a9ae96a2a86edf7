/*
 * Holds the data behind a game list menu: games split into your turn, their turn and game over,
 * suggested Facebook users with a type, and matchmaking users. The default constructor makes every
 * list empty. The full constructor stores the references it is given, and FromMatchmakingUsers
 * fills in only the matchmaking users. Properties return the stored lists themselves, so a
 * caller's changes show up here.
 */
using System.Collections.Generic;

public class NewGameList {

    /// <summary>
    /// Says what the suggested users are offered for; None is the default.
    /// </summary>
    public enum SuggestedUsersType {
        None,
        NewGame,
        Invite
    }
    
    List<BSGame> yourTurnGames;
    List<BSGame> theirTurnGames;
    List<BSGame> gameOverGames;
    List<FacebookUser> suggestedUsers;
    SuggestedUsersType _suggestedUsersType;
    
    List<BSUser> matchmakingUsers;
    
    public NewGameList() {
        yourTurnGames = new List<BSGame>();
        theirTurnGames = new List<BSGame>();
        gameOverGames = new List<BSGame>();
        suggestedUsers = new List<FacebookUser>();
        _suggestedUsersType = SuggestedUsersType.None;
        
        matchmakingUsers = new List<BSUser>();
    }
    
    /// <summary>
    /// Stores the given lists without copying, so a null argument stays null.
    /// </summary>
    public NewGameList(List<BSGame> yourTurnGames, List<BSGame> theirTurnGames, List<BSGame> gameOverGames, List<FacebookUser> suggestedUsers, SuggestedUsersType suggestedUsersType, List<BSUser> matchmakingUsers) {
        this.yourTurnGames = yourTurnGames;
        this.theirTurnGames = theirTurnGames;
        this.gameOverGames = gameOverGames;
        this.suggestedUsers = suggestedUsers;
        this._suggestedUsersType = suggestedUsersType;
        
        this.matchmakingUsers = matchmakingUsers;
    }
    
    public List<BSGame> YourTurnGames {
        get {
            return yourTurnGames;
        }
    }
    
    public List<BSGame> TheirTurnGames {
        get {
            return theirTurnGames;
        }
    }
    
    public List<BSGame> GameOverGames {
        get {
            return gameOverGames;
        }
    }
    
    public List<FacebookUser> SuggestedUsers {
        get {
            return suggestedUsers;
        }
    }
    
    public SuggestedUsersType CurrSuggestedUsersType {
        get {
            return _suggestedUsersType;
        }
    }
    
    public List<BSUser> MatchmakingUsers {
        get {
            return matchmakingUsers;
        }
    }

    /// <summary>
    /// Starts from the default constructor, so every other list is empty and the type is None.
    /// </summary>
    public static NewGameList FromMatchmakingUsers(List<BSUser> users) {
        NewGameList result = new NewGameList();
        result.matchmakingUsers = users;
        return result;
    }
    
    /// <summary>
    /// Lists your-turn games, their-turn games and suggested users, one per line; game-over games
    /// and matchmaking users are not included.
    /// </summary>
    public override string ToString() {
        string _str = "[GameListMenuHandler.GameList: \n";
        _str += "yourTurnGames:\n";
        foreach (BSGame game in yourTurnGames) {
            _str += "    " + game.ToString() + "\n";
        }
        _str += "theirTurnGames:\n";
        foreach (BSGame game in theirTurnGames) {
            _str += "    " + game.ToString() + "\n";
        }
        _str += "suggestedUsers (" + _suggestedUsersType + ":\n";
        foreach (FacebookUser fbUser in suggestedUsers) {
            _str += "    " + fbUser.ToString() + "\n";
        }
        _str += "]";
        
        return _str;
    }
}

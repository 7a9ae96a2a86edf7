/*
 * The main-menu destinations that unlock with player level (GameConstants.MenuButtonLocked).
 */
public enum ButtonTarget
{
	Adventure,
	Arena,
	DeckEditor,
	Forge,
	Store,
	Leaderboard,
	Events
}

/*
 * Result of a match from one player's side; NA while it is still going.
 */
public enum GameOverConditions
{
	NA,
	WIN,
	LOSE,
	TIE
}

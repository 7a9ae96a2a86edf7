/*
 * Whose turn it is in a single-player match; NA between matches.
 */
public enum Turn
{
	NA,
	Player1,
	Player2
}

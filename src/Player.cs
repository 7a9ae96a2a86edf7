/*
 * The two seats of a versus game: One is the game's first user, Two the second.
 */
public enum Player
{
	One,
	Two
}

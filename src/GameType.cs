/*
 * The kind of match GameMain is running.
 */
public enum GameType
{
	Adventure,
	Arena,
	Challenge,
	Practice
}

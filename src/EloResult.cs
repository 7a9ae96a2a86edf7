/*
 * Outcome of an arena fight as sent to the rating service (by name).
 */
public enum EloResult
{
	Win,
	Loss,
	Draw
}

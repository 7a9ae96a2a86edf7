/*
 * How an avatar or castle is unlocked.
 */
public enum UnlockType
{
	Starter,
	Always,
	Level,
	Achievement,
	DefeatedEnemy,
	Island
}

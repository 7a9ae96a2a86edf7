/*
 * An enemy's difficulty.
 */
public enum Difficulty
{
	Easy,
	Medium,
	Hard
}

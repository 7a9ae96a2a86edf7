/*
 * Tile colours of the runner, in the order the tiles list them.
 */
public enum ColorCode
{
	RED,
	YELLOW,
	BLUE,
	ORANGE,
	GREEN,
	PURPLE
}

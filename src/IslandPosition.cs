/*
 * Where an island sits in the world-select slide: off to the left, on screen, or off to the right.
 */
public enum IslandPosition
{
	Left,
	Visible,
	Right
}

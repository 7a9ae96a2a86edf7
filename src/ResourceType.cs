/*
 * What a card effect changes. Health is damage that comes off the wall first, then the tower.
 */
public enum ResourceType
{
	Tower,
	Wall,
	Health,
	Magic,
	Gems
}

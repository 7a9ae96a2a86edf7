/*
 * Where on the castle a card's particle effect lands.
 */
public enum EffectTarget
{
	Wall,
	Tower,
	Magic,
	Gems,
	None
}

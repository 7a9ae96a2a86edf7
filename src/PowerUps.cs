/*
 * Power-ups the player can pick before a round; None is an empty slot.
 */
public enum PowerUps
{
	None,
	FreeWord,
	Hint,
	ComboStart,
	TimeFreeze,
	ComboBonus
}

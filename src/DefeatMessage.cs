/*
 * The defeat screen's hints, in the order SmartDefeatScreen cycles through them (value + 1 modulo 5).
 */
public enum DefeatMessage
{
	Store,
	ForgeCards,
	CardCollection,
	FightArena,
	Difficulty
}

/*
 * How a level reward picks its card: any rarity by chance, a random card of a set rarity, or a named card.
 */
public enum CardRewardType
{
	RandomAnyRarity,
	RandomSpecificRarity,
	Specific
}

/*
 * A card's rarity. Common to Epic are 0 to 3: the AI compares them as ints, and rarity-chance arrays are indexed by them. Invalid means "any rarity" to CardUtil.GetRandomCard.
 */
public enum CardRarity
{
	Common,
	Uncommon,
	Rare,
	Epic,
	Invalid
}

/*
 * How a card pack reached the player.
 */
public enum PurchaseMethod
{
	Awarded,
	Bought,
	Rebought
}

/*
 * Whether a card effect adds to or subtracts from a resource.
 */
public enum ActionType
{
	Add,
	Subtract
}

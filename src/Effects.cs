/*
 * One effect of a card: the party it hits, whether it adds or subtracts, the resource and the
 * amount. specialLabel is the text printed on the card (GameStateManager.getCardLabels shows the
 * first effect's); isSpecial marks an effect that the plain rules do not apply. Loaded from the card
 * XML, so public fields and a parameterless constructor.
 */
[System.Serializable]
public class Effects
{
	public Party party;
	public ActionType action;
	public ResourceType resourceType;
	public int quantity;
	public bool isSpecial;
	public string specialLabel = string.Empty;

	public Effects()
	{
	}

	public override string ToString()
	{
		return (action == ActionType.Add ? "+" : "-") + quantity + " " + resourceType + (party == Party.Player ? "" : " (enemy)");
	}
}

/*
 * Where the defeat screen's next button leads; None stays put.
 */
public enum DefeatTarget
{
	None,
	Store,
	Forge,
	DeckEditor,
	Arena
}

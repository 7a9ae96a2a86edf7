/*
 * Which background a store button shows; the value indexes SimpleStoreItemButton.buttonBgs.
 */
public enum ButtonBGId
{
	Default,
	Sale,
	Featured
}

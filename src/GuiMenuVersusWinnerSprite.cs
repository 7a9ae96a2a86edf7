/*
 * Holds the sprite that GuiMenuVersus renames to the winning or winner frame.
 */
using UnityEngine;

public class GuiMenuVersusWinnerSprite : MonoBehaviour {
	public UISprite winnerSprite;
}

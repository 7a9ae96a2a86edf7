/*
 * Holds an AI's chosen card and whether to discard it instead of playing it.
 */
using UnityEngine;

public class AiAction {

	public Card cardChosen;
	public bool isDiscarding;
	
	public AiAction (Card c, bool discarding) {
		cardChosen = c;
		isDiscarding = discarding;
	}
}

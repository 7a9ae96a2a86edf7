/*
 * Keeps an inspector-filled array of card front names, reachable through a static instance set in
 * Awake.
 */
using UnityEngine;

public class CardFrontHolder : MonoBehaviour
{
	public static CardFrontHolder instance;

	void Awake ()
	{
		instance = this;
	}
	
	public string[] cardFrontsStrings;
}

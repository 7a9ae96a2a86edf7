using UnityEngine;

public class CardBackHolder : MonoBehaviour {

	/// <summary>
	/// This script reads all the card backs that should be available, and has the ability to return the card for the requested card
	/// 
	public static CardBackHolder instance;

	public Texture2D[] cardBacks;

	void Awake () {
		instance = this;
	}

	public Texture2D GetCardRarity (Card card) {
		switch (card.cardRarity) {
		case CardRarity.Common:
			return cardBacks[0];
		case CardRarity.Uncommon:
			return cardBacks[1];
		case CardRarity.Rare:
				return cardBacks[2];
		case CardRarity.Epic:
			return cardBacks[3];
		default:
			return cardBacks[0];
		}
	}
}

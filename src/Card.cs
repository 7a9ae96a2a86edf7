/*
 * A card of the catalogue (Resources "Cards/Cards", an XML Card array read by CardUtil). quntity is
 * its cost in gems, playAgain gives the player another turn, monsterEffects are applied in order
 * when it is played, and sacrificing it raises the player's magic by GetCardReward (1 to 4 by
 * rarity). Decks share the catalogue's Card objects, so a card is never changed once loaded.
 */
using System.Collections.Generic;

[System.Serializable]
public class Card
{
	public string name = string.Empty;
	public string texID = string.Empty;
	public int quntity;
	public bool playAgain;
	public CardRarity cardRarity;
	public EffectId visualEffect;
	public List<Effects> monsterEffects = new List<Effects>();

	public Card()
	{
	}

	public int GetCardReward()
	{
		switch (cardRarity)
		{
			case CardRarity.Common:
				return 1;
			case CardRarity.Uncommon:
				return 2;
			case CardRarity.Rare:
				return 3;
			case CardRarity.Epic:
				return 4;
		}
		return 0;
	}

	public override string ToString()
	{
		string s = name + " (" + quntity + ", " + cardRarity + (playAgain ? ", again" : "") + "):";
		foreach (Effects e in monsterEffects)
		{
			s += " " + e;
		}
		return s;
	}
}

/*
 * Describes an arena deck as a name plus entries, each pairing a card name with a copy count;
 * LoadArenaDefaults in GameStateManager passes such a RawDeck to Deck to build the opponent's
 * deck.
 */
using UnityEngine;

using System.Collections.Generic;   //<List>

/* This stuff is all for loading Decks in the GALMEZA Arena from the server. */

//Deck Class
[System.Serializable]
public class RawDeck
{
    public string deckName;

    public List<RawDeckCard> cardsInDeck;

    public RawDeck()
    {
        deckName = "blank";

        cardsInDeck = new List<RawDeckCard>();
    }

    public RawDeck(byte[] bytes)
    {
    }

    public byte[] ToBytes()
    {
        byte[] bytes = { };

        return bytes;
    }
}

//Deck Card Class
[System.Serializable]
public class RawDeckCard
{
    public string cardName;

    /// <summary>
    /// How many copies of cardName the deck holds.
    /// </summary>
    public int countInDeck;

    public RawDeckCard()
    {
        cardName = "blank";

        countInDeck = 0;
    }

    public RawDeckCard(string n, int c)
    {
        cardName = n;

        countInDeck = c;
    }
}

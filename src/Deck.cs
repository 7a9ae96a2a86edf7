/*
 * A player's cards during a match: the draw pile (cardsInDeck), the discard pile, and the hand.
 * The hand is kept twice: handCards is a fixed row of maxCardsInHand slots (null where empty),
 * which the card visuals index, and cardsInHand lists the cards in those slots in slot order.
 * Playing or discarding a card takes it out of cardsInHand at once but leaves it in its slot until
 * ReorderHand or the next draw clears the slot, so the caller can still read the card it just
 * played; a draw fills the lowest empty slot. When the draw pile runs out, the discard pile is
 * shuffled back into it. Every play and discard is appended to lastPlayed, with
 * lastPlayedWasDiscard telling which, until ClearLastPlayed.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Deck
{
	public List<Card> cardsInDeck = new List<Card>();
	public List<Card> cardsInDiscard = new List<Card>();
	public List<Card> cardsInHand = new List<Card>();
	public Card[] handCards;
	public List<Card> lastPlayed = new List<Card>();
	public List<bool> lastPlayedWasDiscard = new List<bool>();
	public string lastDrawnCard = string.Empty;
	public int maxCardsInHand = 5;

	private bool[] spentSlots;

	// A stored deck (DeckEditor: the player's own, or a shipped one by file name); with drawHand
	// the deck is shuffled and a full hand drawn. An unknown name gives an empty deck.
	public Deck(string deckName, bool drawHand)
	{
		RawDeck raw = null;
		try
		{
			raw = DeckEditor.FetchPersistantDeck(deckName);
		}
		catch (System.Exception e)
		{
			Debug.LogError("[Deck] - could not load deck " + deckName + ": " + e.Message);
		}
		Build(raw);
		if (drawHand)
		{
			DrawMaxCardsIntoHand();
		}
	}

	// An arena opponent's deck, shuffled and with a full hand.
	public Deck(RawDeck rawDeck)
	{
		Build(rawDeck);
		DrawMaxCardsIntoHand();
	}

	// A deck restored from a saved match; the lists are kept as given, not copied.
	public Deck(List<Card> deck, List<Card> discard, List<Card> hand, List<Card> lastPlayed, List<bool> lastPlayedDiscarded)
	{
		cardsInDeck = deck ?? new List<Card>();
		cardsInDiscard = discard ?? new List<Card>();
		cardsInHand = hand ?? new List<Card>();
		this.lastPlayed = lastPlayed ?? new List<Card>();
		lastPlayedWasDiscard = lastPlayedDiscarded ?? new List<bool>();
		handCards = new Card[Mathf.Max(maxCardsInHand, cardsInHand.Count)];
		spentSlots = new bool[handCards.Length];
		for (int i = 0; i < cardsInHand.Count; i++)
		{
			handCards[i] = cardsInHand[i];
		}
		while (this.lastPlayedWasDiscard.Count < this.lastPlayed.Count)
		{
			this.lastPlayedWasDiscard.Add(false);
		}
	}

	private Deck()
	{
	}

	private void Build(RawDeck raw)
	{
		handCards = new Card[maxCardsInHand];
		spentSlots = new bool[maxCardsInHand];
		if (raw != null && raw.cardsInDeck != null)
		{
			foreach (RawDeckCard entry in raw.cardsInDeck)
			{
				Card card = CardUtil.GetCardForName(entry.cardName);
				if (card == null)
				{
					Debug.LogError("[Deck] - unknown card " + entry.cardName + " in deck " + raw.deckName);
					continue;
				}
				for (int i = 0; i < entry.countInDeck; i++)
				{
					cardsInDeck.Add(card);
				}
			}
		}
		Shuffle(cardsInDeck);
	}

	private static void Shuffle(List<Card> cards)
	{
		for (int i = cards.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			Card c = cards[i];
			cards[i] = cards[j];
			cards[j] = c;
		}
	}

	public void DrawMaxCardsIntoHand()
	{
		while (cardsInHand.Count < maxCardsInHand && DrawRandomCard() != null)
		{
		}
	}

	// Draws the first card of that name from the draw pile; null if there is none or the hand is full.
	public Card DrawSpecificCard(string cardName)
	{
		if (cardsInHand.Count >= maxCardsInHand)
		{
			return null;
		}
		int idx = cardsInDeck.FindIndex(c => c.name == cardName);
		if (idx < 0)
		{
			return null;
		}
		return TakeIntoHand(idx);
	}

	// Draws a random card of the draw pile; null if the hand is full or no card is left anywhere.
	public Card DrawRandomCard()
	{
		if (cardsInHand.Count >= maxCardsInHand)
		{
			return null;
		}
		if (cardsInDeck.Count == 0)
		{
			cardsInDeck.AddRange(cardsInDiscard);
			cardsInDiscard.Clear();
			Shuffle(cardsInDeck);
		}
		if (cardsInDeck.Count == 0)
		{
			return null;
		}
		return TakeIntoHand(Random.Range(0, cardsInDeck.Count));
	}

	private Card TakeIntoHand(int deckIdx)
	{
		Card card = cardsInDeck[deckIdx];
		cardsInDeck.RemoveAt(deckIdx);
		ReorderHand();
		int slot = System.Array.IndexOf(handCards, null);
		if (slot < 0)
		{
			slot = handCards.Length;
			System.Array.Resize(ref handCards, slot + 1);
			System.Array.Resize(ref spentSlots, slot + 1);
		}
		handCards[slot] = card;
		lastDrawnCard = card.name;
		RebuildHandList();
		return card;
	}

	public void PlayCard(Card card, int idx = -1)
	{
		LeaveHand(card, idx, false);
	}

	public void DiscardCard(Card card, int idx = -1)
	{
		LeaveHand(card, idx, true);
	}

	// idx is the hand slot when the caller knows it, else -1. A card that is not in the hand (as in
	// an opponent's replay) is only recorded in lastPlayed.
	private void LeaveHand(Card card, int idx, bool discarded)
	{
		int slot = -1;
		if (idx >= 0 && idx < handCards.Length && handCards[idx] == card && !spentSlots[idx])
		{
			slot = idx;
		}
		for (int i = 0; slot < 0 && i < handCards.Length; i++)
		{
			if (handCards[i] == card && !spentSlots[i])
			{
				slot = i;
			}
		}
		if (slot >= 0)
		{
			spentSlots[slot] = true;
			RebuildHandList();
			cardsInDiscard.Add(card);
		}
		lastPlayed.Add(card);
		lastPlayedWasDiscard.Add(discarded);
	}

	// Empties the slots of cards already played or discarded.
	public void ReorderHand()
	{
		for (int i = 0; i < handCards.Length; i++)
		{
			if (spentSlots[i])
			{
				handCards[i] = null;
				spentSlots[i] = false;
			}
		}
	}

	private void RebuildHandList()
	{
		cardsInHand.Clear();
		for (int i = 0; i < handCards.Length; i++)
		{
			if (handCards[i] != null && !spentSlots[i])
			{
				cardsInHand.Add(handCards[i]);
			}
		}
	}

	public void ClearLastPlayed()
	{
		lastPlayed.Clear();
		lastPlayedWasDiscard.Clear();
	}

	// Puts the hand back into the draw pile, shuffles, and draws a new full hand.
	public void ReDraw()
	{
		cardsInDeck.AddRange(cardsInHand);
		for (int i = 0; i < handCards.Length; i++)
		{
			handCards[i] = null;
			spentSlots[i] = false;
		}
		cardsInHand.Clear();
		Shuffle(cardsInDeck);
		DrawMaxCardsIntoHand();
	}

	public Deck Copy()
	{
		Deck copy = new Deck();
		copy.cardsInDeck = new List<Card>(cardsInDeck);
		copy.cardsInDiscard = new List<Card>(cardsInDiscard);
		copy.cardsInHand = new List<Card>(cardsInHand);
		copy.handCards = (Card[])handCards.Clone();
		copy.spentSlots = (bool[])spentSlots.Clone();
		copy.lastPlayed = new List<Card>(lastPlayed);
		copy.lastPlayedWasDiscard = new List<bool>(lastPlayedWasDiscard);
		copy.lastDrawnCard = lastDrawnCard;
		copy.maxCardsInHand = maxCardsInHand;
		return copy;
	}
}

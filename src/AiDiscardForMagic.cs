using UnityEngine;
using System;
using System.Collections.Generic;

public class AiDiscardForMagic : AiRules
{

	#region constructors

	public AiDiscardForMagic()
	{
	}
	#endregion

	public void DebugCards(List<Card> cards)
	{
		foreach (Card card in cards)
		{
			Debug.LogError(" card: " + card.ToString());
		}
	}


	public override AiAction ChooseCard(PlayerEntity aiPlayer, PlayerEntity humanPlayer, GameStateManager gameState, bool dumbdown = false)
	{
		#region vars
		int multi = 0;
		useDumbMode = dumbdown;
		if (gameState != null)
		{
			multi = gameState.round / 2;
		}
		bool cardIsBeingDiscarded = false;
		bool forceDiscardCheck = false;
		int choice = -1; // the index of the selected card
		#endregion vars

		if (debugMode)
		{
			aiPlayer.Log();
			humanPlayer.Log();
		}

		List<Card> cards = aiPlayer.playerDeck.cardsInHand;

		if (debugMode)
		{
			string allCards = string.Empty;
			foreach (Card c in cards)
			{
				allCards += ", " + c.name;
			}
			Debug.Log("Cards in Hand = " + allCards + "  ----------------");
		}

		// first, they cards that we can afford, to play
		List<int> affordableCards = new List<int>();
		for (int i = 0; i < cards.Count; i++)
		{
			if (aiPlayer.CanAfford(cards[i]))
			{
				affordableCards.Add(i);
			}
		}

		// sort by most expensive cards to least expensive cards
		// SORT THE CARDS BY QUANTITY

		affordableCards.Sort(
			delegate(int i1, int i2) // these two are "Hand" indexes in the check below
            {
				return (aiPlayer.playerDeck.cardsInHand[i2].quntity.CompareTo(aiPlayer.playerDeck.cardsInHand[i1].quntity));
			}
		);

		if (debugMode)
		{
			Debug.Log("Number of cards AI can afford: " + affordableCards.Count);
		}

		// can we afford or afford something after discarding our most expensive card

		int discardValue = aiPlayer.gems + aiPlayer.magic - (affordableCards.Count == 0 ? 0 : cards[affordableCards[0]].quntity);// even if the card is unaffordable.. 
		int canAffordAfterDisard = 0;

		for (int i = 0; i < cards.Count; i++)
		{
			if (affordableCards.Count > 0 && i == affordableCards[0])
			{
				continue;
			}		
			if (cards[i].quntity <= discardValue)
			{
				canAffordAfterDisard++;
			}
		}

		#region instakill
		// if we can afford a card that kills them...
		if (choice == -1)
		{
			choice = FindInstantKillCard(aiPlayer,humanPlayer, affordableCards, cards);
			if (choice >= 0)
			{
				forceDiscardCheck = true;
			}
		}
		#endregion

		#region extra turns
		// PLAY AGAIN!!!
		if (choice == -1 && useDumbMode == false)
		{
			choice = FindExtraTurnCard(aiPlayer,humanPlayer, affordableCards, cards);
		}
		#endregion 

		#region building
		int op_build_timer = useDumbMode ? 4 : 7;
		int op_damage_timer = useDumbMode ? 6 : 10;

		// BUILD CASTLE!!!
		if (choice == -1 && aiPlayer.tower < op_build_timer)
		{
			choice = FindBuildCastleCard(aiPlayer, humanPlayer, affordableCards, cards);
			// BUILD WALL!!!
			if (choice == -1 && aiPlayer.wall < About(op_damage_timer, 1))
			{
				choice = FindBuildWallCard(aiPlayer, humanPlayer, affordableCards, cards);
			}

			if (choice == -1 && HasHealCard(aiPlayer, cards))
			{
				choice = ChooseSacrificeCard(aiPlayer, humanPlayer, cards, discardValue, false);
				if (choice >= 0)
				{
					cardIsBeingDiscarded = true;
				}
			}
		}
		#endregion building

		#region magic

		if (choice == -1 && aiPlayer.magic < Mathf.Clamp((2 + (multi / 10)), 2, 10) && aiPlayer.gems < 10)
		{
			choice = FindAddsMagicCard(aiPlayer, humanPlayer, affordableCards, cards);

			if (choice < 0)
			{
				choice = ChooseSacrificeCard(aiPlayer, humanPlayer, cards, discardValue, useDumbMode);
				if (choice > -1)
				{
					cardIsBeingDiscarded = true;
				}
			}
		}
		#endregion magic

		// BUILD CASTLE!!!
		#region OffenseD
		if (choice == -1 && aiPlayer.tower < About(15, 3))
		{
			choice = FindBuildCastleCard(aiPlayer, humanPlayer, affordableCards, cards);
		}

		// BUILD WALL!!!
		if (choice == -1 && aiPlayer.wall < About(6, 2))
		{
			choice = FindBuildWallCard(aiPlayer, humanPlayer, affordableCards, cards);
		}
		#endregion OFfense

		#region Defense
		// destroy their walls
		if (choice == -1 && humanPlayer.wall < About(2, 1))
		{
			choice = FindDamageCard(aiPlayer, humanPlayer, affordableCards, cards);
		}

		// destroy their castle
		if (choice == -1 && humanPlayer.tower < About(10, 3))
		{
			choice = FindDestroyTowerCard(aiPlayer, humanPlayer, affordableCards, cards);
		}

		// DEFENSIVE: destroy their Walls
		if (choice == -1 && humanPlayer.wall < About(10, 3))
		{
			choice = FindDamageCard(aiPlayer, humanPlayer, affordableCards, cards);
		}
		#endregion Defense

		#region reputable
		// destroy their gems if they have plenty

		if (choice == -1 && humanPlayer.gems >= About(10, 2))
		{
			choice = FindDestroyGemsCard(aiPlayer, humanPlayer, affordableCards, cards);
		}

		// check for destroy magic
		// If they are ahead by 50%, we look for magic destruction

		if (choice == -1 && (humanPlayer.magic >= aiPlayer.magic && (humanPlayer.magic + aiPlayer.magic) > 0))
		{
			float diffPerc = (float)(humanPlayer.magic - aiPlayer.magic) / (((float)humanPlayer.magic + (float)aiPlayer.magic) / 2.0f);
			if (diffPerc >= .5f)
			{
				choice = FindDestroyMagicCard(aiPlayer, humanPlayer, affordableCards, cards);

				// if we fall on our sword, decide if we have to sac for magic!!
				if (choice == -1 && aiPlayer.magic < 10)
				{
					choice = ChooseSacrificeCard(aiPlayer, humanPlayer, cards, discardValue, false);
					if (choice > -1)
					{
						cardIsBeingDiscarded = true;
					}
				}
			}
		}
		#endregion reputable

		#region magic ticket
		if (choice == -1)
		{
			if (affordableCards.Count < 3 && canAffordAfterDisard < 3)
			{
				choice = FindAddsMagicCard(aiPlayer, humanPlayer, affordableCards, cards);
				if (choice == -1 && aiPlayer.magic < 10)
				{
					choice = ChooseSacrificeCard(aiPlayer, humanPlayer, cards, discardValue, false);
					if (choice > -1)
					{
						cardIsBeingDiscarded = true;
					}
				}
			}
		}
		#endregion magic

		#region magic routine

		if (choice == -1 && aiPlayer.magic < 10)
		{
			choice = FindAddsMagicCard(aiPlayer, humanPlayer, affordableCards, cards);
		}
		#endregion routine

		// destroy their castle
		if (choice == -1)
		{
			choice = FindDestroyTowerCard(aiPlayer, humanPlayer, affordableCards, cards);
		}

		// ATTACK
		if (choice == -1)
		{
			choice = FindDamageCard(aiPlayer, humanPlayer, affordableCards, cards);
		}

		// at this point, if we have a choice, we check to see if it is a suicide card...
		if (choice != -1)
		{
			if (CardKillsSelf(aiPlayer, cards, choice, 0))
			{
				choice = -1;
			}
		}

		// sometimes they kill themselves via our attack, so skip certain instanceds, 
		// because we either die or cant finish off player
		if (choice != -1)
		{
			if (forceDiscardCheck == false)
			{
				if (CardKillsSelf(aiPlayer, cards, choice, 5))
				{
					choice = -1;
				}
			}
		}

		// finally, if we STILL have no choice... its likely they cant afford any cards and they need to discard the most expensive card
		// at this point, if 0 cards are affordable... discard the most expensive card!
		if (choice == -1 && affordableCards.Count > 0)
		{
			choice = FindPriciestCardThatsNotSuicide(aiPlayer, humanPlayer, affordableCards, cards);
			if (choice != -1 && gameState != null)
			{
				if ((IsBuildCard(aiPlayer, choice, cards, ResourceType.Tower) && aiPlayer.tower >= gameState.winCond.Tower)
				    || (IsBuildCard(aiPlayer, choice, cards, ResourceType.Wall) && aiPlayer.wall >= gameState.winCond.Wall))
				{
					choice = -1;
				}
			}
		}

		// we still have no choice, so we look for a card to sacrifice

		if (choice == -1)
		{
			choice = ChooseSacrificeCard(aiPlayer, humanPlayer, cards, discardValue, false);
			cardIsBeingDiscarded = true;
		}

		if (debugMode)
		{
			Debug.Log("AI selected card " + cards[choice].name + " for " + (cardIsBeingDiscarded ? "discard" : "play"));
		}

		return new AiAction(cards[choice], cardIsBeingDiscarded);
	}
}

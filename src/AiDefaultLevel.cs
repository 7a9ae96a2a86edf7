/*
 * Picks the card the AI plays, or discards, on its turn by running a fixed order of rules over the
 * cards it can afford. It first collects the hand indexes of affordable cards and sorts them from
 * highest to lowest quntity. Each rule after that scans this sorted list and takes the first card
 * with a matching monster effect, but only while no earlier rule has set a choice. A picked card
 * that would destroy the AI itself is cancelled. After that, the priciest affordable card is
 * tried, and last of all the highest-quntity card in hand is discarded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AiDefaultLevel : AiRules
{
   
#region protected functions

		/// <summary>
		/// When true, logs both players, the hand, and a letter code for the rule that picked the
		/// card.
		/// </summary>
		private bool debugMode = false;
		
#endregion

#region public functions

		#region constructors

		public AiDefaultLevel() : base()
		{
		}

		#endregion

		/// <summary>
		/// Returns an AiAction that holds the chosen hand card and whether it is to be discarded
		/// rather than played.
		/// </summary>
		public override AiAction ChooseCard(PlayerEntity aiPlayer, PlayerEntity humanPlayer, GameStateManager gameState, bool dumbdown = false)
    {
				GameStateManager.winConditions winCond = gameState.winCond;
				int multi = gameState.round / 2;

				// -1 means no card chosen yet, and most rules below run only while it stays -1.
				int choice = -1; // the index of the selected card

				if (debugMode)
				{
						aiPlayer.Log();
						humanPlayer.Log();
				}

				// Every index in affordableCards points into this list, so the hand must not
				// change while the method runs.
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
				// Keeps only the indexes of cards that CanAfford accepts. If none pass, the list
				// is empty and every play rule below is skipped.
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
						// Compares i2 to i1, so the highest quntity comes first. For example,
						// quntities 3, 7, 5 at hand indexes 0, 1, 2 sort to [1, 2, 0]. When
						// several cards match a rule, the priciest one therefore wins.
						return (aiPlayer.playerDeck.cardsInHand[i2].quntity.CompareTo(aiPlayer.playerDeck.cardsInHand[i1].quntity));
				}
				);

				if (debugMode)
				{
						Debug.Log("Number of cards AI can afford: " + affordableCards.Count);
				}

				
				// if we can afford a card that kills them...

				if (choice == -1)
				{
						// now, of all the cards you can afford, pick any that would kill!!
						for (int i = 0; i < affordableCards.Count; i++)
						{
								Card card = cards[affordableCards[i]];
								// A card counts as lethal if its enemy tower damage is at least
								// their tower, or its enemy health damage is at least tower plus
								// wall. With tower 8 and wall 4, health damage 12 is lethal and 11
								// is not.
								for (int j = 0; j < card.monsterEffects.Count; j++)
								{
										// ATTACK THE TOWER, kills them
										if (card.monsterEffects[j].party == Party.enemy && card.monsterEffects[j].resourceType == ResourceType.Tower && card.monsterEffects[j].action == ActionType.Subtract && card.monsterEffects[j].quantity >= humanPlayer.tower)
										{
												choice = affordableCards[i];
												if (debugMode)
												{
														Debug.Log("A");
												}
												// Leaves only the effect loop. The check after that
												// loop then stops the card loop as well.
												break;
										}
										// ATTACK THE HEALTH, kills them
										if (card.monsterEffects[j].party == Party.enemy && card.monsterEffects[j].resourceType == ResourceType.Health && card.monsterEffects[j].action == ActionType.Subtract && card.monsterEffects[j].quantity >= (humanPlayer.tower + humanPlayer.wall))
										{
												choice = affordableCards[i];
												if (debugMode)
												{
														Debug.Log("A");
												}
												break;
										}
								}

								// Stops at the first lethal card, which is the priciest one
								// because of the sort.
								if (choice != -1) { break; }
						}
				}
				
				// PLAY AGAIN!!!
				
				for (int i = 0; i < affordableCards.Count; i++)
				{
						// Matches on the card's playAgain flag rather than on its monster effects.
						if (cards[affordableCards[i]].playAgain)
						{
								choice = affordableCards[i];
								if (debugMode)
								{
										Debug.Log("B");
								}
								break;
						}
				}
				
				// BUILD CASTLE!!!
				if (choice == -1 && aiPlayer.tower < 15) // 15
				{
						// Runs only while the AI tower is below 15, and takes the first card that
						// adds to the AI's own tower.
						for (int i = 0; i < affordableCards.Count; i++)
						{
								Card card = cards[affordableCards[i]];
								for (int j = 0; j < card.monsterEffects.Count; j++)
								{
										// BUILD TOWER
										if (card.monsterEffects[j].party == Party.Player && card.monsterEffects[j].resourceType == ResourceType.Tower && card.monsterEffects[j].action == ActionType.Add)
										{
												choice = affordableCards[i];
												if (debugMode)
												{
														Debug.Log("C");
												}
												break;
										}
								}
								if (choice != -1) { break; }
						}
				}
				
				// BUILD WALL!!!
				if (choice == -1 && aiPlayer.wall < 5)
				{
						// Runs only while the AI wall is below 5, and looks for cards that add to
						// the AI's own wall.
						for (int i = 0; i < affordableCards.Count; i++)
						{
								Card card = cards[affordableCards[i]];
								for (int j = 0; j < card.monsterEffects.Count; j++)
								{
										// BUILD WALL
										if (card.monsterEffects[j].party == Party.Player && card.monsterEffects[j].resourceType == ResourceType.Wall && card.monsterEffects[j].action == ActionType.Add)
										{
												choice = affordableCards[i];
												if (debugMode)
												{
														Debug.Log("D");
												}
												break;
										}
								}
								if (choice != -1) { break; }
						}
				}
				
				// DEFENSIVE: destroy their towers
				if (choice == -1 && humanPlayer.tower < 10)
				{

						// Runs when the human tower is under 10, and picks any card that subtracts
						// from the enemy tower, whatever the amount.
						for (int i = 0; i < affordableCards.Count; i++)
						{
								Card card = cards[affordableCards[i]];
								for (int j = 0; j < card.monsterEffects.Count; j++)
								{
										if (card.monsterEffects[j].party == Party.enemy && card.monsterEffects[j].resourceType == ResourceType.Tower && card.monsterEffects[j].action == ActionType.Subtract)
										{
												choice = affordableCards[i];
												if (debugMode)
												{
														Debug.Log("E");
												}
												break;
										}
								}

								if (choice != -1) { break; }
						}
				}
				
				// DEFENSIVE: destroy their Walls
				if (choice == -1 && humanPlayer.wall < 10)
				{
						// Wider than the rule above: any effect that subtracts from the enemy's
						// tower, wall or health qualifies, but only while their wall is under 10.
						for (int i = 0; i < affordableCards.Count; i++)
						{
								Card card = cards[affordableCards[i]];
								for (int j = 0; j < card.monsterEffects.Count; j++)
								{
										if (card.monsterEffects[j].party == Party.enemy)
										{
												if (card.monsterEffects[j].resourceType == ResourceType.Tower || card.monsterEffects[j].resourceType == ResourceType.Wall || card.monsterEffects[j].resourceType == ResourceType.Health)
												{
														if (card.monsterEffects[j].action == ActionType.Subtract)
														{
																choice = affordableCards[i];
																if (debugMode)
																{
																		Debug.Log("F");
																}
																break;
														}
												}
										}
								}

								if (choice != -1) { break; }
						}
				}
				
				// MAKE MORE MAGIC!!!
				if (choice == -1)
				{
						
						// ADD MANA!!!!
						for (int i = 0; i < affordableCards.Count; i++)
						{
								// The magic < 6 limit is tested inside each effect check, so when
								// the AI already has 6 or more magic, no card matches this rule.
								Card card = cards[affordableCards[i]];
								for (int j = 0; j < card.monsterEffects.Count; j++)
								{
										if (card.monsterEffects[j].party == Party.Player && card.monsterEffects[j].resourceType == ResourceType.Magic && card.monsterEffects[j].action == ActionType.Add && aiPlayer.magic < 6)   
										{
												choice = affordableCards[i];

												if (debugMode)
												{
														Debug.Log("I");
												}
												break;
										}
								}
								if (choice != -1) { break; }
						}
				}

				
				// destroy their castle
				if (choice == -1)
				{
						for (int i = 0; i < affordableCards.Count; i++)
						{
								// Enemy tower damage with no threshold on either player, reached
								// only when all the gated rules above found nothing.
								Card card = cards[affordableCards[i]];
								for (int j = 0; j < card.monsterEffects.Count; j++)
								{
										if (card.monsterEffects[j].party == Party.enemy && card.monsterEffects[j].resourceType == ResourceType.Tower && card.monsterEffects[j].action == ActionType.Subtract)
										{
												choice = affordableCards[i];
												if (debugMode)
												{
														Debug.Log("J");
												}
												break;
										}
								}
								if (choice != -1) { break; }
						}
				}
				
				// ATTACK
				if (choice == -1)
				{
						// Now... attacks!!!!
						for (int i = 0; i < affordableCards.Count; i++)
						{
								// The last play rule, which takes any card that subtracts from
								// enemy health.
								Card card = cards[affordableCards[i]];
								for (int j = 0; j < card.monsterEffects.Count; j++)
								{
										if (card.monsterEffects[j].party == Party.enemy && card.monsterEffects[j].resourceType == ResourceType.Health && card.monsterEffects[j].action == ActionType.Subtract)
										{
												choice = affordableCards[i];
												if (debugMode)
												{
														Debug.Log("(N) Normal Attack");
												}
												break;
										}
								}
								if (choice != -1) { break; }
						}
				}

				// at this point, if we have a choice, we check to see if it is a suicide card...

				if (choice != -1)
				{
						// Self-kill check on the chosen card. A Player-side subtract counts as
						// lethal if its tower amount is at least the AI's tower, or its health
						// amount is at least tower plus wall. Cancelling the card does not re-run
						// the rules above; control goes straight to the fallbacks below.
						Card card = cards[choice];
						for (int j = 0; j < card.monsterEffects.Count; j++)
						{
								// lets see if it ends up killing us, and give us a new choice!!

								if (card.monsterEffects[j].party == Party.Player && card.monsterEffects[j].action == ActionType.Subtract)
								{
										if (debugMode)
										{
												Debug.Log("This card has PLAYER damage " + aiPlayer.wall + " " + aiPlayer.tower);
												Debug.Log("CardName = " + card.name + " Party = " + card.monsterEffects[j].party + " damage = " + card.monsterEffects[j].quantity + string.Empty);
										}
										if ((card.monsterEffects[j].resourceType == ResourceType.Tower && card.monsterEffects[j].quantity >= aiPlayer.tower) || (card.monsterEffects[j].resourceType == ResourceType.Health && card.monsterEffects[j].quantity >= aiPlayer.tower + aiPlayer.wall))
										{
												// DEATH DEATH DEATH: this card will kill us!!!
												if (debugMode)
												{
														Debug.Log("cancel selected card, it would kill self!");
												}
												choice = -1;
												break;
										}
								}
						}
				}

				// finally, if we STILL have no choice... its likely they cant afford any cards and they need to discard the most expensive card
				// at this point, if 0 cards are affordable... discard the most expensive card!

				bool cardIsBeingDiscarded = false;
				// Fallback: tries affordableCards[0], the priciest affordable card, and drops it
				// again if its effects pass a self-kill test.
				if (choice == -1  && affordableCards.Count > 0)
				{
						// just pick the first card... its the most expensive card
						choice = affordableCards[0];
						if (choice != -1)
						{
								Card card = cards[choice];
								for (int j = 0; j < card.monsterEffects.Count; j++)
								{
										if ((card.monsterEffects[j].party == Party.Player && card.monsterEffects[j].resourceType == ResourceType.Tower && card.monsterEffects[j].action == ActionType.Subtract && card.monsterEffects[j].quantity >= aiPlayer.tower) || (card.monsterEffects[j].resourceType == ResourceType.Health && card.monsterEffects[j].action == ActionType.Subtract && card.monsterEffects[j].quantity >= (aiPlayer.tower + aiPlayer.wall)))
										{
												choice = -1;
												break;
										}
								}
						}
				}

				// Still no card, so the highest-quntity card in hand is marked for discard instead
				// of play.
				if (choice == -1)
				{
						if (debugMode)
						{
								Debug.Log("non card selected to play, and can't afford any either... discard a card");
						}

						// find the most expensive card... because its SAP, need ot be creative

						int cardIndex = 0;
						// Starts at 0 and replaces only on a strictly greater quntity, so ties
						// keep the earliest card. For example, quntities 2, 5, 5 pick index 1, and
						// a hand where every quntity is 0 picks index 0.
						int maxQuantity = 0;
						for (int i = 0; i < cards.Count; i++)
						{
								if (cards[i].quntity > maxQuantity)
								{
										maxQuantity = cards[i].quntity;
										cardIndex = i;
								}
						}
						choice = cardIndex;
						cardIsBeingDiscarded = true;
				}

				if (debugMode)
				{
						Debug.Log("AI selected card " + cards[choice].name + " for " + (cardIsBeingDiscarded ? "discard" : "play"));
				}
				// choice is a hand index here, not a position in affordableCards.
				return new AiAction(cards[choice], cardIsBeingDiscarded);

    }

#endregion
}

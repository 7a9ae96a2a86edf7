/*
 * Gives AI subclasses a set of hand-scanning helpers for their ChooseCard decision. Most Find
 * methods walk the caller's list of affordable hand indexes in order. They test each card's
 * monsterEffects for a party, resource and action, and return the hand index of the first match or
 * -1. Attack and spending helpers veto a card through CardKillsSelf, which adds a safety margin to
 * the card's self-damage before comparing it with the AI's tower: 10 normally, or a random 5 to 9
 * when useDumbMode is set. A few helpers scan the whole hand instead, and ChooseSacrificeCard
 * ranks the cards the AI would rather give up.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AiRules {

	protected bool useDumbMode;


	/// <summary>
	/// Implemented by each subclass to produce the turn's AiAction from both players and the game
	/// state.
	/// </summary>
	public abstract AiAction ChooseCard(PlayerEntity aiPlayer, PlayerEntity humanPlayer, GameStateManager gameState, bool dumbdown = false);
	
	/// <summary>
	/// When true, CardKillsSelf logs each self-damaging card it inspects and each veto it makes.
	/// </summary>
	public bool debugMode = true;

	/// <summary>
	/// Unity's integer Random.Range excludes its upper bound, hence the +1, so the result runs from
	/// mean - giveOrTake to mean + giveOrTake inclusive; About(7,2) yields 5 to 9.
	/// </summary>
	protected int About( int mean, int giveOrTake ) {
		
		return Random.Range(mean - giveOrTake, mean + giveOrTake + 1);
		
	}

	protected AiRules () {
		
	}
	
	/// <summary>
	/// Returns the first affordable card that would finish the opponent. That means an enemy Tower
	/// subtraction at least equal to their tower, or an enemy Health subtraction at least equal to
	/// tower plus wall. Example: with enemy tower 6 and wall 4, a Health hit needs 10 or more. A
	/// lethal card is still skipped if CardKillsSelf says it would leave the AI's own tower too
	/// low.
	/// </summary>
	protected int FindInstantKillCard( PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {

		for (int i = 0; i < indexesOfCardsWeCanAfford.Count; ++i) {
			Card c = handToUse[indexesOfCardsWeCanAfford[i]]; //save typing;
			
			for (int j = 0; j < c.monsterEffects.Count; ++j) {
				if (c.monsterEffects[j].party == Party.enemy && c.monsterEffects[j].resourceType == ResourceType.Tower && c.monsterEffects[j].action == ActionType.Subtract && c.monsterEffects[j].quantity >= humanPlayer.tower) {
					// In dumb mode the margin is redrawn on every call, so the same card can pass
					// one check and fail the next.
					if (CardKillsSelf(aiPlayer, c, useDumbMode ? About(7,2) : 10) == false) {
						return indexesOfCardsWeCanAfford[i];
					}
				}
			
				if (c.monsterEffects[j].party == Party.enemy && c.monsterEffects[j].resourceType == ResourceType.Health && c.monsterEffects[j].action == ActionType.Subtract && c.monsterEffects[j].quantity >= (humanPlayer.tower + humanPlayer.wall)) {
					if (CardKillsSelf(aiPlayer, c, useDumbMode ? About(7,2) : 10) == false) {
						return indexesOfCardsWeCanAfford[i];
					}
				}
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Scans from the end of the affordable list, so when several cards grant an extra turn the one
	/// listed last wins; no self-damage check is made.
	/// </summary>
	protected int FindExtraTurnCard( PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		
		for (int i = indexesOfCardsWeCanAfford.Count - 1; i >= 0; --i) {
			if (handToUse[indexesOfCardsWeCanAfford[i]].playAgain) {
				return indexesOfCardsWeCanAfford[i];
			}
		}
		return -1;
	}
	
	/// <summary>
	/// First affordable card that adds to the AI's own tower, with no self-damage check.
	/// </summary>
	protected int FindBuildCastleCard( PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		
		for (int i = 0; i < indexesOfCardsWeCanAfford.Count; ++i) {
			Card c = handToUse[indexesOfCardsWeCanAfford[i]]; //save typing;
			
			for (int j = 0; j < c.monsterEffects.Count; ++j) {
				if (c.monsterEffects[j].party == Party.Player && c.monsterEffects[j].resourceType == ResourceType.Tower && c.monsterEffects[j].action == ActionType.Add) {
					return indexesOfCardsWeCanAfford[i];
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Same search as FindBuildCastleCard, but for the AI's own wall.
	/// </summary>
	protected int FindBuildWallCard( PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {

		for (int i = 0; i < indexesOfCardsWeCanAfford.Count; ++i) {
			Card c = handToUse[indexesOfCardsWeCanAfford[i]]; //save typing;
			
			for (int j = 0; j < c.monsterEffects.Count; ++j) {
				if (c.monsterEffects[j].party == Party.Player && c.monsterEffects[j].resourceType == ResourceType.Wall && c.monsterEffects[j].action == ActionType.Add) {
					return indexesOfCardsWeCanAfford[i];
				}
			}
		}
		return -1;
	}		

	/// <summary>
	/// Like the kill search but without the lethal threshold: any enemy tower loss qualifies,
	/// subject to the CardKillsSelf margin.
	/// </summary>
	protected int FindDestroyTowerCard( PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		
		for (int i = 0; i < indexesOfCardsWeCanAfford.Count; ++i) {
			Card c = handToUse[indexesOfCardsWeCanAfford[i]]; //save typing;
			
			for (int j = 0; j < c.monsterEffects.Count; ++j) {
				if (c.monsterEffects[j].party == Party.enemy && c.monsterEffects[j].resourceType == ResourceType.Tower && c.monsterEffects[j].action == ActionType.Subtract) {
					if (CardKillsSelf(aiPlayer, c, useDumbMode ? About(7,2) : 10) == false) {
						return indexesOfCardsWeCanAfford[i];
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Widest attack search: any enemy Tower, Wall or Health subtraction qualifies, filtered by the
	/// same self-damage margin.
	/// </summary>
	protected int FindDamageCard( PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		
		for (int i = 0; i < indexesOfCardsWeCanAfford.Count; ++i) {
			Card c = handToUse[indexesOfCardsWeCanAfford[i]]; //save typing;
			
			for (int j = 0; j < c.monsterEffects.Count; ++j) {
				if (c.monsterEffects[j].party == Party.enemy && (c.monsterEffects[j].resourceType == ResourceType.Tower || c.monsterEffects[j].resourceType == ResourceType.Wall || c.monsterEffects[j].resourceType == ResourceType.Health) && c.monsterEffects[j].action == ActionType.Subtract) {
					if (CardKillsSelf(aiPlayer, c, useDumbMode ? About(7,2) : 10) == false) {
						return indexesOfCardsWeCanAfford[i];
					}
				}
			}
		}
		return -1;
	}
	
	
	/// <summary>
	/// Finds an affordable card that costs the AI some of its own magic, still vetoed if its
	/// self-damage would leave the tower too low.
	/// </summary>
	protected int FindCostsMagicCard( PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		
		for (int i = 0; i < indexesOfCardsWeCanAfford.Count; ++i) {
			Card c = handToUse[indexesOfCardsWeCanAfford[i]]; //save typing;
			
			for (int j = 0; j < c.monsterEffects.Count; ++j) {
				if (c.monsterEffects[j].party == Party.Player && c.monsterEffects[j].resourceType == ResourceType.Magic && c.monsterEffects[j].action == ActionType.Subtract) {
					if (CardKillsSelf(aiPlayer, c, useDumbMode ? About(7,2) : 10) == false) {
						return indexesOfCardsWeCanAfford[i];
					}
				}
			}
		}
		return -1;
	}
	
	protected int FindAddsMagicCard( PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		
		for (int i = 0; i < indexesOfCardsWeCanAfford.Count; ++i) {
			Card c = handToUse[indexesOfCardsWeCanAfford[i]]; //save typing;
			
			for (int j = 0; j < c.monsterEffects.Count; ++j) {
				// Only considered while the AI has under 6 magic; at 6 or more this returns -1
				// even if such a card is in hand.
				if (c.monsterEffects[j].party == Party.Player && c.monsterEffects[j].resourceType == ResourceType.Magic && c.monsterEffects[j].action == ActionType.Add && aiPlayer.magic < 6) {
					if (CardKillsSelf(aiPlayer, c, useDumbMode ? About(7,2) : 10) == false) {
						return indexesOfCardsWeCanAfford[i];
					}
				}
			}
		}
		return -1;
	}


	/// <summary>
	/// Overload that resolves a hand index before delegating.
	/// </summary>
	protected bool CardKillsSelf( PlayerEntity aiPlayer, List<Card> handToUse, int indexOfCardToPlay, int minTwr = 0) {
		return CardKillsSelf( aiPlayer, handToUse[indexOfCardToPlay], minTwr );
	}
	/// <summary>
	/// True when the remaining tower would be at most minTwr after an own Tower loss, or remaining
	/// tower plus wall after an own Health loss. Example: tower 12, own tower loss 3, minTwr 10
	/// gives 3 + 10 &gt;= 12, so the card is vetoed because only 9 would remain. With minTwr 0 only
	/// a loss of the whole amount counts.
	/// </summary>
	protected bool CardKillsSelf( PlayerEntity aiPlayer, Card tempCard, int minTwr = 0) {
		
		for (int i = 0; i < tempCard.monsterEffects.Count; ++i) {
			if (tempCard.monsterEffects[i].party == Party.Player && tempCard.monsterEffects[i].action == ActionType.Subtract) {
				
				if (debugMode) {
					Debug.Log("This card has PLAYER damage " + aiPlayer.wall + " " + aiPlayer.tower);
					Debug.Log("CardName = " + tempCard.name + " Party = " + tempCard.monsterEffects[i].party + " damage = " + tempCard.monsterEffects[i].quantity + "");
				}
				// Health loss is weighed against tower and wall together, Tower loss against tower
				// alone.
				if (((tempCard.monsterEffects[i].resourceType == ResourceType.Tower) && ((tempCard.monsterEffects[i].quantity + minTwr) >= aiPlayer.tower)) || ((tempCard.monsterEffects[i].resourceType == ResourceType.Health) && ((tempCard.monsterEffects[i].quantity + minTwr) >= (aiPlayer.tower + aiPlayer.wall)))) {
					if (debugMode) {
						Debug.Log("cancel selected card, it would kill self!");
					}
					return true;
				}
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// Looks only at the first entry of the affordable list, so the caller's ordering decides which
	/// card that is, and the list must not be empty. It returns -1 when that card's own Tower or
	/// Health loss reaches the AI's tower, or tower plus wall, with no safety margin.
	/// </summary>
	protected int FindPriciestCardThatsNotSuicide(PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		
		int ret = indexesOfCardsWeCanAfford[0];
		// A -1 entry is passed through unchanged.
		if (ret != -1) {
			Card c = handToUse[ret]; //save typing;
			
			for (int j = 0; j < c.monsterEffects.Count; ++j) {
				if ((c.monsterEffects[j].party == Party.Player && c.monsterEffects[j].resourceType == ResourceType.Tower && c.monsterEffects[j].action == ActionType.Subtract && c.monsterEffects[j].quantity >= aiPlayer.tower) || (c.monsterEffects[j].party == Party.Player && c.monsterEffects[j].resourceType == ResourceType.Health && c.monsterEffects[j].action == ActionType.Subtract && c.monsterEffects[j].quantity >= (aiPlayer.tower + aiPlayer.wall))) {
					return -1;
				}
			}
		}
		
		return ret;
	}	

	
	/// <summary>
	/// Ignores the affordable list and scans the whole hand by quntity. Because the best cost
	/// starts at 20, a card must cost under 20 to be picked. Ties keep the earlier index, and index
	/// 0 comes back for an empty hand or when nothing costs under 20.
	/// </summary>
	protected int FindLeastExpensiveCard(PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		
		int ret = 0;
		int cost = 20;
		for (int i = 0; i < handToUse.Count; ++i) {
			if (handToUse[i].quntity < cost) {
				cost = handToUse[i].quntity;
				ret = i;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Whole-hand scan for the highest quntity; the -1 start lets a cost-0 card win, ties keep the
	/// earlier index, and an empty hand yields 0.
	/// </summary>
	protected int FindMostExpensiveCard(PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		int ret = 0;
		int cost = -1;
		for (int i = 0; i < handToUse.Count; ++i) {
			if (handToUse[i].quntity > cost) {
				cost = handToUse[i].quntity;
				ret = i;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Returns the hand index with the highest CardRarity value not above maxRarity, or -1 if none
	/// qualifies, ignoring affordability. The backward scan with a strict comparison gives ties to
	/// the later card: rarities [Epic, Common, Epic] return index 2.
	/// </summary>
	protected int FindRarestCard(PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse, CardRarity maxRarity = CardRarity.Epic) {
		
		int retIdx = -1;
		int rarestRarity = -1;
		
		for (int i = handToUse.Count - 1; i >= 0; --i) {			
			if ((int)handToUse[i].cardRarity > rarestRarity && handToUse[i].cardRarity <= maxRarity) {
				retIdx = i;
				rarestRarity = (int)handToUse[i].cardRarity;
			}
		}
		return retIdx;
	}
	
	/// <summary>
	/// First affordable card that drains enemy Gems, checked with a zero margin so only an outright
	/// loss of the AI's tower vetoes it.
	/// </summary>
	protected int FindDestroyGemsCard( PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		
		for (int i = 0; i < indexesOfCardsWeCanAfford.Count; ++i) {
			Card c = handToUse[indexesOfCardsWeCanAfford[i]]; //save typing;
			
			for (int j = 0; j < c.monsterEffects.Count; ++j) {
				if (c.monsterEffects[j].party == Party.enemy && c.monsterEffects[j].resourceType == ResourceType.Gems && c.monsterEffects[j].action == ActionType.Subtract && !CardKillsSelf(aiPlayer, c, 0) ) {
					return indexesOfCardsWeCanAfford[i];
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Same as FindDestroyGemsCard, but for the enemy's Magic.
	/// </summary>
	protected int FindDestroyMagicCard( PlayerEntity aiPlayer, PlayerEntity humanPlayer, List<int> indexesOfCardsWeCanAfford, List<Card> handToUse) {
		
		for (int i = 0; i < indexesOfCardsWeCanAfford.Count; ++i) {
			Card c = handToUse[indexesOfCardsWeCanAfford[i]]; //save typing;
			
			for (int j = 0; j < c.monsterEffects.Count; ++j) {
				if (c.monsterEffects[j].party == Party.enemy && c.monsterEffects[j].resourceType == ResourceType.Magic && c.monsterEffects[j].action == ActionType.Subtract && !CardKillsSelf(aiPlayer, c, 0) ) {
					return indexesOfCardsWeCanAfford[i];
				}
			}
		}
		return -1;
	}	
	

	/// <summary>
	/// Accepts a negative index and returns false, so a -1 from a Find method can be passed
	/// straight in.
	/// </summary>
	protected bool IsBuildCard( PlayerEntity aiPlayer, int idxOfCardToUse, List<Card> handToUse, ResourceType resourceToBuild) {

		if (idxOfCardToUse < 0) {
			return false;
		}

		Card c = handToUse[idxOfCardToUse]; //save typing;

		for (int j = 0; j < c.monsterEffects.Count; ++j) {
			if (c.monsterEffects[j].party == Party.Player && c.monsterEffects[j].resourceType == resourceToBuild && c.monsterEffects[j].action == ActionType.Add) {
				return true;
			}
		}

		return false;
	}
	/// <summary>
	/// Looks through the whole hand, affordable or not, for a card that adds to the AI's own Tower
	/// or Wall.
	/// </summary>
	protected bool HasHealCard(PlayerEntity aiPlayer, List<Card> handToUse) {
		
		foreach(Card c in handToUse) {
			for (int i = 0; i < c.monsterEffects.Count; ++i) {
				if (c.monsterEffects[i].party == Party.Player && (c.monsterEffects[i].resourceType == ResourceType.Tower || c.monsterEffects[i].resourceType == ResourceType.Wall) && c.monsterEffects[i].action == ActionType.Add) {
					return true;
				}
			}
		}
		return false;
		
	}
	/// <summary>
	/// Returns a hand index for the card the AI can best spare: cards worth keeping are set aside
	/// first, and the rarest of the rest is chosen; an empty hand yields -1.
	/// </summary>
	protected int ChooseSacrificeCard( PlayerEntity aiPlayer, PlayerEntity enemy, List<Card> handToUse, int possibleGemsNextTurn, bool dumbdown = false ) {
		
		List<Card> bestChoices = new List<Card>();
		for (int i = handToUse.Count - 1; i >= 0; --i) {
			Card c = handToUse[i];
			
			// Only the first matching branch applies. A card is kept if it grants an extra turn.
			// It is also kept if possibleGemsNextTurn covers its cost and it meets a current need:
			// tower under 15, wall under 10, magic under 5, Health damage while the enemy wall is
			// under 2, or Tower damage while the enemy tower is under 10. Example: with AI tower
			// 12, a tower card costing 4 and 5 gems expected, the card is kept.
			if (c.playAgain) {
				bestChoices.Add(c);
			} else if (CardAddsToPlayers(c, Party.Player, ResourceType.Tower) && aiPlayer.tower < 15 && c.quntity <= possibleGemsNextTurn) {
				bestChoices.Add(c);
			} else if (CardAddsToPlayers(c, Party.Player, ResourceType.Wall) && aiPlayer.wall < 10 && c.quntity <= possibleGemsNextTurn) {
				bestChoices.Add(c);
			} else if (CardAddsToPlayers(c, Party.Player, ResourceType.Magic)  && aiPlayer.magic < 5 && c.quntity <= possibleGemsNextTurn) {
				bestChoices.Add(c);
			} else if (CardSubtractsFromPlayers(c, Party.enemy, ResourceType.Health) && enemy.wall < 2 && c.quntity <= possibleGemsNextTurn) {
				bestChoices.Add(c);
			} else if (CardSubtractsFromPlayers(c, Party.enemy, ResourceType.Tower) && enemy.tower < 10 && c.quntity <= possibleGemsNextTurn) {
				bestChoices.Add(c);
			}			
		}
		
		
		List<Card> handTempCopy = new List<Card>(handToUse);
		// If every card is worth keeping, none is removed, so the whole hand stays eligible and
		// there is always a candidate.
		if (bestChoices.Count < handToUse.Count) {
			foreach(Card c in bestChoices) {
				handTempCopy.Remove(c);
			}
		}
		
		
		
		int ret = -1;
		int rarestRarity = -1;
		
		for (int i = handTempCopy.Count - 1; i >= 0; --i) {
			Card c = handTempCopy[i];
			
			if ((int)c.cardRarity > rarestRarity) {
				// IndexOf maps the candidate back to its position in the original hand, which is
				// what callers index with.
				ret = handToUse.IndexOf(c);
				rarestRarity = (int)c.cardRarity;
				
				// With dumbdown, the first candidate from the end that beats the running best is
				// returned without checking the rest.
				if (dumbdown) {
					return ret;
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Private helpers for ChooseSacrificeCard: true when any effect applies the given action to
	/// the given party and resource.
	/// </summary>
	bool CardAddsToPlayers(Card c, Party whichParty, ResourceType resourceToAdd) {
		for (int i = 0; i < c.monsterEffects.Count; ++i) {
			if (c.monsterEffects[i].party == whichParty && c.monsterEffects[i].resourceType == resourceToAdd && c.monsterEffects[i].action == ActionType.Add) {
				return true;
			}
		}
		return false;
	}
	bool CardSubtractsFromPlayers(Card c, Party whichParty, ResourceType resourceToSubtract) {
		for (int i = 0; i < c.monsterEffects.Count; ++i) {
			if (c.monsterEffects[i].party == whichParty && c.monsterEffects[i].resourceType == resourceToSubtract && c.monsterEffects[i].action == ActionType.Subtract) {
				return true;
			}
		}
		return false;
	}
	
	
	
}

/*
 * Lets the computer take the right-hand player's turn in versus mode. Activate subscribes to
 * VersusGameMode.OnRightPlayersTurn, and each notification waits two seconds in a coroutine.
 * PlayTurn then asks AiDiscardForMagic for a card to discard or play. The coroutine writes both
 * entities back into the GameStateManager, advances the round and passes the state to
 * VersusGameMode.SetupPlayers. The static methods do nothing until Awake has set the instance.
 */
using System;
using UnityEngine;

public class AIBot : MonoBehaviour
{
		public static AIBot instance;

		private bool isActive;

		private AiDiscardForMagic aiObject = new AiDiscardForMagic ();

		private void Awake ()
		{
				AIBot.instance = this;
		}

		public static void Deactivate ()
		{
				if (AIBot.instance == null) {
						return;
				}
				AIBot.instance.isActive = false;
				VersusGameMode.OnRightPlayersTurn -= new VersusGameMode.RightPlayersTurn (AIBot.instance.PlayBotsTurn);
		}

		public static void Activate ()
		{
				if (AIBot.instance == null) {
						return;
				}
				// Unsubscribing first keeps repeated Activate calls from adding the handler twice,
				// which would trigger two moves per turn.
				VersusGameMode.OnRightPlayersTurn -= new VersusGameMode.RightPlayersTurn (AIBot.instance.PlayBotsTurn);
				AIBot.instance.isActive = true;
				VersusGameMode.OnRightPlayersTurn += new VersusGameMode.RightPlayersTurn (AIBot.instance.PlayBotsTurn);
		}

		public static bool IsActive ()
		{
				return !(AIBot.instance == null) && AIBot.instance.isActive;
		}

		private void PlayBotsTurn (BSGame game, PlayerEntity me, PlayerEntity them,GameStateManager state)
		{
				Debug.LogError ("[AIBot] - got notified to play");
				base.StartCoroutine (this.PlayAfterDelay (game, me, them,state));
		}



		private System.Collections.IEnumerator PlayAfterDelay (BSGame game, PlayerEntity me, PlayerEntity them,GameStateManager state)
		{
				yield return new WaitForSeconds(2f);
				GameOverConditions gameState = PlayTurn (me, them, state);
				// Slot order in the state follows the player GUIDs, not the me/them roles, so the
				// bot's entity goes back to the slot it came from.
				if(state.playerEntity1.playerGUID == me.playerGUID) {
					state.playerEntity1 = me;
					state.playerEntity2 = them;
				}
				else {
					state.playerEntity1 = them;
					state.playerEntity2 = me;
				}

				state.round++;
				if(gameState == GameOverConditions.WIN) {
					Debug.LogError("[AIBot] - bot winning the game needs to update the server somehow");
				}
				Debug.LogError("[AIBot] - submitting game, not to server, but to client, round is: " + state.round);
				GameState.instance.currentRound = state.round;
				Debug.LogError("[AIBot] - game state, player2 deck count: " + state.playerEntity2.playerDeck.cardsInDeck.Count);
				VersusGameMode.instance.SetupPlayers(true, state.bytesNew);
				yield break;
				
		}

		private GameOverConditions PlayTurn (PlayerEntity me, PlayerEntity them, GameStateManager state)
		{

				AiAction action = aiObject.ChooseCard (me, them, state,false);



				// A discard ends the turn after one replacement draw; only a played card with
				// playAgain continues it.
				if (action.isDiscarding) {
						Debug.LogError ("[AIBot] - discarding " + action.cardChosen.name);
						me.DiscardCard (action.cardChosen, -1);
						me.DrawCard ();
				} else {
						bool isOdd = me.PlayCard (action.cardChosen, -1);
						Debug.LogError("[AIBot] - playing " + action.cardChosen.name);
						VersusGameMode.instance.ApplyCard (me, them, action.cardChosen, true);
						me.DrawCard();
						
						if (action.cardChosen.playAgain) {
					
							// Recursing with the same entities puts a chain of playAgain cards
							// into one turn, and the deepest call's win check is returned.
							return this.PlayTurn (me, them,state);
						}
					
						
				}
		
				return VersusGameMode.instance.PlayerWon (me, them);
		}


}

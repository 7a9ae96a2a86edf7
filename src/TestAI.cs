/*
 * Runs card-AI experiments: one scripted hand evaluated with debug output, or many simulated games
 * against every opponent difficulty in the level-select data. Update turns a ticked bool flag into
 * one test run. In simulations a single AiDiscardForMagic chooses for both sides: PlayDecks
 * alternates PlayTurn calls, PlayTurn applies the chosen card through ApplyCard, and PlayerWon
 * decides when the game ends. All results are gathered into one string and logged at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAI : MonoBehaviour {

	/// <summary>
	/// Shared by every test and by both sides of a simulated game, so the human side's moves are
	/// chosen by this AI too. TestSpecificCase switches its debugMode on, and nothing here switches
	/// it off.
	/// </summary>
	AiDiscardForMagic aiObject = new AiDiscardForMagic();

	/// <summary>
	/// Real time of the last test start; it keeps starts at least one second apart, including
	/// between the two flags in the same frame.
	/// </summary>
	private float lastTestTime;

	public string aiDeck = "goblin3.bytes";

	public int ai_wall;

	/// <summary>
	/// Card names for the scripted hand; each is trimmed and then drawn from aiDeck.
	/// </summary>
	public string c1 = "Rock Slasher"; 
	public string c2 = "Amethyst Wand";
	public string c3 = "Bottled Flatulence";
	public string c4 = "Mobbin' Goblin";
	public string c5 = "Clubbin' Goblin";
	
	/// <summary>
	/// Used only by the scripted scenario; simulations take starting values from GameConstants and
	/// the difficulty data.
	/// </summary>
	public int human_wall = 10;
	public int human_tower = 12;
	public int human_magic = 4; 
	public int human_gems = 4; 
	
	public int ai_tower = 5;
	public int ai_magic = 2;
	public int ai_gems = 2;
	
	public bool testSpecificScenario;
	public bool testAllDecks;
	
	/// <summary>
	/// Games per difficulty; must be at least 1, because the summary reads roundCounts[0] and
	/// roundCounts[numberOfSimulations - 1].
	/// </summary>
	public int numberOfSimulations = 100;
	
	/// <summary>
	/// 1-based filters; 0 or less runs every world or level.
	/// </summary>
	public int worldToRun;
	public int levelToRun;
	
	/// <summary>
	/// Each flag is cleared before its test starts, so setting it once runs the test once. Real
	/// time is used, so the gap holds even when timeScale is zero.
	/// </summary>
	void Update() {
		if(testAllDecks && lastTestTime + 1f < Time.realtimeSinceStartup) {
			testAllDecks = false;
			lastTestTime = Time.realtimeSinceStartup;
			TestAllDecks();
		}
		if(testSpecificScenario && lastTestTime + 1f < Time.realtimeSinceStartup) {
			testSpecificScenario = false;
			lastTestTime = Time.realtimeSinceStartup;
			
			TestSpecificCase();
		}
	}
	
	private void TestSpecificCase() { 
		aiObject.debugMode = true;
		
		PlayerEntity humanPlayer = new PlayerEntity();
		humanPlayer.wall 	= human_wall;
		humanPlayer.tower 	= human_tower;
		humanPlayer.magic 	= human_magic;
		humanPlayer.gems 	= human_gems;
		
		PlayerEntity aiPlayer = new PlayerEntity();
		aiPlayer.wall 	= ai_wall;
		aiPlayer.tower 	= ai_tower;
		aiPlayer.magic 	= ai_magic;
		aiPlayer.gems 	= ai_gems;
		aiPlayer.playerDeck = new Deck(aiDeck, false);
		aiPlayer.playerDeck.DrawSpecificCard(c1.Trim());
		aiPlayer.playerDeck.DrawSpecificCard(c2.Trim()); 
		aiPlayer.playerDeck.DrawSpecificCard(c3.Trim()); 
		aiPlayer.playerDeck.DrawSpecificCard(c4.Trim()); 
		aiPlayer.playerDeck.DrawSpecificCard(c5.Trim()); 
		
		// Checked once after all five draws, so a short hand shows that some name failed but not
		// which one.
		if(aiPlayer.playerDeck.cardsInHand.Count < 5)
			Debug.LogError("Don't have 5 cards in hand, probably trying to draw a card that doesn't exist in deck " + aiDeck);
		
		AiAction action = aiObject.ChooseCard(aiPlayer, humanPlayer, null, false);
		
		Debug.LogError("Action taken: " + action.cardChosen.name + ", discarding: " + action.isDiscarding);
		
	}
	
	public void TestAllDecks() {
		StartCoroutine("TestAllDecksThreaded");
	}
	
	/// <summary>
	/// Yields one frame between worlds, levels and difficulties so the editor keeps updating, but
	/// all games of one difficulty still run inside a single frame.
	/// </summary>
	public IEnumerator TestAllDecksThreaded() {
		string returnString = "Testing all opponents, simulating " + numberOfSimulations + " games each";
		int currWorld = 0;
		foreach(WorldMarkers wm in NewLevelSelectPanel.instance.worldMarkers) {
			currWorld++;
			if(worldToRun > 0 && worldToRun != currWorld)
				continue;
			int currLevel = 0;
			yield return null;
			
			// Process each world
			Debug.Log("Processing world " + wm.name);
			foreach(SingleplayerLevelMarker lm in wm.levelMarkers) {
				currLevel++;
				if(levelToRun > 0 && levelToRun != currLevel)
					continue;
				yield return null;
				
				Debug.Log("  Processing opponent " + lm.opponentName);
				// Process each opponent/level
				foreach(OpponentDifficultyLevel dl in lm.difficultyLevels) {
					Debug.Log("   Processing level " + dl.opponentDeck);
					yield return null;
					int wins = 0, losses = 0, minRounds = 0, maxRounds = 0;
					string deckName = string.Empty;
					int deckCardCount = 0;
					List<int> roundCounts = new List<int>();
					for(int i = 0; i < numberOfSimulations; i++) {
						// Process each simulated game
						GameStateManager state = new GameStateManager();
						// A new GameStateManager for every game keeps simulations independent; the
						// AI side starts from the difficulty's values, the human side from the
						// arena constants.
						state.LoadAiDefaults("default", dl.opponentDeck);
						deckName = dl.opponentDeck;
						deckCardCount = state.playerEntity2.playerDeck.cardsInDeck.Count;
						state.playerEntity2.tower = dl.startingCastle;
						state.playerEntity2.wall = dl.startingWall;
						state.playerEntity2.gems = dl.startingGems;
						state.playerEntity2.magic = dl.startingMagic;
						
						state.playerEntity1.tower = GameConstants.arenaStartingCastle;
						state.playerEntity1.wall = GameConstants.arenaStartingWall;
						state.playerEntity1.gems = GameConstants.arenaStartingGems;
						state.playerEntity1.magic = GameConstants.arenaStartingMagic;
						
						bool humanWins = PlayDecks(state);
						
						roundCounts.Add(state.round);
						if(humanWins)
							wins++;
						else
							losses++;
					}
					
					// After sorting, the first, last and middle entries give the printed min, max
					// and mean; with 100 games the middle is roundCounts[50]. Win% truncates, so 2
					// wins in 3 gives 66.
					roundCounts.Sort();
					returnString += "\n  world: " + currWorld + ", opp: " + lm.opponentName + ", diff: " + dl.opponentDeck + ", win%: " + ((int)(((float)wins / (float)numberOfSimulations) * 100f)) + "%, turns min: " + roundCounts[0] + ", max: " + roundCounts[numberOfSimulations - 1] + ", mean: " + roundCounts[numberOfSimulations/2];
					returnString += "\n  Enemy start: castle: " + dl.startingCastle + ", wall: " + dl.startingWall + ", gems: " + dl.startingGems + ", magic: " + dl.startingMagic + ", deck: " + deckName + ", cards: " + deckCardCount;
				}
				returnString += "\n";
			}
			returnString += "\n";
		}
		Debug.Log(returnString);
	}
	
	/// <summary>
	/// Player 1 moves first. After each turn prev and next are swapped until PlayTurn reports an
	/// end. The human counts as winning whenever its tower is above zero.
	/// </summary>
	private bool PlayDecks(GameStateManager state) {
		PlayerEntity humanPlayer = state.playerEntity1;
		humanPlayer.isLocalHuman = true;
		humanPlayer.playerId = "human";
		
		PlayerEntity aiPlayer = state.playerEntity2;
		aiPlayer.playerId = "ai";

		PlayerEntity prev = humanPlayer;
		PlayerEntity next = aiPlayer;
		int i = 0;
		while(PlayTurn(prev, next, state) == GameOverConditions.NA) {
			PlayerEntity swap = prev;
			prev = next;
			next = swap;

			state.round++;
			i++;
			
			// Regain gems after first full round
			if(i > 2) {
				// prev is the side about to move. Traced from i = 0, the AI first gains gems
				// before its second turn (i = 3) and the human before its third (i = 4). After
				// that, each side gains its magic before every turn.
				prev.gems += prev.magic;
			}
		}
		if(humanPlayer.tower <= 0) // Lose
			return false;
		return true;
	}
	
	/// <summary>
	/// A discard swaps the card for a new draw. A play applies the card and draws, and a playAgain
	/// card recurses so the same side moves again before the result is checked.
	/// </summary>
	private GameOverConditions PlayTurn(PlayerEntity me, PlayerEntity them, GameStateManager state) {
		AiAction action = aiObject.ChooseCard(me, them, state, false);

		if(action.isDiscarding) {
			me.DiscardCard(action.cardChosen, -1);
			me.DrawCard();
		}
		else {
			bool didPlay = me.PlayCard(action.cardChosen, -1);
			ApplyCard(me, them, action.cardChosen);
			me.DrawCard();
			if(action.cardChosen.playAgain) {
				return PlayTurn(me, them, state);
			}
		}
		return PlayerWon(me, them);
	}
	
	/// <summary>
	/// Subtract flips the sign, so a quantity of 3 becomes -3. Gems and magic are clamped to
	/// 0..1000, and tower and wall to 0..40.
	/// </summary>
	private void ApplyCard(PlayerEntity playedBy, PlayerEntity playedAgainst, Card card) {
		int wall = 40;
		int tower = 40;
		
		for(int i = 0; i < card.monsterEffects.Count; i++) {
			if(card.monsterEffects[i].isSpecial == true) {
				Debug.LogError("SHOULD NEVER ENCOUNTER SPECIAL EFFECT CARDS ANYMORE");
			} else {
				int modMulti = 1;
				if(card.monsterEffects[i].action == ActionType.Subtract) {
					modMulti = -1;
				}
				
				int actionQuantity = card.monsterEffects[i].quantity * modMulti;
				if(card.monsterEffects[i].party == Party.Player) {
					switch(card.monsterEffects[i].resourceType) {
						case ResourceType.Gems:
							playedBy.gems = Mathf.Clamp(playedBy.gems + actionQuantity, 0, 1000);
							break;
						case ResourceType.Health:
							// Both branches pass the plain quantity: for Subtract, a quantity of 5
							// gives actionQuantity -5, and the call passes 5.
							if(card.monsterEffects[i].action == ActionType.Add) {
								playedBy.ApplyDamage(actionQuantity);
							} else {
								playedBy.ApplyDamage(-actionQuantity);
		                    } 
							break;
						case ResourceType.Magic:
							playedBy.magic = Mathf.Clamp(playedBy.magic + actionQuantity, 0, 1000);
							break;
						case ResourceType.Tower:
							playedBy.tower = Mathf.Clamp(playedBy.tower + actionQuantity, 0, tower);
							break;
						case ResourceType.Wall:
							playedBy.wall = Mathf.Clamp(playedBy.wall + actionQuantity, 0, wall);
							break;
					}
				} else {					
					switch(card.monsterEffects[i].resourceType) {
						case ResourceType.Gems:
							playedAgainst.gems = Mathf.Clamp(playedAgainst.gems + actionQuantity, 0, 1000);
							break;
						case ResourceType.Health:
							if(card.monsterEffects[i].action == ActionType.Add) {
								playedAgainst.ApplyDamage(actionQuantity);
							} else {
								playedAgainst.ApplyDamage(-actionQuantity);
							}
							break;
						case ResourceType.Magic:
							playedAgainst.magic = Mathf.Clamp(playedAgainst.magic + actionQuantity, 0, 1000);
							break;
						case ResourceType.Tower:
							playedAgainst.tower = Mathf.Clamp(playedAgainst.tower + actionQuantity, 0, tower);
							break;
						case ResourceType.Wall:
							playedAgainst.wall = Mathf.Clamp(playedAgainst.wall + actionQuantity, 0, wall);
							break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The mover's own tower is checked first, so if both towers reach zero together the mover
	/// loses.
	/// </summary>
	protected GameOverConditions PlayerWon(PlayerEntity thisGuyWin, PlayerEntity againstThisGuy) {
		if(thisGuyWin.tower <= 0) {
			Debug.LogError("Someone committed suicide!!");
			if(thisGuyWin.playerDeck.lastPlayed.Count > 0) {
				Debug.LogError("Someone committed suicide with card: " + thisGuyWin.playerDeck.lastPlayed[thisGuyWin.playerDeck.lastPlayed.Count - 1].name);
			}
			thisGuyWin.Log();
			againstThisGuy.Log();
			return GameOverConditions.LOSE;
		} else if(againstThisGuy.tower <= 0) {
			return GameOverConditions.WIN;
		}
		return GameOverConditions.NA;
	}
}

using UnityEngine;
using Xunit;
using static TestSetup;

public class BattleTests : System.IDisposable
{
	public void Dispose()
	{
		new ProgressionTests().Dispose();
	}

	// A tap on a hand card opens its menu; Play or Discard hands it to GameMain.
	internal static void TapCard(int slot, string choice)
	{
		Tap(slot.ToString(), "OnPress", true);
		Tap(slot.ToString(), "OnPress", false);
		Tap(slot.ToString(), "OnClick");
		Tap("CardPopupMenu", choice);
	}

	// A card of the player's choice in a slot (counted as TapCard counts) of a full hand, in both of the deck's rows.
	internal static void Deal(PlayerEntity player, int slot, string card)
	{
		player.playerDeck.handCards[slot - 1] = player.playerDeck.cardsInHand[slot - 1] = CardUtil.GetCardForName(card);
	}

	// A discard on the first turn, whatever the draw: the slot holds a card that the human can't pay
	// for, so the release keeps it and the menu that the tap opens sacrifices it.
	internal static void Discard(int slot)
	{
		Deal(GameMain.instance.currentGameMode.leftPlayer, slot, "Dragon Fire");
		TapCard(slot, "OnDiscardClicked");
	}

	// Each of the human's turns until the match ends (a tap lands only once the AI's turn is over, however long
	// its draw keeps it), among the cards in reach (not one just played, as a play-again card's): an affordable
	// attack if there is one, else any affordable card, else discard the first.
	internal static void PlayToTheEnd(PlayerEntity human)
	{
		for (int turn = 0; turn < 60 && !GameMain.instance.gameFinished; turn++)
		{
			for (int i = 0; i < 2000 && !GameMain.instance.CanPlay() && !GameMain.instance.gameFinished; i++) EngineHost.Frame();
			if (GameMain.instance.gameFinished) break;
			Card[] hand = human.playerDeck.handCards;
			int slot = -1, first = -1;
			for (int i = 0; i < hand.Length; i++)
			{
				if (hand[i] == null || !Program.Reachable(GameObject.Find((i + 1).ToString()))) continue;
				if (first < 0) first = i;
				if (human.CanAfford(hand[i]) && (slot < 0 || hand[i].monsterEffects.Exists(e => e.party == Party.enemy))) slot = i;
			}
			TapCard((slot < 0 ? first : slot) + 1, slot < 0 ? "OnDiscardClicked" : "OnPlayClicked");
			EngineHost.Frames(250);
		}
		Assert.True(GameMain.instance.gameFinished);
	}

	// The first adventure level from the main menu, past its versus intro.
	internal static void StartFirstLevel()
	{
		Tap("NewMainMenu", "SinglePlayerPressed");
		Tap("NewWorldSelectPanel", "WorldButtonHit", 0);
		Tap("NewLevelSelectPanel", "FocusLevel", 0);
		Tap("NewLevelSelectPanel", "StartInspectedLevelAtDifficulty", 0);
		EngineHost.Frames(240);
		Tap("NewGenericDialog", "OnYesClicked");
	}

	static int Stars(int world, int level)
	{
		return KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + world + SinglePlayerConstants._STARS_APPEND_LEVEL + level);
	}

	[Fact]
	public void AdventureMatchTakesEnergyPlaysAgainstTheAiAndPaysTheResult()
	{
		ProgressionTests.Boot();
		float energy = SinglePlayerEnergyManager.Instance.CurrentEnergy;
		int coins = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins);
		// A weak first opponent, so that the match ends within a few turns.
		OpponentDifficultyLevel easy = NewLevelSelectPanel.instance.worldMarkers[0].levelMarkers[0].difficultyLevels[0];
		easy.startingCastle = 2;
		easy.startingWall = 0;
		// 95 XP: this match's XP levels the player up.
		Tap("PlayerLevelManager", "GainExperience", 95);

		StartFirstLevel();
		Assert.True(GameMain.instance.IsAdventure());
		Assert.False(GameMain.instance.gameFinished);
		Assert.Equal(energy - 1, SinglePlayerEnergyManager.Instance.CurrentEnergy, 1);
		PlayerEntity human = GameMain.instance.currentGameMode.leftPlayer, ai = GameMain.instance.currentGameMode.rightPlayer;
		Assert.Equal(2, ai.tower);
		Assert.Equal(5, human.playerDeck.cardsInHand.Count);
		// A play-again card: its slot is empty for the second turn; then a card that costs our own wall too.
		Deal(human, 1, "Quick Repair");
		Deal(human, 2, "Reckless Charge");
		TapCard(1, "OnPlayClicked");
		EngineHost.Frames(250);
		TapCard(1, "OnPlayClicked");
		EngineHost.Frames(250);
		Assert.Equal(new[] { 12, 4 }, new[] { human.wall, human.gems });
		TapCard(2, "OnPlayClicked");
		EngineHost.Frames(250);

		PlayToTheEnd(human);
		EngineHost.Frames(600);
		bool won = ai.tower <= 0;
		// The level-up fills the energy; the win pays the level's coins and a star, a loss 5 coins.
		Assert.Equal(SinglePlayerEnergyManager.Instance.MaxEnergy, SinglePlayerEnergyManager.Instance.CurrentEnergy, 1);
		Assert.Equal(coins + (won ? easy.rewardCoins : 5), InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins));
		Assert.Equal(won ? 1 : 0, Stars(0, 0));
		Assert.Equal(2, PlayerLevelManager.Instance.GetCurrentLevel());
		Assert.Equal(95 + (won ? easy.rewardExp : 20) - 100, PlayerLevelManager.Instance.GetCurrentXP());
		NoExceptions();
	}

	// Four stars on the beaten first opponent unlock its hard difficulty; easy, picked all the same, costs easy's energy.
	[Fact]
	public void AnEasyMatchTakesEasysEnergyWhateverTheStarsOnTheOpponent()
	{
		ProgressionTests.Boot();
		KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + 0 + SinglePlayerConstants._MAXLEVEL, 1);
		KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + 0 + SinglePlayerConstants._STARS_APPEND_LEVEL + 0, 4);
		float energy = SinglePlayerEnergyManager.Instance.CurrentEnergy;
		StartFirstLevel();
		Assert.True(GameMain.instance.IsAdventure());
		Assert.Equal(energy - 1, SinglePlayerEnergyManager.Instance.CurrentEnergy, 1);
		NoExceptions();
	}

	[Fact]
	public void AMatchThatReachesTheLevelCapShowsTheLevelUp()
	{
		ProgressionTests.Boot();
		// One XP short of the cap: this match's XP reaches it.
		KeychainPrefs.SetInt(DataKeys.LEVEL_KEY, GameConstants.levelCap - 1);
		PlayerLevelManager.Instance.GainExperience(PlayerLevelManager.Instance.GetRequiredXPtoLevelUp() - 1);
		StartFirstLevel();
		GameMain.instance.currentGameMode.rightPlayer.tower = 0;
		Discard(1);
		EngineHost.Frames(900);
		Assert.True(GameMain.instance.gameFinished);
		Assert.Equal(GameConstants.levelCap, PlayerLevelManager.Instance.GetCurrentLevel());
		Assert.Equal("LEVEL " + GameConstants.levelCap + "!", VictoryDefeat.instance.currentLevelLabel.text);
		Assert.Equal("MAX", VictoryDefeat.instance.xpSliderLabel.text);
		NoExceptions();
	}

	[Fact]
	public void APracticeMatchStartsTheHumanWithTheOpponentsGemsAndMagicAndTheOpponentWithItsCastle()
	{
		ProgressionTests.Boot();
		Tap("NewMainMenu", "StartPractice");
		EngineHost.Frames(240);
		Tap("NewGenericDialog", "OnYesClicked");
		Assert.True(GameMain.instance.IsPractice());
		PlayerEntity human = GameMain.instance.currentGameMode.leftPlayer, ai = GameMain.instance.currentGameMode.rightPlayer;
		Assert.Equal(new[] { ai.gems, ai.magic }, new[] { human.gems, human.magic });
		Discard(1);
		EngineHost.Frames(250);
		Assert.False(GameMain.instance.gameFinished);
		Assert.InRange(GameMain.instance.currentGameMode.rightPlayer.tower, 10, 40);
		NoExceptions();
	}

	// An AI match (the choose-game menu's AI tap, the first practice match's path) runs no runner's run
	// beside it; a pause and resume at the card menus after it leaves the next level dealing its cards.
	[Fact]
	public void AnAiMatchRunsNoRunBesideItAndAPauseAtTheMenusLeavesTheCardsDealt()
	{
		ProgressionTests.Boot();
		Tap("chooseGameTypeMenuView", "OnAiClicked");
		EngineHost.Frames(2000);
		Assert.True(GameMain.instance.IsPractice());
		Assert.False(KeychainPrefs.HasKey("lastrundistance"));
		NoExceptions();

		Tap("GameMain", "BackHit");
		Tap("GuiMenuOKCancel", "OnYesClicked");
		EngineHost.Frames(120);
		EngineHost.Pause(true);
		EngineHost.Frame();
		EngineHost.Pause(false);
		EngineHost.Frame();
		StartFirstLevel();
		Assert.True(GameMain.instance.IsAdventure());
		for (int card = 1; card <= 5; card++) Assert.NotNull(GameObject.Find(card.ToString()));
		NoExceptions();
	}

	static Card Make(int cost, CardRarity rarity, params Effects[] effects)
	{
		Card c = new Card { name = "Test", quntity = cost, cardRarity = rarity };
		c.monsterEffects.AddRange(effects);
		return c;
	}

	static Effects Fx(Party party, ActionType action, ResourceType type, int n)
	{
		return new Effects { party = party, action = action, resourceType = type, quantity = n };
	}

	[Fact]
	public void CardEffectsHitWallsBeforeTowersClampAndDecideTheMatch()
	{
		ProgressionTests.Boot();
		GameMain.instance.StartAdventureGame(false);
		NewAbstractGameHandler game = GameMain.instance.currentGameMode;
		PlayerEntity me = game.leftPlayer, foe = game.rightPlayer;
		me.tower = 20; me.wall = 10; me.gems = 5; me.magic = 2;
		foe.tower = 20; foe.wall = 4; foe.gems = 3; foe.magic = 2;
		// Damage takes the wall first and the rest from the tower; either way round it is damage.
		game.ApplyCard(me, foe, Make(0, CardRarity.Common, Fx(Party.enemy, ActionType.Subtract, ResourceType.Health, 6)), false);
		Assert.Equal(new[] { 0, 18 }, new[] { foe.wall, foe.tower });
		game.ApplyCard(me, foe, Make(0, CardRarity.Common, Fx(Party.Player, ActionType.Add, ResourceType.Health, 3)), false);
		Assert.Equal(new[] { 7, 20 }, new[] { me.wall, me.tower });
		// Building stops at 40; resources don't go below 0; the enemy side hits the opponent.
		game.ApplyCard(me, foe, Make(0, CardRarity.Common, Fx(Party.Player, ActionType.Add, ResourceType.Tower, 30),
			Fx(Party.Player, ActionType.Add, ResourceType.Wall, 50), Fx(Party.enemy, ActionType.Subtract, ResourceType.Gems, 9),
			Fx(Party.enemy, ActionType.Add, ResourceType.Magic, 1)), false);
		Assert.Equal(new[] { 40, 40, 0, 3 }, new[] { me.tower, me.wall, foe.gems, foe.magic });
		// Playing costs gems, discarding pays magic by rarity, each turn pays magic in gems.
		Card rare = Make(5, CardRarity.Rare);
		Assert.True(me.CanAfford(rare));
		me.playerDeck.handCards[0] = rare;
		me.PlayCard(rare, 0);
		Assert.False(me.CanAfford(rare));
		me.DiscardCard(me.playerDeck.handCards[1], 1);
		Assert.True(me.AwardResources());
		Assert.InRange(me.magic, 3, 6);
		Assert.Equal(me.magic, me.gems);
		Assert.Equal(GameOverConditions.NA, game.PlayerWon(me, foe));
		game.ApplyCard(me, foe, Make(0, CardRarity.Common, Fx(Party.enemy, ActionType.Subtract, ResourceType.Tower, 99)), false);
		Assert.Equal(GameOverConditions.WIN, game.PlayerWon(me, foe));
		Assert.Equal(GameOverConditions.LOSE, game.PlayerWon(foe, me));
	}

	// With nothing affordable the AI sacrifices its rarest card among those it doesn't keep (a play-again card it keeps).
	[Fact]
	public void TheAiSacrificesItsRarestCardThatItDoesNotKeep()
	{
		ProgressionTests.Boot();
		GameMain.instance.StartAdventureGame(false);
		PlayerEntity me = GameMain.instance.currentGameMode.leftPlayer, ai = GameMain.instance.currentGameMode.rightPlayer;
		me.tower = 30; me.wall = 20; me.gems = 0; me.magic = 0;
		ai.tower = 20; ai.wall = 10; ai.gems = 0; ai.magic = 10;
		Card again = Make(5, CardRarity.Epic), rare = Make(5, CardRarity.Rare);
		again.playAgain = true;
		ai.playerDeck.cardsInHand = new System.Collections.Generic.List<Card> { again, Make(5, CardRarity.Common), rare, Make(5, CardRarity.Common), Make(5, CardRarity.Common) };
		AiAction action = new AiDiscardForMagic().ChooseCard(ai, me, null);
		Assert.True(action.isDiscarding);
		Assert.Same(rare, action.cardChosen);
		NoExceptions();
	}

	// The AI's play that takes its own tower down (two self-hits, each short of its tower) loses it the match:
	// the human's win, with the level's star.
	[Fact]
	public void AnAdventureMatchTheAiLosesOnItsOwnTurnCountsAsTheHumansWin()
	{
		ProgressionTests.Boot();
		OpponentDifficultyLevel easy = NewLevelSelectPanel.instance.worldMarkers[0].levelMarkers[0].difficultyLevels[0];
		easy.startingCastle = 2;
		easy.startingWall = 0;
		StartFirstLevel();
		Assert.True(GameMain.instance.IsAdventure());
		PlayerEntity human = GameMain.instance.currentGameMode.leftPlayer, ai = GameMain.instance.currentGameMode.rightPlayer;
		human.tower = 30; human.wall = 20;
		ai.magic = 9;
		for (int slot = 0; slot < 5; slot++)
		{
			Card c = Make(0, CardRarity.Common, Fx(Party.enemy, ActionType.Subtract, ResourceType.Tower, 1),
				Fx(Party.Player, ActionType.Subtract, ResourceType.Tower, 1), Fx(Party.Player, ActionType.Subtract, ResourceType.Tower, 1));
			c.name = ai.playerDeck.cardsInHand[slot].name;
			c.texID = ai.playerDeck.cardsInHand[slot].texID;
			ai.playerDeck.handCards[slot] = ai.playerDeck.cardsInHand[slot] = c;
		}
		Discard(1);
		for (int i = 0; i < 2000 && !GameMain.instance.gameFinished; i++) EngineHost.Frame();
		EngineHost.Frames(600);
		Assert.Equal(0, ai.tower);
		Assert.Equal(1, Stars(0, 0));
		NoExceptions();
	}
}

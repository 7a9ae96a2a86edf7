using UnityEngine;
using Xunit;

public class BattleTests
{
	static void Tap(string target, string message, object arg = null)
	{
		GameObject.Find(target).SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		EngineHost.Frame();
	}

	// A tap on a hand card opens its menu; Play or Discard hands it to GameMain.
	static void TapCard(int slot, string choice)
	{
		Tap(slot.ToString(), "OnPress", true);
		Tap(slot.ToString(), "OnPress", false);
		Tap(slot.ToString(), "OnClick");
		Tap("CardPopupMenu", choice);
	}

	static int Stars(int world, int level)
	{
		return KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + world + SinglePlayerConstants._STARS_APPEND_LEVEL + level);
	}

	[Fact]
	public void AdventureMatchTakesEnergyPlaysAgainstTheAiAndPaysTheResult()
	{
		TestSetup.FreshEngine();
		KeychainPrefs.DeleteAll();
		KeychainPrefs.SetInt("FrstPlayed", 1);
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(150);
		float energy = SinglePlayerEnergyManager.Instance.CurrentEnergy;
		int coins = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins);
		// A weak first opponent, so that the match ends within a few turns.
		OpponentDifficultyLevel easy = NewLevelSelectPanel.instance.worldMarkers[0].levelMarkers[0].difficultyLevels[0];
		easy.startingCastle = 2;
		easy.startingWall = 0;

		Tap("NewMainMenu", "SinglePlayerPressed");
		Tap("NewWorldSelectPanel", "WorldButtonHit", 0);
		Tap("NewLevelSelectPanel", "FocusLevel", 0);
		Tap("NewLevelSelectPanel", "StartInspectedLevelAtDifficulty", 0);
		EngineHost.Frames(60);
		Tap("NewGenericDialog", "OnYesClicked");
		Assert.True(GameMain.instance.IsAdventure());
		Assert.False(GameMain.instance.gameFinished);
		Assert.Equal(energy - 1, SinglePlayerEnergyManager.Instance.CurrentEnergy);
		PlayerEntity human = GameMain.instance.currentGameMode.leftPlayer, ai = GameMain.instance.currentGameMode.rightPlayer;
		Assert.Equal(2, ai.tower);
		Assert.Equal(5, human.playerDeck.cardsInHand.Count);

		for (int turn = 0; turn < 40 && !GameMain.instance.gameFinished; turn++)
		{
			TapCard(1, GameMain.instance.CanAffordCard(0) ? "OnPlayClicked" : "OnDiscardClicked");
			EngineHost.Frames(250);
		}
		Assert.True(GameMain.instance.gameFinished);
		EngineHost.Frames(300);
		bool won = ai.tower <= 0 || human.tower >= GameMain.instance.currentGameMode.gameState.winCond.Tower;
		// Energy is never given back; the win pays the level's coins and a star, a loss 5 coins.
		Assert.Equal(energy - 1, SinglePlayerEnergyManager.Instance.CurrentEnergy, 1);
		Assert.Equal(coins + (won ? easy.rewardCoins : 5), InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins));
		Assert.Equal(won ? 1 : 0, Stars(0, 0));
		Assert.Equal(won ? easy.rewardExp : 20, PlayerLevelManager.Instance.GetCurrentXP());
	}
}

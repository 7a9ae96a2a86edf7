using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The AI balance harness: a component put into the running game (the host's `add TestAI`) that
// plays decks against each other with the game's AI and prints its tallies.
public class TestAITests : IDisposable
{
	public void Dispose() { CollectionTests.Clean(); }

	// Adds the harness with these field values and runs frames until it has printed; answers the log.
	static string Run(Action<TestAI> set)
	{
		CollectionTests.NewUser(1);
		return AdsTests.Log(() =>
		{
			TestAI ai = null;
			EngineHost.Build(() => set(ai = new GameObject("TestAI").AddComponent<TestAI>()));
			// It starts a second of real time after the program's start.
			for (int i = 0; i < 300 && (ai.testAllDecks || ai.testSpecificScenario); i++)
			{
				System.Threading.Thread.Sleep(10);
				EngineHost.Frame();
			}
			EngineHost.Frames(20);
		});
	}

	[Fact]
	public void PlaysTheFirstOpponentsDecksAndPrintsWinsAndTurns()
	{
		string log = Run(ai => { ai.testAllDecks = true; ai.numberOfSimulations = 5; ai.worldToRun = 1; ai.levelToRun = 1; });
		Assert.Contains("Testing all opponents, simulating 5 games each", log);
		MatchCollection rows = Regex.Matches(log, @"world: 1, opp: Goblin 01, diff: goblin1, win%: (\d+)%, turns min: (\d+), max: (\d+), mean: (\d+)");
		Assert.Equal(3, rows.Count);
		foreach (Match m in rows)
		{
			int min = int.Parse(m.Groups[2].Value), max = int.Parse(m.Groups[3].Value), mean = int.Parse(m.Groups[4].Value);
			Assert.True(min > 0 && min <= mean && mean <= max, m.Value);
			Assert.Equal(0, int.Parse(m.Groups[1].Value) % 20);
		}
		Assert.Contains("Enemy start: castle: 15, wall: 10, gems: 10, magic: 3, deck: goblin1, cards: 25", log);
		Assert.DoesNotContain("opp: Goblin 02", log);
	}

	// Its one-position mode: the AI's choice for a hand drawn from a deck, with both sides' values.
	static string Choice(int humanTower, int aiGems, int aiTower)
	{
		string log = Run(ai =>
		{
			ai.testSpecificScenario = true;
			ai.aiDeck = "goblin1";
			ai.c1 = "Brick Tower"; ai.c2 = "Sling Stone"; ai.c3 = "Fire Arrows"; ai.c4 = "Crystal Shard"; ai.c5 = "Stone Block";
			ai.human_tower = humanTower; ai.ai_gems = aiGems; ai.ai_tower = aiTower;
		});
		return Regex.Match(log, @"Action taken: .*").Value;
	}

	[Fact]
	public void TheAiTakesAnAffordableKillElseRebuildsALowCastle()
	{
		Assert.Equal("Action taken: Fire Arrows, discarding: False", Choice(5, 4, 15));
		Assert.Matches("Action taken: (Brick Tower|Sling Stone|Crystal Shard|Stone Block),", Choice(5, 3, 15));
		Assert.Equal("Action taken: Brick Tower, discarding: False", Choice(20, 4, 3));
	}
}

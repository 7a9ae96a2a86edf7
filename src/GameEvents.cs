/// <summary>
/// Static helpers that send analytics to Yerdy. They log feature-use names for levels, screens,
/// game modes, card edits and ads, and they log progression milestones for player level and for
/// repeat wins on a level. A progression is started when its count is 1 and is then logged only
/// when the count equals a bucket value.
/// </summary>
public static class GameEvents {
	
	/// <summary>
	/// Milestone values. A progression step is logged only when the count equals one of these
	/// exactly.
	/// </summary>
	public static int[] playerLevelProgressBucket = new int[] { 2, 3, 4, 5, 10, 15, 20, 25};
	public static int[] starProgressBucket = new int[] { 2, 3, 4, 6, 10, 25 };


	public static void LevelStarted(int world, int level) {
		// The level index counts from zero but is shown counting from one, so world 2, level 0
		// logs "Level 2-1 Started".
		Yerdy.LogFeatureUse("Level " + world + "-" + (level + 1) + " Started");
	}

	public static void ScreenVisited(string screen) {
		Yerdy.LogFeatureUse(screen);
	}

	public static void GameTypeStarted(GameType type) {
		// Game types other than Adventure and Arena log nothing.
		switch (type) {
			case GameType.Adventure:
				Yerdy.LogFeatureUse("Adventure Mode");
				break;
			case GameType.Arena:
				Yerdy.LogFeatureUse("Arena Match Started");
				break;
		}
	}

	public static void PlayerLeveledUp() {
		Yerdy.LogFeatureUse("Level Up");
		// Reads the already-saved level from PlayerPrefs, so the new level must be stored before
		// this call. Level 1 starts the progression, 5 logs "5", and 6 logs nothing.
		int levelNum = UnityEngine.PlayerPrefs.GetInt(DataKeys.LEVEL_KEY);
		if(levelNum == 1) {
			Yerdy.StartPlayerProgression("Player Level", "1");
			return;
		}
		foreach(int bucket in playerLevelProgressBucket) {
			if(levelNum == bucket) {
				Yerdy.LogPlayerProgression("Player Level", bucket.ToString());	
			}
		}
	}

	public static void PlayerWonMatch(int world, int level) {
		// A value of -1 for either index means there is no level to report.
		if(world == -1 || level == -1)
			return;
		// For world 1, level index 2 with a count of 1, the progression "Level 1-3 Win" is
		// started. A count of 4 logs step "4" instead.
		int starCount = NewLevelSelectPanel.instance.GetEnemyStarCount(world, level);
		if(starCount == 1) {
			Yerdy.StartPlayerProgression("Level " + world + "-" + (level + 1) + " Win", "1");
			return;
		}
		foreach(int bucket in starProgressBucket) {
			if(starCount == bucket) {
				Yerdy.LogPlayerProgression("Level " + world + "-" + (level + 1) + " Win", bucket.ToString());
			}
		}
	}

	public static void CardForgeUsed(bool forgedCard) {
		if(forgedCard) {
			Yerdy.LogFeatureUse("Card Forged");
		} else {
			Yerdy.LogFeatureUse("Card Salvaged");
		}
	}

	public static void DeckEditorUsed(bool addedCard) {
		if(addedCard) {
			Yerdy.LogFeatureUse("Card Added");	
		} else {
			Yerdy.LogFeatureUse("Card Removed");
		}
	}

	public static void VideoAddWatched() {
		Yerdy.LogFeatureUse("Video Ad Watched");
	}
	public static void GemAwarded() {
		Yerdy.LogFeatureUse("Free Gem Awarded");
	}

	
}

/*
 * The arena screen. FindOpponents posts the player's arena record (name, deck, avatar, castle,
 * rank and strength) and shows the matched opponents on the opponent displays, each with the
 * medals a win over them pays. BattleOpponent spends one arena energy on the chosen opponent,
 * records them as the current opponent and starts the arena match against their deck. Showing
 * the panel marks the arena as visited and, while no opponents are listed, looks for some.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewArenaPanel : NewPanelParent
{
	public static NewArenaPanel instance;

	public const int FightEnergyCost = 1;

	public ArenaOpponentDisplay[] opponentDisplays;

	private List<ArenaOpponentInformation> opponents = new List<ArenaOpponentInformation>();
	private bool searching = false;

	private void Awake()
	{
		instance = this;
		base.Awake();
	}

	public void Show()
	{
		base.Show(false);
		GameEvents.ScreenVisited("Arena");
		KeychainPrefs.SetInt(DataKeys.ARENA_HAS_VISITED_KEY, 1);
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
		if (opponents.Count == 0)
		{
			FindOpponents();
		}
	}

	public BSArenaUserInfo GetArenaUser()
	{
		BSArenaUserInfo info = new BSArenaUserInfo();
		BSUser user = BSUserManager.Instance != null ? BSUserManager.Instance.CurrentUser : null;
		if (user != null)
		{
			info.Uuid = user.Uuid;
		}
		info.Name = KeychainPrefs.GetString(DataKeys.USER_NAME_KEY, GameConstants.defaultPlayerName);
		info.Data = ArenaOpponentsManager.EncodeArenaData(DeckEditor.FetchPersistantDeck(GameConstants.MainUserDeckName),
			KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, GameConstants.defaultPlayerAvatar),
			KeychainPrefs.GetString(DataKeys.USER_CASTLEATLAS, "Basic"));
		info.Rank = LeaderboardPanel.instance != null ? LeaderboardPanel.instance.myRank : 0;
		info.userPower = PlayerLevelManager.Instance != null ? PlayerLevelManager.Instance.GetCurrentLevel() : 1;
		info.completed = KeychainPrefs.GetInt(SinglePlayerConstants.CURRENT_ARENA_WINS, 0);
		return info;
	}

	public void FindOpponents()
	{
		if (searching)
		{
			return;
		}
		searching = true;
		opponents.Clear();
		RefreshDisplays();
		ArenaOpponentsManager.instance.FetchArenaOpponents(GetArenaUser(), OpponentsFound, OpponentsFailed);
	}

	private void OpponentsFound(List<ArenaOpponentInformation> found)
	{
		searching = false;
		opponents = found;
		RefreshDisplays();
		if (found.Count == 0 && isShowing)
		{
			NewGenericDialog.instance.ShowOk("Arena", "No opponents are available right now. Try again later!", "OK", null);
		}
	}

	private void OpponentsFailed(BSError error)
	{
		searching = false;
		if (isShowing)
		{
			NewGenericDialog.instance.ShowOk("Arena", "Could not find opponents: " + error.Message, "OK", null);
		}
	}

	private void RefreshDisplays()
	{
		foreach (ArenaOpponentDisplay display in opponentDisplays)
		{
			int n = display.opponentNumber;
			bool shown = n >= 0 && n < opponents.Count;
			display.gameObject.SetActive(shown);
			if (shown)
			{
				display.SetupOpponentDisplay(opponents[n].name, opponents[n].texID, opponents[n].rewardAmnt, opponents[n].castle);
			}
		}
	}

	public bool HasEnergyForFight()
	{
		return ArenaEnergyManager.instance != null && ArenaEnergyManager.instance.CurrentEnergy >= FightEnergyCost;
	}

	public void BattleOpponent(int opponentNumber)
	{
		if (opponentNumber < 0 || opponentNumber >= opponents.Count || GameMain.instance.isPlaying)
		{
			return;
		}
		if (!HasEnergyForFight())
		{
			NewGenericDialog.instance.ShowEnergyMessage("Need More Runes", "You need " + FightEnergyCost + " rune to fight, you have " + Mathf.FloorToInt(ArenaEnergyManager.instance != null ? ArenaEnergyManager.instance.CurrentEnergy : 0f), "Refill runes for " + GameConstants.runeRefillCost + "         ?", NewGenericDialog.ENERGY_MESSAGE.Arena);
			return;
		}
		ArenaOpponentInformation opponent = opponents[opponentNumber];

		// A full meter starts refilling from now, as the adventure energy does.
		if (ArenaEnergyManager.instance.HasFullEnergy())
		{
			ArenaEnergyManager.instance.SetLastFillTimeToNow();
		}
		ArenaEnergyManager.instance.CurrentEnergy -= FightEnergyCost;
		ArenaEnergyManager.instance.totalSpentEnergy += FightEnergyCost;

		KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_NAME, opponent.name);
		KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_AVATAR, opponent.texID);
		KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_CASTLEATLAS, opponent.castle);
		KeychainPrefs.SetInt(DataKeys.CURRENT_OPPONENT_REWARD, opponent.rewardAmnt);
		// VictoryDefeat pays every single-player win the payout its start set: an arena win pays the reward in coins too.
		KeychainPrefs.SetInt("CASTLEWARS_CoinPayout", opponent.rewardAmnt);
		KeychainPrefs.SetInt(DataKeys.DAILYREWARD_GAMEWASARENAGAME_KEY, 1);

		// The listed opponents are used up; the next visit looks for new ones.
		opponents = new List<ArenaOpponentInformation>();
		StartCoroutine(StartArenaGame(opponent));
	}

	private IEnumerator StartArenaGame(ArenaOpponentInformation opponent)
	{
		bool wasShowing = isShowing;
		if (wasShowing)
		{
			Hide();
		}
		yield return StartCoroutine(VSScreenPanel.Instance.PreGameSequence(wasShowing));
		NewLoadPanel.instance.Show();
		yield return new WaitForSeconds(.6f);

		SoundManager.GetInstance.UnmuteGameSound();
		CardGameManager.instance.Show(false);
		GameMain.instance.StartArenaGame(opponent);
		AIHandler.instance.SetAiOpponentValues(GameConstants.arenaStartingCastle, GameConstants.arenaStartingWall, GameConstants.arenaStartingGems, GameConstants.arenaStartingMagic, false);
		AIHandler.instance.SetPlayerValues(GameConstants.arenaStartingCastle, GameConstants.arenaStartingWall, GameConstants.arenaStartingGems, GameConstants.arenaStartingMagic);

		yield return new WaitForSeconds(.1f);
		NewLoadPanel.instance.Hide();

		StatsTracking.logEvent("ArenaGameStarted", "Reward", opponent.rewardAmnt.ToString());
		GameEvents.GameTypeStarted(GameType.Arena);
	}

	private void OnLeaderboardClicked()
	{
		Hide();
		LeaderboardPanel.instance.ShowFromArena();
	}

	private void OnCloseClicked()
	{
		Hide();
		NewMainMenu.instance.Show(false);
	}
}

/*
 * Holds one player's resources, deck and identity, and keeps the books when a card is drawn,
 * played or discarded and when resources are earned each turn. A startOfTurnState snapshot made
 * with Copy mirrors the local-human flag.
 */
using UnityEngine;

public class PlayerEntity 
{
	public Deck playerDeck;
	
	[HideInInspector]
	public string playerId;
	
	[HideInInspector]
	public string playerGUID;
	
	private bool _isLocalHuman;

	public int tower;
	public int wall;
	public int magic;
	private int _gems;
	
	[HideInInspector]
	public GameStateManager.state rawState;

	private PlayerEntity _startOfTurnState;

	/// <summary>
	/// Setting this also updates the snapshot, so both copies agree on who is local.
	/// </summary>
	public bool isLocalHuman {
		set {
			_isLocalHuman = value;
			
			if (startOfTurnState != null) {
				startOfTurnState.isLocalHuman = value;
			}
		}
		get {
			return _isLocalHuman;
		}
	}

	public int gems {
		get { 
			return _gems;
		}
		set {
			_gems = value;
		}
	}

	/// <summary>
	/// Wall absorbs damage first and the rest spills into the tower, which cannot drop below 0.
	/// Example: wall 5, tower 20 and dmg 8 leave wall 0 and tower 17.
	/// </summary>
	public void ApplyDamage(int dmg)
	{
		if (wall > dmg)
			wall -= dmg;
		else
		{
			int remainingDmg = dmg;
			remainingDmg -= wall;
			wall = 0;
			if (tower > remainingDmg)
				tower -= remainingDmg;
			else
				tower = 0;
		}
	}

	public PlayerEntity startOfTurnState {
		get { return _startOfTurnState; }
		// Needs a non-null value, since this player's local-human flag is written into the
		// snapshot.
		set { 
			_startOfTurnState = value;
			_startOfTurnState._isLocalHuman = _isLocalHuman;
		}
	}

	public void InitPlayer(Deck deck, string id)
	{
		playerDeck = deck;
		playerId = id;
	}
	
	/// <summary>
	/// Copies stats and ids, and the deck through its own Copy; rawState and startOfTurnState are
	/// not carried over.
	/// </summary>
	public PlayerEntity Copy()
	{
		PlayerEntity copy = new PlayerEntity();
		
		copy.playerDeck = playerDeck.Copy();
		copy.playerId = playerId;
		copy.playerGUID = playerGUID;
		copy.tower = tower;
		copy.wall = wall;
		copy.magic = magic;
		copy.gems = gems;
		copy._isLocalHuman = _isLocalHuman;
		
		return copy;
	}

	public Card DrawCard()
	{
		// A full hand draws nothing and returns null.
		if (playerDeck.cardsInHand.Count >= playerDeck.maxCardsInHand)
			return null;

		Card card = null;
		// A card saved under this player's key is drawn ahead of a random one, and the key is
		// deleted so it is used only once.
		if (KeychainPrefs.HasKey(playerId + "_savedCard"))
		{
			card = playerDeck.DrawSpecificCard(KeychainPrefs.GetString(playerId + "_savedCard"));
			KeychainPrefs.DeleteKey(playerId + "_savedCard");
		}
		else
			card = playerDeck.DrawRandomCard();

		return card;
	}

	public bool CanAfford(Card c)
	{
		if (c == null)
			return false;

		return (c.quntity) <= gems;
	}

	/// <summary>
	/// Makes no affordability check, so gems drop by quntity regardless; the result tells the
	/// caller whether the card grants another turn.
	/// </summary>
	public bool PlayCard(Card c, int idx = -1)
	{
		playerDeck.PlayCard(c, idx);
		gems -= c.quntity;
		return c.playAgain;
	}

	public void DiscardCard(Card c, int idx = -1)
	{
		playerDeck.DiscardCard(c, idx);
		magic += c.GetCardReward();
	}

	/// <summary>
	/// Adds magic to gems; returns whether magic is positive.
	/// </summary>
	public bool AwardResources()
	{
		gems += magic;
		return magic > 0;
	}
	
	/// <summary>
	/// Same test as the AI's self-kill check with no margin: false when an own Tower loss reaches
	/// tower or an own Health loss reaches tower plus wall.
	/// </summary>
	public bool SafeToPlayCard(Card cardToPlay) {
		
		for (int j = 0; j < cardToPlay.monsterEffects.Count; ++j) {
			Effects c = cardToPlay.monsterEffects[j];
			
			if (c.resourceType == ResourceType.Tower && c.party == Party.Player && c.action == ActionType.Subtract && c.quantity >= tower) {
				return false;
			}
			if (c.resourceType == ResourceType.Health && c.party == Party.Player && c.action == ActionType.Subtract && c.quantity >= (tower + wall)) {
				return false;
			}
		}
		
		return true;
	}
	
	public void ClearLastPlayed() {
		playerDeck.ClearLastPlayed();
	}
	
	public string LogIds() {
		return " [PlayerId " + playerId + ", playerGUID " + playerGUID + "] ";
	}
	
	public void Log() {
		Debug.Log("Player " + playerId + " has " + gems + " gems, " + magic + " magic, " + tower + " tower, " + wall + " wall");
	}
	
	public string ToString() {
		return "Player " + playerId + " has " + gems + " gems, " + magic + " magic, " + tower + " tower, " + wall + " wall";
	}
	
}

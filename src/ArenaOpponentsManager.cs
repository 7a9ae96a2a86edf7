/*
 * Finds arena opponents through the game server. Posting the player's arena record (BSArenaService)
 * answers a fresh validation key, which lastValidationKey keeps for the leaderboard update after a
 * win, and a list of opponent records. With a challenger given (uuid, Facebook id or email) the list
 * holds that player alone, and FetchArenaOpponent reports them through OnFbOpponentDataFound;
 * without one the server matches players of similar strength and FetchArenaOpponents hands them
 * all on. A record's Data carries the player's avatar, castle and deck (EncodeArenaData), and its
 * win reward in medals grows with the opponent's strength over the player's.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Each fetch adds a fresh BSArenaService component to this object and answers only through
/// callbacks, so results never come back from the call itself. Both public fetches share
/// PostArenaData, which parses the reply, keeps the validation key and drops unusable opponent
/// records before handing on the list. The static instance points to whichever manager woke last.
/// </summary>
public class ArenaOpponentsManager : MonoBehaviour
{
	public delegate void FbOpponentDataFound(ArenaOpponentInformation opponent);
	public delegate void FbOpponentDataError(BSError error);

	public static ArenaOpponentsManager instance;

	public event FbOpponentDataFound OnFbOpponentDataFound;
	public event FbOpponentDataError OnFbOpponentDataError;

	public string lastValidationKey;

	private const int BaseReward = 10;
	private const int MaxReward = 20;
	private const string DefaultCastle = "Basic";

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Only the first parsed opponent is reported. An empty list becomes an application error
	/// through the error event, and that includes a reply whose records all lacked a deck. A found
	/// opponent with no listener attached is dropped.
	/// </summary>
	public void FetchArenaOpponent(BSArenaUserInfo arenaUser, string uuid, ulong? userId, string userUniq)
	{
		PostArenaData(arenaUser, uuid, userId, userUniq, delegate(List<ArenaOpponentInformation> found)
		{
			if (found.Count == 0)
			{
				OpponentError(new BSError(BSError.ErrorType.Application, "Opponent has no arena data"));
			}
			else if (OnFbOpponentDataFound != null)
			{
				OnFbOpponentDataFound(found[0]);
			}
		}, OpponentError);
	}

	public void FetchArenaOpponents(BSArenaUserInfo arenaUser, Action<List<ArenaOpponentInformation>> onFound, Action<BSError> onError)
	{
		PostArenaData(arenaUser, null, null, null, onFound, onError);
	}

	private void OpponentError(BSError error)
	{
		if (OnFbOpponentDataError != null)
		{
			OnFbOpponentDataError(error);
		}
	}

	/// <summary>
	/// onFound and onError are invoked without null checks, so callers must pass both. A missing or
	/// non-list Opponents entry yields an empty list rather than an error. A reply without
	/// ValidationKey leaves lastValidationKey at its earlier value.
	/// </summary>
	private void PostArenaData(BSArenaUserInfo arenaUser, string uuid, ulong? userId, string userUniq,
		Action<List<ArenaOpponentInformation>> onFound, Action<BSError> onError)
	{
		BSArenaService service = gameObject.AddComponent<BSArenaService>();
		service.destroyWhenFinished = true;
		service.OnUpdateUserArenaDataSuccess = delegate(string json)
		{
			Dictionary<string, object> reply = Json.Deserialize(json) as Dictionary<string, object>;
			if (reply == null)
			{
				onError(new BSError(BSError.ErrorType.Application, "Invalid arena reply"));
				return;
			}
			object key;
			if (reply.TryGetValue("ValidationKey", out key))
			{
				lastValidationKey = key as string;
			}
			List<ArenaOpponentInformation> found = new List<ArenaOpponentInformation>();
			object list;
			if (reply.TryGetValue("Opponents", out list) && list is List<object>)
			{
				foreach (object record in (List<object>)list)
				{
					ArenaOpponentInformation opponent = ParseOpponent(record as Dictionary<string, object>, arenaUser.userPower);
					if (opponent != null)
					{
						found.Add(opponent);
					}
				}
			}
			onFound(found);
		};
		service.OnUpdateUserArenaDataFailure = delegate(BSError error)
		{
			onError(error);
		};
		service.UpdateArenaData(arenaUser, uuid, userId, userUniq);
	}

	/// <summary>
	/// An absent or null key reads as 0, as does a value that NumberConverter returns null for.
	/// </summary>
	private static long Number(Dictionary<string, object> dict, string key)
	{
		object value;
		if (!dict.TryGetValue(key, out value) || value == null)
		{
			return 0;
		}
		object converted = NumberConverter.Convert(value, typeof(long));
		return converted != null ? (long)converted : 0;
	}

	/// <summary>
	/// Accepts a null dictionary. A value that is not a string, or is empty, falls back, so an
	/// empty name or avatar never replaces the default.
	/// </summary>
	private static string Text(Dictionary<string, object> dict, string key, string fallback)
	{
		object value;
		if (dict != null && dict.TryGetValue(key, out value) && value is string && (string)value != string.Empty)
		{
			return (string)value;
		}
		return fallback;
	}

	// An opponent whose record has no playable deck is left out.
	private static ArenaOpponentInformation ParseOpponent(Dictionary<string, object> record, int myStrength)
	{
		if (record == null)
		{
			return null;
		}
		// A missing or empty Data field parses as "{}". If Data is not a JSON object, data is
		// null, the deck stays empty and the opponent is dropped.
		Dictionary<string, object> data = Json.Deserialize(Text(record, "Data", "{}")) as Dictionary<string, object>;
		RawDeck deck = new RawDeck();
		object cards;
		if (data != null && data.TryGetValue("Deck", out cards) && cards is List<object>)
		{
			foreach (object entry in (List<object>)cards)
			{
				Dictionary<string, object> card = entry as Dictionary<string, object>;
				string cardName = Text(card, "Name", null);
				// Entries that are not objects, have no name, or have a missing or non-positive
				// count are skipped.
				int count = card != null ? (int)Number(card, "Count") : 0;
				if (cardName != null && count > 0)
				{
					deck.cardsInDeck.Add(new RawDeckCard(cardName, count));
				}
			}
		}
		if (deck.cardsInDeck.Count == 0)
		{
			return null;
		}

		ArenaOpponentInformation opponent = new ArenaOpponentInformation();
		opponent.uuid = Text(record, "Uuid", null);
		opponent.name = Text(record, "Name", string.Empty);
		deck.deckName = opponent.name;
		opponent.deck = deck;
		opponent.texID = Text(data, "Avatar", GameConstants.defaultPlayerAvatar);
		opponent.castle = Text(data, "Castle", DefaultCastle);
		// The reward is 10 plus the strength gap, clamped to 1..20. Opponent 130 against player
		// 125 gives 15; 135 against 100 gives 45, cut to 20; 90 against 100 gives 0, raised to 1.
		// A missing Strength counts as 0.
		opponent.rewardAmnt = Mathf.Clamp(BaseReward + (int)(Number(record, "Strength") - myStrength), 1, MaxReward);
		return opponent;
	}

	/// <summary>
	/// Writes the same Avatar, Castle and Deck with Name/Count shape that ParseOpponent reads back.
	/// A null deck encodes an empty card list, which ParseOpponent would drop.
	/// </summary>
	public static string EncodeArenaData(RawDeck deck, string avatar, string castle)
	{
		List<object> cards = new List<object>();
		if (deck != null && deck.cardsInDeck != null)
		{
			foreach (RawDeckCard card in deck.cardsInDeck)
			{
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry["Name"] = card.cardName;
				entry["Count"] = card.countInDeck;
				cards.Add(entry);
			}
		}
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["Avatar"] = avatar;
		data["Castle"] = castle;
		data["Deck"] = cards;
		return Json.Serialize(data);
	}
}

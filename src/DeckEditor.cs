/*
 * Loads, edits and saves card decks stored as RawDeck files. A deck the player has saved is read
 * from the persistent data folder, and only the main deck or collection may be encrypted there;
 * any other deck is read from StreamingAssets, and a failed read falls back to the Decks/default
 * file through SerializationUtil. LoadDeck puts one deck into the shared loadedDeck, and the add,
 * remove, count and discovery methods change or read it in place until SaveDeckChanges writes it
 * back. LoadDeck must therefore come first: those methods return or give 0 while no deck is
 * loaded. FetchPersistantDeck serves decks for matches through a name-keyed cache that saving
 * updates.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DeckEditor
{

    // this class is to open decks and view their contents
    // as well as open up the probabilty calc menu
    // also to let us edit user decks


    // the maximum amount of a single card that can be included in a deck
    public const int maxSingleCardInDeck = 3;
    public const int minDeckSize = 30;
	/// <summary>
	/// The one deck that the edit methods work on. It stays null until LoadDeck runs;
	/// FetchPersistantDeck never sets it.
	/// </summary>
	private static RawDeck loadedDeck = null;
	private static string currentDeckName = string.Empty;
	private static string deckExtension = ".bytes";
    /// <summary>
    /// Master switch: with false, every read and write here is done unencrypted, whatever the flags
    /// below say.
    /// </summary>
    public static bool useEncryption = true;

    /// <summary>
    /// Holds decks by name from FetchPersistantDeck, fallback decks included. An entry is replaced
    /// only by SaveDeckChanges, so a cached file is never read again.
    /// </summary>
    private static Dictionary<string, RawDeck> _persistantDeckCache = new Dictionary<string, RawDeck>();

    /// <summary>
    /// Whether the stored main deck and collection are encrypted. A read decrypts those two decks
    /// only when their flag is true; saving encrypts them whatever these flags hold.
    /// </summary>
    public static bool userDeckEncrypted = false;
    public static bool userCollectionEncrypted = false;

    public static void LoadDeck(string deckName)
    {
        // Only the main deck or collection is decrypted, and only when its flag is set; for
        // example, a deck named "collection" with userCollectionEncrypted false is read as plain.
        bool encrypted = useEncryption && (deckName == GameConstants.MainUserDeckName && userDeckEncrypted ||
            deckName == GameConstants.MainUserCollectionName && userCollectionEncrypted);
        try
        {
            // Cleared first so that the catch block can tell whether any deck was read before the
            // failure.
            loadedDeck = null;

            if (KeychainPrefs.HasKey(DataKeys.DECK_EDITED + deckName))
            {
                Debug.Log("[DeckEditor] - LoadDeck, get players deck: " + deckName);
                loadedDeck = StorageConstants.DeserializeObjectFromPersistentStore<RawDeck>(Application.persistentDataPath + "/" + deckName, encrypted);
            }
            else
            {
                Debug.Log("[DeckEditor] - LoadDeck, get default since no keychain entry: " + deckName);
                loadedDeck = StorageConstants.DeserializeObjectFromStore<RawDeck>(Application.streamingAssetsPath + StorageConstants.relativePathDecks + deckName);
            }

            currentDeckName = deckName;
        }

        catch (System.Exception e)
        {
            // A failed encrypted read is tried again as plain. If that fails too, or the deck was
            // never saved, the Decks/default file is used. The error is logged even when the retry
            // succeeds.
            if (encrypted)
            {
                try
                {
                    if (KeychainPrefs.HasKey(DataKeys.DECK_EDITED + deckName))
                    {
                        loadedDeck = StorageConstants.DeserializeObjectFromPersistentStore<RawDeck>(Application.persistentDataPath + "/" + deckName, false);
                    }
                }
                catch (System.Exception) { }
            }

            Debug.LogError("[LoadDeck] - Failed to load deck " + deckName + ", error " + e.Message);
            if (loadedDeck == null)
                loadedDeck = (RawDeck)SerializationUtil.BinaryDeserializeTextFile("Decks/default");
            // The requested name is kept even when the default deck was loaded in its place.
            currentDeckName = deckName;
        }
    }

	public static RawDeck GetLoadedDeck()
	{
		// Returns a new empty RawDeck instead of null. It is not loadedDeck, so editing it changes
		// nothing that SaveDeckChanges() writes.
		if(loadedDeck == null)
		{
			Debug.LogError("Attempted to get unloaded deck, returning empty deck instead");
            return new RawDeck();
		}
			
		return loadedDeck;
	}

    /// <summary>
    /// Unlike LoadDeck, this leaves loadedDeck alone and does not retry a failed encrypted read as
    /// plain. A cached deck comes back as the same object, so a caller that changes it changes the
    /// cache too.
    /// </summary>
    public static RawDeck FetchPersistantDeck(string deckName)
    {
        if (_persistantDeckCache.ContainsKey(deckName))
            return _persistantDeckCache[deckName];

        RawDeck deck = null;
        try
        {
            deck = null;
            bool encrypted = useEncryption && (deckName == GameConstants.MainUserDeckName && userDeckEncrypted ||
                deckName == GameConstants.MainUserCollectionName && userCollectionEncrypted);
            if (KeychainPrefs.HasKey(DataKeys.DECK_EDITED + deckName))
            {
                Debug.Log("[DeckEditor] - FetchPersistantDeck, get players deck: " + deckName);
                deck = StorageConstants.DeserializeObjectFromPersistentStore<RawDeck>(Application.persistentDataPath + "/" + deckName, encrypted);
            }
            else
            {
                Debug.Log("[DeckEditor] - FetchPersistantDeck, get default since no keychain entry: " + deckName);
                deck = StorageConstants.DeserializeObjectFromStore<RawDeck>(Application.streamingAssetsPath + StorageConstants.relativePathDecks + deckName);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("[FetchPersistantDeck] Failed to load deck " + deckName + ", error " + e.Message);
            // The fallback is cached under the requested name like a real read, so later calls
            // don't try the file again.
            deck = (RawDeck)SerializationUtil.BinaryDeserializeTextFile("Decks/default");
        }
        _persistantDeckCache.Add(deckName, deck);
        return deck;
    }

    /// <summary>
    /// Saves the given deck under its own deckName without touching loadedDeck. A null deck is
    /// logged here and then skipped by SaveDeckChanges.
    /// </summary>
    public static void ReplaceDeck(RawDeck deck)
    {
        if (deck == null)
            Debug.Log("[DeckEditor] - ReplaceDeck - replacing deck but passed in deck is null! ");
        else
            Debug.Log("[DeckEditor] - ReplaceDeck - replacing deck " + deck.deckName);

        SaveDeckChanges(deck);
    }

	// user picked a new card, so add it to deck
	public static void AddCardToDeck(string cardToAdd, int num = 1, bool clampToExtremes = true)
	{
        if (loadedDeck == null)
            return;
		bool cardInDeckAlready = false;
        // Every call marks the card as discovered before its count changes.
        CheckNewCardDiscovered(cardToAdd);
		// There is no break, so if the list holds the name twice, every matching entry gets the
		// change.
		foreach(RawDeckCard card in loadedDeck.cardsInDeck)
		{
			if(card.cardName == cardToAdd)
			{
				cardInDeckAlready = true;

				// With clamping the count stays within 1 to maxSingleCardInDeck: 2 plus 5 gives 3,
				// and 0 plus 0 gives 1. Without clamping the sum is stored as it is.
				if (clampToExtremes)
					card.countInDeck = Mathf.Clamp(card.countInDeck + num, 1, maxSingleCardInDeck);
				else
					card.countInDeck = card.countInDeck + num;
			}
		}
		
		if(!cardInDeckAlready)
		{
			// A new entry is clamped the same way, so a num of 0 gives a count of 1.
			if (clampToExtremes)
				num = Mathf.Clamp(num, 1, maxSingleCardInDeck);
			
			RawDeckCard newCard = new RawDeckCard();
			newCard.cardName = cardToAdd;
			newCard.countInDeck = num;
			
			loadedDeck.cardsInDeck.Add(newCard);
		}
	}

    public static void RemoveCardsFromDeck(string cardToAdd, int num = 1)
    {
        if (loadedDeck == null)
            return;
        foreach (RawDeckCard card in loadedDeck.cardsInDeck)
        {
            if (card.cardName == cardToAdd)
            {
                // Only the first matching entry changes, unlike in AddCardToDeck. Counts stop at 0
                // (1 minus 3 gives 0) and the entry stays in the list.
                card.countInDeck = card.countInDeck - num;
                if (card.countInDeck < 0)
                    card.countInDeck = 0;
                break;
            }
        }
    }

    public static int GetCurrentlyLoadedDeckSize()
    {
        if (loadedDeck == null)
            return 0;
        int count = 0;
        foreach (RawDeckCard card in loadedDeck.cardsInDeck)
        {
            // Counts copies: entries with 3 and 2 give 5, and zero-count entries add nothing.
            count += card.countInDeck;
        }
        return count;
    }


    public static int GetCountOfCardInCurrentDeck(string name)
    {
        if (loadedDeck == null)
            return 0;
        int q = 0;
        foreach (RawDeckCard card in loadedDeck.cardsInDeck)
        {
            if (card.cardName == name)
            {
                // The first entry with that name decides; a name that isn't listed gives 0.
                q = card.countInDeck;
                break;
            }
        }
        return q;
    }

    public static void CheckNewCardDiscovered(string CardName)
    {
        int AmountOfDiscoveredCards = KeychainPrefs.GetInt(DataKeys.Discovered_Cards_Key, 0);
        string DiscoveredCardNames = KeychainPrefs.GetString(DataKeys.Discovered_Cards_String_Key, " ");
        // The stored list starts as one space and each name is added after a space, so padding
        // with spaces matches whole names only. With the list " AB", searching for " A " fails
        // while " AB " succeeds.
        if (!(DiscoveredCardNames + " ").Contains(" " + CardName + " "))
        {
            AmountOfDiscoveredCards++;
            DiscoveredCardNames = DiscoveredCardNames + " " + CardName;
            KeychainPrefs.SetInt(DataKeys.Discovered_Cards_Key, AmountOfDiscoveredCards);
            KeychainPrefs.SetString(DataKeys.Discovered_Cards_String_Key, DiscoveredCardNames);
        }
    }

    public static void CheckforUnDiscoveredCards()
    {
        int AmountOfDiscoveredCards = KeychainPrefs.GetInt(DataKeys.Discovered_Cards_Key, 0);
        string DiscoveredCardNames = KeychainPrefs.GetString(DataKeys.Discovered_Cards_String_Key, " ");
        // Each name found is added to the local list at once, so a name listed twice in the deck
        // is counted only once.
        int UnDiscoveredCount = 0;
        if (loadedDeck == null)
            return;
        foreach (RawDeckCard _card in loadedDeck.cardsInDeck)
        {
            // Entries whose count was lowered to 0 are not discovered.
            if (_card.countInDeck > 0 && !(DiscoveredCardNames + " ").Contains(" " + _card.cardName + " "))
            {
                UnDiscoveredCount++;
                DiscoveredCardNames = DiscoveredCardNames + " " + _card.cardName;
            }
        }
        // Both values are written even when nothing new was found. Nothing is written when no deck
        // is loaded.
        AmountOfDiscoveredCards = AmountOfDiscoveredCards + UnDiscoveredCount;
        KeychainPrefs.SetInt(DataKeys.Discovered_Cards_Key, AmountOfDiscoveredCards);
        KeychainPrefs.SetString(DataKeys.Discovered_Cards_String_Key, DiscoveredCardNames);
    }

    public static void SaveDeckChanges()
    {
        if (loadedDeck != null)
            SaveDeckChanges(loadedDeck);
        else
            Debug.Log("Called save but no loaded deck");
    }
	
	private static void SaveDeckChanges(RawDeck deck)
	{
        if (deck == null)
        {
            Debug.Log("[DeckEditor] -  SaveDeckChanges - saving deck, but passed in deck was null");
            return;
        }
		string deckPath = string.Empty;

        // Only decks already cached, plus the main deck and collection, are put in the cache, so a
        // later FetchPersistantDeck returns this saved object.
        if (_persistantDeckCache.ContainsKey(deck.deckName) || deck.deckName == GameConstants.MainUserDeckName || 
            deck.deckName == GameConstants.MainUserCollectionName)
            _persistantDeckCache[deck.deckName] = deck;

        // While useEncryption is on, the main deck and collection are always written encrypted,
        // and NewMainMenu, if present, is told through MarkDeckEncrypted or
        // MarkCollectionEncrypted.
        bool encrypted = useEncryption && (deck.deckName == GameConstants.MainUserDeckName ||
            deck.deckName == GameConstants.MainUserCollectionName);

        if (deck.deckName == GameConstants.MainUserDeckName && NewMainMenu.instance != null)
            NewMainMenu.instance.MarkDeckEncrypted();
        if (deck.deckName == GameConstants.MainUserCollectionName && NewMainMenu.instance != null)
            NewMainMenu.instance.MarkCollectionEncrypted();

        Debug.Log("ENCRYPTION - saving deck: " + deck.deckName + " encrypted: " + encrypted);
        // If this write throws, the DECK_EDITED key below is never set, so the deck keeps loading
        // from StreamingAssets.
        StorageConstants.SerializeAndStoreObject(deck, Application.persistentDataPath + "/" + deck.deckName, encrypted);        

        // An encrypted save also writes a plain copy beside it, named with an "_c" suffix.
        if (encrypted)
            StorageConstants.SerializeAndStoreObject(deck, Application.persistentDataPath + "/" + deck.deckName + "_c", false);
        
        // save to preferences too, to check if a user deck was edited and needs saving
        KeychainPrefs.SetInt(DataKeys.DECK_EDITED + deck.deckName, 1);
	}
}
